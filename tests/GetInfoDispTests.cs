using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GetInfoDisp;
using InfoDispConnector;
using Misc.Information;
using Misc.Network;
using Xunit;
using GMainForm = GetInfoDisp.MainForm;

// The UI tests of this assembly close every form they find open, so test classes must not run at
// the same time.

namespace DisplayTools.Tests
{
    /// <summary>
    /// GetInfoDisp: each feature through MainForm's own handlers on a UI thread of its own, then the
    /// rules the features rest on. LAN and serial features need the display stand-ins (stubs/netns.sh exec:
    /// DISP1_IP, DISP2_IP, /dev/ttyUSB0 linked to display 1, display 2 set to fail a query,
    /// display 1 set to miss every other HW type and FPGA answer).
    /// </summary>
    public class GetInfoDispTests : IDisposable
    {
        /// <summary>
        /// The generated Settings class is looked up by name and read through its Default property.
        /// Values changed here and in tests stay in memory until Dispose reloads them.
        /// </summary>
        private static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)typeof(GMainForm).Assembly
            .GetType("GetInfoDisp.Properties.Settings").GetProperty("Default").GetValue(null);
        private static readonly string LogPath = Path.Combine(
            Path.GetDirectoryName(typeof(GMainForm).Assembly.Location), "Console.log");
        /// <summary>
        /// Lazy, so the program's Main runs once per test run, however many tests construct this
        /// class.
        /// </summary>
        private static readonly Lazy<string[]> Started = new Lazy<string[]>(RunProgram);
        private readonly TextWriter consoleOut = Console.Out;
        private readonly string work = Path.Combine(Path.GetTempPath(), "gid-test-" + Guid.NewGuid().ToString("N"));

        public GetInfoDispTests()
        {
            // Forcing the start first means its log check sees the file RunProgram wrote, before
            // any test empties the log or changes a setting.
            Assert.NotNull(Started.Value);
            Directory.CreateDirectory(work);
            // Short waits, so the retry paths end quickly.
            Settings["CmdWaitRespTime100ms"] = 5;
            Settings["WaitTimeAtRetry100ms"] = 1;
            Settings["SendBroadCastCnt"] = 1;
            Settings["WaitCnt100msAfterDetectSearch"] = 5;
        }

        public void Dispose()
        {
            // Reload drops every in-memory setting change, so settings set by one test never reach
            // the next.
            Settings.Reload();
            // Puts back the writer taken at construction, in case the form ran with Console.Out
            // pointing elsewhere.
            Console.SetOut(consoleOut);
            Directory.Delete(work, true);
        }

