// Stand-in for the IDComponent library: built-in English texts, the fallback when a string is
// missing from the resources. Same texts as Strings.resx.
namespace IDComponent.AppResource
{
    public static class MKeys
    {
        public static readonly string LBLPASSWORD = "Password";
        public static readonly string LBLPROXYUSERNAME = "Username";
        public static readonly string LV_FILTER_ONE_WEEK = "Last one week";
        public static readonly string LV_FILTER_TWO_WEEKS = "Last two weeks";
        public static readonly string LV_FILTER_ONE_MONTH = "Last one month";
        public static readonly string LV_FILTER_BEGINNINF_OF_TIME = "Last three months";
        public static readonly string MSG_DELETESELECTED = "Do you want to delete the selected log entries?";
        public static readonly string MSG_DELETE_ALLITEMS = "Do you want to delete all log entries?";
        public static readonly string MSG_LOG_STATUS_FAILURE = "Failure";
        public static readonly string MSG_POPUP_ACTIVITY_WRITE_ACCESS_DENIED = "You do not have write access to the selected folder. Select another folder.";
        public static readonly string MSG_POPUP_NO_NETWORK_COMPUTERS = "No network computers were found.";
        public static readonly string MSG_POPUP_PATH_TOO_LONG = "The network path is too long. It must be less than 200 characters.";
        public static readonly string MSG_REMOVE_NW_PATH_POPUP = "Do you want to remove this network path?";
        public static readonly string MSG_UNC_ERROR_CHECK_UNC_FORMAT = "Check the network path. Enter it in the form \\\\server\\share.";
        public static readonly string MSG_UNC_ERROR_CONNECT_PATH = "Unable to connect to {0}. Check that the computer is reachable on the network.";
        public static readonly string MSG_UNC_ERROR_ENTER_CORRECT_PASSWORD = "Enter a valid password.";
        public static readonly string MSG_UNC_ERROR_ENTER_CORRECT_USERNAME = "Enter a valid username.";
        public static readonly string MSG_UNC_ERROR_ENTER_PASSWORD = "Enter the password.";
        public static readonly string MSG_UNC_ERROR_ENTER_UNC_PATH = "Enter the network path.";
        public static readonly string MSG_UNC_ERROR_ENTER_USERNAME = "Enter the username.";
        public static readonly string MSG_UNC_ERROR_NETWORK_TOO_LONG = "The network path is too long. It must be less than 200 characters.";
        public static readonly string MSG_ENTER_PWD = "Enter your password.";
        public static readonly string MSG_VERIF_FAILED = "Verification failed. Check your password and try again.";
        public static readonly string MSG_FOLDER_ALREADY_EXIST = "A folder with this name already exists.";
        public static readonly string MSG_FOLDER_ERROR = "The folder could not be created.";
        public static readonly string MSG_FOLDER_INSUFFICIENT_PERMISSION = "You do not have permission to create a folder here.";
        public static readonly string MSG_FOLDER_INSUFFICIENT_SPACE = "There is not enough space on the drive to create the folder.";
        public static readonly string MSG_FOLDER_PATH_LONG = "The folder path is too long.";
        public static readonly string MSG_FOLDER_WRITE_PERMISSION_DENIED = "Write permission to this location is denied.";
        public static readonly string MSG_INVALID_FOLDER_NAME = "A folder name cannot contain any of these characters: \\ / : * ? \" < > |";
        public static readonly string MSG_UNABLE_TO_CREATE_FOLDER_DRIVE_DISCONNECTED = "The folder cannot be created because the drive is disconnected.";
    }
}
