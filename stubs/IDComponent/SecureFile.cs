// Stand-in for the IDComponent library: file delete and write, handed on to GarviNix.
namespace IDComponent.Utility
{
    public static class SecureFile
    {
        public static void Delete(string path)
        {
            GarviNix.Utility.SecureFile.Delete(path);
        }

        public static void WriteAllText(string path, string contents)
        {
            GarviNix.Utility.SecureFile.WriteAllText(path, contents);
        }
    }
}
