/*
 * Drives the splashscreen tray form against an in-process Appliance, with the process-wide default
 * proxy pointing at it. Tests run one at a time because the proxy, Console output and the
 * certificate store are shared. xUnit builds a new instance for each test, so each test gets its
 * own appliance, port and form. The constructor stops the form's timer, and Tick calls the private
 * handler through reflection and pumps messages until the background authentication ends.
 * Assertions read private fields, the appliance's Sessions, the tray icon's colour and the request
 * log.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using MivoLor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace jalnoren
{
	/// <summary>
	/// The tray form's jobs against the MivoLor stand-in, which the system proxy points at.
	/// </summary>
	public class splashscreenTests : IDisposable
	{
		private Appliance TheAppliance = new Appliance();
		/// <summary>
		/// The Appliance writes each request and each decrypted message to Console, which the
		/// constructor redirects here. Tests search this log for fields such as
		/// command=refresh&amp;.
		/// </summary>
		private StringWriter Log = new StringWriter();
		private splashscreen TheForm = new splashscreen();
		private ComponentResourceManager resources = new ComponentResourceManager(typeof(splashscreen));
		private int Port;

		public splashscreenTests()
		{
			Port = FreePort();
			TheAppliance.Start(Port);
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port + "/");
			Console.SetOut(Log);
			TheForm.Show();
			// Show starts the timer. Turning it off makes Tick the only way authentication runs,
			// so a real tick cannot race a test.
			Assert.True(TheForm.timer1.Enabled);
			TheForm.timer1.Enabled = false;
		}

		public void Dispose()
		{
			TheForm.Dispose();
			TheAppliance.Stop();
		}

		private static int FreePort()
		{
			System.Net.Sockets.TcpListener Free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			Free.Start();
			int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
			Free.Stop();
			return Port;
		}

		private object Get(string Name)
		{
			return typeof(splashscreen).GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TheForm);
		}

		private bool SignedIn
		{
			// The Appliance keys sessions by caller address, and requests reach it through the
			// proxy on 127.0.0.1.
			get { return TheAppliance.Sessions.ContainsKey("127.0.0.1"); }
		}

		// Keeps the form's messages going until Done holds, for ten seconds at most.
		private void Until(Func<bool> Done)
		{
			// Up to 1000 rounds of 10 ms. On time-out it returns quietly and the next assertion
			// reports the failure.
			for (int i = 0; i < 1000 && !Done(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		// One tick of the form's timer, with its background authentication run to the end.
		private void Tick()
		{
			typeof(splashscreen).GetMethod("timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TheForm, new object[] { null, EventArgs.Empty });
			// The worker's completion comes back through this thread's message queue, so IsBusy
			// clears only while Until pumps messages.
			Until(() => !((BackgroundWorker)Get("backgroundWorker1")).IsBusy);
		}

		// The next tick authenticates again.
		private void ReAuthenticateNow()
		{
			// The field holds seconds since 1970 as a uint, and one second in the past makes the
			// next tick due to authenticate.
			typeof(splashscreen).GetField("ReAuthenticate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TheForm, (uint)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds - 1);
			Tick();
		}

		private Color TrayColour(string Resource)
		{
			Icon Shown = Resource == null ? ((NotifyIcon)Get("notifyIcon1")).Icon : (Icon)resources.GetObject(Resource);
			return Shown.ToBitmap().GetPixel(8, 8);
		}

		// Presses the button of the next MessageBox, on the thread that shows it.
		private void Answer(string Button)
		{
			// A Windows Forms timer ticks on this thread even inside a modal box's message loop.
			// That is why Answer is called before the click that opens the box.
			Timer Press = new Timer();
			Press.Interval = 100;
			Press.Tick += delegate
			{
				foreach (Form Open in Application.OpenForms)
				{
					foreach (Control Control in Open.Controls)
					{
						if (Open.GetType().Name == "MessageBoxForm" && Control.Text == Button)
						{
							// Stopped first so a later tick cannot press a second box. If no box
							// appears, it keeps polling every 100 ms.
							Press.Stop();
							Open.BeginInvoke((MethodInvoker)((Button)Control).PerformClick);
							return;
						}
					}
				}
			};
			Press.Start();
		}

		private string AboutStatus()
		{
			((ToolStripMenuItem)Get("aboutToolStripMenuItem")).PerformClick();
			about TheAbout = (about)Application.OpenForms[Application.OpenForms.Count - 1];
			TheAbout.Close();
			return TheAbout.lblErrorMsgTxt.Text;
		}

		[Fact]
		public void FirstTickLogsIn()
		{
			Tick();
			Assert.Equal("OK", Get("TheWebResponse"));
			Assert.Equal(TrayColour("IconSuccess.Icon"), TrayColour(null));
			Assert.Equal(Module1.GetUsername(), TheAppliance.Sessions["127.0.0.1"][0]);
		}

		[Fact]
		public void LogsInByTimestampWithoutChallenge()
		{
			// The Appliance then returns an empty challenge, and the client is expected to send a
			// timestamp field instead.
			TheAppliance.NoChallenge = true;
			Tick();
			Assert.Contains("&timestamp=", Log.ToString());
			Assert.Equal("OK", Get("TheWebResponse"));
			Assert.True(SignedIn);
		}

		[Fact]
		public void RefreshesAndLogsInAgainWhenRefused()
		{
			Tick();
			ReAuthenticateNow();
			Assert.Contains("command=refresh&", Log.ToString());
			Assert.Equal("OK", Get("TheWebResponse"));
			Assert.True(SignedIn);

			// Without a session, the Appliance answers the refresh with "Protocol Error". The
			// client should report the missing rule, show the error icon and log in anew on the
			// next due tick.
			TheAppliance.Sessions.Clear();
			ReAuthenticateNow();
			Assert.Equal("The MivoLor does not contain a rule to process traffic from this machine.", Get("TheWebResponse"));
			Assert.Equal(TrayColour("IconError.Icon"), TrayColour(null));
			ReAuthenticateNow();
			Assert.Equal("OK", Get("TheWebResponse"));
			Assert.True(SignedIn);
		}

		[Fact]
		public void ChangedProxyLogsOutAndInAgain()
		{
			Tick();
			int Before = Log.ToString().Length;
			// This is the same Appliance under another host name, so the reported proxy string
			// changes and a logout must come before the new login.
			WebRequest.DefaultWebProxy = new WebProxy("http://localhost:" + Port + "/");
			Tick();
			string Sent = Log.ToString().Substring(Before);
			Assert.InRange(Sent.IndexOf("command=logout&"), 0, Sent.IndexOf("command=login&"));
			Assert.Equal("OK", Get("TheWebResponse"));
			Assert.True(SignedIn);
		}

		[Fact]
		public void ExitAsksThenLogsOut()
		{
			Tick();
			ToolStripMenuItem Exit = (ToolStripMenuItem)Get("exitToolStripMenuItem");
			// Cancel leaves the form and the session in place. OK then closes the form and logs
			// out.
			Answer("Cancel");
			Exit.PerformClick();
			Assert.False(TheForm.IsDisposed);
			Assert.True(SignedIn);
			Answer("OK");
			Exit.PerformClick();
			Assert.True(TheForm.IsDisposed);
			Assert.False(SignedIn);
		}

		[Fact]
		public void HideTrayDirectives()
		{
			TheAppliance.HideTray = true;
			Tick();
			Assert.False(((NotifyIcon)Get("notifyIcon1")).Visible);
			TheAppliance.HideTray = false;
			ReAuthenticateNow();
			Assert.True(((NotifyIcon)Get("notifyIcon1")).Visible);
		}

		[Theory]
		[InlineData("domain", "This workstation is not joined to the proper domain.\n If unable to determine the cause, please contact MivoLor Support for assistance.")]
		[InlineData("404", "This workstation is not currently being proxied by a MivoLor.\n If unable to determine the cause, please contact MivoLor Support for assistance.")]
		[InlineData("unreachable", "(exception occured) ")]
		public void ErrorAnswersShowInAbout(string Answer, string Status)
		{
			HttpListener NotAppliance = new HttpListener();
			int OtherPort = FreePort();
			// "domain" makes the Appliance reject any username whose domain part is not OTHER. The
			// other two cases send the tick to a free port, where either a listener answers one
			// request with 404 or nothing listens.
			if (Answer == "domain")
			{
				TheAppliance.Domain = "OTHER";
			}
			else
			{
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + OtherPort + "/");
			}
			if (Answer == "404")
			{
				NotAppliance.Prefixes.Add("http://*:" + OtherPort + "/");
				NotAppliance.Start();
				NotAppliance.BeginGetContext(Result =>
				{
					HttpListenerContext Context = NotAppliance.EndGetContext(Result);
					Context.Response.StatusCode = 404;
					Context.Response.Close();
				}, null);
			}
			Tick();
			NotAppliance.Close();
			Assert.StartsWith(Status, AboutStatus());
			Assert.Equal(TrayColour("IconError.Icon"), TrayColour(null));

			TheAppliance.Domain = null;
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port + "/");
			ReAuthenticateNow();
			Assert.Equal("OK", AboutStatus());
		}

		// Thumbprints of the filtering certificates in the CurrentUser Root store.
		private static string Installed()
		{
			X509Store Store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
			Store.Open(OpenFlags.ReadOnly);
			string Thumbprints = "";
			foreach (X509Certificate2 Cert in Store.Certificates.Find(X509FindType.FindByIssuerName, "MivoLor Real-Time SSL Filtering", false))
			{
				Thumbprints = Thumbprints + Cert.Thumbprint + " ";
			}
			Store.Close();
			return Thumbprints;
		}

		[Fact]
		public void ReplacesAndInstallsTheCertificate()
		{
			X509Store Store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
			Store.Open(OpenFlags.ReadWrite);
			X509Certificate2Collection Found = Store.Certificates.Find(X509FindType.FindByIssuerName, "MivoLor Real-Time SSL Filtering", false);
			X509Certificate2 Other = new X509Certificate2("other-rootca.crt");
			X509Certificate2 Appliances = new X509Certificate2(new BinaryReader(typeof(Appliance).Assembly.GetManifestResourceStream("mivolor-rootca.crt")).ReadBytes(65536));
			try
			{
				Store.RemoveRange(Found);
				Store.Add(Other);
				TheAppliance.SslCert = true;
				// The first OK is queued before the tick. The second is queued only after the old
				// certificate has left the store, and then the test waits for a certificate to
				// appear.
				Answer("OK");
				Tick();
				Until(() => !Installed().Contains(Other.Thumbprint));
				Answer("OK");
				Until(() => Installed() != "");
				Assert.Equal(Appliances.Thumbprint + " ", Installed());

				// With the right certificate already installed, another re-authentication should
				// set MsgBoxActive without opening any box or changing the store.
				ReAuthenticateNow();
				Until(() => Module1.MsgBoxActive);
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), Open => Open.GetType().Name == "MessageBoxForm");
				Assert.Equal(Appliances.Thumbprint + " ", Installed());
			}
			finally
			{
				// Runs even after a failed assertion: clears the flag and swaps any filtering
				// certificates back for those found at the start.
				Module1.MsgBoxActive = false;
				Store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				Store.Open(OpenFlags.ReadWrite);
				Store.RemoveRange(Store.Certificates.Find(X509FindType.FindByIssuerName, "MivoLor Real-Time SSL Filtering", false));
				Store.AddRange(Found);
				Store.Close();
			}
		}
	}
}
