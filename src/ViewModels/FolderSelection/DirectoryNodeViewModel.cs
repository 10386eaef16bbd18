using GarviNix.Utility;
using BriveDorModels.AdvanceFilters;
using BriveDorModels.Backup;
using BriveDorModels.DiskImage;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.MessageBoxServices;
using LanvaRen.ViewModels.Utility;
using LanvaRen.Views.Windows.NetworkPathBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sync;

namespace LanvaRen.ViewModels.FolderSelection
{
    public class DirectoryNodeViewModel : INotifyPropertyChanged
    {

        #region Win32 API's
        /// <summary>
        /// Managed copy of the shell's file-info record. Sequential layout with Unicode strings
        /// keeps field order and sizes matching what SHGetFileInfo writes, and Marshal.SizeOf of
        /// this struct is passed to that call as the buffer size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        protected struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// Fixed inline buffer of 260 characters; it is the only field read back, after a
            /// display-name query.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            /// <summary>
            /// Fixed inline buffer of 80 characters for the type name; it must stay so that the
            /// struct size matches, but nothing here reads it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Declared with the Unicode character set so the display name comes back as UTF-16.
        /// GetDisplayNameFromDrive treats a return other than IntPtr.Zero as success for the
        /// display-name flag it passes.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        protected static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes,
            ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
        #endregion

        #region Constants

        /// <summary>
        /// Flag asking SHGetFileInfo to fill szDisplayName with the name the shell shows for the
        /// path.
        /// </summary>
        private const uint SHGFI_DISPLAYNAME = 0x000000200;

        #endregion

        #region Public Delegates
        public delegate void TreeLoadingStatusChanged(bool isLoading);
        /// <summary>
        /// Raised only on the root node by NotifyTreeLoadingStatus, whichever node in the tree is
        /// loading. The root constructor subscribes WaterMarkVisibiltyHandle to it, and outside
        /// listeners attach to the root to drive a busy indicator.
        /// </summary>
        public event TreeLoadingStatusChanged TreeLoadingStatusChangedEvent;
        public delegate void NetworkNodeSelected(bool isSelected);
        /// <summary>
        /// Raised on the root by ShowHideNetworkAccessLink: true once a network root or a server
        /// node has loaded its children, false when an ordinary folder is expanded.
        /// </summary>
        public event NetworkNodeSelected NetworkNodeSelectedEvent;
        public delegate void APIFailed(bool status);
        /// <summary>
        /// Raised through OnRestAPIFailed, which derived view models can call.
        /// </summary>
        public event APIFailed RestAPIFailed;
        #endregion

        #region Public variables

        /// <summary>
        /// Static, so shared by every node of every tree. PopulateChild holds it around each
        /// directory read, so only one background child load reads the file system at a time.
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Serialises DoRefresh across all nodes, so two refresh diffs never run at the same time.
        /// </summary>
        private static readonly object _refreshlockObject = new object();

        /// <summary>
        /// Held by AddChildNode and by the regroup-and-sort step in AddChildNodes, so that adding a
        /// single child and replacing the whole collection do not interleave.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Held for the whole of CheckNodes, so a second caller waits until the first one has
        /// applied all of its paths.
        /// </summary>
        private static readonly object _lockCheck = new object();

        /// <summary>
        /// Guards only the read or swap of the Children reference; enumerating or editing the
        /// returned collection is not covered by it.
        /// </summary>
        private static readonly object lockAssignChildObj = new object();
        #endregion

        #region Private variables

        /// <summary>
        /// Kept in step with _checkedState by UpdateChecked. IsChecked reads this two-valued flag,
        /// while the tri-state value the traversal code uses lives in _checkedState.
        /// </summary>
        private bool _isChecked = false;

        private bool _isAutoChecked = false;

        private bool _isVisible = true;

        private bool _isExpanded = false;

        /// <summary>
        /// Starts true. Assigning NodeType File, the root constructor and empty listings turn it
        /// off, and DoRefresh turns it back on when children appear.
        /// </summary>
        private bool _isExpandable = true;

        /// <summary>
        /// Set for local paths in backup-destination trees, so RefreshAsync returns at once for
        /// those nodes.
        /// </summary>
        private bool _isExpandableRestricted = false;

        /// <summary>
        /// True once children have been loaded. OnExpand rebuilds the children from scratch only
        /// while it is false, and the failure paths of network loading reset it so that the next
        /// expand retries.
        /// </summary>
        private bool _isExpandedOnce = false;

        private bool _isExcluded = false;

        private bool _isCheckBoxVisible = true;

        /// <summary>
        /// Starts true, but the property always reports false for backup-destination trees,
        /// whatever is stored here.
        /// </summary>
        private bool _isContextMenuOpen = true;

        private bool _isContextMenuDisabled = false;

        private bool showNetworkNode = false;

        /// <summary>
        /// Bound to the empty-tree watermark; only WaterMarkVisibiltyHandle changes it.
        /// </summary>
        private bool _isWaterMarkVisible = false;

        /// <summary>
        /// Characters still allowed in a new folder name: 247 minus the length of FullPath, set
        /// only by the child constructor. For FullPath D:\Work\ (8 characters) 239 remain; the root
        /// keeps 0, so FolderName rejects any name typed there.
        /// </summary>
        private readonly int FolderCharsRemaining;

        /// <summary>
        /// Number of children counted as checked. UpdateChildCheckedCount moves it by one and keeps
        /// it between 0 and GetValidChildCount(), and SetChildCheckedCount resets it after a whole
        /// subtree has changed.
        /// </summary>
        private long _childCheckedCount;

        /// <summary>
        /// Paths of the default backup set, refilled by GetSpecialFolderNodes whenever a root
        /// expands. It is shared by all trees and stays null until the first expansion, which is
        /// why readers test it for null first.
        /// </summary>
        private static List<string> _specialFolders;

        /// <summary>
        /// Special-folder paths that GetSelectedChildrenItems has already returned from this node;
        /// it is used to skip their descendants and lives as long as the node.
        /// </summary>
        private List<string> selectedSpecialFolderFiles = new List<string>();
        
        #endregion Private variables

        #region Constructors/Destructor

        /// <summary>
        /// Constructor for the tree view/Root node.
        /// </summary>
        /// <param name="isCheckboxVisible"></param>
        /// <param name="showFiles"></param>
        /// <param name="areExclusionsRequired"></param>
        /// <param name="isExpanded"></param>
        public DirectoryNodeViewModel(bool isCheckboxVisible, bool showFiles = true, bool areExclusionsRequired = true,
            bool isExpanded = true, bool isExpandable = false, FolderSelectionType folderSelectionType = FolderSelectionType.Default,
            bool isContextMenuDisabled = false,List<string> selectedList=null, FileSelectionType fileSelectionType = FileSelectionType.Default, bool showNetworkNode = false, bool isNetworkNode = false)
        {
            // The root stands for the machine. Its empty FullPath is what LeftArrowExecute,
            // CheckNodes_AfterExpand, PopulateChild and AddorRemoveCheckedItems use to recognise
            // it.
            Name = "This PC";
            NodeType = DirectoryNodeType.ThisPC;

            // Created once here and handed by reference to every descendant, so RemoveUNCPath on
            // any node records into this same list.
            RemovedNodes = new List<string>();
            // A network-list root starts with no name and an Undefined type instead of the machine
            // node.
            if (isNetworkNode)
            {
               Name= "";
               NodeType = DirectoryNodeType.Undefined;
            }
            //To identify if the tree is invoked from dedup restore screen
            this.FolderSelectionType = folderSelectionType;
            // Assigned before IsContextMenuDisabled below, because that setter reads fileSelection
            // to force the menu off in backup-destination trees.
            fileSelection = fileSelectionType;
            IsCheckBoxVisible = isCheckboxVisible;
            ShowFiles = showFiles;
            AreExclusionsRequired = areExclusionsRequired;
            // The root starts non-expandable; OnExpand fills its children when IsExpanded is set,
            // and DoRefresh can turn the flag on later.
            IsExpandable = false;
            IsContextMenuDisabled = isContextMenuDisabled;

            Level = 0;
            FullPath = string.Empty;
            IsChildNode = false;
            this.ShowNetworkNode = showNetworkNode;


            // The static setter ignores null, so a root built without a list keeps whatever
            // selection an earlier tree left in SelectedList.
            SelectedList = selectedList;
           
            // Both sources are static, so building a new root replaces them for every node already
            // alive. CancelTasks cancels only the directory-load source.
            CancellationTokenSource = new CancellationTokenSource();
            CheckCancellationToken = new CancellationTokenSource();
            // The root listens to its own loading event, so the watermark is recalculated whenever
            // any node in the tree starts or finishes loading.
            TreeLoadingStatusChangedEvent += new TreeLoadingStatusChanged(WaterMarkVisibiltyHandle);
           
        }


        /// <summary>
        /// Constructor for Child nodes
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fullPath"></param>
        /// <param name="nodeType"></param>
        /// <param name="parentNode"></param>
        public DirectoryNodeViewModel(string name, string fullPath, DirectoryNodeType nodeType, DirectoryNodeViewModel parentNode,bool isNetworkComputer=false)
        {
            FullPath = fullPath;
            FolderCharsRemaining = 247 - FullPath.Length;
            NodeType = nodeType;
            Parent = parentNode;
            // parentNode is dereferenced on the following lines, so a parent is required here; the
            // null-conditional only affects how Level is computed.
            Level = parentNode?.Level + 1 ?? 0;
            FolderSelectionType = parentNode.FolderSelectionType;

            Name = name;
            // Special-folder status is inherited, so every node below a special-folder node is
            // treated as one by OnSpecialFolderCheck and skipped by the selection readers.
            IsSpecialFolder = parentNode.IsSpecialFolder;
            ShowFiles = parentNode.ShowFiles;
            // Shares the root's list instance instead of copying it, so removals recorded anywhere
            // in the tree land in one list.
            RemovedNodes = parentNode.RemovedNodes;
            // Outside Sync trees, checkboxes disappear when files are hidden, when a disk image is
            // being picked, or in Exclude trees. Sync trees always go on to the network rules
            // below.
            if ((FolderSelectionType != FolderSelectionType.Sync) && (!ShowFiles || parentNode.fileSelection==FileSelectionType.Image || parentNode.FolderSelectionType== FolderSelectionType.Exclude))
            {
                IsCheckBoxVisible = false;
            }
            else
            {

                // This node's IsNetworkRoot is still false here because object initializers such
                // as the one setting IsNetworkRoot run after the constructor, so the test turns on
                // the parent: computers listed directly under the Network root get no checkbox.
                if (IsNetworkRoot || this.Parent.IsNetworkRoot)
                {
                    IsCheckBoxVisible = false;
                }
                else if (this.Parent.Name.StartsWith("\\"))
                {
                    // Children of a node whose name begins with a backslash, such as a server node
                    // or a saved UNC entry, get a checkbox even when their parent has none.
                    IsCheckBoxVisible = true;
                }
                else
                {
                    // In all other cases visibility follows the parent.
                    IsCheckBoxVisible = parentNode.IsCheckBoxVisible;
                }
            }
            fileSelection = parentNode.fileSelection;
            AreExclusionsRequired = parentNode.AreExclusionsRequired;
            IsContextMenuDisabled = parentNode.IsContextMenuDisabled;
            // The sync root folder is handed down so that OpenFolderCmdExecute can prefix it to
            // FullPath.
            CloudDriveSyncLocation = parentNode.CloudDriveSyncLocation;
            ShowNetworkNode = parentNode.ShowNetworkNode;
            SelectedList = SelectedList;
            // Only direct children of the machine node take the constructor argument; deeper nodes
            // inherit the flag, so a whole network-computer subtree is marked once at its top.
            IsNetworkComputer = parentNode == null || parentNode.Name == "This PC" ? isNetworkComputer : parentNode.IsNetworkComputer;
            //If  SelectionType as Backup and BackupDestinationWithoutNetwork only local drives are visible
            if (fileSelection == FileSelectionType.BackupDestination || fileSelection == FileSelectionType.BackupDestinationWithoutNetwork)
            {
                // In backup-destination trees a local path such as D:\ is shown but cannot be
                // opened; UNC paths and network-computer nodes stay browsable.
                if (!(FullPath.StartsWith("\\") || IsNetworkComputer))
                {
                    IsExpandable = false;
                    IsExpandRestricted = true;
                }
            }
            IsChildNode = true;
            // Drive nodes sit at level 1 under the machine root; FixedDrive, NetworkDrive and
            // RemovableDrive all contain the text Drive, so each of them fetches a readable label.
            if (Level == 1)
            {
                if (NodeType.ToString().Contains("Drive"))
                {
                    
                    // Not awaited. For fixed and removable drives the method has no await, so the
                    // label is set before the constructor continues; network drives finish later
                    // and announce the label through PropertyChanged.
                    GetDriveVolumeLabel(Name);
                }
  
            }
            // A new node starts in its parent's checked or unchecked state. Under an indeterminate
            // parent it stays unchecked, because TraverseDown ignores that state.
            TraverseDown(parentNode.NodeCheckedState, CheckCancellationToken.Token);
           
        }

        private async Task GetDriveVolumeLabel(string name)
        {
            // Drive names arrive as D:\; trimming gives D:, which is used both for DriveInfo and
            // inside the labels.
            string path = name.TrimEnd('\\');
            try
            {

                DriveInfo myDrive = new DriveInfo(path);
                // We'll only look at INTERNAL (fixed) and REMOVABLE drives.
                if (myDrive.DriveType == DriveType.Fixed || myDrive.DriveType == DriveType.Removable)
                {
                    // A drive that is not ready, such as an empty card reader, or one without a
                    // label gets a generic name like Local Disk (C:); a volume labelled Data on D:
                    // shows as Data (D:).
                    if (!myDrive.IsReady || string.IsNullOrEmpty(myDrive.VolumeLabel))
                    {
                        VolumeLabel= (myDrive.DriveType == DriveType.Fixed ? "Local Disk" : "Removable Disk") + $" ({path})";
                        return ;
                    }

                    VolumeLabel = myDrive.VolumeLabel + $" ({path})";
                }
                else if (myDrive.DriveType == DriveType.Network)
                {
                    string displayName = string.Empty;
                    // The shell query runs on the thread pool so that a slow or disconnected share
                    // does not stall the calling thread; the lambda captures displayName for the
                    // out value.
                    bool result = await Task.Run(() => GetDisplayNameFromDrive(path, out displayName));
                    if (result)
                    {
                        VolumeLabel = displayName;
                    }
                    else
                    {
                        // Falls back to the remote name of the mapping, giving for example
                        // \\server\share (Z:), and finally to a generic Network Drive (Z:).
                        if (WNetGetConnection(path, out string volLabel) == (int)NetError.ERROR_SUCCESS && !string.IsNullOrEmpty(volLabel))
                        { 
                            VolumeLabel=volLabel + $" ({path})";
                        }
                        else
                        {
                            VolumeLabel= $"Network Drive ({path})";
                        }
                    }
                }
                else
                {
                    // Any other drive type shows just its enum name, such as CDRom.
                    VolumeLabel= $"{myDrive.DriveType}";
                }
            }
            catch
            {
                // Any failure, including DriveInfo rejecting the name, leaves the bare drive
                // letter as the label.
                VolumeLabel=path;
            }
        }

        /// <summary>
        /// Returns the remote name of a mapped drive.
        /// </summary>
        private static int WNetGetConnection(string localName, out string volLabel)
        {
            // A 260-character buffer; its capacity goes in by reference as the length, and the
            // integer result is returned unchanged so the caller can compare it with
            // NetError.ERROR_SUCCESS.
            StringBuilder remoteName = new StringBuilder(260);
            int length = remoteName.Capacity;
            int result = CheckMapDrive.WNetGetConnection(localName, remoteName, ref length);
            volLabel = remoteName.ToString();
            return result;
        }

