// Stand-in for the GarviNix library: localized strings from the stand-ins' English Strings.resx.
using System;
using System.Globalization;
using System.Resources;

namespace GarviNix.Localization
{
    public class LocalizationResourceManager
    {
        private CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        protected LocalizationResourceManager()
        {
            resourceManager = new ResourceManager("LanvaRen.Stubs.Strings", typeof(LocalizationResourceManager).Assembly);
        }

        public ResourceManager resourceManager { get; }

        /// <summary>
        /// The UI language; setting another culture raises LanguageChanged.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get { return currentCulture; }
            set
            {
                if (value != null && !value.Equals(currentCulture))
                {
                    currentCulture = value;
                    LanguageChanged?.Invoke();
                }
            }
        }

        public event Action LanguageChanged;

        /// <summary>
        /// The text for key in the current culture; the key itself when there is none.
        /// </summary>
        public static string GetLocalizedMessage(string key)
        {
            return Instance.resourceManager.GetString(key, Instance.CurrentCulture) ?? key;
        }
    }
}
