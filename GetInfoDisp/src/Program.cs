using System;
using System.Windows.Forms;

namespace GetInfoDisp
{
    internal static class Program
    {
        /// <summary>
        /// Entry point: runs MainForm on the STA UI thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
