/*
 * Error dialog: the caller passes the message to the constructor and fills Items before showing
 * it. The list is built from Items once, when the form loads.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GetInfoDisp
{
    /// <summary>
    /// Shows a message and a table of the items that failed (title and message per row).
    /// </summary>
    public class ErrorMsgDlg : Form
    {
        private Label LblMsg;
        private ListView ListItems;
        private Button BtnOK;

        /// <summary>
        /// Rows shown when the dialog opens.
        /// </summary>
        public List<InfoItem> Items { get; } = new List<InfoItem>();

        public ErrorMsgDlg(string msg)
        {
            InitializeComponent();
            LblMsg.Text = msg;
            // Rows are read at Load rather than in the constructor because Items is still empty
            // here. Items added after the form has loaded are not shown.
            Load += (s, e) =>
            {
                foreach (InfoItem item in Items)
                {
                    ListItems.Items.Add(new ListViewItem(new string[] { item.Title, item.Msg }));
                }
            };
        }

        private void InitializeComponent()
        {
            LblMsg = new Label();
            ListItems = new ListView();
            BtnOK = new Button();
            SuspendLayout();
            LblMsg.Location = new Point(12, 12);
            LblMsg.Size = new Size(560, 20);
            ListItems.Location = new Point(12, 36);
            ListItems.Size = new Size(560, 200);
            ListItems.View = View.Details;
            ListItems.FullRowSelect = true;
            ListItems.GridLines = true;
            ListItems.Columns.Add("IP Address", 120);
            ListItems.Columns.Add("Error", 420);
            BtnOK.Location = new Point(497, 246);
            BtnOK.Size = new Size(75, 25);
            BtnOK.Text = "OK";
            BtnOK.DialogResult = DialogResult.OK;
            ClientSize = new Size(584, 283);
            Controls.Add(LblMsg);
            Controls.Add(ListItems);
            Controls.Add(BtnOK);
            AcceptButton = BtnOK;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Error";
            ResumeLayout(false);
        }
    }
}
