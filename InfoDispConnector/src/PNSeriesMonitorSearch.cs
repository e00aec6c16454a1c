/*
 * Finds monitors on the local network by sending a four-byte UDP broadcast from each active IPv4
 * address and collecting replies for about five seconds. doSearch gets the addresses from
 * GetLocalIPAddress and starts one executeSearch task per address. A continuation then merges the
 * results into MonitorList and raises SearchEndEvent, or raises CancelledSearchEvent if any task
 * was cancelled. Each reply is parsed into a MonitorData and filtered by the three SearchCondition
 * properties, which the tasks read while they run, so set them before calling doSearch. For
 * replies without a data-version byte, the model name and serial number are fetched over TCP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;


namespace InfoDispConnector
{
    class PNSeriesMonitorSearch
    {
        #region definition_and_event
        /// <summary>
        /// result is true only when at least one monitor passed the filters; it is false when
        /// nothing matched or no local IPv4 address exists.
        /// </summary>
        public delegate void SearchEndEventHandler(object sender, bool result, string strMsg);
        public event SearchEndEventHandler SearchEndEvent;
        protected virtual void OnSearchEnd(bool result, string strMsg)
        {
            if (SearchEndEvent != null)
                SearchEndEvent(this, result, strMsg);
        }
        /// <summary>
        /// Raised instead of SearchEndEvent, and any monitors the other tasks found are discarded.
        /// </summary>
        public delegate void CancelledSearchEventHandler(object sender, string strMsg);
        public event CancelledSearchEventHandler CancelledSearchEvent;
        protected virtual void OnCancelledSearch(string strMsg)
        {
            if (CancelledSearchEvent != null)
                CancelledSearchEvent(this, strMsg);
        }
        #endregion
        /// <summary>
        /// Used as both the local bind port on each address and the broadcast destination port.
        /// </summary>
        private const int port = 5006;
        /// <summary>
        /// Empty means no series filter. Otherwise a monitor's SeriesId must start with this text,
        /// ignoring case, so monitors whose reply carried no series string never pass.
        /// </summary>
        private string _strSeriesId = "";
        private MonitorData[] monitors;
        /// <summary>
        /// Zero accepts any data version; any other value keeps only replies whose third byte
        /// equals it.
        /// </summary>
        private byte _bDataVer;
        /// <summary>
        /// When true, only monitors whose flag byte has bit 0x10 set pass the filter.
        /// </summary>
        private bool _bSupOpt;
        private CancellationTokenSource cancelSearchTaskSource;
        public MonitorData[] MonitorList
        {
            get { return monitors;}
        }
        //Search Condition
        public byte SearchConditionDataVer
        {
            get { return _bDataVer; }
            set { _bDataVer = value; }
        }
        public string SearchConditionSeriesId
        {
            get { return  _strSeriesId; }
            set { _strSeriesId = value; }
        }
        public bool SearchConditionSupportOpt
        {
            get { return _bSupOpt; }
            set { _bSupOpt = value; }
        }
        /// <summary>
        /// Returns at once, and results arrive only through the events. The continuation runs on a
        /// thread chosen by the task scheduler, so handlers should not assume the caller's thread.
        /// </summary>
        public void doSearch()
        {
            List<IPAddress> addrs = GetLocalIPAddress();
            // With no usable IPv4 address the search ends at once with nothing found.
            if (addrs.Count > 0)
            {
                Task[] tasks = new Task[addrs.Count];
                cancelSearchTaskSource = new CancellationTokenSource();
                for (int i = 0; i < addrs.Count; i++)
                {
                    // The cancellation token only keeps a task from starting; once started,
                    // executeSearch runs to its end because it never checks the token.
                    tasks[i] = Task<SearchTaskResult>.Factory.StartNew(executeSearch, addrs[i],cancelSearchTaskSource.Token);
                }
                Task.Factory.ContinueWhenAll(tasks, (Task[]ts) =>
                {
                    List<MonitorData> found = new List<MonitorData>();
                    // The cast holds because every element was created by
                    // Task<SearchTaskResult>.Factory. Tasks whose bResult is false, such as a bind
                    // failure on one address, are skipped and their strMsg is not reported.
                    foreach (Task<SearchTaskResult> t in ts)
                    {
                        if (t.IsCanceled == true)
                        {
                            OnCancelledSearch("Search is canseld.");
                            return;
                        }
                        else if (t.Result.bResult == true)
                        {
                            found.AddRange( t.Result.getMonitorList());
                        }
                    }
                    if (found.Count == 0)
                    {
                        OnSearchEnd(false,"No Monitors Found.");
                        return;
                    }
                    // monitors is replaced only on success. After a cancel or an empty search,
                    // MonitorList still returns the previous result, or null.
                    monitors = found.ToArray();
                    OnSearchEnd(true, "Search success.");
                });
            }
            else
            {
                OnSearchEnd(false, "No Monitors Found.");
            }
        }

        /// <summary>
        /// Has no effect before the first doSearch, and it only reaches the token source created by
        /// the latest call.
        /// </summary>
        public void cancelSearch()
        {
            if (cancelSearchTaskSource != null)
            {
                cancelSearchTaskSource.Cancel();
            }
        }

        /// <summary>
        /// An adapter with several IPv4 addresses contributes each of them, and each later gets its
        /// own socket and broadcast.
        /// </summary>
        private List< IPAddress> GetLocalIPAddress()
        {
            List< IPAddress> addrs = new List<IPAddress>();
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface adapter in adapters)
            {
                if (adapter.OperationalStatus != OperationalStatus.Up)
                    continue;

                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;

                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;
                IPInterfaceProperties ipProp = adapter.GetIPProperties();
                if (ipProp == null)
                    continue;

                foreach (UnicastIPAddressInformation info in ipProp.UnicastAddresses)
                {
                    if (info.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                        continue;
                    addrs.Add(info.Address);
                }
            }
            return addrs;
        }

        private SearchTaskResult executeSearch(object param)
        {
            IPAddress addr = (IPAddress)param;
            SearchTaskResult result = new SearchTaskResult();
            UdpClient u = null;
            try
            {
                // The broadcast payload is four zero bytes.
                byte[] sndData = { 0, 0, 0, 0 };
                IPEndPoint ep = new IPEndPoint(addr, port);
                // Binding to the specific local address makes the broadcast leave through that
                // interface. If the port is already in use, the exception is caught below and this
                // address reports bResult false.
                u = new UdpClient(ep);
                IPEndPoint remoteEP = new IPEndPoint(IPAddress.Broadcast, port);
                Trace.WriteLine("Send Broadcast packet to local address " + addr.ToString() + ".");
                u.Send(sndData, sndData.Length, remoteEP);
                Stopwatch stopWtch = new Stopwatch();
                stopWtch.Start();
                // Elapsed.Seconds is only the seconds component of the TimeSpan, but it reaches 5
                // after about five seconds, so the loop ends there. When no data is waiting, it
                // polls every 100 ms.
                while (stopWtch.Elapsed.Seconds<5)//timeout
                {
                    if (u.Available>0)
                    {
                        // These defaults stay in place for any field the reply is too short to
                        // supply, for example port 10008 for a reply under two bytes.
                        MonitorData m = new MonitorData();
                        m.PortId = 10008;
                        m.IsnewVerData=false;
                        m.IsAuthEn = false;
                        m.IsSelCom = false;
                        m.IsLocked = false;
                        m.IsSupOption = false;
                        m.ModelName = "";
                        m.SerialNumber = "";
                        IPEndPoint ep1 = null;
                        byte[] ret =u.Receive(ref ep1);
                        // Our own broadcast can be received back from the bound endpoint; it is
                        // dropped here.
                        if (ep1.Equals(ep) == true)
                            Thread.Sleep(100);
                        else
                        {
                            // Bytes 0 and 1 hold the port high byte first. They are swapped
                            // because BitConverter reads in machine order, which the swap assumes
                            // is little-endian. Example: 0x27, 0x18 becomes {0x18, 0x27}, read as
                            // 0x2718 = 10008.
                            if (ret.Length >= 2)
                            {
                                byte[] rvs = new byte[2];
                                rvs[0] = ret[1];
                                rvs[1] = ret[0];
                                m.PortId =BitConverter.ToInt16(rvs, 0);
                            }
                            // Any third byte marks the newer format and gives the data version.
                            // Without it, bDataVersion stays 0 and IsnewVerData stays false, which
                            // triggers the TCP lookup later.
                            if (ret.Length >= 3)
                            {
                                m.IsnewVerData = true;
                                m.bDataVersion = ret[2];
                            }
                            // Flags and strings are parsed only for version 1; other versions keep
                            // the defaults.
                            if (m.bDataVersion == 0x01)
                            {
                                if (ret.Length >= 4)
                                {
                                    // Bit 0x01 sets IsAuthEn, 0x02 IsSelCom, 0x04 IsLocked and
                                    // 0x10 IsSupOption; bit 0x08 and bits above 0x10 are ignored.
                                    if ((ret[3] & 0x01) == 0x01)
                                        m.IsAuthEn = true;
                                    if ((ret[3] & 0x02) == 0x02)
                                        m.IsSelCom = true;
                                    if ((ret[3] & 0x04) == 0x04)
                                        m.IsLocked = true;
                                    if ((ret[3] & 0x10) == 0x10)
                                        m.IsSupOption = true;
                                   
                                }
                                if (ret.Length >= 5)
                                {
                                    // From byte 4 on, the text is read as ASCII, LF characters are
                                    // removed and the rest is split on CR. Example:
                                    // "M1\r\nS2\r\nX3" gives model M1, serial S2 and series X3; a
                                    // trailing CR adds an empty extra element.
                                    string[] str = Encoding.GetEncoding("ASCII").GetString(ret, 4, ret.Length - 4).Replace("\n", "").Split('\r');
                                    if (str.Length >= 1)
                                        m.ModelName = str[0];
                                    if (str.Length >= 2)
                                        m.SerialNumber = str[1];
                                    if (str.Length >= 3)
                                        m.SeriesId = str[2];
                                }
                            }
                            m.IpAddrStr = ep1.Address.ToString();
                            //フィルタ
                            if (_bDataVer == 0 || m.bDataVersion == _bDataVer)
                            {
                                // Both branches apply the same support-option test and differ only
                                // in whether the series prefix must match.
                                if (_strSeriesId.Length > 0 && m.SeriesId.StartsWith(_strSeriesId, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (_bSupOpt)
                                    {
                                        if (m.IsSupOption)
                                            result.AddMonitorData(m);
                                    }
                                    else
                                    {
                                        result.AddMonitorData(m);
                                    }
                                }
                                else if (_strSeriesId.Length == 0)
                                {
                                    if (_bSupOpt)
                                    {
                                        if (m.IsSupOption)
                                            result.AddMonitorData(m);
                                    }
                                    else
                                    {
                                        result.AddMonitorData(m);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
                // The socket is nulled after closing so the finally block does not close it again.
                u.Close();
                u = null;
                // Only replies without a version byte are queried over TCP. Any failure, including
                // in Login, sets both fields to "Need Authentication".
                if(result.getMonitorList().Count()>0)
                {
                    // getMonitorList returns a new array, but its MonitorData objects are the ones
                    // held in result, so the updates below show up in the returned result.
                    foreach (MonitorData m in result.getMonitorList())
                    {
                        if(!m.IsnewVerData)
                        {
                            TcpClient t = new TcpClient();
                            try
                            {
                                GeneralSockControl gsc = new GeneralSockControl();
                                t.NoDelay = true; 
                                t.Connect(m.IpAddrStr, m.PortId);
                                gsc.Login(t, "","");
                                m.ModelName = gsc.Sendcommand(t, "INF1????");
                                m.SerialNumber = gsc.Sendcommand(t, "SRNO????");
                            }
                            catch (Exception e )
                            {
                                m.ModelName = "Need Authentication";
                                m.SerialNumber= "Need Authentication"; 
                               Trace.WriteLine(e.Message);
                            }
                            finally
                            {
                                t.Close();
                            }
                        }
                    }
                }
                // This is set to true even when nothing matched, and doSearch then treats the
                // empty list as no monitors found.
                result.bResult = true;
                return result;
            }
            catch (Exception e)
            {
                result.bResult = false;
                result.strMsg = e.Message;
                Trace.WriteLine(e.Message);
                return result;
            }
            finally
            {
                if (u != null)
                {
                   u.Close();
                }                
            }
        }
    }

    /// <summary>
    /// Holds one responding monitor as parsed from its UDP reply, with fields filled in by
    /// executeSearch.
    /// </summary>
    public class MonitorData
    {
        /// <summary>
        /// The TCP port the monitor reported, or 10008 if its reply was shorter than two bytes.
        /// </summary>
        public short PortId;
        public byte bDataVersion;
        /// <summary>
        /// True when the reply had at least three bytes.
        /// </summary>
        public bool IsnewVerData;
        public bool IsAuthEn;
        public bool IsSelCom;
        public bool IsLocked;
        public bool IsSupOption;

        /// <summary>
        /// Returns true only when none of authentication, IsSelCom or lock is flagged; IsSupOption
        /// does not affect the result.
        /// </summary>
        public bool IsConnectLanNormally()
        {
            if (IsAuthEn == false && IsSelCom == false && IsLocked == false)
                return true;
            else
                return false;
        }
        public string IpAddrStr="";
        public string ModelName="";
        public string SerialNumber="";
        public string SeriesId="";
    }

    /// <summary>
    /// Holds one address's search outcome. bResult is false only when an exception ended that
    /// address's search, and strMsg then holds the exception message.
    /// </summary>
    public class SearchTaskResult
    {
        public bool bResult;
        public string strMsg;
        List<MonitorData> MonitorList = new List<MonitorData>();
        public void AddMonitorData(MonitorData data)
        {
            this.MonitorList.Add(data);
        }
        public MonitorData[] getMonitorList()
        {
            return this.MonitorList.ToArray();
        }
    }

}
