/*
 * Starts the logon service once on a loopback port the system picks, and checks CloneSid and
 * GetLaunchFormsJS against it. Params gives each test a fresh set of logon values aimed at that
 * server, so a test can change one key without touching the others.
 */
namespace Brironix.UISigma.Tests {
	using Brironix.UISigma.Behaviour;
	using Brironix.UISigma.Layout;
	using System.Collections.Specialized;
	using System.Net;
	using System.Net.Sockets;
	using Xunit;

	/// <summary>
	/// CloneSid and GetLaunchFormsJS against the logon stand-in on a free loopback port.
	/// </summary>
	public class LogonTests : FormPage {
		/// <summary>
		/// A static initialiser runs once per class, so every test talks to the same running
		/// service.
		/// </summary>
		private static string m_strSvr = StartLogon();

		private static string StartLogon() {
			// Binding port zero lets the system choose a free port; the listener stops at once so
			// the service can bind that port itself.
			TcpListener objFree = new TcpListener(IPAddress.Loopback, 0);
			objFree.Start();
			int intPort = ((IPEndPoint)objFree.LocalEndpoint).Port;
			objFree.Stop();
			Brironix.UISigma.LogonService.Program.Start(intPort);
			return "http://127.0.0.1:" + intPort;
		}

		private static NameValueCollection Params() {
			NameValueCollection colParams = new NameValueCollection();
			colParams["sid"] = "old";
			colParams["usr"] = "anna";
			colParams["pwd"] = "secret";
			colParams["cid"] = "1";
			colParams["year"] = "2026";
			colParams["ccode"] = "C1";
			colParams["svr"] = m_strSvr;
			return colParams;
		}

		[Fact]
		public void CloneSidLogsOnAgain() {
			// A successful logon returns a new 32-character sid, different on each call, in place
			// of the one passed in.
			string strSid = CloneSid(Params());
			Assert.Equal(32, strSid.Length);
			Assert.NotEqual(strSid, CloneSid(Params()));
		}

		/// <summary>
		/// With no server, no password, or a server where nothing listens, CloneSid returns the sid
		/// it was given.
		/// </summary>
		[Theory]
		[InlineData("svr", null)]
		[InlineData("pwd", null)]
		[InlineData("svr", "http://127.0.0.1:1/")]
		public void CloneSidKeepsTheOldSid(string strKey, string strValue) {
			NameValueCollection colParams = Params();
			colParams[strKey] = strValue;
			Assert.Equal("old", CloneSid(colParams));
		}

		[Fact]
		public void LaunchFormsScript() {
			LaunchForm objModal = new LaunchForm();
			objModal.ID = "lf1";
			objModal.Module = "SD";
			objModal.Name = "Customer";
			objModal.Modal = true;
			objModal.Inputs["year"] = "2025";
			objModal.Inputs["mode"] = "edit";
			LaunchForm objOpen = new LaunchForm();
			objOpen.ID = "lf2";
			objOpen.Module = "SD";
			objOpen.Name = "Order";
			objOpen.ProcessOnCancel = true;
			m_lstLaunchForms.Add(objModal);
			m_lstLaunchForms.Add(objOpen);
			string strJS = GetLaunchFormsJS(Params(), "host", "sess");
			string strSvr = System.Web.HttpUtility.UrlEncode(m_strSvr);
			// The second form's script follows the modal one, so this index splits the output in
			// two; a positive index also shows the modal part comes first.
			int intOpen = strJS.IndexOf("window.getByID('__LaunchedForms').value += '|lf2';");
			Assert.True(intOpen > 0);
			string strModal = strJS.Substring(0, intOpen);
			// The modal form keeps the old sid, and its own inputs override the logon values in
			// its URL.
			Assert.StartsWith("window.getByID('__LaunchedForms').value += '|lf1';retVal = window.showModalDialog(\"http://host/WebDS/(S(sess))/ScaPgm.aspx?pgm=ScaLSDCustomerWeb&svr="
				+ strSvr + "&sid=old&year=2025&ccode=C1&shakingPeriod=5&mode=edit\", \"\", \"resizable:1;\");\n", strModal);
			Assert.Contains("window.getByID('__SubmitLFID').value = 'lf1';", strModal);
			Assert.Contains("iQuery = getByID('txtQuery');", strModal);
			Assert.EndsWith("ActionsBeforeSubmit();\ndocument.forms[0].submit();\nreturn true;", strModal);

			string strOpen = strJS.Substring(intOpen);
			// The form opened in a new window gets a freshly cloned 32-hex-digit sid, the logon
			// year and notifyOnUnload; dots in the encoded server are escaped for the regular
			// expression.
			Assert.Matches("^window.getByID\\('__LaunchedForms'\\).value \\+= '\\|lf2';window.open\\(\"http://host/WebDS/\\(S\\(sess\\)\\)/ScaPgm.aspx\\?pgm=ScaLSDOrderWeb&svr="
				+ strSvr.Replace(".", "\\.") + "&sid=[0-9a-f]{32}&year=2026&ccode=C1&notifyOnUnload=1&shakingPeriod=5\",\"_blank\"\\);$", strOpen);
		}
	}
}
