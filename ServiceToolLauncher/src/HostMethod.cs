/*
 * Exposes a launcher's host-side operations to a WebView2 page: the serial or TCP connection to
 * the device, launching programs, copying and unzipping files, listing and ejecting removable
 * drives, and resizing or retitling the window. The connection parameters in cp start from the
 * persisted UserConfig, and each property setter writes the new value both into cp and into the
 * config file, so the Open methods connect with, and save, what the page last chose. Messages from
 * the connection are pushed to the page as JSON strings, and command replies come back as JSON
 * text from SendRcvCmd. File copying and extraction show a ProgressDlg that runs a
 * BackgroundWorker handler; that handler calls back to the dialog's thread for overwrite
 * confirmation.
 */
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Utility;
using ServiceToolLauncher.Properties;

namespace ServiceToolLauncher {
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HostMethod {
        /// <summary>
        /// Snapshot of one ASCII command reply, built only by SendRcvCmd and serialized with
        /// System.Text.Json. Property names become the JSON keys exactly as written, so the page
        /// reads responseData in lower camel case next to IsDetectOK and the other flags.
        /// </summary>
        public class CmdRespData {
            public bool IsDetectTimeout { get; set; }
            public bool IsDetectOK { get; set; }
            public bool IsDetectErr { get; set; }
            public bool IsDetectUnselected { get; set; }
            public bool IsDetectLocked { get; set; }
            /// <summary>
            /// Set from the reply's last line with its ID stripped, as the connector provides it.
            /// </summary>
            public string responseData { get; set; } = string.Empty;
            public List<string> LineDatas { get; set; }

            public  CmdRespData(InfoDispConnector.AsciiRespData data)
            {
                IsDetectTimeout = data.IsDetectTimeout;
                IsDetectOK = data.IsDetectOK;
                IsDetectErr = data.IsDetectERR;
                IsDetectUnselected = data.IsDetectUnselected;
                IsDetectLocked = data.IsDetectLocked;
                responseData = data.LastLineWithoutID;
                // Copies the connector's lines into a new list, so the serialized reply does not
                // share the connector's collection; a null LineDatas would make this constructor
                // throw.
                LineDatas = new List<string> (data.LineDatas);
            }

        }

        /// <summary>
        /// Envelope for unsolicited messages posted to the page: Evt names the source and Msg
        /// carries the text.
        /// </summary>
        public class JsEventData {
            public string Evt {get;set;} = string.Empty;
            public string Msg {get;set;} = string.Empty;
            public JsEventData(string evt, string msg) {
                Evt = evt;
                Msg = msg;
            }
        }

        /// <summary>
        /// The single device connection shared by all open, close and send methods; only one can be
        /// open at a time.
        /// </summary>
        private InfoDispConnector.InfoDispConnection idc = new InfoDispConnector.InfoDispConnection();
        /// <summary>
        /// Live connection parameters, seeded from config in the constructor and then kept in step
        /// with it by the setters.
        /// </summary>
        private InfoDispConnector.ConnectionParameter cp = new InfoDispConnector.ConnectionParameter();
        /// <summary>
        /// Used to post messages to the page and to disable page input while a blocking connect or
        /// command runs.
        /// </summary>
        private WebView2 WebView;
        /// <summary>
        /// Persisted user settings; the password is held there encrypted.
        /// </summary>
        private UserConfig config = new UserConfig();

        /// <summary>
        /// Subscribes to connection messages before anything can connect, then overlays the saved
        /// settings onto cp's defaults. The constructor never calls SaveConfig, so defaults copied
        /// back into config.Data only reach disk when a later setter saves.
        /// </summary>
        public HostMethod(WebView2 view) {
            WebView = view;
            idc.MessageEvent += InfoDispConnection_MessageEvent;
            cp.DetectTimeoutWaitCountAscii = Settings.Default.DetectTimeoutWaitCount;
            cp.UseSockPort = config.Data.isSelectLan;
            // Empty saved strings leave cp's own default in place rather than blanking it.
            if(!string.IsNullOrEmpty(config.Data.ComPort)) {
                cp.ComPort = config.Data.ComPort;
            }
            // A saved baudrate of 0 or less is treated as unset: cp keeps its default, and that
            // default is copied into config.Data so the next save stores a real value. The same
            // applies to sockPort below.
            if(config.Data.baudrate > 0) {
                cp.Baudrate = config.Data.baudrate;
            } else {
                config.Data.baudrate = cp.Baudrate;
            }
            if(!string.IsNullOrEmpty(config.Data.host)) {
                cp.HostName = config.Data.host;
            }
            if (config.Data.sockPort > 0) {
                cp.SockPort = config.Data.sockPort;
            } else {
                config.Data.sockPort = cp.SockPort;
            }
            if(!string.IsNullOrEmpty(config.Data.username)) {
                cp.LoginUser = config.Data.username;
            }
            // The stored password is decrypted into cp, so cp always holds the usable plain text.
            if(!string.IsNullOrEmpty(config.Data.password)) {
                cp.LoginPassword = Util.decrypt(config.Data.password);
            }
        }

        /// <summary>
        /// Chooses between the TCP socket (true) and the COM port (false). This setter and each of
        /// those below saves the config file on every assignment.
        /// </summary>
        public bool IsSelectLan {
            get { return cp.UseSockPort; }
            set { 
                cp.UseSockPort = value;
                config.Data.isSelectLan = value;
                config.SaveConfig();
            }
        }

        public string ComPort {
            get { return cp.ComPort; }
            set {
                cp.ComPort = value;
                config.Data.ComPort = value;
                config.SaveConfig();
            }
        }

        public int Baudrate {
            get { return cp.Baudrate; }
            set {
                cp.Baudrate = value;
                config.Data.baudrate = value;
                config.SaveConfig();
            }
        }

        public string HostName {
            get { return cp.HostName; }
            set {
                cp.HostName = value;
                config.Data.host = value;
                config.SaveConfig();
            }
        }

        public int SockPort {
            get { return cp.SockPort; }
            set {
                cp.SockPort = value;
                config.Data.sockPort = value;
                config.SaveConfig();
            }
        }

        public string LoginUser {
            get { return cp.LoginUser; }
            set {
                cp.LoginUser = value;
                config.Data.username = value;
                config.SaveConfig();
            }
        }

        /// <summary>
        /// cp keeps the plain password, while config stores it encrypted with Util.encrypt. Null or
        /// empty is saved as an empty string instead of being encrypted, so the constructor's
        /// IsNullOrEmpty check then skips decryption.
        /// </summary>
        public string LoginPassword {
            get { return cp.LoginPassword; }
            set {
                cp.LoginPassword = value;
                if(string.IsNullOrEmpty(value)) {
                    config.Data.password = string.Empty;
                } else {
                    config.Data.password = Util.encrypt(value);
                }
                config.SaveConfig();
            }
        }

        /// <summary>
        /// Raised by idc; the message is echoed to the console and forwarded to the page.
        /// </summary>
        private void InfoDispConnection_MessageEvent(string Msg)
        {
            Console.WriteLine(Msg);
            JsEventData jsdata = new JsEventData("InfoDispConnection", Msg);
            // Sent as a JSON string, for example {"Evt":"InfoDispConnection","Msg":"..."}, so the
            // page must parse it. This needs CoreWebView2 to be initialized already.
            WebView.CoreWebView2.PostWebMessageAsString(JsonSerializer.Serialize(jsdata));
        }

        /// <summary>
        /// These two pass straight through to the connection; the close-and-reconnect pairing
        /// itself is handled by idc.
        /// </summary>
        public void TemporaryConnectionClose() {
            idc.TemporaryConnectionClose();
        }

        public void ReconnectFromTemporaryClose() {
            idc.ReconnectFromTemporaryClose();
        }

        /// <summary>
        /// Returns true only when the launch call succeeded. Every failure, whether a missing file,
        /// a refused launch or an exception, is shown in a message box instead of being thrown to
        /// the page. bWaitExit is false here, so neither branch waits for the launched program.
        /// </summary>
        public bool Exec(string strPath, string strOption, bool bElevate) {
            bool bRet = false;
            bool bWaitExit = false;

            // 相対パス→絶対パスへの変換
            string path = PathUtil.GetAbsolutePath(strPath);

            // The existence check is made on the resolved absolute path, and that same path
            // appears in the error text.
            if (File.Exists(path)) {
                if (bElevate) {         // 権限昇格指定
                    try {
                        // The elevated path goes through FileUtil.RunElevated; only its true
                        // return counts as success.
                        if (FileUtil.RunElevated(path, strOption, null, bWaitExit) != true) {
                            MessageBox.Show("Failed to execute \"" + path + "\".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        } else {
                            bRet = true;
                        }
                    } catch (Exception e) {
                        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                } else {                // 権限昇格指定無し
                    try {
                        // The working directory is set to the executable's folder, so relative
                        // paths the program itself opens resolve beside it.
                        var pi = new ProcessStartInfo {
                            // 実行ファイルのフルパスを設定する
                            FileName = path,
                            // コマンドライン引数を設定する
                            Arguments = strOption,
                            // 作業ディレクトリを変更する
                            WorkingDirectory = Path.GetDirectoryName(path)
                        };
                        Process process = Process.Start(pi);
                        if (bWaitExit) {        // 終了待ち指定時は終了まで待つ
                            process.WaitForExit();
                        }
                        // Disposing frees only this Process object; the started program keeps
                        // running.
                        process?.Dispose();
                        bRet = true;
                    } catch (Exception e) {
                        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            } else {
                MessageBox.Show("File \"" + path + "\" is not found.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return bRet;
        }

        /// <summary>
        /// Argument passed to the extract worker. parentForm is filled in after the ProgressDlg
        /// exists, because the dialog itself owns the overwrite prompts.
        /// </summary>
        private class ExtractZipArg {
            public ZipArchive arch { get; set; }
            public string destination { get; set; }
            public Form parentForm { get; set; }
        }

        /// <summary>
        /// Maps an archive entry to its output path and refuses any entry that would land outside
        /// the destination.
        /// </summary>
        private static string GetEntryPath(string destination, string entryName) {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(destination) ? "." : destination);
            // The trailing separator stops a sibling such as C:\out2 from passing the prefix test
            // for C:\out.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                baseDir += Path.DirectorySeparatorChar;
            }
            // For destination "out" and entry "../x.txt", baseDir is the full path of out plus a
            // separator, fullPath resolves to the parent folder's x.txt, the prefix test fails,
            // and an IOException is thrown. A rooted entry name fails the same way, because
            // Combine keeps the rooted part.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, entryName));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) {
                throw new IOException("Extracting \"" + entryName + "\" would place it outside the destination folder.");
            }
            // The returned path is the unnormalized combination, still relative if destination
            // was, so it resolves against the process's current directory.
            return Path.Combine(destination, entryName);
        }

        /// <summary>
        /// DoWork handler for extraction. It writes entries in archive order and applies one
        /// overwrite policy across the whole run, held in two flags: bUserJudge means the user
        /// chose "all", and bAllOverWrite gives the answer that "all" applies.
        /// </summary>
        private void extract(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            ExtractZipArg arg = e.Argument as ExtractZipArg;
            bool bAllOverWrite = false;     // 全て上書きするか
            bool bUserJudge = false;        // ユーザー判定をしたか

            foreach (var ent in arg.arch.Entries) {
                // Cancellation is checked once per entry, so an entry that has started always
                // finishes. A cancelled run reports Result false.
                if (worker.CancellationPending) {
                    e.Cancel = true;
                    e.Result = false;
                    return;
                }
                // One report per entry, directories included, which matches the entry count given
                // to ProgressDlg as its total.
                worker.ReportProgress(1, ent.FullName);
                // Entries with an empty Name are directory entries, because their full name ends
                // in a slash.
                if (!string.IsNullOrEmpty(ent.Name)) {      // ファイルなら
                    string dst = GetEntryPath(arg.destination, ent.FullName);
                    // Example: at the first conflict the user answers Yes and ticks "all".
                    // bUserJudge and bAllOverWrite both become true, so later conflicts are
                    // overwritten silently. Answering No with "all" skips them silently, and
                    // answering without "all" leaves bUserJudge false, so the next conflict asks
                    // again.
                    if (File.Exists(dst)) {                 // 書き込み先でファイルがすでに存在していたら
                        if (bUserJudge) {                   // 上書き判定済み
                            if (bAllOverWrite) {            // 全ての場合は再判定無しで上書き実施
                                ent.ExtractToFile(dst, true);
                            }
                        } else {                            // 上書き判定はまだ行っていない場合
                            // BeginInvoke runs the dialog on the progress form's UI thread, and
                            // EndInvoke blocks the worker until it closes. That makes the flags
                            // changed inside the lambda visible before the next entry is
                            // processed.
                            arg.parentForm.EndInvoke(arg.parentForm.BeginInvoke((Action)(() => {
                                var cnf = new ConfirmDlg(dst);
                                if (cnf.ShowDialog(arg.parentForm) == DialogResult.Yes) {   // 上書き指定で実施
                                    ent.ExtractToFile(dst, true);
                                    bUserJudge = cnf.AllOverWrite;  // 全ての場合は以降は再判定無しで上書き実施する
                                    bAllOverWrite = true;
                                } else {                                                    // 上書きしない場合
                                    bUserJudge = cnf.AllOverWrite;  // 全ての場合は以降は再判定無しで上書きしないようにする
                                    bAllOverWrite = false;
                                }
                                cnf.Dispose();
                            })));
                        }
                    } else {                            // 書き込み先でファイルが存在していないなら（上書き指定はFalseだが、Trueでも構わないのだけど）
                        // The file was just checked as absent, so no overwrite is requested.
                        ent.ExtractToFile(dst, false);  // Zip展開に従って上書きするのでOK
                    }
                } else {                                    // ファイルでなく、フォルダなら
                    // CreateDirectory does nothing when the folder exists, so repeated or
                    // pre-existing folder entries are harmless.
                    Directory.CreateDirectory(GetEntryPath(arg.destination, ent.FullName));
                    // Zip展開に従ってフォルダ作成するのでOK
                }
            }
            // Result is true only when every entry was visited without cancellation.
            e.Result = true;
        }

        /// <summary>
        /// Posts the work to the current SynchronizationContext, so the call from the page returns
        /// at once and the dialogs run later on the UI thread. The caller must therefore be on a
        /// thread that has a context.
        /// </summary>
        public void ExtractToCopy(string strSrcPath, string strDest, string strSuccessMsg) {
            // Any exception, including a bad archive or an invalid path, ends up in a message box
            // and never reaches the page.
            SynchronizationContext.Current.Post(_ => {
                try {
                    strSrcPath = PathUtil.GetAbsolutePath(strSrcPath);
                    if (File.Exists(strSrcPath)) {
                        if (!Directory.Exists(strDest)) {
                            Directory.CreateDirectory(strDest);
                        }

                        // The archive stays open until the modal dialog closes, because the worker
                        // reads its entries during that time.
                        using (ZipArchive archive = ZipFile.OpenRead(strSrcPath)) {
                            var arg = new ExtractZipArg {
                                arch = archive,
                                destination = strDest,
                            };
                            // Entries.Count includes directory entries, matching the one progress
                            // report the worker makes per entry.
                            ProgressDlg pd = new ProgressDlg("Extracting ...", archive.Entries.Count, extract, arg);
                            arg.parentForm = pd;
                            // The success message appears only for an OK result and only when one
                            // was supplied.
                            if (pd.ShowDialog() == DialogResult.OK) {
                                if(!string.IsNullOrEmpty(strSuccessMsg)) {
                                    MessageBox.Show(strSuccessMsg);
                                }
                            }
                            pd.Dispose();
                        }
                    } else {
                        MessageBox.Show("Cannot find target file. - " + strSrcPath, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }, null);
        }

        /// <summary>
        /// Recursively copies a folder tree, overwriting files with the same name. Folder
        /// attributes are copied only when the destination folder is newly created. An empty
        /// destDirName fails at CreateDirectory before the indexing below.
        /// </summary>
        private static void CopyDirectory(string sourceDirName, string destDirName) {
            if (!Directory.Exists(destDirName)) {   // 出力先が存在しないなら
                Directory.CreateDirectory(destDirName); // 出力先を作成
                File.SetAttributes(destDirName, File.GetAttributes(sourceDirName)); // 出力先のフォルダ属性をコピー
            }
            // Adds the separator so names can be joined by concatenation: "D:\a" becomes "D:\a\",
            // and file x.txt goes to "D:\a\x.txt".
            if (destDirName[destDirName.Length - 1] != Path.DirectorySeparatorChar) {                                           // パスの末尾が   ”\”  でない場合は
                destDirName = destDirName + Path.DirectorySeparatorChar; // パスの末尾に  ”\”  を足す。
            }
            string[] sourceFiles = Directory.GetFiles(sourceDirName);                                                           // コピー元のフォルダから、チェック対象のファイルを取得
            foreach (string sourceFile in sourceFiles) {
                File.Copy(sourceFile, destDirName + Path.GetFileName(sourceFile), true);                                        // コピー先のフォルダへ、ファイルをコピー
            }
            string[] sourceDirs = Directory.GetDirectories(sourceDirName);                                                      // コピー元のフォルダから、チェック対象のフォルダを取得
            foreach (string sourceDir in sourceDirs) {
                // Recursion follows each subfolder, and each level repeats the create, attribute
                // and separator steps.
                CopyDirectory(sourceDir, destDirName + Path.GetFileName(sourceDir));                                   // 取得したすべてのフォルダへコピーが実施される。
            }
        }

        /// <summary>
        /// Argument for the copyFiles worker. sourceDir is the root that relative paths are taken
        /// from, and parentForm owns the overwrite prompts.
        /// </summary>
        private class CopyFilesArg {
            public IEnumerable<string> srcFiles { get; set; }
            public Form parentForm { get; set; }
            public string sourceDir { get; set; } = string.Empty;
            public string destination { get; set; } = string.Empty;
        }

        /// <summary>
        /// DoWork handler for CopyFiles. It uses the same per-file cancellation check, progress
        /// report and two-flag overwrite policy as extract, but with File.Copy.
        /// </summary>
        private void copyFiles(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;
            CopyFilesArg arg = e.Argument as CopyFilesArg;
            bool bAllOverWrite = false;
            bool bUserJudge = false;

            foreach (var file in arg.srcFiles) {
                if (worker.CancellationPending) {
                    e.Cancel = true;
                    e.Result = false;
                    return;
                }
                // The file's path relative to the source root, as PathUtil gives it, is rebuilt
                // under the destination, which keeps the subfolder layout.
                var relative = PathUtil.GetRelativePath(arg.sourceDir, file);
                var abs = PathUtil.GetAbsolutePath(relative, arg.destination);
                // Example: with destination D:\dst and relative path sub\a.txt, the target is
                // D:\dst\sub\a.txt.
                var tgt = Path.Combine(arg.destination, relative);

                worker.ReportProgress(1, tgt);
                // Creates the target's parent folder first, because File.Copy does not create
                // folders.
                if (!Directory.Exists(Path.GetDirectoryName(tgt))) {
                    Directory.CreateDirectory(Path.GetDirectoryName(tgt));
                }
                if (File.Exists(tgt)) {                 // 書き込み先でファイルがすでに存在していたら
                    if (bUserJudge) {                   // 上書き判定済み
                        if (bAllOverWrite) {            // 全ての場合は再判定無しで上書き実施
                            File.Copy(file, tgt, true);
                        }
                    } else {                            // 上書き判定はまだ行っていない場合
                        // Blocks the worker while the prompt runs on the dialog's thread, so the
                        // flags are settled before the next file.
                        arg.parentForm.EndInvoke(arg.parentForm.BeginInvoke((Action)(() => {
                            var cnf = new ConfirmDlg(tgt);
                            if (cnf.ShowDialog(arg.parentForm) == DialogResult.Yes) {   // 上書き指定で実行
                                File.Copy(file, tgt, true);
                                bUserJudge = cnf.AllOverWrite;  // 全ての場合は以降は再判定無しで上書き実行する
                                bAllOverWrite = true;
                            } else {                            // 上書きしない場合
                                bUserJudge = cnf.AllOverWrite;  // 全ての場合は以降は再判定無しで上書きしない
                                bAllOverWrite = false;
                            }
                            cnf.Dispose();
                        })));
                    }
                } else {                            // 書き込み先でファイルが存在していないなら（上書き指定はFalseだが、Trueでも構わないのだけど）
                    File.Copy(file, tgt, false);    // ファイルが存在しないので上書きなしでOK
                }
            }
            // Reached only when every file was processed without cancellation.
            e.Result = true;
        }

        /// <summary>
        /// Copies files matching strPattern from the whole tree under strSrcDir to strDest. Like
        /// ExtractToCopy, it is posted to the UI context, and any error is reported in a message
        /// box.
        /// </summary>
        public void CopyFiles(string strSrcDir, string strPattern, string strDest, string strSuccessMsg) {
            SynchronizationContext.Current.Post(_ => {
                try {
                    strSrcDir = PathUtil.GetAbsolutePath(strSrcDir);
                    // EnumerateFiles is lazy: Count() walks the tree once to get the progress
                    // total, and the worker walks it again. Files added or removed in between
                    // change what is copied but not the total.
                    IEnumerable<string> files  = Directory.EnumerateFiles(strSrcDir, strPattern, SearchOption.AllDirectories);
                    var arg = new CopyFilesArg {
                        srcFiles = files,
                        sourceDir = strSrcDir,
                        destination = strDest,
                    };
                    ProgressDlg pd = new ProgressDlg("Copying ...", files.Count(), copyFiles, arg);
                    arg.parentForm = pd;
                    // OK shows the optional success message, Cancel shows a fixed notice, and
                    // Abort or any other result shows nothing.
                    switch (pd.ShowDialog()) {
                        case DialogResult.OK:
                            if(!string.IsNullOrEmpty(strSuccessMsg)) {
                                MessageBox.Show(strSuccessMsg);
                            }
                            break;
                        case DialogResult.Cancel:
                            MessageBox.Show("Canceled.");
                            break;
                        case DialogResult.Abort:
                            break;
                    }
                    pd.Dispose();
                }  catch (Exception ex) {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }, null);
        }

        // イベント画面タイトル変更
        public class EventSetTitleArgs : EventArgs {
            public string Title { get; private set; } = string.Empty;
            public EventSetTitleArgs(string title) {
                Title = title;
            }
        }

        /// <summary>
        /// Raised when the page asks to change the title; with no subscriber the request is
        /// dropped.
        /// </summary>
        public event EventHandler<EventSetTitleArgs>? RequestSetTitleEvent;

        // イベント発行関数
        protected virtual void OnRequestSetTitleEvent(EventSetTitleArgs e) {
            RequestSetTitleEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the event synchronously on the calling thread.
        /// </summary>
        public void RequestSetTitle(string title) {
            OnRequestSetTitleEvent(new EventSetTitleArgs(title));
        }

        /// <summary>
        /// One removable drive as the page receives it, with both sizes already formatted as
        /// readable text by FileUtil.ToReadableSize.
        /// </summary>
        public class DriveData {
            public string DriveName { get; set; } = string.Empty;
            public string VolumeLabel { get; set; } = string.Empty;
            public string AvailableFreeSpace { get; set; } = string.Empty;
            public string TotalSize { get; set; } = string.Empty;

            public DriveData(string name, string label, string free, string size) {
                DriveName = name;
                VolumeLabel = label;
                AvailableFreeSpace = free;
                TotalSize= size;
            }
        }

        /// <summary>
        /// Returns a JSON array of ready removable drives, or an empty string when there are none,
        /// which is not valid JSON, so the page has to test for it first.
        /// </summary>
        public string GetUSBDriveList()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            var results = new List<DriveData>();
            foreach (DriveInfo d in drives)
            {
                // IsReady is tested after the type check and before the label and sizes are read,
                // because those cannot be read from a drive with no media.
                if ((d.DriveType == DriveType.Removable) && d.IsReady) // リムーバブルディスクだけに絞る
                {
                    var dd = new DriveData(d.Name, d.VolumeLabel, FileUtil.ToReadableSize(d.AvailableFreeSpace), FileUtil.ToReadableSize(d.TotalSize));
                    results.Add(dd);
                }
            }
            if (results.Count == 0) {
                return "";
            }

            return JsonSerializer.Serialize(results);
        }

        /// <summary>
        /// Returns whether the eject succeeded. The message boxes are posted to the UI context, so
        /// they appear after this returns instead of blocking the page call.
        /// </summary>
        public bool RequestEjectDrive(string drive, string strSuccessMsg) {
            bool bRet = false;
            try {
                // Example: "E:\folder" gives root "E:\", and removing the last character leaves
                // "E:", the form passed to RemoveDriveTools. A null drive throws here and is
                // reported through the catch.
                string driveName = Path.GetPathRoot(drive);
                driveName = driveName.Substring(0, driveName.Length - 1);  // 最後の \ を削除
                if (RemoveDriveTools.RemoveDrive(driveName)) {
                    bRet = true;
                    if(!string.IsNullOrEmpty(strSuccessMsg)) {
                        SynchronizationContext.Current.Post(_ => {
                            MessageBox.Show(strSuccessMsg);
                        }, null);
                    }
                } else {                                // 安全に取り外しできナカッタ
                    SynchronizationContext.Current.Post(_ => {
                        MessageBox.Show("Eject failed.");
                    }, null);
                }
            } catch (Exception ex) {
                SynchronizationContext.Current.Post(_ => {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }, null);
            }
            return bRet;
        }

        // イベント画面幅変更
        public class EventChangeWindowSizeArgs : EventArgs {
            public int Width { get; private set; } = 640;
            public int Height { get; private set; } = 480;
            public EventChangeWindowSizeArgs(int width, int height) {
                Width = width;
                Height = height;
            }
        }

        /// <summary>
        /// Raised for page requests to resize the window; as with the title event, nothing happens
        /// without a subscriber.
        /// </summary>
        public event EventHandler<EventChangeWindowSizeArgs>? RequestChangeWindowSizeEvent;

        // イベント発行関数
        protected virtual void OnRequestChangeWindowSizeEvent(EventChangeWindowSizeArgs e) {
            RequestChangeWindowSizeEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Wraps the two sizes in event arguments and raises the event synchronously.
        /// </summary>
        public void RequestChangeWindowSize(int width, int height) {
            OnRequestChangeWindowSizeEvent(new EventChangeWindowSizeArgs(width, height));
        }

        public string ConvertToURL(string page)
        {
            string uri = string.Empty;

            page = PathUtil.GetAbsolutePath(page);
            if (File.Exists(page))
            {
                uri = new Uri(page, UriKind.Absolute).AbsoluteUri;
            }

            return uri;
        }

        /// <summary>
        /// The port list from the connector is serialized as-is, so its JSON shape is whatever
        /// GetPortList returns.
        /// </summary>
        public string GetComPortList()
        {
            return JsonSerializer.Serialize(InfoDispConnector.ComPortData.GetPortList());
        }

        /// <summary>
        /// Connects with the current cp values, whether serial or TCP. It returns false both when
        /// already connected and when the connect fails.
        /// </summary>
        public bool OpenPort()
        {
            bool ret = false;
            if (idc.IsConnect == false)
            {
                // Page input is blocked while Connect runs, so the page cannot start a second
                // request during the attempt.
                WebView.Enabled = false;
                if (idc.Connect(cp) == true)
                {
                    ret = true;
                }
                WebView.Enabled = true;
            }

            return ret;
        }

        /// <summary>
        /// Saves the COM choice through the setters before connecting, so the port and baudrate are
        /// stored even when the connect fails. Unlike the other open methods, it leaves the WebView
        /// enabled.
        /// </summary>
        public bool OpenComPort(string port, int baudrate)
        {
            bool ret = false;
            if (idc.IsConnect == false)
            {
                // Each assignment saves the config again; SetComAsciiParameter then applies the
                // values to cp together with a CR line ending.
                this.IsSelectLan = false;
                this.ComPort = port;
                this.Baudrate = baudrate;
                cp.SetComAsciiParameter(port, baudrate, InfoDispConnector.Data.NewLineCode.NEW_LINE_CR);
                if (idc.Connect(cp) == true)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Saves the LAN settings, then connects over TCP with a CR line ending, keeping page input
        /// disabled during the attempt.
        /// </summary>
        public bool OpenSockPort(string host, int port, string user, string pass)
        {
            bool ret = false;
            if (idc.IsConnect == false)
            {
                WebView.Enabled = false;

                this.IsSelectLan = true;
                this.HostName = host;
                this.SockPort = port;
                this.LoginUser = user;
                // Stored encrypted in config, while cp keeps the plain text for the login.
                this.LoginPassword = pass;
                cp.SetSockAsciiParameter(host, port, user, pass, InfoDispConnector.Data.NewLineCode.NEW_LINE_CR);
                if (idc.Connect(cp) == true)
                {
                    ret = true;
                }
                WebView.Enabled = true;
            }

            return ret;
        }

        /// <summary>
        /// Does nothing when no connection is open.
        /// </summary>
        public void ConnectionClose()
        {
            if (idc.IsConnect == true)
            {
                idc.ConnectionClose();
            }
        }

        /// <summary>
        /// Sends one ASCII command and returns the reply as CmdRespData JSON, or an empty string
        /// when not connected.
        /// </summary>
        public string SendRcvCmd(string cmd)
        {
            string ret = string.Empty;
            if (idc.IsConnect == true)
            {
                // Input is disabled for the whole blocking exchange, so the page cannot issue
                // overlapping commands.
                WebView.Enabled = false;

                CmdRespData data = new CmdRespData(idc.SendRcvAsciiMessage(cmd));
                ret = JsonSerializer.Serialize(data);

                WebView.Enabled = true;
            }

            return ret;
        }
    }
}
