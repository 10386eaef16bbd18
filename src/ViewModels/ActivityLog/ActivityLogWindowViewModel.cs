/*
 * Backs an activity log window: it loads the current user's session log entries from the profile's
 * LOGXML folder through the log manager, filters them by a chosen period and shows the summary and
 * details of the selected entry. Choosing a period, refreshing and external status updates all go
 * through LoadLogsFromLogManager. That method rebuilds LogItems and selects the first item, which
 * makes UpdateSummaryAndDetails read that entry's log file. SortLogItems replaces LogItems with a
 * reordered copy, and the stored SelectedSortDirection and SelectedSortMemberPath let a refresh
 * keep the user's column sort. Commands remove entries from the XML record files, copy selected
 * logs to a chosen folder, open a log in Notepad or hand a backup set to the main application, and
 * most handlers trace exceptions instead of rethrowing them.
 */
using GarviNix;
using GarviNix.Localization;
using GarviNix.TCP;
using GarviNix.TCP.Messages;
using GarviNix.Utility;
using BriveDorModels.ActivityLog;
using LanvaRen.ViewModels.Commands;
using LanvaRen.ViewModels.FolderSelection;
using LanvaRen.ViewModels.MessageBoxServices;
using LanvaRen.ViewModels.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using static GarviNix.Log.LogManager;

namespace LanvaRen.ViewModels.ActivityLog
{
    public class ActivityLogWindowViewModel : BaseViewModels.BaseViewModel
    {

        #region Members & Declarations
        private string summary;
        private string details;
        private bool displaySummary;
        private bool displayDetails;
        private bool isDetailsSelected;
        private bool shouldDisplayEntireLogs;
        private bool isStatusFailure;
        /// <summary>
        /// Column names that ValueOrDefault reads from each log row when building an
        /// ActivityLogWindowDetails; Operation and BackupSetName are read with inline literals
        /// instead.
        /// </summary>
        private static readonly string ACTIVITY_LOG_FILE_PATH = "LogFilePath";
        private static readonly string ACTIVITY_LOG_OPERATION_INDEX = "OperationIndex";
        private static readonly string ACTIVITY_LOG_DATETIME = "DateTime";
        private static readonly string ACTIVITY_LOG_DURATION = "Duration";
        private static readonly string ACTIVITY_LOG_STATUS = "Status";
        private static readonly string ACTIVITY_LOG_FILES = "Files";
        private static readonly string LOG_FOLDER_PATH = "C:\\ProgramData\\BriveDor\\";
        /// <summary>
        /// DataTable sort expression passed to Select, so rows arrive newest first before the
        /// username filter is applied.
        /// </summary>
        private static readonly string LOG_ITEMS_SORT_CRITERIA = "DateTime DESC";
        /// <summary>
        /// Assigning through SelectedLogItem reloads Summary and Details from the item's FilePath.
        /// </summary>
        private ActivityLogWindowDetails selectedLogItem;
        /// <summary>
        /// Index into LogPeriods: 0 to 3 map to 7, 14, 31 and 90 days, and any other value falls
        /// back to 7.
        /// </summary>
        private int selectedLogPeriod;
        /// <summary>
        /// Never null, because the LogItems setter ignores null; loading and sorting replace the
        /// collection, while the remove commands edit it in place.
        /// </summary>
        private ObservableCollection<ActivityLogWindowDetails> logItems = new ObservableCollection<ActivityLogWindowDetails>();
        /// <summary>
        /// Read from the user profile on every load; rows whose value at index 13 differs from it
        /// are dropped.
        /// </summary>
        private string strUsername = string.Empty;
        /// <summary>
        /// Holds the MSG_CUTOFFTIME_LOG text in every supported culture, filled once in the
        /// constructor, so a summary written in any of those languages still enables the
        /// cutoff-time action.
        /// </summary>
        private List<String> CutoffLogEntries = new List<String>();
        private bool displayEditCutoffTime;
        /// <summary>
        /// Returns 0 when no top-level window has the given title; EditCutoffTimeCommandExecute
        /// treats 0 as the main window not being open.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(int hWnd);

