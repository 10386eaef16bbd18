/*
 * Builds and runs a modal folder/file picker window whose tree and button states depend on a
 * folder-selection type and a file-selection type. Callers either fill a TreeBuilder fluently and
 * call Build, which hands the builder to the first constructor, or call the second constructor
 * directly with the same options. Each constructor creates a FileFolderSelectionViewModel as the
 * window's DataContext, wraps a root DirectoryNodeViewModel in a one-element list bound to
 * CustomTree, and subscribes to view-model and root events. Those events copy the selection and
 * mapped-drive credentials onto public properties, toggle the loading state, and close the window.
 * The window also blocks maximize and minimize, treats its top 40 pixels as a caption, and maps
 * Alt shortcuts to view-model commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using IDComponent.Utility;
using LanvaRen.ViewModels.Folder_Selection;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.Views.UserControls.Tree_View;
using BriveDor.ViewModels.FolderSelection;
using System.Runtime.InteropServices;

namespace LanvaRen
{
    /// <summary>
    /// Fluent options holder: every setter stores one value and returns the same instance, so calls
    /// can be chained before Build reads them back through the getters.
    /// </summary>
    public class TreeBuilder
    {
        /// <summary>
        /// All three flags start false, so a builder that never sets them yields a tree with no
        /// checkboxes, no files and no exclusion handling.
        /// </summary>
        private bool _showCheckBoxes = false,
            _showFiles = false,
            _areExclusionRequired = false;

        /// <summary>
        /// Stays null unless SetTreeViewModel is called; the window then creates its own root node
        /// from the other options.
        /// </summary>
        private DirectoryNodeViewModel _treeViewModel = null;

        private bool _isContextMenuDisabled = false;

        /// <summary>
        /// Null and an empty list are treated the same by the window: both leave the OK button
        /// disabled.
        /// </summary>
        private List<string> _selectedList = null;

        private FileSelectionType _fileSelectionType;

        private string _title = "";

        private string _description = "";

        /// <summary>
        /// Unlike the file-selection type, which keeps the enum's default value, this starts
        /// explicitly at Default.
        /// </summary>
        private FolderSelectionType _folderSelectionType = FolderSelectionType.Default;

        public string GetTitle() { return this._title; }

        public TreeBuilder SetTitle(string title)
        {
            this._title = title;
            return this;
        }

        public string getDescription() { return this._description; }

        public TreeBuilder SetDescription(string description)
        {
            this._description = description;
            return this;
        }

        public FolderSelectionType GetFolderSelectionType()
        { return this._folderSelectionType; }

        public TreeBuilder SetFolderSelectionType(FolderSelectionType folderSelectionType)
        {
            this._folderSelectionType = folderSelectionType;
            return this;
        }

        public FileSelectionType GetFileSelectionType()
        {
            return this._fileSelectionType;
        }

        public TreeBuilder SetFileSelectionType(FileSelectionType fileSelectionType)
        {
            this._fileSelectionType = fileSelectionType;
            return this;
        }

        public DirectoryNodeViewModel GetTreeViewModel() { return this._treeViewModel; }

        public TreeBuilder SetTreeViewModel(DirectoryNodeViewModel directoryNodeViewModel)
        {
            this._treeViewModel = directoryNodeViewModel;
            return this;
        }

        public bool GetValueShowCheckBoxes() { return this._showCheckBoxes; }

        public TreeBuilder SetValueShowCheckBoxes(bool value)
        {
            this._showCheckBoxes = value;
            return this;
        }

        public bool GetShowFiles() { return this._showFiles; }

        public TreeBuilder SetShowFiles(bool value)
        {
            this._showFiles = value;
            return this;
        }

        public bool GetValueAreExclusionRequired() { return this._areExclusionRequired; }

        public TreeBuilder SetValueAreExclusionRequired(bool value)
        {
            this._areExclusionRequired = value;
            return this;
        }

        public bool GetIsContextMenuDisabled() { return this._isContextMenuDisabled; }

        public TreeBuilder SetIsContextMenuDisabled(bool value)
        {
            this._isContextMenuDisabled = value;
            return this;
        }

        public List<string> GetSelectedList() { return this._selectedList; }

        public TreeBuilder SetSelectedList(List<string> value)
        {
            this._selectedList = value;
            return this;
        }
        /// <summary>
        /// Each call makes a new window from the builder's current values, so one builder can
        /// produce several windows.
        /// </summary>
        public TreeViewWindow Build()
        {
            return new TreeViewWindow(this);
        }
    }

    /// <summary>
    /// Interaction logic for TreeViewWindow.xaml
    /// </summary>
    public partial class TreeViewWindow : Window
    {
        /// <summary>
        /// The view model is also the window's DataContext; its events drive selection updates and
        /// closing.
        /// </summary>
        public FileFolderSelectionViewModel windowContext;
        /// <summary>
        /// Set only by the second constructor; Window_GotFocus focuses this tree path once when it
        /// is non-empty.
        /// </summary>
        private string FocusedItemPath;
        /// <summary>
        /// Counts how often FocusedItemPath has been applied, so the focus jump happens on the
        /// first GotFocus only.
        /// </summary>
        private int _focusCount;

        #region Property

        /// <summary>
        /// Replaced wholesale whenever the view model raises FileSelectionChangedEvent; null until
        /// the first raise.
        /// </summary>
        public IList<string> SelectedItems { get; private set; }
        /// <summary>
        /// These three are filled from the view model's updateMapDrivePath event and stay null if
        /// it never fires.
        /// </summary>
        public string NetworkMapDrivePath { get; private set; }
        public string NetworkUserName { get; private set; }
        public string NetworkPassword { get; private set; }
        /// <summary>
        /// Holds exactly one element, the root node, because CustomTree is bound to a collection of
        /// top-level nodes.
        /// </summary>
        public List<DirectoryNodeViewModel> TreeNodes { get; private set; }

        /// <summary>
        /// Set by Up/Down in Window_PreviewKeyDown and cleared by Window_GotFocus after it syncs
        /// the tree selection.
        /// </summary>
        public bool UpDownKeyPressed { get; private set; }

        public Action<object> OnOkClicked { get; set; }
        #endregion

        #region Multi monitor support V2
        /// <summary>
        /// Win32 system-command identifiers and the WM_SYSCOMMAND message number used by the hook
        /// and the menu calls below.
        /// </summary>
        const int SC_MAXIMIZE = 0xF030;
        const int SC_MINIMIZE = 0xF020;
        const int MF_DISABLED = 0x00000001;
        const int WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// GetSystemMenu with bRevert false returns the window's own system menu handle, which
        /// EnableMenuItem then greys out.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport("user32.dll")]
        static extern bool EnableMenuItem(IntPtr hMenu, int uIDEnableItem, uint uEnable);

        /// <summary>
        /// Written by WindowContext_DriveBrowseWindowCloseReceived just before it closes the
        /// window.
        /// </summary>
        public bool _status = false;
        #endregion
        #region Constructors

        // Almost all windows need a checkbox and file/folder options
        public TreeViewWindow(TreeBuilder treeBuilder)
        {
            InitializeComponent();

            // Title and description come from the builder; with a fresh builder both are empty
            // strings.
            this.windowContext = new FileFolderSelectionViewModel(this)
            { Title = treeBuilder.GetTitle(), Description = treeBuilder.getDescription() };
            this.windowContext.FolderSelectionType = treeBuilder.GetFolderSelectionType();
            this.windowContext.FileSelectionType = treeBuilder.GetFileSelectionType();
            this.windowContext.IsCheckBoxVisible = treeBuilder.GetValueShowCheckBoxes();
            // Subscribed before the tree is built so credentials from the verify-network dialog
            // land on the Network* properties.
            this.windowContext.updateMapDrivePath += WindowContext_updateMapDrivePath;
            //If this is true then "Back Up Network Drive" button will be visible
            if ((treeBuilder.GetFolderSelectionType() == FolderSelectionType.NetworkComputer && treeBuilder.GetFileSelectionType() == FileSelectionType.BackupDestination)
                || treeBuilder.GetFolderSelectionType() == FolderSelectionType.Mapped
                || treeBuilder.GetFolderSelectionType() == FolderSelectionType.ServerBackupRestoreBrowse
                || treeBuilder.GetFolderSelectionType() == FolderSelectionType.Restore)
            {
                // Reached for NetworkComputer with BackupDestination, or for Mapped,
                // ServerBackupRestoreBrowse or Restore.
                this.windowContext.IsNetworkBackupOption = true;
            }
            else
            {
                this.windowContext.IsNetworkBackupOption = false;
            }

            // Browse and Restore hide the server backup/restore option; every other type shows it.
            if (treeBuilder.GetFolderSelectionType() == FolderSelectionType.Browse
              || treeBuilder.GetFolderSelectionType() == FolderSelectionType.Restore)
            {
                this.windowContext.IsServerBackupRestore = false;
            }
            else
            {
                this.windowContext.IsServerBackupRestore = true;
            }


            if (treeBuilder.GetFolderSelectionType() == FolderSelectionType.ExchangeBrick)
            {
                this.windowContext.IsServerBackupRestore = true;
                this.windowContext.IsOkButtonEnabled = false;
            }
            else
            {
                this.windowContext.IsOkButtonEnabled = true;
            }
            DirectoryNodeViewModel root;
            // A supplied root wins over the builder's flags, and the view model then takes its
            // folder type from that root, not from the builder.
            if (treeBuilder.GetTreeViewModel() == null)
            {
                root = new DirectoryNodeViewModel(treeBuilder.GetValueShowCheckBoxes(), treeBuilder.GetShowFiles(), treeBuilder.GetValueAreExclusionRequired(), true, false, treeBuilder.GetFolderSelectionType(), treeBuilder.GetIsContextMenuDisabled(), treeBuilder.GetSelectedList(), treeBuilder.GetFileSelectionType());
            }
            else
            {
                root = treeBuilder.GetTreeViewModel();
                this.windowContext.FolderSelectionType = root.FolderSelectionType;
            }
            // This decision runs after the one above and uses the root's type, so its result is
            // the value the view model keeps.
            if (root.FolderSelectionType == FolderSelectionType.NetworkComputer
              || root.FolderSelectionType == FolderSelectionType.Mapped
              || root.FolderSelectionType == FolderSelectionType.Default)
            {
                this.windowContext.IsNetworkBackupOption = true;
            }
            else if (root.FolderSelectionType == FolderSelectionType.Restore)
            {
                // For Restore, the network option depends on whether the user read from the
                // app-data folder is a dedup server user.
                this.windowContext.IsNetworkBackupOption = (IDComponent.Utility.UtilDedup.Instance.IsDedupServerUser(IDComponent.Utility.Util.CurrentLoggedInUser(Util.GetAppDataPath())));
            }
            else
            {
                this.windowContext.IsNetworkBackupOption = false;
            }
            if (root.FolderSelectionType == FolderSelectionType.Sync)
            {
                this.windowContext.IsSelectiveSyncWindow = true;
            }
            else
            {
                this.windowContext.IsSelectiveSyncWindow = false;
            }
            // The root is wrapped in a list because the tree control's DataContext expects the
            // collection of top-level nodes.
            this.TreeNodes = new List<DirectoryNodeViewModel> { root };
            this.windowContext.FileSelectionChangedEvent += UpdateSelectedItems;
            this.windowContext.CloseWindowEvent += CloseWindow;
            this.windowContext.TreeViewItemModificationReceived += vm_TreeViewItemModificationReceived;

            // Root events keep the view model's loading flag in step with background loading of
            // the tree.
            root.TreeLoadingStatusChangedEvent += SetTreeLoadingState;
            root.NetworkNodeSelectedEvent += SetNetworkVerifyLink;

            // The OK button ends up enabled only when a non-empty selected list was given; null or
            // Count 0 both give false.
            this.windowContext.IsOkButtonEnabled = (treeBuilder.GetSelectedList() == null || treeBuilder.GetSelectedList()?.Count == 0) ? false : true;

            // Root is expanded after the bindings are set, so the first level loads while the
            // window opens.
            DataContext = this.windowContext;
            root.IsExpanded = true;
            CustomTree.DataContext = TreeNodes;
        }


        //this constructor is used for StartBackup,File exclusion,Exclude existing Folders windows.
        public TreeViewWindow(string title, string description, bool showCheckBoxes,
            bool showFiles, bool areExclusionsRequired,
            DirectoryNodeViewModel treeViewModel = null, FolderSelectionType folderSelectionType = FolderSelectionType.Default, bool isContextMenuDisabled = false,
            List<string> selectedList = null, FileSelectionType fileSelectionType = FileSelectionType.Default, bool isWriteAccessValidationNeeded = true, string focusPath = "")
        {
            InitializeComponent();

            this.windowContext = new FileFolderSelectionViewModel(this)
            {
                Title = title,
                Description = description,
                IsWriteAccessValidationNeeded = isWriteAccessValidationNeeded
            };
            this.windowContext.FolderSelectionType = folderSelectionType;
            this.windowContext.FileSelectionType = fileSelectionType;
            this.windowContext.IsCheckBoxVisible = showCheckBoxes;
            this.windowContext.updateMapDrivePath += WindowContext_updateMapDrivePath;
            // An empty string, the default, means no node is focused when the window gets focus.
            this.FocusedItemPath = focusPath;
            // Same rule as the builder constructor: Browse and Restore hide server backup/restore,
            // other types show it.
            if (folderSelectionType == FolderSelectionType.Browse
                || folderSelectionType == FolderSelectionType.Restore)
            {
                this.windowContext.IsServerBackupRestore = false;
            }
            else
            {
                this.windowContext.IsServerBackupRestore = true;
            }
            if (folderSelectionType == FolderSelectionType.ExchangeBrick)
            {
                this.windowContext.IsServerBackupRestore = true;
                this.windowContext.IsOkButtonEnabled = false;
            }
            else
            {
                this.windowContext.IsOkButtonEnabled = true;
            }
            DirectoryNodeViewModel root;
            // When a prebuilt root is supplied, its folder type overrides the folderSelectionType
            // argument for the view model.
            if (treeViewModel == null)
            {
                root = new DirectoryNodeViewModel(showCheckBoxes, showFiles,
                areExclusionsRequired, true, false, folderSelectionType, isContextMenuDisabled, selectedList, fileSelectionType);
            }
            else
            {
                root = treeViewModel;
                this.windowContext.FolderSelectionType = root.FolderSelectionType;
            }
            //If this is true then "Back Up Network Drive" button will be visible
            if ((root.FolderSelectionType == FolderSelectionType.NetworkComputer && root.fileSelection != FileSelectionType.BackupDestinationWithoutNetwork)
                 || root.FolderSelectionType == FolderSelectionType.Mapped
                 || root.FolderSelectionType == FolderSelectionType.Default
                 || (root.FolderSelectionType == FolderSelectionType.ServerBackupRestoreBrowse && fileSelectionType != FileSelectionType.BackupDestinationWithoutNetwork))
            {
                // Reached for Mapped or Default, and for NetworkComputer or
                // ServerBackupRestoreBrowse unless the file type is
                // BackupDestinationWithoutNetwork.
                this.windowContext.IsNetworkBackupOption = true;
            }
            else if (root.FolderSelectionType == FolderSelectionType.Restore)
            {
                // Restore shows the network option only for a dedup server user, looked up from
                // the app-data path.
                this.windowContext.IsNetworkBackupOption = (IDComponent.Utility.UtilDedup.Instance.IsDedupServerUser(IDComponent.Utility.Util.CurrentLoggedInUser(Util.GetAppDataPath())));
            }
            else
            {
                this.windowContext.IsNetworkBackupOption = false;
            }

            if (root.FolderSelectionType == FolderSelectionType.Sync)
            {
                this.windowContext.IsSelectiveSyncWindow = true;
            }
            else
            {
                this.windowContext.IsSelectiveSyncWindow = false;
            }

            // A Sync tree whose root reports sync disabled is marked with WindowSelectionType
            // "Sync" for the view model.
            this.windowContext.IsSyncEnabled = root.IsSyncEnabled;
            if (this.windowContext.FolderSelectionType == FolderSelectionType.Sync && !this.windowContext.IsSyncEnabled)
            {
                this.windowContext.WindowSelectionType = "Sync";
            }
            this.TreeNodes = new List<DirectoryNodeViewModel> { root };
            this.windowContext.FileSelectionChangedEvent += UpdateSelectedItems;
            this.windowContext.CloseWindowEvent += CloseWindow;
            this.windowContext.TreeViewItemModificationReceived += vm_TreeViewItemModificationReceived;

            root.TreeLoadingStatusChangedEvent += SetTreeLoadingState;
            root.NetworkNodeSelectedEvent += SetNetworkVerifyLink;

            // Sync windows keep OK enabled even with no selection; e.g. Sync with a null list
            // gives true, Browse with an empty list gives false.
            this.windowContext.IsOkButtonEnabled = ((selectedList == null || selectedList?.Count == 0) && root.FolderSelectionType != FolderSelectionType.Sync) ? false : true;

            DataContext = this.windowContext;
            root.IsExpanded = true;
            CustomTree.DataContext = TreeNodes;

            // Only this constructor listens for REST failures on the root; such a failure closes
            // the window.
            root.RestAPIFailed += Root_RestAPIFailed;
        }
        #endregion

        #region Multi monitor support V2
        /// <summary>
        /// The native handle exists only once the source is initialized, so the hook and the menu
        /// greying cannot be done in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Added to resolve issue where window maximize from multi monitor mode results in a resize of window on single monitor
            // PARITY: This fix is done to maintain compatibilty with future resizing approach contemplated as part of PARITY, Windows Only task #12360
            base.OnSourceInitialized(e);
            // Backs up the hook: any maximize that still gets through is reverted to Normal in
            // WindowStateChanged.
            this.StateChanged += WindowStateChanged;
            (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
            var hMenu = GetSystemMenu(new WindowInteropHelper(this).Handle, false);
            // Greys out Maximize and Minimize in the system menu shown by right-click or
            // Alt+Space.
            EnableMenuItem(hMenu, SC_MAXIMIZE, MF_DISABLED);
            EnableMenuItem(hMenu, SC_MINIMIZE, MF_DISABLED);
        }

        /// <summary>
        /// Message hook on the window's HwndSource; it always returns zero and only changes
        /// handled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == WM_SYSCOMMAND)
            {
                // WM_SYSCOMMAND issue

                // PARITY: The following condition is done to bypass the event so that custom logic can be applied later
                if (wParam.ToInt32() == SC_MINIMIZE || wParam.ToInt32() == SC_MAXIMIZE)
                {
                    var hMenu = GetSystemMenu(hwnd, false);
                    EnableMenuItem(hMenu, SC_MAXIMIZE, MF_DISABLED);
                    EnableMenuItem(hMenu, SC_MINIMIZE, MF_DISABLED);
                    // Marking the minimize or maximize command handled stops WPF and the default
                    // window procedure from acting on it; the menu items are greyed again.
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }

        private void WindowStateChanged(object sender, EventArgs args)
        {
            // Any switch to Maximized, such as a caption double-click, is turned straight back to
            // Normal.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns d itself if it is a ScrollViewer,
        /// otherwise the first one found among descendants, or null.
        /// </summary>
        ScrollViewer FindScrollViewer(DependencyObject d)
        {
            if (d is ScrollViewer) { return d as ScrollViewer; }
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(d, i);
                var sv = FindScrollViewer(child);
                if (sv != null) { return sv; }
            }

            return null;
        }



        /// <summary>
        /// Scrolls the tree 50 units further down after the view model reports an item change; does
        /// nothing if no ScrollViewer is found yet.
        /// </summary>
        public void vm_TreeViewItemModificationReceived()
        {
            ScrollViewer viewer = FindScrollViewer(CustomTree);
            if (viewer != null)
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + 50);
        }

        #endregion
        /// <summary>
        /// Closes the window when the root reports a REST API error; a false argument is ignored.
        /// </summary>
        private void Root_RestAPIFailed(bool isAPIError)
        {
            try
            {
                if (isAPIError)
                {
                    // Dispatcher.Invoke runs the close on the window's own thread, so the event
                    // may be raised from a background thread.
                    this.Dispatcher.Invoke(() => { this.Close(); });
                }
            }
            catch (Exception)
            {
                // If the normal close throws, the window is closed with a false dialog result
                // instead.
                this.DialogResult = false;
                this.Close();
            }
        }

        private void SetNetworkVerifyLink(bool isSelected)
        {
        }

        /// <summary>
        /// Copies the UNC path and credentials from the verify-network view model onto the window's
        /// public properties.
        /// </summary>
        private void WindowContext_updateMapDrivePath(object sender, VerifyNetworkPathWindowViewModel vm)
        {
            try
            {
                this.NetworkMapDrivePath = vm.UNCPath;
                this.NetworkUserName = vm.Username;
                this.NetworkPassword = vm.Password;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the status in _status before closing so the caller can read it afterwards.
        /// </summary>
        private void WindowContext_DriveBrowseWindowCloseReceived(bool status)
        {
            _status = status;
            Close();
        }


        #region Window Events

        /// <summary>
        /// Custom caption handling: the top 40 pixels act as the title bar, and a left button press
        /// anywhere drags the window.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var window = sender as Window;

            // Clicks whose source is not a UIElement, such as text runs, are left alone.
            if (window == null || !(e.OriginalSource is UIElement))
            {
                return;
            }

            Point ptMouse = e.MouseDevice.GetPosition(this);

            // Right-click in the caption strip shows the system menu at the cursor; e.g. a click
            // at (100, 20) opens it at screen point (Left + 100, Top + 20).
            if (e.ChangedButton == MouseButton.Right && ptMouse.Y < 40)
            {
                SystemCommands.ShowSystemMenu(window, new Point(Left + ptMouse.X, Top + ptMouse.Y));
            }
            else
            {
                // Marking caption-strip clicks handled keeps them from reaching controls under the
                // strip.
                if (ptMouse.Y < 40)
                {
                    e.Handled = true;
                }

                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                }
            }
        }

        /// <summary>
        /// The owner is re-enabled on every close path, including the title-bar close, not just
        /// through CloseWindow.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // With no owner the null-coalescing gives true, so nothing is changed.
                if (!(this.Owner?.IsEnabled ?? true))
                {   // Ensure Parent Window enabled always after close the TreeViewWindow
                    this.Owner.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handler for FileSelectionChangedEvent; it keeps the caller-visible selection in step
        /// with the view model.
        /// </summary>
        private void UpdateSelectedItems(IList<string> selectedItems)
        {
            this.SelectedItems = selectedItems;
        }

        /// <summary>
        /// Closes the window on the view model's request, then cancels the tree's static loading
        /// work.
        /// </summary>
        private void CloseWindow(bool val)
        {
            try
            {
                // Setting DialogResult is what the caller of ShowDialog reads; if the window was
                // not opened as a dialog this throws, and the catch skips the remaining steps.
                this.DialogResult = val;
                if (!(this.Owner?.IsEnabled ?? true))
                {   // Ensure Parent Window enabled always after close the TreeViewWindow
                    this.Owner.IsEnabled = true;
                }
                this.Close();
                // Cancellation is static on DirectoryNodeViewModel, so it affects loading started
                // by any tree, not just this window's root.
                DirectoryNodeViewModel.CancelTasks();
                DirectoryNodeViewModel.CheckCancellationToken.Cancel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handler for the root's TreeLoadingStatusChangedEvent; the view model exposes the flag to
        /// the view.
        /// </summary>
        private void SetTreeLoadingState(bool isLoading)
        {
            this.windowContext.IsTreeLoading = isLoading;
        }
        #endregion

        /// <summary>
        /// Window-level preview handler: it sees keys before the tree does and decides which ones
        /// reach child controls.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Keys typed into a text box, such as the tree's new-folder name, stay with that box.
                if (e.OriginalSource is TextBox)
                {
                    return;
                }
                // Up and Down are only recorded and not marked handled, so the tree still moves
                // its selection.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    UpDownKeyPressed = true;
                }
                //bug #11477: shortcut keys for folder-file selection screen
                // While Alt is held WPF reports e.Key as Key.System.
                else if (e.Key == Key.System && Keyboard.IsKeyDown(Key.O) || e.Key == Key.Enter)
                {
                    // Alt+O or Enter acts as OK only when the Restore button is hidden; with &&
                    // binding tighter than ||, Enter alone matches without Alt.
                    if (!windowContext.IsRestoreButtonVisible)
                        windowContext.HandleKeyDown(sender, Key.Enter);

                    e.Handled = true;
                }
                else if (e.Key == Key.System && Keyboard.IsKeyDown(Key.R))
                {
                    // Alt+R triggers Restore only while that button is visible, but the key is
                    // swallowed either way.
                    if (windowContext.IsRestoreButtonVisible)
                        windowContext.HandleKeyDown(sender, Key.R);
                    e.Handled = true;
                }
                else if (e.Key == Key.System && Keyboard.IsKeyDown(Key.C) || e.Key == Key.Escape)
                {
                    // Alt+C and Escape both map to the view model's cancel handling.
                    windowContext.HandleKeyDown(sender, Key.Escape);
                    e.Handled = true;
                }
                else if (e.Key == Key.System && Keyboard.IsKeyDown(Key.Space) && Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    // Alt+Space opens the system menu at a fixed point just below the 40-pixel
                    // caption strip.
                    SystemCommands.ShowSystemMenu(this, new Point(Left + 5, Top + 43));
                    e.Handled = true;
                }
                else if (e.Key == Key.System)
                {
                    // Other Alt combinations pass through, so access keys defined in the view
                    // still work.
                    e.Handled = false;
                }
                else
                {
                    // Every remaining key is swallowed here, so typing letters does not reach the
                    // tree or buttons.
                    e.Handled = true;
                }

            }
            catch (Exception)
            {
            }
        }

        private void Window_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (UpDownKeyPressed)
            {
                // After arrow-key navigation the tree's selected item is synced to the keyboard
                // position, and the highlight brush is cleared.
                CustomTree.SetSelectedItem();
                if (CustomTree.highlightedNode != null)
                {
                    var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Transparent"));

                    CustomTree.highlightedNode.Background = brush;
                }
                UpDownKeyPressed = false;
            }

            // The initial focus path is applied on the first GotFocus only; later focus changes
            // leave the selection alone.
            if (!string.IsNullOrEmpty(FocusedItemPath) && _focusCount == 0)
            {
                CustomTree.FocusItem(FocusedItemPath, true);
                _focusCount++;
            }
        }
    }
}
