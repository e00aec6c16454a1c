/*
 * Exercises the service tool's main form end to end. RunMainForm starts MainForm on its own STA
 * thread, pulls the private hostMethod out by reflection and calls it as a page would. Meanwhile a
 * timer on the same message loop answers each dialog or message box the call raises. Failures on
 * that thread are stored and rethrown on the test thread after Join. Console captures what the
 * browser host writes, so tests can check navigation and posted messages. UserConfig.json beside
 * the exe is deleted before and after each test. The last tests call PathUtil, FileUtil and Util
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using ServiceToolLauncher;
using Utility;
using Xunit;

namespace DisplayTools.Tests
{
    /// <summary>
    /// ServiceToolLauncher: each feature through the HostMethod that MainForm creates, called as a page
    /// would call it, on the form's own UI thread; then the rules the features rest on. Commands need the
    /// display stand-in (stubs/netns.sh exec, DISP1_IP, /dev/ttyUSB0).
    /// </summary>
    public class ServiceToolLauncherTests : IDisposable
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string ConfigFile = Path.Combine(BaseDir, "UserConfig.json");
        /// <summary>
        /// A fresh GUID per instance; xUnit builds one instance per test, so no two tests share
        /// this folder.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "stl-test-" + Guid.NewGuid().ToString("N"));

        public ServiceToolLauncherTests()
        {
            // Removing the saved settings makes each MainForm start from defaults rather than from
            // another test's settings.
            File.Delete(ConfigFile);
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            File.Delete(ConfigFile);
            // Recursive, so whatever a test left inside goes too.
            Directory.Delete(work, true);
        }

        /// <summary>
        /// hostMethod is the private HostMethod the form exposes to its page; the tests call it
        /// directly instead of through the page.
        /// </summary>
        private static HostMethod Host(MainForm form) =>
            (HostMethod)typeof(MainForm).GetField("hostMethod", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Mono's MessageBox is a form holding its text in msgbox_text.</summary>
        private static bool IsMessageBox(Form f, out string text)
        {
            // msgbox_text is read only when the type name matches, so any other form gives null
            // and false.
            text = f.GetType().Name == "MessageBoxForm" ? Field<string>(f, "msgbox_text") : null;
            return text != null;
        }

        /// <summary>
        /// Starts the main form on a UI thread of its own (STA, message loop) and runs act once it is
        /// shown. Each other form that shows (not ProgressDlg) goes once to answer, which answers or
        /// closes it and returns true for the last one. The form closes when act has returned and the
        /// last box is handled and gone; after 30 s every form is closed, so no box stays open.
        /// </summary>
        private static void RunMainForm(Action<MainForm, HostMethod> act, Func<Form, bool> answer = null)
        {
            Exception error = null;
            // The delegate spans the whole form lifetime; error, which it sets, is read by the
            // test thread only after Join.
            var thread = new Thread(() =>
            {
                // Mono's Control constructor would put its own context back (see FormContext).
                WindowsFormsSynchronizationContext.AutoInstall = false;
                try
                {
                    var form = new MainForm();
                    // With no answer callback, answered starts true, so the form closes as soon as
                    // act is done and no other form is open.
                    bool acted = false, answered = answer == null;
                    var seen = new HashSet<Form>();
                    // The 30 s deadline runs from form creation. Past it, every other form is
                    // closed, and then the main one.
                    DateTime deadline = DateTime.Now.AddSeconds(30);
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        // late switches the tick from answering boxes to closing them and ending
                        // the run.
                        bool late = DateTime.Now > deadline;
                        var others = Application.OpenForms.Cast<Form>().Where(f => f != form).ToList();
                        if (others.Count == 0)
                        {
                            // Closed only from the form's own loop, once every box's loop has ended.
                            if ((acted && answered) || late)
                            {
                                timer.Stop();
                                form.Close();
                            }
                            return;
                        }
                        foreach (Form f in others)
                        {
                            if (late)
                            {
                                // Only the first error is kept, so an earlier failure from act or
                                // answer is not overwritten by the timeout.
                                error = error ?? new TimeoutException("box still open: " + f.GetType().Name);
                                f.Close();
                            }
                            else if (f.Visible && f.GetType().Name != "ProgressDlg" && seen.Add(f))
                            {
                                // Each form is passed to answer once, and its result is ORed in,
                                // so one true from the last box ends the wait. A throw closes the
                                // box and counts as answered, so the run still ends and the error
                                // surfaces.
                                try { answered |= answer(f); }
                                catch (Exception ex) { error = ex; answered = true; f.Close(); }
                            }
                        }
                    };
                    form.Shown += (s, e) =>
                    {
                        // The timer starts only once the form is shown, so a tick cannot close the
                        // form before act has run.
                        timer.Start();
                        // Posts made while act runs then reach this form's thread through
                        // FormContext.
                        SynchronizationContext.SetSynchronizationContext(new FormContext(form));
                        // act runs inside the Shown handler on the UI thread; a modal box it opens
                        // runs a nested loop in which the timer keeps ticking.
                        try { act(form, Host(form)); }
                        catch (Exception ex) { error = ex; answered = true; }
                        acted = true;
                    };
                    // Blocks until a tick calls form.Close.
                    Application.Run(form);
                    timer.Dispose();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    // Turned back on in finally, even after a failure, because the flag is static
                    // and shared by every thread.
                    WindowsFormsSynchronizationContext.AutoInstall = true;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // 60 s covers the 30 s box deadline plus closing; a thread still running fails the
            // test.
            Assert.True(thread.Join(60000), "the main form's UI thread did not end");
            if (error != null)
            {
                // Rethrown with the full text, including the stack trace, since the exception was
                // thrown on another thread.
                throw new Xunit.Sdk.XunitException(error.ToString());
            }
        }

        /// <summary>
        /// Posts to the form's UI thread, as WindowsFormsSynchronizationContext does for the program's
        /// one UI thread. Mono's posts to the process's first UI thread only, here another test's, and
        /// Mono's Control constructor installs it again unless AutoInstall is off.
        /// </summary>
        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control control;
            public FormContext(Control control) { this.control = control; }
            public override void Post(SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => control.Invoke(d, state);
            /// <summary>
            /// Copies share the same control, so posts through a copied context still reach this
            /// form's thread.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs body with the console (where the WebView2 stand-in writes) captured.</summary>
        private static string Console(Action body)
        {
            var old = System.Console.Out;
            var sw = new StringWriter();
            // Synchronized because output may be written from threads other than the test's.
            System.Console.SetOut(TextWriter.Synchronized(sw));
            try { body(); }
            finally { System.Console.SetOut(old); }
            // Read after the old writer is restored.
            return sw.ToString();
        }

        [Fact]
        public void Start_ShowsStartPageWithHostObject_AndAppliesTitleAndSize()
        {
            // The start page is html/index.html beside the exe; the log must show navigation to it
            // as a file URI.
            string page = Path.Combine(BaseDir, "html", "index.html");
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            File.WriteAllText(page, "<html></html>");
            try
            {
                string log = Console(() => RunMainForm((form, host) =>
                {
                    host.RequestSetTitle("Service Tool");
                    // The size applies to ClientSize, the inner area, not the outer window size.
                    host.RequestChangeWindowSize(800, 600);
                    Assert.Equal("Service Tool", form.Text);
                    Assert.Equal(new System.Drawing.Size(800, 600), form.ClientSize);
                }));
                // The host object is registered under the name HostMethod.
                Assert.Contains("host object \"HostMethod\": ServiceToolLauncher.HostMethod", log);
                Assert.Contains("navigate: " + new Uri(page).AbsoluteUri, log);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(page), true);
            }
        }

        [Fact]
        public void ConnectionSettings_AreSavedOnSet_PasswordEncrypted_AndReadAtNextStart()
        {
            RunMainForm((form, host) =>
            {
                // Each setter writes UserConfig.json at once; the file is read straight after the
                // last set, with no save call.
                host.IsSelectLan = true;
                host.ComPort = "/dev/ttyUSB0";
                host.Baudrate = 19200;
                host.HostName = "disp.example";
                host.SockPort = 10010;
                host.LoginUser = "admin";
                host.LoginPassword = "secret-pw";
                string json = File.ReadAllText(ConfigFile);
                // The password is stored encrypted while the user name stays plain.
                Assert.DoesNotContain("secret-pw", json);
                Assert.Contains("\"username\": \"admin\"", json);

                // A second MainForm, never shown, reads the file when built and must give back
                // every value, with the password decrypted.
                var next = Host(new MainForm());
                Assert.Equal(new object[] { true, "/dev/ttyUSB0", 19200, "disp.example", 10010, "admin", "secret-pw" },
                    new object[] { next.IsSelectLan, next.ComPort, next.Baudrate, next.HostName, next.SockPort, next.LoginUser, next.LoginPassword });
            });
        }

        [Fact]
        public void DamagedConfigFile_StartsWithConnectionDefaults()
        {
            // Unparseable JSON must not stop start-up; the defaults are 9600 baud, socket port
            // 10008 and serial selected.
            File.WriteAllText(ConfigFile, "{ damaged");
            RunMainForm((form, host) =>
            {
                Assert.Equal(9600, host.Baudrate);
                Assert.Equal(10008, host.SockPort);
                Assert.False(host.IsSelectLan);
            });
        }

        [Fact]
        public void DisplayCommands_OverLanAndSerial_PostConnectionMessagesToPage()
        {
            string ip = Environment.GetEnvironmentVariable("DISP1_IP");
            Assert.False(string.IsNullOrEmpty(ip), "run through: bash stubs/netns.sh exec ... (DISP1_IP)");
            string dir = BaseDir;
            // Walks up from the exe folder to the first folder holding stubs/display1.json, whose
            // text_port, user and password are used for the LAN login.
            while (!File.Exists(Path.Combine(dir, "stubs", "display1.json")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            var disp = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "stubs", "display1.json"))).RootElement;
            // Second % 50 + 10 keeps the volume between 10 and 59, always two digits, so "VOLM00"
            // + vol is an eight-character command; second 47 gives 57 and "VOLM0057". It changes
            // between runs, so an old value left on the display rarely matches by chance.
            string vol = (DateTime.Now.Second % 50 + 10).ToString();

            string log = Console(() => RunMainForm((form, host) =>
            {
                // SendRcvCmd returns the reply as JSON text with IsDetectOK, IsDetectErr and
                // responseData.
                Func<string, JsonElement> cmd = c => JsonDocument.Parse(host.SendRcvCmd(c)).RootElement;
                Assert.True(host.OpenSockPort(ip, disp.GetProperty("text_port").GetInt32(),
                    disp.GetProperty("user").GetString(), disp.GetProperty("password").GetString()));
                Assert.True(cmd("VOLM00" + vol).GetProperty("IsDetectOK").GetBoolean());
                // A command the display does not know comes back flagged IsDetectErr.
                Assert.True(cmd("XXXX0001").GetProperty("IsDetectErr").GetBoolean());
                host.TemporaryConnectionClose();
                host.ReconnectFromTemporaryClose();
                // The value set before the temporary close is read back after the reconnect.
                Assert.Equal(vol, cmd("VOLM????").GetProperty("responseData").GetString());
                host.ConnectionClose();
                // Once closed, SendRcvCmd returns an empty string rather than JSON, so it is
                // compared directly instead of parsed.
                Assert.Equal("", host.SendRcvCmd("VOLM????"));

                // The serial side of the same display sees the value set over the LAN.
                Assert.True(host.OpenComPort("/dev/ttyUSB0", 9600));
                Assert.Equal(vol, cmd("VOLM????").GetProperty("responseData").GetString());
                host.ConnectionClose();
                Assert.True(host.OpenPort());       // the saved settings: serial now
                Assert.Equal(vol, cmd("VOLM????").GetProperty("responseData").GetString());
                host.ConnectionClose();
            }));
            // Connection messages reach the page as JSON with Evt InfoDispConnection, and the sent
            // volume command ends one Msg.
            Assert.Contains("posted: {\"Evt\":\"InfoDispConnection\",\"Msg\":\"", log);
            Assert.Contains("VOLM00" + vol + "\"}", log);
        }

        [Fact]
        public void GetComPortList_ListsTheSerialDevice()
        {
            RunMainForm((form, host) =>
            {
                // The list comes as a JSON array of objects carrying PortName.
                var names = JsonDocument.Parse(host.GetComPortList()).RootElement.EnumerateArray()
                    .Select(p => p.GetProperty("PortName").GetString());
                Assert.Contains("/dev/ttyUSB0", names);
            });
        }

        [Fact]
        public void Exec_MissingProgram_ShowsItsPathFromTheExeFolder()
        {
            string shown = null;
            // Exec resolves a relative program against the exe folder. When the file is missing,
            // it returns false and shows a box naming the resolved path.
            RunMainForm((form, host) => Assert.False(host.Exec("tools/no_such_tool.exe", "-x", true)),
                CloseBox(t => shown = t));
            Assert.Equal("File \"" + Path.Combine(BaseDir, "tools", "no_such_tool.exe") + "\" is not found.", shown);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Exec_RelativeProgram_RunsFromTheExeFolderWithOptions(bool elevate)
        {
            string script = Path.Combine(BaseDir, "stl_exec_test.sh");
            string outFile = Path.Combine(work, "out.txt");
            // The script writes its first argument into the file named by its second; the
            // arguments string holds both, with the path quoted.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > \"$2\"\n");
            // Waits for chmod, so the script is executable before Exec runs it.
            System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            try
            {
                RunMainForm((form, host) => Assert.True(host.Exec("stl_exec_test.sh", "hello \"" + outFile + "\"", elevate)));
                // The program may still be running when Exec returns, so the output file is polled
                // for up to 5 s.
                for (int i = 0; i < 50 && !File.Exists(outFile); i++) Thread.Sleep(100);
                // echo adds the newline.
                Assert.Equal("hello\n", File.ReadAllText(outFile));
            }
            finally
            {
                File.Delete(script);
            }
        }

        /// <summary>Hands the message box's text to seen and closes it, the last box.</summary>
        private static Func<Form, bool> CloseBox(Action<string> seen) => f =>
        {
            // A form that is not a message box fails here; RunMainForm's catch then closes it and
            // records the error.
            Assert.True(IsMessageBox(f, out string text));
            seen(text);
            f.Close();
            // true marks this as the last expected box.
            return true;
        };

        /// <summary>Answers ConfirmDlg with the "all" box ticked; closes the success box last.</summary>
        private static Func<Form, bool> AnswerAll(string button, List<string> asked, List<string> boxes) => f =>
        {
            if (f is ConfirmDlg dlg)
            {
                asked.Add(dlg.FilePath);
                // Ticking chBAll before the button applies the answer to later conflicts as well,
                // so the dialog comes up once.
                Field<CheckBox>(dlg, "chBAll").Checked = true;
                Field<Button>(dlg, "btn" + button).PerformClick();
                // false: the success box still has to come.
                return false;
            }
            return CloseBox(boxes.Add)(f);
        };

        [Fact]
        public void ExtractToCopy_AskedOnceWithAll_OverwritesEveryExistingFile()
        {
            string zip = Path.Combine(work, "pack.zip"), dest = Path.Combine(work, "dest");
            using (var arch = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                foreach (string name in new[] { "a.txt", "sub/b.txt", "sub/c.txt" })
                {
                    // Each entry's content names the entry, so every overwrite can be checked file
                    // by file.
                    using (var w = new StreamWriter(arch.CreateEntry(name).Open())) w.Write("new " + name);
                }
            }
            // Only a.txt and sub/b.txt exist in dest, giving two conflicts and one file without a
            // conflict.
            Directory.CreateDirectory(Path.Combine(dest, "sub"));
            File.WriteAllText(Path.Combine(dest, "a.txt"), "old");
            File.WriteAllText(Path.Combine(dest, "sub", "b.txt"), "old");
            var asked = new List<string>();
            var boxes = new List<string>();

            RunMainForm((form, host) => host.ExtractToCopy(zip, dest, "Extracted."), AnswerAll("Yes", asked, boxes));

            // One question for two conflicts shows the "all" choice covered the second; c.txt had
            // no conflict and is simply written.
            Assert.Single(asked);
            Assert.Equal(new[] { "Extracted." }, boxes);
            Assert.Equal("new a.txt", File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.Equal("new sub/b.txt", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));
            Assert.Equal("new sub/c.txt", File.ReadAllText(Path.Combine(dest, "sub", "c.txt")));
        }

        [Fact]
        public void CopyFiles_MatchingPatternKeepsSubfolders_NoForAllKeepsExistingFiles()
        {
            string src = Path.Combine(work, "src"), dest = Path.Combine(work, "dest");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            Directory.CreateDirectory(Path.Combine(dest, "sub"));
            // x.dat, sub/y.dat and sub/z.dat match "*.dat"; note.txt does not.
            foreach (string name in new[] { "x.dat", "note.txt", "sub/y.dat", "sub/z.dat" })
            {
                File.WriteAllText(Path.Combine(src, name), "new");
            }
            File.WriteAllText(Path.Combine(dest, "x.dat"), "old");
            File.WriteAllText(Path.Combine(dest, "sub", "y.dat"), "old");
            var asked = new List<string>();
            var boxes = new List<string>();

            // No with "all" ticked keeps both existing .dat files. z.dat is new and is copied into
            // sub, keeping its subfolder, and note.txt is left out.
            RunMainForm((form, host) => host.CopyFiles(src, "*.dat", dest, "Copied."), AnswerAll("No", asked, boxes));

            Assert.Single(asked);
            Assert.Equal(new[] { "Copied." }, boxes);
            Assert.Equal("old", File.ReadAllText(Path.Combine(dest, "x.dat")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dest, "sub", "y.dat")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "sub", "z.dat")));
            Assert.False(File.Exists(Path.Combine(dest, "note.txt")));
        }

        [Fact]
        public void UsbDrives_ListEmptyHere_EjectFailsIntoItsErrorBox()
        {
            string shown = null;
            RunMainForm((form, host) =>
            {
                Assert.Equal("", host.GetUSBDriveList());       // no removable drive in the test machine
                Assert.False(host.RequestEjectDrive("/media/usb", "Ejected."));
            }, CloseBox(t => shown = t));
            Assert.False(string.IsNullOrEmpty(shown));
            // The box shows an error text, not the success message handed to RequestEjectDrive.
            Assert.NotEqual("Ejected.", shown);
        }

        [Fact]
        public void ConvertToURL_PageBesideExe_OrEmptyWhenMissing()
        {
            string page = Path.Combine(BaseDir, "stl_page_test.html");
            File.WriteAllText(page, "<html></html>");
            try
            {
                RunMainForm((form, host) =>
                {
                    // A page beside the exe becomes its file URI; a missing page gives an empty
                    // string.
                    Assert.Equal(new Uri(page).AbsoluteUri, host.ConvertToURL("stl_page_test.html"));
                    Assert.Equal("", host.ConvertToURL("no_such_page.html"));
                });
            }
            finally
            {
                File.Delete(page);
            }
        }

        [Theory]
        [InlineData("a/b.txt", "/base/dir", "/base/dir/a/b.txt")]
        [InlineData("../x/b.txt", "/base/dir", "/base/x/b.txt")]
        [InlineData("/abs/b.txt", "/base/dir", "/abs/b.txt")]
        public void PathUtil_GetAbsolutePath(string path, string baseDir, string expected)
        {
            // A relative path is joined to the base and '..' is resolved, so "/base/dir" with
            // "../x/b.txt" gives "/base/x/b.txt"; an absolute path ignores the base.
            Assert.Equal(expected, PathUtil.GetAbsolutePath(path, baseDir));
        }

        [Theory]
        [InlineData("/base/dir", "/base/dir/sub/f.txt", "sub/f.txt")]
        [InlineData("/base/dir/", "/base/dir/f.txt", "f.txt")]
        [InlineData("/base/dir", "/base/other/f.txt", "../other/f.txt")]
        [InlineData("/base/dir", "/elsewhere/f.txt", "../../elsewhere/f.txt")]
        public void PathUtil_GetRelativePath(string baseDir, string target, string expected)
        {
            // The result climbs with '..' once for each base folder not shared with the target.
            // "/base/dir" and "/elsewhere/f.txt" share only the root, so it climbs twice. A
            // trailing slash on the base changes nothing.
            Assert.Equal(expected, PathUtil.GetRelativePath(baseDir, target));
        }

        [Fact]
        public void PathUtil_RelativeToExeFolder()
        {
            // The one-argument overload resolves against the exe folder.
            Assert.Equal(Path.Combine(BaseDir, "html", "p.html"), PathUtil.GetAbsolutePath("html/p.html"));
        }

        [Theory]
        [InlineData(0, "0 B")]
        [InlineData(1023, "1023 B")]
        [InlineData(1024, "1 KB")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(15728640, "15 MB")]
        [InlineData(8053063680, "7.5 GB")]
        [InlineData(1099511627776, "1 TB")]
        public void FileUtil_ToReadableSize(long size, string expected)
        {
            // Each unit is 1024 of the one before, shown with at most one decimal and no ".0". So
            // 1536 / 1024 = 1.5 KB, 8053063680 / 1024³ = 7.5 GB, and 1023 stays in bytes.
            Assert.Equal(expected, FileUtil.ToReadableSize(size));
        }

        [Theory]
        [InlineData("display1")]
        [InlineData("pässwörd 日本 with spaces and a long tail to pass one block")]
        public void Util_EncryptDecript_RoundTrip_NotPlainAndSalted(string plain)
        {
            // Encrypting the same text twice must give different results, so the output is not
            // fixed by the text alone, yet both must decrypt back to it.
            string a = Util.encrypt(plain), b = Util.encrypt(plain);
            Assert.DoesNotContain(plain, a);
            Assert.NotEqual(a, b);
            Assert.Equal(plain, Util.decrypt(a));
            Assert.Equal(plain, Util.decrypt(b));
        }

        [Theory]
        [InlineData("not base64!")]
        [InlineData("c2hvcnQ=")]
        [InlineData("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=")]
        public void Util_Decript_ForeignValue_GivesEmpty(string stored)
        {
            // Values that encrypt did not produce decrypt to an empty string rather than throwing.
            Assert.Equal("", Util.decrypt(stored));
        }
    }
}
