// Stand-in for the BriveDorModels library: the backup exclusion lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviNix.AppResource;
using GarviNix.Utility;

namespace BriveDorModels.AdvanceFilters
{
    /// <summary>
    /// Reads the exclusion lists of the IBCOMMON folder in the data folder, one entry a line:
    /// ExcludeOption.txt (folders), ExcludeFileFullpath.txt (files), ExcludeWldFld.txt and
    /// ExcludeWldFile.txt (wildcard names or paths of folders and files). The lists are read again
    /// when a file changes.
    /// </summary>
    public class ExcludedItems
    {
        private static readonly string[] ListFiles = { "ExcludeOption.txt", "ExcludeFileFullpath.txt", "ExcludeWldFld.txt", "ExcludeWldFile.txt" };
        private readonly object loadLock = new object();
        private string loadedStamp;
        private Util util;
        private List<string>[] loadedLists;

        public static ExcludedItems Instance { get; } = new ExcludedItems();

        private ExcludedItems()
        {
        }

        /// <summary>
        /// A path ending with "\" is a folder: excluded when listed, when it lies in a listed folder
        /// or when it matches a folder wildcard. Any other path is a file: excluded when listed, when
        /// it lies in a listed folder or when it matches a file wildcard.
        /// </summary>
        public bool IsExcluded(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            Load(out Util matcher, out List<string>[] lists);
            bool isFolder = path.EndsWith("\\");
            string trimmed = path.TrimEnd('\\');
            foreach (string folder in lists[0].Select(f => f.TrimEnd('\\')).Where(f => f.Length > 0))
            {
                if (trimmed.Equals(folder, StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            if (!isFolder && lists[1].Contains(trimmed, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }
            return lists[isFolder ? 2 : 3].Any(pattern => matcher.IsItemMatchingWithRegEx(pattern, trimmed));
        }

        private void Load(out Util matcher, out List<string>[] lists)
        {
            string appDataPath = Util.GetAppDataPath();
            string folder = appDataPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\";
            string stamp = folder + string.Concat(ListFiles.Select(f => "|" + File.GetLastWriteTimeUtc(folder + f).Ticks));
            lock (loadLock)
            {
                if (stamp != loadedStamp)
                {
                    util = new Util(appDataPath, AppDomain.CurrentDomain.BaseDirectory, Util.GetCurrentProfilename());
                    loadedLists = ListFiles.Select(f => util.GetExcludedItems(f)).ToArray();
                    loadedStamp = stamp;
                }
                matcher = util;
                lists = loadedLists;
            }
        }
    }
}
