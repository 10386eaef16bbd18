/*
 * Treats two directory node view models as equal only when both full path and level match, and
 * builds hashes from the same two values.
 */
using System.Collections.Generic;

namespace LanvaRen.ViewModels.FolderSelection
{
    public class DirectoryNodeEqualityComparer : IEqualityComparer<DirectoryNodeViewModel>
    {
        public bool Equals(DirectoryNodeViewModel x, DirectoryNodeViewModel y)
        {
            if (x.FullPath == y.FullPath && x.Level == y.Level)
            {
                return true;
            }
            return false;
        }

        public int GetHashCode(DirectoryNodeViewModel obj)
        {
            if (obj == null)
            {
                return 0;
            }
            // Path and level text are joined, so "C:\a" at level 1 hashes as "C:\a1", and equal
            // nodes always yield equal hashes.
            return (obj.FullPath + obj.Level.ToString()).GetHashCode();
        }
    }
}
