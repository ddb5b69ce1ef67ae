namespace LorviNo
{
    using System.Configuration;

    public class APPconfigHelper
    {
        public static void WriteConfig(string key, string value)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key must already exist in appSettings, otherwise this throws.
            configuration.AppSettings.Settings[key].Value = value;
            configuration.Save(ConfigurationSaveMode.Modified);
            // Drops the cached section; ReadConfig reads the saved file itself.
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static object ReadConfig(string key)
        {
            // Read from the file: Mono's RefreshSection keeps the values loaded at start.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;
        }
    }
}
