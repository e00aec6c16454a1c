/*
 * Shows one display's details as fixed-width, unwrapped text in a resizable dialog whose single
 * Close button answers both Enter and Escape.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GetInfoDisp
{
    /// <summary>
    /// Shows one display's InfoDispData.ToString() in a read-only text box.
    /// </summary>
    public class DetailInfoForm : Form
    {
        private TextBox TxtDetail;
        private Button BtnClose;

        public DetailInfoForm(InfoDispData data)
        {
            InitializeComponent();
            Text = "Detail - " + data.ModelName;
            TxtDetail.Text = data.ToString();
            // Puts the caret at the start with no text selected.
            TxtDetail.Select(0, 0);
        }

        private void InitializeComponent()
        {
            TxtDetail = new TextBox();
            BtnClose = new Button();
            SuspendLayout();
            TxtDetail.Location = new Point(12, 12);
            TxtDetail.Size = new Size(560, 500);
            TxtDetail.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TxtDetail.Multiline = true;
            TxtDetail.ReadOnly = true;
            TxtDetail.ScrollBars = ScrollBars.Both;
            TxtDetail.WordWrap = false;
            TxtDetail.Font = new Font(FontFamily.GenericMonospace, 9F);
            BtnClose.Location = new Point(497, 522);
            BtnClose.Size = new Size(75, 25);
            BtnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            BtnClose.Text = "Close";
            BtnClose.DialogResult = DialogResult.OK;
            ClientSize = new Size(584, 559);
            Controls.Add(TxtDetail);
            Controls.Add(BtnClose);
            AcceptButton = BtnClose;
            CancelButton = BtnClose;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
