// Stand-in for the IDComponent library: localized strings, shared with GarviNix.
namespace IDComponent.Localization
{
    /// <summary>
    /// IDComponent's name for GarviNix.Localization.LocalizationResourceManager; Instance is the
    /// shared one, so both see the same strings and the same current culture.
    /// </summary>
    public class LocalizationResourceManager : GarviNix.Localization.LocalizationResourceManager
    {
        private LocalizationResourceManager()
        {
        }
    }
}
