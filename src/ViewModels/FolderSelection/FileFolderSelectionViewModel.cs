/*
 * Drives the folder selection window: it keeps the window it was built for, reads that window's
 * tree control and root node directly, and passes results out only through events. OK, which is
 * also reached through Restore, Enter and R, gathers either the checked paths or the one selected
 * path, then raises FileSelectionChangedEvent and after it CloseWindowEvent(true). Cancel raises
 * only CloseWindowEvent(false), so the window's own handler does the closing. The network backup
 * action shows a modal verification window, passes on its view model, adds the verified share
 * under the root and announces the change to the tree. Failures in both actions are traced and
 * swallowed, and the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LanvaRen;
using LanvaRen.ViewModels.BaseViewModels;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.Folder_Selection;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.MessageBoxServices;
using LanvaRen.ViewModels.Utility;
using LanvaRen.Views.Windows.NetworkPathBox;

namespace BriveDor.ViewModels.FolderSelection
{
    /// <summary>
    /// View model of TreeViewWindow: OK hands the chosen paths to the window and closes it, Cancel
    /// closes it, and the network backup action adds a verified network path to the tree.
    /// </summary>
    public class FileFolderSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Carries either the checked paths or a list holding the selected node's path; that list
        /// is empty when no DirectoryNodeViewModel is selected.
        /// </summary>
        public delegate void FileSelectionChanged(IList<string> selectedItems);
        public event FileSelectionChanged FileSelectionChangedEvent;
        /// <summary>
        /// Carries true after OK has handed over the paths and false from Cancel; the view model
        /// never closes the window itself.
        /// </summary>
        public delegate void CloseWindowHandler(bool dialogResult);
        public event CloseWindowHandler CloseWindowEvent;
        /// <summary>
        /// Raised only after the verification window reports success, and before the share node is
        /// added to the tree.
        /// </summary>
        public event EventHandler<VerifyNetworkPathWindowViewModel> updateMapDrivePath;
        /// <summary>
        /// Raised whenever verification succeeds, even when the path has too few parts for a node
        /// to be added.
        /// </summary>
        public event Action TreeViewItemModificationReceived;

        #region Fields
        /// <summary>
        /// The constructor dereferences this window's CustomTree.treeView, so the window's tree
        /// must already exist when the view model is built.
        /// </summary>
        private readonly TreeViewWindow window;
        private string title;
        private string description;
        private FolderSelectionType folderSelectionType;
        private bool isOkButtonEnabled;
        private bool isNetworkBackupOption;
        private bool isTreeLoading;
        #endregion

        public FileFolderSelectionViewModel(TreeViewWindow window)
        {
            this.window = window;
            // Every command can always execute, so IsOkButtonEnabled is the gate, checked in
            // HandleKeyDown. RestoreCommand runs the same code as OkCommand.
            OkCommand = new RelayCommand(o => OkCommandExecute(), o => true);
            CancelCommand = new RelayCommand(o => CloseWindowEvent?.Invoke(false), o => true);
            RestoreCommand = new RelayCommand(o => OkCommandExecute(), o => true);
            NetworkBackupCommand = new RelayCommand(o => NetworkBackupCommandExecute(), o => true);
            // OK starts disabled when nothing is preselected; choosing or checking a node enables it.
            window.CustomTree.treeView.SelectedItemChanged += (s, e) => IsOkButtonEnabled = true;
            // Registered on the tree, this handler catches Checked routed events that bubble up
            // from any check box inside it. Nothing here sets IsOkButtonEnabled back to false, so
            // unchecking every box leaves OK enabled.
            window.CustomTree.treeView.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler((s, e) => IsOkButtonEnabled = true));
        }

        #region Properties
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// When set, a folder chosen in a tree without check boxes must be writable before OK
        /// closes the window.
        /// </summary>
        public bool IsWriteAccessValidationNeeded { get; set; }

        public FolderSelectionType FolderSelectionType
        {
            get { return folderSelectionType; }
            set
            {
                // Both notices are raised without a change check. IsRestoreButtonVisible has no
                // setter and is computed from this value, so its notice has to be raised here.
                folderSelectionType = value;
                RaisePropertyChanged("FolderSelectionType");
                RaisePropertyChanged("IsRestoreButtonVisible");
            }
        }

        public FileSelectionType FileSelectionType { get; set; }

        /// <summary>
        /// Decides how OkCommandExecute collects its result: the checked paths from the root node
        /// when true, the selected node otherwise.
        /// </summary>
        public bool IsCheckBoxVisible { get; set; }

        public bool IsNetworkBackupOption
        {
            get { return isNetworkBackupOption; }
            set { SetProperty(ref isNetworkBackupOption, value); }
        }

        public bool IsServerBackupRestore { get; set; }

        /// <summary>
        /// In this class only the tree handlers wired in the constructor set it, and they always
        /// set it to true.
        /// </summary>
        public bool IsOkButtonEnabled
        {
            get { return isOkButtonEnabled; }
            set { SetProperty(ref isOkButtonEnabled, value); }
        }

        public bool IsSelectiveSyncWindow { get; set; }

        public bool IsSyncEnabled { get; set; }

        public string WindowSelectionType { get; set; }

        public bool IsTreeLoading
        {
            get { return isTreeLoading; }
            set { SetProperty(ref isTreeLoading, value); }
        }

        /// <summary>
        /// Restore trees show Restore in place of OK.
        /// </summary>
        public bool IsRestoreButtonVisible
        {
            get { return FolderSelectionType == FolderSelectionType.Restore; }
        }

        public RelayCommand OkCommand { get; }
        public RelayCommand CancelCommand { get; }
        public RelayCommand RestoreCommand { get; }
        public RelayCommand NetworkBackupCommand { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Enter acts as OK and R as Restore while OK is enabled; Escape acts as Cancel.
        /// </summary>
        public void HandleKeyDown(object sender, Key key)
        {
            // Enter is tested before R. R runs RestoreCommand, which does what OK does, whether or
            // not IsRestoreButtonVisible is set. Escape cancels even while OK is disabled, and the
            // sender is not used.
            if (key == Key.Enter && IsOkButtonEnabled)
            {
                OkCommand.Execute(null);
            }
            else if (key == Key.R && IsOkButtonEnabled)
            {
                RestoreCommand.Execute(null);
            }
            else if (key == Key.Escape)
            {
                CancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// A tree with check boxes hands back its checked paths; one without hands back its
        /// selected node.
        /// </summary>
        private async void OkCommandExecute()
        {
            // An async void method has no caller that could receive an exception. This catch is
            // what keeps failures from escaping, including those raised after an await, and the
            // window then stays open.
            try
            {
                IList<string> selectedItems;
                if (IsCheckBoxVisible)
                {
                    // TreeNodes[0] is taken as the root; when TreeNodes is empty this line throws
                    // and control lands in the catch.
                    selectedItems = await window.TreeNodes[0].GetAllSelectedItems();
                }
                else
                {
                    // The as cast gives null when nothing is selected or the selected item is of
                    // another type; OK then still closes with an empty list.
                    DirectoryNodeViewModel selectedNode = window.CustomTree.treeView.SelectedItem as DirectoryNodeViewModel;
                    selectedItems = selectedNode == null ? new List<string>() : new List<string> { selectedNode.FullPath };
                    // The conditions short-circuit, so the awaited write check runs only when
                    // validation is on and a non-empty path exists. A denied check shows a message
                    // and returns before either event is raised, which leaves the window open for
                    // another choice.
                    if (IsWriteAccessValidationNeeded && selectedItems.Count > 0 && !string.IsNullOrEmpty(selectedItems[0])
                        && !(await ObjUtil.ChkforWriteAccess_Folder(selectedItems[0], true)))
                    {
                        BriveDorMessageBoxForm.Show(LocalizationUtility.GetLocalizationString("MSG_FOLDER_WRITE_PERMISSION_DENIED"), PopupType.PopUpWithOkButton, WindowType.Shell);
                        return;
                    }
                }
                // The paths are handed over before the close request, so subscribers already have
                // them when the window closes.
                FileSelectionChangedEvent?.Invoke(selectedItems);
                CloseWindowEvent?.Invoke(true);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in FileFolderSelectionViewModel.OkCommandExecute" + ex.Message);
            }
        }

        /// <summary>
        /// Opens the network path check; a verified path is handed to the window and added to the
        /// tree as the saved network paths are.
        /// </summary>
        private void NetworkBackupCommandExecute()
        {
            try
            {
                // Because the tree window owns it, the verification window stays above that
                // window, and ShowDialog blocks until it closes.
                VerifyNetworkPathWindow verifyWindow = new VerifyNetworkPathWindow(true) { Owner = window };
                verifyWindow.ShowDialog();
                if (!verifyWindow.status)
                {
                    return;
                }
                updateMapDrivePath?.Invoke(this, verifyWindow.VerifyNetworkPathWindowVM);
                // Only server and share are kept. A UNCPath of \\srv\docs\sub trims to
                // srv\docs\sub, splits into srv, docs and sub, and yields \\srv\docs\ with a
                // trailing backslash; \\srv alone gives one part and adds no node.
                string[] route = verifyWindow.VerifyNetworkPathWindowVM.UNCPath.Trim('\\').Split('\\');
                if (route.Length > 1)
                {
                    string sharePath = "\\\\" + route[0] + "\\" + route[1] + "\\";
                    DirectoryNodeViewModel root = window.TreeNodes[0];
                    // The share path serves as both the name and the full path of the new child of
                    // the root node.
                    root.AddChildNode(new DirectoryNodeViewModel(sharePath, sharePath, DirectoryNodeType.Folder, root, false));
                }
                TreeViewItemModificationReceived?.Invoke();
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in FileFolderSelectionViewModel.NetworkBackupCommandExecute" + ex.Message);
            }
        }
        #endregion
    }
}
