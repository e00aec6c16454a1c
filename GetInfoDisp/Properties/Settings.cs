using System.Collections.Specialized;
using System.Configuration;

namespace GetInfoDisp.Properties
{
    /// <summary>
    /// Application settings read by MainForm. The defaults below apply when GetInfoDisp.exe.config
    /// gives no value.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Lines of Console.log kept at start.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("10000")]
        public int LogMaxLines
        {
            get { return (int)this["LogMaxLines"]; }
        }

        /// <summary>
        /// Wait for a reply, in 100 ms ticks.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("30")]
        public int CmdWaitRespTime100ms
        {
            get { return (int)this["CmdWaitRespTime100ms"]; }
        }

        /// <summary>
        /// Tries of each query before the step fails.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("3")]
        public int CmdTryCnt
        {
            get { return (int)this["CmdTryCnt"]; }
        }

        /// <summary>
        /// Pause between tries, in 100 ms ticks.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int WaitTimeAtRetry100ms
        {
            get { return (int)this["WaitTimeAtRetry100ms"]; }
        }

        /// <summary>
        /// UDP port of the search command and its replies.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("7143")]
        public int SearchPort
        {
            get { return (int)this["SearchPort"]; }
        }

        /// <summary>
        /// TCP port of the binary external-control protocol.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("7142")]
        public int DataPort
        {
            get { return (int)this["DataPort"]; }
        }

        /// <summary>
        /// Broadcasts sent per search, one second apart.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("3")]
        public int SendBroadCastCnt
        {
            get { return (int)this["SendBroadCastCnt"]; }
        }

        /// <summary>
        /// Silence, in 100 ms ticks, that ends the collecting of search replies.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("10")]
        public int WaitCnt100msAfterDetectSearch
        {
            get { return (int)this["WaitCnt100msAfterDetectSearch"]; }
        }

        /// <summary>
        /// Series codes (decimal) whose search replies are kept.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>0</string>\r\n  <string>134</string>\r\n</ArrayOfString>")]
        public StringCollection TargetSeriesCode
        {
            get { return (StringCollection)this["TargetSeriesCode"]; }
        }

        /// <summary>
        /// Model names accepted on the serial path and shown in the title.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>PN-V553</string>\r\n  <string>PN-UN553S</string>\r\n  <string>PN-UN553V</string>\r\n</ArrayOfString>")]
        public StringCollection TargetModelNames
        {
            get { return (StringCollection)this["TargetModelNames"]; }
        }
    }
}
