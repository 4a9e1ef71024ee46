/*
 * Keeps this workstation signed in with a filtering proxy from a hidden tray form. After its first
 * tick, a timer runs once a second. It checks whether the IP address, username or proxy settings
 * have changed and whether the hourly re-authentication is due, and runs UpdateMivoLor directly or
 * on a background worker. UpdateMivoLor gets a challenge or a server time and sends an encrypted
 * login, refresh or logout message. It then reads the reply's lines to set the tray icon and
 * status text, and may start a certificate download. The download's completion handler checks the
 * user's trusted root store against that certificate and prompts to remove mismatches or install
 * it.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Drawing;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace jalnoren
{
	/// <summary>
	/// Summary description for splashscreen.
	/// </summary>
	public class splashscreen : System.Windows.Forms.Form
	{
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		/// <summary>
		/// Time of the next scheduled authentication, in seconds from GetTimestamp.
		/// </summary>
		private uint ReAuthenticate;
		private int DoNotAskForUpdate;
		private string TheWebResponse;
		private string TheWebShortResponse;
		private string prevResponse;
		private string TmpIPAddress;
		private string TmpUsername;
		private string TmpProxySettings;
		private string CurrentThumbPrint;
		private System.Windows.Forms.NotifyIcon IconSuccess;
		private System.Windows.Forms.NotifyIcon IconError;
		/// <summary>
		/// Picks the request UpdateMivoLor sends: 0 logs in (then becomes 1), 1 refreshes, 2 logs
		/// out while the form closes.
		/// </summary>
		private int AuthenticationStage;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		public System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// If InitializeComponent throws, the half-built form is disposed before the exception is
		/// passed on.
		/// </summary>
		public splashscreen()
		{
			//
			// Required for Windows Form Designer support
			//
			try
			{
				DoNotAskForUpdate = 0;
				InitializeComponent();
				AuthenticationStage = 0;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(splashscreen));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.IconSuccess = new System.Windows.Forms.NotifyIcon(this.components);
			this.IconError = new System.Windows.Forms.NotifyIcon(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(482, 101);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.aboutToolStripMenuItem,
			this.exitToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(117, 48);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
			this.aboutToolStripMenuItem.Text = "About...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// backgroundWorker1
			// 
			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
			// 
			// IconSuccess
			// 
			this.IconSuccess.BalloonTipTitle = "JalnoRen";
			this.IconSuccess.Icon = ((System.Drawing.Icon)(resources.GetObject("IconSuccess.Icon")));
			this.IconSuccess.Text = "CIPAAuth Client";
			// 
			// IconError
			// 
			this.IconError.BalloonTipTitle = "JalnoRen";
			this.IconError.Icon = ((System.Drawing.Icon)(resources.GetObject("IconError.Icon")));
			this.IconError.Text = "CIPAAuth Client";
			// 
			// splashscreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(482, 101);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "splashscreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CIPAV";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.splashscreen_FormClosing);
			this.Shown += new System.EventHandler(this.splashscreen_Shown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The three change checks run only once UpdateMivoLor has stored a baseline, since the
		/// stored values start as null. Each call made here runs synchronously on the UI thread.
		/// Once it has stored the new values, the later checks in this tick find them equal.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if (!backgroundWorker1.IsBusy && TmpIPAddress != null && TmpIPAddress != Module1.GetIPAddress())
			{
				UpdateMivoLor();
			}

			if (!backgroundWorker1.IsBusy && TmpUsername != null && TmpUsername != Module1.GetUsername())
			{
				UpdateMivoLor();
			}

			if (!backgroundWorker1.IsBusy && TmpProxySettings != null && TmpProxySettings != Module1.GetProxySettings())
			{
				UpdateMivoLor();
			}

			// The designer leaves the interval unset, so only the first tick gets here. It hides
			// the form, switches to one-second ticks and sets ReAuthenticate one second in the
			// past so authentication starts at once.
			if (timer1.Interval != 1000)
			{
				timer1.Interval = 1000;
				this.WindowState = FormWindowState.Minimized;
				this.Hide();
				this.ReAuthenticate = this.GetTimestamp() - 1;
			}

			// If the tick comes more than 600 seconds after the due time, the session is treated
			// as lost and a full login is forced. Example: due at 5000 and ticking at 5700, 5700 >
			// 5600 resets the stage to 0. Either way the next run is set an hour ahead, unless
			// RunWorkerCompleted shortens it.
			if (this.GetTimestamp() > ReAuthenticate)
			{
				if (this.GetTimestamp() > this.ReAuthenticate + 600)
				{
					AuthenticationStage = 0;
				}
				this.ReAuthenticate = this.GetTimestamp() + 3600;
				if (!backgroundWorker1.IsBusy)
				{
					// Replaces any earlier "OK" before the run; RunWorkerCompleted then sees what
					// this run leaves.
					this.TheWebResponse = "Protocol Error.";
					this.backgroundWorker1.RunWorkerAsync();
				}
				else
				{
					try
					{
						System.Diagnostics.EventLog.WriteEntry("JalnoRen", "Background worker is still busy from last auth attempt", EventLogEntryType.Error);
					}
					catch (Exception)
					{
					}
				}

			}
		}

		private void ConfigureToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			config TheConfig;
			TheConfig = new config();
			TheConfig.Show();
		}

		/// <summary>
		/// Counts whole seconds from 1970 to the local clock time rather than UTC, which holds
		/// because it is only compared with its own values. Convert.ToUInt32 throws if the clock is
		/// set before 1970.
		/// </summary>
		private uint GetTimestamp()
		{
			System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			TimeSpan UnixTimespan = (DateTime.Now - dtDateTime);
			return Convert.ToUInt32(Math.Floor(UnixTimespan.TotalSeconds));
		}


		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Only OK closes the form; the FormClosing handler then sends the logout.
			if (DialogResult.OK == MessageBox.Show("This application does not do any filtering, it only serves to allow this workstation to access the internet through a MivoLor.\n" +
				"If you exit this application, you will probably no longer be able to access the internet from this workstation.", "MivoLor Authentication Client", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk))
			{
				Close();
			}
		}

		private void splashscreen_Shown(object sender, System.EventArgs e)
		{
			timer1.Enabled = true;
		}

		private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Shows the long status text from the most recent UpdateMivoLor run.
			about TheAbout = new about();
			TheAbout.lblErrorMsgTxt.Text = this.TheWebResponse;
			TheAbout.Show();
		}

		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			UpdateMivoLor();
		}

		/// <summary>
		/// Any reply other than "OK" forces a fresh login and a retry after 60 seconds instead of
		/// an hour. Example: a failure at 1000 sets the next attempt to 1060.
		/// </summary>
		public void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (this.TheWebResponse != "OK")
			{
				this.AuthenticationStage = 0;
				this.ReAuthenticate = this.GetTimestamp() + 60;
			}
			prevResponse = this.TheWebResponse;
		}

		private void splashscreen_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Stage 2 makes the synchronous UpdateMivoLor call send a logout and skip any
			// certificate download.
			this.AuthenticationStage = 2;
			UpdateMivoLor();
		}

		/// <summary>
		/// A non-empty challenge reply selects the challenge path with a random IV; an empty one
		/// selects the timestamp path, where iv stays null and the server time goes in the message.
		/// Both paths send their messages through Module1.EncryptMessage.
		/// </summary>
		private void UpdateMivoLor()
		{
			string WebRequestStr = null;
			string[] WebResponseLines = null;
			byte[] iv = null;
			int i;
			string encresponse;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(splashscreen));
			IPHostEntry TheLocalHost;
			string WebResponseStr;
			int myi;
			bool dologout = false;
			string strtime;
			strtime = null;


			try
			{
				encresponse = Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "request=challenge");
				if (encresponse != "")
				{
					RijndaelManaged aesEncryption = new RijndaelManaged();
					aesEncryption.GenerateIV();
					iv = aesEncryption.IV;
				}
				else
				{
					strtime = Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "request=time");
				}

				TheLocalHost = Dns.GetHostEntry(Dns.GetHostName());

				if (encresponse != "")
				{
					WebRequestStr = WebRequestStr + "command=logout&challenge=" + encresponse;
				}
				else
				{
					WebRequestStr = WebRequestStr + "command=logout&timestamp=" + strtime;
				}
				// When the IP address, username or proxy settings differ from the stored ones, a
				// logout for the old session is sent first. The stage then drops to 0 so this run
				// logs in again, unless the form is closing.
				if (TmpProxySettings != null &&
					TmpProxySettings != Module1.GetProxySettings() ||
					TmpUsername != null &&
					TmpUsername != Module1.GetUsername() ||
					TmpIPAddress != null &&
					TmpIPAddress != Module1.GetIPAddress())
				{
					if (encresponse != "")
					{
						Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "iv=" + Uri.EscapeDataString(Convert.ToBase64String(iv)) + "&message=" + Uri.EscapeDataString(Module1.EncryptMessage(WebRequestStr, iv)));
					}
					else
					{
						Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "message=" + Uri.EscapeDataString(Module1.EncryptMessage(WebRequestStr, iv)));
					}
					if (AuthenticationStage != 2)
					{
						AuthenticationStage = 0;
					}
				}
				// Storing the current values here sets the baseline for the change checks in
				// timer1_Tick.
				TmpProxySettings = Module1.GetProxySettings();
				TmpUsername = Module1.GetUsername();
				TmpIPAddress = Module1.GetIPAddress();

				switch (AuthenticationStage)
				{
					case 0:
						// Both a fresh login and a closing logout also post to the logout endpoint
						// after the main exchange.
						dologout = true;
						WebRequestStr = "command=login&";
						AuthenticationStage = 1;
						break;
					case 1:
						WebRequestStr = "command=refresh&";
						break;
					case 2:
						dologout = true;
						WebRequestStr = "command=logout&";
						break;
				}

				if (encresponse != "")
				{
					WebRequestStr = WebRequestStr + "clientversion=" + Application.ProductVersion +
						"&osversion=" + Environment.OSVersion + "&username=" + Module1.GetUsername() +
						"&machine=" + Environment.MachineName + "&challenge=" + encresponse;
					WebResponseStr = Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "iv=" + Uri.EscapeDataString(Convert.ToBase64String(iv)) + "&message=" + Uri.EscapeDataString(Module1.EncryptMessage(WebRequestStr, iv)));
				}
				else
				{
					WebRequestStr = WebRequestStr + "clientversion=" + Application.ProductVersion +
						"&osversion=" + Environment.OSVersion + "&username=" + Module1.GetUsername() +
						"&machine=" + Environment.MachineName + "&timestamp=" + strtime +
						"&IPNo=" + TheLocalHost.AddressList.Length;
					for (myi = 0; myi < TheLocalHost.AddressList.Length; myi++)
					{
						if (TheLocalHost.AddressList[myi].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							WebRequestStr = WebRequestStr + "&ip" + myi + "=" + TheLocalHost.AddressList[myi].ToString();
						}
					}

					WebResponseStr = Module1.HttpPost("http://my.filterservice.example/client/clienttools.php", "message=" + Uri.EscapeDataString(Module1.EncryptMessage(WebRequestStr, iv)));
				}
				WebResponseLines = new Regex("\n").Split(WebResponseStr);

				// Every reply line is scanned for flags, in any order, so a later hidetray line
				// overrides an earlier one. The certificate flag is ignored during logout.
				for (i = 0; i < WebResponseLines.Length; i++)
				{
					if (WebResponseLines[i] == "hidetray=true")
					{
						this.notifyIcon1.Visible = false;
					}
					else if (WebResponseLines[i] == "hidetray=false")
					{
						this.notifyIcon1.Visible = true;
					}
					else if (WebResponseLines[i] == "sslcert=true" && this.AuthenticationStage != 2)
					{
						DownloadCIPACert();
					}
				}

				// Only the first line decides the status. Regex.Split always returns at least one
				// element, so index 0 exists even for an empty reply, which takes the "no rule"
				// branch.
				if (WebResponseLines[0] == "OK")
				{
					notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconSuccess.Icon");
					this.TheWebResponse = "OK";
					this.TheWebShortResponse = "OK";
				}
				else if (WebResponseLines[0] == "The remote server returned an error: (404) Not Found.")
				{
					notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconError.Icon");
					this.TheWebResponse = "This workstation is not currently being proxied by a MivoLor.\n" +
						" If unable to determine the cause, please contact MivoLor Support for assistance.";
					this.TheWebShortResponse = "Not being proxied.";
				}
				else if (WebResponseLines[0] == "Protocol Error" || WebResponseLines[0] == "")
				{
					notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconError.Icon");
					this.TheWebResponse = "The MivoLor does not contain a rule to process traffic from this machine.";
					this.TheWebShortResponse = "No active filtering rule exists.";
				}
				else if (WebResponseLines[0] == "Domain mismatch")
				{
					notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconError.Icon");
					this.TheWebResponse = "This workstation is not joined to the proper domain.\n" +
						" If unable to determine the cause, please contact MivoLor Support for assistance.";
					this.TheWebShortResponse = "Domain mismatch.";
				}
				else
				{
					notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconError.Icon");
					this.TheWebResponse = "(unhandled) " + WebResponseStr;
					this.TheWebShortResponse = "(unhandled) See About";
				}
			}
			catch (Exception Exception)
			{
				notifyIcon1.Icon = (System.Drawing.Icon)resources.GetObject("IconError.Icon");
				// Only the first line of the exception message is matched against known errors.
				// Any other message is kept whole for the About box.
				String[] errorMessage = new Regex("\n").Split(Exception.Message);
				if (errorMessage[0] == "The remote server returned an error: (404) Not Found.")
				{
					this.TheWebResponse = "This workstation is not currently being proxied by a MivoLor.\n" +
						" If unable to determine the cause, please contact MivoLor Support for assistance.";
					this.TheWebShortResponse = "Not being proxied.";
				}
				else if (errorMessage[0] == "The operation has timed out")
				{
					this.TheWebResponse = "Unable to communicate with the MivoLor.";
					this.TheWebShortResponse = "Unable to contact the MivoLor.";
				}
				else
				{
					this.TheWebResponse = "(exception occured) " + Exception.Message;
					this.TheWebShortResponse = "(exception occured) See About.";
				}
			}

			// This runs after the try/catch, so the logout post is attempted even when the main
			// exchange failed. Its own failure is only written to the console.
			if (dologout)
			{
				try
				{
					Module1.HttpPost("http://my.filterservice.example/proxycom/logout", "");
				}
				catch (Exception Exception)
				{
					System.Console.WriteLine(Exception.Message);
				}
			}
		}

		/// <summary>
		/// Starts the download and returns at once. The certificate is checked later in
		/// asyncDownloadFileCompleted, on whatever thread WebClient raises its event.
		/// </summary>
		private void DownloadCIPACert()
		{
			WebClient Client;
			string URI;
			string TempPath;

			TempPath = System.IO.Path.GetTempPath();

			URI = "http://my.filterservice.example/client/mivolor-rootca.crt";

			Client = new WebClient();
			Client.Credentials = CredentialCache.DefaultCredentials;
			Client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
			try
			{
				Client.DownloadFileCompleted += new AsyncCompletedEventHandler(asyncDownloadFileCompleted);
				Client.DownloadFileAsync(new Uri(URI), TempPath + @"\cipafilter-rootca.crt");
			}
			catch (Exception Exception)
			{
				System.Console.WriteLine(Exception.Message);
			}
		}

		private void asyncDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			string TempPath;
			TempPath = System.IO.Path.GetTempPath();
			// Works only on a completed download that left the file in place.
			if (File.Exists(TempPath + @"\cipafilter-rootca.crt") && e.Error == null)
			{
				X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				System.Security.Cryptography.X509Certificates.X509Certificate2 CurCert;
				System.Security.Cryptography.X509Certificates.X509Certificate2 DLCert;
				IEnumerator enumerator;
				bool Found = false;

				try
				{
					store.Open(OpenFlags.ReadWrite);
					DLCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(TempPath + @"\cipafilter-rootca.crt", "", X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
					CurrentThumbPrint = DLCert.Thumbprint;
					// Only root certificates whose issuer name matches this string are compared
					// with the downloaded one by thumbprint.
					enumerator = store.Certificates.Find(X509FindType.FindByIssuerName, "MivoLor Real-Time SSL Filtering", false).GetEnumerator();
					while (enumerator.MoveNext())
					{
						CurCert = (System.Security.Cryptography.X509Certificates.X509Certificate2)enumerator.Current;
						if (CurrentThumbPrint != CurCert.Thumbprint)
						{
							// Module1.MsgBoxActive is shared with code outside this form. It is
							// raised while a prompt is open.
							Module1.MsgBoxActive = true;
							// The only button is OK. ServiceNotification shows the box on the
							// active desktop even though this form is hidden.
							if (DialogResult.OK == MessageBox.Show("MivoLor has detected an invalid filtering certificate.\r You will now be prompted to remove the certificate.", "MivoLor Invalid Certificate Removal", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification))
							{
								try
								{
									Module1.MsgBoxActive = false;
									store.Remove(CurCert);
								}
								catch (Exception Exception)
								{
									Module1.MsgBoxActive = false;
									System.Console.WriteLine(Exception.Message);
								}
							}
							Module1.MsgBoxActive = false;
						}
						else
						{
							// A match leaves MsgBoxActive raised and sets Found. Either one keeps
							// the install prompt below from showing.
							Module1.MsgBoxActive = true;
							Found = true;
						}
						// Releases the enumerated certificate's resources before the next one is
						// read.
						CurCert.Reset();
					}

					// The downloaded certificate is offered for install only when no matching
					// thumbprint was found and no other prompt holds the flag.
					if (!Module1.MsgBoxActive && !Found)
					{
						Module1.MsgBoxActive = true;
						if (DialogResult.OK == MessageBox.Show("MivoLor has detected a missing filtering certificate.\r You will now be prompted to install the certificate.\r Failure to accept may result in issues accessing websites.", "MivoLor RealTime SLL Certificate Install", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification))
						{
							try
							{
								store.Add(DLCert);
								Module1.MsgBoxActive = false;
							}
							catch (Exception Exception)
							{
								Module1.MsgBoxActive = false;
								System.Console.WriteLine(Exception.Message);
							}
						}
						Module1.MsgBoxActive = false;
					}
				}
				catch (Exception Exception)
				{
					System.Console.WriteLine(Exception.Message);
				}
				finally
				{
					// The store is closed even when loading, removing or adding a certificate
					// throws.
					store.Close();
				}
			}
		}

		private void notifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}
	}
}
