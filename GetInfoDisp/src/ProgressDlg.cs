using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GetInfoDisp
{
    /// <summary>
    /// Runs a DoWork handler on a BackgroundWorker while showing its progress. Each progress
    /// report adds its value to the bar; a string UserState is shown as the current step.
    /// The dialog closes with OK on success, Abort (Error set) on an exception, and Cancel
    /// when the worker ends cancelled.
    /// </summary>
    public class ProgressDlg : Form
    {
        private BackgroundWorker worker = new BackgroundWorker();
        private object argument;
        private ProgressBar PrgBar;
        private Label LblStep;
        private Button BtnCancel;

        /// <summary>
        /// The exception the worker ended with, or null.
        /// </summary>
        public Exception Error { get; private set; }

        public ProgressDlg(int max, DoWorkEventHandler work, object arg)
            : this("Processing ...", max, work, arg)
        {
        }

        public ProgressDlg(string title, int max, DoWorkEventHandler work, object arg)
        {
            InitializeComponent();
            Text = title;
            PrgBar.Maximum = Math.Max(max, 1);
            argument = arg;
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += work;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            Shown += (s, e) => worker.RunWorkerAsync(argument);
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            PrgBar.Value = Math.Min(PrgBar.Maximum, PrgBar.Value + e.ProgressPercentage);
            if (e.UserState is string step)
            {
                LblStep.Text = step;
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Error = e.Error;
                DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            BtnCancel.Enabled = false;
            worker.CancelAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The dialog stays open until the worker has ended, so its result is known.
            if (worker.IsBusy)
            {
                e.Cancel = true;
                BtnCancel_Click(this, EventArgs.Empty);
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            PrgBar = new ProgressBar();
            LblStep = new Label();
            BtnCancel = new Button();
            SuspendLayout();
            LblStep.Location = new Point(12, 12);
            LblStep.Size = new Size(360, 20);
            PrgBar.Location = new Point(12, 36);
            PrgBar.Size = new Size(360, 23);
            BtnCancel.Location = new Point(297, 70);
            BtnCancel.Size = new Size(75, 25);
            BtnCancel.Text = "Cancel";
            BtnCancel.Click += BtnCancel_Click;
            ClientSize = new Size(384, 107);
            Controls.Add(LblStep);
            Controls.Add(PrgBar);
            Controls.Add(BtnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
    }
}
