using Microsoft.Web.WebView2.WinForms;
using System;
using System.Drawing;
using System.Windows.Forms;
using ServiceToolLauncher.Properties;

namespace ServiceToolLauncher {
    /// <summary>
    /// The window: a WebView2 filling it, whose pages call hostMethod from script as the host
    /// object "HostMethod".
    /// </summary>
    public class MainForm : Form {
        private WebView2 webView;
        private HostMethod hostMethod;

        public MainForm() {
            InitializeComponent();
            hostMethod = new HostMethod(webView);
            hostMethod.RequestSetTitleEvent += HostMethod_RequestSetTitleEvent;
            hostMethod.RequestChangeWindowSizeEvent += HostMethod_RequestChangeWindowSizeEvent;
        }

        private void HostMethod_RequestSetTitleEvent(object sender, HostMethod.EventSetTitleArgs e) {
            Text = e.Title;
        }

        private void HostMethod_RequestChangeWindowSizeEvent(object sender, HostMethod.EventChangeWindowSizeArgs e) {
            ClientSize = new Size(e.Width, e.Height);
        }

        /// <summary>
        /// Once the web view is ready, hands it the host object and shows the start page.
        /// </summary>
        private async void MainForm_Load(object sender, EventArgs e) {
            await webView.EnsureCoreWebView2Async();
            webView.CoreWebView2.AddHostObjectToScript("HostMethod", hostMethod);
            string url = hostMethod.ConvertToURL(Settings.Default.StartPage);
            if (string.IsNullOrEmpty(url)) {
                // The pages are installed beside the exe; without them the window stays empty.
                Console.WriteLine("Start page \"" + Settings.Default.StartPage + "\" is not found.");
                return;
            }
            webView.CoreWebView2.Navigate(url);
        }

        private void InitializeComponent() {
            webView = new WebView2();
            SuspendLayout();
            webView.Dock = DockStyle.Fill;
            webView.Name = "webView";
            ClientSize = new Size(640, 480);
            Controls.Add(webView);
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ServiceToolLauncher";
            Load += MainForm_Load;
            ResumeLayout(false);
        }
    }
}
