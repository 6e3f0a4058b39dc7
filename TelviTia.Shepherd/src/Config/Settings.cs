namespace TelviTia.Shepherd.Config
{
    /// <summary>
    /// The values loaded by SettingsManager; a key that is missing, blank or does not parse gives
    /// the default.
    /// </summary>
    public static class Settings
    {
        public static bool SingleInstance => GetBool(nameof(SingleInstance), false);

        /// <summary>
        /// A culture name such as "de-DE", or "default" for the system's culture.
        /// </summary>
        public static string Language => GetString(nameof(Language), "default");

        public static int MaxRecentConfigs => int.TryParse(SettingsManager.GetValue(nameof(MaxRecentConfigs)), out var value) ? value : 5;

        public static bool AllowDummyDevice => GetBool(nameof(AllowDummyDevice), false);

        /// <summary>
        /// Folder for recorded data, relative to the program's local storage folder.
        /// </summary>
        public static string DefaultStoreDataFolder => GetString(nameof(DefaultStoreDataFolder), "data");

        private static bool GetBool(string key, bool defaultValue)
        {
            return bool.TryParse(SettingsManager.GetValue(key), out var value) ? value : defaultValue;
        }

        private static string GetString(string key, string defaultValue)
        {
            var value = SettingsManager.GetValue(key);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
