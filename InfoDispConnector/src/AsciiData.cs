/*
 * Builds and parses the text-mode frames and collects the response lines for a caller that is
 * waiting. AsciiExtCmdData formats an outgoing extended frame with a two's-complement checksum,
 * and AsciiExtRcvCmdData splits an incoming frame and checks that checksum. CtrlRcvAsciiData turns
 * received bytes into CR-terminated lines on the receive side. While a waitRcvData or
 * waitRcvDataEx call is active, each line is handed to that call through the _strRcvData slot;
 * otherwise the line goes straight to DataReceiveEvent. The waiting call feeds each line into an
 * AsciiRespData, whose flags decide whether it keeps waiting and what it reports.
 */
namespace InfoDispConnector
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// Holds one received extended frame, filled only by the constructor. If the frame does not
    /// match the pattern, the fields keep their empty defaults. On a sum error they are filled, but
    /// SUM_ERROR is set.
    /// </summary>
    public class AsciiExtRcvCmdData
    {
        #region プライベート変数

        private string _strId = "";
        private string _strStatus = "";
        private string _strCmd = "";
        private string _strParam = "";
        private bool _bSumError = false;
        private bool _bFrmtError = false;

        #endregion

        #region 返却コマンドフレームプロパティーの取得

        /// <summary>
        /// 識別コードを取得する
        /// </summary>
        public string ID
        {
            get
            {
                return _strId;
            }
        }

        /// <summary>
        /// ステータスを取得する
        /// </summary>
        public string STATUS
        {
            get
            {
                return _strStatus;
            }
        }

        /// <summary>
        /// コマンドを取得する
        /// </summary>
        public string COMMAND
        {
            get
            {
                return _strCmd;
            }
        }

        /// <summary>
        /// パラメータを取得する
        /// </summary>
        public string PARAM
        {
            get
            {
                return _strParam;
            }
        }

        /// <summary>
        /// サムエラーを取得する
        /// </summary>
        public bool SUM_ERROR
        {
            get
            {
                return _bSumError;
            }
        }

        /// <summary>
        /// フォーマットエラーを取得する
        /// </summary>
        public bool FRMT_ERROR
        {
            get
            {
                return _bFrmtError;
            }
        }
        #endregion 返却コマンドフレームプロパティーの取得

        #region コンストラクタ

        /// <summary>
        /// 受診したコマンドフレームを分解し、各メンバーを設定します。
        /// フレームが正しくない場合、正常に分解できない場合は、
        /// フォーマットエラーまたは、サムエラーが設定されます。
        /// </summary>
        /// <param name="strRcv">受信したコマンドフレーム</param>
        public AsciiExtRcvCmdData(string strRcv)
        {
            // フレーム構成
            // +(ID),(Status),[Command],[Param],[CS]
            const string FRAME_STRING = @"^[+](?<id>\d{1,3}|X|x),(?<status>[a-z0-9]+),(?<command>[A-Za-z0-9*]+)(?<!\\),(?<param>[!-~]+)(?<!\\),(?<cs>[A-Fa-f0-9]{2}|X{1,2}|x{1,2})$";
            // IgnoreCase widens the lowercase status class and the X placeholders to either case.
            // The (?<!\\) lookbehinds reject a command or param that ends in a backslash right
            // before its comma. Param is greedy and allows commas, so the last comma before the
            // checksum ends it: "+1,ok,CMD,a,b,3F" gives param "a,b" and cs "3F".
            Regex rx = new Regex(FRAME_STRING, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (rx.IsMatch(strRcv))
            {
                MatchCollection matches = rx.Matches(strRcv);
                _strId = matches[0].Groups[@"id"].Value;
                _strStatus = matches[0].Groups[@"status"].Value;
                _strCmd = matches[0].Groups[@"command"].Value;
                _strParam = matches[0].Groups[@"param"].Value;
                string strCs = matches[0].Groups[@"cs"].Value;
                byte byRcvSum;
                // The checksum field is read as hex. Placeholders such as "XX" do not parse, so
                // TryParse leaves byRcvSum at 0 and the frame passes without a sum check.
                if (Byte.TryParse(strCs, System.Globalization.NumberStyles.HexNumber, null, out byRcvSum))
                {
                    byte[] byBufCmd = System.Text.Encoding.ASCII.GetBytes(strRcv);
                    // Adds every byte before the checksum digits, including the comma just before
                    // them, onto the received checksum. A sender that uses the two's complement,
                    // as getSendData does, makes the total wrap to 0. Example: bytes summing to
                    // 0x13C leave 0x3C, the checksum is "C4", and 0x3C + 0xC4 = 0x100, which wraps
                    // to 0 in a byte.
                    for (int i = 0; i < (strRcv.Length - strCs.Length); i++)
                    {
                        byRcvSum += byBufCmd[i];
                    }
                }
                // A nonzero remainder sets SUM_ERROR, while ID, STATUS, COMMAND and PARAM keep the
                // values already parsed.
                if (byRcvSum != 0)
                {
                    _bSumError = true;
                    return ;
                }
                return;
            }

            // Reached only when the whole line fails the pattern; the parsed fields stay as empty
            // strings.
            _bFrmtError = true;
            return ;
        }
        #endregion コンストラクタ
    }
    /// <summary>
    /// Builds one outgoing extended frame from five parts. The values are stored as given, without
    /// checks, and become text only in getSendData.
    /// </summary>
    internal class AsciiExtCmdData
    {
        #region プライベート変数

        private string _strId = "";
        /// <summary>
        /// 処理方法 "@":返答あり　"!":返答無し "?":Monitor mode
        /// </summary>
	    private string _strProc = "";
        /// <summary>
        /// 応答方法　"R"：ReturnOK/NG　"Q":複数回応答可
        /// </summary>
	    private string _strResp = "";
        private string _strCmd = "";
        private string _strParam = "";
        #endregion

        #region プロパティー
        /// <summary>
        /// 識別コードプロパティーを取得する
        /// </summary>
        public string ID
        {
            get { return _strId; }
        }
        /// <summary>
        /// コマンドプロパティーを取得する
        /// </summary>
        public string COMMAND
        {
            get { return _strCmd; }
        }
        /// <summary>
        /// パラメータプロパティーを取得する
        /// </summary>
        public string PARAM
        {
            get { return _strParam; }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// 使用しない
        /// </summary>
        public AsciiExtCmdData()
        {
        }

        /// <summary>
        /// The parameters come in the order ID, Resp, Proc, Cmd, Param, which is also the order of
        /// the fields in the frame.
        /// </summary>
        public AsciiExtCmdData(string ID, string Resp, string Proc, string Cmd, string Param)
        {
            _strId = ID;
            _strProc = Proc;
            _strResp = Resp;
            _strCmd = Cmd;
            _strParam = Param;
        }

        #endregion

        #region メソッド
        /// <summary>
        /// 設定したコマンドからフレームを取得する
        /// 構成 +(ID),(Resp),(Proc),[Command],[Param],[CS]
        /// </summary>
        /// <returns></returns>
        public string getSendData()
        {
            // The trailing comma is part of the summed text. This matches the receiver, whose sum
            // stops just before the checksum digits and so covers the same bytes.
            string strSendPacket = "+" + _strId + "," + _strResp + "," + _strProc + "," + _strCmd + "," + _strParam + ",";

            byte[] byBufPacket = System.Text.Encoding.ASCII.GetBytes(strSendPacket);
            //SUM値を計算
            byte bySum = 0;
            foreach (byte byCmdPart in byBufPacket)
            {
                bySum += byCmdPart;
            }
            //サム値の２の補数
            bySum = (byte)(~bySum + 1);
            strSendPacket += string.Format("{0:X2}", bySum);

            return strSendPacket;
        }
        #endregion

        /// <summary>
        /// パケットデータを作成
        /// </summary>
        /// <param name="id">割り当てコード</param>
        /// <param name="Resp">応答方法</param>
        /// <param name="Proc">処理方法</param>
        /// <param name="cmd">コマンド</param>
        /// <param name="param">パラメータ</param>
        /// <returns>AsciiFrame</returns>
        public static string CreateAsciiMessageEx(string id, string resp, string proc, string cmd, string param)
        {
            // Builds a one-off instance only to return its frame text.
            return new AsciiExtCmdData(id, resp, proc, cmd, param).getSendData();
        }
    }

    /// <summary>
    /// テキストコマンドモードのレスポンスデータを扱う
    /// </summary>
    public class AsciiRespData
    {
        #region 内部パブリック変数

        /// <summary>
        /// タイムアウトで受信したとき
        /// </summary>
        public bool IsDetectTimeout { get; set; }
        /// <summary>
        /// エラー状態を受信したとき
        /// </summary>
        public bool IsDetectERR { get; private set; }
        /// <summary>
        /// 未設定を受信したとき
        /// </summary>
        public bool IsDetectUnselected { get; private set; }
        /// <summary>
        /// ロック状態を受信したとき
        /// </summary>
        public bool IsDetectLocked { get; private set; }
        /// <summary>
        /// 正常応答を受信したとき
        /// </summary>
        public bool IsDetectOK { get; private set; }
        /// <summary>
        /// 処理中の受信を受けたか
        /// </summary>
        public bool IsDetectLastLineWait { get; private set; }
        /// <summary>
        /// 最終行受信が拡張フレーム形式でフォーマットエラーだった
        /// </summary>
        public bool IsDetectExtLastLineFormatError { get; private set; }
        /// <summary>
        /// 最終行受信が拡張フレーム形式でSUMエラーだった
        /// </summary>
        public bool IsDetectExtLastLineSumError { get; private set; }
        /// <summary>
        /// 処理中受信したときのタイムアウト待ち時間（タイムアウト以上のときはタイムアウトエラー）
        /// </summary>
        public int DetectTimeoutWaitCount { get; set; } = Data.DefaultDetectTimeoutWaitCntAscii;
        /// <summary>
        /// WAIT受信回数
        /// </summary>
        public int DetectWaitCnt { get; private set; }
        #endregion

        #region メンバー変数の定義
        /// <summary>
        /// 拡張モード最終行受信が次行続く
        /// </summary>
        public bool IsDetectExtLastLineNext { get; private set; }
        #endregion

        /// <summary>
        /// 受信したデータの各行を保存する
        /// </summary>
        public List<string> LineDatas { get; private set; }

        /// <summary>
        /// 受信したデータ（ID部分なし）の各行を保存する
        /// </summary>
        public List<string> LineDatasWithoutID { get; private set; }

        /// <summary>
        /// 拡張の受信したデータ受信データ（ID部分なし）の各行を保存する
        /// </summary>
        public List<AsciiExtRcvCmdData> ExtLineDatas { get; private set; }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AsciiRespData()
        {
            // The lists start empty, so LastLine, LastLineWithoutID and LastLineExt return their
            // empty values until a line is added.
            LineDatas = new List<string>();
            LineDatasWithoutID = new List<string>();
            ExtLineDatas = new List<AsciiExtRcvCmdData>();

            this.DetectWaitCnt = 0;

            this.IsDetectTimeout = false;
            this.IsDetectOK = false;
            this.IsDetectERR = false;
            this.IsDetectUnselected = false;
            this.IsDetectLocked = false;
            this.IsDetectLastLineWait = false;
        }

        /// <summary>
        /// オーバーロードしたコンストラクタ(処理中の受信を受けたときのタイムアウト)
        /// </summary>
        /// <param name="detectTmoWaitCnt">処理中の受信を受けたときのタイムアウト</param>
        public AsciiRespData(int detectTmoWaitCnt) : this()
        {
            // Replaces the default WAIT limit that this() left in place. AddReceiveLineData then
            // flags a timeout after this many WAIT lines.
            this.DetectTimeoutWaitCount = detectTmoWaitCnt;
        }
        #endregion

        #region パブリック メソッド
        /// <summary>
        ///  受けとったデータを情報表示器のデータプロパティに追加する。
        ///  ステータスコード (* は任意の１文文字を示す)
        ///     OK      R Q
        ///     WAIT    R*
        ///     L0000   R Q
        ///     U0000    
        ///     ERR
        ///     UNSELECTED
        ///     LOCKED
        /// </summary>
        /// <param name="Line">受けたデータ</param>
        public void AddReceiveLineData(string Line)
        {
            // ラインデータ追加
            LineDatas.Add(Line);
            //　idを削除する
            Regex rex = new Regex(@"\s[0-9]{3}$");
            // Removes trailing whitespace followed by exactly three digits, so "OK 012" is stored
            // as "OK". A line without such a suffix is kept unchanged.
            string strLineWithoutID = rex.Replace(Line, "");
            LineDatasWithoutID.Add(strLineWithoutID);

            // Each status test is an ordinal, case-sensitive equality with the stripped line, so
            // "ok" or "OK extra" matches nothing.
            if (string.Compare(strLineWithoutID, @"WAIT", StringComparison.Ordinal) == 0)
            {
                // IsDetectLastLineWait reflects only the latest line, while DetectWaitCnt adds up
                // over the whole response. Example: with a limit of 3, the third WAIT sets
                // IsDetectTimeout.
                this.IsDetectLastLineWait = true;
                this.DetectWaitCnt++;
                if (this.DetectWaitCnt >= this.DetectTimeoutWaitCount)
                {
                    this.IsDetectTimeout = true;
                }
            }
            else
            {
                this.IsDetectLastLineWait = false;
            }
            // Unlike the WAIT flag, the OK, ERR, UNSELECTED and LOCKED flags are only ever set
            // here and never cleared. One such line therefore marks the whole response even when
            // other lines follow it.
            if (string.Compare(strLineWithoutID, @"OK", StringComparison.Ordinal) == 0)
            {
                this.IsDetectOK = true;
            }
            if (string.Compare(strLineWithoutID, @"ERR", StringComparison.Ordinal) == 0)
            {
                this.IsDetectERR = true;
            }
            if (string.Compare(strLineWithoutID, @"UNSELECTED", StringComparison.Ordinal) == 0)
            {   // 「UNSELECTED」だったら
                this.IsDetectUnselected = true;	// 接続失敗!
            }
            if (string.Compare(strLineWithoutID, @"LOCKED", StringComparison.Ordinal) == 0)
            {   // 「LOCKED」だったら
                this.IsDetectLocked = true;	// 接続失敗!
            }
        }

        /// <summary>
        ///  受けとったデータを情報表示器のデータプロパティに追加する。
        /// </summary>
        /// <param name="Line">受けたデータ</param>
        public void AddReceiveExtLineData(string Line)
        {
            // ラインデータ追加
            this.LineDatas.Add(Line);
            // Each line is parsed as an extended frame. LineDatasWithoutID is not touched here, so
            // LastLineWithoutID and CompareLastLineResponse do not see extended lines.
            AsciiExtRcvCmdData extRcvFrame = new AsciiExtRcvCmdData(Line);
            this.ExtLineDatas.Add(extRcvFrame);

            // フォーマットエラー・サムエラー
            this.IsDetectExtLastLineFormatError = extRcvFrame.FRMT_ERROR;
            // Both error flags describe only the latest line, and each call overwrites them.
            this.IsDetectExtLastLineSumError = extRcvFrame.SUM_ERROR;
            // When the line has a format or sum error, every status flag keeps the value left by
            // the previous line. This includes IsDetectExtLastLineNext.
            if (!this.IsDetectExtLastLineFormatError && !this.IsDetectExtLastLineSumError)
            {
                if (string.Compare(extRcvFrame.STATUS, @"WAIT", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.IsDetectLastLineWait = true;
                    // WAIT lines are counted here but not compared with DetectTimeoutWaitCount, so
                    // this path never sets IsDetectTimeout by itself.
                    this.DetectWaitCnt++;
                }
                else
                {
                    this.IsDetectLastLineWait = false;
                }
                // Unlike the text path, each status flag is recomputed for every valid line with a
                // case-insensitive match, so only the latest valid status stays true. NEXT tells
                // waitRcvDataEx that another frame follows.
                this.IsDetectOK = string.Compare(extRcvFrame.STATUS, @"OK", StringComparison.OrdinalIgnoreCase) == 0;
                this.IsDetectERR = string.Compare(extRcvFrame.STATUS, @"ERR", StringComparison.OrdinalIgnoreCase) == 0;
                this.IsDetectUnselected = string.Compare(extRcvFrame.STATUS, @"UNSELECTED", StringComparison.OrdinalIgnoreCase) == 0;
                this.IsDetectLocked = string.Compare(extRcvFrame.STATUS, @"LOCKED", StringComparison.OrdinalIgnoreCase) == 0;
                this.IsDetectExtLastLineNext = string.Compare(extRcvFrame.STATUS, @"NEXT", StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        /// <summary>
        /// タイムアウト待ち処理
        /// </summary>
        public void SetTimeoutState()
        {
            this.IsDetectTimeout = true;
        }

        /// <summary>
        /// 最終行受信データの文字列とを比較する
        /// </summary>
        /// <param name="compLine">比較文字列</param>
        /// <returns>大小文字区別比較結果から 等しいときはture</returns>
        public bool CompareLastLineResponse(string compLine)
        {
            bool bCmpResult = false;
            // 最終行とcompLineを比較
            if (LineDatasWithoutID.Count > 0)
            {
                // Compares with the latest ID-stripped text line using ordinal, case-sensitive
                // equality. An empty list gives false.
                bCmpResult = (string.CompareOrdinal(LineDatasWithoutID[LineDatasWithoutID.Count - 1], compLine) == 0);
            }

            return bCmpResult;
        }
        #endregion

        #region パブリックプロパティ
        /// <summary>
        /// 受けたデータの最終行データを取得する処理中状態
        /// </summary>
        public string LastLine
        {
            get
            {
                // LineDatas holds raw lines from both the text and extended paths, so the result
                // can be either kind, ID suffix included.
                if (LineDatas.Count > 0)
                {
                    return LineDatas[LineDatas.Count - 1];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 受けたデータの（ID部分なし）最終行データを取得する
        /// </summary>
        public string LastLineWithoutID
        {
            get
            {
                if (LineDatasWithoutID.Count > 0)
                {
                    return LineDatasWithoutID[LineDatasWithoutID.Count - 1];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 拡張の受けたデータの最終行データを取得する処理中状態
        /// </summary>
        public AsciiExtRcvCmdData LastLineExt
        {
            get
            {
                // Returns null, not an empty frame, when no extended line has been added, so
                // callers must check for null before reading STATUS.
                if (ExtLineDatas.Count > 0)
                {
                    return ExtLineDatas[ExtLineDatas.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Assembles received bytes into lines. Each line goes either to the single wait call in
    /// progress or to DataReceiveEvent.
    /// </summary>
    internal class CtrlRcvAsciiData
    {
        #region 内部パブリック変数
        /// <summary>
        /// A one-line slot shared by two sides: the receive side writes it in AddRcvData and the
        /// waiting call copies it out, both under lockObj.
        /// </summary>
        private string _strRcvData = "";
        #endregion

        #region デリゲート メンバー変数の定義
        public delegate void DataReceiveEventHandler(object sender, string strRcv);
        #endregion

        #region イベント
        public event DataReceiveEventHandler DataReceiveEvent;
        #endregion

        #region プライベート
        private object lockObj = new object();
        /// <summary>
        /// Bytes of the line being assembled; cleared at each CR and by ClearRcvData.
        /// </summary>
        private ArrayList arData = new ArrayList();
        /// <summary>
        /// Set means the slot has been read and may be overwritten. AddRcvData blocks on it before
        /// writing and resets it after, and the waiter sets it again once it has copied the line.
        /// </summary>
        private ManualResetEvent mre = new ManualResetEvent(true);
        /// <summary>
        /// Signalled once for each line placed in the slot; each signal releases one WaitOne and
        /// then clears itself.
        /// </summary>
        private AutoResetEvent areDataRcv = new AutoResetEvent(false);
        /// <summary>
        /// True only while a wait call is collecting lines; it decides whether AddRcvData uses the
        /// slot or raises the event.
        /// </summary>
        private volatile bool bSend = false;
        /// <summary>
        /// Milliseconds allowed for further lines after a non-WAIT line in single-line mode.
        /// </summary>
        private static int tmo_after_rec = 300;
        #endregion

        public string RcvString
        {
            get { return _strRcvData; }
        }
        /// <summary>
        /// デフォルト処理中の受信をしたときのタイムアウト待ち受信回数を取得または設定します
        /// </summary>
        public int DetectTmoWaitCnt { get; set; } = Data.DefaultDetectTimeoutWaitCntAscii;

        public CtrlRcvAsciiData()
        {
        }

        /// <summary>
        /// Collects one extended response. The first frame must arrive within tmo, and each
        /// follow-up frame after WAIT or NEXT gets up to long_tmo.
        /// </summary>
        public AsciiRespData waitRcvDataEx(int tmo, int long_tmo)
        {
            //intはタイムアウト時間（ミリ秒）
            AsciiRespData rstLines = new AsciiRespData();
            // A line that came after an earlier wait timed out is dropped, and the slot opened.
            areDataRcv.Reset();
            mre.Set();
            bSend = true;
            if (this.areDataRcv.WaitOne(tmo))
            {
                // Copies the slot under lockObj and sets mre afterwards, which releases a receive
                // thread blocked on the next line.
                this.mre.Reset();
                Monitor.Enter(this.lockObj);
                string strRcvData = this._strRcvData;
                Monitor.Exit(this.lockObj);
                this.mre.Set();
                rstLines.AddReceiveExtLineData(strRcvData);
                OnDataReceived(strRcvData);

                if ((rstLines.IsDetectExtLastLineFormatError != true) && 
                    (rstLines.IsDetectExtLastLineSumError != true))
                {   // フォーマットエラー・サムエラーでないとき
                    // After a WAIT, only one more frame is awaited; the method returns once it
                    // arrives or long_tmo passes, whatever the frame says.
                    if (rstLines.IsDetectLastLineWait)
                    {   // 処理中
                        // 次の受信処理待ち
                        if (areDataRcv.WaitOne(long_tmo))
                        {
                            mre.Reset();
                            Monitor.Enter(lockObj);
                            strRcvData = this._strRcvData;
                            Monitor.Exit(lockObj);
                            mre.Set();
                            OnDataReceived(strRcvData);
                            rstLines.AddReceiveExtLineData(strRcvData);
                        }
                    }
                    else if (rstLines.IsDetectExtLastLineNext)
                    {   // 拡張マルチラインフレーム時
                        // Loops while the latest valid frame says NEXT. A frame with any other
                        // valid status ends the loop. A format or sum error breaks out with
                        // IsDetectExtLastLineNext still true from the previous frame.
                        while (rstLines.IsDetectExtLastLineNext)
                        {   // 復帰状態のフレームを受信するまで繰り返す
                            if (this.areDataRcv.WaitOne(long_tmo))
                            {
                                this.mre.Reset();
                                Monitor.Enter(this.lockObj);
                                strRcvData = this._strRcvData;
                                Monitor.Exit(this.lockObj);
                                this.mre.Set();
                                rstLines.AddReceiveExtLineData(strRcvData);
                                OnDataReceived(strRcvData);
                                if (rstLines.IsDetectExtLastLineFormatError)
                                {   // Formatエラー
                                    break;
                                }
                                else if (rstLines.IsDetectExtLastLineSumError)
                                {   // Sumエラー
                                    break;
                                }
                            }
                            else
                            {   // タイムアウト
                                // The timeout text is also recorded as a line, so it runs through
                                // the extended parser like any frame.
                                rstLines.IsDetectTimeout = true;
                                rstLines.AddReceiveExtLineData(Data.GetResource(@"TIMEOUT"));
                                OnDataReceived(Data.GetResource(@"TIMEOUT"));
                                break;
                            }
                        }
                    }
                }
            }
            else
            {   // 戻りがないときはタイムアウト
                // IsDetectTimeout is not set in this branch. The timeout text is parsed like a
                // frame, and that parse decides the error flags.
                rstLines.AddReceiveExtLineData(Data.GetResource(@"TIMEOUT"));
                OnDataReceived(Data.GetResource(@"TIMEOUT"));
            }
            // Clearing bSend and setting mre lets a receive thread still blocked in AddRcvData
            // finish. Later lines go to the event again.
            bSend = false;
            mre.Set();

            return rstLines;
        }


        /// <summary>
        /// In multi-line mode, lines are gathered until tmo passes without one. In single-line
        /// mode, the allowed gap becomes tmo_after_rec after a normal line and long_tmo after a
        /// WAIT.
        /// </summary>
        public AsciiRespData waitRcvData(bool bMultiLine, int tmo, int long_tmo)
        {
            // Passing DetectTmoWaitCnt makes AddReceiveLineData use the same WAIT limit as the
            // check further down.
            AsciiRespData rstLines = new AsciiRespData(DetectTmoWaitCnt);
            // A line that came after an earlier wait timed out is dropped, and the slot opened.
            areDataRcv.Reset();
            mre.Set();
            bSend = true;
            if (bMultiLine)
            {
                //MultiLineのとき
                //intはタイムアウト時間（ミリ秒）
                while (areDataRcv.WaitOne(tmo))
                {
                    mre.Reset();
                    Monitor.Enter(lockObj);
                    string strRcvData = _strRcvData;
                    Monitor.Exit(lockObj);
                    mre.Set();
                    OnDataReceived(strRcvData);
                    rstLines.AddReceiveLineData(strRcvData);
                }
            }
            else
            {
                bool bWaitCountOver = false;
                while (true)
                {
                    if (areDataRcv.WaitOne(tmo))
                    {
                        mre.Reset();
                        Monitor.Enter(lockObj);
                        string strRcvData = _strRcvData;
                        Monitor.Exit(lockObj);
                        mre.Set();
                        OnDataReceived(strRcvData);
                        rstLines.AddReceiveLineData(strRcvData);
                        if (rstLines.IsDetectLastLineWait)
                        {   // 処理中受信
                            // Example: with DetectTmoWaitCnt at 3, the third WAIT stops the loop
                            // at once, without waiting for a final status.
                            if (rstLines.DetectWaitCnt >= DetectTmoWaitCnt)
                            {   // 規定回数わたってWAITを受信していたら
                                rstLines.IsDetectTimeout = true;
                                OnDataReceived(Data.GetResource(@"TIMEOUT"));
                                bWaitCountOver = true;
                                break;
                            }
                            // After a WAIT, the next line may take up to long_tmo.
                            tmo = long_tmo;
                        }
                        else
                        {
                            // After any other line, only a 300 ms window is left for trailing
                            // lines before the loop ends.
                            tmo = tmo_after_rec;
                        }
                    }
                    else
                    {   //タイムアウトしたら
                        break;
                    }
                }
                // タイムアウトで抜けてきて戻りが無かった場合
                if (!bWaitCountOver && rstLines.LineDatas.Count - rstLines.DetectWaitCnt == 0)
                {   // 戻りが無かったらエラー処理中を除いて
                    rstLines.IsDetectTimeout = true;
                    // Only the event is raised here; the timeout text is not added to the line
                    // lists.
                    OnDataReceived(Data.GetResource("TIMEOUT"));
                }
            }
            bSend = false;
            mre.Set();

            return rstLines;
        }

        /// <summary>
        /// Raises DataReceiveEvent on the calling thread; with no subscriber nothing happens.
        /// </summary>
        protected virtual void OnDataReceived(string strRcv)
        {
            if (DataReceiveEvent != null)
            {
                DataReceiveEvent(this, strRcv);
            }
        }

        /// <summary>
        /// Called once per received byte, which is treated as ASCII. LF is dropped and CR completes
        /// a line, so "OK\r\n" yields the single line "OK", and two CRs in a row yield an empty
        /// string.
        /// </summary>
        public void AddRcvData(byte bData)
        {
            if (bData == 0x0a)
            {
                //LFは捨てる
            }
            else if (bData == 0x0D)
            {
                //CR受信時に１行の終了と判断
                Monitor.Enter(lockObj);
                // The buffer is copied and cleared under lockObj, so ClearRcvData cannot run in
                // the middle of it.
                byte[] abData = (byte[])arData.ToArray(typeof(byte));
                string strData = Encoding.ASCII.GetString(abData);
                arData.Clear();
                Monitor.Exit(lockObj);

                if (bSend)
                {
                    // Blocks until the waiter has copied the previous line, then fills the slot,
                    // marks it taken and wakes the waiter. This keeps a second line from
                    // overwriting an unread first one.
                    mre.WaitOne();
                    Monitor.Enter(lockObj);
                    _strRcvData = strData;
                    Monitor.Exit(lockObj);
                    mre.Reset();
                    areDataRcv.Set();
                }
                else
                {
                    // With no wait in progress, the line goes straight to subscribers.
                    OnDataReceived(strData);
                }
            }
            else
            {
                Monitor.Enter(lockObj);
                arData.Add(bData);
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// Discards only a partial line; a line already in the slot is left untouched.
        /// </summary>
        public void ClearRcvData()
        {
            Monitor.Enter(lockObj);
            arData.Clear();
            Monitor.Exit(lockObj);
        }
    }
}
