/*
 * Builds and parses binary packets made of 0xAA, a command byte, a 16-bit length, data and a
 * one's-complement checksum. BinaryPacketData assembles outgoing packets. CtrlRcvBinData takes
 * incoming bytes one at a time through a small state machine. Once a packet's sum checks out, it
 * passes the packet to an active waitRcvBinData call for the same command, or else raises
 * DataReceiveEvent. RecievedBinData carries the decoded packet, or a timeout state, back to the
 * caller, and the handover uses a ManualResetEvent to mark the slot free and an AutoResetEvent to
 * wake the waiter.
 */
namespace InfoDispConnector
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    internal class BinaryPacketData
    {
        #region 定義
        /// <summary>
        /// Start byte; CtrlRcvBinData looks for the same value.
        /// </summary>
        private const byte SOH_DATA = 0xAA;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BinaryPacketData()
        {
        }

        /// <summary>
        /// パケットデータを作成
        /// 構成　＜SOH><CMD><LEN><DATA><SUM>
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="data">パラメータ</param>
        /// <returns>BinaryPacket</returns>
        public static List<byte> CreatePacketData(byte cmd, byte[] data)
        {
            List<byte> packet = new List<byte>();

            //SOH送信
            packet.Add(SOH_DATA);

            //CMD追加
            packet.Add(cmd);

            byte bySum = 0;

            if (data != null)
            {
                //LENを追加
                byte[] bLenData = System.BitConverter.GetBytes((Int16)data.Length);
                packet.InsertRange(packet.Count, bLenData);

                //DATAを追加
                packet.InsertRange(packet.Count, data);
            }
            else
            {
                // Null data is sent as a zero length with no data bytes.
                packet.Add(0x00);
                packet.Add(0x00);
            }

            //SUM値を計算
            foreach (byte byEach in packet)
            {
                bySum += byEach;
            }

            //サム値の１の補数
            bySum = (byte)(~bySum);

            packet.Add(bySum);

            return packet;
        }

        /// <summary>
        /// Appends only the one's-complement sum to the caller's bytes, with no header or length.
        /// Null gives null, and an empty array gives the single byte 0xFF.
        /// </summary>
        public static List<byte> CreateRawPacketData(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            List<byte> packet = new List<byte>();
            byte bySum = 0;
            packet.InsertRange(packet.Count, data);

            foreach (byte byEach in packet)
            {
                bySum += byEach;
            }

            bySum = (byte)(~bySum);

            packet.Add(bySum);

            return packet;
        }
    }

    /// <summary>
    /// バイナリーコマンドモードで受信したデータを扱うクラス
    /// </summary>
    public class RecievedBinData
    {
        /// <summary>
        /// 受信状態
        /// </summary>
        public enum RCVED_STATE : int
        {
            /// <summary>
            /// コマンド正常受信
            /// </summary>
            E_RCVED_STATE_OK = 0,

            /// <summary>
            /// コマンド受信タイムアウト
            /// </summary>
            E_RCVED_STATE_TIMEOUT,

            /// <summary>
            /// コマンド受信失敗
            /// </summary>
            E_RCVED_STATE_ERROR
        }

        #region プライベート変数
        private ushort m_nDataLen;
        private ushort m_nCmdNo;
        private byte[] m_bDataBuf;
        private RCVED_STATE m_State;
        private object lockObj = new object();
        #endregion

        /// <summary>
        /// 受信したコマンドの結果を設定する
        /// </summary>
        /// <param name="state">受信状態</param>
        public RecievedBinData(RCVED_STATE state)
        {
            // Used for results that carry no packet, such as a timeout; the other fields stay zero
            // or null.
            m_State = state;
        }

        /// <summary>
        /// 受信したコマンドを設定する
        /// </summary>
        /// <param name="nCmdNo">コマンド番号</param>
        /// <param name="nDataLen">パラメータ・データ長</param>
        /// <param name="bDataBuf">パラメータ・データ</param>
        /// <param name="sum">サム値</param>
        public RecievedBinData(ushort nCmdNo, ushort nDataLen, byte[] bDataBuf, byte sum)
        {
            // State keeps its default, E_RCVED_STATE_OK, since only the other constructor sets it.
            m_bDataBuf = bDataBuf;
            m_nCmdNo = nCmdNo;
            m_nDataLen = nDataLen;
            CheckSum = sum;
        }
        #region プロパティー
        /// <summary>
        /// コマンドのパラメータ・データ長プロパティーを取得する
        /// </summary>
        public ushort nDataLen
        {
            get { return m_nDataLen; }
        }
        /// <summary>
        /// コマンド番号プロパティーを取得する
        /// </summary>
        public ushort nCmdNo
        {
            get { return m_nCmdNo; }
        }
        /// <summary>
        /// コマンドのパラメータ・データプロパティーを取得する
        /// </summary>
        public byte[] abData
        {
            get { return m_bDataBuf; }
        }
        /// <summary>
        /// サム値プロパティを取得する
        /// </summary>
        public byte CheckSum { get; private set; }
        /// <summary>
        /// バイナリコマンドの受信状態プロパティを取得する
        /// </summary>
        public RCVED_STATE State
        {
            get { return m_State; }
        }
        #endregion
    }

    public class CtrlRcvBinData
    {
        #region メンバー変数の定義
        private readonly byte bSOH = 0xAA;
        /// <summary>
        /// Width of the LEN field in bytes.
        /// </summary>
        private readonly byte bLengthSize = 2; /// DATAサイズがuint16なのでバッファは2byte
        #endregion

        #region プライベート変数
        private object lockObj = new object();
        /// <summary>
        /// Kept at 4 or more by Max_BUF_SIZE.
        /// </summary>
        private int m_nMaxBufSize = 4096;

        /// <summary>
        /// Counts the bytes received so far in the current LEN or DATA field; reset on entering
        /// each field.
        /// </summary>
        private int m_nReceivingLen;
        /// <summary>
        /// Running byte sum since the last SOH; on a good packet it ends at 0xFF.
        /// </summary>
        private byte m_Sum;
        private byte[] m_abLenData = new byte[2];
        private byte[] m_abData;
        private ushort m_nDataLen;
        private ushort m_nCmdNo;
        private RecievedBinData _rcvBinData;
        private volatile bool bSend = false;
        /// <summary>
        /// Command number the waiting caller expects. A packet with any other number goes to the
        /// event, even while a wait is active.
        /// </summary>
        private volatile byte SendCmd;
        /// <summary>
        /// Measures the gap since the previous byte.
        /// </summary>
        Stopwatch sw = new Stopwatch();
        private E_RCV_STATE eRcvState;
        /// <summary>
        /// Set means the handover slot _rcvBinData may be overwritten.
        /// </summary>
        private ManualResetEvent mre = new ManualResetEvent(true);
        #endregion

        private AutoResetEvent areDataRcv = new AutoResetEvent(false);

        /// <summary>
        /// Waits up to tmo for a valid packet whose command matches cmd. On timeout it returns a
        /// RecievedBinData with E_RCVED_STATE_TIMEOUT instead of null.
        /// </summary>
        public RecievedBinData waitRcvBinData(byte cmd, int tmo)
        {
            RecievedBinData rstCmd = null;

            //intはタイムアウト時間（ミリ秒）
            SendCmd = cmd;
            // A packet that came after an earlier wait timed out is dropped, and the slot opened.
            areDataRcv.Reset();
            mre.Set();
            bSend = true;
            if (areDataRcv.WaitOne(tmo))
            {
                mre.Reset();
                Monitor.Enter(lockObj);
                rstCmd = _rcvBinData;
                Monitor.Exit(lockObj);
                mre.Set();
                // The handed-over packet is also passed to DataReceiveEvent, on this calling
                // thread.
                OnDataReceived(rstCmd);
            }
            else
            {
                rstCmd = new RecievedBinData(RecievedBinData.RCVED_STATE.E_RCVED_STATE_TIMEOUT);
            }
            // Clearing bSend and setting mre releases a receive thread blocked on the slot; later
            // packets then go to the event.
            bSend = false;
            mre.Set();

            return rstCmd;
        }

        #region デリゲート
        /// <summary>
        /// バイナリーコマンドデータを受信した時のイベントデリゲート
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="binData">受信したバイナリーコマンドデータ</param>
        public delegate void DataReceiveEventHandler(object sender, RecievedBinData binData);
        #endregion

        #region イベント
        /// <summary>
        /// データ受信イベント
        /// </summary>
        public event DataReceiveEventHandler DataReceiveEvent;
        #endregion

        protected virtual void OnDataReceived(RecievedBinData binData)
        {
            if (DataReceiveEvent != null)
            {
                DataReceiveEvent(this, binData);
            }
        }

        #region プロパティー
        /// <summary>
        /// 内部バッファー サイズの最大値を取得または設定する
        /// </summary>
        public int Max_BUF_SIZE
        {
            get
            {
                return m_nMaxBufSize;
            }
            set
            {
                Monitor.Enter(lockObj);
                // Values below 4 are raised to 4.
                if (value >= 4)
                {
                    m_nMaxBufSize = value;
                }
                else
                {
                    m_nMaxBufSize = 4;
                }
                Monitor.Exit(lockObj);
            }
        }
        #endregion

        /// <summary>
        /// 受信したデータを取り込む
        /// </summary>
        /// <param name="bData">受信データ</param>
        public void AddRcvData(byte bData)
        {
            Monitor.Enter(lockObj);
            try
            {
                sw.Stop();
                // A gap of more than 200 ms since the previous byte drops any half-received packet
                // and starts looking for SOH again. The first byte ever sees 0 ms, since the
                // stopwatch has not yet run.
                if (sw.ElapsedMilliseconds > 200)
                {
                    eRcvState = E_RCV_STATE.E_RCV_SOH;
                }
                sw.Reset();
                sw.Start();

                //SUMを加算
                m_Sum += bData;

                switch (eRcvState)
                {
                    case E_RCV_STATE.E_RCV_SOH:
                        // Bytes other than 0xAA are skipped. On SOH the sum restarts at 0xAA,
                        // dropping whatever the skipped bytes added.
                        if (bData == bSOH)
                        {
                            m_Sum = bSOH;
                            eRcvState = E_RCV_STATE.E_RCV_CMD;
                        }
                        break;

                    case E_RCV_STATE.E_RCV_CMD:
                        //コマンド取存
                        m_nCmdNo = bData;
                        eRcvState = E_RCV_STATE.E_RCV_LEN;
                        m_nReceivingLen = 0;
                        break;

                    case E_RCV_STATE.E_RCV_LEN:
                        m_abLenData[m_nReceivingLen] = bData;
                        m_nReceivingLen++;
                        if (m_nReceivingLen == bLengthSize)
                        {
                            //データ長を格納（16bit）
                            m_nDataLen = (ushort)BitConverter.ToInt16(m_abLenData, 0);
                            // For a zero length, m_abData is not reallocated and the next byte is
                            // taken as the checksum.
                            if (m_nDataLen != 0 )
                            {
                                //引数があるとき

                                eRcvState = E_RCV_STATE.E_RCV_DATA;
                                m_abData = new byte[m_nDataLen];
                                m_nReceivingLen = 0;
                            }
                            else
                            {
                                //引数がないとき
                                eRcvState = E_RCV_STATE.E_RCV_SUM;
                            }
                        }
                        break;

                    case E_RCV_STATE.E_RCV_DATA:
                        //パラメータデータ取得
                        m_abData[m_nReceivingLen] = bData;
                        m_nReceivingLen++;
                        if (m_nReceivingLen == m_nDataLen)
                        {
                            eRcvState = E_RCV_STATE.E_RCV_SUM;
                        }

                        break;

                    case E_RCV_STATE.E_RCV_SUM:
                        // チェックサム値が 255 なら正常な応答であると判断する
                        if (m_Sum == 0xff)
                        {
                            RecievedBinData rcvCmd = new RecievedBinData(
                                m_nCmdNo,
                                m_nDataLen,
                                m_abData,
                                bData);

                            // Only a packet for the awaited command goes to the waiter; any other
                            // good packet goes to the event.
                            if (bSend == true && SendCmd == m_nCmdNo)
                            {
                                // This runs while lockObj is held. The lock is let go while the
                                // receive thread waits for the previous packet to be taken, as
                                // the waiter takes the lock to read it, and then taken back.
                                Monitor.Exit(lockObj);
                                mre.WaitOne();
                                Monitor.Enter(lockObj);
                                // The lock is entered twice and exited once, so it is still held
                                // when the finally block exits it.
                                Monitor.Enter(lockObj);
                                _rcvBinData = rcvCmd;
                                Monitor.Exit(lockObj);
                                mre.Reset();
                                areDataRcv.Set();
                            }
                            else
                            {
                                //コマンド毎処理
                                OnDataReceived(rcvCmd);
                            }
                        }

                        // Every path through the SUM byte goes back to looking for SOH, whether
                        // the packet passed or not.
                        eRcvState = E_RCV_STATE.E_RCV_SOH;
                        break;
                    default:
                        eRcvState = E_RCV_STATE.E_RCV_SOH;
                        break;
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// 内部バッファデータ、1st byte位置、データ長をクリア
        /// </summary>
        public void ClearData()
        {
            // Waits at most 100 ms for the lock; if the receive side holds it longer, nothing is
            // cleared.
            if (Monitor.TryEnter(lockObj, 100))
            {
                try
                {
                    // Goes back to looking for SOH; the sum restarts when the next SOH arrives.
                    eRcvState = E_RCV_STATE.E_RCV_SOH;
                    m_nDataLen = 0;
                }
                finally
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        /// <summary>
        /// Receive states in the order a packet's fields arrive. E_RCV_SOH, value 0, is also the
        /// default of eRcvState.
        /// </summary>
        private enum E_RCV_STATE :int
        {
            E_RCV_SOH,
            E_RCV_CMD,
            E_RCV_LEN,
            E_RCV_DATA,
            E_RCV_SUM
        }
    }
}
