using System;
using System.Globalization;
using System.Windows.Data;
using GarviNix.Localization;
using LanvaRen.ViewModels.FolderSelection;

namespace LanvaRen.Views.Converters
{
    /// <summary>
    /// Converts a root DirectoryNode (DisplayName + NodeType) to a localized string
    /// for root-level rows like "My account" / "This PC".
    /// Uses LBL_ROOTNODE_PC / LBL_ROOTNODE_CLOUDDRV for tree roots; MSG_MY_ACCOUNT for "My account".
    /// Does not localize regular child nodes (Documents, Desktop, etc.).
    /// </summary>
    public class RootNodeLocalizationConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] to be the display name and values[1] the node type; a null entry
        /// becomes an empty string rather than throwing.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string displayName = values[0]?.ToString() ?? "";
            string nodeTypeStr = values[1]?.ToString() ?? "";

            // Only localize root-level nodes (ThisPC and BriveDorAccount)
            // Other nodes show raw names
            if (Enum.TryParse<DirectoryNodeType>(nodeTypeStr, out DirectoryNodeType nodeType))
            {
                // Only these two parsed types are localized; any other parsed type falls through
                // to the "Root" string check below.
                if (nodeType == DirectoryNodeType.ThisPC ||
                    nodeType == DirectoryNodeType.BriveDorAccount)
                {
                    return GetLocalizedRootNodeText(displayName);
                }
            }

            // Nodes whose type is "Root" are localized as well
            if (nodeTypeStr == "Root")
            {
                // This check compares the raw string, so it applies even when "Root" does not
                // parse as a DirectoryNodeType.
                return GetLocalizedRootNodeText(displayName);
            }

            // Do not localize the display name of regular child nodes (Documents, Desktop, etc.)
            return displayName;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only: the binding must not write the localized text back into the node.
            throw new NotSupportedException();
        }
        
        private string GetLocalizedRootNodeText(string name)
        {
            // Matches on the exact English display name, so a renamed or already translated root
            // name is returned unchanged by the default branch.
            switch (name)
            {
                case "My account":
                    return LocalizationResourceManager.GetLocalizedMessage("MSG_MY_ACCOUNT");
                case "This PC":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_PC");
                case "My Cloud Drive":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_CLOUDDRV");
                case "My trash":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_TRASH");
                case "My local (Files/folders)":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_LOCAL");
                case "My local":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_LOCALEXP");
                case "Recent backup versions":
                    return LocalizationResourceManager.GetLocalizedMessage("LBL_ROOTNODE_RECENTVER");
                default:
                    return name;
            }
        }
    }
}
