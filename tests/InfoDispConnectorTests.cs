/*
 * Drives InfoDispConnection end to end over LAN and serial against the displays named by DISP1_IP,
 * DISP2_IP and /dev/ttyUSB0, then checks frame building, checksums and command classification by
 * reflecting into the connector's internal types. Lan builds the shared socket parameters. Sum
 * computes the extended-frame checksum that both the sent frames and the parsed replies are
 * checked against. Tests that connect close the connection before they finish, so the next test,
 * run one at a time, finds the display port free.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using InfoDispConnector;
using Xunit;

// The tests share the stand-in displays and the serial pty, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DisplayTools.Tests
{
    /// <summary>
    /// InfoDispConnector against display stand-in 1 (stubs/display1.json), reached from the
    /// client namespace that stubs/netns.sh sets up.
    /// </summary>
    [Collection("display")]
    public class InfoDispConnectorTests
    {
        /// <summary>
        /// Falls back to localhost when the variable is unset.
        /// </summary>
        internal static readonly string Host = Environment.GetEnvironmentVariable("DISP1_IP") ?? "localhost";
        internal const string SerialPortName = "/dev/ttyUSB0";

        /// <summary>
        /// Socket parameters for the display's text port 10008 as user admin, with CR-terminated
        /// lines; only the password varies between tests.
        /// </summary>
        private static ConnectionParameter Lan(string pass)
        {
            var cp = new ConnectionParameter();
            cp.SetSockAsciiParameter(Host, 10008, "admin", pass, Data.NewLineCode.NEW_LINE_CR);
            return cp;
        }

        private static object NewInternal(string name)
        {
            // Looks up an internal type of the connector assembly by name and builds it with
            // nonPublic true, so a non-public parameterless constructor is accepted; its members
            // are then reached through reflection.
            return Activator.CreateInstance(typeof(Data).Assembly.GetType("InfoDispConnector." + name), true);
        }

        [Fact]
        public void LanConnectWithLoginSendsPlainAndExtendedCommands()
        {
            var idc = new InfoDispConnection();
            var msgs = new List<string>();
            // The list is locked because the handler may run on a thread other than the test's
            // while replies are read.
            idc.MessageEvent += m => { lock (msgs) msgs.Add(m); };
            Assert.True(idc.Connect(Lan("display1")));
            Assert.True(idc.IsConnect);

            Assert.True(idc.SendRcvAsciiMessage("MUTE0001").IsDetectOK);
            AsciiRespData plain = idc.SendRcvAsciiMessage("MUTE????");
            // The plain reply's last line with its ID stripped is "1", and a plain command gives
            // no extended lines.
            Assert.Equal("1", plain.LastLineWithoutID);
            Assert.Empty(plain.ExtLineDatas);

            // The literal FC is a placeholder replaced by Sum of everything before it, so the
            // frame carries a valid checksum and the reply's SUM_ERROR must stay false.
            AsciiRespData ext = idc.SendRcvAsciiMessage("+1,R,@,MUTE,????,FC".Replace("FC", Sum("+1,R,@,MUTE,????,")));
            Assert.Equal("1", ext.LastLineExt.PARAM);
            Assert.True(ext.IsDetectOK);
            Assert.False(ext.LastLineExt.SUM_ERROR);
            // A quick reconnect after each close: the old reader's closing work must not reach
            // the new connection.
            for (int i = 0; i < 10; i++)
            {
                Assert.True(idc.TemporaryConnectionClose());
                Assert.True(idc.ReconnectFromTemporaryClose());
                Assert.Equal("1", idc.SendRcvAsciiMessage("MUTE????").LastLineWithoutID);
            }
            idc.ConnectionClose();
            Assert.False(idc.IsConnect);
            // Sent lines are logged behind 【S】 and raw received lines behind 【R】; the logged reply
            // still carries the " 001" that LastLineWithoutID dropped.
            Assert.Contains("【S】: MUTE????", msgs);
            Assert.Contains("【R】: 1 001", msgs);
        }

        [Fact]
        public void LanConnectWithoutUserAsksWithFormLogin()
        {
            var idc = new InfoDispConnection();
            var cp = Lan("");
            // With an empty LoginUser, Connect asks for credentials through FormLogin instead of
            // taking them from the parameter.
            cp.LoginUser = "";
            var asked = new List<string>();
            var seen = new HashSet<System.Windows.Forms.Form>();
            // The modal login dialog runs its own message loop on this thread, so this timer
            // ticks inside it and answers the dialog: Cancel the first time, then the login.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                {
                    // seen keeps one dialog instance from being answered again on a later tick
                    // while it is still closing.
                    if (f is FormLogin && seen.Add(f))
                    {
                        asked.Add(f.Text);
                        if (asked.Count == 1)
                        {
                            ((System.Windows.Forms.Button)f.CancelButton).PerformClick();
                            return;
                        }
                        // The first TextBox in Controls order is taken as the user name and the
                        // second as the password.
                        var boxes = new List<System.Windows.Forms.TextBox>();
                        foreach (System.Windows.Forms.Control c in f.Controls)
                        {
                            if (c is System.Windows.Forms.TextBox t) boxes.Add(t);
                        }
                        boxes[0].Text = "admin";
                        boxes[1].Text = "display1";
                        ((System.Windows.Forms.Button)f.AcceptButton).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            // The cancelled first dialog makes Connect return false and leaves the connection
            // down; the second Connect opens a new dialog, which logs in.
            Assert.False(idc.Connect(cp));
            Assert.False(idc.IsConnect);
            Assert.True(idc.Connect(cp));
            timer.Stop();
            Assert.Equal(new[] { "Login", "Login" }, asked);
            Assert.True(idc.IsConnect);
            idc.ConnectionClose();
        }

        [Fact]
        public void WrongPasswordGivesPortErrorAndStaysUnconnected()
        {
            var idc = new InfoDispConnection();
            Assert.False(idc.Connect(Lan("wrong")));
            Assert.False(idc.IsConnect);

            object sock = NewInternal("SockPortAscii");
            // Calls the socket port's own connect directly to see the error value that
            // InfoDispConnection reports only as false.
            object r = sock.GetType().GetMethod("ConnectAscii", new[] { typeof(string), typeof(int), typeof(string), typeof(string), typeof(Data.NewLineCode) })
                .Invoke(sock, new object[] { Host, 10008, "admin", "wrong", Data.NewLineCode.NEW_LINE_CR });
            Assert.Equal(Data.CONNECTION_ERROR_STATE.CONNECTION_ERROR_PORT, r);
            // A failed login leaves the port in CONNECTION_STATE_NONE.
            Assert.Equal(Data.CONNECTION_STATE.CONNECTION_STATE_NONE, sock.GetType().GetProperty("ConnectState").GetValue(sock));
        }

        [Fact]
        public void SerialConnectCommandTemporaryCloseAndReconnect()
        {
            var idc = new InfoDispConnection();
            var msgs = new List<string>();
            idc.MessageEvent += m => { lock (msgs) msgs.Add(m); };
            var cp = new ConnectionParameter();
            cp.SetComAsciiParameter(SerialPortName, 9600, Data.NewLineCode.NEW_LINE_CR);
            // The collected messages become the failure text, so a serial failure shows what the
            // connector reported.
            Assert.True(idc.Connect(cp), string.Join("|", msgs));
            Assert.True(idc.SendRcvAsciiMessage("VOLM0012").IsDetectOK, string.Join("|", msgs));
            Assert.Equal("12", idc.SendRcvAsciiMessage("VOLM????").LastLineWithoutID);
            // INF10001 is expected to be refused by the display with an ERR reply.
            Assert.True(idc.SendRcvAsciiMessage("INF10001").IsDetectERR);

            Assert.True(idc.TemporaryConnectionClose());
            Assert.False(idc.IsConnect);
            // While temporarily closed, a send returns null instead of a reply object.
            Assert.Null(idc.SendRcvAsciiMessage("VOLM????"));
            Assert.True(idc.ReconnectFromTemporaryClose());
            // Polls for up to 50 × 100 ms = 5 s, since IsConnect may turn true some time after
            // ReconnectFromTemporaryClose returns.
            for (int i = 0; i < 50 && !idc.IsConnect; i++) Thread.Sleep(100);
            Assert.True(idc.IsConnect);
            Assert.Equal("12", idc.SendRcvAsciiMessage("VOLM????").LastLineWithoutID);
            idc.ConnectionClose();
            Assert.False(idc.IsConnect);
        }

        [Theory]
        [InlineData(1, 10, false)]
        [InlineData(1, 2, true)]
        [InlineData(2, 12, false)]
        public void WaitLinesCountToTimeout(int display, int waitLimit, bool timeout)
        {
            // Stand-in 1 answers a power set with two WAIT lines before OK, stand-in 2 with eleven.
            var idc = new InfoDispConnection();
            ConnectionParameter cp = Lan("display" + display);
            cp.HostName = Environment.GetEnvironmentVariable("DISP" + display + "_IP") ?? Host;
            cp.DetectTimeoutWaitCountAscii = waitLimit;
            Assert.True(idc.Connect(cp));
            AsciiRespData r = idc.SendRcvAsciiMessage("POWR0001");
            idc.ConnectionClose();
            // The limit counts WAIT lines. Display 1 sends 2, so limit 10 ends in OK, while limit
            // 2 is reached and reported as a timeout. Display 2 sends 11, under its limit of 12.
            // DetectWaitCnt holds the lines seen in every case.
            Assert.Equal(timeout, r.IsDetectTimeout);
            Assert.Equal(display == 1 ? 2 : 11, r.DetectWaitCnt);
            Assert.Equal(!timeout, r.IsDetectOK);
        }

        private static string Sum(string frame)
        {
            // Adds the ASCII bytes with byte wraparound and returns the two's-complement negation
            // as two hex digits, so the frame bytes plus the checksum sum to 0 mod 256. For
            // example, "A" is 0x41, and −0x41 as a byte is 0xBF, giving "BF".
            byte s = 0;
            foreach (byte b in System.Text.Encoding.ASCII.GetBytes(frame)) s += b;
            return ((byte)(-s)).ToString("X2");
        }

        [Fact]
        public void ExtendedFrameChecksumIsBuiltAndChecked()
        {
            Type t = typeof(Data).Assembly.GetType("InfoDispConnector.AsciiExtCmdData");
            string sent = (string)t.GetMethod("CreateAsciiMessageEx").Invoke(null, new object[] { "1", "R", "@", "VOLM", "????" });
            // CreateAsciiMessageEx joins the fields with commas after a leading '+' and appends
            // the checksum; the whole frame is fixed here for these fields.
            Assert.Equal("+1,R,@,VOLM,????,FC", sent);

            var good = new AsciiExtRcvCmdData("+1,OK,VOLM,30," + Sum("+1,OK,VOLM,30,"));
            Assert.False(good.SUM_ERROR);
            Assert.Equal("30", good.PARAM);
            // The checksum is taken over the frame holding 30, so a reply carrying 31 must raise
            // SUM_ERROR.
            Assert.True(new AsciiExtRcvCmdData("+1,OK,VOLM,31," + Sum("+1,OK,VOLM,30,")).SUM_ERROR);
            // A reply that is not in the '+' comma-separated form is a format error.
            Assert.True(new AsciiExtRcvCmdData("VOLM 30").FRMT_ERROR);
        }

        [Theory]
        [InlineData("+1,R,@,VOLM,????,FC", true)]
        [InlineData("+X,R,@,VOLM,????,FC", true)]
        [InlineData("VOLM????", false)]
        [InlineData("+VOLM", false)]
        public void ExtendedCommandsAreTellFromPlain(string cmd, bool ext)
        {
            // Both "+1,…" and "+X,…" count as extended, so the ID need not be a digit; a bare
            // "+VOLM" without fields is plain, like "VOLM????".
            Assert.Equal(ext, Data.IsAsciiCommandEx(cmd));
        }
    }
}
