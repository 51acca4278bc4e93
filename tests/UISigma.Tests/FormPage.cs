namespace Brironix.UISigma.Tests {
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Web;
	using System.Web.Hosting;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	/// <summary>
	/// A request for Form.aspx with these headers, as the host hands it on.
	/// </summary>
	public class WorkerRequest : SimpleWorkerRequest {
		private NameValueCollection m_colHeaders;

		public WorkerRequest(string strQuery, TextWriter objWriter, NameValueCollection colHeaders) : base("/", Path.GetTempPath(), "Form.aspx", strQuery, objWriter) {
			m_colHeaders = colHeaders;
		}

		public override string GetKnownRequestHeader(int index) {
			return m_colHeaders[GetKnownRequestHeaderName(index)];
		}
	}

	/// <summary>
	/// A form as a generated page builds it: the fields Page reads, in an HtmlForm. Run serves it
	/// to a request made here, as the ASP.NET host would. Tests that act as the form derive from it.
	/// </summary>
	public class FormPage : Brironix.UISigma.Layout.Page {
		public HtmlForm frmMain = new HtmlForm();
		public Action OnLoaded;
		public string Output;
		public NameValueCollection Headers = new NameValueCollection();

		public FormPage() {
			frmMain.ID = "frmMain";
			txt__SubmitControlID__ = Add(new TextBox(), "txt__SubmitControlID__");
			txt__SearchButtonID__ = Add(new TextBox(), "txt__SearchButtonID__");
			txt__AdvSearch__ = Add(new TextBox(), "txt__AdvSearch__");
			txtQuery = Add(new TextBox(), "txtQuery");
			txtGenericEventsData = Add(new HtmlInputHidden(), "txtGenericEventsData");
			Add(new TextBox(), "txtError");
			Add(new HtmlInputHidden(), "txtClientDataStorage");
			Add(new HtmlInputHidden(), "__InitiallyCollapsed");
			outParametersPlaceHolder = Add(new PlaceHolder(), "outParametersPlaceHolder");
		}

		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			// A request made here carries no event validation field.
			EnableEventValidation = false;
			Controls.Add(frmMain);
		}

		public T Add<T>(T ctrl, string strID) where T : Control {
			ctrl.ID = strID;
			frmMain.Controls.Add(ctrl);
			return ctrl;
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (OnLoaded != null)
				OnLoaded();
		}

		// The form reads the browser from HttpContext.Current, set only meanwhile, so that
		// the configuration is read from the test host.
		protected override void OnPreRenderComplete(EventArgs e) {
			HttpContext.Current = Context;
			base.OnPreRenderComplete(e);
			HttpContext.Current = null;
		}

		/// <summary>
		/// Serves the form to a GET request with this query; "__EVENTTARGET=&amp;..." makes it a
		/// postback of those fields.
		/// </summary>
		public FormPage Run(string strQuery) {
			StringWriter objWriter = new StringWriter();
			HttpContext objContext = new HttpContext(new WorkerRequest(strQuery, objWriter, Headers));
			SessionStateUtility.AddHttpSessionStateToContext(objContext, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			ProcessRequest(objContext);
			objContext.Response.Flush();
			Output = objWriter.ToString();
			return this;
		}
	}
}
