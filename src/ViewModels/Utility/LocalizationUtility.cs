/*
 * Looks up localized text by key in the current culture and turns escaped \r and \n sequences into
 * real line breaks. When the resource is missing or empty, it falls back to the public field of
 * MKeys whose name equals the key.
 */
using IDComponent.AppResource;
using IDComponent.Localization;
using System;
using System.Linq;
using System.Text;

namespace LanvaRen.ViewModels.Utility
{
    public class LocalizationUtility
    {
        /// <summary>
        /// Replaces the two-character sequences backslash-r and backslash-n with real carriage
        /// returns and line feeds. For example, Line1\nLine2 stored literally becomes two lines.
        /// Null and empty input pass through unchanged.
        /// </summary>
        public static string StripExtraNewLineChars(string line)
        {
            if (!string.IsNullOrEmpty(line))
                return line.Replace("\\r", "\r").Replace("\\n", "\n");
            else
                return line;
        }
        public static string GetLocalizationString(string resourceKey)
        {
            string result = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(resourceKey))
                {
                    // Resource keys are looked up upper-cased, while the MKeys fallback below
                    // matches the key as given, case-sensitively.
                    result = LocalizationResourceManager.Instance.resourceManager.GetString(resourceKey.ToUpper(), LocalizationResourceManager.Instance.CurrentCulture);
                }

                result = StripExtraNewLineChars(result);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
            }

            // Resource key was missing, therefore fall back to the MKeys value
            if (string.IsNullOrEmpty(result))
            {
                // FirstOrDefault gives null when no field has that name, so callers can receive
                // null.
                result = typeof(MKeys).GetFields().Where(fi => fi.Name == resourceKey).Select(fi => fi.GetValue(null).ToString()).FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Performs the same lookup as GetLocalizationString. Any other exception, such as a null
        /// field value in the fallback, yields an empty string instead of propagating.
        /// </summary>
        public static string GetLocalizedMessage(string resourceKey)
        {
            string result = null;

            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(resourceKey))
                    {
                        result = LocalizationResourceManager.Instance.resourceManager.GetString(resourceKey.ToUpper(), LocalizationResourceManager.Instance.CurrentCulture);
                    }

                    result = StripExtraNewLineChars(result);
                }
                catch (System.Resources.MissingManifestResourceException)
                {
                }

                // Resource key was missing, therefore fall back to the MKeys value
                if (string.IsNullOrEmpty(result))
                {
                    result = typeof(MKeys).GetFields().Where(fi => fi.Name == resourceKey).Select(fi => fi.GetValue(null).ToString()).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                result = string.Empty;
            }

            return result;
        }
    }
}
