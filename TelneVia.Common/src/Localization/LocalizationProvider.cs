using System.Globalization;
using System.Resources;

namespace TelneVia.Common.Localization
{
    /// <summary>
    /// Static, process-wide lookup of localized strings; any lookup falls back to the key itself.
    /// </summary>
    public abstract class LocalizationProvider
    {
        // Properties
        protected static ResourceManager LocalizationResourceManager { get; private set; }
        public static bool HasLocalizationResource => LocalizationResourceManager != null;

        // Interface Methods
        //Users should call this only if they have a custom resource. In this case they should call it as soon as the resource manager is declared and before any other interactions with LocalizationProvider.
        public static void RegisterLocalizationResource(ResourceManager resourceManager)
        {
            // Replaces any earlier registration; lookups made before this call returned their keys
            // unchanged.
            LocalizationResourceManager = resourceManager;
        }
        public static string Localize(string resourceName)
        {
            if (LocalizationResourceManager != null && resourceName != null)
                return LocalizationResourceManager.GetString(resourceName) ?? resourceName;
            // A null key returns null; a missing resource returns the key.
            return resourceName;
        }
        public static string Localize(string resourceName, CultureInfo cultureInfo)
        {
            if (LocalizationResourceManager != null && resourceName != null)
                return LocalizationResourceManager.GetString(resourceName, cultureInfo) ?? resourceName;
            return resourceName;
        }
        public static string Localize(string resourceName, string cultureName)
        {
            if (LocalizationResourceManager != null && resourceName != null)
                return LocalizationResourceManager.GetString(resourceName, new CultureInfo(cultureName)) ?? resourceName;
            return resourceName;
        }
    }
}
