/*
 * Code-behind for the activity log grid, which creates its own ActivityLogWindowViewModel and uses
 * it as the DataContext. The view model raises ActivityLogEvent with a sort direction and member
 * path, and the control shows that as a sort arrow on the matching column. When the control
 * becomes visible, it reloads the logs, sorts them newest first, can preselect the latest backup
 * entry, and spreads the column widths. Clicks on the DateTime header are redirected to the view
 * model's sort, and the button handler copies the grid's sort state back to the view model.
 * IsUpdateRequested acts as a one-shot trigger that resets itself after asking the view model to
 * refresh status.
 */
using BriveDorModels.ActivityLog;
using LanvaRen.ViewModels.ActivityLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using static LanvaRen.ViewModels.ActivityLog.ActivityLogWindowViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LanvaRen.Views.UserControls.Activity_Log
{
    public partial class ActivityLogControl : UserControl
    {
        // ViewModel
        ActivityLogWindowViewModel viewModel;

        /// <summary>
        /// Read only when the control becomes visible; true makes that load preselect the newest
        /// log item whose operation mentions backup.
        /// </summary>
        public static readonly DependencyProperty IsLastUpdateSelectedProperty = DependencyProperty.Register("IsLastUpdateSelected", typeof(bool), typeof(ActivityLogControl), new PropertyMetadata(false));
        public bool IsLastUpdateSelected
        {
            get { return (bool)GetValue(IsLastUpdateSelectedProperty); }
            set { SetValue(IsLastUpdateSelectedProperty, value); }
        }

        /// <summary>
        /// Setting this to true runs OnIsUpdateRequestedChanged, which refreshes status and then
        /// sets the property back to false.
        /// </summary>
        public static readonly DependencyProperty IsUpdateRequestedProperty = DependencyProperty.Register("IsUpdateRequested", typeof(bool), typeof(ActivityLogControl), new PropertyMetadata(false, OnIsUpdateRequestedChanged));

        public bool IsUpdateRequested
        {
            get { return (bool)GetValue(IsUpdateRequestedProperty); }
            set { SetValue(IsUpdateRequestedProperty, value); }
        }

        public ActivityLogControl()
        {
            InitializeComponent();
            // Each control instance owns a separate view model, so two instances do not share log
            // lists or sort state.
            viewModel = new ActivityLogWindowViewModel();
            viewModel.ActivityLogEvent += ActivityLogEvent_Function;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Receives the sort state pushed by the view model and mirrors it as a column header
        /// arrow; other columns' arrows are left as they are.
        /// </summary>
        private void ActivityLogEvent_Function(string sortDirection, string sortMemberPath)
        {
            try
            {
                if (logDataGrid != null)
                {
                    // The update is queued on the UI dispatcher, so the event can be raised from
                    // any thread; the try here covers only the queuing.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var Headernames = new Dictionary<string, int> {
                        { "Operation", 1 },
                        { "BackupSetName", 2 },
                        { "DateTime", 3 },
                        { "Duration", 4 },
                        { "Status", 5 },
                        { "Files",6 },
                    };
                        // An unknown member path leaves every column unchanged; indexes start at
                        // 1, so column 0 never gets an arrow from this event.
                        if (Headernames.TryGetValue(sortMemberPath, out int columnIndex))
                        {
                            // Only the exact string "Descending" gives a descending arrow, and any
                            // other text gives ascending; for example, ("Descending", "Status")
                            // marks Columns[5] as descending.
                            logDataGrid.Columns[columnIndex].SortDirection = sortDirection == "Descending" ? ListSortDirection.Descending : ListSortDirection.Ascending;
                        }
                    }), null);
                }

            }
            catch (Exception)
            {

            }
        }

        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press on the grid, before the grid handles it, moves focus to the summary
            // tab and resets the details scroll position.
            summaryTabItem.Focus();
            detailsScrollViewer.ScrollToTop();
        }

        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var depObject = (DependencyObject)e.OriginalSource;
            // Climbs the visual tree from the clicked element until it reaches a column header or
            // a row, or runs out of parents.
            while (depObject != null && !(depObject is DataGridColumnHeader || depObject is DataGridRow))
                depObject = VisualTreeHelper.GetParent(depObject);
            if (depObject == null) return;
        }
        #region context menu to copy textblock in details pannel
        //copy text box content to clipboard on mouse button up
        private void TextBlock_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // For a sender that is not a TextBox, this gives null, and the empty catch
                // swallows the resulting exception, so nothing is copied.
                var selectedTextBox = sender as TextBox;


                if (!string.IsNullOrEmpty(selectedTextBox.Text))
                {
                    Clipboard.SetText(selectedTextBox.Text);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the change to visible does work; hiding the control leaves the logs and
                // selection untouched.
                if (IsVisible)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        viewModel.Instance_LoadLogs();
                        // Loading comes first so that the sort applies to the freshly read items.
                        viewModel.SortLogItems("Descending", "DateTime");

                        switch (IsLastUpdateSelected)
                        {
                            case true:

                                // The match is case-insensitive, so an operation such as
                                // "Scheduled Backup" counts; a null Operation throws and ends the
                                // queued work.
                                if (viewModel.LogItems.Where(logItem => logItem.Operation.ToLower().Contains("backup")).Count() > 0)
                                {
                                    // Among the backup items, the one with the latest DateTime is
                                    // chosen, whatever order the list is in.
                                    viewModel.SelectedLogItem = viewModel.LogItems
                                               .Where(logItem => logItem.Operation.ToLower().Contains("backup"))
                                               .OrderByDescending(item => item.DateTime)
                                               .FirstOrDefault();

                                }
                                else
                                {
                                    // With no backup items, this takes the first item after the
                                    // sort, or null when the list is empty.
                                    viewModel.SelectedLogItem = viewModel.LogItems.FirstOrDefault();
                                }

                                break;
                            default: break;
                        }

                        // Calls the Loaded handler directly to restore equal star widths; it
                        // ignores its arguments, so nulls are fine.
                        logDataGrid_Loaded(null, null);

                        logDataGrid.Focus();

                    }), null);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// On a triple click, selects the whole line of the text box at the caret.
        /// </summary>
        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            if (e.ClickCount == 3)
            {
                // Get the line at the caret
                int lineIndex = textBox.GetLineIndexFromCharacterIndex(textBox.SelectionStart);

                // Get the starting character index of the line
                int startIndex = textBox.GetCharacterIndexFromLineIndex(lineIndex);

                // Get the ending character index of the line
                int lineLength = textBox.GetLineLength(lineIndex);

                // Select the text within the line
                textBox.Select(startIndex, lineLength);
            }
        }

        /// <summary>
        /// Only the DateTime column is intercepted, and other columns fall through to the
        /// DataGrid's own sorting.
        /// </summary>
        private void logDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                DataGrid dataGrid = sender as DataGrid;
                if (dataGrid != null && e.Column.SortMemberPath == "DateTime")
                {
                    // If ItemsSource is not this collection type, the cast throws, e.Handled stays
                    // false, and the grid's default sort runs.
                    ObservableCollection<ActivityLogWindowDetails> groupedLogSource = (ObservableCollection<ActivityLogWindowDetails>)dataGrid.ItemsSource;

                    // Toggles the direction: a column currently ascending becomes descending,
                    // while an unsorted (null) or descending one becomes ascending.
                    if (e.Column.SortDirection == ListSortDirection.Ascending)
                    {
                        viewModel.SortLogItems("Descending", "DateTime");

                        e.Column.SortDirection = ListSortDirection.Descending;
                        dataGrid.SelectedIndex = -1;
                        // Marking the event handled stops the DataGrid from sorting again over the
                        // view model's order; clearing the selection above drops any stale row.
                        e.Handled = true;
                    }
                    else
                    {
                        viewModel.SortLogItems("Ascending", "DateTime");

                        e.Column.SortDirection = ListSortDirection.Ascending;
                        dataGrid.SelectedIndex = -1;
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the sort direction and sort member path of the sorted columns
        /// of the DataGrid in the view model, then focuses the DataGrid.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (logDataGrid != null && logDataGrid.Columns != null)
                {
                    // If several columns carry a direction, the last one in column order wins; if
                    // none do, the view model keeps its earlier values.
                    foreach (var column in logDataGrid.Columns)
                    {
                        if (column.SortDirection == ListSortDirection.Ascending)
                        {
                            viewModel.SelectedSortDirection = ListSortDirection.Ascending.ToString();
                            viewModel.SelectedSortMemberPath = column.SortMemberPath;
                        }
                        else if (column.SortDirection == ListSortDirection.Descending)
                        {
                            viewModel.SelectedSortDirection = ListSortDirection.Descending.ToString();
                            viewModel.SelectedSortMemberPath = column.SortMemberPath;
                        }

                    }

                    logDataGrid.Focus();
                }

            }
            catch (Exception)
            {

            }

        }

        //Refreshes backup and restore status when an update is requested
        private static void OnIsUpdateRequestedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActivityLogControl control = (ActivityLogControl)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            // Only a change to true triggers a refresh, so the reset to false below re-enters this
            // callback without doing anything.
            if (oldValue != newValue && newValue == true)
            {
                control.viewModel.UpdateBackupRestoreStatus();
                // The reset lets the next assignment of true count as a change and trigger another
                // refresh.
                control.IsUpdateRequested = false;
            }
        }

        private void logDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // With fewer than 8 columns, widths are left untouched; otherwise every column gets
            // 1*, sharing the width equally.
            if (logDataGrid != null && logDataGrid.Columns != null && logDataGrid.Columns.Count >= 8)
            {
                foreach (var column in logDataGrid.Columns)
                {
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
        }

        //This along with above event handle will distirubte remaining header space equally.
        private void PART_RightHeaderGripper_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (logDataGrid != null && logDataGrid.Columns != null && logDataGrid.Columns.Count >= 8)
            {
                foreach (var column in logDataGrid.Columns)
                {
                    // Dragging a header gripper turns star columns into Auto; equal stars come
                    // back only when logDataGrid_Loaded runs again, for example on the next show.
                    if (column.Width.IsStar)
                    {
                        column.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                    }
                }
            }
        }
    }
}
