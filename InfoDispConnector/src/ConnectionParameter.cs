namespace InfoDispConnector
{
    /// <summary>
    /// 接続パラメータ
    /// </summary>
    public class ConnectionParameter
    {
        /// <summary>
        /// LAN接続を使用するか(falseはCOMポート)
        /// </summary>
        public bool UseSockPort { get; set; } = false;
        public string ComPort { get; set; } = "COM1";
        public int Baudrate { get; set; } = 9600;
        public string HostName { get; set; } = string.Empty;
        public int SockPort { get; set; } = 10008;
        public string LoginUser { get; set; } = string.Empty;
        public string LoginPassword { get; set; } = string.Empty;
        /// <summary>
        /// 改行コード
        /// </summary>
        public Data.NewLineCode NewLine { get; set; } = Data.NewLineCode.NEW_LINE_CRLF;
        /// <summary>
        /// 処理中(WAIT)受信のタイムアウト回数
        /// </summary>
        public int DetectTimeoutWaitCountAscii { get; set; } = Data.DefaultDetectTimeoutWaitCntAscii;

        /// <summary>
        /// COMポートAscii接続の設定
        /// </summary>
        public void SetComAsciiParameter(string port, int baudrate, Data.NewLineCode newLine)
        {
            UseSockPort = false;
            ComPort = port;
            Baudrate = baudrate;
            NewLine = newLine;
        }

        /// <summary>
        /// LAN Ascii接続の設定
        /// </summary>
        public void SetSockAsciiParameter(string host, int port, string user, string pass, Data.NewLineCode newLine)
        {
            UseSockPort = true;
            HostName = host;
            SockPort = port;
            LoginUser = user;
            LoginPassword = pass;
            NewLine = newLine;
        }
    }
}