        [DllImport("user32")]
        private static extern int ShowWindow(int hwnd, int nCmdShow);
        #endregion
        #region Constructor
        public ActivityLogWindowViewModel()
        {
            // Every command can always execute; the Archive, Refresh and EditCutoffTime commands
            // pass the command parameter on, and Archive and EditCutoffTime expect it to be a
            // UserControl inside the owning window.
            ViewEntireLogCommand = new RelayCommand(o => { ViewEntireLogCommandExecute(); }, o => true);
            RemoveSelectedItemsCommand = new RelayCommand(o => { RemoveSelectedItemsCommandExecute(); }, o => true);
            RemoveAllItemsCommand = new RelayCommand(o => { RemoveAllItemsCommandExecute(); }, o => true);
            ArchiveCommand = new RelayCommand(o => { ArchiveCommandExecute(o); }, o => true);
            ActivityLogRefreshCommand = new RelayCommand(o => { ActivityLogRefreshExecute(o); }, o => true);
            EditCutoffTimeCommand = new RelayCommand(o => EditCutoffTimeCommandExecute(o), o => true);

            // Must run before AddLogPeriods, because setting the period loads logs and selects an
            // item whose summary is checked against CutoffLogEntries. AddLogPeriods and
            // Instance_LoadLogs both set the period to 0, so the log folder is read during
            // construction.
            PopulateCutoffLogEntries();
            AddLogPeriods();
            if (LogItems != null && LogItems.Any())
            {
                SelectedLogItem = LogItems.FirstOrDefault();
            }
            Instance_LoadLogs();
            // Subscribes to the shared localization manager so the period labels follow the UI
            // language.
            LocalizationResourceManager.Instance.LanguageChanged += Instance_LanguageChanged;
        }
        #endregion Constructor
        /// <summary>
        /// Rebuilds the four period labels in the new language while keeping the chosen period. The
        /// index is captured before LogPeriods is replaced and then reapplied through the
        /// dispatcher at Background priority. Reapplying runs the SelectedLogPeriod setter, which
        /// reloads the logs and resets sorting to DateTime descending.
        /// </summary>
        private void Instance_LanguageChanged()
        {
            int currIndex = this.selectedLogPeriod;
            LogPeriods = new List<string>(new string[] { LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_WEEK"), LocalizationUtility.GetLocalizationString("LV_FILTER_TWO_WEEKS"), LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_MONTH"), LocalizationUtility.GetLocalizationString("LV_FILTER_BEGINNINF_OF_TIME") });
            RaisePropertyChanged("LogPeriods");
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.SelectedLogPeriod = currIndex;
                RaisePropertyChanged("SelectedLogPeriod");
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Raised by LoadLogsFromLogManager after a load that found entries, carrying the stored
        /// sort direction and member path so a subscriber can reapply the column sort.
        /// </summary>
        public delegate void ActivityLogRefreshDelegate(string sortDirection, string sortMemberPath);

        public event ActivityLogRefreshDelegate ActivityLogEvent;

