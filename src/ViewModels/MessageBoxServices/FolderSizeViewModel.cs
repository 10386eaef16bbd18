/*
 * Holds the folder name, size and file count shown in the folder-size popup as strings, raising a
 * change notification on each set. The constructor calls the base with the folder-size popup type,
 * fills the three values, then sets a localized title.
 */
using GarviNix.Localization;

namespace LanvaRen.ViewModels.MessageBoxServices
{
    public class FolderSizeViewModel : MessageBoxViewModelBase
    {
        private string folderName;
        public string FolderName
        {
            get { return folderName; }
            set
            {
                folderName = value;
                RaisePropertyChanged("FolderName");
            }
        }

        private string folderSize;
        public string FolderSize
        {
            get { return folderSize; }
            set
            {
                folderSize = value;
                RaisePropertyChanged("FolderSize");
            }
        }

        private string fileCount;
        public string FileCount
        {
            get { return fileCount; }
            set
            {
                fileCount = value;
                RaisePropertyChanged("FileCount");
            }
        }

        /// <summary>
        /// Values are stored as display-ready strings, with no parsing or unit conversion here, so
        /// callers must pass already formatted text.
        /// </summary>
        public FolderSizeViewModel(string folderName, string folderSize, string fileCount) : base(string.Empty, PopupType.PopupForFolderSize.ToString(), "", "", true)
        {
            FolderName = folderName;
            FolderSize = folderSize;
            FileCount = fileCount;
            PopUpTitle = LocalizationResourceManager.GetLocalizedMessage("TITLE_FOLDERSIZE");
        }
    }
}
