namespace ServiceToolLauncher.Properties {
    using System.Configuration;

    /// <summary>
    /// Application settings, read from ServiceToolLauncher.exe.config (App.config). The values in
    /// the attributes apply when the config file has no entry.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Wait (WAIT reply) count after which an ASCII command is taken as timed out (ConnectionParameter.DetectTimeoutWaitCountAscii).
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int DetectTimeoutWaitCount {
            get { return (int)this["DetectTimeoutWaitCount"]; }
        }

        /// <summary>
        /// The page shown at start, relative to the exe's folder.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("html/index.html")]
        public string StartPage {
            get { return (string)this["StartPage"]; }
        }
    }
}
