namespace ServiceToolLauncher
{
	partial class ConfirmDlg
	{
		/// <summary>
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.CheckBox chBAll;
		private System.Windows.Forms.PictureBox pictBFilePath;
		private System.Windows.Forms.Label lblExist;
		private System.Windows.Forms.Label lblOverwrite;
		/// <summary>
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			if( disposing )
			{
				// The bitmap drawn in ConfirmDlg_Load.
				pictBFilePath.Image?.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form 디자이너에서 생성한 코드

		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.chBAll = new System.Windows.Forms.CheckBox();
			this.pictBFilePath = new System.Windows.Forms.PictureBox();
			this.lblExist = new System.Windows.Forms.Label();
			this.lblOverwrite = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictBFilePath)).BeginInit();
			this.SuspendLayout();
			// 
			// btnYes
			// 
			this.btnYes.Location = new System.Drawing.Point(354, 97);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(73, 30);
			this.btnYes.TabIndex = 0;
			this.btnYes.Text = "&Yes";
			this.btnYes.UseVisualStyleBackColor = true;
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnNo.Location = new System.Drawing.Point(433, 97);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(73, 30);
			this.btnNo.TabIndex = 1;
			this.btnNo.Text = "&No";
			this.btnNo.UseVisualStyleBackColor = true;
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// chBAll
			// 
			this.chBAll.AutoSize = true;
			this.chBAll.Location = new System.Drawing.Point(12, 88);
			this.chBAll.Name = "chBAll";
			this.chBAll.Size = new System.Drawing.Size(113, 16);
			this.chBAll.TabIndex = 4;
			this.chBAll.Text = "apply for all files.";
			this.chBAll.UseVisualStyleBackColor = true;
			// 
			// pictBFilePath
			// 
			this.pictBFilePath.Location = new System.Drawing.Point(12, 33);
			this.pictBFilePath.Name = "pictBFilePath";
			this.pictBFilePath.Size = new System.Drawing.Size(494, 22);
			this.pictBFilePath.TabIndex = 2;
			this.pictBFilePath.TabStop = false;
			// 
			// lblExist
			// 
			this.lblExist.AutoSize = true;
			this.lblExist.Location = new System.Drawing.Point(10, 13);
			this.lblExist.Name = "lblExist";
			this.lblExist.Size = new System.Drawing.Size(132, 12);
			this.lblExist.TabIndex = 2;
			this.lblExist.Text = "This file is already exist.";
			// 
			// lblOverwrite
			// 
			this.lblOverwrite.AutoSize = true;
			this.lblOverwrite.Location = new System.Drawing.Point(10, 66);
			this.lblOverwrite.Name = "lblOverwrite";
			this.lblOverwrite.Size = new System.Drawing.Size(102, 12);
			this.lblOverwrite.TabIndex = 3;
			this.lblOverwrite.Text = "Overwrite this file?";
			// 
			// ConfirmDlg
			// 
			this.AcceptButton = this.btnYes;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnNo;
			this.ClientSize = new System.Drawing.Size(518, 139);
			this.Controls.Add(this.lblOverwrite);
			this.Controls.Add(this.lblExist);
			this.Controls.Add(this.pictBFilePath);
			this.Controls.Add(this.chBAll);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ConfirmDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Overwrite Confirm";
			this.Load += new System.EventHandler(this.ConfirmDlg_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictBFilePath)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
