// Stand-in for the ERP's logon web service, which can't be had here: the company logon that
// Page.CloneSid posts to <svr>scawww.dll?func=31. It listens on 127.0.0.1 at the port it is
// given and answers each DoCompanyLogonRequest with a new sid, whatever the credentials.
namespace Brironix.UISigma.LogonService {
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Xml;

	public class Program {
		private const string SOAPENV = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string SCA = "urn:syrarel-com:wsdl-soap-doc-literal";

		public static void Main(string[] args) {
			int intPort = args.Length > 0 ? Convert.ToInt32(args[0]) : 8081;
			Start(intPort);
			Console.WriteLine("Logon stand-in on http://127.0.0.1:" + intPort + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int intPort) {
			HttpListener objListener = new HttpListener();
			objListener.Prefixes.Add("http://127.0.0.1:" + intPort + "/");
			objListener.Start();
			Thread objThread = new Thread(delegate() {
				while (objListener.IsListening) {
					try {
						Answer(objListener.GetContext());
					}
					catch (HttpListenerException) {
					}
					catch (ObjectDisposedException) {
					}
				}
			});
			objThread.IsBackground = true;
			objThread.Start();
			return objListener;
		}

		private static void Answer(HttpListenerContext objContext) {
			string strBody;
			using (StreamReader objReader = new StreamReader(objContext.Request.InputStream, Encoding.UTF8))
				strBody = objReader.ReadToEnd();
			string strAnswer;
			XmlDocument objRequest = new XmlDocument();
			objRequest.XmlResolver = null;
			try {
				objRequest.LoadXml(strBody);
			}
			catch (XmlException) {
				objRequest = null;
			}
			if (objContext.Request.Url.AbsolutePath.EndsWith("/scawww.dll") && objContext.Request.QueryString["func"] == "31"
				&& objRequest != null && objRequest.GetElementsByTagName("DoCompanyLogonRequest", SCA).Count == 1) {
				strAnswer = "<sca:DoCompanyLogonResponse xmlns:sca='" + SCA + "'><sca:sid>" + Guid.NewGuid().ToString("N") + "</sca:sid></sca:DoCompanyLogonResponse>";
			}
			else {
				objContext.Response.StatusCode = 500;
				strAnswer = "<soapenv:Fault><faultcode>soapenv:Client</faultcode><faultstring>No company logon</faultstring></soapenv:Fault>";
			}
			byte[] arrAnswer = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='UTF-8'?><soapenv:Envelope xmlns:soapenv='" + SOAPENV + "'><soapenv:Body>" + strAnswer + "</soapenv:Body></soapenv:Envelope>");
			objContext.Response.ContentType = "text/xml";
			objContext.Response.ContentLength64 = arrAnswer.Length;
			objContext.Response.OutputStream.Write(arrAnswer, 0, arrAnswer.Length);
			objContext.Response.Close();
		}
	}
}
