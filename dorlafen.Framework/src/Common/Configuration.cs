using System;
using System.Configuration;

namespace dorlafen.Framework.Common
{
    /// <summary>
    /// The program's settings from its .config file's appSettings.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// A setting the file does not hold gives the default.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (value == null)
                return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
