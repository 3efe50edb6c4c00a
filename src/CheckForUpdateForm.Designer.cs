namespace talrovel
{
    partial class CheckForUpdateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.llStatus = new System.Windows.Forms.LinkLabel();
            this.btnClose = new System.Windows.Forms.Button();
            this.chkAutoUpdate = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // llStatus
            // 
            this.llStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.llStatus.LinkArea = new System.Windows.Forms.LinkArea(23, 23);
            this.llStatus.Location = new System.Drawing.Point(0, 0);
            this.llStatus.Name = "llStatus";
            this.llStatus.Size = new System.Drawing.Size(826, 331);
            this.llStatus.TabIndex = 0;
            this.llStatus.Text = "Checking For Updates...";
            this.llStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.llStatus.UseCompatibleTextRendering = true;
            this.llStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llStatus_LinkClicked);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(697, 287);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(117, 32);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // chkAutoUpdate
            // 
            this.chkAutoUpdate.AutoSize = true;
            this.chkAutoUpdate.Location = new System.Drawing.Point(13, 294);
            this.chkAutoUpdate.Name = "chkAutoUpdate";
            this.chkAutoUpdate.Size = new System.Drawing.Size(318, 24);
            this.chkAutoUpdate.TabIndex = 2;
            this.chkAutoUpdate.Text = "Automatically check for updates on start";
            this.chkAutoUpdate.UseVisualStyleBackColor = true;
            this.chkAutoUpdate.CheckedChanged += new System.EventHandler(this.chkAutoUpdate_CheckedChanged);
            // 
            // CheckForUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(826, 331);
            this.ControlBox = false;
            this.Controls.Add(this.chkAutoUpdate);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.llStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckForUpdateForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Check For Updates";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.CheckForUpdateForm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CheckForUpdateForm_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.LinkLabel llStatus;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.CheckBox chkAutoUpdate;
    }
}