        /// <summary>
        /// Reaches private fields of the form under test. A wrong name gives a null FieldInfo and
        /// so a NullReferenceException, not a test failure message.
        /// </summary>
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static void Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        private static string ReadLog()
        {
            // FileShare.ReadWrite lets the log be read while the program may still hold it open
            // for writing.
            using (var fs = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Text of a box the program raised: a MessageBox's text, ErrorMsgDlg's message and rows,
        /// DetailInfoForm's text. Null for the progress dialogs, which close themselves.
        /// </summary>
        private static string Describe(Form f)
        {
            // On Mono a MessageBox is a form of this type that keeps its text in a private field.
            if (f.GetType().Name == "MessageBoxForm")
            {
                return Field<string>(f, "msgbox_text");
            }
            if (IsProgress(f))
            {
                return null;
            }
            var texts = new List<string>();
            foreach (Control c in f.Controls)
            {
                if (c is ListView lv)
                {
                    // Each row needs at least two columns, else SubItems[1] throws.
                    texts.AddRange(lv.Items.Cast<ListViewItem>().Select(i => i.Text + ": " + i.SubItems[1].Text));
                }
                else if (c is Label || c is TextBox)
                {
                    texts.Add(c.Text);
                }
            }
            // Example: "ErrorMsgDlg|Detect error during process.|" followed by "<ip>: Cannot get
            // current temperature 1 from monitor.".
            return f.GetType().Name + "|" + string.Join("|", texts);
        }

        private static bool IsProgress(Form f) => f.GetType().Name == "ProgressDlg" || f.GetType().Name == "ProcessingDlg";

        /// <summary>Answers Mono's file dialog form with path.</summary>
        private static string FileAnswer(Form f, string path)
        {
            // Message boxes raised during a save or load are still recorded like any other box.
            if (f.GetType().Name != "DialogForm")
            {
                return Describe(f);
            }
            // Mono's file dialog form keeps its FileDialog in "owner". Typing the name and
            // clicking open/save completes the dialog as a user would, and the click closes it.
            object dlg = Field<object>(f, "owner");
            const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dlg)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dlg)).PerformClick();
            return "";
        }

        /// <summary>
        /// Shows a MainForm on an STA thread of its own and runs act there. Each other form of that
        /// thread that shows goes to answer (Describe unless given): null leaves it for the next look, "" means
        /// handled, other text is recorded and the form is closed. After 90 s, and at the end, every
        /// form of the thread is closed.
        /// </summary>
        private static List<string> WithForm(Action<GMainForm> act, Func<Form, string> answer = null)
        {
            var boxes = new List<string>();
            Exception error = null;
            FieldInfo invokeControl = null;
            object formerInvoker = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                try
                {
                    var form = new GMainForm();
                    // Mono's WindowsFormsSynchronizationContext posts to one control made on the
                    // first UI thread of the process; pointing it at this thread (until the
                    // end) lets the BackgroundWorker of the progress dialogs report back here.
                    var invoker = new Control();
                    invoker.CreateControl();
                    invokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
                    formerInvoker = invokeControl?.GetValue(null);
                    invokeControl?.SetValue(null, invoker);
                    // Each form is answered once; later ticks give it null and leave it alone
                    // until the deadline.
                    var handled = new HashSet<Form>();
                    DateTime deadline = DateTime.Now.AddSeconds(90);
                    timer.Tick += (s, e) =>
                    {
                        // OpenForms is process-wide: the InvokeRequired test keeps other threads'
                        // forms out, and hidden forms wait for a later tick.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x != form && x.Visible && !x.InvokeRequired).ToList())
                        {
                            // Past the deadline every open form, answered or not, is recorded as
                            // "timeout" and closed.
                            string text = DateTime.Now > deadline ? "timeout" : handled.Contains(f) ? null : (answer ?? Describe)(f);
                            if (text != null)
                            {
                                handled.Add(f);
                                if (text.Length > 0)
                                {
                                    boxes.Add(text);
                                    f.Close();
                                }
                            }
                        }
                    };
                    // The timer must run before act, because handlers block in modal dialogs and
                    // the timer ticks inside their message loops.
                    timer.Start();
                    form.Show();
                    act(form);
                    form.Close();
                    form.Dispose();
                }
                catch (Exception ex)
                {
                    // Also carries Assert failures raised inside act, which the test thread
                    // rethrows as the inner exception.
                    error = ex;
                }
                finally
                {
                    invokeControl?.SetValue(null, formerInvoker);
                    timer.Dispose();
                    // Only this thread's forms are closed, including ones the answer left open.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => !x.InvokeRequired).ToList())
                    {
                        f.Close();
                    }
                }
            });
            // Windows Forms and its file dialogs need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Longer than the 90 s deadline, so a stuck dialog is still closed as "timeout" and
            // reported before the join gives up.
            Assert.True(thread.Join(TimeSpan.FromSeconds(120)), "UI thread did not end");
            if (error != null)
            {
                throw new Exception("UI thread failed", error);
            }
            return boxes;
        }

        /// <summary>
        /// Starts the program as its own Main does (this also makes it the entry assembly, beside
        /// which MainForm keeps Console.log) over a log longer than LogMaxLines (10000), reads the
        /// title and combos once the main form shows, and closes it. Returns those and the log.
        /// </summary>
        private static string[] RunProgram()
        {
            // 10003 lines against a limit of 10000: the first three must be cut, so the log then
            // starts at "old 4".
            File.WriteAllLines(LogPath, Enumerable.Range(1, 10003).Select(i => "old " + i));
            var thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(GMainForm).Assembly.Location));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            GMainForm form = null;
            // Waits up to 30 s (300 × 100 ms) for a visible main form with its targets filled. If
            // none shows, form stays null and the Invoke below throws.
            for (int i = 0; (i < 300) && (form == null); i++)
            {
                Thread.Sleep(100);
                // The combo belongs to the program's own UI thread, so it is read through Invoke.
                form = Application.OpenForms.OfType<GMainForm>().FirstOrDefault(f => f.Visible &&
                    (bool)f.Invoke(new Func<bool>(() => Field<ComboBox>(f, "CmbBTarget").Items.Count > 0)));
            }
            string[] seen = (string[])form.Invoke(new Func<string[]>(() =>
            {
                ComboBox target = Field<ComboBox>(form, "CmbBTarget");
                string[] s = { form.Text, string.Join(",", Field<ComboBox>(form, "CmbBx232C").Items.Cast<object>()),
                    target.Items.Count + " " + target.Items[0] + "-" + target.Items[99] + " " + target.SelectedItem, null };
                // Closing the main form ends Main's message loop, which lets the join below
                // succeed.
                form.Close();
                return s;
            }));
            Assert.True(thread.Join(TimeSpan.FromSeconds(30)), "Main did not end");
            // Read after Main returns, so both the start and exit lines are in the log.
            seen[3] = ReadLog();
            return seen;
        }

        private static void UseSerial(GMainForm form, int monitorId)
        {
            Field<RadioButton>(form, "RdBtn232C").Checked = true;
            ComboBox port = Field<ComboBox>(form, "CmbBx232C");
            port.SelectedItem = port.Items.Cast<ComPortData>().First(p => p.PortName == "/dev/ttyUSB0");
            ComboBox target = Field<ComboBox>(form, "CmbBTarget");
            // A destination is matched by its text, which must equal the plain id number.
            target.SelectedItem = target.Items.Cast<NECBinaryDestination>().First(d => d.ToString() == monitorId.ToString());
        }

        private static StringCollection Strings(params string[] items)
        {
            var sc = new StringCollection();
            sc.AddRange(items);
            return sc;
        }

        [Fact]
        public void Start_ShowsTargetsPortsIdsAndCutsTheLog()
        {
            Assert.Equal("GetInfoDisp (PN-V553, PN-UN553S, PN-UN553V)", Started.Value[0]);
            Assert.Equal(string.Join(",", System.IO.Ports.SerialPort.GetPortNames()), Started.Value[1]);
            Assert.Contains("/dev/ttyUSB0", Started.Value[1]);
            // Count, first-last item and the selected item: 100 targets, 1 to 100, 1 selected.
            Assert.Equal("100 1-100 1", Started.Value[2]);
            string[] log = Started.Value[3].Split('\n');
            // The kept lines are "old 4" to "old 10003", exactly 10000, so Skip(9999) lands on
            // "old 10003".
            Assert.Equal("old 4", log[0]);
            Assert.Equal(new[] { "old 10003", "", "-------- Applicatoin Start --------", "-------- Applicatoin Exit --------", "", "" },
                log.Skip(9999));
        }

        [Fact]
        public void LanGet_ListsTheGoodDisplayAndReportsTheFailedOne()
        {
            Settings["CmdTryCnt"] = 2;
            ListViewItem[] rows = null;
            List<string> boxes = WithForm(form =>
            {
                Call(form, "BtnStart_Click", form, EventArgs.Empty);
                rows = Field<ListView>(form, "ListInfoView").Items.Cast<ListViewItem>().ToArray();
            });
            string disp1 = Environment.GetEnvironmentVariable("DISP1_IP");
            string disp2 = Environment.GetEnvironmentVariable("DISP2_IP");
            // Display 2 fails a query. It shows up in a single error dialog rather than as a row.
            Assert.Equal("ErrorMsgDlg|Detect error during process.|" + disp2 + ": Cannot get current temperature 1 from monitor.",
                Assert.Single(boxes));
            ListViewItem row = Assert.Single(rows);
            Assert.Equal(new[] { disp1, "PN-V553", "10000001", "R1.200", "1", "Normal", "On", "HDMI1", "1920 x 1080" },
                row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.Equal("Normal" + Environment.NewLine, row.ToolTipText);
            var data = (InfoDispData)row.Tag;
            Assert.Equal("00:1A:2B:3C:4D:01", data.MacAddress);
            Assert.Equal("10.230.1.111", data.Fw2IPAddress);
            Assert.Equal("25.0C, 30.5C, -5.0C", data.GetCurrentTemperature());
            Assert.Equal(new[] { "On", "On", "Off" }, data.FanStatus);
            Assert.Equal(HW_TYPE.WITH_FPGA, data.HwType);
        }

        [Fact]
        public void LanGet_NoDisplayOfTheTargetSeries_SaysSo()
        {
            Settings["TargetSeriesCode"] = Strings("x", "99");
            List<string> boxes = WithForm(form => Call(form, "BtnStart_Click", form, EventArgs.Empty));
            Assert.Equal(new[] { "Process is success." + Environment.NewLine + "Could not find out the any monitor." }, boxes);
        }

        [Fact]
        public void SerialGet_AddsTheDisplayRow()
        {
            ListViewItem row = null;
            // Emptied so that only this run's "Error(" lines are counted.
            File.WriteAllText(LogPath, "");
            List<string> boxes = WithForm(form =>
            {
                UseSerial(form, 1);
                Call(form, "BtnStart_Click", form, EventArgs.Empty);
                row = Field<ListView>(form, "ListInfoView").Items.Cast<ListViewItem>().Single();
            });
            Assert.Empty(boxes);
            Assert.Equal(new[] { "COM", "PN-V553", "10000001", "R1.200", "1", "Normal", "On", "HDMI1", "1920 x 1080" },
                row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            var data = (InfoDispData)row.Tag;
            Assert.Equal("/dev/ttyUSB0", data.ComPort.PortName);
            Assert.Equal(new[] { "F1.01", "F2.02", "F3.03", "F4.04" }, new[] { data.Fw1Version, data.Fw2Version, data.Fw3Version, data.Fw4Version });
            Assert.Contains("FPGA board setting     : WITH FPGA(Exist FPGA board)", data.ToString());
            // Display 1 misses every other HW type and FPGA answer, so each of the two costs one
            // retry. The count goes down from 2 with each failed try.
            Assert.Equal("Error(2) : HW TYPE,Error(2) : Check FPGA",
                string.Join(",", ReadLog().Split('\n').Where(l => l.StartsWith("Error(")).Select(l => l.Trim())));
        }

        [Theory]
        [InlineData(1, "PN-OTHER", "Model Name is not matching the target.")]
        [InlineData(5, "PN-V553", "Cannot get Model Name from Monitor.")]
        public void SerialGet_WrongModelOrMonitorId_Aborts(int id, string model, string message)
        {
            // Case 1 finds the display and stops at the name check with no retry. Case 5 has no
            // display, so all three tries fail (2, 1, 0) before the abort.
            Settings["TargetModelNames"] = Strings(model);
            File.WriteAllText(LogPath, "");
            List<string> boxes = WithForm(form =>
            {
                UseSerial(form, id);
                Call(form, "BtnStart_Click", form, EventArgs.Empty);
                Assert.Empty(Field<ListView>(form, "ListInfoView").Items);
            });
            Assert.Equal(new[] { "Aborted the process." + Environment.NewLine + Environment.NewLine + message }, boxes);
            string tries = string.Join(",", ReadLog().Split('\n').Where(l => l.StartsWith("Error(")).Select(l => l.Trim()));
            Assert.Equal(id == 1 ? "" : "Error(2) : Model Name,Error(1) : Model Name,Error(0) : Model Name", tries);
        }

        [Fact]
        public void Get_CancelInProgressDialog_Cancels()
        {
            // 3 s between retries while asking for id 7, which no display answers. This leaves the
            // 200 ms timer time to press Cancel.
            Settings["WaitTimeAtRetry100ms"] = 30;
            List<string> boxes = WithForm(form =>
            {
                UseSerial(form, 7);
                Call(form, "BtnStart_Click", form, EventArgs.Empty);
            }, f =>
            {
                if (IsProgress(f))
                {
                    f.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
                    // Cancel closes the progress dialog itself, so it is only marked handled.
                    return "";
                }
                return Describe(f);
            });
            Assert.Equal(new[] { "Canceled the process." }, boxes);
        }

        /// <summary>
        /// Hour counts are in half hours: HoursRunningOn 101 shows as 50.5 hrs, 2 Days, 2 hrs, 30
        /// Min.
        /// </summary>
        private static InfoDispData Sample(string model, params byte[] status) => new InfoDispData
        {
            IsGetRS232C = true,
            ComPort = new ComPortData("/dev/ttyUSB0"),
            SeriesCode = 0x86,
            ModelName = model,
            SerialNumber = "S-" + model,
            MonitorID = new NECBinaryDestination(3),
            Revision = "R1.200",
            SelfDiagnosisStatus = status.ToList(),
            HoursRunningOn = 101,
            CurrentTemps = new List<float> { 25.0f, -5.5f },
            FanStatus = new List<string> { "On", "Error" },
            HwType = HW_TYPE.WITHOUT_FPGA,
            HResolution = 1920,
            VResolution = 1080,
            Timing = new InfoDispData.TimingReport { Status = 3, HFreq = 6750, VFreq = 6000 },
        };

        [Fact]
        public void DoubleClickRow_ShowsTheDisplaysDetail()
        {
            InfoDispData data = Sample("PN-V553", 0x00);
            List<string> boxes = WithForm(form =>
            {
                // Adds a row straight from data, with no display behind it.
                Call(form, "AddListViewItem", data);
                ListView list = Field<ListView>(form, "ListInfoView");
                list.Items[0].Selected = true;
                Call(form, "ListInfoView_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
            });
            Assert.Equal(new[] { "DetailInfoForm|" + data.ToString() }, boxes);
        }

        [Fact]
        public void SaveAndLoad_WritesRowsAndReadsThemBack()
        {
            string all = Path.Combine(work, "all.xml"), chk = Path.Combine(work, "chk.xml"), bad = Path.Combine(work, "bad.xml");
            File.WriteAllText(bad, "not xml");
            InfoDispData first = Sample("PN-V553", 0x00), second = Sample("PN-UN553S", 0xB0);
            string file = null;
            var loaded = new List<string>();
            bool saveEnabled = true;
            List<string> boxes = WithForm(form =>
            {
                Call(form, "AddListViewItem", first);
                Call(form, "AddListViewItem", second);
                ListView list = Field<ListView>(form, "ListInfoView");
                // Unchecked, so saving the checked rows writes only the first.
                list.Items[1].Checked = false;
                // The answer callback reads file when the file dialog shows, so it is set before
                // each button.
                file = all;
                Call(form, "BtnSaveAll_Click", form, EventArgs.Empty);
                file = chk;
                Call(form, "BtnSaveChkDt_Click", form, EventArgs.Empty);
                file = all;
                Call(form, "BtnLoadData_Click", form, EventArgs.Empty);
                file = bad;
                // A file that is not XML raises one box, and the rows read from all.xml stay in
                // the list.
                Call(form, "BtnLoadData_Click", form, EventArgs.Empty);
                loaded.AddRange(list.Items.Cast<ListViewItem>().Select(i => ((InfoDispData)i.Tag).ToString()));
                // After the loads both save buttons must be off.
                saveEnabled = Field<Button>(form, "BtnSaveAll").Enabled || Field<Button>(form, "BtnSaveChkDt").Enabled;
            }, f => FileAnswer(f, file));
            Assert.Equal(new[] { first.ToString(), second.ToString() }, loaded);
            Assert.False(saveEnabled);
            Assert.Single(boxes);
            Assert.Contains("XML", boxes[0], StringComparison.OrdinalIgnoreCase);
            string saved = File.ReadAllText(chk);
            Assert.Contains("PN-V553", saved);
            Assert.DoesNotContain("PN-UN553S", saved);
            // MonitorID 3 is saved under its destination name ID_003.
            Assert.Contains("<Destination>ID_003</Destination>", saved);
        }

        private static byte[] Frame(byte source, char type, string message, bool badCheck = false)
        {
            // Reply frame: SOH, '0', destination '0', source, type, then the two-hex length of
            // STX+message+ETX (message length + 2).
            var b = new List<byte> { 0x01, (byte)'0', (byte)'0', source, (byte)type };
            b.AddRange(Encoding.ASCII.GetBytes((message.Length + 2).ToString("X2") + "\x02" + message + "\x03"));
            byte bcc = 0;
            // The check code XORs every byte after SOH up to ETX. badCheck flips all its bits so
            // it can never match.
            for (int i = 1; i < b.Count; i++)
            {
                bcc ^= b[i];
            }
            b.Add((byte)(badCheck ? bcc ^ 0xFF : bcc));
            b.Add(0x0D);
            return b.ToArray();
        }

        [Fact]
        public void NecFrame_CarriesDestinationLengthAndCheckCode()
        {
            byte[] frame = new NECBinaryCmd().EncodeGetPara(new NECBinaryDestination(NECBinaryDestination.DesticationDef.ID_001), 0x02, 0x3E);
            // "023E" plus STX/ETX is 6 bytes, so the length reads "06". ID_001 is sent as 'A', and
            // the XOR of bytes 0x30..0x03 comes to 0x71.
            Assert.Equal(new byte[] { 0x01, 0x30, 0x41, 0x30, 0x43, 0x30, 0x36, 0x02, 0x30, 0x32, 0x33, 0x45, 0x03, 0x71, 0x0D }, frame);
        }

        /// <summary>
        /// Only a reply from 'A' (monitor 1) with a good check code and op code 02/3E decodes. Its
        /// last four hex digits 0032 give 50, and a non-zero result (01) is still returned.
        /// </summary>
        [Theory]
        [InlineData((byte)'A', false, "00023E00FFFF0032", "0:50")]
        [InlineData((byte)'B', false, "00023E00FFFF0032", null)]
        [InlineData((byte)'A', true, "00023E00FFFF0032", null)]
        [InlineData((byte)'A', false, "01023E0000000000", "1:0")]
        [InlineData((byte)'A', false, "0002790000000000", null)]
        public void NecGetReply_IsCheckedForSourceCheckCodeAndOpCode(byte source, bool badCheck, string message, string expected)
        {
            NECBinaryCmd.GetParamRep rep = new NECBinaryCmd().DecodeGetParaRsp(Frame(source, 'D', message, badCheck),
                new NECBinaryDestination(1), 0x02, 0x3E);
            Assert.Equal(expected, rep == null ? null : rep.Result + ":" + rep.CurrentValue);
        }

        [Theory]
        [InlineData("C317504E", "C317", "504E")]
        [InlineData("C316504E", "C317", null)]
        public void NecCommandReply_GivesTheTextAfterTheReplyCode(string message, string code, string expected)
        {
            // The reply text after the code is returned only when the reply code matches: C316
            // against C317 gives null.
            var all = new NECBinaryDestination(NECBinaryDestination.DesticationDef.ID_ALL);
            Assert.Equal(expected, new NECBinaryCmd().DecodeCommandRsp(Frame((byte)'E', 'B', message), all, code));
        }

        [Fact]
        public void SearchReply_DecodesAndRefusesCommandsAndShortData()
        {
            // Bytes 24–27 hold the IP and 28–33 the MAC. 36 holds the FW2 IP and 20 the series
            // code (0x86 = 134), with the texts at 48, 80 and 144.
            byte[] d = new byte[SearchRespData.TotalLength];
            d[1] = 160; d[4] = 1; d[12] = 0x82; d[20] = 0x86;
            new byte[] { 10, 0, 0, 7, 0, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }.CopyTo(d, 24);
            new byte[] { 192, 168, 0, 9 }.CopyTo(d, 36);
            Encoding.ASCII.GetBytes("PN-V553").CopyTo(d, 48);
            Encoding.ASCII.GetBytes("R1.200").CopyTo(d, 80);
            Encoding.ASCII.GetBytes("F4").CopyTo(d, 144);
            var resp = new SearchRespData();
            Assert.True(resp.DecodeData(d));
            var disp = new InfoDispData(resp);
            Assert.Equal("134 PN-V553 10.0.0.7 00:1A:2B:3C:4D:5E 192.168.0.9 R1.200 F4",
                string.Join(" ", disp.SeriesCode, disp.ModelName, disp.IPAddress, disp.MacAddress, disp.Fw2IPAddress, disp.Revision, disp.Fw4Version));
            // With byte 12 changed from 0x82 to 0x02 the data is refused, as it is when shorter
            // than TotalLength.
            d[12] = 0x02;
            Assert.False(new SearchRespData().DecodeData(d));
            Assert.False(new SearchRespData().DecodeData(d.Take(100).ToArray()));
        }

        /// <summary>
        /// The worst status is shown, not the first: 0x81 wins over 0xB0 and 0x80. An empty list
        /// shows blank text.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x00 }, "Normal", "")]
        [InlineData(new byte[] { 0x00, 0xB0 }, "No signal", "LightYellow")]
        [InlineData(new byte[] { 0xB0, 0x80, 0x81 }, "Cooling Fan-1 abnormality", "OrangeRed")]
        [InlineData(new byte[] { }, "", "")]
        public void AddListViewItem_ShowsTheWorstStatusAndItsColour(byte[] status, string text, string colour)
        {
            ListViewItem row = null;
            WithForm(form =>
            {
                Call(form, "AddListViewItem", Sample("PN-V553", status));
                row = Field<ListView>(form, "ListInfoView").Items[0];
            });
            Assert.Equal(text, row.SubItems[5].Text);
            // An empty expected colour means the colour is not checked.
            Assert.Equal(colour, colour == "" ? "" : row.BackColor.Name);
            // The tooltip lists every status in the given order, one per line.
            Assert.Equal(string.Concat(status.Select(s => new InfoDispData().GetSelfDiagnosisStatus(s) + Environment.NewLine)), row.ToolTipText);
        }

        /// <summary>
        /// The WITHOUT FPGA line shows for series 0x86 with R1.200 but not R1.199, and for series
        /// 0x00 with PN-V553 but not PN-UN553S.
        /// </summary>
        [Theory]
        [InlineData(0x86, "PN-UN553S", "R1.200", true)]
        [InlineData(0x86, "PN-UN553S", "R1.199", false)]
        [InlineData(0x00, "PN-V553", "R2.0", true)]
        [InlineData(0x00, "PN-UN553S", "R2.0", false)]
        public void InfoText_HoursTemperaturesAndFpgaLine(byte series, string model, string revision, bool fpga)
        {
            InfoDispData d = Sample(model);
            d.SeriesCode = series;
            d.Revision = revision;
            // 100 half hours shows as 50.0 hrs, 2 Days, 2 hrs, 0 Min.
            d.HoursRunningTotal = 100;
            string text = d.ToString();
            Assert.Contains("Power-On Time          : 2 Days, 2 hrs, 30 Min (50.5 hrs)", text);
            Assert.Contains("(including Power Save) : 2 Days, 2 hrs, 0 Min (50.0 hrs)", text);
            Assert.Contains("Current temperature    : 25.0C, -5.5C", text);
            // Celsius × 1.8 + 32: 25.0 becomes 77.0 and -5.5 becomes 22.1.
            Assert.Equal("77.0F, 22.1F", d.GetCurrentTemperatureF());
            Assert.Equal(fpga, text.Contains("FPGA board setting     : WITHOUT FPGA(Not exist FPGA board)"));
        }
    }
}
