using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace InfoDispConnector
{
    /// <summary>
    /// COMポートAscii接続クラス
    /// </summary>
    class ComPortAscii
    {
        private SerialPort sp = new SerialPort();

        private CtrlRcvAsciiData ctrlAsciiDat = new CtrlRcvAsciiData();

        /// <summary>
        /// 受信タスク
        /// </summary>
        private Task rcvTask;
        /// <summary>
        /// 受信タスクキャンセルソース
        /// </summary>
        private CancellationTokenSource cancelRcvSource;
        /// <summary>
        /// 改行コード
        /// </summary>
        private Data.NewLineCode newLineType = Data.NewLineCode.NEW_LINE_CRLF;

        /// <summary>
        /// 接続制御のための状態遷移
        /// </summary>
        public Data.CONNECTION_STATE ConnectState { get; private set; }
        /// <summary>
        /// 最終エラーメッセージ
        /// </summary>
        public string LastErrorMessage { get; private set; }
        /// <summary>
        /// 検知用コマンドタイムアウト回数
        /// </summary>
        public int AsciiDetectTimeoutWaitCnt
        {
            get { return ctrlAsciiDat.DetectTmoWaitCnt; }
            set { ctrlAsciiDat.DetectTmoWaitCnt = value; }
        }

        public event MessageEventHandler MessageEvent
                                   = new MessageEventHandler(delegate(string msg) { });
        public delegate void MessageEventHandler(string Msg);
        protected virtual void OnMessage(string strMsg)
        {
            if (MessageEvent != null)
                MessageEvent(strMsg);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ComPortAscii()
        {
            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
        }
        ~ComPortAscii()
        {
            ConnectionCloseAscii();
        }

        /// <summary>
        /// 受信タスク開始
        /// The port is polled, as SockPortAscii polls its stream, so a cancel is seen within
        /// one pause.
        /// </summary>
        private void StartReceiveTask()
        {
            cancelRcvSource = new CancellationTokenSource();
            CancellationToken token = cancelRcvSource.Token;
            rcvTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        if (sp.BytesToRead > 0)
                        {
                            ctrlAsciiDat.AddRcvData((byte)sp.ReadByte());
                        }
                        else
                        {
                            Thread.Sleep(10);
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnMessage(ex.Message);
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 受信タスク停止
        /// </summary>
        private void StopReceiveTask()
        {
            if (null != cancelRcvSource)
            {
                cancelRcvSource.Cancel();
                rcvTask.Wait();
                cancelRcvSource.Dispose();
                cancelRcvSource = null;
            }
        }

        /// <summary>
        /// Ascii受信
        /// </summary>
        public void OnAsciiDataReceived(object sender, string strMsg)
        {
            OnMessage(Data.GetResource("COMM_DIRECTION_RCV") + strMsg);
        }

        /// <summary>
        /// 指定のポートをオープンし接続準備を行う
        /// </summary>
        public Data.CONNECTION_ERROR_STATE ConnectAscii(string ComPort, int nBaudRate, Data.NewLineCode newLine = Data.NewLineCode.NEW_LINE_CRLF)
        {
            Data.CONNECTION_ERROR_STATE r = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_NONE) // 未接続状態のみ受付
            {
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTING;
                sp.Parity = Parity.None;
                sp.StopBits = StopBits.One;
                sp.DataBits = 8;
                sp.PortName = ComPort;
                try
                {
                    sp.BaudRate = nBaudRate;
                    sp.Open();
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    StartReceiveTask();
                    ctrlAsciiDat.DataReceiveEvent += OnAsciiDataReceived;
                    newLineType = newLine;
                    ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                }
                catch (Exception e)
                {
                    LastErrorMessage = e.Message;

                    OnMessage(string.Format("\tDETECT ERROR : {0}", e.Message));
                    // ポートオープンエラー
                    r = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;

                    // 接続失敗はクローズ
                    sp.Close();
                    ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                }

                return r;
            }
            else
                return Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_ALREADY_OPEN;
        }

        /// <summary>
        /// 接続離脱一時クローズ
        /// </summary>
        /// <returns>成功true、失敗false</returns>
        public bool TemporaryConnectionCloseAscii(string PortName)
        {
            bool b = false;

            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED && sp.IsOpen && sp.PortName == PortName)
            {
                StopReceiveTask();
                try
                {
                    sp.Close();
                }
                catch (System.IO.IOException e)
                {
                    Console.WriteLine(e.Message);
                }
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE;
                b = true;
            }

            return b;
        }

        /// <summary>
        /// 再接続離脱
        /// 指定COMポートへの再オープン
        /// </summary>
        public bool ReconnectFromTemporaryCloseAscii(string PortName)
        {
            bool b = false;
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE && sp.PortName == PortName)
            {
                // As in ComPortBinary, the reopen runs on a worker thread; ConnectState becomes
                // CONNECTED only after Open succeeds.
                Task.Run(() =>
                {
                    try
                    {
                        Console.WriteLine("Start Reconnect");
                        sp.Open();
                        // A close made while the port was reopening stands: the port is shut again.
                        if (ConnectState != Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE)
                        {
                            sp.Close();
                            return;
                        }
                        StartReceiveTask();
                        Console.WriteLine("End Reconnect");
                        ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                });
                b = true;
            }
            return b;
        }

        /// <summary>
        /// ポートをクローズする
        /// </summary>
        public void ConnectionCloseAscii()
        {
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                StopReceiveTask();
                if (sp.IsOpen == true)
                {
                    sp.Close();
                }
                ctrlAsciiDat.DataReceiveEvent -= OnAsciiDataReceived;
            }
            else if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE)
            {
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                ctrlAsciiDat.DataReceiveEvent -= OnAsciiDataReceived;
            }
        }

        /// <summary>
        /// Asciiメッセージ送受信
        /// 拡張コマンドは拡張フレームとして受信を待つ
        /// </summary>
        public AsciiRespData SendRcvAsciiMessage(string cmd, int tmo = 0)
        {
            AsciiRespData rspData = null;
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                bool bEx = Data.IsAsciiCommandEx(cmd);
                if (!bEx)
                {
                    ctrlAsciiDat.ClearRcvData();
                }
                // Logged before the write, as SockPortAscii does, so nothing delays the wait
                // that follows the write.
                OnMessage(Data.GetResource("COMM_DIRECTION_SEND") + cmd);
                string tmpCmd = cmd + ((newLineType == Data.NewLineCode.NEW_LINE_CR) ? "\r" : "\r\n");
                byte[] buffer = Encoding.ASCII.GetBytes(tmpCmd);
                try
                {
                    sp.Write(buffer, 0, buffer.Length);
                }
                catch (Exception e)
                {
                    OnMessage(e.Message);
                    LastErrorMessage = e.Message;
                    return null;
                }
                int tmoNrm = (tmo == 0) ? Data.AsciiNormalTimeOut : tmo;
                rspData = bEx ? ctrlAsciiDat.waitRcvDataEx(tmoNrm, Data.AsciiLongTimeOut)
                              : ctrlAsciiDat.waitRcvData(false, tmoNrm, Data.AsciiLongTimeOut);
            }
            else
            {
                OnMessage(Data.GetResource("ERROR_NOT_CONNECTED"));
                LastErrorMessage = Data.GetResource("ERROR_NOT_CONNECTED");
            }
            return rspData;
        }
    }
}
