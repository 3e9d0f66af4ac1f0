using System;
using System.IO;

namespace Structure
{
    /// <summary>
    /// Named tool options, read on first use from ToolSettings.dat beside the program and written
    /// back there by SaveSettings. A missing or unreadable file gives empty settings.
    /// </summary>
    public static class ToolSettingsAccess
    {
        private static ToolSettings m_Settings;

        private static string SettingsFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToolSettings.dat"); }
        }

        private static ToolSettings Settings
        {
            get
            {
                if (m_Settings == null)
                {
                    m_Settings = Helper.Deserialize(SettingsFile) as ToolSettings ?? new ToolSettings();
                }
                return m_Settings;
            }
        }

        /// <summary>
        /// Returns null when the option is not set.
        /// </summary>
        public static object GetOption(string name)
        {
            object value;
            return Settings.Content.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Returns defaultValue when the option is not set or holds another type.
        /// </summary>
        public static T GetOptionSave<T>(string name, T defaultValue)
        {
            object value = GetOption(name);
            return value is T ? (T)value : defaultValue;
        }

        public static void SetOption(string name, object value)
        {
            Settings.Content[name] = value;
        }

        public static void SaveSettings()
        {
            Helper.Serialize(Settings, SettingsFile);
        }
    }
}
