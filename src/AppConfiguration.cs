using System.Configuration;

namespace RenreLia
{
    /// <summary>
    /// Reads and writes the appSettings of the settings file at the given path.
    /// </summary>
    public static class AppConfiguration
    {
        private static Configuration Open(string path)
        {
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Null when the key or the file is missing.
        /// </summary>
        public static string GetAppConfig(string key, string path)
        {
            return Open(path).AppSettings.Settings[key]?.Value;
        }

        public static void SetAppConfig(string key, string value, string path)
        {
            var config = Open(path);
            var settings = config.AppSettings.Settings;
            if (settings[key] == null)
            {
                settings.Add(key, value);
            }
            else
            {
                settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
        }

        public static void RemoveAppConfig(string key, string path)
        {
            var config = Open(path);
            config.AppSettings.Settings.Remove(key);
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
