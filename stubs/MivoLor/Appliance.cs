// Stand-in for the MivoLor filtering appliance, which can't be had here: it answers the
// client's requests to http://my.filterservice.example/ when the client's system proxy points at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace MivoLor
{
	/// <summary>
	/// The appliance's side of the client's login, refresh and logout exchange.
	/// </summary>
	public class Appliance
	{
		public bool NoChallenge;
		public bool HideTray;
		public bool SslCert;
		public string Domain;
		// Signed-in sessions by the caller's address: username and machine.
		public Dictionary<string, string[]> Sessions = new Dictionary<string, string[]>();
		private Dictionary<string, DateTime> Challenges = new Dictionary<string, DateTime>();
		private HttpListener Listener = new HttpListener();

		// Pre-shared key of the clients (AES-256).
		private static readonly byte[] PreSharedKey = Encoding.ASCII.GetBytes("jalnoren-MivoLor-client-tools-ky");

		public static void Main(string[] args)
		{
			Appliance TheAppliance = new Appliance();
			int Port = 8080;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--nochallenge":
						TheAppliance.NoChallenge = true;
						break;
					case "--hidetray":
						TheAppliance.HideTray = true;
						break;
					case "--sslcert":
						TheAppliance.SslCert = true;
						break;
					case "--domain":
						TheAppliance.Domain = args[++i];
						break;
					case "--port":
						Port = int.Parse(args[++i]);
						break;
				}
			}
			TheAppliance.Start(Port);
			Console.WriteLine("MivoLor stand-in listening on port " + Port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int Port)
		{
			Listener.Prefixes.Add("http://*:" + Port + "/");
			Listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			Listener.Close();
		}

		private void Serve()
		{
			while (Listener.IsListening)
			{
				HttpListenerContext Context;
				try
				{
					Context = Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				string Path = Context.Request.Url.AbsolutePath;
				string Body = new StreamReader(Context.Request.InputStream).ReadToEnd();
				byte[] Answer;
				if (Path == "/client/clienttools.php" && Context.Request.HttpMethod == "POST")
				{
					Answer = Encoding.UTF8.GetBytes(ClientTools(Fields(Body), Context.Request.RemoteEndPoint.Address.ToString()));
				}
				else if (Path == "/client/mivolor-rootca.crt")
				{
					Answer = new BinaryReader(typeof(Appliance).Assembly.GetManifestResourceStream("mivolor-rootca.crt")).ReadBytes(65536);
				}
				else if (Path == "/proxycom/logout")
				{
					Answer = new byte[0];
				}
				else
				{
					Answer = new byte[0];
					Context.Response.StatusCode = 404;
				}
				Console.WriteLine(Context.Request.HttpMethod + " " + Context.Request.Url + " " + Body + " -> " + Context.Response.StatusCode + " " + Encoding.UTF8.GetString(Answer).Replace("\n", "|"));
				Context.Response.OutputStream.Write(Answer, 0, Answer.Length);
				Context.Response.Close();
			}
		}

		private string ClientTools(Dictionary<string, string> Request, string Address)
		{
			if (Request.ContainsKey("request"))
			{
				if (Request["request"] == "time")
				{
					return UnixTime().ToString();
				}
				if (NoChallenge)
				{
					return "";
				}
				string Challenge = Guid.NewGuid().ToString("N");
				Challenges[Challenge] = DateTime.UtcNow;
				return Challenge;
			}

			string PlainText;
			try
			{
				RijndaelManaged aesEncryption = new RijndaelManaged();
				aesEncryption.Key = PreSharedKey;
				aesEncryption.IV = Request.ContainsKey("iv") ? Convert.FromBase64String(Request["iv"]) : new byte[16];
				byte[] CipherText = Convert.FromBase64String(Request["message"]);
				PlainText = Encoding.UTF8.GetString(aesEncryption.CreateDecryptor().TransformFinalBlock(CipherText, 0, CipherText.Length));
			}
			catch (Exception)
			{
				return "Protocol Error";
			}
			Console.WriteLine("  message from " + Address + ": " + PlainText);
			Dictionary<string, string> Message = Fields(PlainText);

			string Username = Message.ContainsKey("username") ? Message["username"] : "";
			DateTime Given;
			if (Message.ContainsKey("challenge") ? !Challenges.TryGetValue(Message["challenge"], out Given) || DateTime.UtcNow - Given > TimeSpan.FromMinutes(5)
				: !Message.ContainsKey("timestamp") || Math.Abs(UnixTime() - long.Parse(Message["timestamp"])) > 300)
			{
				return "Protocol Error";
			}
			if (Domain != null && Domain != (Username.Contains("\\") ? Username.Substring(0, Username.IndexOf('\\')) : ""))
			{
				return "Domain mismatch";
			}
			switch (Message.ContainsKey("command") ? Message["command"] : "")
			{
				case "login":
					Sessions[Address] = new string[] { Username, Message["machine"] };
					break;
				case "refresh":
					if (!Sessions.ContainsKey(Address))
					{
						return "Protocol Error";
					}
					Sessions[Address] = new string[] { Username, Message["machine"] };
					break;
				case "logout":
					Sessions.Remove(Address);
					break;
				default:
					return "Protocol Error";
			}
			return "OK\nhidetray=" + (HideTray ? "true" : "false") + (SslCert ? "\nsslcert=true" : "");
		}

		private static long UnixTime()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		}

		private static Dictionary<string, string> Fields(string Text)
		{
			Dictionary<string, string> Result = new Dictionary<string, string>();
			foreach (string Field in Text.Split('&'))
			{
				int i = Field.IndexOf('=');
				if (i > 0)
				{
					Result[Field.Substring(0, i)] = Uri.UnescapeDataString(Field.Substring(i + 1));
				}
			}
			return Result;
		}
	}
}
