/*
 * Maintains one TCP connection to a device that speaks a line-based ASCII protocol, and reports
 * traffic and errors as text through MessageEvent. ConnectAscii moves ConnectState from NONE to
 * CONNECTING to CONNECTED. It opens the socket, logs in through GeneralSockControl, and starts a
 * background task that polls the stream and feeds each byte to the shared CtrlRcvAsciiData. That
 * object raises DataReceiveEvent, which this class forwards as received-message text. The send
 * methods append CR or CRLF, as chosen at connect time, and write ASCII bytes; the
 * send-and-receive methods then block in CtrlRcvAsciiData until a reply arrives or the timeouts
 * pass. ConnectionCloseAscii, or the reader task ending by itself, closes the socket and returns
 * the state to NONE so a new connect can start.
 */
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace InfoDispConnector
{
    /// <summary>
    /// Ascii接続クラス
    /// </summary>
    class SockPortAscii
    {
        #region
        /// <summary>
        /// メッセージイベント
        /// </summary>
        public event MessageEventHandler MessageEvent = delegate {};
        /// <summary>
        /// メッセージイベントハンドラ
        /// </summary>
        /// <param name="Msg"></param>
        public delegate void MessageEventHandler(string Msg);
        /// <summary>
        /// メッセージ
        /// </summary>
        /// <param name="strMsg"></param>
        protected virtual void OnMessage(string strMsg)
        {
            // MessageEvent starts as an empty delegate, so this call still runs when no listener
            // has subscribed.
            MessageEvent?.Invoke(strMsg);
        }
        #endregion

        /// <summary>
        /// フォーム
        /// </summary>
        protected Form frm;
        /// <summary>
        /// Ascii用コントロール
        /// </summary>
        private CtrlRcvAsciiData ctrlAsciiDat = new CtrlRcvAsciiData();
        /// <summary>
        /// コネクション状態
        /// </summary>
        public Data.CONNECTION_STATE ConnectState { get; private set; }
        /// <summary>
        /// TCPクライアント
        /// </summary>
        private TcpClient objSck = null;
        /// <summary>
        /// ネットワークストリーム
        /// </summary>
        private NetworkStream objStream = null;
        /// <summary>
        /// ソケット受信タスク
        /// </summary>
        private Task<SockReceiveTaskResult> SockReceiveTask;
        /// <summary>
        /// ソケット受信タスクの完了時アクション
        /// </summary>
        private Task SockReceiveEndTask;
        /// <summary>
        /// ソケット受信タスクキャンセルソース
        /// </summary>
        private CancellationTokenSource cancelSockReceiveSource;
        /// <summary>
        /// 通常コマンドタイムアウト
        /// </summary>
        public int AsciiNormalTimeOut{ get; set; }
        /// <summary>
        /// ロングコマンドタイムアウト
        /// </summary>
        public int AsciiLongTimeOut { get; set; }
        /// <summary>
        /// 最後のエラーメッセージ
        /// </summary>
        public string LastErrorMessage { get; private set; }
        /// <summary>
        /// 検知用コマンドタイムアウト時間
        /// </summary>
        public int AsciiDetectTimeoutWaitCnt { get; set; } = Data.DefaultDetectTimeoutWaitCntAscii;
        /// <summary>
        /// 改行コード
        /// </summary>
        private Data.NewLineCode newLineType = Data.NewLineCode.NEW_LINE_CRLF;
        /// <summary>
        /// ポート
        /// </summary>
        public string Port { get; private set; }


        #region コンストラクタ・ルーチン
        /// <summary>
        /// コンストラクタ     
        /// </summary>
        public SockPortAscii()
            :this(null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mainFrm"></param>
        public SockPortAscii(Form mainFrm)
        {
            // The form may be null when the parameterless constructor is used; ConnectAscii then
            // shows its login dialog without a UI-thread Invoke.
            frm = mainFrm;
            // Both ConnectAscii overloads proceed only from NONE, so a new instance can connect at
            // once.
            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
            // The timeouts are copied from Data here; a send-and-receive call passing 0 for a
            // timeout falls back to these properties.
            AsciiNormalTimeOut = Data.AsciiNormalTimeOut;
            AsciiLongTimeOut = Data.AsciiLongTimeOut;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~SockPortAscii()
        {
            //----------------------------------
            // 接続済みの場合は切断する
            //----------------------------------
            ConnectionCloseAscii();
        }
        #endregion

        #region スレッドルーチン

        /// <summary>
        /// ソケット受信
        /// </summary>
        private void StartSockReceiveTask()
        {
            //----------------------------
            // スレッド同期用CancelToken
            //----------------------------
            cancelSockReceiveSource = new CancellationTokenSource();
            // The argument carries the client and stream as they are now, so the reader's using
            // blocks dispose exactly these objects.
            SockReceiveTaskArg arg = new SockReceiveTaskArg();
            arg.tc = objSck;
            arg.ns = objStream;

            // データ受信開始
            SockReceiveTask = Task<SockReceiveTaskResult>.Factory.StartNew(SockReceive,
                arg, cancelSockReceiveSource.Token);
            //----------------------------------
            // スレッド完了時アクション
            //----------------------------------
            SockReceiveEndTask = SockReceiveTask.ContinueWith((t) =>
            {
                // 通信断
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                // This continuation runs when the reader returns, whether it was cancelled or a
                // read threw. It clears the connection state and the subscription, so ConnectAscii
                // can run again afterwards.
                ctrlAsciiDat.DataReceiveEvent -= OnAsciiDataReceived;

                // メッセージ
                if (!t.Result.bResult)
                {
                    // A normal end after cancellation is not reported; only an exception message
                    // from the reader reaches MessageEvent.
                    OnMessage(t.Result.strMsg);
                }

                // ソケット close
                objStream.Dispose();
                // Clearing the fields means later sends find no stream, and the next ConnectAscii
                // creates a new client.
                objStream = null;
                objSck.Close();
                objSck = null;

                // タスクキャンセルソースの処分
                cancelSockReceiveSource.Dispose();
                // The loop in SockReceive reads this field, so it is cleared only here, after the
                // loop has finished.
                cancelSockReceiveSource = null;
            });
        }

        /// <summary>
        /// データ受信スレッド
        /// パラメータにTcpClientを使用する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private SockReceiveTaskResult SockReceive(object obj)
        {
            // Runs on a pool thread for the life of the connection and returns once the loop ends
            // or a read throws; the continuation in StartSockReceiveTask consumes the result.
            SockReceiveTaskResult result = new SockReceiveTaskResult();
            // The argument is the SockReceiveTaskArg built in StartSockReceiveTask.
            SockReceiveTaskArg arg = (SockReceiveTaskArg)obj;

            // Any exception, including one from a socket closed underneath the loop, becomes a
            // false result carrying its message rather than a faulted task.
            try
            {
                // パラメータとしてTCPクライアントとネットワークストリームを取得
                using (TcpClient tc = arg.tc)
                using (NetworkStream ns = arg.ns)
                {
                    // キャンセルでなければ処理を継続してスレッド終了指示でループ抜ける
                    while (!cancelSockReceiveSource.IsCancellationRequested)
                    {
                        // データ受信
                        if (ns.DataAvailable == true)
                        {
                            // Bytes are handed over one at a time; framing them into lines and
                            // responses is left to CtrlRcvAsciiData.
                            ctrlAsciiDat.AddRcvData( (byte)ns.ReadByte() );
                        }
                        else
                        {
                            // With nothing to read, the loop sleeps 100 ms. A cancellation is
                            // therefore seen within about one sleep, and the first byte of a reply
                            // can wait up to that long.
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                }

                // 正常
                result.bResult = true;
                // This message is set for a normal end, but the continuation only reports
                // failures, so it does not reach MessageEvent.
                result.strMsg = Data.GetResource("FINISH");   // 終了処理が完了しました。
            }
            catch (Exception e)
            {
                // 異常
                result.bResult = false;
                // Only the exception text is kept; the exception itself does not leave the task.
                result.strMsg = e.Message;
            }
            
            // 結果返却
            return result;
        }
        #endregion

        #region ランドルーチン
        /// <summary>
        /// Asciiデータ受信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="strMsg"></param>
        public void OnAsciiDataReceived(object sender, string strMsg)
        {
            // Subscribed to DataReceiveEvent on each successful connect; it tags the received text
            // with the receive-direction prefix before raising MessageEvent.
            OnMessage(Data.GetResource("COMM_DIRECTION_RCV") + strMsg);
        }

        /// <summary>
        /// Asciiポート検索用接続
        /// </summary>
        /// <param name="Host"></param>
        /// <param name="nPort"></param>
        /// <returns></returns>
        public Data.CONNECTION_ERROR_STATE ConnectAscii(String Host, int nPort, Data.NewLineCode newLine = Data.NewLineCode.NEW_LINE_CRLF)
        {
            //---------------------------------
            // 未接続状態の場合に処理を継続する
            //---------------------------------
            Data.CONNECTION_ERROR_STATE error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
            // A call while CONNECTING or CONNECTED returns ALREADY_OPEN and leaves the current
            // connection as it is.
            if (Data.CONNECTION_STATE.CONNECTION_STATE_NONE == ConnectState)
            {
                //---------------------------
                // 接続中状態にする
                //---------------------------
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTING;

                // SocketConnectの実行
                objSck = new TcpClient();
                // Failures in this try, including a failing second Connect after the login dialog,
                // go to the outer catch. It disposes the stream, closes the client and returns
                // CONNECTION_ERROR_PORT.
                try
                {
                    // The same login helper is used for both attempts in this call.
                    GeneralSockControl objGSC = new GeneralSockControl();
                    // Nagle's algorithm is turned off, so short command lines are sent right away
                    // instead of being held back to be joined with later data.
                    objSck.NoDelay = true;
                    // Connect blocks the calling thread until the host answers or the attempt
                    // fails.
                    objSck.Connect(Host, nPort);
                    // The stream is stored before login, so the cleanup branches can dispose it if
                    // Login throws.
                    objStream = objSck.GetStream();
                    // The first login uses empty credentials; if it throws, the user is asked for
                    // credentials and one more attempt is made.
                    try
                    {
                        // Login works on the TcpClient before the reader task starts, so no login
                        // bytes reach CtrlRcvAsciiData.
                        objGSC.Login(objSck, "", "");
                        // The reader starts before the state becomes CONNECTED, so bytes that
                        // arrive at once are already being read.
                        StartSockReceiveTask();
                        // Each successful connect adds this handler once and the reader's end
                        // removes it once. Unpaired adds would report every received message more
                        // than once.
                        ctrlAsciiDat.DataReceiveEvent += OnAsciiDataReceived;

                        //---------------------------
                        // 接続済み状態にする
                        //---------------------------
                        ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                        // The line ending is stored only after a successful login; a failed
                        // attempt keeps the previous value.
                        newLineType = newLine;
                        // The caller is blocked for 500 ms after the state becomes CONNECTED,
                        // before ConnectAscii returns.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        // The first login's error is passed on to listeners before the dialog
                        // appears.
                        OnMessage(ex.Message);

                        // ストリーム閉じる
                        if (objStream != null)
                        {
                            // The stream and client from the failed attempt are closed before a
                            // new client is made for the retry.
                            objStream.Dispose();
                            objStream = null;
                        }
                        // 接続を閉じる
                        objSck.Close();

                        // 認証要求
                        FormLogin frmLogin = new FormLogin();
                        // Cancel is the starting value, so any outcome other than OK takes the
                        // abort branch.
                        DialogResult dr = DialogResult.Cancel;
                        // With a form, the dialog is shown through Invoke so it runs on the form's
                        // UI thread, with the form as its owner.
                        if (frm != null)
                        {
                            // Invoke waits for the delegate to finish, so dr holds the dialog
                            // result before it is checked below.
                            frm.Invoke((MethodInvoker)delegate ()
                            {
                                // This is modal; the calling thread stays blocked in Invoke until
                                // the user closes the dialog.
                                dr = frmLogin.ShowDialog(frm);
                            });
                        }
                        else
                        {
                            // Without a form, the dialog is shown directly on the calling thread.
                            dr = frmLogin.ShowDialog();
                        }
                        // Only OK leads to a second connection; the entered credentials are read
                        // from the dialog afterwards.
                        if (DialogResult.OK == dr)
                        {
                            // A fresh TcpClient is needed because the earlier one has been closed.
                            objSck = new TcpClient();
                            objSck.NoDelay = true;
                            objSck.Connect(Host, nPort);
                            objStream = objSck.GetStream();
                            try
                            {
                                // If this second login also fails, no further dialog appears; the
                                // method returns CONNECTION_ERROR_PORT.
                                objGSC.Login(objSck, frmLogin.strUserName, frmLogin.strPassWord);
                                StartSockReceiveTask();
                                // Added here as well, so each path that starts a reader pairs it
                                // with exactly one subscription.
                                ctrlAsciiDat.DataReceiveEvent += OnAsciiDataReceived;

                                //---------------------------
                                // 接続済み状態にする
                                //---------------------------
                                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                                // Same ordering as the first attempt: line ending, then the 500 ms
                                // pause.
                                newLineType = newLine;
                                // Blocks the caller as in the first attempt.
                                System.Threading.Thread.Sleep(500);
                            }
                            catch (Exception exe)
                            {
                                //---------------------------
                                // ログイン失敗
                                //---------------------------
                                // ストリーム閉じる
                                if (objStream != null)
                                {
                                    // The reader was not started on this path, so the stream and
                                    // client are closed here, not by the continuation.
                                    objStream.Dispose();
                                    objStream = null;
                                }
                                // 接続を閉じる
                                objSck.Close();
                                // Cleared so the next ConnectAscii works with a new client.
                                objSck = null;
                                // Back to NONE, so the caller may try again.
                                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                                // A failed second login is reported to the caller with the same
                                // code as a failed connect.
                                error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;
                                // LastErrorMessage holds the second login's error, not the first
                                // one's.
                                LastErrorMessage = exe.Message;
                                // The tab and DETECT ERROR prefix mark failures met during
                                // connect.
                                OnMessage(String.Format("\tDETECT ERROR : {0}",exe.Message));
                            }
                        }
                        else
                        {
                            // ログイン中止: the first login's failure is the result.
                            objSck = null;
                            // Without this reset, ConnectState would stay CONNECTING and every
                            // later ConnectAscii call would return ALREADY_OPEN.
                            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                            // Cancelling the dialog returns CONNECTION_ERROR_PORT, the same code
                            // as a network failure.
                            error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;
                            // Unlike the other failure paths, this branch raises no DETECT ERROR
                            // message; the first login's error was already reported above.
                            LastErrorMessage = ex.Message;
                        }
                    }
                }
                catch (Exception ex)
                {
                    //--------------------------------------
                    // 検知コマンドの送受信に失敗したら切断
                    //--------------------------------------
                    // ストリーム閉じる
                    if (objStream != null)
                    {
                        // The stream may be null here when Connect or GetStream threw first.
                        objStream.Dispose();
                        objStream = null;
                    }
                    // 接続を閉じる
                    objSck.Close();
                    // Cleared so the next attempt starts with a new client.
                    objSck = null;

                    //--------------------------
                    // 「未接続」状態にする
                    //--------------------------
                    ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                    // Every failure caught in this call returns CONNECTION_ERROR_PORT; only an
                    // already active state returns ALREADY_OPEN.
                    error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;
                    // LastErrorMessage is set on failure paths only; success leaves the old value.
                    LastErrorMessage = ex.Message;
                    // Listeners receive the same text that is kept in LastErrorMessage.
                    OnMessage(String.Format("\tDETECT ERROR : {0}", ex.Message));
                }
            }
            else
            {
                //------------------
                // エラー復帰
                //------------------
                error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_ALREADY_OPEN;
            }

            // 結果返却
            return error;
        }
        /// <summary>
        /// Ascii接続
        /// </summary>
        /// <param name="Host"></param>
        /// <param name="nPort"></param>
        /// <param name="User"></param>
        /// <param name="Passwd"></param>
        /// <returns></returns>
        public Data.CONNECTION_ERROR_STATE ConnectAscii(string Host, int nPort, string User, string Passwd, Data.NewLineCode newLine = Data.NewLineCode.NEW_LINE_CRLF)
        {
            //---------------------------------
            // 未接続状態の場合に処理を継続する
            //---------------------------------
            Data.CONNECTION_ERROR_STATE error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
            // The same guard as the other overload: only a NONE state starts a connect.
            if (Data.CONNECTION_STATE.CONNECTION_STATE_NONE == ConnectState)
            {
                //---------------------------
                // 接続中状態にする
                //---------------------------
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTING;

                // SocketConnectの実行
                objSck = new TcpClient();
                // Unlike the other overload, a failed login here ends the call; no dialog is shown
                // and no retry is made.
                try
                {
                    // Only this overload copies the detect wait count into the receiver, so a new
                    // AsciiDetectTimeoutWaitCnt takes effect at the next call of this overload.
                    ctrlAsciiDat.DetectTmoWaitCnt = AsciiDetectTimeoutWaitCnt;

                    // The login helper is created inside the try, so a failure in it takes the
                    // outer cleanup path.
                    GeneralSockControl objGSC = new GeneralSockControl();
                    // Nagle's algorithm is off here too, so short command lines go out at once.
                    objSck.NoDelay = true;
                    // Blocks until the connect succeeds or throws into the outer catch.
                    objSck.Connect(Host, nPort);
                    // Stored before login so the login catch can dispose it.
                    objStream = objSck.GetStream();
                    try
                    {
                        // The caller's credentials are used as given.
                        objGSC.Login(objSck, User, Passwd);
                        // As in the other overload, the reader starts before the state becomes
                        // CONNECTED.
                        StartSockReceiveTask();
                        // This subscription pairs with the removal that runs when the reader ends.
                        ctrlAsciiDat.DataReceiveEvent += OnAsciiDataReceived;

                        //---------------------------
                        // 接続済み状態にする
                        //---------------------------
                        ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                        // The line ending stays at its old value unless the login succeeds.
                        newLineType = newLine;
                        // Blocks the caller 500 ms before returning CONNECTION_ERROR_NONE.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        //---------------------------
                        // ログイン失敗
                        //---------------------------
                        // ストリーム閉じる
                        if (objStream != null)
                        {
                            // No reader was started, so this catch closes what Connect opened.
                            objStream.Dispose();
                            objStream = null;
                        }
                        // 接続を閉じる
                        objSck.Close();
                        // NONE lets the caller retry with other credentials.
                        ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                        // A rejected login and an unreachable host return the same code here;
                        // LastErrorMessage holds the text that tells them apart.
                        error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;
                        // The exception text is kept for callers that only look at the returned
                        // code.
                        LastErrorMessage = ex.Message;
                        // Listeners also receive the failure, prefixed as a detect error.
                        OnMessage(String.Format("\tDETECT ERROR : {0}", ex.Message));
                    }
                }
                catch (Exception ex)
                {
                    //--------------------------------------
                    // 検知コマンドの送受信に失敗したら切断
                    //--------------------------------------
                    // ストリーム閉じる
                    if (objStream != null)
                    {
                        // Null when the failure came before GetStream.
                        objStream.Dispose();
                        objStream = null;
                    }
                    // 接続を閉じる
                    objSck.Close();
                    // The client is cleared so no later method uses a closed socket.
                    objSck = null;

                    //--------------------------
                    // 「未接続」状態にする
                    //--------------------------
                    ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                    // Every failure caught here returns the same code; the exception text in
                    // LastErrorMessage tells the causes apart.
                    error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT;
                    // The message is kept for callers that only inspect the returned code.
                    LastErrorMessage = ex.Message;
                    // Listeners receive the same text with the DETECT ERROR prefix.
                    OnMessage(String.Format("\tDETECT ERROR : {0}", ex.Message));
                }
            }
            else
            {
                //------------------
                // エラー復帰
                //------------------
                error = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_ALREADY_OPEN;
            }

            // 結果返却
            return error;
        }

        /// <summary>
        /// Ascii切断
        /// </summary>
        public void ConnectionCloseAscii()
        {
            //------------------------
            // 接続済み状態の場合
            //------------------------
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                // The state becomes NONE before the reader is stopped, so sends issued during
                // shutdown get the not-connected error instead of writing to a closing stream.
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;

                //
                // 受信スレッドを終了に移行させて終了するまで待つ
                //
                if (null != cancelSockReceiveSource)
                {
                    // キャンセル指示
                    cancelSockReceiveSource.Cancel();
                    // 完了待ち (the reader and its closing work, so a reconnect finds them done)
                    SockReceiveEndTask.Wait();
                    // The continuation has already removed the handler; removing a handler that is
                    // not subscribed has no effect, so the handler ends up unsubscribed either
                    // way.
                    ctrlAsciiDat.DataReceiveEvent -= OnAsciiDataReceived;
                }

                // ※ストリームと接続はデータ受信スレッドの完了時アクションで閉じている
            }
        }

        #endregion

        #region データ通信
        #region ソケット制御
        /// <summary>
        /// Every send passes through here. A write error is reported, stored in LastErrorMessage,
        /// and closes the connection instead of reaching the caller.
        /// </summary>
        private void SockWrite(byte[] buffer, int offset, int size)
        {
            // The stream can only be non-null here if the caller checked for CONNECTED first.
            try
            {
                // The write blocks until the bytes are handed to the socket.
                objStream.Write(buffer, offset, size);
            }
            catch (Exception e)
            {
                // The error is reported before the close, so listeners see the cause before the
                // state changes.
                OnMessage(e.Message);
                LastErrorMessage = e.Message;
                // This waits for the reader and its continuation, so it returns with the socket
                // closed and the state NONE.
                ConnectionCloseAscii();
            }
        }
        #endregion

        #region Ascii
        /// <summary>
        /// Asciiメッセージ送信(通常コマンド)
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private bool SendAsciiMessageNrm(string cmd)
        {
            // False only when the state is not CONNECTED.
            bool sts = false;
            //---------------------- 
            // 接続済み状態の場合
            //----------------------
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                // The command is reported before it is written, without the line ending.
                OnMessage(Data.GetResource("COMM_DIRECTION_SEND") + cmd);
                // The terminator is added to a copy, so the reported text and the caller's string
                // stay unchanged.
                string  tmpCmd;
                tmpCmd = cmd;
                // Only NEW_LINE_CR sends a bare CR; every other NewLineCode sends CRLF. For
                // example, "RD" is sent as the four bytes R, D, CR, LF under the default setting.
                if (newLineType == Data.NewLineCode.NEW_LINE_CR)
                {
                    tmpCmd += "\r";
                }
                else
                {
                    tmpCmd += "\r\n";
                }
                // ASCII encoding replaces characters outside 0 to 127 with '?', so non-ASCII text
                // is not sent as typed.
                byte[] buffer = Encoding.ASCII.GetBytes(tmpCmd);
                // If the write fails, SockWrite reports it and closes the connection; this method
                // still goes on to return true.
                SockWrite(buffer, 0, buffer.Length);
                // True means the write was issued; a failed write shows up in LastErrorMessage and
                // ConnectState, not here.
                sts = true;
            }
            else
            {
                // The not-connected text is reported and also stored as the last error.
                OnMessage(Data.GetResource("ERROR_NOT_CONNECTED"));
                // The same resource text goes to LastErrorMessage for the caller.
                LastErrorMessage = Data.GetResource("ERROR_NOT_CONNECTED");
            }
            // Returned to SendAsciiMessage and to the send-and-receive wrapper.
            return sts;
        }
        /// <summary>
        /// Asciiメッセージ送受信(通常コマンド)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmo">タイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageNrm(string cmd, int tmo = 0)
        {
            // Passing 0 as the long timeout makes the worker below use AsciiLongTimeOut.
            return SendRcvAsciiMessageNrm(cmd, tmo, 0);
        }
        /// <summary>
        /// Asciiメッセージ送受信(通常コマンド)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmoNrm">通常タイムアウト値[msec]</param>
        /// <param name="tmoLng">ロングタイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageNrm(string cmd, int tmoNrm, int tmoLng)
        {
            // Stays null when the command could not be sent because the state was not CONNECTED.
            AsciiRespData rspData=null;
            // A value of 0 selects the property default. For example, (cmd, 0, 0) waits with
            // AsciiNormalTimeOut and AsciiLongTimeOut, while (cmd, 3000, 0) keeps 3000 and uses
            // the default long timeout.
            tmoNrm = (tmoNrm==0)? AsciiNormalTimeOut : tmoNrm;
            // The same fallback applies to the long timeout on its own.
            tmoLng = (tmoLng==0)? AsciiLongTimeOut : tmoLng;

            // The clear runs before the send, so a reply that arrives quickly is not removed by
            // it.
            ctrlAsciiDat.ClearRcvData();
            // Waiting only happens if the command was written while connected.
            if (SendAsciiMessageNrm(cmd))
            {
                // This blocks the calling thread inside CtrlRcvAsciiData until its wait ends; the
                // reader task supplies the bytes during the wait.
                rspData = ctrlAsciiDat.waitRcvData(false, tmoNrm, tmoLng);
            }
            // Null when sending was skipped; otherwise whatever waitRcvData returned.
            return rspData;
        }
        /// <summary>
        /// Asciiメッセージ送信(基本コマンド)
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool SendAsciiMessage(string cmd)
        {
            //----------------------------
            // 拡張コマンド？
            //----------------------------
            if (Data.IsAsciiCommandEx(cmd))
            {
                // Commands that Data.IsAsciiCommandEx recognizes take the extended path, which
                // reports the send after the write instead of before it.
                return SendAsciiMessageEx(cmd);
            }
            else
            {
                // All other commands use the normal path.
                return SendAsciiMessageNrm(cmd);
            }
        }
        /// <summary>
        /// Asciiメッセージ送受信(基本コマンド)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmo">タイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessage(string cmd, int tmo = 0)
        {
            // Passing 0 as the long timeout makes the worker below use the default.
            return SendRcvAsciiMessage(cmd, tmo, 0);
        }
        /// <summary>
        /// Asciiメッセージ送受信(基本コマンド)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmoNrm">通常タイムアウト値[msec]</param>
        /// <param name="tmoLng">ロングタイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessage(string cmd, int tmoNrm, int tmoLng)
        {
            //----------------------------
            // 拡張コマンド？
            //----------------------------
            if (Data.IsAsciiCommandEx(cmd))
            {
                // Both paths apply the same zero-means-default timeout rule.
                return SendRcvAsciiMessageEx(cmd, tmoNrm, tmoLng);
            }
            else
            {
                // Only the normal path clears received data before sending.
                return SendRcvAsciiMessageNrm(cmd, tmoNrm, tmoLng);
            }
        }
        /// <summary>
        /// Asciiメッセージ送信(拡張コマンド)
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool SendAsciiMessageEx(string cmd)
        {
            // Like the normal path, this returns false only when not CONNECTED.
            bool sts = false;
            //---------------------- 
            // 接続済み状態の場合
            //----------------------
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                // The line ending is built the same way as in SendAsciiMessageNrm, from the
                // setting chosen at connect time.
                string tmpCmd;
                tmpCmd = cmd;
                // Only NEW_LINE_CR sends a bare CR; every other NewLineCode sends CRLF.
                if (newLineType == Data.NewLineCode.NEW_LINE_CR)
                {
                    // A bare CR is appended when that line ending was chosen at connect time.
                    tmpCmd += "\r";
                }
                else
                {
                    // CRLF is appended for every other NewLineCode.
                    tmpCmd += "\r\n";
                }
                // Characters outside the ASCII range are encoded as '?'.
                byte[] buffer = Encoding.ASCII.GetBytes(tmpCmd);
                // Failures are handled inside SockWrite; the result below is still true.
                SockWrite(buffer, 0, buffer.Length);
                // Unlike the normal path, this is reported after the write, so a write error
                // message comes before the echo of the command.
                OnMessage(Data.GetResource("COMM_DIRECTION_SEND") + cmd);
                // True means the write was issued; it does not show that the write succeeded.
                sts = true;
            }
            else
            {
                // The not-connected text is reported and also stored as the last error.
                OnMessage(Data.GetResource("ERROR_NOT_CONNECTED"));
                // The same resource text goes to LastErrorMessage for the caller.
                LastErrorMessage = Data.GetResource("ERROR_NOT_CONNECTED");
            }
            // Returned to SendAsciiMessage or to the extended send-and-receive wrappers.
            return sts;
        }
        /// <summary>
        /// Asciiメッセージ送信(拡張コマンド)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="resp"></param>
        /// <param name="proc"></param>
        /// <param name="cmd"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool SendAsciiMessageEx(string id, string resp, string proc, string cmd, string param)
        {
            //----------------------
            // 拡張コマンドを作成する
            //----------------------
            // The five fields are combined by AsciiExtCmdData into one line, which is sent like
            // any other extended command.
            return SendAsciiMessageEx(new AsciiExtCmdData(id, resp, proc, cmd, param).getSendData());
        }

        /// <summary>
        /// Asciiメッセージ送受信(拡張コマンド)
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="resp">成功/失敗</param>
        /// <param name="proc">処理結果</param>
        /// <param name="cmd">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <param name="tmo">タイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageEx(string id, string resp, string proc, string cmd, string param, int tmo = 0)
        {
            // Passing 0 as the long timeout makes the worker use AsciiLongTimeOut.
            return SendRcvAsciiMessageEx(id, resp, proc, cmd, param, tmo, 0);
        }
        /// <summary>
        /// Asciiメッセージ送受信(拡張コマンド)
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="resp">成功/失敗</param>
        /// <param name="proc">処理結果</param>
        /// <param name="cmd">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <param name="tmoNrm">通常タイムアウト値[msec]</param>
        /// <param name="tmoLng">ロングタイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageEx(string id, string resp, string proc, string cmd, string param, int tmoNrm, int tmoLng)
        {
            // Stays null when the extended command could not be sent.
            AsciiRespData rspData = null;
            // No ClearRcvData call is made on this path before sending, unlike
            // SendRcvAsciiMessageNrm.
            if (SendAsciiMessageEx(id, resp, proc, cmd, param))
            {
                // The defaults are applied only after a successful send; the result is the same as
                // resolving them first.
                tmoNrm = (tmoNrm == 0) ? AsciiNormalTimeOut : tmoNrm;
                tmoLng = (tmoLng == 0) ? AsciiLongTimeOut : tmoLng;

                // Extended replies are awaited through waitRcvDataEx, which blocks the caller
                // while the reader task supplies bytes.
                rspData = ctrlAsciiDat.waitRcvDataEx(tmoNrm, tmoLng);
            }
            // Null when sending was skipped; otherwise the result of waitRcvDataEx.
            return rspData;
        }
        /// <summary>
        /// Asciiメッセージ送受信(拡張コマンド)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmo">タイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageEx(string cmd, int tmo = 0)
        {
            // Passing 0 as the long timeout makes the worker below use the default.
            return SendRcvAsciiMessageEx(cmd, tmo, 0);
        }
        /// <summary>
        /// Asciiメッセージ送受信(拡張コマンド) 
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="tmoNrm">通常タイムアウト値[msec]</param>
        /// <param name="tmoLng">ロングタイムアウト値[msec]</param>
        /// <returns>受信データオブジェクト</returns>
        public AsciiRespData SendRcvAsciiMessageEx(string cmd, int tmoNrm, int tmoLng)
        {
            // Stays null when sending was skipped.
            AsciiRespData rspData = null;
            // Sends the already built command text; nothing is cleared before the send on this
            // path.
            if (SendAsciiMessageEx(cmd))
            {
                // A value of 0 selects the property default. For example, tmoNrm 0 becomes
                // AsciiNormalTimeOut, while tmoNrm 5000 stays 5000.
                tmoNrm = (tmoNrm == 0) ? AsciiNormalTimeOut : tmoNrm;
                // The long timeout falls back the same way.
                tmoLng = (tmoLng == 0) ? AsciiLongTimeOut : tmoLng;

                // Blocks until waitRcvDataEx returns, using the timeouts resolved above.
                rspData = ctrlAsciiDat.waitRcvDataEx(tmoNrm, tmoLng);
            }
            // Null when not connected, otherwise the result of waitRcvDataEx.
            return rspData;
        }
        #endregion
        #endregion

    }
}
