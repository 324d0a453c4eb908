namespace WDM
{
    partial class Setup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Setup));
            this.lInstallPath = new System.Windows.Forms.Label();
            this.tbInstallPath = new System.Windows.Forms.TextBox();
            this.bInstallPath = new System.Windows.Forms.Button();
            this.lWorkPath = new System.Windows.Forms.Label();
            this.tbWorkPath = new System.Windows.Forms.TextBox();
            this.bWorkPath = new System.Windows.Forms.Button();
            this.lLogon = new System.Windows.Forms.Label();
            this.cbLogonAsSystem = new System.Windows.Forms.CheckBox();
            this.tbServiceUser = new System.Windows.Forms.TextBox();
            this.tbServicePass = new System.Windows.Forms.TextBox();
            this.lUrl = new System.Windows.Forms.Label();
            this.tbUrl = new System.Windows.Forms.TextBox();
            this.lUsername = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.lPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.bInstall = new System.Windows.Forms.Button();
            this.bUninstall = new System.Windows.Forms.Button();
            this.bStartStop = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.lServiceUser = new System.Windows.Forms.Label();
            this.lServicePass = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lInstallPath
            // 
            this.lInstallPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lInstallPath.Location = new System.Drawing.Point(-1, 26);
            this.lInstallPath.Name = "lInstallPath";
            this.lInstallPath.Size = new System.Drawing.Size(104, 21);
            this.lInstallPath.Text = "Install Path:";
            this.lInstallPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // tbInstallPath
            // 
            this.tbInstallPath.Location = new System.Drawing.Point(109, 25);
            this.tbInstallPath.Name = "tbInstallPath";
            this.tbInstallPath.Size = new System.Drawing.Size(377, 22);
            // 
            // bInstallPath
            //
            this.bInstallPath.AutoSize = true;
            this.bInstallPath.Location = new System.Drawing.Point(492, 23);
            this.bInstallPath.Name = "bInstallPath";
            this.bInstallPath.Size = new System.Drawing.Size(76, 27);
            this.bInstallPath.Text = "Browse...";
            this.bInstallPath.UseVisualStyleBackColor = true;
            this.bInstallPath.Click += new System.EventHandler(this.bInstallPath_Click);
            //
            // lWorkPath
            //
            this.lWorkPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lWorkPath.Location = new System.Drawing.Point(2, 54);
            this.lWorkPath.Name = "lWorkPath";
            this.lWorkPath.Size = new System.Drawing.Size(101, 21);
            this.lWorkPath.Text = "Work Path:";
            this.lWorkPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbWorkPath
            // 
            this.tbWorkPath.Location = new System.Drawing.Point(109, 53);
            this.tbWorkPath.Name = "tbWorkPath";
            this.tbWorkPath.Size = new System.Drawing.Size(377, 22);
            // 
            // bWorkPath
            // 
            this.bWorkPath.AutoSize = true;
            this.bWorkPath.Location = new System.Drawing.Point(492, 51);
            this.bWorkPath.Name = "bWorkPath";
            this.bWorkPath.Size = new System.Drawing.Size(76, 27);
            this.bWorkPath.Text = "Browse...";
            this.bWorkPath.UseVisualStyleBackColor = true;
            this.bWorkPath.Click += new System.EventHandler(this.bWorkPath_Click);
            // 
            // lLogon
            // 
            this.lLogon.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lLogon.Location = new System.Drawing.Point(2, 82);
            this.lLogon.Name = "lLogon";
            this.lLogon.Size = new System.Drawing.Size(206, 21);
            this.lLogon.Text = "Service Account:";
            this.lLogon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbLogonAsSystem
            // 
            this.cbLogonAsSystem.AutoSize = true;
            this.cbLogonAsSystem.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbLogonAsSystem.Checked = true;
            this.cbLogonAsSystem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbLogonAsSystem.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbLogonAsSystem.Location = new System.Drawing.Point(249, 81);
            this.cbLogonAsSystem.Name = "cbLogonAsSystem";
            this.cbLogonAsSystem.Size = new System.Drawing.Size(186, 21);
            this.cbLogonAsSystem.Text = "Local System Account";
            this.cbLogonAsSystem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cbLogonAsSystem.UseVisualStyleBackColor = true;
            this.cbLogonAsSystem.CheckedChanged += new System.EventHandler(this.cbLogonAsSystem_CheckedChanged);
            // 
            // tbServiceUser
            // 
            this.tbServiceUser.Enabled = false;
            this.tbServiceUser.Location = new System.Drawing.Point(208, 104);
            this.tbServiceUser.Name = "tbServiceUser";
            this.tbServiceUser.Size = new System.Drawing.Size(278, 22);
            // 
            // tbServicePass
            // 
            this.tbServicePass.Enabled = false;
            this.tbServicePass.Location = new System.Drawing.Point(208, 125);
            this.tbServicePass.Name = "tbServicePass";
            this.tbServicePass.Size = new System.Drawing.Size(278, 22);
            this.tbServicePass.PasswordChar = '*';
            // 
            // lUrl
            // 
            this.lUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lUrl.Location = new System.Drawing.Point(2, 159);
            this.lUrl.Name = "lUrl";
            this.lUrl.Size = new System.Drawing.Size(101, 21);
            this.lUrl.Text = "Url:";
            this.lUrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbUrl
            // 
            this.tbUrl.Location = new System.Drawing.Point(109, 158);
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.Size = new System.Drawing.Size(377, 22);
            // 
            // lUsername
            // 
            this.lUsername.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lUsername.Location = new System.Drawing.Point(2, 187);
            this.lUsername.Name = "lUsername";
            this.lUsername.Size = new System.Drawing.Size(101, 21);
            this.lUsername.Text = "WDMGroup:";
            this.lUsername.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(109, 186);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(167, 22);
            // 
            // lPassword
            // 
            this.lPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lPassword.Location = new System.Drawing.Point(271, 187);
            this.lPassword.Name = "lPassword";
            this.lPassword.Size = new System.Drawing.Size(89, 21);
            this.lPassword.Text = "Password:";
            this.lPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(362, 187);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(124, 22);
            this.tbPassword.PasswordChar = '*';
            // 
            // bInstall
            // 
            this.bInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bInstall.Location = new System.Drawing.Point(8, 230);
            this.bInstall.Name = "bInstall";
            this.bInstall.Size = new System.Drawing.Size(123, 31);
            this.bInstall.Text = "Install";
            this.bInstall.UseVisualStyleBackColor = true;
            this.bInstall.Click += new System.EventHandler(this.bInstall_Click);
            // 
            // bUninstall
            // 
            this.bUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bUninstall.Location = new System.Drawing.Point(153, 230);
            this.bUninstall.Name = "bUninstall";
            this.bUninstall.Size = new System.Drawing.Size(123, 31);
            this.bUninstall.Text = "Uninstall";
            this.bUninstall.UseVisualStyleBackColor = true;
            this.bUninstall.Click += new System.EventHandler(this.bUninstall_Click);
            // 
            // bStartStop
            // 
            this.bStartStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bStartStop.Location = new System.Drawing.Point(298, 230);
            this.bStartStop.Name = "bStartStop";
            this.bStartStop.Size = new System.Drawing.Size(123, 31);
            this.bStartStop.Text = "Stop Service";
            this.bStartStop.UseVisualStyleBackColor = true;
            this.bStartStop.Click += new System.EventHandler(this.bStartStop_Click);
            // 
            // bCancel
            // 
            this.bCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bCancel.Location = new System.Drawing.Point(443, 230);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(123, 31);
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // lServiceUser
            // 
            this.lServiceUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lServiceUser.Location = new System.Drawing.Point(79, 105);
            this.lServiceUser.Name = "lServiceUser";
            this.lServiceUser.Size = new System.Drawing.Size(128, 21);
            this.lServiceUser.Text = "NT User Name:";
            this.lServiceUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lServicePass
            // 
            this.lServicePass.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lServicePass.Location = new System.Drawing.Point(82, 126);
            this.lServicePass.Name = "lServicePass";
            this.lServicePass.Size = new System.Drawing.Size(126, 21);
            this.lServicePass.Text = "NT Password:";
            this.lServicePass.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Setup
            // 
            this.ClientSize = new System.Drawing.Size(573, 273);
            this.Controls.Add(this.lServicePass);
            this.Controls.Add(this.lServiceUser);
            this.Controls.Add(this.lInstallPath);
            this.Controls.Add(this.tbInstallPath);
            this.Controls.Add(this.bInstallPath);
            this.Controls.Add(this.lWorkPath);
            this.Controls.Add(this.tbWorkPath);
            this.Controls.Add(this.bWorkPath);
            this.Controls.Add(this.lLogon);
            this.Controls.Add(this.cbLogonAsSystem);
            this.Controls.Add(this.tbServiceUser);
            this.Controls.Add(this.tbServicePass);
            this.Controls.Add(this.lUrl);
            this.Controls.Add(this.tbUrl);
            this.Controls.Add(this.lUsername);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.lPassword);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.bInstall);
            this.Controls.Add(this.bUninstall);
            this.Controls.Add(this.bStartStop);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Setup";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lInstallPath;
        private System.Windows.Forms.TextBox tbInstallPath;
        private System.Windows.Forms.Button bInstallPath;
        private System.Windows.Forms.Label lWorkPath;
        private System.Windows.Forms.TextBox tbWorkPath;
        private System.Windows.Forms.Button bWorkPath;
        private System.Windows.Forms.Label lLogon;
        private System.Windows.Forms.CheckBox cbLogonAsSystem;
        private System.Windows.Forms.TextBox tbServiceUser;
        private System.Windows.Forms.TextBox tbServicePass;
        private System.Windows.Forms.Label lUrl;
        private System.Windows.Forms.TextBox tbUrl;
        private System.Windows.Forms.Label lUsername;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label lPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button bInstall;
        private System.Windows.Forms.Button bUninstall;
        private System.Windows.Forms.Button bStartStop;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Label lServiceUser;
        private System.Windows.Forms.Label lServicePass;
    }
}
