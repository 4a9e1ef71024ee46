/*
 * Static helpers for a Windows Forms client. Main runs the splashscreen form for the life of the
 * program. The other methods return the workstation's identity, its IPv4 addresses and its system
 * proxy as strings, send a form-encoded POST and return the reply text, and encrypt a message to
 * Base64 AES-256-CBC under a key built into the program. Only MsgBoxActive is shared, and nothing
 * in this file writes it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Cryptography;

namespace jalnoren
{
	/// <summary>
	/// Shared helpers of the client: identity, addresses, proxy, web requests and message encryption.
	/// </summary>
	public static class Module1
	{
		/// <summary>
		/// The tests wait for this to turn true and then reset it to false themselves.
		/// </summary>
		public static bool MsgBoxActive;

		// Pre-shared key of the MivoLor (AES-256).
		private static readonly byte[] PreSharedKey = Encoding.ASCII.GetBytes("jalnoren-MivoLor-client-tools-ky");

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new splashscreen());
		}

		public static string GetUsername()
		{
			return WindowsIdentity.GetCurrent().Name;
		}

		public static string GetLocalUser()
		{
			return Environment.UserName;
		}

		public static string GetLocalDomain()
		{
			return Environment.UserDomainName;
		}

		public static string GetIPAddress()
		{
			string Addresses = "";
			foreach (IPAddress Address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if (Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					Addresses = Addresses + (Addresses == "" ? "" : ", ") + Address.ToString();
				}
			}
			return " (" + Addresses + ")";
		}

		public static string GetProxySettings()
		{
			Uri Destination = new Uri("http://my.filterservice.example/");
			IWebProxy Proxy = WebRequest.DefaultWebProxy;
			// A WebProxy with no address bypasses every destination, so it reports "None".
			if (Proxy == null || Proxy.IsBypassed(Destination))
			{
				return "None";
			}
			return Proxy.GetProxy(Destination).ToString();
		}

		public static string HttpPost(string URI, string Parameters)
		{
			// ASCII turns any non-ASCII character into '?', so Parameters must already be
			// URL-escaped.
			byte[] Bytes = Encoding.ASCII.GetBytes(Parameters);
			WebRequest Request = WebRequest.Create(URI);
			Request.ContentType = "application/x-www-form-urlencoded";
			Request.Method = "POST";
			Request.ContentLength = Bytes.Length;
			using (Stream RequestStream = Request.GetRequestStream())
			{
				RequestStream.Write(Bytes, 0, Bytes.Length);
			}
			// GetResponse throws a WebException for a failure status such as 404 instead of
			// returning a body.
			using (WebResponse Response = Request.GetResponse())
			using (StreamReader Reader = new StreamReader(Response.GetResponseStream()))
			{
				return Reader.ReadToEnd();
			}
		}

		public static string EncryptMessage(string Message, byte[] iv)
		{
			RijndaelManaged aesEncryption = new RijndaelManaged();
			aesEncryption.BlockSize = 128;
			aesEncryption.KeySize = 256;
			aesEncryption.Mode = CipherMode.CBC;
			aesEncryption.Padding = PaddingMode.PKCS7;
			aesEncryption.Key = PreSharedKey;
			aesEncryption.IV = iv ?? new byte[16];
			byte[] PlainText = Encoding.UTF8.GetBytes(Message);
			// PKCS7 always pads: a 20-byte message becomes 32 bytes of ciphertext, which is 44
			// Base64 characters.
			return Convert.ToBase64String(aesEncryption.CreateEncryptor().TransformFinalBlock(PlainText, 0, PlainText.Length));
		}
	}
}
