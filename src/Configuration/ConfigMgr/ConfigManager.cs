using System;
using System.Configuration;
using System.IO;

namespace Beldevo.Year_2021_Rep.Configuration.ConfigMgr
{
    /// <summary>
    /// Where the program's files are: the appSettings DatabasePath, TemplateFolder and
    /// ConfigFolder, each beside the program by default.
    /// </summary>
    public static class ConfigManager
    {
        public static string DatabasePath { get; set; } = Setting("DatabasePath", "Year2021Rep.db");

        public static string TemplateFolder { get; set; } = Setting("TemplateFolder", "Templates");

        public static string ConfigFolder { get; set; } = Setting("ConfigFolder", "Config");

        private static string Setting(string key, string defaultName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[key] ?? defaultName);
        }
    }
}
