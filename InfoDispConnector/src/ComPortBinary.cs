/*
 * Opens one serial port for a binary command protocol, watches whether that port still exists, and
 * trades command packets for replies. ConnectState gates every public call: ConnectBinary moves
 * from NONE to CONNECTED, the temporary close and reconnect pairs move between CONNECTED and
 * TEMPORARY_CLOSE, and ConnectionCloseBinary returns to NONE. Incoming bytes go from the
 * SerialPort event into ctrlBinaryDat, which raises DataReceiveEvent back into OnBinDataReceived
 * and is also polled by SendBinCommand for the reply. CheckPort uses Win32 device setup and
 * registry calls to find out whether a port name belongs to a device that is present now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Threading.Tasks;

namespace InfoDispConnector
{
    class ComPortBinary
    {
        /// <summary>
        /// Used as the capacity of both the QueryDosDevice target buffer and the registry value
        /// buffer in CheckPort.
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// One SerialPort instance is reused across connect, temporary close and reopen, so the
        /// PortName set in ConnectBinary is the name the parameterless close and reconnect methods
        /// check.
        /// </summary>
        private SerialPort sp = new SerialPort();

        private const int ERROR_FILE_NOT_FOUND = 2;
        /// <summary>
        /// Compared with ToInt64 of the handles from SetupDiGetClassDevs and SetupDiOpenDevRegKey;
        /// a handle of -1 gives -1 as a 64-bit value on both 32-bit and 64-bit processes.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        internal const uint KEY_READ                                   = 0x20019;

        internal const int ERROR_SUCCESS = 0;

        /// <summary>
        /// Receives every byte read from the port; SendBinCommand clears it before writing and then
        /// waits on it for the reply.
        /// </summary>
        private CtrlRcvBinData ctrlBinaryDat = new CtrlRcvBinData();

        /// <summary>
        /// 通信タイムアウト設定
        /// </summary>
        public int BinaryNormalTimeOut { get; set; }
        /// <summary>
        /// 通信タイムアウト設定(長時間)
        /// </summary>
        public int BinaryLongTimeOut { get; set; }
        /// <summary>
        /// 接続制御のための状態遷移
        /// </summary>
        public Data.CONNECTION_STATE ConnectState { get; private set; }
        /// <summary>
        /// 最終エラーメッセージ
        /// </summary>
        public string LastErrorMessage { get; private set;}
        /// <summary>
        /// 接続中のCOMPort
        /// </summary>
        public string Port { get; private set; }

        /// <summary>
        /// Starts with an empty handler, so raising the event works even before anyone subscribes.
        /// </summary>
        public event MessageEventHandler MessageEvent
                                   = new MessageEventHandler(delegate(string msg) { });
        public delegate void MessageEventHandler(string Msg);
        /// <summary>
        /// Also called from the serial receive path, so handlers may run on a worker thread rather
        /// than the caller's thread.
        /// </summary>
        protected virtual void OnMessage(string strMsg)
        {
            if (MessageEvent != null)
                MessageEvent(strMsg);
        }

        /// <summary> 
        /// コンストラクタ
        /// </summary>
        public ComPortBinary()
        {
            // NONE is the only state in which ConnectBinary accepts a request.
            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
            BinaryNormalTimeOut = Data.BinaryNormalTimeOut;
            BinaryLongTimeOut = Data.BinaryLongTimeOut;
        }
        /// <summary>
        /// The finalizer closes the port only if the state is still CONNECTED, as
        /// ConnectionCloseBinary decides.
        /// </summary>
        ~ComPortBinary()
        {
            ConnectionCloseBinary();
        }
        /// <summary>
        /// ポート有無の確認
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        int CheckPort(string portName)
        {
            // Returns 1 when a present device in the PORTS class has a PortName equal to portName,
            // 0 when the DOS device name is missing or no device matches, and -1 when the lookup
            // itself fails.
            bool bRet;
            uint RequiredSize;
            IntPtr DeviceInfoSet;
            uint DeviceIndex;
            SP_DEVINFO_DATA DeviceInfoData;
            IntPtr HKey;
            StringBuilder strbTarget = new StringBuilder(MAX_PATH);

            // パスが見つからない場合判別不能
            if (QueryDosDevice(portName, strbTarget, MAX_PATH) == 0)
            {
                // A missing DOS device name counts as "port gone" (0); any other QueryDosDevice
                // failure is undecidable (-1), and the parameterless temporary close acts only on
                // 0.
                if (Marshal.GetLastWin32Error() == ERROR_FILE_NOT_FOUND)
                {
                    // ドライバファイルなし
                    Console.WriteLine("CheckPort : Driver file not found. " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return 0;
                }
                return -1;
            }
            // ポートのGUIDクラスを得る
            Guid[] aGuid = new Guid[1];
            // Only one GUID slot is passed, so only the first GUID registered for the PORTS class
            // is used.
            bRet = SetupDiClassGuidsFromName("PORTS", ref aGuid[0], 1, out RequiredSize);
            if (!bRet)
            {
                return -1;
            }
            // DIGCF_PRESENT lists only devices attached now, and DIGCF_PROFILE limits the list to
            // the current hardware profile, so an unplugged adapter drops out of the list.
            DeviceInfoSet = SetupDiGetClassDevs(
                aGuid[0],
                IntPtr.Zero,
                IntPtr.Zero,
                (int)(DiGetClassFlags.DIGCF_PRESENT | DiGetClassFlags.DIGCF_PROFILE));
            if (DeviceInfoSet.ToInt64() == INVALID_HANDLE_VALUE)
            {
                return -1;
            }
            DeviceIndex = 0;
            DeviceInfoData = new SP_DEVINFO_DATA();
            // cbSize must hold the structure size before SetupDiEnumDeviceInfo will fill the
            // structure.
            DeviceInfoData.cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVINFO_DATA));
            DeviceInfoData.ClassGuid = Guid.Empty;
            DeviceInfoData.DevInst = 0;
            DeviceInfoData.Reserved = IntPtr.Zero;
            HKey = IntPtr.Zero;
            int nRet = 0;
            // The loop ends when SetupDiEnumDeviceInfo returns false for an index past the last
            // device, or earlier on a match.
            while (SetupDiEnumDeviceInfo(DeviceInfoSet, DeviceIndex, ref DeviceInfoData))
            {
                // Opens the device's hardware key read-only to read its PortName value.
                HKey = SetupDiOpenDevRegKey(
                    DeviceInfoSet,
                    ref DeviceInfoData,
                    (int)DICS_FLAG.DICS_FLAG_GLOBAL,
                    0,
                    (int)DIREG.DIREG_DEV,
                    (int)KEY_READ);
                if (HKey.ToInt64() != INVALID_HANDLE_VALUE)
                {
                    StringBuilder DataBuff = new StringBuilder(MAX_PATH);
                    try
                    {
                        uint DataType;
                        uint DataSize = (uint)(DataBuff.Capacity);
                        if (RegQueryValueEx(HKey, "PortName", 0,
                                out DataType, DataBuff, ref DataSize) ==
                            ERROR_SUCCESS)
                        {
                            // Exact, case-sensitive comparison: "COM3" does not match "com3".
                            if (portName == DataBuff.ToString())
                            {
                                nRet = 1;
                                // Breaking skips the index increment, but the finally block still
                                // closes the key.
                                break;
                            }
                        }
                    }
                    finally
                    {
                        RegCloseKey(HKey);
                    }
                }
                DeviceIndex += 1;
            }
            // The device list is freed on both the found and not-found paths; the earlier returns
            // happen before any list exists.
            SetupDiDestroyDeviceInfoList(DeviceInfoSet);
            return nRet;

        }

        /// <summary>
        /// 指定のポートをオープンし接続準備を行う
        /// </summary>
        /// <param name="ComPort"></param>
        /// <param name="nBaudRate"></param>
        /// <returns></returns>
        public Data.CONNECTION_ERROR_STATE ConnectBinary(string ComPort, int nBaudRate)
        {
            Data.CONNECTION_ERROR_STATE r = Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_NONE;
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_NONE) // 未接続状態のみ受付
            {
                // While the open is in progress, a call that reads this state gets
                // CONNECTION_ERROR_ALREADY_OPEN.
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTING;
                sp.Parity = Parity.None;
                sp.StopBits = StopBits.One;
                sp.DataBits = 8;
                sp.PortName = ComPort;
                // Port keeps the requested name even if the open below fails.
                Port = ComPort;
                try
                {
                    // Setting the baud rate inside the try means an invalid rate, such as 0, ends
                    // in the catch as CONNECTION_ERROR_PORT.
                    sp.BaudRate = nBaudRate;
                    sp.Open();
                    // Stale bytes are dropped before the receive handlers are attached.
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    // Handlers are attached only on success and stay attached through a temporary
                    // close; ConnectionCloseBinary detaches them from CONNECTED or
                    // TEMPORARY_CLOSE.
                    sp.DataReceived += new SerialDataReceivedEventHandler(SerialPort_BinaryDataReceived);
                    ctrlBinaryDat.DataReceiveEvent += OnBinDataReceived;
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
                    // Going back to NONE lets the caller retry ConnectBinary.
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
        public bool TemporaryConnectionCloseBinary(string PortName)
        {
            bool b = false;

            // Acts only on the open, connected port whose name equals PortName; otherwise it
            // returns false and changes nothing.
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED && sp.IsOpen && sp.PortName == PortName)
            {
                try
                {
                    sp.Close();
                }
                catch (System.IO.IOException e)
                {
                    // A close failure is only logged; the state still becomes TEMPORARY_CLOSE, so
                    // a reconnect is still possible.
                    Console.WriteLine(e.Message);
                }
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE;
                b = true;
            }

            return b;
        }

        /// <summary>
        /// 接続離脱一時クローズ(ポート消失)
        /// </summary>
        /// <returns>成功true、失敗false</returns>
        public bool TemporaryConnectionCloseBinary()
        {
            bool b = false;

            // Closes only when CheckPort reports the port absent (0); an undecidable result (-1)
            // leaves the connection as it is.
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED && sp.IsOpen && CheckPort(sp.PortName) == 0)
            {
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
        /// <param name="PortName"></param>
        /// <returns></returns>
        public bool ReconnectFromTemporaryCloseBinary(string PortName)
        {
            bool b = false;
            // Returns true as soon as the reopen is queued, not when it succeeds; success shows up
            // later as ConnectState becoming CONNECTED.
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE && sp.PortName == PortName)
            {
                Task.Run(() =>
                {
                    try
                    {
                        Console.WriteLine("Start Reconnect");
                        sp.Open();
                        Console.WriteLine("End Reconnect");
                        // A close made while the port was reopening stands: the port is shut again.
                        if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE)
                        {
                            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                        }
                        else
                        {
                            sp.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // If the open fails, the state stays TEMPORARY_CLOSE, so the caller can
                        // call again.
                        Console.WriteLine(e.Message);
                    }
                });
                b = true;
            }
            return b;
        }

        /// <summary>
        /// 再接続離脱
        /// 前回利用COMポートへの再オープン
        /// </summary>
        /// <returns></returns>
        public bool ReconnectFromTemporaryCloseBinary()
        {
            bool b = false;
            // Reopens only once CheckPort finds the last-used port present again (1).
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE && CheckPort(sp.PortName) == 1)
            {
                Task.Run(() =>
                {
                    try
                    {
                        Console.WriteLine("Start Reconnect");
                        sp.Open();
                        Console.WriteLine("End Reconnect");
                        // A close made while the port was reopening stands: the port is shut again.
                        if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE)
                        {
                            ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED;
                        }
                        else
                        {
                            sp.Close();
                        }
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
        public void ConnectionCloseBinary()
        {
            // In NONE or CONNECTING this does nothing.
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                    if (sp.IsOpen == true)
                    {
                        sp.Close();
                    }
                    ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                    ctrlBinaryDat.DataReceiveEvent -= OnBinDataReceived;
                    sp.DataReceived -= SerialPort_BinaryDataReceived;
            }
            else if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_TEMPORARY_CLOSE)
            {
                // The port was already closed by the temporary close, so only the state and the
                // handlers are reset.
                ConnectState = Data.CONNECTION_STATE.CONNECTION_STATE_NONE;
                ctrlBinaryDat.DataReceiveEvent -= OnBinDataReceived;
                sp.DataReceived -= SerialPort_BinaryDataReceived;
            }
        }
        /// <summary>
        /// バイナリデータ受信時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void OnBinDataReceived(object sender, RecievedBinData data)
        {
            // The length field is printed as the bytes from BitConverter.GetBytes, in the
            // machine's byte order.
            Console.WriteLine("【R】: AA-" + data.nCmdNo.ToString("X2") + "-" + BitConverter.ToString(BitConverter.GetBytes(data.nDataLen)) + "-" + BitConverter.ToString(data.abData));
            // For command 0xFF, the first nDataLen payload bytes are decoded as Shift_JIS text and
            // passed on as a message.
            if(data.nCmdNo == 0xff)
            {
                string sRsp = Encoding.GetEncoding("Shift_JIS").GetString(data.abData, 0, data.nDataLen);
                OnMessage(sRsp);
            }

        }

        /// <summary>
        /// Binaryデータ受信イベント
        /// </summary>
        /// <param name="sender">送信元。SerialPortクラスのインスタンス（使わない）。</param>
        /// <param name="e">イベント発生時に渡されたパラメータ（使わない）。</param>
        private void SerialPort_BinaryDataReceived(
            object sender, SerialDataReceivedEventArgs e)
        {
            // Bytes that arrive while the state is not CONNECTED stay in the driver buffer; the
            // drain loop of a later event, once connected, picks them up.
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED && sp.IsOpen)
            {
                try
                {
                    while (sp.BytesToRead > 0)
                    {
                        // Bytes are passed one at a time until the driver buffer is empty, so a
                        // single event can feed several packets or part of one.
                        ctrlBinaryDat.AddRcvData((byte)sp.ReadByte());
                    }
                }
                catch (Exception ex)
                {
                    // Bytes read before the exception have already reached ctrlBinaryDat.
                    OnMessage(ex.Message);
                }
            }
        }

        #region 送信
        /// <summary>
        /// バイナリデータを任意送信する
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="data"></param>
        /// <param name="tmo"></param>
        /// <returns></returns>
        public RecievedBinData SendBinCommand(byte cmd, byte[] data, int tmo = 0)
        {
            RecievedBinData recvData = null;
            if (ConnectState == Data.CONNECTION_STATE.CONNECTION_STATE_CONNECTED)
            {
                // A timeout of 0 selects BinaryNormalTimeOut; any other value is used as given.
                tmo = tmo == 0 ? BinaryNormalTimeOut : tmo;
                List<byte> bins = BinaryPacketData.CreatePacketData(cmd, data);

                // Clearing before the write keeps bytes from an earlier exchange from being taken
                // as this command's reply.
                ctrlBinaryDat.ClearData();
                sp.Write(bins.ToArray(), 0, bins.Count);
                Console.WriteLine("【S】: " + BitConverter.ToString(bins.ToArray()));

                // Blocks the calling thread while waiting for a reply that matches cmd, up to tmo.
                recvData = ctrlBinaryDat.waitRcvBinData(cmd, tmo);
            }
            else
            {
                OnMessage(Data.GetResource("ERROR_NOT_CONNECTED"));
                // When not connected, the caller gets an object in the error state rather than
                // null.
                recvData = new RecievedBinData(RecievedBinData.RCVED_STATE.E_RCVED_STATE_ERROR);
            }
            return recvData;
        }
        #endregion

        #region win32API

        /// <summary>
        /// Returns 0 on failure; SetLastError lets CheckPort read the cause with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint QueryDosDevice(
            string lpDeviceName,
            StringBuilder lpTargetPath,
            int ucchMax);

        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetupDiClassGuidsFromName(string ClassName,
                                    ref Guid ClassGuidArray1stItem,
                                    uint ClassGuidArraySize,
                                    out uint RequiredSize);
        /// <summary>
        /// The in modifier passes the GUID by reference, as the native function expects a pointer
        /// to it.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SetupDiGetClassDevs(in Guid ClassGuid,
                                          IntPtr Enumerator,
                                          IntPtr hwndParent,
                                          int Flags);
        // DLL関数呼び出し
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet,
                                                        uint MemberIndex,
                                                        ref SP_DEVINFO_DATA DeviceInfoData);
        [DllImport("Setupapi", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SetupDiOpenDevRegKey(IntPtr hDeviceInfoSet,
                                                            ref SP_DEVINFO_DATA deviceInfoData,
                                                            int scope,
                                                            int hwProfile,
                                                            int parameterRegistryValueKind,
                                                            int samDesired);
        /// <summary>
        /// Binds the wide-character entry point explicitly, to match the Unicode marshalling of the
        /// name and the buffer.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName,
            int lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);
        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);




        /// <summary>
        /// Sequential layout keeps the field order the native functions read, with cbSize first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }
        // カテゴリGUIDの指定条件フラグセット
        [Flags]
        private enum DiGetClassFlags : uint
        {
            DIGCF_DEFAULT = 0x00000001,
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010
        }
        private enum DICS_FLAG : int
        {
            DICS_FLAG_GLOBAL = 0x00000001,
            DICS_FLAG_CONFIGSPECIFIC = 0x00000002,
            DICS_FLAG_CONFIGGENERAL = 0x00000004
        }
        private enum DIREG : int
        {
            DIREG_DEV = 0x00000001,
            DIREG_DRV = 0x00000002,
            DIREG_BOTH = 0x00000004
        }

        private struct SP_DEVICE_INTERFACE_DATA
        {
            public Int32 cbSize;
            public System.Guid InterfaceClassGuid;
            public UInt32 Flags;
            public IntPtr Reserved;
        }

        #endregion
    }
}
