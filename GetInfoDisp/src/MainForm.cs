/*
 * Queries displays over a serial port or the LAN, shows the results in a table, and saves or
 * reloads them as XML. BtnStart_Click picks the path. Serial runs DoGetInfoFrom232C on one
 * InfoDispData. LAN runs DoLanSearch to fill a shared list from UDP replies, then DoGetInfoFromLan
 * to query each entry over TCP in parallel. Each query goes through a Get* reader that encodes
 * with NECBinaryCmd, exchanges through SendRcvSerial or SendRcvLan depending on whether sp is
 * null, and decodes the reply. AddListViewItem turns each filled object into a row whose Tag the
 * save buttons serialise, and Console output is logged to Console.log.
 */
namespace GetInfoDisp
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// MainForm
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The writer that Console is redirected to in the constructor. It is built with a null
        /// inner writer, so output goes only to the log file and is not echoed anywhere else.
        /// </summary>
        private TextWriter _logWriter;
        /// <summary>
        /// Sequence number for search packets; it advances once per packet sent.
        /// </summary>
        private ushort SeqNum;
        /// <summary>
        /// True only between the second MouseDown of a double-click and the DoubleClick event. It
        /// is used to undo the check toggle that the double-click would cause.
        /// </summary>
        private bool bDoubleClick;
        /// <summary>
        /// Designer component container, released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Result table in details view with checkboxes. Each row's Tag holds the InfoDispData it
        /// was built from, and the check state decides which rows BtnSaveChkDt writes.
        /// </summary>
        private System.Windows.Forms.ListView ListInfoView;
        private System.Windows.Forms.Panel PnlSetting;
        private System.Windows.Forms.Label LblPort;
        /// <summary>
        /// Lists the ComPortData entries that MainForm_Load gets from ComPortData.GetPortList. The
        /// selected entry gives the port name the serial worker opens.
        /// </summary>
        private System.Windows.Forms.ComboBox CmbBx232C;
        /// <summary>
        /// When checked, BtnStart_Click takes the serial path. Otherwise it takes the LAN search
        /// path.
        /// </summary>
        private System.Windows.Forms.RadioButton RdBtn232C;
        private System.Windows.Forms.RadioButton RDBttnLan;
        private System.Windows.Forms.Button BtnStart;
        private System.Windows.Forms.ColumnHeader ClmnHIPAddress;
        private System.Windows.Forms.ColumnHeader ClmnHModelName;
        private System.Windows.Forms.ColumnHeader ClmnHSerial;
        private System.Windows.Forms.ColumnHeader ClmnHRevision;
        private System.Windows.Forms.ColumnHeader ClmnHStatus;
        private System.Windows.Forms.ColumnHeader ClmnHMonitoID;
        private System.Windows.Forms.Label LblDestination;
        /// <summary>
        /// Holds every NECBinaryDestination except ID_ALL. The selected entry addresses every
        /// command on the serial path, because that path never asks the display for its ID.
        /// </summary>
        private System.Windows.Forms.ComboBox CmbBTarget;
        private System.Windows.Forms.ColumnHeader ClmnHPower;
        private System.Windows.Forms.ColumnHeader ClmnHInput;
        private System.Windows.Forms.ColumnHeader ClmnHReso;
        private System.Windows.Forms.Button BtnLoadData;
        private System.Windows.Forms.Button BtnSaveAll;
        private System.Windows.Forms.Button BtnSaveChkDt;

        /// <summary>
        /// The old log is trimmed before LogWriter opens it, so the trim is not blocked by this
        /// process's own writer. All later Console output, including the worker threads' step logs,
        /// goes to Console.log next to the executable.
        /// </summary>
        public MainForm()
        {
            // Creates the controls and wires their event handlers. Load, Resize and the click
            // handlers all depend on the controls it creates.
            InitializeComponent();

            // The log path is built from the entry assembly's folder, so the log sits next to the
            // executable whatever the working directory is.
            CutdownLogFile(Path.Combine(Path.GetDirectoryName(
                Assembly.GetEntryAssembly().Location), "Console.log"));
            // The same path is given to the writer, so trimming and appending act on one file. The
            // null inner writer means nothing is forwarded to the original console.
            _logWriter = new LogWriter(Path.Combine(Path.GetDirectoryName(
                Assembly.GetEntryAssembly().Location), "Console.log"), null);
            // From here on, every Console.WriteLine in this class goes to the file through
            // LogWriter, including those from the BackgroundWorker and Parallel.ForEach threads.
            Console.SetOut(_logWriter);
            // The blank line before the start marker separates this run's block from the previous
            // run's exit marker in the shared file.
            Console.WriteLine();
            Console.WriteLine("-------- Applicatoin Start --------");
        }

        /// <summary>
        /// Keeps only the last LogMaxLines lines. With 12000 lines and a limit of 10000, the first
        /// 2000 are dropped. A file within the limit, or no file at all, is left untouched.
        /// </summary>
        private void CutdownLogFile(string LogFilePath)
        {
            // A missing file needs no trimming. LogWriter creates it on its first append, because
            // File.AppendAllText creates a file that does not exist.
            if (File.Exists(LogFilePath))
            {
                // The whole file is read into memory, so the cost of this step grows with the size
                // of the log the previous run left.
                string[] aryLines = File.ReadAllLines(LogFilePath);
                // The comparison uses strict greater-than, so a file of exactly LogMaxLines lines
                // is not rewritten.
                if (aryLines.Length > Properties.Settings.Default.LogMaxLines)
                {
                    // Skip removes the oldest lines from the front. The newest LogMaxLines lines
                    // stay in their original order.
                    aryLines = aryLines.Skip(aryLines.Length -
                        Properties.Settings.Default.LogMaxLines).ToArray();
                    // Rewrites the file in place with only the kept lines. Each line, including
                    // the last, is followed by a newline.
                    File.WriteAllLines(LogFilePath, aryLines);
                }
            }
        }

        /// <summary>
        /// Sends one command frame and collects one reply frame from the serial port. The reply is
        /// built from the first SOH onward; bytes before it are read and dropped. It returns an
        /// empty array when the port is closed, the command is null or empty, or no SOH arrives in
        /// time. Every caller treats a zero-length result as a failed attempt and retries, so this
        /// method never throws for a silent display.
        /// </summary>
        private byte[] SendRcvSerial(SerialPort sp, byte[] sendData)
        {
            // Gathers every byte kept from the reply. It stays empty unless SOH is seen, and
            // callers read an empty result as a failed attempt.
            List<byte> lstRtn = new List<byte>();

            // Callers reach this method only with a non-null sp, because every reader sends
            // through SendRcvLan when sp is null. A closed port or an empty command therefore
            // falls straight through to the empty return.
            if ((sp.IsOpen) && (sendData != null) && (sendData.Length > 0))
            {
                // Set once SOH has been read. It switches the wait loop from hunting for SOH to
                // waiting for the next byte, and it decides whether the frame parser runs at all.
                bool isCompleteSOH = false;

                // Clears leftovers from an earlier, possibly late, reply. Without this, stale
                // bytes could be taken as the start of the answer to this command.
                sp.DiscardInBuffer();
                // The command is written only after the discard, so anything read below arrived
                // after the old bytes were cleared.
                sp.Write(sendData, 0, sendData.Length);

                // First wait phase. It lasts at most CmdWaitRespTime100ms ticks of 100 ms; a
                // setting of 30 gives about 3 s. Each tick reads at most one byte while hunting
                // for SOH, so noise before SOH uses up ticks and shortens the time left for the
                // real frame.
                for (int i = 0; i < Properties.Settings.Default.CmdWaitRespTime100ms; ++i)
                {
                    // Sleeping before each check gives the display at least 100 ms to start
                    // answering before the first look at the buffer.
                    Thread.Sleep(100);

                    // Ticks with no data simply pass. The loop then ends after
                    // CmdWaitRespTime100ms ticks, which with the default of 30 is about 3 s.
                    if (sp.BytesToRead > 0)
                    {
                        // Once SOH is found, the loop only waits for the next byte and then hands
                        // over to the frame parser below. If nothing follows SOH, the full wait
                        // runs out and the parser reads nothing, so the result is just the SOH
                        // byte.
                        if (isCompleteSOH)
                        {
                            // Leaving as soon as a byte follows SOH lets the parser start without
                            // waiting out the remaining ticks.
                            break;
                        }
                        else
                        {
                            // A byte that is not SOH is read and discarded here, so it never
                            // reaches the result.
                            if (sp.ReadByte() == NECBinaryCmd.SOH)
                            {
                                lstRtn.Add(NECBinaryCmd.SOH);
                                isCompleteSOH = true;
                            }
                        }
                    }
                }

                // Without SOH the parser is skipped and the method returns the empty list.
                if (isCompleteSOH)
                {
                    bool isCompleteSTX = false;
                    bool isCompleteETX = false;
                    bool isCompleteCC  = false;
                    // Frame parser with four stages: hunt for STX, hunt for ETX, take one
                    // check-code byte whatever its value, then read up to DELI. Every byte is kept
                    // in the result, including those between stages. The parser does not check the
                    // check code; that is left to the decoder.
                    while (sp.BytesToRead > 0)
                    {
                        // BytesToRead was just seen above zero, so this ReadByte returns at once
                        // instead of waiting for ReadTimeout.
                        byte cRcvData = (byte)sp.ReadByte();
                        // The byte is stored before the stage test, so the DELI that ends the
                        // frame is part of the returned array too.
                        lstRtn.Add(cRcvData);

                        if (!isCompleteSTX)
                        {
                            // Bytes between SOH and STX are kept without being examined. Only the
                            // STX value moves the parser to the next stage.
                            if (cRcvData == NECBinaryCmd.STX) isCompleteSTX = true;
                        }
                        else if (!isCompleteETX)
                        {
                            // Bytes between STX and ETX are kept as they come. The first ETX value
                            // after STX ends this stage.
                            if (cRcvData == NECBinaryCmd.ETX) isCompleteETX = true;
                        }
                        else if (!isCompleteCC)
                        {
                            isCompleteCC = true;
                        }
                        else
                        {
                            // The break only happens after ETX and the check byte have been seen.
                            // A DELI value arriving earlier is kept as ordinary data and does not
                            // end the frame.
                            if (cRcvData == NECBinaryCmd.DELI) break;
                        }

                        // The port buffer can empty in the middle of a frame because bytes arrive
                        // slowly at 9600 baud. This waits up to the same timeout for more data. If
                        // none comes, the outer loop ends and the partial frame is returned for
                        // the decoder to reject.
                        if (sp.BytesToRead == 0)
                        {
                            // The wait is restarted after every pause, so a frame that stalls
                            // several times can take several full timeouts in total.
                            for (int j = 0; j < Properties.Settings.Default.CmdWaitRespTime100ms; ++j)
                            {
                                Thread.Sleep(100);
                                // Leaves the wait early when data shows up, so the parser
                                // continues without sleeping out the remaining ticks.
                                if (sp.BytesToRead > 0) break;
                            }
                        }
                    }
                }
            }

            // The result is empty, SOH alone, a partial frame, or a frame up to and including
            // DELI. Judging which one it is, is left to the callers' decoders.
            return lstRtn.ToArray();
        }

        /// <summary>
        /// Asks with the ID_ALL destination so the display answers whatever ID it is set to. On
        /// success MonitorID holds that ID, and every later command on the LAN path is addressed
        /// with it. On failure the out value is left as the ID_ALL destination.
        /// </summary>
        private bool GetMonitorID(SerialPort sp, NetworkStream ns, out NECBinaryDestination MonitorID)
        {
            bool isRtn = false;
            // ID_ALL serves both as the address of this query and as the value left in MonitorID
            // when the query fails.
            MonitorID = new NECBinaryDestination(NECBinaryDestination.DesticationDef.ID_ALL);

            // With neither a port nor a stream there is nothing to send, so the method returns
            // false with the ID_ALL default.
            if ((sp != null) || (ns != null))
            {
                // A new encoder for this call. The same instance later decodes the reply.
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request for the MISC page's MISC_DEV_ID code, addressed with
                // ID_ALL.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.MISC, (byte)IRControlCode2.MISC_DEV_ID);
                // sp takes priority when it is non-null. The LAN worker passes null for sp, so its
                // requests go out over the stream.
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                // An empty array means no SOH arrived, so decoding is skipped and the method
                // returns false.
                if (rcvData.Length > 0)
                {
                    // The decoder gets the same destination and codes that were encoded, so this
                    // reply is checked against this request.
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.MISC, (byte)IRControlCode2.MISC_DEV_ID);
                    // A null reply object and a non-zero result code both leave the ID_ALL default
                    // in place and return false.
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Only the low byte of the reply value is used as the ID.
                        byte value = (byte)dataRep.CurrentValue;
                        // The destination is built from the raw byte. For example, a reply value
                        // of 0x0005 gives the destination built from 5.
                        MonitorID = new NECBinaryDestination(value);
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Sends the "C217" request and expects a reply checked against "C317". The reply payload
        /// is hex text, two digits per character: "4142" becomes "AB". The payload is expected to
        /// hold an even number of hex digits. Pairs that are not valid hex are skipped silently and
        /// do not fail the call. Any non-empty payload counts as success, even if every pair was
        /// skipped and modelName stays empty.
        /// </summary>
        private bool GetModelName(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out string modelName)
        {
            bool isRtn = false;
            // Starts empty, so a failed call hands back an empty name, never null.
            modelName = string.Empty;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The model-name request carries no parameter text.
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "C217", string.Empty);
                // Uses the serial port when one is given, otherwise the network stream.
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The reply must match the expected "C317" code for this destination. Only a
                    // non-empty string returned from the decoder is treated as a payload below.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "C317");
                    if (!string.IsNullOrEmpty(dataRep))
                    {
                        // Walks the payload two characters at a time. Payload "504E" gives two
                        // passes, at i = 0 and i = 2.
                        for (int i = 0; i < dataRep.Length; i += 2)
                        {
                            byte value = 0x00;
                            // HexNumber accepts either letter case, so "4a" and "4A" both give
                            // 0x4A.
                            if (byte.TryParse(dataRep.Substring(i, 2),
                                             System.Globalization.NumberStyles.HexNumber,
                                             null, out value))
                            {
                                // Each byte becomes one char with the same code value, so a byte
                                // above 0x7F becomes a character in the U+0080 to U+00FF range. It
                                // is not decoded as a multi-byte sequence.
                                modelName += ((char)value).ToString();
                            }
                        }
                        // Success is decided by the payload being present, not by how many pairs
                        // parsed.
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Same hex-pairs-to-text decoding as the model name, with the "C216"/"C316" pair. Success
        /// only requires a non-empty payload.
        /// </summary>
        private bool GetSerialNumber(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out string serialNumber)
        {
            bool isRtn = false;
            // Starts empty so the caller never receives null, even on failure.
            serialNumber = string.Empty;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The serial-number request has no parameter text and expects a reply checked
                // against "C316".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "C216", string.Empty);
                // Uses the same channel choice as every reader: serial if sp is set, otherwise the
                // stream.
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The decoder's output is empty or null when the reply cannot be used for this
                    // destination and code. Those cases fail below.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "C316");
                    if (!string.IsNullOrEmpty(dataRep))
                    {
                        // Walks the payload two characters at a time. For example, "3132" yields
                        // the text "12".
                        for (int i = 0; i < dataRep.Length; i += 2)
                        {
                            byte value = 0x00;
                            if (byte.TryParse(dataRep.Substring(i, 2),
                                             System.Globalization.NumberStyles.HexNumber,
                                             null, out value))
                            {
                                // Characters are appended in payload order, so the serial number
                                // keeps the order the display sent.
                                serialNumber += ((char)value).ToString();
                            }
                        }
                        // As with the model name, a payload whose pairs all fail to parse still
                        // returns true, with an empty serial number.
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The reply payload is two hex digits of result, two of group, then the revision text. The
        /// revision text is kept as it arrives and is not hex-decoded like the model name. Both
        /// result and group must be 00. A payload of exactly four digits is rejected by the length
        /// check, so a success always has at least one revision character.
        /// </summary>
        private bool GetRevision(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out string Revision)
        {
            bool isRtn = false;
            // Starts empty so a failed call returns an empty revision, never null.
            Revision = string.Empty;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The revision request carries the parameter text "00".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "CA02", "00");
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The reply is checked against "CB02". What remains is the result, group and
                    // revision text laid out in the summary above.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "CB02");
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length > 4))
                    {
                        // The first two digits are the result code. If they do not parse, res
                        // stays 0xFF and the check fails.
                        string sRes = dataRep.Substring(0, 2); // from Info. Response
                        byte res = 0xFF;
                        if (byte.TryParse(sRes,
                                         System.Globalization.NumberStyles.HexNumber,
                                         null, out res) && (res == 0x00))
                        {
                            // Digits three and four are the group, and they must also be 00.
                            string sGroup = dataRep.Substring(2, 2); // from Info. Response
                            byte group = 0xFF;
                            if ((byte.TryParse(sGroup,
                                              System.Globalization.NumberStyles.HexNumber,
                                              null, out group) && (group == 0x00)))
                            {
                                // Everything after the first four digits. For example, payload
                                // "0000R1.2" gives "R1.2".
                                Revision = dataRep.Substring(4);
                                isRtn = true;
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The payload is decoded from hex pairs into text, then split on spaces; empty pieces from
        /// repeated spaces are dropped. For example, decoded text "A1  B2 C3" yields three
        /// versions. Success only needs a non-empty payload, so Versions can be empty on success.
        /// The serial worker treats an empty array as a failed attempt.
        /// </summary>
        private bool GetFwAllVersion(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out string[] Versions)
        {
            // Collects the non-empty version strings. It becomes the out array on every path, so
            // Versions is never null.
            List<string> lstRtnVersions = new List<string>();
            bool isRtn = false;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The FW version request carries no parameter text.
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "C03E", string.Empty);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The reply is checked against "C13E" before the payload is used.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "C13E");
                    if (!string.IsNullOrEmpty(dataRep))
                    {
                        // The decoded text is built in full before splitting, so a 0x20 byte in
                        // the payload acts as a separator.
                        string allVer = string.Empty;
                        for (int i = 0; i < dataRep.Length; i += 2)
                        {
                            byte value = 0x00;
                            if (byte.TryParse(dataRep.Substring(i, 2),
                                             System.Globalization.NumberStyles.HexNumber,
                                             null, out value))
                            {
                                allVer += ((char)value).ToString();
                            }
                        }
                        // Split on one space gives an empty piece for each extra space and for a
                        // leading or trailing space. Those pieces are dropped just below.
                        string[] aryAllVers = allVer.Split(' ');
                        isRtn = true;
                        foreach (var val in aryAllVers)
                        {
                            // Drops the empty pieces. For example, " A B " gives only "A" and "B".
                            if (val.Length > 0)
                            {
                                lstRtnVersions.Add(val);
                            }
                        }
                    }
                }
            }

            // Assigned after the if blocks, so on failure Versions is an empty array rather than
            // unassigned or null.
            Versions = lstRtnVersions.ToArray();
            return isRtn;
        }

        /// <summary>
        /// The payload must be exactly 18 hex digits: 2 for result, "02", "04", then 12 digits for
        /// six bytes. The six bytes are rewritten as upper-case pairs joined by colons, so
        /// "001a2b3c4d5e" becomes "00:1A:2B:3C:4D:5E". The "02" and "04" checks are exact,
        /// case-sensitive string matches.
        /// </summary>
        private bool GetMacAddress(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out string address)
        {
            bool isRtn = false;
            // Starts empty, so the caller gets an empty string on any failure.
            address = string.Empty;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The MAC request carries the parameter text "02".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "C22A", "02");
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The reply is checked against "C32A". The payload is then held to the exact
                    // 18-digit layout described above.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "C32A");
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == 18))
                    {
                        // Result code in the first two digits. A value that does not parse leaves
                        // res at 0xFF, which fails the test.
                        string sRes = dataRep.Substring(0, 2); // from Info. Response
                        byte res = 0xFF;
                        if (byte.TryParse(sRes,
                                          System.Globalization.NumberStyles.HexNumber,
                                          null, out res) && (res == 0x00))
                        {
                            // Both fixed fields must match before the six address bytes are read.
                            // Any other values fail the call without an address.
                            if ((string.Compare(dataRep.Substring(2, 2), "02") == 0) &&
                                (string.Compare(dataRep.Substring(4, 2), "04") == 0))
                            {
                                // Holds the upper-case two-digit groups in address order, ready
                                // for joining with colons.
                                List<string> lstTemp = new List<string>();
                                // Reads the pairs at offsets 6, 8, 10, 12, 14 and 16, the last
                                // twelve digits of the payload.
                                for (int i = 0; i < 6; ++i)
                                {
                                    byte value = 0x00;
                                    if (byte.TryParse(dataRep.Substring(6 + (i * 2), 2),
                                        System.Globalization.NumberStyles.HexNumber,
                                        null, out value))
                                    {
                                        // A pair that fails to parse is left out. The string would
                                        // then hold fewer than six groups, but the call still
                                        // reports success.
                                        lstTemp.Add(value.ToString("X2"));
                                    }
                                }
                                // Joins the kept groups with colons. Six groups give 17
                                // characters.
                                address = string.Join(":", lstTemp);

                                isRtn = true;
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Each hex pair of the payload becomes one status byte, kept in the order received.
        /// Success needs at least one pair to parse, so the caller can rely on a non-empty array
        /// when this returns true.
        /// </summary>
        private bool GetSelfDiagnosisStatus(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out byte[] status)
        {
            // Collects the parsed status bytes. It becomes the out array on every path, so status
            // is never null.
            List<byte> lstRtn = new List<byte>();
            bool isRtn = false;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The status request has no parameter text and is checked against reply code "A1".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "B1", string.Empty);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "A1");
                    // A payload shorter than two digits cannot hold one status byte, so it fails
                    // here.
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length >= 2))
                    {
                        // Walks the payload two digits at a time. For example, "00B0" gives the
                        // bytes 0x00 and 0xB0.
                        for (int i = 0; i < dataRep.Length; i += 2)
                        {
                            byte value = 0x00;
                            if (byte.TryParse(dataRep.Substring(i, 2),
                                              System.Globalization.NumberStyles.HexNumber,
                                              null, out value))
                            {
                                // The codes keep the order they arrived in. AddListViewItem
                                // depends on that order to pick the code shown in the status cell.
                                lstRtn.Add(value);
                                // The first pair that parses decides success. A pair that fails
                                // later is just skipped.
                                isRtn = true;
                            }
                        }
                    }
                }
            }

            // Assigned on every path. On failure it is an empty array.
            status = lstRtn.ToArray();
            return isRtn;
        }

        /// <summary>
        /// Two-command exchange: first select sensor id, then read the current temperature. The
        /// read only happens after the display echoes back the same id with result 0, so the value
        /// returned belongs to the requested sensor. Returns false and degree 0 if either exchange
        /// fails; the caller retries both steps together.
        /// </summary>
        private bool GetCurrentTemperature(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, UInt16 id, out float degree)
        {
            // Starts at 0, so any failure reports 0 degrees together with false.
            degree = 0.0f;
            bool isRtn = false;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A set-parameter request whose value is the sensor id, so the display switches to
                // that sensor before the read.
                byte[] cmdData = necCmd.EncodeSetPara(MonitorID,
                    (byte)IRControlCode1.MISC, (byte)IRControlCode2.SEL_CURRENT_TEMPERATURE_SENSOR, id);
                // Same channel choice as every other reader: the serial port if sp is set,
                // otherwise the stream.
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.SetParamRep dataRep = necCmd.DecodeSetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.MISC, (byte)IRControlCode2.SEL_CURRENT_TEMPERATURE_SENSOR);
                    // A null reply, a non-zero result or a different echoed id all skip the read,
                    // and the method returns false.
                    if ((dataRep != null) && (dataRep.Result == 0x00) && (dataRep.SettingValue == id))
                    {
                        // A new encoder for the second exchange. The first one is not reused.
                        necCmd = new NECBinaryCmd();
                        // Reads the CURRENT_TEMPERATURE value, which belongs to the sensor just
                        // selected.
                        cmdData = necCmd.EncodeGetPara(MonitorID,
                            (byte)IRControlCode1.MISC, (byte)IRControlCode2.CURRENT_TEMPERATURE);
                        // The read goes over the same channel as the selection did.
                        rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                        if (rcvData.Length > 0)
                        {
                            NECBinaryCmd.GetParamRep dataRep2 = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                                (byte)IRControlCode1.MISC, (byte)IRControlCode2.CURRENT_TEMPERATURE);
                            // Only a decodable reply with result 0 is used. Anything else leaves
                            // degree at 0 and returns false.
                            if ((dataRep2 != null) && (dataRep2.Result == 0x00))
                            {
                                Int16 value = (Int16)(dataRep2.CurrentValue);
                                // The reply is a 16-bit two's-complement value. Worked numbers:
                                // raw 0x0032 is 50; raw 0xFFF6 has the top bit set, so (0xFFF6 ^
                                // 0xFFFF) + 1 = 10, negated to -10.
                                if ((dataRep2.CurrentValue & (0x8000)) != 0x0000)
                                {
                                    value = (Int16)(((dataRep2.CurrentValue ^ (0xFFFF)) + 1) * -1);
                                }

                                // The raw count is in half-degree steps: 50 gives 25.0 and -10
                                // gives -5.0. The float keeps the .5 steps, which the LAN log
                                // prints with one decimal place.
                                degree = value / 2.0f;
                                // Set only after both exchanges have succeeded and the value has
                                // been converted.
                                isRtn = true;
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Same select-then-read pattern as the temperature read, using the fan sensor codes. Any
        /// reply with result 0 counts as success, including values outside 0..2, which become
        /// "Unknown" rather than a failure.
        /// </summary>
        private bool GetCurrentFanStatus(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, UInt16 id, out string sts)
        {
            bool isRtn = false;
            // Starts empty, so a failed call returns an empty status text.
            sts = string.Empty;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // Selects the fan sensor by id before its status is read, in the same way the
                // temperature sensor is selected.
                byte[] cmdData = necCmd.EncodeSetPara(MonitorID,
                    (byte)IRControlCode1.MISC, (byte)IRControlCode2.SEL_CURRENT_FAN_SENSOR, id);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.SetParamRep dataRep = necCmd.DecodeSetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.MISC, (byte)IRControlCode2.SEL_CURRENT_FAN_SENSOR);
                    // The echoed id must equal the requested one. Otherwise the status read below
                    // is skipped.
                    if ((dataRep != null) && (dataRep.Result == 0x00) && (dataRep.SettingValue == id))
                    {
                        // A new encoder for the status read, separate from the one that made the
                        // selection.
                        necCmd = new NECBinaryCmd();
                        // Reads the CURRENT_FAN_STATUS value of the fan just selected.
                        cmdData = necCmd.EncodeGetPara(MonitorID,
                            (byte)IRControlCode1.MISC, (byte)IRControlCode2.CURRENT_FAN_STATUS);
                        rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                        if (rcvData.Length > 0)
                        {
                            NECBinaryCmd.GetParamRep dataRep2 = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                                (byte)IRControlCode1.MISC, (byte)IRControlCode2.CURRENT_FAN_STATUS);
                            // Only a reply with result 0 reaches the mapping. Anything else
                            // returns false with an empty text.
                            if ((dataRep2 != null) && (dataRep2.Result == 0x00))
                            {
                                isRtn = true;
                                // Maps the raw value to text. These strings are what FanStatus
                                // stores and what the log prints.
                                switch (dataRep2.CurrentValue)
                                {
                                    case 0:
                                        sts = "Off";
                                        break;
                                    case 1:
                                        sts = "On";
                                        break;
                                    case 2:
                                        sts = "Error";
                                        break;
                                    default:
                                        sts = "Unknown";
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads the MISC page's FAN_CNTR_SETTING value and keeps its low byte. A missing reply, a
        /// null decode or a non-zero result returns false with 0.
        /// </summary>
        private bool GetFanControlSetting(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out byte setting)
        {
            bool isRtn = false;
            setting = 0x00;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request for FAN_CNTR_SETTING, addressed with the given
                // MonitorID.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.MISC, (byte)IRControlCode2.FAN_CNTR_SETTING);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.MISC, (byte)IRControlCode2.FAN_CNTR_SETTING);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // The cast keeps only the low byte. For example, 0x0102 would give 0x02.
                        setting = (byte)dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_REV_MODE from the DEV_SPEED page. Like the fan control read, it keeps only the
        /// low byte of the reply value.
        /// </summary>
        private bool GetFanSpeed(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out byte speed)
        {
            bool isRtn = false;
            speed = 0x00;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the DEV_SPEED page.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_REV_MODE);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_REV_MODE);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Low byte only. The LAN worker logs it through InfoDispData.GetFanSpeed.
                        speed = (byte)dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR1 and returns the 16-bit reply value unchanged. The LAN log prints
        /// it with a "C" after it, without the halving the current temperatures get.
        /// </summary>
        private bool GetFanCtrlSensor1(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 temp)
        {
            bool isRtn = false;
            temp = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the DEV_SPEED page for sensor 1.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR1);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR1);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // The whole 16-bit value is kept, with no sign handling.
                        temp = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR1_DIFF as a raw unsigned 16-bit value. It follows the same failure
        /// rule as the other get-parameter readers.
        /// </summary>
        private bool GetFanCtrlSensor1Diff(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 diff)
        {
            bool isRtn = false;
            diff = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // Same page as sensor 1, with the diff code.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR1_DIFF);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR1_DIFF);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Stored as received. The caller keeps it in FanCtrlSensor1Diff.
                        diff = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR2. Apart from the code it is the same as the sensor 1 read, and the
        /// value is returned unchanged.
        /// </summary>
        private bool GetFanCtrlSensor2(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 temp)
        {
            bool isRtn = false;
            temp = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the DEV_SPEED page for sensor 2.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR2);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR2);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Raw 16-bit value, with no conversion.
                        temp = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR2_DIFF as a raw unsigned value. A null reply or a non-zero result
        /// returns false with 0.
        /// </summary>
        private bool GetFanCtrlSensor2Diff(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 diff)
        {
            bool isRtn = false;
            diff = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // Same page as sensor 2, with the diff code.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR2_DIFF);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR2_DIFF);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Kept as received for FanCtrlSensor2Diff.
                        diff = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR3. This completes the three sensor reads, which differ only in
        /// their code.
        /// </summary>
        private bool GetFanCtrlSensor3(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 temp)
        {
            bool isRtn = false;
            temp = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the DEV_SPEED page for sensor 3.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR3);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR3);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Raw 16-bit value, returned unchanged.
                        temp = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads FAN_CNTR_SENSOR3_DIFF. Like the other diff reads, the value is unsigned and not
        /// converted.
        /// </summary>
        private bool GetFanCtrlSensor3Diff(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 diff)
        {
            bool isRtn = false;
            diff = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // Same page as sensor 3, with the diff code.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR3_DIFF);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.DEV_SPEED, (byte)IRControlCode2.FAN_CNTR_SENSOR3_DIFF);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Kept as received for FanCtrlSensor3Diff.
                        diff = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads ON_TIME from the Usage page as a raw 16-bit count. InfoDispData.GetHoursRunningOn
        /// formats it for the LAN log.
        /// </summary>
        private bool GetHoursRunningOn(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 time)
        {
            bool isRtn = false;
            time = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the Usage page.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.Usage, (byte)IRControlCode2.ON_TIME);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.Usage, (byte)IRControlCode2.ON_TIME);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // The value is stored raw. Any formatting happens when it is displayed.
                        time = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads Running_TIME from the Usage page, with the same rules as the ON_TIME read.
        /// InfoDispData.GetHoursRunningTotal formats it for the log.
        /// </summary>
        private bool GetHoursRunningTotal(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 time)
        {
            bool isRtn = false;
            time = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the Usage page with the total-time code.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.Usage, (byte)IRControlCode2.Running_TIME);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.Usage, (byte)IRControlCode2.Running_TIME);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // The value is stored raw, with no conversion.
                        time = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The payload must be exactly 10 hex digits: status (2), horizontal frequency (4),
        /// vertical frequency (4). For example, "00" + "01F4" + "003C" gives status 0, HFreq 500,
        /// VFreq 60. The fields are filled one by one, so a parse failure part way leaves the
        /// earlier fields set in timing while returning false.
        /// </summary>
        private bool GetTimingReport(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out InfoDispData.TimingReport timing)
        {
            bool isRtn = false;
            // A new report even on failure, so the caller never gets null. Fields that were not
            // parsed keep the report's initial values.
            timing = new InfoDispData.TimingReport();

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The timing request has no parameter text and expects a reply checked against
                // "4E".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "07", string.Empty);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "4E");
                    // Any length other than 10 digits fails before parsing, so a short or padded
                    // payload is never split.
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == (2 + 4 + 4)))
                    {
                        // The first two digits hold the status field.
                        string sStatus = dataRep.Substring(0, 2);
                        byte status = 0xFF;
                        if (byte.TryParse(sStatus, 
                            System.Globalization.NumberStyles.HexNumber, 
                            null, out status))
                        {
                            timing.Status = status;

                            // Digits 2 to 5 hold the horizontal frequency, a 4-digit hex value
                            // from 0 to 65535.
                            string sHFreq = dataRep.Substring(2, 4);
                            ushort hFreq = 0x0000;
                            if (ushort.TryParse(sHFreq, 
                                System.Globalization.NumberStyles.HexNumber, 
                                null, out hFreq))
                            {
                                timing.HFreq = hFreq;

                                // Digits 6 to 9 hold the vertical frequency.
                                string sVFreq = dataRep.Substring(6, 4);
                                ushort vFreq = 0x0000;
                                if (ushort.TryParse(sVFreq,
                                    System.Globalization.NumberStyles.HexNumber,
                                    null, out vFreq))
                                {
                                    timing.VFreq = vFreq;
                                    // True only when all three fields parsed.
                                    isRtn = true;
                                }
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The payload must be 14 hex digits: result (2), a fixed 8-digit echo compared
        /// case-insensitively to "D6000004", then a 4-digit value. Only the low 8 bits of that
        /// value are kept as the status, so 0x0104 would give 0x04.
        /// </summary>
        private bool GetPowerStatus(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out byte status)
        {
            bool isRtn = false;
            // Starts at 0, which is what the caller gets on any failure.
            status = 0x00;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The power status request carries no parameter text.
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "01D6", string.Empty);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    // The expected reply code "02" is shorter than the request code. The remaining
                    // 14 digits hold the result, the echo and the value.
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "02");
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == 14))
                    {
                        string sRes = dataRep.Substring(0, 2); // from Info. Response
                        byte res = 0xFF;
                        if (byte.TryParse(sRes,
                                          System.Globalization.NumberStyles.HexNumber,
                                          null, out res) && (res == 0x00) &&
                            (string.Compare("D6000004", dataRep.Substring(2, 8), true) == 0))
                        {
                            ushort dtmp = 0x0000;
                            // The last four digits hold the value. Hex parsing accepts either
                            // letter case.
                            if (ushort.TryParse(dataRep.Substring(10, 4),
                                System.Globalization.NumberStyles.HexNumber, 
                                null, out dtmp))
                            {
                                // The cast drops the high byte. InfoDispData.GetPowerStatus turns
                                // the kept byte into the text shown in the Power column.
                                status = (byte)dtmp;
                                isRtn = true;
                            }
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The expected reply prefix "CB0B00" is longer than the request code, so what is left is
        /// exactly two hex digits. They are taken as the mode itself; no separate result byte is
        /// checked here.
        /// </summary>
        private bool GetPowerSaveMode(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out byte mode)
        {
            bool isRtn = false;
            // Starts at 0, which is what the caller gets on failure.
            mode = 0x00;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The power-save request carries the parameter text "00".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "CA0B", "00");
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "CB0B00");
                    // Only a two-digit remainder is accepted. Anything longer or shorter fails
                    // without parsing.
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == 2))
                    {
                        string sRes = dataRep.Substring(0, 2); // from Info. Response
                        byte res = 0xFF;
                        if (byte.TryParse(sRes,
                                          System.Globalization.NumberStyles.HexNumber,
                                          null, out res))
                        {
                            // The parsed byte is the mode. InfoDispData.GetPowerSaveModeSetting
                            // turns it into text for the LAN log.
                            mode = res;
                            isRtn = true;
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// A reply with a non-zero result still counts as success, with hReso forced to 0. Only a
        /// missing or undecodable reply fails. AddListViewItem shows "No Signal" when both H and V
        /// are 0, so this case is not retried.
        /// </summary>
        private bool GetHResolution(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 hReso)
        {
            bool isRtn = false;
            // Starts at 0 for the failure path.
            hReso = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the CONFIG_CONTROL page for the horizontal size.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.CONFIG_CONTROL, (byte)IRControlCode2.DISP_SIZE_H);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.CONFIG_CONTROL, (byte)IRControlCode2.DISP_SIZE_H);
                    // Any decodable reply ends the retries for this step. Only a reply that cannot
                    // be decoded is retried.
                    if (dataRep != null)
                    {
                        if (dataRep.Result == 0x00)
                        {
                            hReso = dataRep.CurrentValue;
                        }
                        else
                        {
                            hReso = 0x0000;
                        }
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Same rule as the horizontal read: a non-zero result gives 0 and success, not a retry.
        /// </summary>
        private bool GetVResolution(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 vReso)
        {
            bool isRtn = false;
            // Starts at 0 for the failure path.
            vReso = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request on the CONFIG_CONTROL page for the vertical size.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.CONFIG_CONTROL, (byte)IRControlCode2.DISP_SIZE_V);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.CONFIG_CONTROL, (byte)IRControlCode2.DISP_SIZE_V);
                    // Any decodable reply counts, whatever its result code.
                    if (dataRep != null)
                    {
                        if (dataRep.Result == 0x00)
                        {
                            vReso = dataRep.CurrentValue;
                        }
                        else
                        {
                            vReso = 0x0000;
                        }
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// Reads INPUT_TERMINAL1 from the INPUT_CONTROL page and returns the raw value.
        /// InfoDispData.GetCurrentInputSource turns it into the Input column text.
        /// </summary>
        private bool GetInputSource(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out UInt16 source)
        {
            bool isRtn = false;
            source = 0x0000;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // A get-parameter request for the current input terminal.
                byte[] cmdData = necCmd.EncodeGetPara(MonitorID,
                    (byte)IRControlCode1.INPUT_CONTROL, (byte)IRControlCode2.INPUT_TERMINAL1);
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    NECBinaryCmd.GetParamRep dataRep = necCmd.DecodeGetParaRsp(rcvData, MonitorID,
                        (byte)IRControlCode1.INPUT_CONTROL, (byte)IRControlCode2.INPUT_TERMINAL1);
                    if ((dataRep != null) && (dataRep.Result == 0x00))
                    {
                        // Kept as received, with no conversion here.
                        source = dataRep.CurrentValue;
                        isRtn = true;
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The payload must be exactly two hex digits. Any value other than 0xFF sets IsFPGA. 0xFF
        /// means not present and still counts as a successful read.
        /// </summary>
        private bool GetWithOrWithoutFPGA(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out bool IsFPGA)
        {
            bool isRtn = false;
            // Starts false, which is also the result when the reply is 0xFF.
            IsFPGA = false;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The request uses a longer command code with the parameter "0001". The reply must
                // match "CB00002600".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "CA00002600", "0001");
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "CB00002600");
                    // Only a two-digit payload is accepted, so the whole string is parsed as one
                    // byte below.
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == 2))
                    {
                        byte value = 0xFF;
                        // Parses the whole payload. For example, "00" gives 0x00 and so IsFPGA
                        // true, while "FF" leaves it false.
                        if (byte.TryParse(dataRep,
                                          System.Globalization.NumberStyles.HexNumber,
                                          null, out value))
                        {
                            if (value != 0xFF)
                            {
                                IsFPGA = true;
                            }
                            isRtn = true;
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// The payload must be exactly two hex digits. 1 maps to WITHOUT_FPGA, 0 to WITH_FPGA, and
        /// any other value to UNKOWN. All three count as success, so UNKOWN is never retried.
        /// </summary>
        private bool GetHwType(SerialPort sp, NetworkStream ns, NECBinaryDestination MonitorID, out HW_TYPE type)
        {
            bool isRtn = false;
            // Starts as UNKOWN, which is also the value left on failure.
            type = HW_TYPE.UNKOWN;

            if ((sp != null) || (ns != null))
            {
                NECBinaryCmd necCmd = new NECBinaryCmd();
                // The request uses the code "CA000009" with the parameter "008501". The reply must
                // match "CB00000900".
                byte[] cmdData = necCmd.EncodeCommand(MonitorID, "CA000009", "008501");
                byte[] rcvData = (sp == null) ? SendRcvLan(ns, cmdData) : SendRcvSerial(sp, cmdData);
                if (rcvData.Length > 0)
                {
                    string dataRep = necCmd.DecodeCommandRsp(rcvData, MonitorID, "CB00000900");
                    // Only a two-digit payload goes on to parsing.
                    if ((!string.IsNullOrEmpty(dataRep)) && (dataRep.Length == 2))
                    {
                        int prodType = 0;
                        // Parsed into an int, so any two-digit hex value from 0 to 255 is accepted
                        // before the mapping below.
                        if (int.TryParse(dataRep,
                                         System.Globalization.NumberStyles.HexNumber,
                                         null, out prodType))
                        {
                            if (prodType == 1)
                            {
                                type = HW_TYPE.WITHOUT_FPGA;
                            }
                            else if (prodType == 0)
                            {
                                type = HW_TYPE.WITH_FPGA;
                            }
                            else
                            {
                                type = HW_TYPE.UNKOWN;
                            }

                            isRtn = true;
                        }
                    }
                }
            }

            return isRtn;
        }

        /// <summary>
        /// BackgroundWorker body for one display on a serial port. It fills the InfoDispData passed
        /// as the argument in place, so the UI thread reads the results from that same object after
        /// the dialog closes. Steps run in a fixed order, and the first step that runs out of
        /// retries ends the whole run with an exception.
        /// </summary>
        private void DoGetInfoFrom232C(object sender, DoWorkEventArgs e)
        {
            // The object BtnStart_Click built, with IsGetRS232C, ComPort and MonitorID already
            // set. Every result below is written into it.
            InfoDispData data = e.Argument as InfoDispData;
            // The worker that raised this event, used for ReportProgress and for checking
            // CancellationPending.
            BackgroundWorker bw = sender as BackgroundWorker;

            // The using block closes and disposes the port on every exit: normal end, a cancel
            // return, or an exception.
            using (SerialPort sp = new SerialPort())
            {
                // Fixed framing of 9600 baud, 8 data bits, no parity, one stop bit. Only the port
                // name comes from the user's choice.
                sp.Parity   = Parity.None;
                sp.StopBits = StopBits.One;
                sp.DataBits = 8;
                // The port name comes from the ComPortData chosen in CmbBx232C.
                sp.PortName = data.ComPort.PortName;
                sp.BaudRate = 9600;
                // ReadByte is only called after BytesToRead shows data, so this 10 s timeout acts
                // only as a backstop against a blocked read.
                sp.ReadTimeout = 10000; // milisec

                // Every failure inside, including Open and the step exceptions, goes through the
                // catch below, which logs it before rethrowing.
                try
                {
                    // Retry count
                    int retryCnt = Properties.Settings.Default.CmdTryCnt;

                    // Logged before Open, so a failed open still leaves a start line in the log.
                    Console.WriteLine("Start getting information via COM port.");
                    // Open throws when the port is missing or busy. The catch then ends the run
                    // with that message.
                    sp.Open();
                    // Clears both buffers once after opening, so bytes left from an earlier
                    // session do not reach the first command.
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();

                    // Per-step success flag. Each step resets it before its retry loop.
                    bool isGetInfoSuccess = false;

                    // Get Model Name
                    isGetInfoSuccess = false;
                    // Each step resets the try count, so every step gets the full CmdTryCnt tries.
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    // Each step reports 1 together with its label as the progress step.
                    bw.ReportProgress(1, "Model Name");
                    Console.WriteLine("Start : Model Name");
                    // Retry pattern used by every step below: up to CmdTryCnt attempts, with
                    // WaitTimeAtRetry100ms × 100 ms between them. Cancellation is checked every
                    // 100 ms during that wait. The number logged in "Error(n)" is the number of
                    // tries left, so the last failure logs Error(0).
                    while (retryCnt > 0)
                    {
                        string model = string.Empty;
                        // The serial path passes null for the stream and addresses every command
                        // with the ID the user chose.
                        if (GetModelName(sp, null, data.MonitorID, out model))
                        {
                            // Stored at once, because the model check that follows reads it from
                            // the data object.
                            data.ModelName = model;
                            isGetInfoSuccess = true;
                            // The model name is logged here so a mismatch that stops the run can
                            // be traced in Console.log.
                            Console.WriteLine("Model Name is " + data.ModelName + ".");
                            Console.WriteLine("Success : Model Name");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Model Name");
                        // With WaitTimeAtRetry100ms at 10, the pause is about 1 s. It also runs
                        // after the last failed try, before the loop ends.
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Model Name");
                                // Returning with e.Cancel set ends the worker without an error.
                                // The using block closes the port on this path too.
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }
                    // Reached with false only when every try failed.
                    if (!isGetInfoSuccess)
                    {
                        // Thrown inside the try, so the catch below logs it and rethrows it with
                        // the same message.
                        throw new Exception("Cannot get Model Name from Monitor.");
                    }

                    // Check model name
                    isGetInfoSuccess = false;
                    // The model name must match one of TargetModelNames, ignoring case. This check
                    // runs before any other query, so a display of another model stops the run
                    // after a single command.
                    foreach (var item in Properties.Settings.Default.TargetModelNames)
                    {
                        // Case-insensitive, so a reply in a different letter case still passes.
                        // The FW step below compares case-sensitively.
                        if (string.Compare(data.ModelName, item, true) == 0)
                        {
                            isGetInfoSuccess = true;
                            break;
                        }
                    }
                    if (!isGetInfoSuccess)
                    {
                        // A display of another model ends the run here as an error, not as a
                        // cancel.
                        throw new Exception("Model Name is not matching the target.");
                    }

                    // One cancellation check between steps. A plain return with e.Cancel set ends
                    // the worker as cancelled.
                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Serial Number
                    isGetInfoSuccess = false;
                    // The progress label for this step. The detailed trace of each try goes to the
                    // log.
                    bw.ReportProgress(1, "Serial Number");
                    Console.WriteLine("Start : Serial Number");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        string serial = string.Empty;
                        // Addressed with the same user-chosen ID as the model query.
                        if (GetSerialNumber(sp, null, data.MonitorID, out serial))
                        {
                            // The decoded serial number is stored on the data object that the UI
                            // thread reads after the dialog closes.
                            data.SerialNumber = serial;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Serial Number");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Serial Number");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Serial Number");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    // After CmdTryCnt failures the run stops here. The fields stored by earlier
                    // steps stay on the object.
                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Serial Number from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get MAC Address
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "MAC Address");
                    Console.WriteLine("Start : MAC Address");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        string macAddress = string.Empty;
                        // The MAC query goes to the same display and channel as the steps before
                        // it.
                        if (GetMacAddress(sp, null, data.MonitorID, out macAddress))
                        {
                            // Stored in the colon-separated form GetMacAddress builds, for example
                            // "00:1A:2B:3C:4D:5E".
                            data.MacAddress = macAddress;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : MAC Address");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : MAC Address");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : MAC Address");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    // A MAC failure ends the run. Revision and every later step are then skipped.
                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get MAC Address from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Revision
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Revision");
                    Console.WriteLine("Start : Revision");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        string revision = string.Empty;
                        // The revision query, addressed like the earlier steps.
                        if (GetRevision(sp, null, data.MonitorID, out revision))
                        {
                            // The revision text is stored as the display sent it. The Revision
                            // column shows it unchanged.
                            data.Revision = revision;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Revision");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Revision");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Revision");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    // A revision failure stops the run before the FW version and status steps.
                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Revision from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get FW Version
                    if ((string.Compare(data.ModelName, "PN-V553", false) == 0) ||
                        (string.Compare(data.ModelName, "PN-UN553S", false) == 0) ||
                        (string.Compare(data.ModelName, "PN-UN553V", false) == 0))
                    {
                        // Only the three model names in the condition above, compared
                        // case-sensitively, get FW versions. Other models skip this step, and
                        // their Fw fields keep whatever they held.
                        isGetInfoSuccess = false;
                        // Reported only for the listed models, so other models produce one
                        // progress step fewer.
                        bw.ReportProgress(1, "FW Version");
                        Console.WriteLine("Start : FW Version");
                        retryCnt = Properties.Settings.Default.CmdTryCnt;
                        while (retryCnt > 0)
                        {
                            string[] versions;
                            // True from the reader only means a payload arrived. The version count
                            // is checked next.
                            if (GetFwAllVersion(sp, null, data.MonitorID, out versions))
                            {
                                // A reply that decodes to no version strings is handled like a
                                // failed attempt, so it is retried.
                                if (versions.Length > 0)
                                {
                                    // Index of the next Fw field to fill, from 0 for Fw1 up to 3
                                    // for Fw4.
                                    int cnt = 0;
                                    foreach (var item in versions)
                                    {
                                        // The versions fill Fw1Version to Fw4Version in reply
                                        // order. A fifth or later version is ignored, and with
                                        // fewer than four the remaining fields are left untouched.
                                        switch (cnt)
                                        {
                                            case 0:
                                                data.Fw1Version = item;
                                                Console.WriteLine("FW1 Version : " + data.Fw1Version);
                                                ++cnt;
                                                break;
                                            case 1:
                                                data.Fw2Version = item;
                                                Console.WriteLine("FW2 Version : " + data.Fw2Version);
                                                ++cnt;
                                                break;
                                            case 2:
                                                data.Fw3Version = item;
                                                Console.WriteLine("FW3 Version : " + data.Fw3Version);
                                                ++cnt;
                                                break;
                                            case 3:
                                                data.Fw4Version = item;
                                                Console.WriteLine("FW4 Version : " + data.Fw4Version);
                                                ++cnt;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    // Marks the step successful once at least one version was
                                    // stored.
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Success : FW Version");
                                    break;
                                }
                            }

                            // Reached after a false return and after a true return with no
                            // versions, so both cost one try.
                            --retryCnt;
                            Console.WriteLine("Error(" + retryCnt.ToString() + ") : FW Version");
                            for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                            {
                                if (bw.CancellationPending)
                                {
                                    e.Cancel = true;
                                    Console.WriteLine("Cancelled : FW Version");
                                    return;
                                }
                                Thread.Sleep(100);
                            }
                        }

                        // Only evaluated for the listed models. For other models the flag from the
                        // previous step is not checked again.
                        if (!isGetInfoSuccess)
                        {
                            throw new Exception("Cannot get FW Version from monitor.");
                        }
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Status
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Status");
                    Console.WriteLine("Start : Status");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        byte[] status;
                        // The status codes come back as a non-empty array whenever the reader
                        // returns true.
                        if (GetSelfDiagnosisStatus(sp, null, data.MonitorID, out status))
                        {
                            // A new list is made from the array so the data object does not share
                            // storage with the array the reader returned.
                            data.SelfDiagnosisStatus = new List<byte>(status);
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Status");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Status");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Status");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Status from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Current Temperature
                    data.CurrentTemps.Clear();
                    // Sensors are read in id order from TempSelect.MIN to MAX. The list is cleared
                    // first, so CurrentTemps[i] belongs to sensor MIN + i. If one sensor fails,
                    // the run stops and the list is left partly filled.
                    for (int tempId = (int)TempSelect.MIN;
                        tempId <= (int)TempSelect.MAX; ++tempId)
                    {
                        // Each sensor id is its own step with its own full set of tries.
                        isGetInfoSuccess = false;
                        bw.ReportProgress(1, "Current Temperature " + tempId.ToString());
                        Console.WriteLine("Start : Current Temperature " + tempId.ToString());
                        retryCnt = Properties.Settings.Default.CmdTryCnt;
                        while (retryCnt > 0)
                        {
                            float degree = 0.0f;
                            // The loop index is sent as the sensor selection value, so ids run
                            // from TempSelect.MIN to MAX.
                            if (GetCurrentTemperature(sp, null, data.MonitorID, (UInt16)tempId, out degree))
                            {
                                // Appended, so the list index follows the order in which the
                                // sensors were read.
                                data.CurrentTemps.Add(degree);
                                isGetInfoSuccess = true;
                                Console.WriteLine("Success : Current Temperature " + tempId.ToString());
                                break;
                            }

                            --retryCnt;
                            Console.WriteLine("Error(" + retryCnt.ToString() + ") : Current Temperature " + tempId.ToString());
                            for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                            {
                                if (bw.CancellationPending)
                                {
                                    e.Cancel = true;
                                    Console.WriteLine("Cancelled : Current Temperature " + tempId.ToString());
                                    return;
                                }
                                Thread.Sleep(100);
                            }
                        }

                        if (!isGetInfoSuccess)
                        {
                            // The message names the sensor id that failed, which helps tell the
                            // sensors apart in the error dialog.
                            throw new Exception("Cannot get current temperature " + tempId.ToString() + " from monitor.");
                        }
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Fan Status
                    isGetInfoSuccess = false;
                    // Same ordering rule as the temperatures: FanStatus[i] belongs to fan
                    // FanSelect.MIN + i.
                    data.FanStatus.Clear();
                    // One step per fan id, each with its own tries and progress report.
                    for (int fanId = (int)FanSelect.MIN; fanId <= (int)FanSelect.MAX; ++fanId)
                    {
                        isGetInfoSuccess = false;
                        bw.ReportProgress(1, "Fan Status " + fanId.ToString());
                        Console.WriteLine("Start : Fan Status " + fanId.ToString());
                        retryCnt = Properties.Settings.Default.CmdTryCnt;
                        while (retryCnt > 0)
                        {
                            string fanSts;
                            // Selects this fan and reads its status in one reader call. A failure
                            // in either part retries both.
                            if (GetCurrentFanStatus(sp, null, data.MonitorID, (UInt16)fanId, out fanSts))
                            {
                                // Appended in fan order, as "Off", "On", "Error" or "Unknown".
                                data.FanStatus.Add(fanSts);
                                isGetInfoSuccess = true;
                                Console.WriteLine("Success : Fan Status " + fanId.ToString());
                                break;
                            }

                            --retryCnt;
                            Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Status " + fanId.ToString());
                            for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                            {
                                if (bw.CancellationPending)
                                {
                                    e.Cancel = true;
                                    Console.WriteLine("Cancelled : Fan Status " + fanId.ToString());
                                    return;
                                }
                                Thread.Sleep(100);
                            }
                        }

                        if (!isGetInfoSuccess)
                        {
                            throw new Exception("Cannot get Fan " + fanId.ToString() + " status from monitor.");
                        }
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Fan Control Setting
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Setting");
                    Console.WriteLine("Start : Fan Control Setting");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        byte fanCtrlSetting;
                        // A get-parameter read of the fan control setting, addressed with the
                        // chosen ID.
                        if (GetFanControlSetting(sp, null, data.MonitorID, out fanCtrlSetting))
                        {
                            // Stored as a byte. InfoDispData.GetFanCtrlSetting turns it into text
                            // when needed.
                            data.FanCtrlSetting = fanCtrlSetting;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Setting");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Setting");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Setting");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Setting from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Fan Speed
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Speed");
                    Console.WriteLine("Start : Fan Speed");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        byte fanSpeed;
                        // Reads the fan speed mode byte for this display.
                        if (GetFanSpeed(sp, null, data.MonitorID, out fanSpeed))
                        {
                            // Stored raw. Its text comes from InfoDispData.GetFanSpeed.
                            data.FanSpeed = fanSpeed;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Speed");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Speed");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Speed");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Speed from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor1
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor1");
                    Console.WriteLine("Start : Fan Control Sensor1");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 sens1;
                        // The first of six fan-control reads that run in a fixed order: sensor,
                        // then diff, for sensors 1 to 3.
                        if (GetFanCtrlSensor1(sp, null, data.MonitorID, out sens1))
                        {
                            // Stored raw as the 16-bit value the display returned.
                            data.FanCtrlSensor1 = sens1;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor1");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor1");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Sensor1");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor1 from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor1 (diff)
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor1(diff)");
                    Console.WriteLine("Start : Fan Control Sensor1(diff)");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 diff;
                        // The diff read for sensor 1, run only after the sensor 1 read succeeded.
                        if (GetFanCtrlSensor1Diff(sp, null, data.MonitorID, out diff))
                        {
                            // Stored raw, unsigned.
                            data.FanCtrlSensor1Diff = diff;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor1(diff)");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor1(diff)");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Sensor1(diff)");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor1(diff) from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor2
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor2");
                    Console.WriteLine("Start : Fan Control Sensor2");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 sens2;
                        // The sensor 2 read, with the same retry and cancel rules as the rest.
                        if (GetFanCtrlSensor2(sp, null, data.MonitorID, out sens2))
                        {
                            // Stored raw.
                            data.FanCtrlSensor2 = sens2;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor2");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor2");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Sensor2");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor2 from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor2 (diff)
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor2(diff)");
                    Console.WriteLine("Start : Fan Control Sensor2(diff)");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 diff;
                        // The diff read for sensor 2.
                        if (GetFanCtrlSensor2Diff(sp, null, data.MonitorID, out diff))
                        {
                            // Stored raw, unsigned.
                            data.FanCtrlSensor2Diff = diff;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor2(diff)");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor2(diff)");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Sensor2(diff)");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor2(diff) from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor3
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor3");
                    Console.WriteLine("Start : Fan Control Sensor3");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 sens3;
                        // The sensor 3 read.
                        if (GetFanCtrlSensor3(sp, null, data.MonitorID, out sens3))
                        {
                            // Stored raw.
                            data.FanCtrlSensor3 = sens3;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor3");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor3");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Sensor3");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor3 from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Fan Control Sensor3 (diff)
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Fan Control Sensor3(diff)");
                    Console.WriteLine("Start : Fan Control Sensor3(diff)");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 diff;
                        // The diff read for sensor 3, the last of the fan-control reads.
                        if (GetFanCtrlSensor3Diff(sp, null, data.MonitorID, out diff))
                        {
                            // Stored raw, unsigned.
                            data.FanCtrlSensor3Diff = diff;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Fan Control Sensor3(diff)");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor3(diff)");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Fan Control Fan Control Sensor3(diff)");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Fan Control Sensor3(diff) from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Hours-Running On
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Hours-Running On");
                    Console.WriteLine("Start : Hours-Running On");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 time;
                        // Reads the ON_TIME usage counter.
                        if (GetHoursRunningOn(sp, null, data.MonitorID, out time))
                        {
                            // The raw count is stored. It is formatted only when shown.
                            data.HoursRunningOn = time;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Hours-Running On");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Hours-Running On");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Hours-Running On");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Hours-Running On from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Hours-Running Total
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Hours-Running Total");
                    Console.WriteLine("Start : Hours-Running Total");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 time;
                        // Reads the Running_TIME usage counter.
                        if (GetHoursRunningTotal(sp, null, data.MonitorID, out time))
                        {
                            // The raw count is stored.
                            data.HoursRunningTotal = time;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Hours-Running Total");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Hours-Running Total");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Hours-Running Total");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Hours-Running Total from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get input source
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Input Source");
                    Console.WriteLine("Start : Input Source");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 source;
                        // Reads the current input terminal code.
                        if (GetInputSource(sp, null, data.MonitorID, out source))
                        {
                            // The raw code is stored. The Input column shows it through
                            // InfoDispData.GetCurrentInputSource.
                            data.InputSource = source;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Input Source");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Input Source");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Input Source");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get current Input Source from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Timing Report
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Timing Report");
                    Console.WriteLine("Start : Timing Report");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        InfoDispData.TimingReport timing;
                        // A report is stored only when all three of its fields parsed.
                        if (GetTimingReport(sp, null, data.MonitorID, out timing))
                        {
                            // Replaces the object's timing report with the one just read.
                            data.Timing = timing;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Timing Report");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Timing Report");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Timing Report");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Timing Report from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Resolution(H)
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "H Resolution");
                    Console.WriteLine("Start : H Resolution");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 hReso;
                        // Always succeeds once a reply decodes, so a rejected query stores 0 here.
                        if (GetHResolution(sp, null, data.MonitorID, out hReso))
                        {
                            // A value of 0 here, together with a V value of 0, makes
                            // AddListViewItem show "No Signal".
                            data.HResolution = hReso;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : H Resolution");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : H Resolution");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : H Resolution");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get H Resolution from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Resolution(V)
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "V Resolution");
                    Console.WriteLine("Start : V Resolution");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        UInt16 vReso;
                        // Same decode rule as the H read.
                        if (GetVResolution(sp, null, data.MonitorID, out vReso))
                        {
                            // Stored for the Resolution column, which shows it as H x V.
                            data.VResolution = vReso;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : V Resolution");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : V Resolution");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : V Resolution");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get V Resolution from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Power Status
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Power Status");
                    Console.WriteLine("Start : Power Status");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        byte powerStatus;
                        // Reads the power status byte.
                        if (GetPowerStatus(sp, null, data.MonitorID, out powerStatus))
                        {
                            // Stored. The Power column text comes from
                            // InfoDispData.GetPowerStatus.
                            data.PowerStatus = powerStatus;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Power Status");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Power Status");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Power Status");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Power Status from monitor.");
                    }

                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Get Power Save Mode
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Power Save Mode");
                    Console.WriteLine("Start : Power Save Mode");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        byte mode;
                        // Reads the power-save mode byte.
                        if (GetPowerSaveMode(sp, null, data.MonitorID, out mode))
                        {
                            // The raw mode byte is stored.
                            data.PowerSaveMode = mode;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Power Save Mode");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Power Save Mode");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Power Save Mode");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get Power Save Mode from monitor.");
                    }

                    // Hardware type and FPGA presence are read by two separate commands, and both
                    // results are stored.
                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "HW TYPE");
                    Console.WriteLine("Start : HW TYPE");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        HW_TYPE type = HW_TYPE.UNKOWN;
                        // An unrecognised product type still returns true, so this step succeeds
                        // with UNKOWN.
                        if (GetHwType(sp, null, data.MonitorID, out type))
                        {
                            // Stored as the HW_TYPE value.
                            data.HwType = type;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : HW TYPE");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : HW TYPE");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : HW TYPE");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get HW TYPE from monitor.");
                    }

                    isGetInfoSuccess = false;
                    bw.ReportProgress(1, "Check FPGA");
                    Console.WriteLine("Start : Check FPGA");
                    retryCnt = Properties.Settings.Default.CmdTryCnt;
                    while (retryCnt > 0)
                    {
                        bool isFPGA;
                        // Reads whether an FPGA is present. A reply of 0xFF counts as a successful
                        // "not present".
                        if (GetWithOrWithoutFPGA(sp, null, data.MonitorID, out isFPGA))
                        {
                            // The last value the serial run stores on the data object.
                            data.IsFpga = isFPGA;
                            isGetInfoSuccess = true;
                            Console.WriteLine("Success : Check FPGA");
                            break;
                        }

                        --retryCnt;
                        Console.WriteLine("Error(" + retryCnt.ToString() + ") : Check FPGA");
                        for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                        {
                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                Console.WriteLine("Cancelled : Check FPGA");
                                return;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    if (!isGetInfoSuccess)
                    {
                        throw new Exception("Cannot get FPGA exist.");
                    }

                    // Logged only when every step succeeded. Cancel and error exits return before
                    // this line.
                    Console.WriteLine("Finished getting information via COM port.");
                }
                catch(Exception ex)
                {
                    // Logs the message once more with a "Detect exception" prefix, next to the
                    // step's own error lines.
                    Console.WriteLine("Detect exception : " + ex.Message);
                    // A new Exception with only the message is thrown. The original exception's
                    // type and stack trace do not go with it, and the text shown on Abort is the
                    // message alone.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Network twin of SendRcvSerial, with the same SOH/STX/ETX/check/DELI stages and timeouts.
        /// It returns an empty array when the stream is null, not readable or writable, or no SOH
        /// arrives. DataAvailable only reports bytes already received, so the sleeps below are what
        /// give the display time to answer.
        /// </summary>
        private byte[] SendRcvLan(NetworkStream stm, byte[] sendData)
        {
            // Gathers the kept bytes. It stays empty unless SOH arrives, and callers treat empty
            // as a failed try.
            List<byte> lstRtn = new List<byte>();

            // The stream must be non-null, readable and writable, and the command non-empty.
            // Otherwise the method returns the empty array at once.
            if ((stm != null) && stm.CanWrite && stm.CanRead && (sendData != null) && (sendData.Length > 0))
            {
                // Drains unread bytes left by an earlier reply so they are not parsed as this
                // command's answer. This is the stream equivalent of DiscardInBuffer.
                while (stm.DataAvailable)
                {
                    // Each leftover byte is read and dropped one at a time until DataAvailable
                    // reports none.
                    stm.ReadByte();
                }

                // The command is written only after the drain, so bytes read below come after this
                // send.
                stm.Write(sendData, 0, sendData.Length);

                bool isCompleteSOH = false;
                // Same first-phase rule as the serial version: one byte read per 100 ms tick while
                // looking for SOH, up to CmdWaitRespTime100ms ticks.
                for (int i = 0; i < Properties.Settings.Default.CmdWaitRespTime100ms; ++i)
                {
                    // Sleeping first gives the display 100 ms before each check.
                    Thread.Sleep(100);

                    if (stm.DataAvailable)
                    {
                        // Once SOH is found, the next available byte ends the wait and hands over
                        // to the parser.
                        if (isCompleteSOH)
                        {
                            break;
                        }
                        else
                        {
                            // DataAvailable was true, so ReadByte returns a byte at once. A byte
                            // that is not SOH is dropped.
                            if (stm.ReadByte() == NECBinaryCmd.SOH)
                            {
                                lstRtn.Add(NECBinaryCmd.SOH);
                                isCompleteSOH = true;
                            }
                        }
                    }
                }

                // Without SOH the parser is skipped and the empty list is returned.
                if (isCompleteSOH)
                {
                    bool isCompleteSTX = false;
                    bool isCompleteETX = false;
                    bool isCompleteCC = false;
                    // The same four stages as the serial parser: STX, ETX, one check byte, then
                    // DELI.
                    while (stm.DataAvailable)
                    {
                        // The byte is kept before the stage test, so the closing DELI is in the
                        // result.
                        byte cRcvData = (byte)stm.ReadByte();
                        lstRtn.Add(cRcvData);

                        if (!isCompleteSTX)
                        {
                            // Bytes before STX are kept but not examined.
                            if (cRcvData == NECBinaryCmd.STX) isCompleteSTX = true;
                        }
                        else if (!isCompleteETX)
                        {
                            // Bytes between STX and ETX are kept as they come.
                            if (cRcvData == NECBinaryCmd.ETX) isCompleteETX = true;
                        }
                        else if (!isCompleteCC)
                        {
                            // One byte after ETX is taken whatever its value. The frame can end
                            // only after this.
                            isCompleteCC = true;
                        }
                        else
                        {
                            // A DELI value ends the frame only in this last stage.
                            if (cRcvData == NECBinaryCmd.DELI) break;
                        }

                        // Data that pauses mid-frame on the socket gets one more wait of up to the
                        // full timeout before the frame is returned as it stands.
                        if (!stm.DataAvailable)
                        {
                            // Each pause gets up to a full CmdWaitRespTime100ms wait, so a slow
                            // frame can take several timeouts in total.
                            for (int i = 0; i < Properties.Settings.Default.CmdWaitRespTime100ms; ++i)
                            {
                                Thread.Sleep(100);
                                if (stm.DataAvailable) break;
                            }
                        }
                    }
                }
            }

            // Returns whatever was gathered, for the reader's decoder to accept or reject.
            return lstRtn.ToArray();
        }

        /// <summary>
        /// BackgroundWorker body for the displays found by the LAN search. Each display is queried
        /// on its own TCP connection in parallel. A failure on one display is recorded on that
        /// display and does not stop the others.
        /// </summary>
        private void DoGetInfoFromLan(object sender, DoWorkEventArgs e)
        {
            // The list DoLanSearch filled. Each item already has the EndPoint its search reply
            // came from.
            List<InfoDispData> lstDisp = e.Argument as List<InfoDispData>;
            // The worker used by every display's loop body for progress and cancellation.
            BackgroundWorker bw = sender as BackgroundWorker;

            try
            {
                // A concurrent queue is used because the loop bodies below run on several threads
                // at once.
                ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();

                // Each iteration owns one InfoDispData item and its own TcpClient, so displays do
                // not share a stream. A return inside the lambda ends only this display's
                // iteration; other displays keep going until they check CancellationPending
                // themselves.
                Parallel.ForEach(lstDisp, (item) =>
                {
                    // Catches everything for this display, so one failure neither ends the ForEach
                    // nor skips another display.
                    try
                    {
                        bool isGetInfoSuccess = false;

                        // Each log line for this display ends with its address, because several
                        // displays write to the log at once.
                        Console.WriteLine("Start getting information via Socket port. [" + item.EndPoint.Address.ToString() + "]");

                        // Open socket
                        using (TcpClient tcpClient = new TcpClient())
                        {
                            // Connects to the address the search reply came from, on the
                            // configured DataPort. A connection failure throws and lands in the
                            // catch below for this display only.
                            tcpClient.Connect(item.EndPoint.Address, Properties.Settings.Default.DataPort);
                            // The stream belongs to the TcpClient, so disposing the client at the
                            // end of the using block also closes the stream.
                            NetworkStream stm = tcpClient.GetStream();

                            // Retry count
                            int retryCnt = Properties.Settings.Default.CmdTryCnt;

                            // Get Monitor ID
                            Console.WriteLine("Start : Monitor ID [" + item.EndPoint.Address.ToString() + "]");
                            // The LAN path reads the Monitor ID first because every later command
                            // is addressed with it. It does not query model name, MAC address,
                            // revision or FW versions.
                            bw.ReportProgress(1, "Monitor ID [" + item.EndPoint.Address.ToString() + "]");
                            // Reset before the first step as well, so Monitor ID gets the full
                            // CmdTryCnt tries.
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                NECBinaryDestination monitorID;
                                // Passes null for sp so the stream path is used. The request goes
                                // out with ID_ALL.
                                if (GetMonitorID(null, stm, out monitorID))
                                {
                                    // Stored on the item, and every reader below is addressed with
                                    // item.MonitorID.
                                    item.MonitorID = monitorID;
                                    Console.WriteLine("Monitor ID is " + item.MonitorID.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Monitor ID [" + item.EndPoint.Address.ToString() + "]");
                                    isGetInfoSuccess = true;
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Monitor ID [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Monitor ID [" + item.EndPoint.Address.ToString() + "]");
                                        // Returns from this display's lambda only. The item keeps
                                        // its partial data and no Error.
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            // A Monitor ID failure skips every other step for this display.
                            if (!isGetInfoSuccess)
                            {
                                // Without a Monitor ID no other command can be addressed, so this
                                // throws straight away.
                                throw new Exception("Cannot get Monitor ID from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Serial Number
                            isGetInfoSuccess = false;
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            bw.ReportProgress(1, "Serial Number [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Serial Number [" + item.EndPoint.Address.ToString() + "]");
                            while (retryCnt > 0)
                            {
                                string serial = string.Empty;
                                // Addressed with the ID just learned, not with ID_ALL.
                                if (GetSerialNumber(null, stm, item.MonitorID, out serial))
                                {
                                    // Stored on this display's own item, so threads do not share
                                    // any field.
                                    item.SerialNumber = serial;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Serial Number is " + item.SerialNumber + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Serial Number [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Serial Number [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Serial Number [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }
                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Serial Number from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Status
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Status [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Status [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                byte[] status;
                                if (GetSelfDiagnosisStatus(null, stm, item.MonitorID, out status))
                                {
                                    // Copied into a new list, as on the serial path.
                                    item.SelfDiagnosisStatus = new List<byte>(status);
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Status count is " + item.SelfDiagnosisStatus.Count.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    // Always true after a successful read, because the reader
                                    // succeeds only with at least one code.
                                    if (item.SelfDiagnosisStatus.Count > 0)
                                    {
                                        // Logs the text of the first code only. The full list goes
                                        // to the tooltip when the row is built.
                                        Console.WriteLine("1st Status is " + item.GetSelfDiagnosisStatus(item.SelfDiagnosisStatus[0]) + ". [" + item.EndPoint.Address.ToString() + "]");
                                    }
                                    Console.WriteLine("Success : Status [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }
                                
                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Status [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Status [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Status from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Current Temperature
                            item.CurrentTemps.Clear();
                            // Sensors are read in id order and appended, so index i belongs to
                            // sensor TempSelect.MIN + i, as on the serial path.
                            for (int tempId = (int)TempSelect.MIN;
                                tempId <= (int)TempSelect.MAX; ++tempId)
                            {
                                isGetInfoSuccess = false;
                                bw.ReportProgress(1, "Current Temperature " + tempId.ToString() + " [" + item.EndPoint.Address.ToString() + "]");
                                Console.WriteLine("Start : Current Temperature " + tempId.ToString() + " [" + item.EndPoint.Address.ToString() + "]");
                                retryCnt = Properties.Settings.Default.CmdTryCnt;
                                while (retryCnt > 0)
                                {
                                    float degree = 0.0f;
                                    // The sensor id is passed as the selection value. Selection
                                    // and read retry together.
                                    if (GetCurrentTemperature(null, stm, item.MonitorID, (UInt16)tempId, out degree))
                                    {
                                        // Appended in sensor order.
                                        item.CurrentTemps.Add(degree);
                                        // F1 prints one decimal. For example, a raw reading of 51
                                        // logs as 25.5.
                                        Console.WriteLine("Current Temperature" + tempId.ToString() + " is " + degree.ToString("F1") + ". [" + item.EndPoint.Address.ToString() + "]");
                                        isGetInfoSuccess = true;
                                        Console.WriteLine("Success : Current Temperature " + tempId.ToString() + " [" + item.EndPoint.Address.ToString() + "]");
                                        break;
                                    }

                                    --retryCnt;
                                    Console.WriteLine("Error(" + retryCnt.ToString() + ") : Current Temperature " + tempId.ToString() + " [" + item.EndPoint.Address.ToString() + "]");

                                    for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                    {
                                        if (bw.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            Console.WriteLine("Cancelled : Current Temperature " + tempId.ToString() + " [" + item.EndPoint.Address.ToString() + "]");
                                            return;
                                        }
                                        Thread.Sleep(100);
                                    }
                                }

                                if (!isGetInfoSuccess)
                                {
                                    throw new Exception("Cannot get current temperature " + tempId.ToString() + " from monitor.");
                                }
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Fan Status
                            item.FanStatus.Clear();
                            // One step per fan id, with the list cleared just before so indexes
                            // match the fan ids.
                            for (int fanId = (int)FanSelect.MIN; fanId <= (int)FanSelect.MAX; ++fanId)
                            {
                                isGetInfoSuccess = false;
                                bw.ReportProgress(1, "Fan" + fanId.ToString() + " Status  [" + item.EndPoint.Address.ToString() + "]");
                                Console.WriteLine("Start : Fan" + fanId.ToString() + " Status [" + item.EndPoint.Address.ToString() + "]");
                                retryCnt = Properties.Settings.Default.CmdTryCnt;
                                while (retryCnt > 0)
                                {
                                    string fanSts;
                                    // Selection and status read for this fan, over this display's
                                    // stream.
                                    if (GetCurrentFanStatus(null, stm, item.MonitorID, (UInt16)fanId, out fanSts))
                                    {
                                        // Appended as the text the reader mapped.
                                        item.FanStatus.Add(fanSts);
                                        isGetInfoSuccess = true;
                                        Console.WriteLine("Current Fan" + fanId.ToString() + " Status is " + fanSts + ". [" + item.EndPoint.Address.ToString() + "]");
                                        Console.WriteLine("Success : Fan" + fanId.ToString() + " Status [" + item.EndPoint.Address.ToString() + "]");
                                        break;
                                    }

                                    --retryCnt;
                                    Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan" + fanId.ToString() + " Status [" + item.EndPoint.Address.ToString() + "]");
                                    for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                    {
                                        if (bw.CancellationPending)
                                        {
                                            e.Cancel = true;
                                            Console.WriteLine("Cancelled : Fan" + fanId.ToString() + " Status [" + item.EndPoint.Address.ToString() + "]");
                                            return;
                                        }
                                        Thread.Sleep(100);
                                    }
                                }

                                if (!isGetInfoSuccess)
                                {
                                    throw new Exception("Cannot get Fan" + fanId.ToString() + " status from monitor.");
                                }
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Fan Control Setting
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Setting [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Setting [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                byte fanCtrlSetting;
                                // A get-parameter read of the fan control setting for this
                                // display.
                                if (GetFanControlSetting(null, stm, item.MonitorID, out fanCtrlSetting))
                                {
                                    item.FanCtrlSetting = fanCtrlSetting;
                                    isGetInfoSuccess = true;
                                    // Logs the setting as the text InfoDispData.GetFanCtrlSetting
                                    // returns.
                                    Console.WriteLine("Current Fan Control Setting is " + item.GetFanCtrlSetting() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Setting [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Setting [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Setting [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Setting from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Fan Speed
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Speed [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Speed Setting [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                byte fanSpeed;
                                // A fan speed read for this display.
                                if (GetFanSpeed(null, stm, item.MonitorID, out fanSpeed))
                                {
                                    item.FanSpeed = fanSpeed;
                                    isGetInfoSuccess = true;
                                    // Logs the speed as InfoDispData.GetFanSpeed text.
                                    Console.WriteLine("Current Fan Speed Setting is " + item.GetFanSpeed() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Speed Setting [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Speed Setting [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Speed Setting [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Speed from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor1
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor1 [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor1 [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 sens1;
                                // The sensor 1 read over this display's stream.
                                if (GetFanCtrlSensor1(null, stm, item.MonitorID, out sens1))
                                {
                                    item.FanCtrlSensor1 = sens1;
                                    isGetInfoSuccess = true;
                                    // The raw value is logged with a "C" suffix. Unlike the
                                    // current temperatures, it is not divided by 2.
                                    Console.WriteLine("Current Fan Control Sensor1 is " + item.FanCtrlSensor1.ToString() + "C. [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor1 [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor1 [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor1 [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor1 from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor1(diff)
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor1(diff) [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor1(diff) [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 diff;
                                // The diff read for sensor 1.
                                if (GetFanCtrlSensor1Diff(null, stm, item.MonitorID, out diff))
                                {
                                    item.FanCtrlSensor1Diff = diff;
                                    isGetInfoSuccess = true;
                                    // The raw unsigned value is logged.
                                    Console.WriteLine("Current Fan Control Sensor1(Diff) is " + item.FanCtrlSensor1Diff.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor1(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor1(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor1(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor1(diff) from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor2
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor2 [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor2 [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 sens2;
                                // The sensor 2 read.
                                if (GetFanCtrlSensor2(null, stm, item.MonitorID, out sens2))
                                {
                                    item.FanCtrlSensor2 = sens2;
                                    isGetInfoSuccess = true;
                                    // The raw value is logged with a "C" suffix.
                                    Console.WriteLine("Current Fan Control Sensor2 is " + item.FanCtrlSensor2.ToString() + "C. [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor2 [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor2 [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor2 [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor2 from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor2(diff)
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor2(diff) [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor2(diff) [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 diff;
                                // The diff read for sensor 2.
                                if (GetFanCtrlSensor2Diff(null, stm, item.MonitorID, out diff))
                                {
                                    item.FanCtrlSensor2Diff = diff;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Current Fan Control Sensor2(Diff) is " + item.FanCtrlSensor2Diff.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor2(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor2(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor2(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor2(diff) from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor3
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor3 [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor3 [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 sens3;
                                // The sensor 3 read.
                                if (GetFanCtrlSensor3(null, stm, item.MonitorID, out sens3))
                                {
                                    item.FanCtrlSensor3 = sens3;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Current Fan Control Sensor3 is " + item.FanCtrlSensor3.ToString() + "C. [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor3 [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor3 [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor3 [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor3 from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Fan Control Sensor3(diff)
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Fan Control Sensor3(diff) [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Fan Control Sensor3(diff) [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 diff;
                                // The diff read for sensor 3, the last fan-control read on this
                                // path.
                                if (GetFanCtrlSensor3Diff(null, stm, item.MonitorID, out diff))
                                {
                                    item.FanCtrlSensor3Diff = diff;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Current Fan Control Sensor3(Diff) is " + item.FanCtrlSensor3Diff.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Fan Control Sensor3(diff) [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Fan Control Sensor3(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Fan Control Sensor3(Diff) [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Fan Control Sensor3(diff) from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Hours-Running On
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Hours-Running On [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Hours-Running On [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 time;
                                // The ON_TIME usage counter for this display.
                                if (GetHoursRunningOn(null, stm, item.MonitorID, out time))
                                {
                                    item.HoursRunningOn = time;
                                    isGetInfoSuccess = true;
                                    // Logged through InfoDispData.GetHoursRunningOn, which formats
                                    // the raw count.
                                    Console.WriteLine("Current Hours-Running On is " + item.GetHoursRunningOn() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Hours-Running On [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Hours-Running On [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Hours-Running On [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }
                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Hours-Running On from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Hours-Running Total
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Hours-Running Total [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Hours-Running Total [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 time;
                                // The Running_TIME usage counter for this display.
                                if (GetHoursRunningTotal(null, stm, item.MonitorID, out time))
                                {
                                    item.HoursRunningTotal = time;
                                    isGetInfoSuccess = true;
                                    // Logged through InfoDispData.GetHoursRunningTotal.
                                    Console.WriteLine("Current Hours-Running Total is " + item.GetHoursRunningTotal() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Hours-Running Total [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Hours-Running Total [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Hours-Running Total from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get input source
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Input Source [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Input Source [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 source;
                                // The current input terminal for this display.
                                if (GetInputSource(null, stm, item.MonitorID, out source))
                                {
                                    item.InputSource = source;
                                    isGetInfoSuccess = true;
                                    // Logged as the text the Input column later shows.
                                    Console.WriteLine("Current Input Source is " + item.GetCurrentInputSource() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Input Source [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Input Source [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Input Source [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get current Input Source from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Timing Report
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Timing Report [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Timing Report [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                InfoDispData.TimingReport timing;
                                // The report is replaced only when all three fields parsed.
                                if (GetTimingReport(null, stm, item.MonitorID, out timing))
                                {
                                    item.Timing = timing;
                                    // Logs the formatted horizontal and vertical frequencies from
                                    // the report's own getters.
                                    Console.WriteLine("Timing Report is " + item.Timing.GetHFreq() + " / " + item.Timing.GetVFreq() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Success : Timing Report [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Timing Report [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Timing Report [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Timing Report from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Resolution(H)
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "H Resolution [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : H Resolution [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 hReso;
                                // A rejected query still counts as success here, with 0 stored.
                                if (GetHResolution(null, stm, item.MonitorID, out hReso))
                                {
                                    item.HResolution = hReso;
                                    isGetInfoSuccess = true;
                                    // The raw pixel count is logged. 0 is what the reader stores
                                    // for a rejected query.
                                    Console.WriteLine("Current H Resolution is " + item.HResolution.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : H Resolution [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : H Resolution [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : H Resolution [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get H Resolution from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Resolution(V)
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "V Resolution [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : V Resolution [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                UInt16 vReso;
                                // Same rule as the H read.
                                if (GetVResolution(null, stm, item.MonitorID, out vReso))
                                {
                                    item.VResolution = vReso;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Current V Resolution is " + item.VResolution.ToString() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : V Resolution [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : V Resolution [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : V Resolution [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get V Resolution from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Power Status
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Power Status [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Power Status [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                byte powerStatus;
                                // The power status byte for this display.
                                if (GetPowerStatus(null, stm, item.MonitorID, out powerStatus))
                                {
                                    item.PowerStatus = powerStatus;
                                    isGetInfoSuccess = true;
                                    // Logged as InfoDispData.GetPowerStatus text.
                                    Console.WriteLine("Current Power Status is " + item.GetPowerStatus() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Power Status [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Power Status [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Power Status [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Power Status from monitor.");
                            }

                            if (bw.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            // Get Power Save Mode
                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Power Save Mode [" + item.EndPoint.Address.ToString() + "]");
                            Console.WriteLine("Start : Power Save Mode [" + item.EndPoint.Address.ToString() + "]");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                byte mode;
                                // The power-save mode byte for this display.
                                if (GetPowerSaveMode(null, stm, item.MonitorID, out mode))
                                {
                                    item.PowerSaveMode = mode;
                                    isGetInfoSuccess = true;
                                    // Logged as InfoDispData.GetPowerSaveModeSetting text.
                                    Console.WriteLine("Current Power Save Mode is " + item.GetPowerSaveModeSetting() + ". [" + item.EndPoint.Address.ToString() + "]");
                                    Console.WriteLine("Success : Power Save Mode [" + item.EndPoint.Address.ToString() + "]");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Power Save Mode [" + item.EndPoint.Address.ToString() + "]");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Power Save Mode [" + item.EndPoint.Address.ToString() + "]");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get Power Save Mode from monitor.");
                            }

                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "HW TYPE");
                            Console.WriteLine("Start : HW TYPE");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                HW_TYPE type = HW_TYPE.UNKOWN;
                                // As on the serial path, an unrecognised type still succeeds with
                                // UNKOWN.
                                if (GetHwType(null, stm, item.MonitorID, out type))
                                {
                                    // Stored on this display's item.
                                    item.HwType = type;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Success : HW TYPE");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : HW TYPE");

                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : HW TYPE");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get HW TYPE from monitor.");
                            }

                            isGetInfoSuccess = false;
                            bw.ReportProgress(1, "Check FPGA");
                            Console.WriteLine("Start : Check FPGA");
                            retryCnt = Properties.Settings.Default.CmdTryCnt;
                            while (retryCnt > 0)
                            {
                                bool isFPGA;
                                // A reply of 0xFF counts as success with IsFPGA false.
                                if (GetWithOrWithoutFPGA(null, stm, item.MonitorID, out isFPGA))
                                {
                                    // The last value stored for this display.
                                    item.IsFpga = isFPGA;
                                    isGetInfoSuccess = true;
                                    Console.WriteLine("Success : Check FPGA");
                                    break;
                                }

                                --retryCnt;
                                Console.WriteLine("Error(" + retryCnt.ToString() + ") : Check FPGA");
                                for (int i = 0; i < Properties.Settings.Default.WaitTimeAtRetry100ms; ++i)
                                {
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Console.WriteLine("Cancelled : Cehck FPGA");
                                        return;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            if (!isGetInfoSuccess)
                            {
                                throw new Exception("Cannot get FPGA Exist.");
                            }

                            // Logged only when every step for this display succeeded.
                            Console.WriteLine("Finished getting information via Socket port. [" + item.EndPoint.Address.ToString() + "]");
                        }//using (TcpClient tcpClient = new TcpClient())
                    }
                    catch (Exception ex)
                    {
                        // Error marks this display as failed. The Abort branch of BtnStart_Click
                        // uses it to list the display in the error dialog instead of the table.
                        item.Error = ex;
                        // Logged with the address, because messages from different displays arrive
                        // mixed together.
                        Console.WriteLine("Catch the exception. " + ex.Message + " [" + item.EndPoint.Address.ToString() + "]");
                        // The wrapper adds the address to the message and keeps the original
                        // exception as InnerException.
                        Exception newEx = new Exception(ex.Message + " [" + item.EndPoint.Address.ToString() + "]", ex);
                        // Queued instead of thrown, so Parallel.ForEach carries on with the other
                        // displays.
                        exceptions.Enqueue(newEx);
                    }
                }); //end of Parallel.ForEach

                // Collected failures are raised once, after all displays have finished, so every
                // display gets its full chance before the run reports an error.
                if (exceptions.Count > 0)
                    throw new AggregateException(exceptions);
            }
            catch(AggregateException ex)
            {
                // Flatten also unwraps exceptions that Parallel.ForEach wraps itself. With one
                // failure its message is shown as it stands. With several, only the first message
                // is shown, followed by "More..."; the per-display details stay in each item's
                // Error.
                if (ex.Flatten().InnerExceptions.Count == 1)
                    throw new Exception(ex.Flatten().InnerExceptions[0].Message);
                else
                    throw new Exception("Many errors occur in process." + Environment.NewLine + Environment.NewLine +
                        ex.Flatten().InnerExceptions[0].Message + Environment.NewLine + "More...");
            }
        }

        /// <summary>
        /// BackgroundWorker body that fills the list passed as the argument with displays that
        /// answer a UDP broadcast. Only interfaces that are up, and neither loopback nor tunnel,
        /// are used.
        /// </summary>
        private void DoLanSearch(object sender, DoWorkEventArgs e)
        {
            // Get All network interface
            IEnumerable<UnicastIPAddressInformation> ipInformation =
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(v => (v.OperationalStatus == OperationalStatus.Up) &&
                            ((v.NetworkInterfaceType != NetworkInterfaceType.Loopback) &&
                             (v.NetworkInterfaceType != NetworkInterfaceType.Tunnel)))
                .SelectMany(v => v.GetIPProperties().UnicastAddresses);

            // The shared output list. Every thread adds to it under its own lock.
            List<InfoDispData> lstDisp = e.Argument as List<InfoDispData>;

            // Marks the start of the search in the log. The per-interface lines that follow carry
            // each local address.
            Console.WriteLine("Start search process.");
            // Each local address is searched in parallel, so the total time is about one
            // interface's time rather than the sum over all interfaces.
            Parallel.ForEach(ipInformation, (address) =>
            {
                // Only IPv4 addresses are used, because the broadcast address below is IPv4. IPv6
                // entries are skipped without logging.
                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    // Catches every failure for this local address, so one bad interface does not
                    // stop the others.
                    try
                    {
                        // Binding to the local address on SearchPort makes the broadcast go out
                        // through that interface and the replies come back to it. If the port is
                        // already in use on an address, the exception is caught below and only
                        // that interface is skipped.
                        using (UdpClient udpClient =
                            new UdpClient(new IPEndPoint(address.Address, 
                            Properties.Settings.Default.SearchPort)))
                        {
                            // Generate Packet
                            SearchCmd cmd = new SearchCmd();
                            // A fixed header length for the search packet. It is set before
                            // EncodeData builds the bytes.
                            cmd.Header.Length = 112;
                            // The sequence number is shared by all interfaces and advances once
                            // per packet built. Being a ushort, it wraps from 65535 to 0. The
                            // list's lock also guards it, as the interfaces run in parallel.
                            lock (lstDisp)
                            {
                                // Read and incremented inside the lock, so two interfaces never
                                // get the same number in one run unless it wraps.
                                cmd.Header.SeqNo = SeqNum++;
                            }
                            // The current protocol version value from the Version enum.
                            cmd.Header.Version = (byte)Version.CURRENT_VERSION;
                            // Environment.TickCount turns negative after about 24.9 days of
                            // uptime. The uint cast keeps the same bits, so the field still
                            // carries the raw counter.
                            cmd.Header.TickCount = (uint)Environment.TickCount;

                            // Base Command
                            cmd.CommandID = 0x02;
                            // The command and flag values of the search request, taken as defined.
                            cmd.ExtFlag = (uint)Flags.BROADCAST;

                            // Encode to data
                            byte[] data = cmd.EncodeData();
                            // IPAddress.Broadcast is the limited broadcast address, so the packet
                            // reaches only the network the bound interface is on.
                            IPEndPoint tempDestinationIP = new IPEndPoint(
                                IPAddress.Broadcast,
                                Properties.Settings.Default.SearchPort
                                );

                            // Send Packets Broadcast
                            Console.WriteLine("Send Broadcast packet. [" + address.Address.ToString() + "]");
                            // The same packet is sent SendBroadCastCnt times, one second apart. A
                            // setting of 3 therefore takes at least 3 s before listening starts.
                            for (int i = 0;
                                i < Properties.Settings.Default.SendBroadCastCnt; ++i)
                            {
                                // Sent from the socket bound to this interface, so replies come
                                // back to the same local endpoint.
                                udpClient.Send(data, data.Length, tempDestinationIP);
                                // The sleep follows every send, including the last, so listening
                                // starts one second after the final packet.
                                Thread.Sleep(1000);
                            }

                            Console.WriteLine("Waiting for receive packet. [" + address.Address.ToString() + "]");
                            // Waits up to 5 s (50 × 100 ms) for the first reply before giving up
                            // on this interface.
                            for (int i = 0; i < 50; ++i)
                            {
                                // Checks every 100 ms, so the first reply is noticed within about
                                // 100 ms of arriving.
                                Thread.Sleep(100);
                                if (udpClient.Available > 0) break;
                            }

                            // Receive fills this with the sender's address. That address becomes
                            // the display's EndPoint and is the address later used for the TCP
                            // query.
                            IPEndPoint tempEndPoint = null; 
                            // If nothing arrived during the 5 s wait, the loop never runs and this
                            // interface adds no display.
                            while (udpClient.Available > 0)
                            {
                                // Receive
                                byte[] ret = udpClient.Receive(ref tempEndPoint);
                                // Datagrams shorter than SearchRespData.TotalLength are ignored
                                // without decoding. Longer ones are passed to the decoder.
                                if (ret.Length >= SearchRespData.TotalLength)
                                {
                                    // Decode and check target monitors
                                    SearchRespData resp = new SearchRespData();
                                    // The decoder decides whether the datagram is a well-formed
                                    // search reply. Failed ones are ignored.
                                    if (resp.DecodeData(ret))
                                    {
                                        // Checks the reply's series against each configured code.
                                        // The inner loop can add one display per matching code,
                                        // but the address check below keeps it to one.
                                        foreach (string item in Properties.Settings.Default.TargetSeriesCode)
                                        {
                                            int series;
                                            // TargetSeriesCode entries that are not integers are
                                            // skipped. A reply is kept if its series matches any
                                            // listed code.
                                            if (int.TryParse(item, out series))
                                            {
                                                if (resp.Series == series)
                                                {
                                                    // The new item is built from the decoded reply and
                                                    // then given the sender's endpoint.
                                                    InfoDispData tempDisp = new InfoDispData(resp);

                                                    // Kept so DoGetInfoFromLan can connect to this
                                                    // address and so the row can show it.
                                                    tempDisp.EndPoint = tempEndPoint;
                                                    // Displays are matched by IP address only. A display
                                                    // that answers several broadcasts, or on more than
                                                    // one interface, is listed once.
                                                    bool isNewAddress = true;
                                                    // Replies of all interfaces come in at once, so the check and the add
                                                    // hold the list's lock together.
                                                    lock (lstDisp)
                                                    {
                                                        // A linear scan of the found displays, done while
                                                        // holding the list's lock.
                                                        foreach (var detected in lstDisp)
                                                        {
                                                            if (detected.EndPoint.Address.Equals(tempDisp.EndPoint.Address))
                                                            {
                                                                isNewAddress = false;
                                                                Console.WriteLine("Monitor [" + tempEndPoint.Address.ToString() + "] was already detected.(skip)");
                                                                break;
                                                            }
                                                        }

                                                        if (isNewAddress)
                                                        {
                                                            Console.WriteLine("Detect tartget monitor [" + tempDisp.EndPoint.Address.ToString() + "].");
                                                            // Added while still holding the lock, so no other
                                                            // thread can add the same address between the check
                                                            // and the add.
                                                            lstDisp.Add(tempDisp);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // After the buffer empties, waits up to
                                // WaitCnt100msAfterDetectSearch × 100 ms for more replies.
                                // Receiving stops only after that much silence.
                                if (udpClient.Available == 0)
                                {
                                    // Each time the buffer empties, the silence timer restarts.
                                    // With the default of 10 it ends after about 1 s without
                                    // replies.
                                    for (int i = 0; i < 
                                        Properties.Settings.Default.WaitCnt100msAfterDetectSearch;
                                        ++i)
                                    {
                                        Thread.Sleep(100);
                                        if (udpClient.Available > 0) break;
                                    }
                                }
                            }

                            // Written from several threads at once. Every writer stores true, so
                            // the order does not matter.
                            e.Result = true;
                        }
                    }
                    catch (Exception ex) {
                        // Bind, send and receive errors are only logged. The search goes on for
                        // the other interfaces.
                        Console.WriteLine("Catch exception. " + ex.Message + " [" + address.Address.ToString() + "]");
                    }
                }
            });
            // Logged after every interface has finished, because Parallel.ForEach returns only
            // then.
            Console.WriteLine("Finish search process.");

            // Set regardless of per-interface failures, because those were only logged above.
            e.Result = true;
        }

        /// <summary>
        /// Adds one row to the table. The sub-items are added in the same order as the columns
        /// defined in InitializeComponent: address, model, serial, revision, monitor ID, status,
        /// power, input, resolution. Tag holds the data object that the detail view and both save
        /// buttons read back.
        /// </summary>
        private void AddListViewItem(InfoDispData idd)
        {
            // One row per data object. The first column's text is set below.
            ListViewItem item = new ListViewItem();
            // The detail view and both save buttons read the data object back from Tag.
            item.Tag = idd;

            // Rows read over the serial port have no IP address, so the first column shows "COM"
            // instead.
            if (idd.IsGetRS232C)
            {
                // Serial results are labelled "COM" instead of an address.
                item.Text = "COM";
            }
            else
            {
                // LAN results show the address taken from the search reply.
                item.Text = idd.IPAddress;
            }
            
            // New rows start checked, so BtnSaveChkDt includes them unless the user unchecks them.
            item.Checked = true;
            // The model name goes in the second column, matching the column order.
            ListViewItem.ListViewSubItem subItem =
                new ListViewItem.ListViewSubItem(item, idd.ModelName);
            item.SubItems.Add(subItem);

            subItem = new ListViewItem.ListViewSubItem(item, idd.SerialNumber);
            item.SubItems.Add(subItem);

            subItem = new ListViewItem.ListViewSubItem(item, idd.Revision);
            item.SubItems.Add(subItem);

            // The monitor ID is shown through its ToString text.
            subItem = new ListViewItem.ListViewSubItem(item, idd.MonitorID.ToString());
            item.SubItems.Add(subItem);

            // Texts for the normal, error and warning cases. Only one of them ends up in the
            // status cell.
            string stsNormal = string.Empty;
            string stsErr = string.Empty;
            string stsWar = string.Empty;
            // Loaded or cancelled data may hold no codes. That case takes the else branch and gets
            // a blank cell.
            if (idd.SelfDiagnosisStatus.Count > 0)
            {
                bool errSts = false;
                bool warSts = false;

                // Status priority: the first code other than 0x00 and 0xB0 is an error; it stops
                // the scan and colours the row orange-red. 0xB0 is a warning shown in light
                // yellow, and the last 0xB0 seen is the one displayed. 0x00 gives the normal text.
                // Errors win over warnings whatever their position in the list.
                foreach (var sts in idd.SelfDiagnosisStatus)
                {
                    // A warning does not stop the scan, so a later error still takes priority.
                    if (sts == 0xB0)
                    {
                        stsWar = idd.GetSelfDiagnosisStatus(sts);
                        warSts = true;
                    }
                    else if (sts != 0x00)
                    {
                        // Detect error status
                        stsErr = idd.GetSelfDiagnosisStatus(sts);
                        // The first error found is the one shown, because the loop stops here.
                        errSts = true;
                        break;
                    }
                    else
                    {
                        stsNormal = idd.GetSelfDiagnosisStatus(sts);
                    }
                }

                if (errSts)
                {
                    // The whole row is coloured, not just the status cell.
                    item.BackColor = Color.OrangeRed;
                    subItem = new ListViewItem.ListViewSubItem(item, stsErr);
                }
                else if (warSts)
                {
                    item.BackColor = Color.LightYellow;
                    subItem = new ListViewItem.ListViewSubItem(item, stsWar);
                }
                else
                {
                    // The text comes from the last 0x00 code seen before the scan ended.
                    subItem = new ListViewItem.ListViewSubItem(item, stsNormal);
                }
            }
            else
            {
                // With no status codes the status cell is blank and the row keeps its default
                // colour.
                subItem = new ListViewItem.ListViewSubItem(item, "");
            }
            // The status cell is added in every branch, so the later cells stay in their columns.
            item.SubItems.Add(subItem);

            // The Power column shows InfoDispData.GetPowerStatus text for the stored byte.
            subItem = new ListViewItem.ListViewSubItem(item, idd.GetPowerStatus());
            item.SubItems.Add(subItem);

            // The Input column shows the text form of the stored input code.
            subItem = new ListViewItem.ListViewSubItem(item, idd.GetCurrentInputSource());
            item.SubItems.Add(subItem);

            // Both zero is what the resolution readers return when the display rejects the query,
            // so it is shown as "No Signal" rather than "0 x 0".
            if ((idd.HResolution == 0) && (idd.VResolution == 0))
            {
                // Only the case where both values are 0 is shown this way. A single zero is shown
                // as a number.
                subItem = new ListViewItem.ListViewSubItem(item, "No Signal");
            }
            else
            {
                // For example, 1920 and 1080 give "1920 x 1080".
                subItem = new ListViewItem.ListViewSubItem(item,
                    idd.HResolution.ToString() + " x " +
                    idd.VResolution.ToString());
            }
            item.SubItems.Add(subItem);

            // The tooltip lists every status code, while the cell shows only the one chosen above.
            item.ToolTipText = idd.GetAllSelfDiagnosisStatus();

            // The row appears at the end of the table, after any rows already there.
            ListInfoView.Items.Add(item);
        }

        /// <summary>
        /// Serial mode queries one display; LAN mode searches first and then queries every display
        /// found.
        /// </summary>
        private void BtnStart_Click(object sender, EventArgs e)
        {
            // The radio button decides the path. The LAN path runs when it is unchecked.
            if (RdBtn232C.Checked)
            {
                // COM Port
                InfoDispData tempDisp = new InfoDispData();
                // This flag tells AddListViewItem to show "COM" instead of an address.
                tempDisp.IsGetRS232C    = true;
                // The Get button stays disabled in serial mode when no port is listed, so this
                // cast is reached only when the combo has entries.
                tempDisp.ComPort        = (ComPortData)CmbBx232C.SelectedItem;
                // MainForm_Load selects ID_001 by default, so a destination is chosen here.
                tempDisp.MonitorID      = (NECBinaryDestination)CmbBTarget.SelectedItem;
                
                // 31 is passed to ProgressDlg together with the serial worker, whose steps each
                // call ReportProgress with 1.
                ProgressDlg pgDlg = 
                    new ProgressDlg(31,
                    new DoWorkEventHandler(DoGetInfoFrom232C), tempDisp);
                // Runs modally, with tempDisp as the object the worker fills in place.
                DialogResult dr = pgDlg.ShowDialog();
                switch (dr)
                {
                    // Only a run that ended with OK adds a row.
                    case DialogResult.OK:
                        // A serial result is appended to the existing rows unless the user chooses
                        // to clear them.
                        if (ListInfoView.Items.Count > 0)
                        {
                            if (MessageBox.Show("Do you want to clear current item?", "Confirm",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                // Clearing is optional. Answering No keeps the old rows and adds
                                // this one after them.
                                ListInfoView.Items.Clear();
                            }
                        }
                        // Builds the row from the filled object, which also becomes its Tag.
                        AddListViewItem(tempDisp);

                        // Enabled only after fresh data is shown. BtnLoadData turns both buttons
                        // off again.
                        BtnSaveAll.Enabled = true;
                        BtnSaveChkDt.Enabled = true;
                        break;

                    case DialogResult.Abort:
                        // The message shown comes from the dialog's Error, which carries the
                        // worker's error message.
                        MessageBox.Show("Aborted the process." + 
                            Environment.NewLine + Environment.NewLine + pgDlg.Error.Message,
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case DialogResult.Cancel:
                        MessageBox.Show("Canceled the process.", "Cancel", 
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // LAN
                List<InfoDispData> lstDisp = new List<InfoDispData>();
                // lstDisp is filled in place by DoLanSearch while the dialog is shown.
                ProcessingDlg pDlg = new ProcessingDlg(
                    new DoWorkEventHandler(DoLanSearch), lstDisp);
                DialogResult dr = pDlg.ShowDialog();
                switch (dr)
                {
                    case DialogResult.OK:
                        // With no display found, the search counts as success but there is nothing
                        // to query.
                        if (lstDisp.Count > 0)
                        {
                            // The progress total is 27 per display found, in line with the
                            // per-display steps of the LAN worker, which each report 1.
                            ProgressDlg pgDlg = new ProgressDlg(
                                                    lstDisp.Count * 27,
                                                    new DoWorkEventHandler(DoGetInfoFromLan),
                                                    lstDisp);
                            // Runs the parallel query of every display found, again as a modal
                            // dialog.
                            DialogResult dr2 = pgDlg.ShowDialog();
                            switch (dr2)
                            {
                                case DialogResult.OK:
                                    // A fully successful LAN run replaces every existing row.
                                    ListInfoView.Items.Clear();
                                    // Rows are added in the order the displays were found.
                                    foreach (var disp in lstDisp)
                                    {
                                        AddListViewItem(disp);
                                    }

                                    // Enabled only after a successful read.
                                    BtnSaveAll.Enabled = true;
                                    BtnSaveChkDt.Enabled = true;
                                    break;
                                case DialogResult.Abort:
                                    // One dialog collects every failed display's address and
                                    // message.
                                    ErrorMsgDlg emDlg = new ErrorMsgDlg("Detect error during process.");
                                    bool isListCleared = false;
                                    // On Abort, displays that succeeded are still shown, and
                                    // failed ones go to the error dialog. The table is cleared
                                    // only when at least one display succeeded, so if every
                                    // display fails the previous rows stay.
                                    foreach(var disp in lstDisp)
                                    {
                                        // A null Error means the display finished all its steps,
                                        // or was stopped by a cancel.
                                        if (disp.Error == null)
                                        {
                                            if (!isListCleared)
                                            {
                                                ListInfoView.Items.Clear();
                                                isListCleared = true;
                                            }
                                            AddListViewItem(disp);
                                        }
                                        else
                                        {
                                            // Failed displays are listed by address with their
                                            // error message.
                                            emDlg.Items.Add(
                                                new InfoItem(disp.EndPoint.Address.ToString(),
                                                disp.Error.Message));
                                        }
                                    }
                                    // Shown after all rows have been added, so the table is up to
                                    // date behind it.
                                    emDlg.ShowDialog();
                                    break;
                                case DialogResult.Cancel:
                                    MessageBox.Show("Canceled the process.", "Cancel",
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // The search ran but no display answered with a target series code.
                            MessageBox.Show("Process is success." + Environment.NewLine +
                                "Could not find out the any monitor.", "Information",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;

                    // A search that ended with Abort shows the dialog's Error message.
                    case DialogResult.Abort:
                        MessageBox.Show("Aborted the process." +
                            Environment.NewLine + Environment.NewLine + pDlg.Error.Message,
                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case DialogResult.Cancel:
                        MessageBox.Show("Canceled the process.", "Cancel",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the table at its designer position and lets it grow and shrink with the window.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            // The list fills the client area to the right and below its top-left corner, leaving a
            // 12 px margin. With the designer values, 800 × 614 minus (12, 167) minus (12, 12)
            // gives 776 × 435, the size set in InitializeComponent.
            ListInfoView.Size = this.ClientSize -
                new System.Drawing.Size(ListInfoView.Location) -
                new Size(12, 12);
        }

        /// <summary>
        /// This handler runs for both radio buttons because they share a panel: checking LAN
        /// unchecks RdBtn232C and raises this event. In serial mode Get stays disabled when no COM
        /// port was found.
        /// </summary>
        private void RdBtn232C_CheckedChanged(object sender, EventArgs e)
        {
            // The port and ID combos are usable only in serial mode.
            CmbBx232C.Enabled = RdBtn232C.Checked;
            CmbBTarget.Enabled = RdBtn232C.Checked;
            if (RdBtn232C.Checked)
            {
                // Without a COM port there is nothing to query, so Get stays disabled.
                BtnStart.Enabled = CmbBx232C.Items.Count > 0;
            }
            else
            {
                // LAN mode needs no selection, so Get is always enabled.
                BtnStart.Enabled = true;
            }
        }

        /// <summary>
        /// Runs once when the form first loads, before the user can press Get.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The window title lists the accepted model names that the serial path checks against.
            this.Text += " (" + string.Join(", ", Properties.Settings.Default.TargetModelNames.Cast<string>().ToArray()) + ")";
            
            // The port list is read once. Ports added later are not shown until the next start.
            List<ComPortData> lstCom = ComPortData.GetPortList();
            CmbBx232C.Items.Clear();
            foreach(var com in lstCom)
            {
                CmbBx232C.Items.Add(com);
            }

            // The first port is preselected, so the serial path always has a port when one exists.
            if (CmbBx232C.Items.Count > 0)
            {
                CmbBx232C.SelectedIndex = 0;
            }
            else
            {
                // With no ports the combo is disabled. The radio handler then keeps Get disabled
                // in serial mode.
                CmbBx232C.Enabled = false;
            }

            // ID_ALL is left out of the list, so the serial path always addresses one chosen ID.
            // ID_001 is selected by default.
            foreach (NECBinaryDestination.DesticationDef val in Enum.GetValues(typeof(NECBinaryDestination.DesticationDef)))
            {
                // The loop follows the order of the enum's values, so the combo lists the IDs in
                // that order.
                if (val != NECBinaryDestination.DesticationDef.ID_ALL)
                {
                    // Add returns the new item's index, which is used to preselect ID_001.
                    int idx = CmbBTarget.Items.Add(new NECBinaryDestination(val));
                    if (val == NECBinaryDestination.DesticationDef.ID_001)
                    {
                        // Preselects ID_001, so BtnStart_Click always finds a selected
                        // destination.
                        CmbBTarget.SelectedIndex = idx;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the closing marker so each run's block in Console.log ends with a visible
        /// separator.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Written before the form closes. The blank line after it ends this run's block.
            Console.WriteLine("-------- Applicatoin Exit --------");
            Console.WriteLine();
        }

        /// <summary>
        /// Opens the detail form for the selected row. Rows whose Tag is not an InfoDispData are
        /// ignored.
        /// </summary>
        private void ListInfoView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // An exact type test, so a sender of any other type is ignored.
            if (sender.GetType() == typeof(ListView))
            {
                ListView lv = sender as ListView;
                // Acts only when a row is selected and its Tag is an InfoDispData, as
                // AddListViewItem sets it.
                if ((lv.SelectedItems.Count > 0) &&
                    (lv.SelectedItems[0].Tag.GetType() == typeof(InfoDispData)))
                {
                    // The detail form gets the same object the row holds, not a copy.
                    DetailInfoForm diForm = new DetailInfoForm(lv.SelectedItems[0].Tag as InfoDispData);
                    // Modal, so the table cannot be changed while the details are open.
                    diForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Owner-draw handler needed because CmbBTarget uses DrawMode.OwnerDrawFixed; without it
        /// the items would not be drawn. The text is centred in the item bounds. Index -1 is the
        /// edit area with no item selected, which falls back to the combo text.
        /// </summary>
        private void CmbBTarget_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Get the background
            e.DrawBackground();

            // Draw item
            ComboBox cb = sender as ComboBox;
            // An index of -1 is the edit area with no item selected, so the combo's own text is
            // drawn instead.
            string itemText = (e.Index > -1) ? cb.Items[e.Index].ToString() : cb.Text;
            // The brush is created and disposed on every draw, so this handler holds no GDI
            // objects between draws.
            Brush targetBrush = new SolidBrush(e.ForeColor);
            // Centres the text vertically. For example, a 20 px item with 12 px text gets a 4 px
            // offset.
            float yOffset = (e.Bounds.Height - e.Graphics.MeasureString(itemText, e.Font).Height) / 2;
            // Centres the text horizontally. For example, a 70 px item with 30 px text gets a 20
            // px offset.
            float xOffset = (e.Bounds.Width - e.Graphics.MeasureString(itemText, e.Font).Width) / 2;
            // Drawn in the state's foreground colour, so selected items follow the system
            // highlight colours.
            e.Graphics.DrawString(itemText, e.Font, targetBrush,
                e.Bounds.X + xOffset, e.Bounds.Y + yOffset);
            // Disposes the brush right after the draw.
            targetBrush.Dispose();

            //  Draw Focus
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Replaces the table with the contents of an XML file written by the save buttons. The
        /// file is read as UTF-8 without a BOM, the same encoding the save buttons write. The save
        /// buttons are disabled afterwards, so loaded data cannot be saved back until a new read
        /// succeeds.
        /// </summary>
        private void BtnLoadData_Click(object sender, EventArgs e)
        {
            // The dialog is created for each click.
            OpenFileDialog ofd = new OpenFileDialog();

            // OpenFileDialogの初期設定
            ofd.Title = "Select open file.";
            ofd.Filter = "XML Files(*.xml)|*.xml|All Files(*.*)|*.*";
            // Starts in the executable's folder, where Console.log also sits.
            ofd.InitialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // ダイアログを表示する
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Reads the same List<InfoDispData> type that both save buttons write.
                XmlSerializer xs = new XmlSerializer(typeof(List<InfoDispData>));
                try
                {
                    // Decoding as UTF-8 matches what the save buttons write.
                    using (StreamReader sr = new StreamReader(ofd.FileName, new UTF8Encoding(false)))
                    {
                        // Throws on malformed XML or on another root type. The catch below reports
                        // it.
                        List<InfoDispData> lstDisp = (List<InfoDispData>)xs.Deserialize(sr);

                        // Reached only after a successful read, so a failed load leaves the table
                        // untouched.
                        ListInfoView.Items.Clear();
                        foreach (var item in lstDisp)
                        {
                            AddListViewItem(item);
                        }

                        // Loaded data cannot be saved again until a new read succeeds.
                        BtnSaveAll.Enabled = false;
                        BtnSaveChkDt.Enabled = false;
                    }
                }
                catch (Exception ex)
                {
                    // Logged as well as shown, so the failure also appears in Console.log.
                    Console.WriteLine(ex.Message);
                    // Errors from a bad or foreign file are only reported; the existing rows stay
                    // because Clear is reached only after deserializing succeeds.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Saves every row's data object, checked or not, in table order.
        /// </summary>
        private void BtnSaveAll_Click(object sender, EventArgs e)
        {
            // With no rows the button does nothing, and no dialog opens.
            if (ListInfoView.Items.Count > 0)
            {
                // The dialog is created for each click.
                SaveFileDialog sfd = new SaveFileDialog();

                // The default file name is the current local time, for example
                // 20240131_142500.xml, so repeated saves do not overwrite each other unless the
                // user chooses to.
                sfd.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xml";
                sfd.Title = "Save all data to file.";
                sfd.Filter = "XML Files(*.xml)|*.xml|All Files(*.*)|*.*";
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                // Cancelling the dialog writes nothing.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Save xml
                    List<InfoDispData> lstSave = new List<InfoDispData>();

                    // Follows the table's display order, which is the order the rows were added.
                    foreach (ListViewItem item in ListInfoView.Items)
                    {
                        // Each row's Tag is the data object that AddListViewItem attached.
                        lstSave.Add(item.Tag as InfoDispData);
                    }

                    // Serialises the list as a whole, so the file loads back with BtnLoadData.
                    XmlSerializer xs = new XmlSerializer(typeof(List<InfoDispData>));
                    try
                    {
                        // false means overwrite an existing file rather than append to it.
                        // UTF8Encoding(false) writes no BOM.
                        using (StreamWriter sw = new StreamWriter(sfd.FileName, false, new UTF8Encoding(false)))
                        {
                            // Serialises every collected object into the file opened above.
                            xs.Serialize(sw, lstSave);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Write errors are logged and shown, and the table is left as it is.
                        Console.WriteLine(ex.Message);
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Saves only checked rows. If none are checked, an empty list is still written.
        /// </summary>
        private void BtnSaveChkDt_Click(object sender, EventArgs e)
        {
            // With no rows the button does nothing.
            if (ListInfoView.Items.Count > 0)
            {
                SaveFileDialog sfd = new SaveFileDialog();

                // Uses the same time-based default file name as Save All.
                sfd.FileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xml";
                sfd.Title = "Save checked data to file.";
                sfd.Filter = "XML Files(*.xml)|*.xml|All Files(*.*)|*.*";
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Save data
                    List<InfoDispData> lstSave = new List<InfoDispData>();

                    foreach (ListViewItem item in ListInfoView.Items)
                    {
                        // Only checked rows are saved. The ItemCheck handling keeps double-clicks
                        // from changing which rows those are.
                        if (item.Checked)
                        {
                            lstSave.Add(item.Tag as InfoDispData);
                        }
                    }

                    XmlSerializer xs = new XmlSerializer(typeof(List<InfoDispData>));
                    try
                    {
                        // Overwrites an existing file and writes UTF-8 without a BOM, the same
                        // format Save All uses.
                        using (StreamWriter sw = new StreamWriter(sfd.FileName, false, new UTF8Encoding(false)))
                        {
                            xs.Serialize(sw, lstSave);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and shown. The table is not changed.
                        Console.WriteLine(ex.Message);
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Records whether this press is the second click of a double-click. ItemCheck fires
        /// between MouseDown and DoubleClick and needs that information.
        /// </summary>
        private void ListInfoView_MouseDown(object sender, MouseEventArgs e)
        {
            // e.Clicks is 2 on the second press of a double-click and 1 on a single press.
            if (e.Clicks == 2)
            {
                // Set before ItemCheck fires for this press.
                bDoubleClick = true;
            }
            else
            {
                // Any single press clears the flag, so a normal checkbox click toggles.
                bDoubleClick = false;
            }
        }

        /// <summary>
        /// In a ListView with checkboxes, a double-click also toggles the item's check. Flipping
        /// NewValue back while a double-click is in progress keeps the check as it was, so opening
        /// the detail view does not change what BtnSaveChkDt saves.
        /// </summary>
        private void ListInfoView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Acts only during a double-click. Single clicks toggle as usual.
            if (bDoubleClick)
            {
                // Inverting NewValue cancels the toggle. A row about to become Unchecked stays
                // Checked, and the reverse.
                e.NewValue = (e.NewValue == CheckState.Checked) ?
                    CheckState.Unchecked : CheckState.Checked;
            }
        }

        /// <summary>
        /// Clears the flag once the double-click is done, so later single clicks on a checkbox
        /// toggle normally.
        /// </summary>
        private void ListInfoView_DoubleClick(object sender, EventArgs e)
        {
            // Resets the flag so the next single click toggles normally.
            bDoubleClick = false;
        }

        /// <summary>
        /// Releases the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only when disposing is true, and only if the container was ever assigned.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Form then disposes the controls it holds.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Columns.AddRange order here fixes the column order that AddListViewItem fills by
        /// position. LAN is checked at start, so the port and monitor ID combos start disabled to
        /// match.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ListInfoView
            // 
            ListInfoView = new System.Windows.Forms.ListView();
            ClmnHModelName = new System.Windows.Forms.ColumnHeader();
            ClmnHIPAddress = new System.Windows.Forms.ColumnHeader();
            ClmnHSerial = new System.Windows.Forms.ColumnHeader();
            ClmnHRevision = new System.Windows.Forms.ColumnHeader();
            ClmnHMonitoID = new System.Windows.Forms.ColumnHeader();
            ClmnHStatus = new System.Windows.Forms.ColumnHeader();
            ClmnHPower = new System.Windows.Forms.ColumnHeader();
            ClmnHInput = new System.Windows.Forms.ColumnHeader();
            ClmnHReso = new System.Windows.Forms.ColumnHeader();
            // 
            // PnlSetting
            // 
            PnlSetting = new System.Windows.Forms.Panel();
            LblDestination = new System.Windows.Forms.Label();
            CmbBTarget = new System.Windows.Forms.ComboBox();
            LblPort = new System.Windows.Forms.Label();
            CmbBx232C = new System.Windows.Forms.ComboBox();
            RdBtn232C = new System.Windows.Forms.RadioButton();
            RDBttnLan = new System.Windows.Forms.RadioButton();
            // 
            // BtnStart
            // 
            BtnStart = new System.Windows.Forms.Button();
            // 
            // BtnLoadData
            // 
            BtnLoadData = new System.Windows.Forms.Button();
            // 
            // BtnSaveAll
            // 
            BtnSaveAll = new System.Windows.Forms.Button();
            // 
            // BtnSaveChkDt
            // 
            BtnSaveChkDt = new System.Windows.Forms.Button();
            PnlSetting.SuspendLayout();
            this.SuspendLayout();
            // 
            // ListInfoView
            // 
            ListInfoView.CheckBoxes = true;
            ListInfoView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ClmnHIPAddress, ClmnHModelName, ClmnHSerial, ClmnHRevision, ClmnHMonitoID, ClmnHStatus, ClmnHPower, ClmnHInput, ClmnHReso });
            ListInfoView.FullRowSelect = true;
            ListInfoView.GridLines = true;
            ListInfoView.HideSelection = false;
            ListInfoView.Location = new System.Drawing.Point(12, 167);
            ListInfoView.MultiSelect = false;
            ListInfoView.Name = "ListInfoView";
            ListInfoView.ShowItemToolTips = true;
            ListInfoView.Size = new System.Drawing.Size(776, 435);
            ListInfoView.TabIndex = 2;
            ListInfoView.UseCompatibleStateImageBehavior = false;
            ListInfoView.View = System.Windows.Forms.View.Details;
            ListInfoView.ItemCheck += ListInfoView_ItemCheck;
            ListInfoView.DoubleClick += ListInfoView_DoubleClick;
            ListInfoView.MouseDoubleClick += ListInfoView_MouseDoubleClick;
            ListInfoView.MouseDown += ListInfoView_MouseDown;
            // 
            // ClmnHIPAddress
            // 
            ClmnHIPAddress.Text = "IP Address";
            ClmnHIPAddress.Width = 100;
            // 
            // ClmnHModelName
            // 
            ClmnHModelName.Text = "Model";
            ClmnHModelName.Width = 80;
            // 
            // ClmnHSerial
            // 
            ClmnHSerial.Text = "Serial Number";
            ClmnHSerial.Width = 150;
            // 
            // ClmnHRevision
            // 
            ClmnHRevision.Text = "Revision";
            ClmnHRevision.Width = 80;
            // 
            // ClmnHMonitoID
            // 
            ClmnHMonitoID.Text = "MonitoID";
            ClmnHMonitoID.Width = 50;
            // 
            // ClmnHStatus
            // 
            ClmnHStatus.Text = "Status";
            ClmnHStatus.Width = 180;
            // 
            // ClmnHPower
            // 
            ClmnHPower.Text = "Power";
            ClmnHPower.Width = 50;
            // 
            // ClmnHInput
            // 
            ClmnHInput.Text = "Input";
            ClmnHInput.Width = 100;
            // 
            // ClmnHReso
            // 
            ClmnHReso.Text = "Resolution";
            ClmnHReso.Width = 120;
            // 
            // PnlSetting
            // 
            PnlSetting.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            PnlSetting.Controls.Add(LblDestination);
            PnlSetting.Controls.Add(CmbBTarget);
            PnlSetting.Controls.Add(LblPort);
            PnlSetting.Controls.Add(CmbBx232C);
            PnlSetting.Controls.Add(RdBtn232C);
            PnlSetting.Controls.Add(RDBttnLan);
            PnlSetting.Location = new System.Drawing.Point(12, 12);
            PnlSetting.Name = "PnlSetting";
            PnlSetting.Size = new System.Drawing.Size(463, 138);
            PnlSetting.TabIndex = 1;
            // 
            // LblDestination
            // 
            LblDestination.AutoSize = true;
            LblDestination.Location = new System.Drawing.Point(45, 96);
            LblDestination.Name = "LblDestination";
            LblDestination.Size = new System.Drawing.Size(54, 12);
            LblDestination.TabIndex = 8;
            LblDestination.Text = "MonitorID";
            // 
            // CmbBTarget
            // 
            CmbBTarget.BackColor = System.Drawing.SystemColors.ControlLight;
            CmbBTarget.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            CmbBTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CmbBTarget.Enabled = false;
            CmbBTarget.FormattingEnabled = true;
            CmbBTarget.Location = new System.Drawing.Point(113, 93);
            CmbBTarget.Name = "CmbBTarget";
            CmbBTarget.Size = new System.Drawing.Size(70, 20);
            CmbBTarget.TabIndex = 7;
            CmbBTarget.DrawItem += CmbBTarget_DrawItem;
            // 
            // LblPort
            // 
            LblPort.AutoSize = true;
            LblPort.Location = new System.Drawing.Point(45, 60);
            LblPort.Name = "LblPort";
            LblPort.Size = new System.Drawing.Size(26, 12);
            LblPort.TabIndex = 2;
            LblPort.Text = "Port";
            // 
            // CmbBx232C
            // 
            CmbBx232C.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            CmbBx232C.Enabled = false;
            CmbBx232C.FormattingEnabled = true;
            CmbBx232C.Location = new System.Drawing.Point(113, 57);
            CmbBx232C.Name = "CmbBx232C";
            CmbBx232C.Size = new System.Drawing.Size(220, 20);
            CmbBx232C.TabIndex = 3;
            // 
            // RdBtn232C
            // 
            RdBtn232C.AutoSize = true;
            RdBtn232C.Location = new System.Drawing.Point(26, 35);
            RdBtn232C.Name = "RdBtn232C";
            RdBtn232C.Size = new System.Drawing.Size(52, 16);
            RdBtn232C.TabIndex = 1;
            RdBtn232C.Text = "Serial";
            RdBtn232C.UseVisualStyleBackColor = true;
            RdBtn232C.CheckedChanged += RdBtn232C_CheckedChanged;
            // 
            // RDBttnLan
            // 
            RDBttnLan.AutoSize = true;
            RDBttnLan.Checked = true;
            RDBttnLan.Location = new System.Drawing.Point(26, 12);
            RDBttnLan.Name = "RDBttnLan";
            RDBttnLan.Size = new System.Drawing.Size(45, 16);
            RDBttnLan.TabIndex = 0;
            RDBttnLan.TabStop = true;
            RDBttnLan.Text = "LAN";
            RDBttnLan.UseVisualStyleBackColor = true;
            // 
            // BtnStart
            // 
            BtnStart.Location = new System.Drawing.Point(512, 55);
            BtnStart.Name = "BtnStart";
            BtnStart.Size = new System.Drawing.Size(75, 48);
            BtnStart.TabIndex = 0;
            BtnStart.Text = "Get";
            BtnStart.UseVisualStyleBackColor = true;
            BtnStart.Click += BtnStart_Click;
            // 
            // BtnLoadData
            // 
            BtnLoadData.Location = new System.Drawing.Point(642, 12);
            BtnLoadData.Name = "BtnLoadData";
            BtnLoadData.Size = new System.Drawing.Size(133, 31);
            BtnLoadData.TabIndex = 3;
            BtnLoadData.Text = "Load Data ...";
            BtnLoadData.UseVisualStyleBackColor = true;
            BtnLoadData.Click += BtnLoadData_Click;
            // 
            // BtnSaveAll
            // 
            BtnSaveAll.Enabled = false;
            BtnSaveAll.Location = new System.Drawing.Point(642, 61);
            BtnSaveAll.Name = "BtnSaveAll";
            BtnSaveAll.Size = new System.Drawing.Size(133, 36);
            BtnSaveAll.TabIndex = 3;
            BtnSaveAll.Text = "Save All Data ...";
            BtnSaveAll.UseVisualStyleBackColor = true;
            BtnSaveAll.Click += BtnSaveAll_Click;
            // 
            // BtnSaveChkDt
            // 
            BtnSaveChkDt.Enabled = false;
            BtnSaveChkDt.Location = new System.Drawing.Point(642, 114);
            BtnSaveChkDt.Name = "BtnSaveChkDt";
            BtnSaveChkDt.Size = new System.Drawing.Size(133, 36);
            BtnSaveChkDt.TabIndex = 3;
            BtnSaveChkDt.Text = "Save Checked Data ...";
            BtnSaveChkDt.UseVisualStyleBackColor = true;
            BtnSaveChkDt.Click += BtnSaveChkDt_Click;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 614);
            this.Controls.Add(BtnSaveChkDt);
            this.Controls.Add(BtnSaveAll);
            this.Controls.Add(BtnLoadData);
            this.Controls.Add(BtnStart);
            this.Controls.Add(PnlSetting);
            this.Controls.Add(ListInfoView);
            this.MinimumSize = new System.Drawing.Size(800, 650);
            this.Name = "MainForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GetInfoDisp";
            FormClosing += MainForm_FormClosing;
            Load += MainForm_Load;
            this.Resize += MainForm_Resize;
            PnlSetting.ResumeLayout(false);
            PnlSetting.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
