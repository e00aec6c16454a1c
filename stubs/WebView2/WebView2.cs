// STAND-IN, not the real WebView2. The real control (Microsoft.Web.WebView2) needs Windows and
// the Edge runtime to render pages, which this environment does not have. This stand-in holds only
// the members ServiceToolLauncher calls, renders nothing and runs no script: it writes to the
// console what the program hands it (host objects, navigations, posted messages).
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>
    /// Stand-in for the WebView2 control. CoreWebView2 is null until EnsureCoreWebView2Async has run.
    /// </summary>
    public class WebView2 : Control
    {
        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// Creates the CoreWebView2 on first call; later calls keep the same one.
        /// </summary>
        public Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 == null)
            {
                CoreWebView2 = new CoreWebView2();
                Console.WriteLine("[WebView2 stand-in] CoreWebView2 ready");
            }
            return Task.FromResult(true);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Stand-in for CoreWebView2: each call is written to the console.
    /// </summary>
    public class CoreWebView2
    {
        internal CoreWebView2()
        {
        }

        public void AddHostObjectToScript(string name, object rawObject)
        {
            Console.WriteLine("[WebView2 stand-in] host object \"" + name + "\": " + rawObject?.GetType().FullName);
        }

        public void Navigate(string uri)
        {
            // The real control rejects a string that is not an absolute URI.
            new Uri(uri, UriKind.Absolute);
            Console.WriteLine("[WebView2 stand-in] navigate: " + uri);
        }

        public void PostWebMessageAsString(string webMessageAsString)
        {
            Console.WriteLine("[WebView2 stand-in] posted: " + webMessageAsString);
        }
    }
}
