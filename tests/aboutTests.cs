/*
 * Builds the about form twice and checks its labels against values read straight from the
 * environment. The process-wide default proxy is set first to a WebProxy with no address, shown as
 * "None", and then to a local address, shown as that URI.
 */
using System;
using System.Net;
using Xunit;

namespace jalnoren
{
	/// <summary>
	/// The About window's system information.
	/// </summary>
	public class aboutTests
	{
		[Fact]
		public void ShowsThisWorkstation()
		{
			WebRequest.DefaultWebProxy = new WebProxy();
			Assert.Equal("System Proxy:  None", new about().lblProxy.Text);

			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:3128/");
			about TheAbout = new about();
			Assert.Equal("System Proxy:  http://127.0.0.1:3128/", TheAbout.lblProxy.Text);
			Assert.Equal("Identity:  " + System.Security.Principal.WindowsIdentity.GetCurrent().Name, TheAbout.lblIdentityTxt.Text);
			Assert.Equal("User:  " + Environment.UserName, TheAbout.lblUser.Text);
			Assert.Equal("Domain:  " + Environment.UserDomainName, TheAbout.lblDomain.Text);
			// After the machine name come one or more dotted IPv4 addresses, joined by ", ".
			Assert.Matches("^Machine:  " + Environment.MachineName + @" \(\d+\.\d+\.\d+\.\d+(, \d+\.\d+\.\d+\.\d+)*\)$", TheAbout.lblMachineTxt.Text);
			Assert.StartsWith(Environment.OSVersion + " / ", TheAbout.lblOSInfoTxt.Text);
			TheAbout.Dispose();
		}
	}
}
