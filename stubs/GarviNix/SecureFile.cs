// Stand-in for the GarviNix library: file delete and write.
using System.IO;

namespace GarviNix.Utility
{
    public static class SecureFile
    {
        /// <summary>
        /// Deletes the file, read-only or not; a missing file is no error.
        /// </summary>
        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writes the text (UTF-8), creating the folder when it is missing.
        /// </summary>
        public static void WriteAllText(string path, string contents)
        {
            Util.CreateFolderOf(path);
            File.WriteAllText(path, contents);
        }
    }
}
