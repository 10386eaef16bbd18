// Stand-in for the GarviNix library: the table of fixed resource names (folders, files, sections).
using System.Collections.Generic;

namespace GarviNix.AppResource
{
    public class ResourceDictionary
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>
        {
            { "IBCOMMON", "IBCOMMON" },
            { "IBWINIDRIVEINI", "BriveDor.ini" },
            { "IBWINSERVERINI", "BriveDorServer.ini" },
            { "ELMERAIDRIVE", "BriveDor" },
            { "IDREGPATH", "SOFTWARE\\BriveDor" },
            { "GUI_EXE_NAME", "BriveDor.exe" },
            { "StrPortable", "BriveDor" }
        };

        public static ResourceDictionary Resources { get; } = new ResourceDictionary();

        protected ResourceDictionary()
        {
        }

        /// <summary>
        /// The value for key; empty for an unknown key.
        /// </summary>
        public string GetResource(string key)
        {
            return key != null && values.TryGetValue(key, out string value) ? value : string.Empty;
        }
    }
}
