/*
 * Reads string settings from the running program's appSettings by the enum member's name. The
 * typed getters return the given default when the key is missing, and GetBoolConfig also does so
 * when the text is not "true" or "false".
 */
using System.Configuration;

namespace River.Core
{
    /// <summary>
    /// 配置读取: the running program's appSettings, keyed by the EnumConfigKey name.
    /// </summary>
    public class ConfigUtil
    {
        public static string GetConfigStr(EnumConfigKey key)
        {
            return ConfigurationManager.AppSettings[key.ToString()];
        }

        public static object GetConfig(EnumConfigKey key, object defaultValue)
        {
            // Only a missing key (null) falls back to the default; an empty value is returned as
            // it stands.
            return GetConfigStr(key) ?? defaultValue;
        }

        public static bool GetBoolConfig(EnumConfigKey key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetConfigStr(key), out value) ? value : defaultValue;
        }
    }
}
