/*
 * Modal prompt asking whether to overwrite an existing file; the constructor takes the path, the
 * load handler draws it, and after ShowDialog the caller reads DialogResult (Yes or No) and
 * AllOverWrite, the "apply for all files" checkbox state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;

namespace ServiceToolLauncher
{
	public partial class ConfirmDlg : Form
	{
		public string FilePath
		{
			get;
			private set;
		} = string.Empty;
		public bool AllOverWrite
		{
			get;
			private set;
		}

		public ConfirmDlg( string path )
		{
			InitializeComponent();
			FilePath = path;
		}

		private void btnYes_Click( object sender, EventArgs e )
		{
			AllOverWrite = chBAll.Checked;
			DialogResult = System.Windows.Forms.DialogResult.Yes;
			Close();
		}

		/// <summary>
		/// Escape reaches here too via CancelButton; this handler sets No after the button's own
		/// Cancel, and setting DialogResult closes a modal dialog.
		/// </summary>
		private void btnNo_Click( object sender, EventArgs e )
		{
			AllOverWrite = chBAll.Checked;
			DialogResult = System.Windows.Forms.DialogResult.No;
		}

		private void ConfirmDlg_Load( object sender, EventArgs e )
		{
			Bitmap bmp = new Bitmap( pictBFilePath.Width, pictBFilePath.Height );
			Graphics grap = Graphics.FromImage( bmp );
			Font font = new Font( this.Font, this.Font.Style );
			StringFormat sf = new StringFormat();
			// EllipsisPath shortens a long path in the middle so the file name stays visible.
			sf.Trimming = StringTrimming.EllipsisPath;

			SizeF sz = grap.MeasureString( FilePath, font, 1000, sf );
			// Centers the text vertically; a 22-pixel box and 12-pixel text give pos_y 5.
			float pos_y = ( pictBFilePath.Height - sz.Height ) / 2.0f;

			grap.DrawString( FilePath
										 , font
										 , Brushes.Black
										 , new RectangleF( 0, pos_y, pictBFilePath.Width, sz.Height )
										 , sf );

			font.Dispose();
			sf.Dispose();
			grap.Dispose();
			pictBFilePath.Image = bmp;
		}

		protected override CreateParams CreateParams
		{
			[SecurityPermission( SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode )]
			get
			{
				CreateParams cp = base.CreateParams;
				// 0x200 is the Win32 CS_NOCLOSE class style, which disables the close box; ORing
				// keeps the base styles.
				cp.ClassStyle = cp.ClassStyle | 0x0000200;
				return cp;
			}
		}
	}
}