        // Sort a list of ActivityLogWindowDetails objects
        public void SortLogItems(string sortingType, string selectedSortMemberPath)
        {
            // Replaces LogItems with a newly ordered collection, which raises its change
            // notification; SelectedLogItem stays as it was. Only the exact string Ascending sorts
            // ascending, and any other direction, including null, sorts descending. Example:
            // ("Descending", null) takes the DateTime branch because the path is null, giving
            // newest first.
            try
            {
                // A member path that names no public property of ActivityLogWindowDetails leaves
                // the order unchanged. Reflected values are compared as plain objects, so they
                // must be mutually comparable for OrderBy to succeed.
                if (this.LogItems != null)
                {
                    // Default sorting is by DateTime in descending order, if the sorting type and/or the sorting member path is null
                    if ((selectedSortMemberPath == "DateTime") || (sortingType == null) || (selectedSortMemberPath == null))
                    {
                        if (sortingType == "Ascending")
                        {
                            // Sort the log items by DateTime in ascending order
                            this.LogItems = new ObservableCollection<ActivityLogWindowDetails>(this.LogItems.OrderBy(item => item.DateTime));
                        }
                        else
                        {
                            // Sort the log items by DateTime in descending order
                            this.LogItems = new ObservableCollection<ActivityLogWindowDetails>(this.LogItems.OrderByDescending(item => item.DateTime));
                        }
                    }
                    else
                    {
                        // Get the property info type for the specified sortMemberPath
                        PropertyInfo propertyInfo = typeof(ActivityLogWindowDetails).GetProperty(selectedSortMemberPath);

                        // Check if the property type exists
                        if (propertyInfo != null)
                        {
                            // Sort the log items based on the propert info type
                            this.LogItems = new ObservableCollection<ActivityLogWindowDetails>(
                                sortingType == "Ascending" ? this.LogItems.OrderBy(item => propertyInfo.GetValue(item, null)) : this.LogItems.OrderByDescending(item => propertyInfo.GetValue(item, null)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A comparison failure surfaces while the new collection enumerates the ordering,
                // before LogItems is assigned, so the list keeps its previous order.
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.SortLogItems: " + ex.Message.ToString());
            }
        }
        #region Properties
        /// <summary>
        /// A changed value also sets DisplaySummary: true for non-empty text, false for empty text.
        /// The setter reads Length, so callers clear it with string.Empty rather than null.
        /// </summary>
        public string Summary
        {
            get
            {
                return this.summary;
            }
            set
            {
                if (this.summary != value)
                {
                    this.summary = value;
                    if (this.summary.Length.Equals(0)) { this.DisplaySummary = false; }
                    else { this.DisplaySummary = true; }
                    this.RaisePropertyChanged("Summary");
                }
            }
        }

        public bool DisplaySummary
        {
            get
            {
                return this.displaySummary;
            }
            set
            {
                if (this.displaySummary != value)
                {
                    this.displaySummary = value;
                    this.RaisePropertyChanged("DisplaySummary");
                }
            }
        }
        /// <summary>
        /// Unlike the other flags, this raises PropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool DisplayEditCutoffTime
        {
            get
            {
                return this.displayEditCutoffTime;
            }
            set
            {
                this.displayEditCutoffTime = value;
                this.RaisePropertyChanged("DisplayEditCutoffTime");
            }
        }
        /// <summary>
        /// UpdateSummaryAndDetails clears this before each read and sets it only when the selected
        /// log has an empty summary.
        /// </summary>
        public bool IsDetailsSelected
        {
            get
            {
                return this.isDetailsSelected;
            }
            set
            {
                if (this.isDetailsSelected != value)
                {
                    this.isDetailsSelected = value;
                    this.RaisePropertyChanged("IsDetailsSelected");
                }
            }
        }
        /// <summary>
        /// Mirrors Summary: a changed value sets DisplayDetails from whether the text is empty, and
        /// the value must not be null.
        /// </summary>
        public string Details
        {
            get
            {
                return this.details;
            }
            set
            {
                if (this.details != value)
                {
                    details = value;
                    if (this.details.Length.Equals(0)) { this.DisplayDetails = false; }
                    else { this.DisplayDetails = true; }
                    this.RaisePropertyChanged("Details");
                }
            }
        }
        /// <summary>
        /// True only when Details holds a partial read of a large log rather than its whole details
        /// section.
        /// </summary>
        public bool ShouldDisplayEntireLogs
        {
            get
            {
                return this.shouldDisplayEntireLogs;
            }
            set
            {
                if (this.shouldDisplayEntireLogs != value)
                {
                    this.shouldDisplayEntireLogs = value;
                    this.RaisePropertyChanged("ShouldDisplayEntireLogs");
                }
            }
        }
        public bool DisplayDetails
        {
            get
            {
                return this.displayDetails;
            }
            set
            {
                if (this.displayDetails != value)
                {
                    this.displayDetails = value;
                    this.RaisePropertyChanged("DisplayDetails");
                }
            }
        }
        public RelayCommand ViewEntireLogCommand { get; set; }
        public RelayCommand RemoveSelectedItemsCommand { get; set; }
        public RelayCommand RemoveAllItemsCommand { get; set; }
        public RelayCommand ArchiveCommand { get; set; }
        public RelayCommand ActivityLogRefreshCommand { get; set; }
        public RelayCommand EditCutoffTimeCommand { get; set; }
        /// <summary>
        /// A new non-null item makes UpdateSummaryAndDetails read its file, and null clears both
        /// texts. Reassigning the same reference does nothing, so the file is not reread.
        /// </summary>
        public ActivityLogWindowDetails SelectedLogItem
        {
            get
            {
                return this.selectedLogItem;
            }
            set
            {
                if (this.selectedLogItem != value)
                {
                    this.selectedLogItem = value;
                    this.RaisePropertyChanged("SelectedLogItem");
                    if (this.selectedLogItem == null)
                    {
                        this.Summary = string.Empty;
                        this.Details = string.Empty;

                        return;
                    }
                    this.UpdateSummaryAndDetails(selectedLogItem.FilePath);
                }
            }
        }
        /// <summary>
        /// Every assignment, including the current value, reloads logs for the mapped number of
        /// days and resets the sort to DateTime descending, overriding any column sort the user
        /// chose. Example: value 2 loads the last 31 days, and value 7 falls back to 7 days.
        /// </summary>
        public int SelectedLogPeriod
        {
            get
            {
                return this.selectedLogPeriod;
            }
            set
            {
                this.selectedLogPeriod = value;
                this.RaisePropertyChanged("SelectedLogPeriod");
                int days;
                switch (value)
                {
                    case 0:
                        days = 7; break;
                    case 1:
                        days = 14; break;
                    case 2:
                        days = 31; break;
                    case 3:
                        days = 90; break;
                    default:
                        days = 7; break;
                }
                LoadLogsFromLogManager(days);
                // SortLogItems runs before the stored sort fields change; the result is the same
                // because a DateTime member path always takes the DateTime branch.
                SortLogItems("Descending", "DateTime");
                SelectedSortDirection = "Descending";
                SelectedSortMemberPath = "DateTime";
            }
        }
        public List<string> LogPeriods { get; set; }
        /// <summary>
        /// Replacing the collection raises LogItems so bound views switch to the new instance;
        /// Clear and Remove rely on the collection's own change notifications.
        /// </summary>
        public ObservableCollection<ActivityLogWindowDetails> LogItems
        {
            get
            {
                return logItems;
            }
            set
            {
                if (value != null)
                {
                    logItems = value;
                    RaisePropertyChanged("LogItems");
                }
            }
        }
        /// <summary>
        /// Last applied sort, reused by the refresh command and sent with ActivityLogEvent; both
        /// are still null during the first load in the constructor.
        /// </summary>
        public string SelectedSortDirection { get; set; }
        public string SelectedSortMemberPath { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Resets the period to one week, which reloads the logs and sorts them by date.
        /// </summary>
        public void Instance_LoadLogs()
        {
            try
            {
                this.SelectedLogPeriod = 0;
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.Instance_LoadLogs: " + ex.Message.ToString());
            }
        }

        private void PopulateCutoffLogEntries()
        {
            try
            {
                // A CultureInfo is built from each supported culture value; an invalid culture
                // name throws and ends the loop, keeping the entries gathered so far.
                foreach (var supportedCulture in LocalizationConstants.SupportedCultures.Values)
                {
                    CutoffLogEntries.Add(LocalizationResourceManager.Instance.resourceManager.GetString("MSG_CUTOFFTIME_LOG", new System.Globalization.CultureInfo(supportedCulture)));
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.PopulateCutoffLogEntries: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resets every display flag and both texts, then fills them from the log file at filePath,
        /// so a null, empty or missing path leaves everything cleared. Paths ending in 00-00-00 use
        /// the CDP summary reader and the header-section readers, and other paths use the regular
        /// summary and details readers.
        /// </summary>
        private void UpdateSummaryAndDetails(string filePath)
        {
            this.ShouldDisplayEntireLogs = false;
            this.IsDetailsSelected = false;
            // Clearing Summary next runs its setter, which turns DisplaySummary off again whenever
            // the old summary was not already empty; a later non-empty summary turns it back on.
            this.DisplaySummary = true;
            this.Summary = string.Empty;
            this.Details = string.Empty;
            this.DisplayDetails = false;
            try
            {
                if (!string.IsNullOrEmpty(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileInfo.Exists)
                    {
                        if (filePath.EndsWith("00-00-00"))
                            this.Summary = GarviNix.Log.LogManager.Instance.GetCDPSummarySection(filePath).Trim().Replace("\0", string.Empty);
                        else
                            this.Summary = GarviNix.Log.LogManager.Instance.GetLogSummarySection(filePath).Trim().Replace("\0", string.Empty);

                        // An empty summary hides the summary area and selects details. A non-empty
                        // summary enables the cutoff-time action only when it contains one of the
                        // CutoffLogEntries texts.
                        if (string.IsNullOrEmpty(this.Summary))
                        {
                            this.DisplaySummary = false;
                            this.IsDetailsSelected = true;
                        }
                        else
                        {
                            DisplayEditCutoffTime = false;
                            foreach (string entry in CutoffLogEntries)
                            {
                                if (Summary.Contains(entry))
                                {
                                    DisplayEditCutoffTime = true;
                                    break;
                                }
                            }
                        }
                        // Files under 512000 bytes are read whole. Larger files get a bounded
                        // read: header sections with a limit of 150000 for 00-00-00 paths, and
                        // otherwise ReadLogFile with a newline separator and a limit of 102400.
                        if (fileInfo.Length < 512000)
                        {
                            if (filePath.EndsWith("00-00-00"))
                                this.Details = GarviNix.Log.LogManager.Instance.GetAllHeaderSections(filePath);
                            else
                                this.Details = GarviNix.Log.LogManager.Instance.GetLogDetailsSection(filePath).Trim().Replace("\0", string.Empty);
                        }
                        else
                        {
                            string logString = "";
                            if (filePath.EndsWith("00-00-00"))
                                logString = GarviNix.Log.LogManager.Instance.GetAllHeaderSections(filePath, 150000);
                            else
                                logString = ObjUtil.ReadLogFile(filePath, '\n', 102400);
                            // The partial text is cut at the last [SUMMARY:] marker, and
                            // [DETAILS:] labels become [FILES]. Example: "A[DETAILS:]B[SUMMARY:]C"
                            // becomes "A[FILES]B" followed by a newline. A result of zero or one
                            // character leaves Details empty and ShouldDisplayEntireLogs false.
                            if (logString.Length > 1)
                            {
                                int pos = logString.LastIndexOf("[SUMMARY:]");
                                if (pos >= 0)
                                {
                                    logString = logString.Remove(pos);

                                }
                                if (logString.Contains("[DETAILS:]"))
                                {
                                    logString = logString.Replace("[DETAILS:]", "[FILES]");
                                }
                                this.Details = logString.Trim() + Environment.NewLine;
                                this.ShouldDisplayEntireLogs = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.UpdateSummaryAndDetails: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the selected log in Notepad when its file exists; with no selected item, the
        /// property access throws and the error is only traced.
        /// </summary>
        private void ViewEntireLogCommandExecute()
        {
            try
            {
                if (File.Exists(this.selectedLogItem.FilePath))
                {
                    Process.Start("notepad.exe", this.selectedLogItem.FilePath);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.ViewEntireLogCommandExecute: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// After confirmation, removes each listed entry's record from the XML files in the user's
        /// LOGXML folder, then clears the list and both texts. The loop does not change LogItems,
        /// and Clear runs only afterwards, because clearing during enumeration would throw.
        /// SelectedLogItem keeps its previous reference.
        /// </summary>
        private void RemoveAllItemsCommandExecute()
        {
            try
            {
                // MessageBox message for confirmation
                if (MessageBoxServices.BriveDorMessageBoxForm.ShowYesNoDialog(LocalizationUtility.GetLocalizationString("MSG_DELETE_ALLITEMS"), PopupType.YesNoMessageBox, WindowType.Shell))
                {
                    // Delete Items From Xml
                    foreach (ActivityLogWindowDetails logItem in this.LogItems)
                    {
                        if (logItem != null)
                        {
                            string strFolderPath = AppPath + IBCOMMON + @"\" + Util.CurrentUser(AppPath) + @"\Session\LOGXML\";
                            this.DeleteFromXMLFile(strFolderPath, logItem);
                        }
                    }
                    this.LogItems.Clear();
                    this.Summary = string.Empty;
                    this.Details = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.RemoveAllItemsCommandExecute: " + ex.Message.ToString());
            }
        }

        private void RemoveSelectedItemsCommandExecute()
        {
            try
            {
                // MessageBox message for confirmation
                if (MessageBoxServices.BriveDorMessageBoxForm.ShowYesNoDialog(LocalizationUtility.GetLocalizationString("MSG_DELETESELECTED"), PopupType.YesNoMessageBox, WindowType.Shell))
                {
                    // Selected items are copied into a list first, so entries can be removed from
                    // LogItems inside the loop without breaking its enumeration. Each entry leaves
                    // the list even when DeleteFromXMLFile returns false.
                    List<ActivityLogWindowDetails> selectedItems = new List<ActivityLogWindowDetails>(LogItems.Where(x => x.IsSelected == true));
                    foreach (ActivityLogWindowDetails logItem in new List<ActivityLogWindowDetails>(selectedItems))
                    {
                        if (logItem != null)
                        {
                            string strFolderPath = AppPath + IBCOMMON + @"\" + Util.CurrentUser(AppPath) + @"\Session\LOGXML\";
                            this.DeleteFromXMLFile(strFolderPath, logItem);
                        }
                        this.LogItems.Remove(logItem);
                    }
                }
                // Runs whether or not the user confirmed. The first remaining item is reselected,
                // which rereads its file if it differs from the current selection, or the texts
                // are cleared when the list is empty.
                if (LogItems.Any())
                {
                    SelectedLogItem = LogItems.FirstOrDefault();
                }
                else
                {
                    this.Summary = string.Empty;
                    this.Details = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.RemoveAllItemsCommandExecute: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Opens a folder picker owned by the window that contains the command parameter and
        /// archives the selected logs into the chosen folder.
        /// </summary>
        private void ArchiveCommandExecute(object o)
        {
            try
            {
                TreeViewWindow tvDirectory = new TreeViewWindow(LocalizationResourceManager.GetLocalizedMessage("MSG_SELFOL_ARCHIVE"), "", false, false, false, null, FolderSelectionType.Browse, true, null, FileSelectionType.Default, true, "");
                UserControl uc = (o as UserControl);
                tvDirectory.Owner = Window.GetWindow(uc);
                tvDirectory.Owner.IsEnabled = false;
                // Archiving proceeds only when the dialog returns true, a tree node is selected,
                // and that node yields a non-blank full path.
                if (tvDirectory.ShowDialog().Value && (tvDirectory.CustomTree.treeView.SelectedItem != null))
                {
                    string strselecteditempath = (tvDirectory.CustomTree.treeView.SelectedItem as DirectoryNodeViewModel).FullPath;
                    if (!string.IsNullOrWhiteSpace(strselecteditempath))
                    {
                        Archive(strselecteditempath);
                    }
                }
            }
            catch (Exception exp)
            {
                string sMethodName = MethodBase.GetCurrentMethod().Name;
                string sErrorLog = "Location: " + GetType().Name + "." + sMethodName + ". " + "Error: " + exp.ToString();
                ObjUtil.Write_UITrace(sErrorLog);
            }
        }

        /// <summary>
        /// Hands the selected entry's backup set to the main application, either by starting its
        /// executable or by messaging an already running instance.
        /// </summary>
        private void EditCutoffTimeCommandExecute(object o)
        {
            try
            {
                UserControl uc = (o as UserControl);
                Window activityWindow = Window.GetWindow(uc);
                string mainUiLoading = "";
                string executableFile = GarviNix.AppResource.ResourceDictionary.Resources.GetResource("GUI_EXE_NAME");
                string appname = Util.IsCoBrandProduct ? Util.ProductName : GarviNix.AppResource.ResourceDictionary.Resources.GetResource("StrPortable");
                ObjUtil.ReadUserProfile(AppPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "MAINUI_LOADING", ref mainUiLoading);

                // When MAINUI_LOADING reads 1, the method returns without launching or sending
                // anything.
                if (mainUiLoading == "1")
                {
                    return;
                }

                // The main window is found by exact title: the co-brand product name, or otherwise
                // the resource name with ® appended.
                Int32 hWnd = 0;
                if (Util.IsCoBrandProduct)
                {
                    hWnd = FindWindow(null, appname);
                }
                else
                {
                    hWnd = FindWindow(null, appname + "®");
                }

                // If no window is found or the executable is not running from this profile, the
                // executable is started. A thin client gets the Login argument; otherwise the
                // argument is activitylog followed directly by the backup set name, with no
                // separator. WM_MAINUI_LOADCOMPLETE is then written as 0 in the profile.
                if ((hWnd == 0) || (!Util.IsProcessRunningFromCurrentProfile(executableFile)))
                {
                    if (File.Exists(ExePath + executableFile))
                    {
                        if (Util.IsThinClient)
                        {
                            Process.Start(ExePath + executableFile, "Login");
                        }
                        else
                        {
                            Process.Start(ExePath + executableFile, "activitylog" + this.selectedLogItem.BackupSetName);
                        }
                        ObjUtil.WriteUserProfile(AppPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "WM_MAINUI_LOADCOMPLETE", "0");
                    }
                }
                else
                {
                    // An open window is shown and brought to the foreground, and the backup set
                    // name is then sent over TCP with the GETACTIVITYBU_BSET command.
                    ShowWindow(hWnd, 5);
                    ShowWindow(hWnd, 5);
                    SetForegroundWindow(hWnd);

                    TCPClientWrapper.Instance.SendMessage(new TCPCommand(GarviNix.TCP.Commands.GETACTIVITYBU_BSET, this.selectedLogItem.BackupSetName));
                }
            }
            catch (Exception exp)
            {
                string sMethodName = MethodBase.GetCurrentMethod().Name;
                string sErrorLog = "Location: " + GetType().Name + "." + sMethodName + ". " + "Error: " + exp.ToString();
                ObjUtil.Write_UITrace(sErrorLog);
            }
        }

        /// <summary>
        /// Uses the same index-to-days mapping as the SelectedLogPeriod setter, but reapplies the
        /// stored sort instead of forcing DateTime descending; null stored values fall back to
        /// DateTime descending inside SortLogItems.
        /// </summary>
        private void ActivityLogRefreshExecute(object o)
        {
            try
            {
                int days;
                switch (this.SelectedLogPeriod)
                {
                    case 0:
                        days = 7; break;
                    case 1:
                        days = 14; break;
                    case 2:
                        days = 31; break;
                    case 3:
                        days = 90; break;
                    default:
                        days = 7; break;
                }
                LoadLogsFromLogManager(days);
                SortLogItems(this.SelectedSortDirection, this.SelectedSortMemberPath);
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.ActivityLogRefreshExecute: " + ex.Message.ToString());
            }
        }

        private bool IsCurrentUserRow(DataRow row)
        {
            return row.ItemArray[13].Equals(strUsername);
        }

        /// <summary>
        /// The labels must stay in this order, because SelectedLogPeriod maps indexes 0 to 3 to 7,
        /// 14, 31 and 90 days. Setting the period at the end triggers the first load.
        /// </summary>
        private void AddLogPeriods()
        {
            LogPeriods = new List<string>(new string[] { LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_WEEK"), LocalizationUtility.GetLocalizationString("LV_FILTER_TWO_WEEKS"), LocalizationUtility.GetLocalizationString("LV_FILTER_ONE_MONTH"), LocalizationUtility.GetLocalizationString("LV_FILTER_BEGINNINF_OF_TIME")
        });
            this.SelectedLogPeriod = 0;
        }

        private void LoadLogsFromLogManager(int days)
        {
            try
            {

                // The username is reread on each load before it is used as the row filter.
                ObjUtil.ReadUserProfile(AppPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", ref this.strUsername);
                string logFolderPath = AppPath + IBCOMMON + @"\" + Util.GetCurrentProfilename() + @"\Session\LOGXML\";
                // Clearing first means a missing folder or a failed read leaves an empty list and
                // empty texts.
                this.LogItems.Clear();
                this.Summary = string.Empty;
                this.Details = string.Empty;
                if (Directory.Exists(logFolderPath))
                {
                    // The start is midnight today minus days, so 7 covers today and the seven days
                    // before it. Rows are sorted by the DateTime DESC expression, kept only where
                    // the value at index 13 equals strUsername, and mapped to items.
                    // IsStatusFailure compares the status text with the failure message in the
                    // current language.
                    List<ActivityLogWindowDetails> loadedLogItems = GarviNix.Log.LogManager.Instance.GetLogDetails(logFolderPath, DateTime.Now.Date.Subtract(new TimeSpan(days, 0, 0, 0, 0)), true, false)
                        .
                        Select(string.Empty, LOG_ITEMS_SORT_CRITERIA).
                        Where(row => row.ItemArray[13].Equals(strUsername)).
                        Select(row => new ActivityLogWindowDetails
                        {
                            FilePath = ViewModelExtensions.ValueOrDefault<string>(row, ACTIVITY_LOG_FILE_PATH),
                            Operation = ViewModelExtensions.ValueOrDefault<string>(row, "Operation"),
                            BackupSetName = ViewModelExtensions.ValueOrDefault<string>(row, "BackupSetName"),
                            DateTime = ViewModelExtensions.ValueOrDefault<DateTime>(row, ACTIVITY_LOG_DATETIME),
                            Duration = ViewModelExtensions.ValueOrDefault<string>(row, ACTIVITY_LOG_DURATION),
                            Status = ViewModelExtensions.ValueOrDefault<string>(row, ACTIVITY_LOG_STATUS),
                            IsStatusFailure = ViewModelExtensions.ValueOrDefault<string>(row, ACTIVITY_LOG_STATUS) == LocalizationUtility.GetLocalizationString("MSG_LOG_STATUS_FAILURE"),
                            Files = ViewModelExtensions.ValueOrDefault<int>(row, ACTIVITY_LOG_FILES),
                            ImageIndex = ViewModelExtensions.ValueOrDefault<int>(row, ACTIVITY_LOG_OPERATION_INDEX)
                        }).ToList();
                    // Sorted again by date, newest first. Selecting the first item loads its
                    // summary and details before ActivityLogEvent fires.
                    this.LogItems = new ObservableCollection<ActivityLogWindowDetails>(loadedLogItems.OrderByDescending(item => item.DateTime));
                    if (LogItems != null && LogItems.Any())
                    {
                        SelectedLogItem = LogItems.FirstOrDefault();
                        ActivityLogEvent?.Invoke(this.SelectedSortDirection, this.SelectedSortMemberPath);
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.LoadLogsFromLogManager: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This method archives the selected logs to a specified folder
        /// </summary>
        /// <param name="folderPath"></param>
        public async void Archive(string folderPath)
        {
            try
            {
                if (await ObjUtil.ChkforWriteAccess_Folder(folderPath, true))
                {
                    foreach (ActivityLogWindowDetails log in this.LogItems.Where(x => x.IsSelected == true))
                    {
                        if (log != null && !string.IsNullOrEmpty(log.FilePath))
                        {
                            string filePath = log.FilePath;
                            string fileName = Path.GetFileName(filePath);
                            GarviNix.Log.LogManager.Instance.CopyLogFile(filePath, folderPath + @"\" + fileName);
                            ObjUtil.Write_UITrace("ActivityLogWindowViewModel.Archive: From Archive...");
                        }
                    }
                }
                else
                {
                    MessageBoxServices.BriveDorMessageBoxForm.Show(LocalizationUtility.GetLocalizationString("MSG_POPUP_ACTIVITY_WRITE_ACCESS_DENIED"), PopupType.PopUpWithOkButton, WindowType.Shell, false);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.Archive: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Delete log items from the struct.xml file
        /// </summary>
        /// <param name="logFolder"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool DeleteFromXMLFile(string logFolder, ActivityLogWindowDetails item)
        {
            // An entry is identified by its ImageIndex, matched against the optype element,
            // together with its DateTime.
            string opertype = item.ImageIndex.ToString();
            DateTime datetime = item.DateTime;
            // The session log file of a removed item is deleted from the device as well
            string logFilePath = string.Empty;

            try
            {
                if (item.FilePath != null)
                {
                    logFilePath = item.FilePath.ToString();
                }

                if (Directory.Exists(logFolder))
                {
                    string[] recordFiles = Directory.GetFiles(logFolder);
                    bool bIsDeleted = false;
                    foreach (string strFile in recordFiles)
                    {
                        if (File.Exists(strFile))
                        {
                            XmlDocument xmlDocOuput = new XmlDocument();
                            // Disabled the XML parsing functionality that resolve external XML entities
                            xmlDocOuput.XmlResolver = null;
                            xmlDocOuput.Load(strFile);
                            if (xmlDocOuput.ChildNodes.Count > 0)
                            {
                                String ChildNodeQuery = "/records/record";
                                XmlNodeList nodes = xmlDocOuput.SelectNodes(ChildNodeQuery);
                                foreach (XmlNode node in nodes)
                                {
                                    String sxmldatetimeTemp = string.Empty;
                                    String sItemDatetimeTemp = string.Empty; ;
                                    try
                                    {
                                        // Record times are parsed as month-day-year with a 24-hour
                                        // clock whose hour may be a single digit, then both sides
                                        // are formatted with the current culture's ToString so
                                        // they compare as strings. If parsing fails, the raw text
                                        // is compared against an item string that is still empty,
                                        // so such a record matches only when its DateTime text is
                                        // empty.
                                        sxmldatetimeTemp = DateTime.ParseExact(node["DateTime"].InnerText, "MM-dd-yyyy H:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString();
                                        sItemDatetimeTemp = datetime.ToString();

                                    }
                                    catch
                                    {
                                        sxmldatetimeTemp = node["DateTime"].InnerText;
                                    }
                                    // Only the first matching record in a file is removed. The
                                    // session file is deleted only when the record's logfile text
                                    // equals the item's FilePath exactly.
                                    if ((sxmldatetimeTemp == sItemDatetimeTemp) && (node["optype"].InnerText == opertype))
                                    {
                                        //deleting cdp.bin file from device 
                                        if (node["logfile"] != null)
                                        {
                                            if ((node["logfile"].InnerText == logFilePath))
                                            {
                                                GarviNix.Log.LogManager.Instance.DeleteSessionFile(node["logfile"].InnerText);
                                            }
                                        }

                                        node.ParentNode.RemoveChild(node);
                                        bIsDeleted = true;
                                        break;
                                    }
                                }
                                // Every loaded file is written back, changed or not, and a file
                                // left with no records is deleted. Scanning stops after the file
                                // in which a record was removed.
                                SecureFile.WriteAllText(strFile, xmlDocOuput.OuterXml);
                                if (xmlDocOuput.SelectNodes(ChildNodeQuery).Count <= 0)
                                {
                                    Util.Delete(false, strFile);
                                }
                            }

                            if (bIsDeleted)
                                break;
                        }
                    }
                    // True whenever the folder exists, even if no record matched; false when the
                    // folder is missing or any step throws.
                    return true;
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_UITrace("Error in ActivityLogWindowViewModel.DeleteFromXMLFile: " + ex.Message.ToString());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Runs a refresh synchronously on the application dispatcher, so a caller on another
        /// thread waits while LogItems is rebuilt on the UI thread.
        /// </summary>
        public void UpdateBackupRestoreStatus()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.ActivityLogRefreshExecute(null);
            });
        }
        #endregion
    }
}
