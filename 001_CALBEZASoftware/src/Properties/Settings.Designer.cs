namespace _CALBEZA_Software.Properties
{
    /// <summary>
    /// The user's settings for the main window, kept in ObviZa's App.config. A negative position
    /// and a size of 0 keep the designer's placement.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("")]
        public string LoginName
        {
            get { return (string)this["LoginName"]; }
            set { this["LoginName"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("-1")]
        public int MainX
        {
            get { return (int)this["MainX"]; }
            set { this["MainX"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("-1")]
        public int MainY
        {
            get { return (int)this["MainY"]; }
            set { this["MainY"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int MainWidth
        {
            get { return (int)this["MainWidth"]; }
            set { this["MainWidth"] = value; }
        }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int MainHeight
        {
            get { return (int)this["MainHeight"]; }
            set { this["MainHeight"] = value; }
        }
    }
}
