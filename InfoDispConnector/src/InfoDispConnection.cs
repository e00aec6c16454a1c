namespace InfoDispConnector
{
    /// <summary>
    /// 情報表示器との接続(LANまたはCOMポートのAsciiコマンド)
    /// </summary>
    public class InfoDispConnection
    {
        /// <summary>
        /// メッセージイベント(各接続クラスのメッセージを中継する)
        /// </summary>
        public event MessageEventHandler MessageEvent = delegate { };
        public delegate void MessageEventHandler(string Msg);
        protected virtual void OnMessage(string strMsg)
        {
            MessageEvent?.Invoke(strMsg);
        }

        private SockPortAscii sockAscii = new SockPortAscii();
        private ComPortAscii comAscii = new ComPortAscii();
        /// <summary>
        /// 接続に使用したパラメータ
        /// </summary>
        private ConnectionParameter param;

        public InfoDispConnection()
        {
            sockAscii.MessageEvent += OnMessage;
            comAscii.MessageEvent += OnMessage;
        }

        /// <summary>
        /// 接続済みか
        /// </summary>
        public bool IsConnect
        {
            get
            {
                if (param == null)
                {
                    return false;
                }
                return (param.UseSockPort ? sockAscii.ConnectState : comAscii.ConnectState)
                    == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
            }
        }

        /// <summary>
        /// 接続する
        /// </summary>
        public bool Connect(ConnectionParameter cp)
        {
            param = cp;
            return Open() == Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
        }

        private Data.CONNECTION_ERROR_STATE Open()
        {
            if (param.UseSockPort)
            {
                sockAscii.AsciiDetectTimeoutWaitCnt = param.DetectTimeoutWaitCountAscii;
                if (string.IsNullOrEmpty(param.LoginUser))
                {
                    // Without a user the display is tried with an empty login, then FormLogin asks.
                    return sockAscii.ConnectAscii(param.HostName, param.SockPort, param.NewLine);
                }
                return sockAscii.ConnectAscii(param.HostName, param.SockPort, param.LoginUser, param.LoginPassword, param.NewLine);
            }
            comAscii.AsciiDetectTimeoutWaitCnt = param.DetectTimeoutWaitCountAscii;
            return comAscii.ConnectAscii(param.ComPort, param.Baudrate, param.NewLine);
        }

        /// <summary>
        /// コマンドを送信し応答を受信する
        /// </summary>
        public AsciiRespData SendRcvAsciiMessage(string cmd)
        {
            if (param != null && param.UseSockPort)
            {
                return sockAscii.SendRcvAsciiMessage(cmd);
            }
            return comAscii.SendRcvAsciiMessage(cmd);
        }

        /// <summary>
        /// 切断する
        /// </summary>
        public void ConnectionClose()
        {
            sockAscii.ConnectionCloseAscii();
            comAscii.ConnectionCloseAscii();
        }

        /// <summary>
        /// 一時切断する(LANは切断し、再接続で接続し直す)
        /// </summary>
        public bool TemporaryConnectionClose()
        {
            if (param == null)
            {
                return false;
            }
            if (param.UseSockPort)
            {
                bool b = IsConnect;
                sockAscii.ConnectionCloseAscii();
                return b;
            }
            return comAscii.TemporaryConnectionCloseAscii(param.ComPort);
        }

        /// <summary>
        /// 一時切断から再接続する
        /// </summary>
        public bool ReconnectFromTemporaryClose()
        {
            if (param == null)
            {
                return false;
            }
            if (param.UseSockPort)
            {
                return !IsConnect && Open() == Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
            }
            return comAscii.ReconnectFromTemporaryCloseAscii(param.ComPort);
        }
    }
}