        /// <summary>
        /// Returns the shell display name of a drive.
        /// </summary>
        private static bool GetDisplayNameFromDrive(string drivePath, out string displayName)
        {
            displayName = null;
            try
            {
                // The shell is given the drive root with a trailing backslash, for example Z:\.
                string rootPath = drivePath.EndsWith("\\") ? drivePath : drivePath + "\\";
                SHFILEINFO fileInfo = default(SHFILEINFO);
                // Success needs both a nonzero return and a non-empty name. Anything else,
                // including an exception while marshalling, makes the caller fall back to the
                // mapping name.
                if (SHGetFileInfo(rootPath, 0, ref fileInfo, (uint)Marshal.SizeOf(typeof(SHFILEINFO)), SHGFI_DISPLAYNAME) != IntPtr.Zero
                    && !string.IsNullOrEmpty(fileInfo.szDisplayName))
                {
                    displayName = fileInfo.szDisplayName;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion Constructors/Destructor

        #region Properties

        /// <summary>
        /// Set by the constructors and, for server nodes, by SelectedDrive. Drive nodes hold the
        /// drive root such as C:\, while the machine and network roots hold an empty string.
        /// </summary>
        public string FullPath { get; private set; } = string.Empty;
        public string Name { get; protected set; }

        private string volumeLabel;
        public string VolumeLabel
        {
            get
            {
                // Falls back to Name until a label is set, so nodes that are not drives always
                // show their name.
                if (!string.IsNullOrEmpty(volumeLabel))
                {
                    return volumeLabel;
                }
                return Name;
            }
            set
            {
                if (volumeLabel != value)
                {
                    volumeLabel = value;
                    RaisePropertyChanged("VolumeLabel");
                }
            }
        }

        /// <summary>
        /// Static: the most recently opened network computer name, set by SelectedDrive before its
        /// backslash prefix is added.
        /// </summary>
        public static string ServerName { get; private set; }

        public bool SelectThicPC { get; private set; }
        public string CloudDriveSyncLocation { get; set; } = string.Empty;

        /// <summary>
        /// Lower-cased UNC paths removed by the user in this tree; RemoveUNCPath appends to it
        /// without duplicates.
        /// </summary>
        public List<string> RemovedNodes { get; set; }

        /// <summary>
        /// Static list of network device names that GetUnSelectedChildrenItems turns into \\name
        /// entries; the setter replaces the whole list.
        /// </summary>
        public static List<string> AllNetworkDevices
        {
            get
            {
                if (allNetworkDevices.Count == 0)
                {
                    Task.Run(async () =>
                    {
                        return await new NetworkListModel(ObjUtil).allNetworkdrivers;
                    });
                }
                return allNetworkDevices;
            }
            set
            {
                allNetworkDevices = value;
            }
        }

        private bool _isOpenFolderEnabled = false;

        /// <summary>
        /// Enabled whenever UpdateCheckedStateBasedOnChildsCheckedCount finds the node checked or
        /// indeterminate.
        /// </summary>
        public bool IsOpenFolderEnabled
        {
            get
            {
                return _isOpenFolderEnabled;
            }
            set
            {
                if (_isOpenFolderEnabled != value)
                {
                    _isOpenFolderEnabled = value;
                    RaisePropertyChanged("IsOpenFolderEnabled");
                }
            }
        }

        private static List<string> _selectedList = new List<string>();

        /// <summary>
        /// Static list of selected paths shared by every tree. AddorRemoveCheckedItems replaces it
        /// on each check change, and the expand and refresh paths filter it by prefix to reapply
        /// saved selections; assigning null is ignored.
        /// </summary>
        public static List<string> SelectedList
        {
            get
            {
                return _selectedList;
            }
            set
            {
                if (value != null)
                {
                    _selectedList = value;
                }
            }
        }

        /// <summary>
        /// False only for a root built by the first constructor. OnExpand uses it to choose between
        /// the drive-level loading branches and ordinary folder loading.
        /// </summary>
        public bool IsChildNode { get; private set; }

        public bool IsSyncEnabled { get; set; }

        public bool IsContextMenuOpen
        {
            get
            {
                //if the tree is for backup location browse then remove create folder option
                if(fileSelection== FileSelectionType.BackupDestination)
                {
                    return false;
                }
                return _isContextMenuOpen;
            }
            set
            {
                // Opening or closing the menu clears the typed name and the error text, so each
                // opening starts with an empty input.
                if (value != _isContextMenuOpen)
                {
                    _isContextMenuOpen = value;
                    FolderName = string.Empty;
                    FolderCreateErrorMsg = string.Empty;
                    RaisePropertyChanged("IsContextMenuOpen");
                }
            }
        }

        private string _folderName = null;
        public string FolderName
        {
            get
            {
                return _folderName;
            }
            set
            {
                // Runs only when the text changes. The error is cleared first, then may be
                // replaced by the path-length message and after that by the invalid-name message,
                // so the last rule that fails is the one shown.
                if (value != _folderName)
                {
                    FolderCreateErrorMsg = string.Empty;
                    // No room left at all, which is always the case on the root, empties the name.
                    if (FolderCharsRemaining <= 0)
                    {
                        value = string.Empty;
                        FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_PATH_LONG");
                    }
                    else if (value.Length > FolderCharsRemaining)
                    {
                        // A name that is too long is cut to what fits: with 10 characters left,
                        // ProjectsArchive becomes ProjectsAr, and the length message stays
                        // visible.
                        if (value.Length > FolderCharsRemaining)
                        {
                            FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_PATH_LONG");
                        }                        
                        value = value.Substring(0, FolderCharsRemaining);
                    }
                    if (value.Length > 0 || value.Length == 0)
                    {
                        _folderName = value;
                        // A name containing characters from Path.GetInvalidFileNameChars is kept
                        // but flagged; CreateFolderCommandExecute then refuses to create it.
                        if (!CheckInvalidFolderName(value))
                        {
                            FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_INVALID_FOLDER_NAME");
                        }
                        RaisePropertyChanged("FolderName");
                    }                    
                }
            }
        }

        private string _folderCreateErrorMsg = string.Empty;
        /// <summary>
        /// Bound to the error line under the new-folder box; CreateFolderCommandExecute also sets
        /// it from its worker thread.
        /// </summary>
        public string FolderCreateErrorMsg
        {
            get
            {
                return _folderCreateErrorMsg;
            }
            set
            {
                if (value != _folderCreateErrorMsg)
                {
                    _folderCreateErrorMsg = value;
                    RaisePropertyChanged("FolderCreateErrorMsg");
                }
            }
        }

        private DirectoryNodeType _nodeType = DirectoryNodeType.File;
        private CheckedState _checkedState;
        private FolderSelectionType _folderSelectionType;
        /// <summary>
        /// Copied from the root to every child. It steers checkbox visibility, the .img file
        /// filter, context-menu rules and which drives and network entries OnExpand loads.
        /// </summary>
        public FileSelectionType fileSelection { get; set; }
        /// <summary>
        /// Copied from parent to child; on the root, OnExpand switches on it to decide which
        /// drives, special folders and network entries to load.
        /// </summary>
        public FolderSelectionType FolderSelectionType
        {
            get
            {
                return _folderSelectionType;
            }
            set
            {
                if (value != _folderSelectionType)
                {
                    _folderSelectionType = value;
                    RaisePropertyChanged("FolderSelectionType");
                }
            }
        }
        /// <summary>
        /// Tri-state value read by the traversal code; changing it only raises PropertyChanged and
        /// does not propagate anything by itself.
        /// </summary>
        public CheckedState NodeCheckedState
        {
            get
            {
                return _checkedState;
            }
            set
            {
                if (value != _checkedState)
                {
                    _checkedState = value;
                    RaisePropertyChanged("NodeCheckedState");
                }
            }
        }


        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Only a real change runs OnChecked, which updates SelectedList and walks the
                // tree. Code that must set the flag without these side effects goes through
                // UpdateChecked, which writes _isChecked directly.
                if (_isChecked != value)
                {
                    OnChecked(value);
                }
            }
        }

        public bool IsAutoChecked
        {
            get
            {
                return _isAutoChecked;
            }
            set
            {
                if (_isAutoChecked != value)
                {
                    OnChecked(value);
                }
            }
        }

        public bool IsExpandedOnce
        {
            get
            {
                return _isExpandedOnce;
            }
            set
            {
                _isExpandedOnce = value;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                // OnExpand runs before the flag is stored, so during its synchronous part
                // IsExpanded still holds the old value. Setting false only collapses and keeps the
                // loaded children.
                if (value)
                {
                    OnExpand();
                }

                _isExpanded = value;
                // Raised even when the value did not change, so assigning the same state again
                // still refreshes the view.
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool NetworkValidSuccess { get; set; }

        public bool IsRefreshClick { get; set; }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public bool IsExpandable
        {
            get
            {
                return _isExpandable;
            }
            set
            {
                if (value != _isExpandable)
                {
                    _isExpandable = value;
                    RaisePropertyChanged("IsExpandable");
                }
            }
        }

        public bool IsExpandRestricted
        {
            get
            {
                return _isExpandableRestricted;
            }
            set
            {
                if (value != _isExpandableRestricted)
                {
                    _isExpandableRestricted = value;
                    RaisePropertyChanged("IsExpandRestricted");
                }
            }
        }

        public bool IsExcluded
        {
            get
            {
                return _isExcluded;
            }
            set
            {
                if (value != _isExcluded)
                {
                    _isExcluded = value;
                    RaisePropertyChanged("IsExcluded");
                    // An excluded node is forced unchecked through UpdateChecked, without touching
                    // SelectedList or the ancestors. Because object initializers set IsExcluded
                    // after the constructor's TraverseDown, an excluded child of a checked folder
                    // ends up unchecked.
                    if (value)
                    {
                        UpdateChecked(false, CheckedState.UnChecked);
                    }
                }
            }
        }

        public DirectoryNodeType NodeType
        {
            get
            {
                return _nodeType;
            }
            set
            {
                _nodeType = value;
                RaisePropertyChanged("NodeType");
                // Files can never expand. Since the field starts as File, it is the constructors'
                // assignment of another type that leaves a node expandable.
                if (_nodeType == DirectoryNodeType.File)
                {
                    IsExpandable = false;
                }
            }
        }

        public int Level { get; set; }

        /// <summary>
        /// Set on the top-level special-folder nodes by GetSpecialFolderNodes and inherited by all
        /// of their descendants.
        /// </summary>
        public bool IsSpecialFolder { get; private set; }

        public bool IsCheckBoxVisible
        {
            get
            {
                return _isCheckBoxVisible;
            }
            set
            {
                if (value != _isCheckBoxVisible)
                {
                    _isCheckBoxVisible = value;
                    RaisePropertyChanged("IsCheckBoxVisible");
                }
            }
        }

        public bool IsContextMenuDisabled
        {
            get
            {
                return _isContextMenuDisabled;
            }
            set
            {
                if (value != _isContextMenuDisabled)
                {
                    // Backup-destination trees always disable the menu, whatever is assigned; this
                    // branch runs only when the assigned value differs from the stored one.
                    if (fileSelection == FileSelectionType.BackupDestination)
                    {
                        _isContextMenuDisabled = true;
                    }
                    else
                    {
                        _isContextMenuDisabled = value;
                    }
                    RaisePropertyChanged("IsContextMenuDisabled");
                }
            }
        }

        public bool ShowNetworkNode
        {
            get
            {
                return showNetworkNode;
            }
            set
            {
                if (value != showNetworkNode)
                {
                    showNetworkNode = value;
                    RaisePropertyChanged("ShowNetworkNode");
                }
            }
        }

        public bool IsWaterMarkVisible
        {
            get
            {
                return _isWaterMarkVisible;
            }
            set
            {
                if (value != _isWaterMarkVisible)
                {
                    _isWaterMarkVisible = value;
                    RaisePropertyChanged("IsWaterMarkVisible");
                }
            }
        }

        public bool AreExclusionsRequired { get; set; }
        
        public bool ShowFiles { get; set; }
        
        /// <summary>
        /// True for the subtree below a network computer. CheckNodes does not resolve UNC paths
        /// against saved network entries when this is set.
        /// </summary>
        public bool IsNetworkComputer { get; set; }

        /// <summary>
        /// Set through an object initializer on the Network child that OnExpand creates. That child
        /// is left out of the valid child count and of downward check propagation.
        /// </summary>
        public bool IsNetworkRoot { get; set; }

        /// <summary>
        /// Null only for roots; GetRootNode, TraverseUp and the special-folder code climb through
        /// it.
        /// </summary>
        public DirectoryNodeViewModel Parent { get; set; }

        private ObservableCollection<DirectoryNodeViewModel> _children=new ObservableCollection<DirectoryNodeViewModel>();
        public ObservableCollection<DirectoryNodeViewModel> Children
        {
            get
            {
                lock (lockAssignChildObj)
                {
                    return _children;
                }
            }
            set
            {
                lock (lockAssignChildObj)
                {
                    _children = value;
                }
                // Replacing the collection raises Children so that bound item controls switch to
                // the new instance; edits inside the collection notify through
                // ObservableCollection itself.
                RaisePropertyChanged("Children");
            }
        }

        public RelayCommand RefreshCommand
        {
            get
            {
                // Created on first use and always executable. It runs RefreshAsync, which returns
                // at once for files, excluded nodes and restricted nodes.
                if (_refreshCommand == null)
                {
                    _refreshCommand = new RelayCommand(
                        (object o) => { RefreshAsync(); },
                        (object o) => { return true; }
                        );
                }
                return _refreshCommand;
            }
        }

        public RelayCommand RemoveUNCPathCommand
        {
            get
            {
                if (_removeUNCPathCommand == null)
                {
                    _removeUNCPathCommand = new RelayCommand(
                        o => RemoveUNCPath(),
                        o => true
                        );
                }
                return _removeUNCPathCommand;
            }
        }

        private void RemoveUNCPath()
        {
            try
            {
                // The confirmation waits 200 ms on a dispatcher timer, and the timer stops itself
                // on its first tick, so the dialog appears once and only after the command's own
                // input has been processed.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(200);
                timer.Tick += (s, e) =>
                {
                    if (s is DispatcherTimer dispatcherTimer)
                    {
                        dispatcherTimer.Stop();

                    }
                    bool? popRes = BriveDorMessageBoxForm.ShowYesNoDialog(LocalizationUtility.GetLocalizationString("MSG_REMOVE_NW_PATH_POPUP"), PopupType.YesNoMessageBox, WindowType.Shell);
                    if (popRes == true)
                    {
                        DirectoryNodeViewModel root = GetRootNode();
                        // Only direct children of the root are searched, matching by exact
                        // FullPath, so this removes a saved UNC entry at the top of the tree.
                        DirectoryNodeViewModel selectedNode = root.Children.Where((a) => a.FullPath == this.FullPath).FirstOrDefault();
                        if (selectedNode != null)
                        {
                            // Unchecking through IsChecked runs OnChecked, which also drops the
                            // path and its descendants from SelectedList before the node
                            // disappears.
                            if (selectedNode.IsChecked)
                            {
                                selectedNode.IsChecked = false;
                            }
                            // Recorded lower-cased and only once, in the list that the whole tree
                            // shares.
                            if ((RemovedNodes != null) && !RemovedNodes.Contains(selectedNode.FullPath.ToLower()))
                            {
                                RemovedNodes.Add(selectedNode.FullPath.ToLower());
                            }
                        }
                        root.Children.Remove(selectedNode);
                        // The node then leaves the view, and DirectoryHelper drops the saved
                        // network path for it.
                        DirectoryHelper.RemoveNetworkPath(selectedNode.FullPath);
                    }
                };
                timer.Start();

            }
            catch { }
        }

        public RelayCommand ViewOnWebCommand
        {
            get
            {
                if (_viewOnWebCommand == null)
                {
                    _viewOnWebCommand = new RelayCommand(
                        o => { ViewOnWebCmdExecute(); },
                        o => true
                        );
                }
                return _viewOnWebCommand;
            }
        }

        /// <summary>
        /// Created on first use; it opens CloudDriveSyncLocation plus FullPath through the shell.
        /// </summary>
        public RelayCommand OpenFolderCommand
        {
            get
            {
                if (_openFolderCommand == null)
                {
                    _openFolderCommand = new RelayCommand(
                        o => { OpenFolderCmdExecute(); },
                        o => true
                        );
                }
                return _openFolderCommand;
            }
        }

        /// <summary>
        /// Collapses the node; the machine and network roots have an empty FullPath and are left
        /// open.
        /// </summary>
        public RelayCommand LeftArrowCommand
        {
            get
            {
                if (_leftArrowCommand == null)
                {
                    _leftArrowCommand = new RelayCommand(
                        o => { LeftArrowExecute(); },
                        o => true
                        );
                }
                return _leftArrowCommand;
            }
        }

        /// <summary>
        /// Expands or refreshes the node through RefreshAsync.
        /// </summary>
        public RelayCommand RightArrowCommand
        {
            get
            {
                if (_rightArrowCommand == null)
                {
                    _rightArrowCommand = new RelayCommand(
                        o => { RightArrowExecute(); },
                        o => true
                        );
                }
                return _rightArrowCommand;
            }
        }

        /// <summary>
        /// Passes the command parameter on, but CreateFolderCommandExecute works only from
        /// FolderName and FullPath.
        /// </summary>
        public RelayCommand CreateFolderCommand
        {
            get
            {
                if (_createFolderCommand == null)
                {
                    _createFolderCommand = new RelayCommand(
                        o => { CreateFolderCommandExecute(o); },
                        o => true
                        );
                }
                return _createFolderCommand;
            }
        }

        #region Commands

        private RelayCommand _refreshCommand;
        private RelayCommand _createFolderCommand;
        private RelayCommand _leftArrowCommand;
        private RelayCommand _rightArrowCommand;
        private RelayCommand _viewOnWebCommand;
        private RelayCommand _openFolderCommand;
        private RelayCommand _removeUNCPathCommand;
        /// <summary>
        /// Token source for check propagation, handed to TraverseDown, TraverseUp, CheckNodes and
        /// CheckNodes_AfterExpand; every root constructor replaces it.
        /// </summary>
        public static CancellationTokenSource CheckCancellationToken=null;
        /// <summary>
        /// Token source for directory loads in PopulateChild, GetChilds and
        /// PopulateDirectoryNodeItems. CancelTasks cancels it and only a new root replaces it, so
        /// loads that check its token keep stopping until a new tree is built.
        /// </summary>
        private static CancellationTokenSource CancellationTokenSource=null;
        private static List<string> allNetworkDevices = new List<string>();
        /// <summary>
        /// Cache mapping each drive root name to Removable or Fixed; CheckForExternalDevices
        /// rebuilds it through CreateDrivesInfo when a drive letter appears that it does not hold.
        /// </summary>
        private static Dictionary<string, DriveType> drivesInfo = new Dictionary<string, DriveType>();
        /// <summary>
        /// One shared utility instance that all nodes use for profile reads, exclusion files and
        /// trace logging.
        /// </summary>
        protected static GarviNix.Utility.Util ObjUtil = new GarviNix.Utility.Util(GarviNix.Utility.Util.GetAppDataPath(),
            AppDomain.CurrentDomain.BaseDirectory, GarviNix.Utility.Util.GetCurrentProfilename());
        #endregion Commands

        /// <summary>
        /// Exclusion lists loaded by PopulateExclustionList from four exclusion files; they are
        /// static and reloaded on each root expansion or refresh when exclusions are required.
        /// </summary>
        private static List<string> _excludedFolders;
        private static List<string> _excludedFiles;
        private static List<string> _excludedPartialFiles;
        private static List<string> _excludedPartialFolders;
        /// <summary>
        /// Excluded children of this node. GetValidChildCount subtracts it, so excluded entries
        /// neither block nor count toward a fully checked state.
        /// </summary>
        private long _excludedChildCount;
        public NetworkWindowViewModel NetworkWindowVM { get; set; }
        #endregion Properties
        #region Public functions

        /// <summary>
        /// Cancels the shared directory-load source. An exception from Cancel, such as one thrown
        /// by a registered callback, is swallowed.
        /// </summary>
        public static void CancelTasks()
        {
            try
            {
                if(CancellationTokenSource != null)
                {
                    CancellationTokenSource.Cancel();
                }
                
            }
            catch(Exception ) { }
        }

        /// <summary>
        /// Exceptions thrown by any subscriber are swallowed, so a failing handler cannot break the
        /// caller.
        /// </summary>
        protected void OnRestAPIFailed(bool status)
        {

            try
            {

                if (RestAPIFailed != null)
                {
                   
                    RestAPIFailed?.Invoke(status);
                }
            }
            catch (Exception) { }
        }

        

        /// <summary>
        /// Returns all items that are selected in the tree.
        /// </summary>
        /// <returns></returns>
        public async Task<IList<string>> GetAllSelectedItems()
        {

            IList<string> selectedItems = new List<string>();
            try
            {
                DirectoryNodeViewModel root = GetRootNode();
                var networkDirectory = root.Children.FirstOrDefault(a => a.IsNetworkRoot);
                // A fully unchecked machine root together with an unchecked network root means
                // nothing is selected, so the walk is skipped. When there is no network root the
                // walk always runs.
                if (root.NodeCheckedState == CheckedState.UnChecked && networkDirectory != null && networkDirectory.NodeCheckedState == CheckedState.UnChecked)
                {
                    return selectedItems;
                }
                // Errors inside the recursive walk are logged there and give partial results, so
                // this catch mostly covers GetRootNode and the access to Children.
                selectedItems = await GetSelectedChildrenItems(root);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetAllSelectedItems" + ex.Message.ToString());
            }
            return selectedItems;
        }

        /// <summary>
        /// Returns all items not selected.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetAllUnSelectedItems()
        {
            IList<string> unSelectedItems = new List<string>();
            try
            {
                DirectoryNodeViewModel root = GetRootNode();
                // A fully checked root excludes nothing, so there is nothing to list.
                if (root.NodeCheckedState == CheckedState.Checked)
                {
                    return unSelectedItems;
                }

                // Walks down from the root and collects the highest unchecked nodes; see
                // GetUnSelectedChildrenItems for the rules.
                unSelectedItems = GetUnSelectedChildrenItems(root);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetAllUnSelectedItems" + ex.Message.ToString());
            }
            return unSelectedItems;
        }

        /// <summary>
        /// Makes the nodes checked to the state
        /// </summary>
        /// <param name="paths"></param>
        public void CheckNodes(IList<string> paths,CancellationToken token,bool isNetworkNode=false)
        {
            try
            {
                // Each Dispatcher.Invoke below blocks until the UI thread has run it, and all of
                // that happens while this static lock is held.
                lock (_lockCheck)
                {
                    Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(true));

                    // A null or empty list still goes through finally, which clears the loading
                    // flag.
                    if (paths == null || paths.Count == 0)
                    {
                        return;
                    }
                    // Duplicate paths are dropped, so each node is checked at most once per call.
                    paths = paths.ToList().Distinct().ToList();
                    DirectoryNodeViewModel root = null;
                    List<string> matchingPaths = null;
                    // UNC paths are matched against the saved network paths that appear among the
                    // root's top-level nodes, so those are worked out once before the loop.
                    if (paths.Any((x)=>x.StartsWith("\\")))
                    {
                        root = GetRootNode();
                        
                        string authUsername = string.Empty;
                        string authPassword = string.Empty;
                        string IBCOMMON = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                        string IBWINIDRIVEINI = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                        string ELMERAIDRIVE = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                        ObjUtil.ReadUserProfile(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\",
                            IBWINIDRIVEINI, ELMERAIDRIVE, "username", ref authUsername);

                        string pvtKey = GarviNix.Utility.Util.CurrentUser(ObjUtil.APPDATA_PATH);

                        string fileContents = string.Empty;
                        ObjUtil.Read_File(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\", "UncPath.txt", ref fileContents);
                        // The saved network paths are stored separated by semicolons; empty
                        // entries are discarded.
                        List<string> authoriNetList = new List<string>(fileContents.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                        Application.Current.Dispatcher.Invoke(() =>root.UpdateChildsAsync(false));
                        // Top-level nodes whose FullPath equals a saved network path exactly, case
                        // included; they decide which UNC selections are resolved from a saved
                        // node.
                        matchingPaths = root.Children.Select((a) => a.FullPath).ToList().Intersect(authoriNetList).ToList();
                    }
                    foreach (string path in paths)
                    {
                        // Cancellation throws OperationCanceledException, which the outer catch
                        // logs; the paths after that point stay unchecked.
                        if (token.IsCancellationRequested)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                        string finalPath = path;
                        if (path.StartsWith("\\"))
                        {

                            // By default a UNC path is resolved under the Network node:
                            // \\nas\share\dir becomes Network\nas\share\dir.
                            finalPath = "Network\\" + path.TrimStart(new char[] { '\\' });

                           string treeNodePath=string.Empty;
                            // If the path lies under a saved network path (case-insensitive
                            // containment) and this node is not inside a network computer, it is
                            // resolved from that saved node and keeps its UNC form. With
                            // \\nas\backup saved, \\nas\backup\docs is walked from the
                            // \\nas\backup node.
                            if (matchingPaths.Any((a)=>path.ToLower().Contains(a.ToLower()))&&!IsNetworkComputer)
                            {
                               treeNodePath= matchingPaths.Where((a) => path.ToLower().Contains(a.ToLower())).FirstOrDefault();
                                finalPath = path;
                            }
                            if (!string.IsNullOrEmpty(treeNodePath) || finalPath.StartsWith("Network"))
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                    CheckNodesByPath(root, finalPath,treeNodePath));
                            }

                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                             {
                                 // Local paths are found segment by segment from the root, loading
                                 // unopened folders on the way; checking through IsChecked then
                                 // cascades and updates SelectedList. A path that is not in the
                                 // tree is ignored.
                                 DirectoryNodeViewModel selectedNode = GetNodeFromPath(finalPath);
                                 if (selectedNode != null)
                                 {
                                     selectedNode.IsChecked = true;
                                 }
                             });
                            
                        }
                    }
                }
                ObjUtil.Write_UITrace("DirectoryNodeViewModel.CheckNodes");
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.CheckNodes" + ex.Message.ToString());
            }
            finally
            {
                // Runs on the calling thread whatever happened above, including the early return
                // and cancellation.
                NotifyTreeLoadingStatus(false);
            }
        }
    
        private void CheckNodesByPath(DirectoryNodeViewModel treeView, string path,string treeNodePath="")
        {
            // Splits after trimming backslashes, so Network\nas\share gives Network, nas and
            // share.
            string[] route = path.Trim(new char[] { '\\' }).Split(new char[] { '\\' });
            List<string> networkNode = route.ToList();
            // When starting from a saved node, the first two segments are joined to match that
            // node's name with its backslashes trimmed: \\nas\backup\docs gives nas\backup and
            // then docs.
            if (!string.IsNullOrEmpty(treeNodePath))
            {
                networkNode.Clear();
                networkNode.Add(route[0]+"\\"+ route[1]);
                for (int i=2;i<route.Length;i++)
                {
                    networkNode.Add(route[i]);
                }
            }
            ObservableCollection<DirectoryNodeViewModel> treeNodes = treeView.Children;

            DirectoryNodeViewModel result = null;
            foreach (string share in networkNode)
            {

                bool isFound = false;
                // Only children that are already loaded are searched; names are compared
                // case-insensitively with backslashes trimmed.
                foreach (DirectoryNodeViewModel tn in treeNodes)
                {
                    if (tn.Name.ToLower().Trim(new char[] { '\\' }) == share.ToLower())
                    {
                        result = tn;
                        treeNodes = tn.Children;
                        isFound = true;
                        // Each matched node and its parent are marked indeterminate without
                        // propagation, so the path shows as partly selected until the final node
                        // is checked.
                        result.UpdateChecked(true, CheckedState.Indeterminate);
                        DirectoryNodeViewModel parent = result.Parent;
                        if (parent == null) break;

                        parent.UpdateChecked(true, CheckedState.Indeterminate);
                        break;
                    }
                }
                // A missing segment abandons the whole path, so nothing is checked for it.
                if (!isFound)
                {
                    result = null;
                    break;
                }
            }

            if (result != null)
            {
                // Checking the last node through IsChecked fills its subtree, records the path and
                // recounts its ancestors.
                result.IsChecked = true;
            }
         
        }

        #endregion Public functions

        #region Private functions


        /// <summary>
        /// Refreshes the nodes that has been expanded previously.
        /// </summary>
        private void RefreshExpandedNodes()
        {
            try
            {
                foreach (DirectoryNodeViewModel node in Children)
                {
                    if (node.IsExpandedOnce)
                    {
                        node.DoRefresh();
                        node.RefreshExpandedNodes();
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.RefreshExpandedNodes" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Create Folder.
        /// </summary>
        /// <param name="obj"></param>
        protected async void CreateFolderCommandExecute(object obj)
        {
            try
            {
                bool folderCreated = false;
                // The file-system work runs on the thread pool; only the refresh that follows goes
                // back to the UI thread.
                await Task.Run(async () =>
                {
                    GarviNix.Utility.Util util = new GarviNix.Utility.Util();

                    // Needs both a typed name and a real target; the machine and network roots
                    // have an empty FullPath and create nothing.
                    if (!FolderName.Trim().Equals("") && !FullPath.Trim().Equals(""))
                    {
                        // Network targets are probed first with a 2000 ms limit; when the probe's
                        // first item is false, the disconnected message is shown and no folder is
                        // attempted.
                        bool isNetworkNode = FullPath.StartsWith("\\") || NodeType == DirectoryNodeType.NetworkDrive;
                        if (isNetworkNode)
                        {
                            isNetworkNode = !(await CheckMapDrive.CheckDirectoryExistsAsync(FullPath, 2000)).Item1;
                        }

                        if (isNetworkNode)
                        {
                            FolderCreateErrorMsg = string.Format(LocalizationUtility.GetLocalizedMessage("MSG_UNABLE_TO_CREATE_FOLDER_DRIVE_DISCONNECTED"));
                            return;
                        }

                        // FullPath is concatenated directly, so for the drive D:\ and the name
                        // Reports the target is D:\Reports.
                        string FullFolderPath = FullPath + FolderName;
                        char[] invalidName = @"\/:*?""<>|".ToCharArray();
                        // Invalid characters return silently here, because the FolderName setter
                        // has already shown the invalid-name message.
                        if (FolderName.Trim().IndexOfAny(invalidName) >= 0)
                        {
                            return;
                        }
                        // An existing folder clears the input and reports that it exists instead
                        // of creating anything.
                        if (Directory.Exists(FullFolderPath))
                        {
                            FolderName = string.Empty;
                            FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_ALREADY_EXIST");
                        }
                        else
                        {
                            try
                            {
                                // Windows path handling drops trailing spaces and dots from names,
                                // so they are removed before the folder is created.
                                FullFolderPath = FullFolderPath.TrimEnd(' ', '.');
                                Directory.CreateDirectory(FullFolderPath);
                                FolderName = string.Empty;
                                // folderCreated is the only signal back to the outer method; it
                                // triggers the refresh that shows the new folder.
                                folderCreated = true;
                                IsContextMenuOpen = false;
                                IsExpandable = true;
                            }
                            catch (PathTooLongException)
                            {
                                FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_PATH_LONG");
                            }
                            catch (UnauthorizedAccessException)
                            {
                                FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_INSUFFICIENT_PERMISSION");
                            }
                            catch (IOException ie) when (ie.HResult == -2147024784)
                            {
                                FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_INSUFFICIENT_SPACE");
                            }
                            catch (Exception ex)
                            {
                                // For any other error a write-access probe chooses between a
                                // permission message and a generic one; only the generic case is
                                // logged.
                                if (!(await ObjUtil.ChkforWriteAccess_Folder(FullFolderPath, true)))
                                {
                                    FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_WRITE_PERMISSION_DENIED");
                                }
                                else
                                {
                                    FolderCreateErrorMsg = LocalizationUtility.GetLocalizedMessage("MSG_FOLDER_ERROR");
                                    ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.CreateFolderCommandExecute folder creation" + ex.Message.ToString());
                                }
                            }
                        }
                    }
                });
                if (folderCreated)
                {
                    // Refreshing on the UI thread reloads this node's listing, so the new folder
                    // appears and the node becomes expandable.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RefreshAsync();
                    }));
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.CreateFolderCommandExecute" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Folder name check.
        /// Returns true, if the folder name is valid.
        /// </summary>
        /// <param name="folderName"></param>
        /// <returns></returns>
        protected bool CheckInvalidFolderName(string folderName)
        {
            // True when the name contains none of the characters that Path.GetInvalidFileNameChars
            // reports; a null name throws.
            if (folderName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collapses the node.
        /// </summary>
        protected async void LeftArrowExecute()
        {
            try
            {
                // The machine and network roots have an empty FullPath and are never collapsed by
                // this command.
                if (!string.IsNullOrEmpty(FullPath))
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IsExpanded = false;
                    }));
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.LeftArrowExecute" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the web page of the selected sync folder.
        /// </summary>
        protected void ViewOnWebCmdExecute()
        {
            try
            {

                string IBCOMMON = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                string IBWINIDRIVEINI = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string ELMERAIDRIVE = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                string userName = string.Empty;
                ObjUtil.ReadUserProfile(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\",
                    IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref userName);

                string selectedSyncFolder = Name;
                // The node named My Cloud Drive stands for the top of the sync folder and is sent
                // as /; any other node sends its FullPath.
                if (selectedSyncFolder == "My Cloud Drive")
                {
                    selectedSyncFolder = "/";
                }
                else
                {
                    selectedSyncFolder = FullPath;
                }
                SyncWebAccess webAccess = new SyncWebAccess();
                string file = PathEngine.GetSyncConfigFullFilePath(userName);
                if (String.IsNullOrEmpty(file))
                {
                    ObjUtil.ReadUserProfile(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\",
                     IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref userName);
                }
                // The sync configuration file is looked up under the application data folder, in a
                // subfolder named after the user.
                file = GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\" + userName + "\\" + GarviNix.Utility.Util.SyncConfigFile(GarviNix.Utility.Util.GetAppDataPath());

                // Opens the web view for the user and the chosen folder, passing the configuration
                // file path along.
                webAccess.Open(userName, selectedSyncFolder,file);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.ViewOnWebCmdExecute" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the folder in file explorer.
        /// </summary>
        protected void OpenFolderCmdExecute()
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                // CloudDriveSyncLocation is empty unless the tree was given one, in which case it
                // is prefixed to FullPath; shell execution lets the system open the folder.
                info.FileName = CloudDriveSyncLocation + FullPath;
                info.UseShellExecute = true;
                Process.Start(info);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.OpenFolderCmdExecute" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Expands the node.
        /// </summary>
        protected async void RightArrowExecute()
        {
            try
            {
                // Going through the dispatcher queues the refresh behind the input currently being
                // processed.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RefreshAsync();
                }));
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.RightArrowExecute" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Refreshes the node. 
        /// </summary>
        protected async void RefreshAsync()
        {
            try
            {
                // Marks the node as refreshing so that OnExpand skips its own selection reapply
                // and its final loading reset while this method drives both; finally clears the
                // mark.
                IsRefreshClick = true;
                // Files, excluded nodes and restricted backup-destination drives are never
                // reloaded.
                if (IsExcluded || NodeType == DirectoryNodeType.File || IsExpandRestricted)
                {
                    return;
                }

                // Trees with a cloud sync root only re-expand; in Sync mode IsExpandedOnce is
                // reset first, so OnExpand reloads the children instead of reusing them.
                if (!string.IsNullOrEmpty(CloudDriveSyncLocation))
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (FolderSelectionType == FolderSelectionType.Sync)
                        {
                            IsExpandedOnce = false;
                        }
                        IsExpanded = true;
                    }));
                    return;
                }

                // Local and machine-level nodes; UNC nodes, which start with a backslash, take the
                // branch further down.
                if (!FullPath.StartsWith("\\"))
                {
                    NotifyTreeLoadingStatus(true);

                    // A short pause lets the UI thread draw the loading state before the
                    // dispatcher work below.
                    await Task.Delay(50);

                    if (!string.IsNullOrEmpty(FullPath))
                    {

                        await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            // A closed node is opened first, which runs OnExpand; if the node is
                            // checked and SelectedList holds paths under it, those saved
                            // selections are reapplied off the UI thread.
                            if (IsExpanded == false)
                            {
                                IsExpanded = true;
                                if (SelectedList != null && SelectedList.Count > 0)
                                {
                                    List<string> paths = SelectedList.Where((a) => a.StartsWith(FullPath)).ToList();
                                    //When the user clicks the root node and when there were check entries present in the ItemstoBeBackedup file
                                    if (paths.Count > 0 && IsChecked)
                                    {
                                        await Task.Run(()=>CheckNodes_AfterExpand(paths, this, CheckCancellationToken.Token));
                                        
                                    }
                                }

                            }


                            // DoRefresh then diffs a fresh listing against the current children,
                            // keeping existing nodes and their check state.
                            DoRefresh();
                            NotifyTreeLoadingStatus(false);
                        }));
                    }

                    // The machine root, whose FullPath is empty, rebuilds its drive list instead;
                    // existing drive nodes are kept so their expansion and check state survive.
                    if (Name == "This PC")
                    {
                        ObservableCollection<DirectoryNodeViewModel> oldChildren = new ObservableCollection<DirectoryNodeViewModel>(Children);
                        // Cleared before the merge; the old nodes stay in oldChildren and come
                        // back through AssignChilds.
                        Children.Clear();
                        PopulateExclustionList();
                        await Task.Delay(200);
                        // Passing true makes GetDriveNodes classify external disks as removable,
                        // so a disk plugged in or removed since the last listing is picked up
                        // below.
                        List<DirectoryNodeViewModel> allDrives = GetDriveNodes(true);
                        List<DirectoryNodeViewModel> mappedNetDrives = new List<DirectoryNodeViewModel>(allDrives.Where(a => a.NodeType == DirectoryNodeType.NetworkDrive).ToList());

                        ObservableCollection<DirectoryNodeViewModel> nodes = new ObservableCollection<DirectoryNodeViewModel>();
                        foreach (var child in oldChildren)
                        {
                            // Each mapped drive letter in the old list is replaced by the set of
                            // drives mapped now: existing nodes are reused collapsed and reset,
                            // new mappings get the fresh node, and duplicates by FullPath are
                            // skipped.
                            if (child.NodeType == DirectoryNodeType.NetworkDrive && !child.FullPath.StartsWith("\\") && !string.IsNullOrEmpty(child.FullPath))
                            {
                                foreach (var ch in mappedNetDrives)
                                {
                                    var existingNode = oldChildren.Where(a => a.FullPath == ch.FullPath).FirstOrDefault();
                                    if(existingNode!=null)
                                    {
                                        existingNode.IsExpanded = false;
                                        existingNode.IsExpandedOnce = false;
                                    }
                                    if (existingNode != null && !nodes.Any(b => b.FullPath == existingNode.FullPath))
                                    {
                                        nodes.Add(existingNode);
                                    }
                                    else
                                    {
                                        if (!nodes.Any(b => b.FullPath == ch.FullPath))
                                        {
                                            nodes.Add(ch);
                                        }
                                    }
                                }
                                continue; //just adding mapped drive in child and continuing to add other nodes
                            }
                            // Every other old child, such as special folders, fixed drives and UNC
                            // entries, is kept but collapsed and marked unloaded, so its next
                            // opening reads it again.
                            nodes.Add(child);
                            if (child.IsExpanded)
                            {
                                child.IsExpanded = false;
                                child.IsExpandedOnce = false;
                            }
                        }

                        var removableDrives = new List<DirectoryNodeViewModel>(allDrives.Where(a => a.NodeType == DirectoryNodeType.RemovableDrive).ToList());
                        // Removable drives that were not in the old list are added; old removable
                        // drives no longer present are then removed.
                        foreach (var drive in removableDrives)
                        {
                            if (oldChildren.Where(a => a.FullPath == drive.FullPath).FirstOrDefault() == null)
                            {
                                nodes.Add(drive);
                            }
                        }
                        foreach (var child in oldChildren.Where(a => a.NodeType == DirectoryNodeType.RemovableDrive))
                        {
                            if (removableDrives.Where(a => a.FullPath == child.FullPath).FirstOrDefault() == null)
                            {
                                nodes.Remove(child);
                            }
                        }
                        // Mapped drives not added yet, for example when the old list held no
                        // mapped drive to trigger the loop above, are appended.
                        foreach (var drive in mappedNetDrives)
                        {
                            if (!nodes.Any(b => b.FullPath == drive.FullPath))
                            {
                                nodes.Add(drive);
                            }
                        }
                        // Old mapped drives that are no longer mapped are dropped.
                        foreach (var child in oldChildren.Where(a => a.NodeType == DirectoryNodeType.NetworkDrive && !a.FullPath.StartsWith("\\\\") && !string.IsNullOrEmpty(a.FullPath)))
                        {
                            if (mappedNetDrives.Where(a => a.FullPath == child.FullPath).FirstOrDefault() == null)
                            {
                                nodes.Remove(child);
                            }
                        }

                        // An empty merged list leaves the old Children in place and marks the root
                        // non-expandable.
                        AssignChilds(nodes);
                    }

                    // Finally the root is opened again on the UI thread; in Sync mode a full
                    // reload is forced.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                   {
                       if (FolderSelectionType == FolderSelectionType.Sync)
                       {
                           IsExpandedOnce = false;
                       }
                       IsExpanded = true;
                   }));
                }
                else if (FullPath.StartsWith("\\"))
                {
                    // UNC nodes: an open node is diffed in place, while a closed one is opened and
                    // saved UNC selections under it are reapplied unless it is unchecked.
                    NotifyTreeLoadingStatus(true);
                    if (IsExpanded == true)
                    {
                        DoRefresh();
                    }
                    else
                    {
                        IsExpanded = true;
                        if (SelectedList != null && SelectedList.Count > 0)
                        {
                            List<string> paths = SelectedList.Where((a) => (a.StartsWith("\\") && a.StartsWith(FullPath))).ToList();
                            //When the user clicks the root node and when there were check entries present in the ItemstoBeBackedup file
                            if (paths.Count > 0 && NodeCheckedState != CheckedState.UnChecked)
                            {
                                // The full SelectedList is passed; CheckNodes_AfterExpand matches
                                // entries against each node by prefix itself.
                                await Task.Run(() => CheckNodes_AfterExpand(SelectedList, this, CheckCancellationToken.Token));
                            }
                        }

                    }

                    NotifyTreeLoadingStatus(false);
                }
            }
            catch (Exception ex)
            {


                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.RefreshAsync" + ex.Message.ToString());
            }
            finally
            {
                 // Cloud sync trees leave the loading flag to the OnExpand run they triggered.
                 if(String.IsNullOrEmpty(CloudDriveSyncLocation ))
                {
                    Application.Current.Dispatcher.Invoke(() =>NotifyTreeLoadingStatus(false));
                }
                IsRefreshClick = false;
            }
        }

        /// <summary>
        /// Repopulates the node.
        /// </summary>
        /// <returns></returns>
        private bool DoRefresh()
        {
            try
            {
                lock (_refreshlockObject)
                {
                    // The listing is read synchronously on the calling thread; null means it could
                    // not be read, and the tree is left as it is.
                    ObservableCollection<DirectoryNodeViewModel> allNodes = GetChilds(out long excludedChildrenCount);
                    if (allNodes != null)
                    {
                        // Children found on a node that was not expandable turn it expandable.
                        if (allNodes.Count() > 0 && !IsExpandable)
                        {
                            IsExpandable = true;
                        }
                        else if (allNodes.Count() == 0)
                        {
                            // With no children, a node that is already non-expandable returns at
                            // once; otherwise it becomes non-expandable and the diff below removes
                            // the children it had.
                            if (!IsExpandable)
                            {
                                return true;
                            }
                            IsExpandable = false;
                        }
                        // Nodes are matched with DirectoryNodeEqualityComparer, so unchanged
                        // entries keep their existing instances, expansion and check state.
                        ObservableCollection<DirectoryNodeViewModel> fNodes = GetNewlyFoundNodes(allNodes);
                        ObservableCollection<DirectoryNodeViewModel> rNodes = GetRemovedNodes(allNodes);

                        // Removed entries leave first; new ones are then added, and AddChildNodes
                        // regroups and sorts the collection.
                        RemoveChildNodes(rNodes);
                        AddChildNodes(fNodes);

                        _excludedChildCount = excludedChildrenCount;
                        // The node's own state is recomputed from the children after the change;
                        // for example, an indeterminate folder whose only unchecked child was
                        // deleted becomes checked.
                        UpdateCheckedStateBasedOnChildsCheckedCount();
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.DoRefresh" + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares and returns all the nodes that has been newly found.
        /// </summary>
        /// <param name="allNodes"></param>
        /// <returns></returns>
        private ObservableCollection<DirectoryNodeViewModel> GetNewlyFoundNodes(ObservableCollection<DirectoryNodeViewModel> allNodes)
        {
            ObservableCollection<DirectoryNodeViewModel> findNodes = null;
            try
            {
                // Entries of the fresh listing that have no equal node among the current Children.
                findNodes = new ObservableCollection<DirectoryNodeViewModel>(allNodes.Except(Children, new DirectoryNodeEqualityComparer()));
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetNewlyFoundNodes" + ex.Message.ToString());
            }
            return findNodes;
        }

        /// <summary>
        /// Compares and returns all the nodes that has been removed from the file system.
        /// </summary>
        /// <param name="allNodes"></param>
        /// <returns></returns>
        private ObservableCollection<DirectoryNodeViewModel> GetRemovedNodes(ObservableCollection<DirectoryNodeViewModel> allNodes)
        {
            ObservableCollection<DirectoryNodeViewModel> remNodes = null;
            try
            {
                // Current Children that have no equal entry in the fresh listing, that is, items
                // gone from the disk.
                remNodes = new ObservableCollection<DirectoryNodeViewModel>(Children.Except(allNodes, new DirectoryNodeEqualityComparer()));
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetRemovedNodes" + ex.Message.ToString());
            }
            return remNodes;
        }

        /// <summary>
        /// Removes child node from the view.
        /// </summary>
        /// <param name="nodesToBeRemoved"></param>
        private void RemoveChildNodes(ObservableCollection<DirectoryNodeViewModel> nodesToBeRemoved)
        {
            try
            {
                foreach (DirectoryNodeViewModel node in nodesToBeRemoved)
                {
                    // Each removal is sent to the UI thread, which owns the bound collection.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => Children.Remove(node));
                    if (node.NodeCheckedState == CheckedState.Checked)
                    {
                        // A checked child that disappears lowers the checked-child count.
                        UpdateChildCheckedCount(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.RemoveChildNodes" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Add child nodes children.
        /// </summary>
        /// <param name="nodesToBeAdded"></param>
        private void AddChildNodes(ObservableCollection<DirectoryNodeViewModel> nodesToBeAdded)
        {
            try
            {
                foreach (DirectoryNodeViewModel node in nodesToBeAdded)
                {
                    Application.Current.Dispatcher.Invoke(() => AddChildNode(node));
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    lock (lockObj)
                    {
                        // After adding, the collection is rebuilt without duplicate FullPaths,
                        // sorted by NodeType enum order and then by Name, and assigned as a new
                        // instance.
                        Children = new ObservableCollection<DirectoryNodeViewModel>(Children.GroupBy(a => a.FullPath)
                            .Select(x => x.First()).OrderBy(s => s.NodeType).ThenBy(s => s.Name));
                    }
                });
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.AddChildNodes" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns all the checked items recursively.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private async Task<List<string>> GetSelectedChildrenItems(DirectoryNodeViewModel node, DirectoryNodeViewModel root = null)
        {
            var selectedFiles = new List<string>();
            try
            {
                foreach (DirectoryNodeViewModel child in node.Children)
                {
                    // The root is looked up once and passed down the recursion.
                    if (root == null)
                    {
                        root = GetRootNode();
                    }

                    var currentDrive = root.Children.Where((a) => a.FullPath.ToLower() == "c:\\").FirstOrDefault();
                    if (child.IsSpecialFolder)
                    {
                        var pathParts = child.FullPath.Split(new char[] { '\\' });
                        //if whole selected list is empty OR
                        //forlder is first level Eg C:
                        if (SelectedList.Contains(string.Empty) || SelectedList.Contains(@"" + pathParts[0] + "\\")
                            //second level eg C:\Users\ 
                            || SelectedList.Contains(@"" + pathParts[0] + "\\" + pathParts[1] + "\\")
                            //Third level eg. C:\Users\test\ 
                            || SelectedList.Contains(@"" + pathParts[0] + "\\" + pathParts[1] + "\\" + pathParts[2] + "\\")
                            || SelectedList.Contains(child.FullPath))
                        {
                            continue;
                        }

                    }
                   
                    // Unchecked nodes contribute nothing and are not descended.
                    if (child.NodeCheckedState != CheckedState.UnChecked)
                    {
                        // A fully checked node with a path and a visible checkbox is returned
                        // whole, and its children are not visited.
                        if (child.NodeCheckedState == CheckedState.Checked && !string.IsNullOrEmpty(child.FullPath) && child.IsCheckBoxVisible)
                        {
                            // Inside a special folder, a path is returned only if no ancestor of
                            // it has already been returned through another branch; the first path
                            // seen is recorded.
                            if (_specialFolders != null && _specialFolders.Any(a => child.FullPath.StartsWith(a)))
                            {
                                if (child.Parent != null && !selectedSpecialFolderFiles.Any(a => IsChildOf(child.FullPath,a)))
                                {
                                    selectedSpecialFolderFiles.Add(child.FullPath);
                                    selectedFiles.Add(child.FullPath);
                                }
                            }
                            else
                            {
                                selectedFiles.Add(child.FullPath);
                            }
                        }
                        else
                        {
                            // Indeterminate nodes, and checked nodes without a path or a visible
                            // checkbox, are searched further down.
                            selectedFiles.AddRange(await GetSelectedChildrenItems(child, root));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetSelectedChildrenItems" + ex.Message.ToString());
            }
            return selectedFiles;
        }

        private static bool IsChildOf(string childPath, string parentPath)
        {
            DirectoryInfo child = new DirectoryInfo(childPath);
            DirectoryInfo parent = new DirectoryInfo(parentPath);

            // Climbs the child's parents, comparing full names lower-cased and without a trailing
            // separator. C:\A\B\C is a child of C:\A, while C:\A is not a child of itself.
            while (child.Parent != null)
            {
                if (child.Parent.FullName.ToLower().TrimEnd('\\') == parent.FullName.ToLower().TrimEnd('\\'))
                {
                    return true;
                }
                child = child.Parent;
            }

            return false;
        }

        private async Task<bool> CheckDirectoryExistsAsync(string path)
        {
            return await Task.Run(() => Directory.Exists(path));
        }

        private List<DirectoryNodeViewModel> GetSelectedChildrenNodes(DirectoryNodeViewModel node)
        {
            var selectedFiles = new List<DirectoryNodeViewModel>();
            try
            {
                foreach (DirectoryNodeViewModel child in node.Children)
                {
                    if (child.IsSpecialFolder)
                    {
                        continue;
                    }

                    if (child.NodeCheckedState != CheckedState.UnChecked)
                    {
                        if (child.NodeCheckedState == CheckedState.Checked)
                        {
                            if (child.NodeType == DirectoryNodeType.NetworkDrive)
                            {
                                if (child.Children.Count > 0)
                                {
                                    selectedFiles.AddRange(child.Children);
                                }
                            }
                            else
                            {
                                selectedFiles.Add(child);
                            }
                        }
                        else
                        {
                            selectedFiles.AddRange(GetSelectedChildrenNodes(child));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetSelectedChildrenItems" + ex.Message.ToString());
            }
            return selectedFiles;
        }

        private List<string> GetUnSelectedChildrenItems(DirectoryNodeViewModel node)
        {
            var unSelectedFiles = new List<string>();
            try
            {
                foreach (DirectoryNodeViewModel child in node.Children)
                {
                    // Special-folder nodes are skipped, since the same folders are covered under
                    // their drive.
                    if (child.IsSpecialFolder)
                    {
                        continue;
                    }

                    // Checked nodes are fully included and so contribute nothing here.
                    if (child.NodeCheckedState != CheckedState.Checked)
                    {
                        // An unchecked node is listed whole, and its subtree is not visited.
                        if (child.NodeCheckedState == CheckedState.UnChecked && !child.IsNetworkRoot)
                        {
                            // An unchecked node without a path is listed as every known network
                            // device, written as \\name.
                            if (child.FullPath == "")
                            {
                                foreach (var devName in AllNetworkDevices)
                                {
                                    unSelectedFiles.Add(@"\\" + devName);
                                }
                                if (child.IsNetworkRoot)
                                {
                                    unSelectedFiles.AddRange(child.Children.Select(a => a.Name));
                                }
                            }
                            else
                            {
                                unSelectedFiles.Add(child.FullPath);
                            }
                        }
                        else
                        {
                            // Indeterminate nodes are searched further down.
                            unSelectedFiles.AddRange(GetUnSelectedChildrenItems(child));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetUnSelectedChildrenItems" + ex.Message.ToString());
            }
            return unSelectedFiles;
        }

        private List<DirectoryNodeViewModel> GetUnSelectedChildrenNodes(DirectoryNodeViewModel node)
        {
            var unSelectedFiles = new List<DirectoryNodeViewModel>();
            try
            {
                foreach (DirectoryNodeViewModel child in node.Children)
                {
                    if (child.IsSpecialFolder)
                    {
                        continue;
                    }

                    if (child.NodeCheckedState != CheckedState.Checked)
                    {
                        if (child.NodeCheckedState == CheckedState.UnChecked)
                        {
                            unSelectedFiles.Add(child);
                        }
                        else
                        {
                            unSelectedFiles.AddRange(GetUnSelectedChildrenNodes(child));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetUnSelectedChildrenItems" + ex.Message.ToString());
            }
            return unSelectedFiles;
        }

        private DirectoryNodeViewModel GetRootNode()
        {
            DirectoryNodeViewModel root = this;
            DirectoryNodeViewModel tempNode = this;
            try
            {
                // Climbs two parents per step. For a level-3 node, root becomes level 2 and
                // tempNode level 1; the next step makes root level 0 and tempNode null, so root is
                // returned. For a level-2 node the loop ends with tempNode at level 0, which is
                // returned.
                while (tempNode != null && tempNode.Parent != null)
                {
                    root = tempNode.Parent;
                    tempNode = tempNode.Parent.Parent;
                }
                if (tempNode == null)
                {
                    return root;
                }
            }
            catch (Exception ex)
            {
                // On an exception the node the walk had reached is returned.
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetRootNode" + ex.Message.ToString());
            }
            return tempNode;
        }

        /// <summary>
        /// Node expands. Intialize child node if not present.
        /// </summary>
        protected virtual async void OnExpand()
        {
            // Async void: the IsExpanded setter resumes at the first await, and nothing observes
            // exceptions, so everything is caught here.
            try
            {
                // The loading flag covers the whole expansion; finally clears it unless a refresh
                // is in charge.
                Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(true));
                if (IsExcluded)
                {
                    return;
                }

                if (NodeType == DirectoryNodeType.File)
                {
                    return;
                }

                // First expansion, or expansion after a reset: the children are rebuilt.
                if (IsExpandedOnce == false)
                {
                    //To fix bug 26888.if while backup entry is updated to t2.so during the new discovery local special folders must be removed
                    //from _children property and new local special folder discovery must be done
                    List<DirectoryNodeViewModel> specialchildrens = Children.Where(node => node.IsSpecialFolder).ToList<DirectoryNodeViewModel>();
                    // The children that are not special folders are kept aside, so drive and
                    // network nodes that already exist are reused with their state by UpdateDrives
                    // and LoadNetworkDrives.
                    List<DirectoryNodeViewModel> tempDrivesChildren =Children.Except(specialchildrens, new DirectoryNodeEqualityComparer()).ToList<DirectoryNodeViewModel>();
                    Children.Clear();

                    // Exclusion lists are reloaded before any new node is built.
                    PopulateExclustionList();
                    // The root chooses its top-level content by tree mode.
                    if (!IsChildNode)
                    {
                        if (FolderSelectionType == FolderSelectionType.Default)
                        {

                            // Default mode: special folders, all drives and saved UNC entries,
                            // then saved selections reapplied off the UI thread.
                            AddSplFolders(specialchildrens);
                            UpdateDrives(tempDrivesChildren);
                            AddNetworkNode();
                            if (SelectedList != null && SelectedList.Count > 0)
                            {
                                
                                await Task.Run(() => {
                                    CheckNodes_AfterExpand(SelectedList, this, CheckCancellationToken.Token);
                                });
                                
                            }
                        }
                        else if (FolderSelectionType == FolderSelectionType.Restore)
                        {
                            // Restore mode: like Default without reapplying selections; saved UNC
                            // entries only for dedup server users.
                            AddSplFolders(specialchildrens);
                            UpdateDrives(tempDrivesChildren);

                            if (GarviNix.Utility.UtilDedup.Instance.IsDedupServerUser(GarviNix.Utility.Util.CurrentLoggedInUser(ObjUtil.APPDATA_PATH)))
                            {
                                AddNetworkNode();
                            }
                        }
                        else if (FolderSelectionType == FolderSelectionType.Online)
                        {
                            // Online mode: network drives and external removable disks are hidden,
                            // and saved selections are reapplied.
                            AddSplFolders(specialchildrens);
                            UpdateDrives(tempDrivesChildren,false);
                            if (SelectedList.Count > 0)
                            {
                                await Task.Run(() => {
                                    CheckNodes_AfterExpand(SelectedList, this, CheckCancellationToken.Token);
                                });
                            }
                        }
                        else if (FolderSelectionType == FolderSelectionType.Mapped)
                        {
                            // Mapped mode: network and removable drives plus saved UNC entries,
                            // assigned together on the UI thread, then saved selections reapplied.
                            await Task.Run(() => LoadNetworkDrives(tempDrivesChildren));
                            if (SelectedList.Count > 0)
                            {
                                await Task.Run(() => {
                                    CheckNodes_AfterExpand(SelectedList, this, CheckCancellationToken.Token);
                                });
                               
                            }
                        }
                        else if (FolderSelectionType == FolderSelectionType.NetworkComputer &&
                            (fileSelection == FileSelectionType.BackupDestination || 
                            fileSelection == FileSelectionType.BackupDestinationWithoutNetwork))
                        {
                            // NetworkComputer for backup destinations: drives, with saved UNC
                            // entries except in the without-network variant.
                            UpdateDrives(tempDrivesChildren);
                            if (fileSelection == FileSelectionType.BackupDestination)
                            {
                                AddNetworkNode();
                            }
                           
                        }
                        else if (FolderSelectionType == FolderSelectionType.NetworkComputer
                            && fileSelection != FileSelectionType.Default)
                        {
                            // NetworkComputer in any other non-default selection: network and
                            // removable drives plus saved UNC entries.
                            await Task.Run(() => LoadNetworkDrives(tempDrivesChildren));
                            AddNetworkNode();
                        }
                        else if (FolderSelectionType == FolderSelectionType.NetworkComputer && (fileSelection == FileSelectionType.Default || fileSelection == FileSelectionType.Restore))
                        {
                            // Reached only with the Default selection, because every non-default
                            // selection is taken by the branches above: a Network root for
                            // browsing computers, followed by saved UNC entries.
                            AddChildNode(new DirectoryNodeViewModel("Network", "", DirectoryNodeType.NetworkDrive, this, true) { IsNetworkRoot = true });
                            AddNetworkNode();

                        }
                        else if ((FolderSelectionType == FolderSelectionType.NetworkComputer  && fileSelection != FileSelectionType.Default) || FolderSelectionType == FolderSelectionType.ServerBackupRestoreBrowse) 
                        {
                            // Reached for ServerBackupRestoreBrowse, because NetworkComputer with
                            // a non-default selection is caught earlier.
                            if(fileSelection!=FileSelectionType.Restore)
                            {
                                UpdateDrives(tempDrivesChildren);
                                
                            }
                            if (fileSelection != FileSelectionType.BackupDestinationWithoutNetwork)
                            {
                                AddChildNode(new DirectoryNodeViewModel("Network", "", DirectoryNodeType.NetworkDrive, this, true) { IsNetworkRoot = true });
                                AddNetworkNode();
                            }
                             
                        }
                        else
                        {
                            // Any other mode gets the drives only.
                            UpdateDrives(tempDrivesChildren);
                        }
                    }
                    else
                    {
                        // Child nodes: the Network root lists computers, a computer opens its
                        // shares through SelectedDrive, and anything else reads its folder.
                        if (IsNetworkRoot)
                        {
                            await LoadNetworkComputers();
                        }
                        else if (Parent != null && Parent.IsNetworkRoot)
                        {
                            SelectedDrive();
                        }
                        else
                        {
                            // Blocks while pumping messages until the folder is listed, so the
                            // reapply below sees the children.
                            UpdateChildsAsync(true);
                            if (!string.IsNullOrEmpty(FullPath))
                            {
                                // Saved selections below a checked folder are reapplied, except
                                // during RefreshAsync, which does this itself.
                                List<string> paths = SelectedList.Where((a) => a.StartsWith(FullPath)).ToList();
                                //When the user clicks the root node and when there were check entries present in the ItemstoBeBackedup file
                                if (paths.Count > 0 && IsChecked && !IsRefreshClick)
                                {
                                    await Task.Run(() => CheckNodes_AfterExpand(paths, this, CheckCancellationToken.Token));
                                }
                            }
                            // The network access link is hidden whenever an ordinary folder is
                            // opened.
                            ShowHideNetworkAccessLink(false);
                        }

                    }
                    // Set straight away, although SelectedDrive and LoadNetworkComputers may still
                    // be running; their failure paths set it back to false.
                    IsExpandedOnce = true;
                }
                else
                {
                    //if node is unchecked, there is no need for traversing down again on each click
                    if (NodeCheckedState != CheckedState.Indeterminate)
                    {
                        // Already loaded: a checked or unchecked node pushes its state to each
                        // child once, ignoring duplicate FullPaths, and resets its checked-child
                        // count. An indeterminate node is left alone, since its children hold the
                        // detail.
                        CheckedState parentState = NodeCheckedState;
                        Children.GroupBy(a => a.FullPath).Select(x => x.First()).ToList().ForEach(a => a.TraverseDown(parentState, CheckCancellationToken.Token));
                        //Update Parent child count while it is selected
                        if (IsChecked)
                        {
                            long childCount = GetValidChildCount();
                            SetChildCheckedCount(childCount);

                        }
                        else
                        {
                            SetChildCheckedCount(0);
                        }
                        NotifyTreeLoadingStatus(false);
                    }
                }

                // The setter stores IsExpanded only after OnExpand returns, so this runs when a
                // loaded folder is reopened and reapplies saved selections beneath it.
                if (IsExpandedOnce && !IsRefreshClick && !IsExpanded && !string.IsNullOrEmpty(FullPath))
                {
                    List<string> paths = SelectedList.Where((a) => a.StartsWith(FullPath)).ToList();
                    //When the user clicks the root node and when there were check entries present in the ItemstoBeBackedup file
                    if (paths.Count > 0 && IsChecked && !IsRefreshClick)
                    {
                        await Task.Run(() => CheckNodes_AfterExpand(paths, this, CheckCancellationToken.Token));
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.OnExpand" + ex.Message.ToString());
            }
            finally
            {
                // During RefreshAsync the loading flag is left for that method to clear.
                if (!IsRefreshClick)
                {
                    NotifyTreeLoadingStatus(false);
                }
            }
        }

        /// <summary>
        /// To read UNC path having Domain\UserId format, we need to add these dummy sub directories.
        /// </summary>
        private void AddNetworkNode()
        {
            try
            {
                string authUsername = string.Empty;
                string authPassword = string.Empty;
                string IBCOMMON = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                string IBWINIDRIVEINI = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string ELMERAIDRIVE = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
                ObjUtil.ReadUserProfile(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\",
                    IBWINIDRIVEINI, ELMERAIDRIVE, "username", ref authUsername);

                string pvtKey = GarviNix.Utility.Util.CurrentUser(ObjUtil.APPDATA_PATH);

                string fileContents = string.Empty;
                // Saved UNC entries are read from the same semicolon-separated file that
                // CheckNodes uses.
                ObjUtil.Read_File(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\", "UncPath.txt", ref fileContents);
                if (fileContents != null)
                {
                    List<string> authoriNetList = new List<string>(fileContents.Split(new char[] { ';' }));
                    if (authoriNetList != null || authoriNetList.Count>0)
                    {
                        foreach (string netPath in authoriNetList)
                        {
                            // Only entries naming at least a server and a share become nodes:
                            // \\nas\media splits into nas and media, while \\nas or an empty entry
                            // is skipped.
                            if (netPath.Trim(new char[] { '\\' }).Split(new char[] { '\\' }).Length>1)
                            {
                                // Name and FullPath are both the full UNC path, which
                                // CheckNodesByPath relies on when it joins the first two segments.
                                DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(netPath, netPath,
                                     DirectoryNodeType.Folder, this, false);
                                // AddChildNode skips an entry that is already present by FullPath.
                                AddChildNode(tmpNode);
                            }
                        }
                    }
                }


            }
            catch(Exception ex) {  ObjUtil.Write_Trace(String.Format("AddNetwork Node failed with error:{0}",ex)); }
        }

        private async void SelectedDrive()
        {
            try
            {
                
                string IBCOMMON = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
                string IBWINIDRIVEINI = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
                string ELMERAIDRIVE = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
               
                NetworkFilepathModel filepathModel = new NetworkFilepathModel(GarviNix.Utility.Util.GetAppDataPath(),
                     AppDomain.CurrentDomain.BaseDirectory, GarviNix.Utility.Util.GetCurrentProfilename());

                // Server names over 200 characters are rejected with a message, and the node stays
                // unloaded.
                if (Name.Length > 200)
                {
                    BriveDorMessageBoxForm.Show(LocalizationUtility.GetLocalizationString("MSG_POPUP_PATH_TOO_LONG"),
                        PopupType.PopUpWithOkButton, WindowType.Shell);
                    return;
                }

                // Recorded before the name gains its prefix, so it holds the name as listed.
                DirectoryNodeViewModel.ServerName = Name;
               //Authentication check if this is not validated by user that the share exist, or correct user have the rights
                bool isAlreadyValidatedServer = false;
                Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(true));
                if (Parent != null && Parent.IsNetworkRoot)
                {
                    string hostName = Name;
                    // The node's name gains a leading \\ so that its children get checkboxes,
                    // since the child constructor tests the parent's name for a backslash.
                    if (!Name.StartsWith(@"\\"))
                    {
                        Name = @"\\" + Name;
                    }

                    // hostName is the bare server name: both \\nas\share and nas\share give nas.
                    if (hostName.StartsWith(@"\\"))
                    {
                        hostName = hostName.Substring(2);
                    }
                    if (hostName.Contains(@"\"))
                    {
                        hostName = hostName.Substring(0, hostName.IndexOf(@"\"));
                    }
                    ObservableCollection<DirectoryNodeViewModel> Childs = new ObservableCollection<DirectoryNodeViewModel>();

                    await Task.Run(async () =>
                    {
                        Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(true));
                        // An unreachable host shows an error and collapses the node; the return
                        // leaves only the background work, so nothing further is loaded.
                        if (!ObjUtil.PingDrive(hostName))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                BriveDorMessageBoxForm.Show(string.Format(LocalizationUtility.GetLocalizationString("MSG_UNC_ERROR_CONNECT_PATH"), ""),
                                    PopupType.PopUpWithOkButton, WindowType.Shell);
                                IsExpanded = false;
                            }
                            );
                            return;
                        }

                        // FullPath becomes \\host, and the share children build their paths from
                        // it.
                        FullPath = @"\\" + hostName;

                        string authUsername = string.Empty;
                        ObjUtil.ReadUserProfile(GarviNix.Utility.Util.GetAppDataPath() + IBCOMMON + "\\",
                            IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref authUsername);

                        //User is already validated this UNC server, is there any way to find it out?
                        // An open connection to the host counts as validated and is saved with
                        // system credentials. Otherwise the saved server list is checked.
                        isAlreadyValidatedServer = await CheckMapDrive.IsOpenNetworkMapDrive("", ObjUtil, @"\\" + hostName);
                        // A host that already has an open connection is saved as validated with
                        // system credentials; otherwise the saved server list decides.
                        if (isAlreadyValidatedServer)
                        {
                            new NetworkWindowViewModel().SaveMapDetails(@"\\" + hostName, "System", "System", "Network");
                        }
                        else
                        {
                            isAlreadyValidatedServer = filepathModel.AddToVaildatedServers(authUsername, @"\\" + hostName);
                        }
                        // Unknown hosts ask for credentials on the UI thread; cancelling collapses
                        // the node and marks it unloaded, so the next opening asks again.
                        if (!isAlreadyValidatedServer)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                           {

                               var authWindow = new NetworkAuthenticationWindow(Name);

                               authWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                               authWindow.Topmost = true;
                               authWindow.ShowDialog();
                               if (!authWindow.Validated)
                               {
                                   IsExpanded = false;
                                   IsExpandedOnce = false;
                               }
                               else
                               {
                                   isAlreadyValidatedServer = authWindow.Validated;
                               }

                           });
                        }

                        if (isAlreadyValidatedServer)
                        {

                            // Shares are listed for the prefixed name.
                            List<string> shareDirectories = filepathModel.EnumNetShares(Name);
                            //when user tries to backup/restore folder in remote server.
                            if (shareDirectories.Count == 0)
                            {

                                
                                // With no shares, the name is treated as a folder path and its
                                // contents are listed directly.
                                FullPath = Name;

                                ObservableCollection<DirectoryNodeViewModel> remoteChilds = GetChilds(out _);

                                if (remoteChilds != null)
                                {
                                    foreach (DirectoryNodeViewModel child in remoteChilds)
                                    {
                                        Childs.Add(child);
                                    }
                                }
                               
                                
                            }

                            //Wehn user tries to browse remote drive.

                            if (shareDirectories.Count > 0)
                            {
                                foreach (string share in shareDirectories)
                                {
                                    bool isExcluded = ExcludedItems.Instance.IsExcluded(share);

                                    // Each share becomes a folder node with the path
                                    // \\host\share\, marked excluded when ExcludedItems reports
                                    // the share name as excluded.
                                    DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(share, FullPath + "\\" + share + "\\",
                                         DirectoryNodeType.Folder, this, false);

                                    tmpNode.IsExcluded = isExcluded;
                                    Childs.Add(tmpNode);
                                }
                            }

                        }
                    });
                    // Once the background work is done the network link is shown, even if nothing
                    // was found, and any children are assigned before saved UNC selections are
                    // reapplied.
                    if(isAlreadyValidatedServer)
                    {
                        ShowHideNetworkAccessLink(true);
                        if (Childs != null && Childs.Count > 0)
                        {
                            AssignChilds(Childs);
                            if (SelectedList != null)
                            {
                                List<string> paths = SelectedList.Where((a) => a.StartsWith("\\") || a.StartsWith("Network")).ToList();

                                // CheckNodes runs off the UI thread: it waits on the dispatcher while
                                // holding its lock, which a background restore may hold too.
                                if (paths.Count > 0)
                                {
                                    await Task.Run(() => CheckNodes(paths, CheckCancellationToken.Token));
                                }
                            }
                        }
                    }

                    
                }
                
                else
                {
                    FullPath = Parent.FullPath + "\\" + Name;
                }
                Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(false));
            }
            catch (Exception ex)
            {
                // The node is collapsed so that opening it again retries.
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.SelectedDrive" + ex.Message.ToString());
                IsExpanded = false;
                IsExpandedOnce = false;
                Application.Current.Dispatcher.Invoke(() => NotifyTreeLoadingStatus(false));
            }
        }
        #endregion Private functions

        /// <summary>
        /// Updates the node when checked. Traverse down and traverse up.
        /// </summary>
        /// <param name="isChecked"></param>
        private void OnChecked(bool isChecked)
        {
            try
            {
                var checkedState = CheckedState.UnChecked;
                // The previous state is captured first, so TraverseUp can tell a checked child
                // that left (count down) from one that arrived (count up).
                CheckedState previousState = NodeCheckedState;
                if (isChecked)
                {
                    checkedState = CheckedState.Checked;
                    UpdateChecked(true, checkedState);
                }
                else
                {
                    UpdateChecked(false, checkedState);
                }
                // SelectedList is updated before any traversal, so OnSpecialFolderCheck, which
                // reads SelectedList, already sees the change.
                AddorRemoveCheckedItems(checkedState ==  CheckedState.Checked,FullPath);
                // Down through the subtree first, then up through the ancestors.
                TraverseThroughNodes(checkedState, previousState, CheckCancellationToken.Token);

                // Last, the mirror between special-folder nodes and the same folders under the
                // drives is updated.
                OnSpecialFolderCheck(checkedState);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.OnChecked" + ex.Message.ToString());
            }
        }

        private void AddorRemoveCheckedItems(bool isChecked,string fullPath)
        {
            var paths = new List<string>();

            try
            {
                if (SelectedList != null && SelectedList.Count > 0)
                {
                    // Works on a copy ordered shortest first and assigns it back as a new list.
                    paths.AddRange(SelectedList.OrderBy((a) => a.Length).ToList());
                    // Unchecking removes the path and every path below it; the prefix is given a
                    // trailing backslash, so unchecking C:\Data removes C:\Data\Old but not
                    // C:\Database.
                    if (!isChecked)
                    {
                        // Unchecking the machine root, whose path is empty, clears every
                        // selection.
                        if(string.IsNullOrEmpty(fullPath))
                        {
                            paths.Clear();
                            
                        }
                        else
                        paths.RemoveAll(a => a == fullPath || a.StartsWith(fullPath.EndsWith("\\") ? fullPath : fullPath + "\\"));
                    }
                    else
                    {
                        // Checking adds the path once; entries already below it stay in the list.
                        if (!paths.Contains(fullPath))
                        {
                            paths.Add(fullPath);
                        }
                    }
                }
                else if (isChecked)
                {
                    // On an empty list, only a check adds the path.
                    paths.Add(fullPath);
                }

                // An exception above skips this assignment, leaving SelectedList as it was.
                SelectedList = paths;
            }
            catch { }
            finally
            {
                paths= null;
            }
            }

        private void PropagateCheckToChildren(DirectoryNodeViewModel node, bool isChecked)
        {
            var stack = new Stack<DirectoryNodeViewModel>();
            stack.Push(node);

            while (stack.Count > 0)
            {
                var currentNode = stack.Pop();
                currentNode.IsChecked = isChecked;
                //childNode will be empty for remote drive. Making it to udpate canges
                if (!currentNode.Children.Any())
                {
                    currentNode.UpdateChildsAsync(false);
                }
                foreach (var child in currentNode.Children)
                {
                    stack.Push(child);
                }
            }
        }

        private void UpdateParentCheckState(DirectoryNodeViewModel node)
        {
            while (node != null)
            {
                bool allChildrenChecked = true;
                bool someChildrenChecked = false;

                foreach (var child in node.Children)
                {
                    if (child.IsChecked)
                    {
                        someChildrenChecked = true;
                    }
                    else
                    {
                        allChildrenChecked = false;
                    }
                }

                if (allChildrenChecked)
                {
                    node.IsChecked = true;
                }
                else if (!someChildrenChecked)
                {
                    node.IsChecked = false;
                }
                else
                {
                    node.UpdateChecked(true, CheckedState.Indeterminate);
                }

                node = node.Parent;
            }
        }

        /// <summary>
        /// Makes the nodes checked to the state
        /// </summary>
        /// <param name="paths"></param>
        private void CheckNodes_AfterExpand(List<string> paths, DirectoryNodeViewModel root, CancellationToken token)
        {
            try
            {
                // Shortest paths first, so the first prefix match for a node is the highest
                // selected path at or below it.
                paths = paths.OrderBy((a) => a.Length).ToList();
                var stack = new Stack<DirectoryNodeViewModel>();

                // Depth-first over the subtree already loaded under root, root itself excluded;
                // nothing is loaded here.
                foreach (var node in root.Children)
                {
                    if (token.IsCancellationRequested)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    stack.Push(node);
                }

                while (stack.Count > 0)
                {
                    if (token.IsCancellationRequested)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    var node = stack.Pop();

                    // With C:\Data\ and C:\Data\Old\ selected, node C:\ finds C:\Data\ and becomes
                    // indeterminate together with its parent, while node C:\Data\ matches exactly
                    // and is checked.
                    string matchingPath = paths.Where(a => a.StartsWith(node.FullPath)).FirstOrDefault();

                    if (matchingPath != null && (matchingPath.Contains(node.FullPath)))
                    {
                        if (matchingPath == node.FullPath)
                        {
                            // When the walk starts from a node with an empty path, exact matches
                            // are checked through IsChecked, which cascades and updates
                            // SelectedList; otherwise only the node's own flag and state are set.
                            if (String.IsNullOrEmpty(root.FullPath))
                            {
                                node.IsChecked = true;
                            }
                            else
                            {
                                node.UpdateChecked(true, CheckedState.Checked);
                            }
                        }
                        else
                        {
                            node.UpdateChecked(true, CheckedState.Indeterminate);
                            node.Parent?.UpdateChecked(true, CheckedState.Indeterminate);
                        }
                    }
                    else if (paths.Any((a) => node.FullPath.StartsWith(a))&&node.IsSpecialFolder)
                    {
                        // A special-folder node lying inside a selected path resolves the whole
                        // SelectedList through CheckNodes called on itself.
                        node.CheckNodes(SelectedList, CheckCancellationToken.Token);
                    }

                    // Add child nodes to the stack
                    foreach (var childNode in node.Children)
                    {
                        stack.Push(childNode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cancellation also ends up here and is only logged.
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.CheckNodes_AfterExpand" + ex.Message.ToString());
            }
            }

        /// <summary>
        /// Traverses up the tree.
        /// </summary>
        /// <param name="node"></param>
        private void CheckParents(DirectoryNodeViewModel node)
        {
            while (node != null)
            {
                node.IsChecked = true;
                node = node.Parent;
            }
        }
        /// <summary>
        /// Updates speical folder.
        /// </summary>
        /// <param name="state"></param>
        private void OnSpecialFolderCheck(CheckedState state)
        {
            try
            {
                //if indeterminate, it just scanning. no need to do anything.
                if (state == CheckedState.Indeterminate)
                {
                    return;
                }

                // Two main cases: this node is a special folder or an ancestor of one, such as
                // C:\Users\, or this node lies inside a special folder in the drive tree. Nodes
                // below a special-folder node inherit IsSpecialFolder and take the first case.
                if (IsSpecialFolder ||
                    _specialFolders != null && _specialFolders.Any((s) => { return !string.IsNullOrEmpty(FullPath) && s.Contains(FullPath); }))
                {

                    //If the path is specialfolder, update it's children. Do it seperately.
                    if (IsSpecialFolder)
                    {
                        //If the path is sub-folder of the special folder
                        string[] nodePath = FullPath.TrimEnd(new char[] { '\\' }).Split(new char[] { '\\' });
                        DirectoryNodeViewModel node = GetNodeFromPath(FullPath.TrimEnd(new char[] { '\\' }));
                        if (node == null) return;
                        // An exact path match gets this node's new state pushed through its
                        // subtree and ancestors.
                        if (node.FullPath.TrimEnd(new char[] { '\\' }) == FullPath.TrimEnd(new char[] { '\\' }))
                        {
                            node.TraverseThroughNodes(state, node.NodeCheckedState, CheckCancellationToken.Token);
                        }
                        else
                        {
                            // Otherwise the found node is checked or unchecked through IsChecked,
                            // which runs its own OnChecked.
                            if (state == CheckedState.UnChecked)
                            {
                                node.IsChecked = false;
                            }
                            else
                            {
                                node.IsChecked = true;
                            }
                        }
                        //now update all the speoical folders if the state is modified.
                        DirectoryNodeViewModel root = GetRootNode();
                        // After a check, drive C:\ is marked fully checked only when every
                        // non-excluded child of it appears in SelectedList and every special
                        // folder under C:\ is selected.
                        if (node.IsChecked)
                        {

                            DirectoryNodeViewModel cNode = root.Children.Where((a) => a.FullPath.ToLower() == "c:\\").FirstOrDefault();

                            // C:\ children are loaded first when missing, since the test below
                            // needs them.
                            if (!cNode.Children.Any())
                            {
                                //To discover C:\ drive children ASYNCHRONOUSLY
                                cNode.UpdateChildsAsync();
                            }
                            //Update other speical folder state when child is selected.

                            List<DirectoryNodeViewModel> nonExcludeSpecialFolders = cNode.Children.Where((child) => !child.IsExcluded).ToList();

                            var specialFoldersUnderC = _specialFolders.Where(x => x.ToLower().StartsWith(@"c:\")).ToList();

                            //all the remaining special folders should be selected
                            if (nonExcludeSpecialFolders.All((child) => SelectedList.Any((a) => a.IndexOf(child.FullPath) >= 0))) 
                            {
                                if (specialFoldersUnderC.All(a => SelectedList.Contains(a)))
                                {
                                    cNode.UpdateChecked(true, CheckedState.Checked);
                                }
                            }
                        }
                        else
                        {
                            // After an uncheck, only special folders on C:\ affect the drive node.
                            if (!node.FullPath.ToLower().StartsWith(@"c:\"))
                            {
                                return;
                            }

                            DirectoryNodeViewModel cNode = root.Children.Where((a) => a.FullPath.ToLower() == "c:\\").FirstOrDefault();

                            // C:\ stays indeterminate while any non-excluded child of it or any
                            // path under c:\ is still selected, and becomes unchecked otherwise.
                            if (cNode.Children.ToList().Where((child) => !child.IsExcluded).Any((child) => SelectedList.Any((a) => a.IndexOf(child.FullPath) >= 0))
                                || SelectedList.Any((a) => a.ToLower().StartsWith(@"c:\")))
                            {
                                cNode.UpdateChecked(true, CheckedState.Indeterminate);
                            }
                            else
                            {
                                cNode.UpdateChecked(false, CheckedState.UnChecked);
                            }
                        }

                        // The root's state is then recomputed from its direct children alone: none
                        // unchecked gives checked, all unchecked gives unchecked, anything else
                        // indeterminate.
                        if (!root.Children.Any((x) => x.NodeCheckedState == CheckedState.UnChecked))
                        {
                            root.UpdateChecked(true, CheckedState.Checked);
                        }
                        else if (root.Children.All((x) => x.NodeCheckedState == CheckedState.UnChecked))
                        {
                            root.UpdateChecked(false, CheckedState.UnChecked);
                        }
                        else if (root.Children.Any((x) => x.NodeCheckedState == CheckedState.UnChecked))
                        {
                            root.UpdateChecked(true, CheckedState.Indeterminate);
                        }

                    }
                    else
                    {
                        foreach (string sFolder in _specialFolders)
                        {
                            if (!string.IsNullOrEmpty(FullPath) && sFolder.Contains(FullPath))
                            {
                                DirectoryNodeViewModel spFolder = GetSpecialFolderFromPath(sFolder);
                                if (spFolder != null && !spFolder.IsExcluded)
                                {
                                    CheckedState oldState = spFolder.NodeCheckedState;
                                    // UpdateChecked rather than IsChecked, so the special-folder
                                    // node does not run OnChecked and call back in here.
                                    spFolder.UpdateChecked(IsChecked, state);
                                    spFolder.TraverseThroughNodes(state, oldState, CheckCancellationToken.Token);
                                }
                            }
                        }
                    }
                }
                else if (_specialFolders != null && _specialFolders.Any((a) => FullPath.Contains(a)))
                {
                    // Inside case: this drive-tree path contains a special folder path, and the
                    // first one listed is used.
                    string rpath = _specialFolders.Where((a) => FullPath.Contains(a)).FirstOrDefault();
                    if (string.IsNullOrEmpty(rpath))
                    {
                        return;
                    }
                    string[] path = FullPath.TrimEnd(new char[] { '\\' }).Split(new char[] { '\\' });
                    string[] rpaths = rpath.TrimEnd(new char[] { '\\' }).Split(new char[] { '\\' });
                    string[] nodepath = path.Skip(rpaths.Length).ToArray();
                    DirectoryNodeViewModel specialNode = GetSpecialFolderFromPath(rpath);
                    DirectoryNodeViewModel result = GetNodeFromPath(specialNode, nodepath, 0);
                    CheckedState oldState = result.NodeCheckedState;
                    result.UpdateChecked(IsChecked, state);
                    result.TraverseThroughNodes(state, oldState, CheckCancellationToken.Token);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.OnSpecialFolderCheck" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns special folder from past.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private DirectoryNodeViewModel GetSpecialFolderFromPath(string path)
        {
            try
            {
                DirectoryNodeViewModel root = GetRootNode();
                // Only the root's direct children are compared, ignoring trailing backslashes,
                // which finds the top-level special-folder nodes; a drive root would match only
                // its own path.
                foreach (DirectoryNodeViewModel dChildNode in root.Children)
                {
                    if (dChildNode.FullPath.TrimEnd(new char[] { '\\' }) == path.TrimEnd(new char[] { '\\' }))
                    {
                        return dChildNode;
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetSpecialFolderFromPath" + ex.Message.ToString());
            }
            return null;
        }

        /// <summary>
        /// Gets the node from path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private DirectoryNodeViewModel GetNodeFromPath(string path)
        {
            DirectoryNodeViewModel result = null;
            try
            {
                DirectoryNodeViewModel root = GetRootNode();
                // C:\Users\ splits into C: and Users; the first segment matches the drive node C:\
                // because names are compared without trailing backslashes.
                string[] pathArray = path.TrimEnd(new char[] { '\\' }).Split(new char[] { '\\' });
                result = GetNodeFromPath(root, pathArray, 0);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetNodeFromPath" + ex.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Gets the node from path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public DirectoryNodeViewModel GetSelectiveSyncNodeFromPath(string path)
        {
            DirectoryNodeViewModel result = null;
            try
            {
                DirectoryNodeViewModel root = GetRootNode();
                // Sync paths use forward slashes: Photos/Trips gives Photos and then Trips.
                string[] pathArray = path.TrimEnd(new char[] { '/' }).Split(new char[] { '/' });
                result = GetNodeFromPath(root, pathArray, 0);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetNodeFromPath" + ex.Message.ToString());
            }
            return result;
        }

        /// <summary>
        /// Gets the node from path.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="paths"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private DirectoryNodeViewModel GetNodeFromPath(DirectoryNodeViewModel node, string[] paths, int index)
        {
            DirectoryNodeViewModel result = null;
            try
            {
                DirectoryNodeViewModel tmp = node;
                // One segment per level; a level whose children are not loaded yet is listed
                // first.
                for (int i = index; i < paths.Length; i++)
                {
                    if (FolderSelectionType == FolderSelectionType.Sync && (node.Children.Count > 0 && tmp.Children.Count == 0))
                    {
                        tmp = node;
                    }
                    if (!tmp.Children.Any())
                    {
                        // UpdateChildsAsync pumps messages until its listing completes, so the
                        // children are in place for the lookup that follows.
                        tmp.UpdateChildsAsync(false);
                    }
                    if (FolderSelectionType == FolderSelectionType.Sync)
                    {
                        // Sync names are compared exactly; other trees ignore trailing backslashes
                        // so that drive names like C:\ match C:.
                        result = tmp.Children.Where((s) => s.Name == paths[i]).FirstOrDefault();
                    }
                    else
                    {
                        result = tmp.Children.Where((s) => s.Name.TrimEnd(new char[] { '\\' }) == paths[i].TrimEnd(new char[] { '\\' })).FirstOrDefault();
                    }

                    // A segment that is not found ends the walk with no node.
                    if (result != null)
                    {
                        tmp = result;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetNodeFromPath" + ex.Message.ToString());
            }
            // The node for the last segment, or null when any segment was missing or the path had
            // no segments.
            return result;
        }
        private string GetTreeViewNodeValidName(string nodeName, int level)
        {
            string validName = "";
            if (string.IsNullOrEmpty(nodeName))
            {
                validName = "";
            }
            if (nodeName.Contains("(") && nodeName.EndsWith(")") && nodeName.Length > 2 && level == 1)
            {
                validName = nodeName.Substring(nodeName.IndexOf('(') + 1, 2);
            }
            else
            {
                validName = nodeName;
            }
            return validName;
        }
        /// <summary>
        /// Traverse through all nodes and update the checked state.
        /// </summary>
        /// <param name="currentState"></param>
        /// <param name="previousState"></param>
        private void TraverseThroughNodes(CheckedState currentState, CheckedState previousState, CancellationToken token)
        {
            try
            {
                // Down first, so the subtree matches this node before the ancestors recount it.
                TraverseDown(currentState, token);

                if (Parent != null)
                {
                    Parent.TraverseUp(currentState, previousState, token);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.TraverseThroughNodes" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Traverse nodes one level up.
        /// </summary>
        /// <param name="childCheckedState"></param>
        /// <param name="childPreviousState"></param>
        private void TraverseUp(CheckedState childCheckedState, CheckedState childPreviousState, CancellationToken token)
        {
            // An unchanged child state stops the climb, so propagation ends at the first ancestor
            // whose state does not change.
            if (childCheckedState == childPreviousState)
            {
                return;
            }
            // Captured before this node changes, so the next level up can compare old and new.
            CheckedState parentPrevState = NodeCheckedState;

            try
            {

                if(token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                //If child is indeterminate, parent must be indeterminate.
                if (childCheckedState == CheckedState.Indeterminate)
                {
                    // A child going from checked to indeterminate is no longer counted.
                    if (childPreviousState == CheckedState.Checked)
                    {
                        UpdateChildCheckedCount(false);
                    }
                    UpdateChecked(true, CheckedState.Indeterminate);
                }

                //If child is checked, parent must be either checked or indeterminate.
                //All it's parent must be checked too.
                else if (childCheckedState == CheckedState.Checked)
                {
                    // A newly checked child is counted, then the state is recomputed from the
                    // children: with three valid children and two already checked, the third makes
                    // 3 of 3 and the parent becomes checked.
                    UpdateChildCheckedCount(true);
                    UpdateCheckedStateBasedOnChildsCheckedCount();

                }

                //If child is unchecked, parent must be either unchecked or indeterminate.
                else
                {
                    // A child that was checked is uncounted, and the state is recomputed, becoming
                    // indeterminate or unchecked.
                    if (childPreviousState == CheckedState.Checked)
                    {
                        UpdateChildCheckedCount(false);
                    }
                    UpdateCheckedStateBasedOnChildsCheckedCount();
                }

                if (Parent != null)
                {
                    // The next ancestor sees this node's new state against the state captured
                    // above.
                    Parent.TraverseUp(NodeCheckedState, parentPrevState, token);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.TraverseUp" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Traverse down the tree.
        /// </summary>
        /// <param name="parentCheckedState"></param>
        public void TraverseDown(CheckedState parentCheckedState, CancellationToken token)
        {
            //All indeterminate status update comes from child.
            //If you propagate it in this level, it may over write right information.
            if (parentCheckedState == CheckedState.Indeterminate)
            {
                return;
            }

            try
            {

                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }

                //update the current node
                if (!IsExcluded && parentCheckedState != CheckedState.Indeterminate)
                {
                    if (parentCheckedState == CheckedState.Checked)
                    {
                        UpdateChecked(true, CheckedState.Checked);
                        // A checked node counts all of its valid children as checked; an unchecked
                        // one counts none.
                        long childCount = GetValidChildCount();
                        SetChildCheckedCount(childCount);
                    }
                    else
                    {
                        UpdateChecked(false, CheckedState.UnChecked);
                        SetChildCheckedCount(0);
                    }

                    

                    //if child are then update them
                    if (Children.Any())
                    {

                        foreach (DirectoryNodeViewModel node in Children)
                        {
                            // Each child follows this node's new state; the Network root child is
                            // skipped, so checking the machine does not select the network.
                            if (!node.IsNetworkRoot)
                            {
                                node.TraverseDown(node.Parent.NodeCheckedState, token);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.TraverseDown" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Update the state of the node
        /// </summary>
        protected void UpdateCheckedStateBasedOnChildsCheckedCount()
        {
            // With no children the state is left as it is, so files and unopened folders keep what
            // was assigned to them.
            CheckedState state = CheckedState.UnChecked;
            try
            {
                //Update the status if it has atleast 1 child.
                if (Children.Any())
                {
                    // Valid children are all children except the Network root, minus the excluded
                    // count. With 4 children, 1 of them excluded and no Network root, 3 checked
                    // non-excluded children make the node checked, while 1 or 2 make it
                    // indeterminate.
                    long validChildCount = GetValidChildCount();
                    long validCheckedCount = GetValidCheckedCountWithoutExclusion();
                    //update checked status
                    if (validCheckedCount == validChildCount)
                    {
                        state = CheckedState.Checked;
                    }
                    else if (validCheckedCount > 0 || Children.Any((s) => s.NodeCheckedState == CheckedState.Checked ||
                          s.NodeCheckedState == CheckedState.Indeterminate))
                    {
                        // An indeterminate child also makes the node indeterminate, even when no
                        // child is fully checked.
                        state = CheckedState.Indeterminate;
                    }
                    else
                    {
                        state = CheckedState.UnChecked;
                    }

                    //Update open folder button visibility as well
                    bool isOpenFolderVisible = (state != CheckedState.UnChecked ? true : false);
                    // Open Folder is enabled for checked and indeterminate nodes, and the same
                    // value is stored as IsChecked.
                    IsOpenFolderEnabled = isOpenFolderVisible;
                    //Update the node
                    UpdateChecked(isOpenFolderVisible, state);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateCheckedStateBasedOnChildsCheckedCount" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Update the number of children that is checked.
        /// </summary>
        /// <returns></returns>
        private long GetValidCheckedCountWithoutExclusion()
        {
            // Counts fully checked, non-excluded children; indeterminate ones are not counted.
            return Children.Count((node) =>
                node.NodeCheckedState == CheckedState.Checked && !node.IsExcluded);
        }

        /// <summary>
        /// Update tree leaf check state.
        /// </summary>
        /// <param name="isCheck"></param>
        /// <param name="state"></param>
        public void UpdateChecked(bool isCheck, CheckedState state)
        {
            try
            {
                // Writes the flag without running OnChecked, so neither SelectedList nor other
                // nodes change; callers handle propagation themselves.
                _isChecked = isCheck;
                RaisePropertyChanged("IsChecked");

                NodeCheckedState = state;
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateChecked" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Update the count of checked child
        /// </summary>
        /// <param name="isIncrement"></param>
        private void UpdateChildCheckedCount(bool isIncrement)
        {
            try
            {
                //if increment is requested
                if (isIncrement)
                {
                    // The count never exceeds the valid child count, so a repeated increment for
                    // the same child has no effect once all are counted.
                    long childCount = GetValidChildCount();
                    if (_childCheckedCount == childCount)
                    {
                        return;
                    }
                    _childCheckedCount++;
                }

                //if decrement is requested.
                else if (_childCheckedCount > 0)
                {
                    // And it never drops below zero.
                    _childCheckedCount--;
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateChildCheckedCount" + ex.Message.ToString());
            }
        }

        protected void SetChildCheckedCount(long val)
        {
            try
            {
                _childCheckedCount = val;
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.SetChildCheckedCount" + ex.Message.ToString());
            }
        }

        private void UpdateDrives(List<DirectoryNodeViewModel> tempDrivesChildren, bool includeNetworkDrive = true, bool onlyMapDrive=false)
        {
            try
            {
                // onlyMapDrive is passed as isMappedDrive; with the default false, only
                // DriveInfo's own Removable type gives RemovableDrive, since the external-device
                // check is off.
                foreach (DirectoryNodeViewModel node in GetDriveNodes(onlyMapDrive))
                {
                    if (!includeNetworkDrive)
                    {
                        // When network drives are excluded, network drives and external removable
                        // disks are hidden and not added.
                        if (node.NodeType == DirectoryNodeType.NetworkDrive || (CheckForExternalDevices(node.Name)))
                        {
                            node.IsVisible = false;
                            continue;
                        }
                    }
                    node.IsVisible = true;
                    // An existing node for the same drive is reused so its children and check
                    // state survive; if it was open, it is diffed against the disk.
                    DirectoryNodeViewModel temp = tempDrivesChildren!=null ? tempDrivesChildren.Where((x) => x.FullPath == node.FullPath).FirstOrDefault():null;
                    if (temp != null)
                    {
                        AddChildNode(temp);

                        if (temp.IsExpanded)
                            temp.DoRefresh();
                    }
                    else
                    {
                        AddChildNode(node);
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateDrives" + ex.Message.ToString());
            }
        }

        private void LoadNetworkDrives(List<DirectoryNodeViewModel> tempDrivesChildren)
        {
            try
            {
                // GetDriveNodes(true) also classifies external disks as removable, so they are
                // listed here together with network drives.
                List<DirectoryNodeViewModel> alldrivs = new List<DirectoryNodeViewModel>(GetDriveNodes(true).Where((s) => s.NodeType == DirectoryNodeType.NetworkDrive
                || s.NodeType == DirectoryNodeType.RemovableDrive));

                ObservableCollection<DirectoryNodeViewModel> childs = new ObservableCollection<DirectoryNodeViewModel>();
                foreach (DirectoryNodeViewModel child in alldrivs)
                {
                    {
                        DirectoryNodeViewModel temp = tempDrivesChildren != null ? tempDrivesChildren.Where((node) => node.FullPath == child.FullPath).FirstOrDefault():null;
                        if (temp != null)
                        {
                            childs.Add(temp);
                            if (temp.IsExpanded)
                            {
                                // This runs on a worker thread, so refreshing an open reused node
                                // goes through the UI thread.
                                Application.Current.Dispatcher.Invoke(() =>  temp.DoRefresh());
                            }
                        }
                        else
                        {
                            childs.Add(child);
                        }
                    }
                }
                // The drives are assigned and saved UNC entries appended in one UI-thread step;
                // AssignChilds ignores an empty list and leaves any old children.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    AssignChilds(childs);
                    AddNetworkNode();
                });

            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.LoadNetworkDrives" + ex.Message.ToString());
            }
        }

        private async Task LoadNetworkComputers()
        {
            try
            {
                NetworkListModel model = new NetworkListModel(ObjUtil);
                List<DirectoryNodeViewModel> NetworkList = new List<DirectoryNodeViewModel>();
                
                List<string> computerNames =new List<string>();
                NotifyTreeLoadingStatus(true);
                await Task.Run(async () =>
                {
                    // Computer names come from NetworkListModel; when none are found a message is
                    // shown and the node is collapsed below.
                    computerNames = await model.allNetworkdrivers;

                    if (computerNames.Count == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            BriveDorMessageBoxForm.Show(LocalizationUtility.GetLocalizationString("MSG_POPUP_NO_NETWORK_COMPUTERS"),
                               PopupType.PopUpWithOkButton, WindowType.Shell);
                        });
                    }
 
                    foreach (string path in computerNames)
                    {
                        // The Network root has an empty FullPath, so a computer NAS1 gets the path
                        // \NAS1\; SelectedDrive later replaces it with \\NAS1.
                        DirectoryNodeViewModel tmp =
                            new DirectoryNodeViewModel(path, FullPath + "\\" + path + "\\", DirectoryNodeType.NetworkDrive, this, false);

                        NetworkList.Add(tmp);
                    }
                });
                    if (NetworkList.Count > 0)
                    {
                        // Computers are sorted by name before being assigned.
                        AssignChilds(new ObservableCollection<DirectoryNodeViewModel>(NetworkList.OrderBy((x) => x.Name)));

                        // Saved UNC selections are reapplied only when the network root is
                        // checked, off the UI thread as CheckNodes needs.
                        List<string> paths = SelectedList.Where((a) => (a.StartsWith("\\"))).ToList();
                        // Saved UNC selections are applied only when the Network root itself is
                        // checked.
                        if (IsChecked)
                        {
                            await Task.Run(() => CheckNodes(paths, CheckCancellationToken.Token));
                        }
                        ShowHideNetworkAccessLink(true);
                    }
                    else
                    {
                        // With no computers the node is collapsed and marked unloaded, so the next
                        // opening searches again.
                        IsExpanded = false;
                        IsExpandedOnce = false;
                    }

                NotifyTreeLoadingStatus(false);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.LoadNetworkDrives" + ex.Message.ToString());
                NotifyTreeLoadingStatus(false);

            }
        }
        /// <summary>
        /// Returns all the drives in the system.
        /// </summary>
        /// <returns></returns>
        public List<DirectoryNodeViewModel> GetDriveNodes(bool isMappedDrive = false)
        {
            var drives = new List<DirectoryNodeViewModel>();
            try
            {
                // Each drive becomes a child of this node (level 1 under the machine root), which
                // also starts its label lookup; the nodes are returned, not added.
                foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
                {
                    DirectoryNodeType nodeType = DirectoryNodeType.FixedDrive;


                    // SyncLocation trees treat network, removable and external drives alike and
                    // then leave them out, listing only the remaining drives.
                    if(FolderSelectionType==FolderSelectionType.SyncLocation)
                    {
                        if ((driveInfo.DriveType==DriveType.Network)||(driveInfo.DriveType == DriveType.Removable) ||(CheckForExternalDevices(driveInfo.Name)))
                        {
                            nodeType = DirectoryNodeType.NetworkDrive;
                        }
                    }
                    else if (driveInfo.DriveType == DriveType.Network ||
                        driveInfo.DriveType == DriveType.Removable ||
                        (isMappedDrive && (CheckForExternalDevices(driveInfo.Name))))
                    {
                        // Elsewhere network drives become NetworkDrive, and removable ones (plus
                        // external disks when isMappedDrive is true) become RemovableDrive;
                        // everything else, optical drives included, stays FixedDrive.
                        if (driveInfo.DriveType == DriveType.Network)
                        {
                            nodeType = DirectoryNodeType.NetworkDrive;
                        }
                        else
                        {
                            nodeType = DirectoryNodeType.RemovableDrive;
                        }
                    }

                    DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(driveInfo.Name, driveInfo.Name,
                        nodeType, this, false);

                    if (!((FolderSelectionType == FolderSelectionType.SyncLocation) && (nodeType == DirectoryNodeType.NetworkDrive)))
                    {
                        drives.Add(tmpNode);
                    }

                }

                // Sorted by NodeType enum order and then by path, so C:\ comes before D:\ among
                // fixed drives.
                drives = drives.OrderBy(temp => temp.NodeType).ThenBy(temp => temp.FullPath).ToList();
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetDriveNodes" + ex.Message.ToString());
            }
            return drives;
        }

        /// <summary>
        /// Adds the special folders to the view as seperate node. Documents, Desktop etc.
        /// </summary>
        public void AddSplFolders(List<DirectoryNodeViewModel> tempSplFolderChildren)
        {
            try
            {
                List<DirectoryNodeViewModel> specialChilds = GetSpecialFolderNodes();
                // An existing special-folder node with the same FullPath is reused so its state
                // survives reloads; an open one is diffed against the disk.
                if (specialChilds.Any())
                {
                    //Add special folders to children.
                    foreach (DirectoryNodeViewModel child in specialChilds)
                    {
                        DirectoryNodeViewModel temp = tempSplFolderChildren!=null ? tempSplFolderChildren.Where((x) => x.FullPath == child.FullPath).FirstOrDefault():null;
                        if (temp != null)
                        {
                            AddChildNode(temp);
                            if (temp.IsExpanded)
                                temp.DoRefresh();
                        }
                        else
                        {
                            AddChildNode(child);
                        }
                    }
                    // The excluded count is set from the special folders alone; drives added
                    // afterwards do not change it.
                    _excludedChildCount = specialChilds.LongCount((node) => node.IsExcluded);
                }

            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.AddSplFolders" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the special folder nodes. Which are Desktop, Documents etc.
        /// </summary>
        /// <returns></returns>
        private List<DirectoryNodeViewModel> GetSpecialFolderNodes()
        {
            var specialChilds = new List<DirectoryNodeViewModel>();
            try
            {

                // The static list is refreshed each time, so the nodes follow the current default
                // backup set.
                _specialFolders = GarviNix.Utility.Util.GetDefaultBackupset();
                foreach (string specialFolder in _specialFolders)
                {
                    bool isExcluded = ExcludedItems.Instance.IsExcluded(specialFolder);

                    DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(specialFolder.TrimEnd(new char[] { '\\' }).Split(new char[] { '\\' }).Last(), specialFolder,
                       DirectoryNodeType.Folder, this, false) { IsExcluded = isExcluded, IsSpecialFolder = true, IsContextMenuDisabled = isExcluded };

                    specialChilds.Add(tmpNode);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetSpecialFolderNodes" + ex.Message.ToString());
            }
            return specialChilds;
        }

        /// <summary>
        /// Updates the information related to the child node.
        /// </summary>
        protected virtual void UpdateChilds()
        {
            // Synchronous variant: lists the folder on the calling thread and replaces Children.
            if (NodeType != DirectoryNodeType.File && !IsExcluded)
            {
                try
                {
                    NotifyTreeLoadingStatus(true);

                    ObservableCollection<DirectoryNodeViewModel> children = GetChilds(out long excludedChildrenCount);
                    _excludedChildCount = excludedChildrenCount;
                    AssignChilds(children);
                }
                catch (Exception ex)
                {
                    ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateChilds" + ex.Message.ToString());
                }
                finally
                {
                    NotifyTreeLoadingStatus(false);
                }
            }
        }

        public virtual async void UpdateChildsAsync(bool hideTreeLoadingStatus = true)
        {
            if (NodeType != DirectoryNodeType.File && !IsExcluded)
            {
                try
                {
                    if (hideTreeLoadingStatus)
                    {
                        NotifyTreeLoadingStatus(true);
                    }

                    // The listing runs on the thread pool with the shared load token.
                    Task<ObservableCollection<DirectoryNodeViewModel>> getChildTask =
                        Task.Run<ObservableCollection<DirectoryNodeViewModel>>(() => PopulateChild(),CancellationTokenSource.Token);
                        // get child incorparated in taskrun. Because it internally call directoryGetdirectory()
                        //That will take time for remote drive with large number of files and directory is intialized.
                    while (!getChildTask.IsCompleted)
                    {
                        // The calling thread is held here, but DoEvents processes pending window
                        // messages every 20 ms, so the UI stays responsive and other handlers can
                        // run in between. The method therefore returns only after AssignChilds,
                        // which GetNodeFromPath and CheckNodes_AfterExpand callers rely on.
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                    // The task has completed by now, so this await finishes at once.
                    AssignChilds(await getChildTask);
                }
                catch (OperationCanceledException )
                {
                    ObjUtil.Write_UITrace("DirectoryNodeViewModel.UpdateChildsAsync : Child nodes population operation has been cancelled.");
                }
                catch (Exception ex)
                {
                    ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.UpdateChildsAsync" + ex.Message.ToString());
                }
                finally
                {
                    if (hideTreeLoadingStatus)
                    {
                        NotifyTreeLoadingStatus(false);
                    }
                }
            }
            else if(NodeType==DirectoryNodeType.File)
            {
                // A file node only clears the loading flag.
                NotifyTreeLoadingStatus(false);
            }
        }

        /// <summary>
        /// Add new node if the child is not null and not already added to the parent.
        /// </summary>
        /// <param name="child"></param>
        public void AddChildNode(DirectoryNodeViewModel child)
        {
            try
            {
                lock (lockObj)
                {
                    if (child == null)
                    {
                        return;
                    }
                    // Duplicates by FullPath are ignored, which lets callers re-add reused nodes
                    // freely.
                    if (!Children.Any((a) => a.FullPath == child.FullPath))
                    {
                        Children.Add(child);
                    }
                    
                    //when new opened expand tree observablecollection accessing is blocking UI, so we use dispatcher in caller methods
                   
                    if (child.NodeCheckedState == CheckedState.Checked)
                    {
                        
                            // A checked child raises the count, capped at the valid child count,
                            // even when it was already present.
                            UpdateChildCheckedCount(true);
                        
                    }

                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace($"Error occurred in location : {GetType().Name}.{System.Reflection.MethodInfo.GetCurrentMethod().Name}. " +
                    $"Error : {ex}.");
            }
        }

        private void AssignChilds(ObservableCollection<DirectoryNodeViewModel> childs)
        {
            try
            {
                // Null or empty input keeps the current children and only marks the node
                // non-expandable.
                if (childs != null && childs.Any())
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //do not call clear, it will confuse the relations below child while it can be used in binding
                        Children.ClearAllItems();
                        // The old collection's items are cleared before the reference is swapped,
                        // both on the UI thread.
                        Children = childs;
                    }
                    );

                    // A checked node counts all new valid children as checked, matching the state
                    // their constructors inherited.
                    if (IsChecked)
                    {
                        long childCount = GetValidChildCount();
                        SetChildCheckedCount(childCount);

                    }
                    // Marks the node loaded, so the next expand reuses these children.
                    IsExpandedOnce = true;
                }
                else
                {
                    IsExpandable = false;

                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.AssignChilds" + ex.Message.ToString());
            }

        }

        private ObservableCollection<DirectoryNodeViewModel> PopulateChild()
        {
            ObservableCollection<DirectoryNodeViewModel> children = null;
            try
            {
                // Nodes without a path, such as the machine and network roots, yield null, which
                // AssignChilds treats as empty.
                if (string.IsNullOrEmpty(FullPath))
                {
                    return children;
                }
                lock (_lockObject)
                {
                    // DirectoryHelper fills two maps from name to full path, one for folders and
                    // one for files; a false result leaves children null.
                    if (DirectoryHelper.GetDirectoryContent(FullPath,
                         CancellationTokenSource, out Dictionary<string, string> folders, out Dictionary<string, string> files))
                    {
                        children = PopulateDirectoryNodeItems(folders, files, out long excludedChildrenCount);
                        _excludedChildCount = excludedChildrenCount;
                    }
                }
            }
            catch(OperationCanceledException )
            {
                ObjUtil.Write_UITrace("DirectoryNodeViewModel.PopulateChild : Child nodes population operation has been cancelled.");
                // Rethrown so UpdateChildsAsync can log the cancellation on its own; other errors
                // return null.
                throw;
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.PopulateChild" + ex.Message.ToString());
            }
            return children;
        }

        private ObservableCollection<DirectoryNodeViewModel> GetChilds(out long excludedChildrenCount)
        {
            ObservableCollection<DirectoryNodeViewModel> children = null;
            excludedChildrenCount = 0;
            try
            {
                // The same listing as PopulateChild but without the shared lock; any failure,
                // cancellation included, is logged and returns null.
                if (DirectoryHelper.GetDirectoryContent(FullPath,
                    CancellationTokenSource, out Dictionary<string, string> folders, out Dictionary<string, string> files))
                {
                    children = PopulateDirectoryNodeItems(folders, files, out excludedChildrenCount);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.GetChilds" + ex.Message.ToString());
            }
            return children;
        }

        protected long GetValidChildCount()
        {
            List<DirectoryNodeViewModel> children=new List<DirectoryNodeViewModel>();
            children.AddRange(Children);
            // Example: 5 children including the Network root, with 1 excluded child, give 5 - 1 -
            // 1 = 3.
            DirectoryNodeViewModel networkNode = children.FirstOrDefault((p) => p.IsNetworkRoot);
            if(networkNode !=null)
            {
                children.Remove(networkNode);
            }
            return (children.LongCount() - _excludedChildCount);
        }

        private ObservableCollection<DirectoryNodeViewModel> PopulateDirectoryNodeItems
            (Dictionary<string, string> folders, Dictionary<string, string> files, out long excludedCount)
        {
            excludedCount = 0;
            ObservableCollection<DirectoryNodeViewModel> children
                = new ObservableCollection<DirectoryNodeViewModel>();
            try
            {
                ExcludedItems excludedHandler = ExcludedItems.Instance;

                //Populate folders
                foreach (KeyValuePair<string, string> folder in folders)
                {
                    // Cancellation is checked for each entry and rethrown to the caller.
                    if(CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        CancellationTokenSource.Token.ThrowIfCancellationRequested();
                    }

                    bool isExcluded = false;
                    if (AreExclusionsRequired)
                    {
                        // Folders are tested with a trailing backslash added to their path, files
                        // with their path as given; each hit raises the excluded count.
                        isExcluded = excludedHandler.IsExcluded(folder.Value + "\\");
                        if (isExcluded)
                        {
                            excludedCount++;
                        }
                    }

                    // Each folder node is built with this node as parent, so it inherits the check
                    // state; the IsExcluded initializer then unchecks excluded ones.
                    DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(folder.Key, folder.Value,
                       DirectoryNodeType.Folder, this, false) { IsExcluded = isExcluded, IsContextMenuDisabled = isExcluded };
                    children.Add(tmpNode);
                }

                //populate files
                if (ShowFiles)
                {
                    foreach (KeyValuePair<string, string> file in files)
                    {
                        if (CancellationTokenSource.Token.IsCancellationRequested)
                        {
                            CancellationTokenSource.Token.ThrowIfCancellationRequested();
                        }

                        bool isExcluded = false;
                        if (AreExclusionsRequired)
                        {
                            isExcluded = excludedHandler.IsExcluded(file.Value);
                            if (isExcluded)
                            {
                                excludedCount++;
                            }
                        }

                        DirectoryNodeViewModel tmpNode = new DirectoryNodeViewModel(file.Key, file.Value,
                           DirectoryNodeType.File, this, false) { IsExcluded = isExcluded };

                        // Disk-image pickers list only files whose names end in .img, compared
                        // case-sensitively.
                        if (fileSelection == FileSelectionType.Image)
                        {
                            
                            if (file.Key.EndsWith(".img"))
                            {
                                children.Add(tmpNode);
                            }
                        }
                        else
                        {
                            children.Add(tmpNode);
                        }
                    }
                }
            }
            catch(OperationCanceledException )
            {
                throw;
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.PopulateDirectoryNodeItems" + ex.Message.ToString());
            }
            return children;
        }

        private void PopulateExclustionList()
        {
            try
            {
                // Loaded only when exclusions are required; otherwise the previous static lists
                // remain.
                if (AreExclusionsRequired)
                {
                    _excludedFolders = ObjUtil.GetExcludedItems("ExcludeOption.txt");
                    _excludedFiles = ObjUtil.GetExcludedItems("ExcludeFileFullpath.txt");
                    _excludedPartialFolders = ObjUtil.GetExcludedItems("ExcludeWldFld.txt");
                    _excludedPartialFiles = ObjUtil.GetExcludedItems("ExcludeWldFile.txt");
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.PopulateExclustionList" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns true if the path is excluded.
        /// </summary>
        /// <param name="nodeType"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        private bool CheckForExclusion(DirectoryNodeType nodeType, string fullPath)
        {
            try
            {
                //if this is a folder.
                if (nodeType == DirectoryNodeType.Folder)
                {
                    if (_excludedFolders.Contains(fullPath, StringComparer.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }

                    if (_excludedPartialFolders.Any((s) => ObjUtil.IsItemMatchingWithRegEx(s, fullPath)))
                    {
                        return true;
                    }
                }
                //if this is a file
                else if (nodeType == DirectoryNodeType.File)
                {
                    //check for full path exclusion
                    if (_excludedFiles.Contains(fullPath, StringComparer.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }

                    //check for partial file exclusion
                    if (_excludedPartialFiles.Any((s) => ObjUtil.IsItemMatchingWithRegEx(s, fullPath)))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.CheckForExclusion" + ex.Message.ToString());
            }
            return false;
        }

        /// <summary>
        /// Catch parent node and update the flag.
        /// </summary>
        /// <param name="isLoading"></param>
        public void NotifyTreeLoadingStatus(bool isLoading)
        {
            try
            {
                // Raised on the root, so a single subscriber, the root's watermark handler
                // included, hears about loading anywhere in the tree.
                DirectoryNodeViewModel node = GetRootNode();
                if (node != null)
                {
                    node.TreeLoadingStatusChangedEvent?.Invoke(isLoading);
                }
            }
            catch(Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.NotifyTreeLoadingStatus" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Catch parent node and update the flag.
        /// </summary>
        /// <param name="isSelected"></param>
        protected void ShowHideNetworkAccessLink(bool isSelected)
        {
            try
            {
                // Same pattern for the network access link: the event always fires on the root.
                DirectoryNodeViewModel node = GetRootNode();
                if (node != null)
                {
                    node.NetworkNodeSelectedEvent?.Invoke(isSelected);
                }
            }



            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in DirectoryNodeViewModel.NotifyTreeLoadingStatus" + ex.Message.ToString());
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Public Events

        private void WaterMarkVisibiltyHandle(bool isLoading)
        {
            // While loading, the watermark is hidden; afterwards it shows only when the node has
            // no children.
            if (isLoading)
            {
                IsWaterMarkVisible = false;               
                return;
            }

            if (Children.Count > 0) 
            {
                IsWaterMarkVisible = false;
            }
            else if (Children.Count == 0)
            {
                IsWaterMarkVisible = true;
            }
        }

        private bool CheckForExternalDevices(string nodename)
        {

            try
            {
                List<string> currentdrives = DriveInfo.GetDrives().Select(k => k.Name).ToList();
                List<string> storedrives = drivesInfo.Keys.ToList();
                // The cache is rebuilt only when a drive letter appears that it does not hold;
                // drives that went away stay cached until then.
                List<string> newDrives = currentdrives.Except(drivesInfo.Keys).ToList();
                if (newDrives.Count > 0)
                {
                    CreateDrivesInfo();
                }
                // True only for drives the utility classed as removable; unknown names and any
                // error give false.
                if (drivesInfo.Keys.Contains(nodename))
                {
                    if (drivesInfo[nodename] == DriveType.Removable)
                    {
                        return true;
                    }
                }


                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static void CreateDrivesInfo()
        {
            try
            {
                // Cleared first, so the cache holds exactly the drives present now, each marked
                // Removable or Fixed according to the utility's check.
                drivesInfo.Clear();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (ObjUtil.IsRemovableDrive(drive.Name))
                    {
                        drivesInfo.Add(drive.Name, DriveType.Removable);
                    }
                    else
                    {
                        drivesInfo.Add(drive.Name, DriveType.Fixed);
                    }
                }
            }
            catch (Exception e)
            {
                ObjUtil.Write_Trace("Error in CreateDrivesInfo()" + e.StackTrace);
            }
        }
    }


}
