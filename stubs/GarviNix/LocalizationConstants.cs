// Stand-in for the GarviNix library: the UI languages the product offers.
using System.Collections.Generic;

namespace GarviNix.Localization
{
    public static class LocalizationConstants
    {
        /// <summary>
        /// Language name to culture name.
        /// </summary>
        public static IDictionary<string, string> SupportedCultures { get; } = new Dictionary<string, string>
        {
            { "English", "en-US" },
            { "Deutsch", "de-DE" },
            { "Español", "es-ES" },
            { "Français", "fr-FR" },
            { "Italiano", "it-IT" }
        };
    }
}
