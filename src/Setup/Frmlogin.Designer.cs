namespace Setup
{
    partial class Frmlogin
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
            // Ends the QR polling thread.
            _isRunTimer = false;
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
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnMmdl = new Setup.Code.TransparentPanel();
            this.btnSmdl = new Setup.Code.TransparentPanel();
            this.pnlSmdl = new Setup.Code.TransparentPanel();
            this.picEwm = new System.Windows.Forms.PictureBox();
            this.pnlPwd = new Setup.Code.TransparentPanel();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnLogin = new Setup.Code.TransparentPanel();
            this.picYzm = new System.Windows.Forms.PictureBox();
            this.txtYzm = new System.Windows.Forms.TextBox();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlSmdl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picEwm)).BeginInit();
            this.pnlPwd.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picYzm)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Image = global::Setup.Properties.Resources.login1;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(426, 486);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnMmdl
            // 
            this.btnMmdl.BackColor = System.Drawing.Color.Transparent;
            this.btnMmdl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMmdl.Location = new System.Drawing.Point(66, 103);
            this.btnMmdl.Name = "btnMmdl";
            this.btnMmdl.Size = new System.Drawing.Size(117, 42);
            this.btnMmdl.TabIndex = 7;
            this.btnMmdl.Click += new System.EventHandler(this.btnMmdl_Click);
            // 
            // btnSmdl
            // 
            this.btnSmdl.BackColor = System.Drawing.Color.Transparent;
            this.btnSmdl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnSmdl.Location = new System.Drawing.Point(256, 103);
            this.btnSmdl.Name = "btnSmdl";
            this.btnSmdl.Size = new System.Drawing.Size(117, 42);
            this.btnSmdl.TabIndex = 6;
            this.btnSmdl.Click += new System.EventHandler(this.btnSmdl_Click);
            // 
            // pnlSmdl
            // 
            this.pnlSmdl.BackColor = System.Drawing.Color.Transparent;
            this.pnlSmdl.Controls.Add(this.picEwm);
            this.pnlSmdl.Location = new System.Drawing.Point(13, 158);
            this.pnlSmdl.Name = "pnlSmdl";
            this.pnlSmdl.Size = new System.Drawing.Size(410, 295);
            this.pnlSmdl.TabIndex = 10;
            this.pnlSmdl.Visible = false;
            // 
            // picEwm
            // 
            this.picEwm.Location = new System.Drawing.Point(112, 18);
            this.picEwm.Name = "picEwm";
            this.picEwm.Size = new System.Drawing.Size(194, 194);
            this.picEwm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picEwm.TabIndex = 0;
            this.picEwm.TabStop = false;
            this.picEwm.Click += new System.EventHandler(this.picEwm_Click);
            // 
            // pnlPwd
            // 
            this.pnlPwd.BackColor = System.Drawing.Color.Transparent;
            this.pnlPwd.Controls.Add(this.lblMsg);
            this.pnlPwd.Controls.Add(this.btnLogin);
            this.pnlPwd.Controls.Add(this.picYzm);
            this.pnlPwd.Controls.Add(this.txtYzm);
            this.pnlPwd.Controls.Add(this.txtPwd);
            this.pnlPwd.Controls.Add(this.txtUser);
            this.pnlPwd.Location = new System.Drawing.Point(12, 159);
            this.pnlPwd.Name = "pnlPwd";
            this.pnlPwd.Size = new System.Drawing.Size(414, 298);
            this.pnlPwd.TabIndex = 5;
            // 
            // lblMsg
            // 
            this.lblMsg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(22)))), ((int)(((byte)(94)))), ((int)(((byte)(255)))));
            this.lblMsg.Font = new System.Drawing.Font("宋体", 12F);
            this.lblMsg.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblMsg.Location = new System.Drawing.Point(223, 242);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(105, 23);
            this.lblMsg.TabIndex = 10;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMsg.Visible = false;
            // 
            // btnLogin
            // 
            this.btnLogin.BackColor = System.Drawing.Color.Transparent;
            this.btnLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLogin.Location = new System.Drawing.Point(13, 230);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(393, 48);
            this.btnLogin.TabIndex = 8;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // picYzm
            // 
            this.picYzm.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picYzm.Location = new System.Drawing.Point(337, 146);
            this.picYzm.Name = "picYzm";
            this.picYzm.Size = new System.Drawing.Size(66, 40);
            this.picYzm.TabIndex = 8;
            this.picYzm.TabStop = false;
            this.picYzm.Click += new System.EventHandler(this.picYzm_Click);
            // 
            // txtYzm
            // 
            this.txtYzm.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtYzm.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtYzm.Location = new System.Drawing.Point(43, 157);
            this.txtYzm.MaxLength = 4;
            this.txtYzm.Name = "txtYzm";
            this.txtYzm.Size = new System.Drawing.Size(268, 19);
            this.txtYzm.TabIndex = 7;
            // 
            // txtPwd
            // 
            this.txtPwd.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPwd.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtPwd.Location = new System.Drawing.Point(43, 94);
            this.txtPwd.MaxLength = 50;
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.Size = new System.Drawing.Size(357, 19);
            this.txtPwd.TabIndex = 6;
            this.txtPwd.UseSystemPasswordChar = true;
            // 
            // txtUser
            // 
            this.txtUser.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtUser.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtUser.Location = new System.Drawing.Point(43, 29);
            this.txtUser.MaxLength = 50;
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(357, 19);
            this.txtUser.TabIndex = 5;
            // 
            // Frmlogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 486);
            this.Controls.Add(this.btnMmdl);
            this.Controls.Add(this.btnSmdl);
            this.Controls.Add(this.pnlSmdl);
            this.Controls.Add(this.pnlPwd);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Frmlogin";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登录";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlSmdl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picEwm)).EndInit();
            this.pnlPwd.ResumeLayout(false);
            this.pnlPwd.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picYzm)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private Setup.Code.TransparentPanel pnlPwd;
        private System.Windows.Forms.PictureBox picYzm;
        private System.Windows.Forms.TextBox txtYzm;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.TextBox txtUser;
        private Code.TransparentPanel btnSmdl;
        private Code.TransparentPanel btnMmdl;
        private Code.TransparentPanel btnLogin;
        private Code.TransparentPanel pnlSmdl;
        private System.Windows.Forms.PictureBox picEwm;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblMsg;
    }
}
