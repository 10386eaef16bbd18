// Stand-in for the BriveDorModels library: one entry of the activity log list.
using System;
using System.ComponentModel;

namespace BriveDorModels.ActivityLog
{
    public class ActivityLogWindowDetails : INotifyPropertyChanged
    {
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FilePath { get; set; }

        public string Operation { get; set; }

        public string BackupSetName { get; set; }

        public DateTime DateTime { get; set; }

        public string Duration { get; set; }

        public string Status { get; set; }

        public bool IsStatusFailure { get; set; }

        public int Files { get; set; }

        public int ImageIndex { get; set; }

        public string BackupRestoreID { get; set; }

        /// <summary>
        /// Marked in the list for delete or archive.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }
    }
}
