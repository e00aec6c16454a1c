using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GetInfoDisp
{
    /// <summary>
    /// ProgressDlg for work without a step count: the bar runs as a marquee. Results and Error are
    /// those of ProgressDlg.
    /// </summary>
    public class ProcessingDlg : ProgressDlg
    {
        public ProcessingDlg(DoWorkEventHandler work, object arg)
            : base("Searching ...", 1, work, arg)
        {
            foreach (ProgressBar bar in Controls.OfType<ProgressBar>())
            {
                bar.Style = ProgressBarStyle.Marquee;
            }
        }
    }
}
