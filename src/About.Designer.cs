using System;
using System.Drawing;
using System.Windows.Forms;
namespace jalnoren
{
    public class about : System.Windows.Forms.Form
    	{
        public about()
        {
            try
            {
                InitializeComponent();
                string tBit = "";
                if (IntPtr.Size == 8)
                {
                    tBit = " - 64 Bit";
                }
                else
                {
                    tBit = " - 32 Bit";
                }
                lblApplicationVersion.Text = "MivoLor Authentication Client v" + System.Windows.Forms.Application.ProductVersion + tBit;
                string OSBits;
                string osString = System.Environment.GetEnvironmentVariable("ProgramW6432");
                if (osString == null)
                { OSBits = "32 Bit"; }
                else
                { OSBits = "64 Bit"; };
                lblIdentityTxt.Text = "Identity:  " + Module1.GetUsername();
                lblUser.Text = "User:  " + Module1.GetLocalUser();
                lblDomain.Text = "Domain:  " + Module1.GetLocalDomain();
                lblMachineTxt.Text = "Machine:  " + System.Environment.MachineName + Module1.GetIPAddress();
                lblOSInfoTxt.Text = System.Environment.OSVersion + " / " + OSBits;
                lblProxy.Text = "System Proxy:  " + Module1.GetProxySettings();
            }
            catch { base.Dispose(true); throw; }
        }
        public System.Windows.Forms.Label lblErrorMsgTxt;
        public System.Windows.Forms.Label lblOSInfoTxt;
        public System.Windows.Forms.Label lblMachineTxt;
        public System.Windows.Forms.Label lblDomain;
        public System.Windows.Forms.Label lblUser;
        public System.Windows.Forms.Label lblProxy;
        public System.Windows.Forms.Label lblIdentityTxt;
        private System.Windows.Forms.Label lblApplicationVersion;
        private System.Windows.Forms.LinkLabel lblMivoLorLink;
        private System.Windows.Forms.Label lblSystemInfo;
        private System.Windows.Forms.Label lblErrorMsg;
        private System.ComponentModel.IContainer components = null;
        private void DisposeComponents()
        {
            if ((components != null))
            {
                components.Dispose();
            }
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(about));
            this.lblApplicationVersion = new System.Windows.Forms.Label();
            this.lblMivoLorLink = new System.Windows.Forms.LinkLabel();
            this.lblErrorMsg = new System.Windows.Forms.Label();
            this.lblSystemInfo = new System.Windows.Forms.Label();
            this.lblErrorMsgTxt = new System.Windows.Forms.Label();
            this.lblIdentityTxt = new System.Windows.Forms.Label();
            this.lblOSInfoTxt = new System.Windows.Forms.Label();
            this.lblMachineTxt = new System.Windows.Forms.Label();
            this.lblDomain = new System.Windows.Forms.Label();
            this.lblUser = new System.Windows.Forms.Label();
            this.lblProxy = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblApplicationVersion
            // 
            this.lblApplicationVersion.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblApplicationVersion.AutoSize = true;
            this.lblApplicationVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblApplicationVersion.Location = new System.Drawing.Point(162, 9);
            this.lblApplicationVersion.Name = "lblApplicationVersion";
            this.lblApplicationVersion.Size = new System.Drawing.Size(108, 13);
            this.lblApplicationVersion.TabIndex = 0;
            this.lblApplicationVersion.Text = "RENTAVEXAuth Client v";
            this.lblApplicationVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblMivoLorLink
            // 
            this.lblMivoLorLink.AutoSize = true;
            this.lblMivoLorLink.Location = new System.Drawing.Point(467, 9);
            this.lblMivoLorLink.Name = "lblMivoLorLink";
            this.lblMivoLorLink.Size = new System.Drawing.Size(76, 13);
            this.lblMivoLorLink.TabIndex = 1;
            this.lblMivoLorLink.TabStop = true;
            this.lblMivoLorLink.Text = "webguard.example";
            this.lblMivoLorLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // lblErrorMsg
            // 
            this.lblErrorMsg.AutoEllipsis = true;
            this.lblErrorMsg.AutoSize = true;
            this.lblErrorMsg.CausesValidation = false;
            this.lblErrorMsg.Location = new System.Drawing.Point(5, 130);
            this.lblErrorMsg.Name = "lblErrorMsg";
            this.lblErrorMsg.Size = new System.Drawing.Size(115, 13);
            this.lblErrorMsg.TabIndex = 5;
            this.lblErrorMsg.Text = "Communication Status:";
            // 
            // lblSystemInfo
            // 
            this.lblSystemInfo.AutoSize = true;
            this.lblSystemInfo.Location = new System.Drawing.Point(55, 100);
            this.lblSystemInfo.Name = "lblSystemInfo";
            this.lblSystemInfo.Size = new System.Drawing.Size(65, 13);
            this.lblSystemInfo.TabIndex = 8;
            this.lblSystemInfo.Text = "System Info:";
            // 
            // lblErrorMsgTxt
            // 
            this.lblErrorMsgTxt.Location = new System.Drawing.Point(119, 130);
            this.lblErrorMsgTxt.Name = "lblErrorMsgTxt";
            this.lblErrorMsgTxt.Size = new System.Drawing.Size(432, 31);
            this.lblErrorMsgTxt.TabIndex = 9;
            this.lblErrorMsgTxt.Text = "Status Information";
            // 
            // lblIdentityTxt
            // 
            this.lblIdentityTxt.AutoSize = true;
            this.lblIdentityTxt.Location = new System.Drawing.Point(76, 40);
            this.lblIdentityTxt.Name = "lblIdentityTxt";
            this.lblIdentityTxt.Size = new System.Drawing.Size(44, 13);
            this.lblIdentityTxt.TabIndex = 10;
            this.lblIdentityTxt.Text = "Identity:";
            // 
            // lblOSInfoTxt
            // 
            this.lblOSInfoTxt.AutoSize = true;
            this.lblOSInfoTxt.Location = new System.Drawing.Point(119, 100);
            this.lblOSInfoTxt.Name = "lblOSInfoTxt";
            this.lblOSInfoTxt.Size = new System.Drawing.Size(90, 13);
            this.lblOSInfoTxt.TabIndex = 11;
            this.lblOSInfoTxt.Text = "Operating System";
            // 
            // lblMachineTxt
            // 
            this.lblMachineTxt.AutoSize = true;
            this.lblMachineTxt.Location = new System.Drawing.Point(69, 85);
            this.lblMachineTxt.Name = "lblMachineTxt";
            this.lblMachineTxt.Size = new System.Drawing.Size(51, 13);
            this.lblMachineTxt.TabIndex = 13;
            this.lblMachineTxt.Text = "Machine:";
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(74, 70);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(46, 13);
            this.lblDomain.TabIndex = 15;
            this.lblDomain.Text = "Domain:";
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(88, 55);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(32, 13);
            this.lblUser.TabIndex = 16;
            this.lblUser.Text = "User:";
            // 
            // lblProxy
            // 
            this.lblProxy.AutoSize = true;
            this.lblProxy.Location = new System.Drawing.Point(47, 115);
            this.lblProxy.Name = "lblProxy";
            this.lblProxy.Size = new System.Drawing.Size(73, 13);
            this.lblProxy.TabIndex = 17;
            this.lblProxy.Text = "System Proxy:";
            // 
            // about
            // 
            this.AccessibleName = "";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 183);
            this.Controls.Add(this.lblProxy);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.lblMachineTxt);
            this.Controls.Add(this.lblOSInfoTxt);
            this.Controls.Add(this.lblIdentityTxt);
            this.Controls.Add(this.lblErrorMsgTxt);
            this.Controls.Add(this.lblSystemInfo);
            this.Controls.Add(this.lblErrorMsg);
            this.Controls.Add(this.lblMivoLorLink);
            this.Controls.Add(this.lblApplicationVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "about";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MivoLor";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.about_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://webguard.example");
        }
        private void about_FormClosed(object sender, FormClosedEventArgs e)
        {            
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
