/*
 * Reads one appSettings value from the config file; a missing key gives null.
 */
using System.Configuration;

namespace ZalraRen.Utility
{
    public static class ConfigHelper
    {
        public static string AppSettings(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
