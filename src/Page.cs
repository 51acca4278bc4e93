/*
 * Provides the base web page for generated forms: it keeps validation indicator state, error text,
 * a pipe-delimited client storage field, and helpers that find whether a named control sits inside
 * a DataGrid so values come from bound DataTable columns or by reflection on page controls.
 * Request parameters are built from the query string, plus logon data taken from COM session
 * objects looked up by sid. CloneSid can swap credentials for a fresh sid through a SOAP POST, and
 * GetLaunchFormsJS writes script that opens child forms. The constructor decides on gzip from an
 * app setting, and Page_Init applies it per request. SetError reads the validating-control stack,
 * which the constructor seeds with null so Peek yields null when nothing is pushed.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Web;
using System.Web.UI;    
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using ScaWebTrack;
using System.Runtime.InteropServices;
using ScaRTL2;
using System.Data;
using System.IO.Compression;
using System.Drawing;
using System.Configuration;
using System.Reflection;
using System.Security;
using System.Threading;
using Brironix.UISigma.Behaviour;



namespace Brironix.UISigma.Layout
{
    /// <summary>
    /// Acts as the web flavour of the layout container: IsWebForm answers true, IsWinForm false,
    /// and ScaStartAction forwards to the virtual StartAction, which returns false unless
    /// overridden.
    /// </summary>
    public class Page : System.Web.UI.Page, ILayoutContainer
	{
		protected TextBox txtQuery;

        /// <summary>
        /// Records which grid shows a binder's items. SetBindersPosition reads this map to decide
        /// whether a row just past the binder's items needs the grid's Append row validated. A
        /// later call for the same binder replaces the earlier grid name.
        /// </summary>
        public void SetBinderGrid(string binderName, string gridName)
        {
            _binderGrid[binderName] = gridName;
        }

        /// <summary>
        /// Returns null for a binder that was never registered, which SetBindersPosition treats as
        /// a binder with no grid.
        /// </summary>
        public string GetBinderGrid(string binderName)
        {
            return (string)_binderGrid[binderName];
        }

        /// <summary>
        /// Forms queued for launch; GetLaunchFormsJS casts each entry to LaunchForm and emits one
        /// script fragment per entry, in list order.
        /// </summary>
        protected IList					m_lstLaunchForms	= new ArrayList();

        /// <summary>
        /// Starts null; SetError appends to it, so null and "" differ: null means nothing was
        /// reported, "" means the error was reset.
        /// </summary>
        private string						error_description_	= null;
		/// <summary>
		/// Caches the merged parameter set built on the first QueryString call; later calls return
		/// this cache and ignore the request they are given.
		/// </summary>
		private NameValueCollection			values_;
		
		public string ErrorDescription
		{
			get { return error_description_; }
			set { error_description_ = value; }
		}

		/// <summary>
		/// Posted back holding the ID of a control whose change event must be raised; OnInit
		/// attaches SubmitControlID_TextChanged, which empties it after use.
		/// </summary>
		protected TextBox txt__SubmitControlID__;
		protected TextBox txt__SearchButtonID__;
		/// <summary>
		/// Two-way search channel: incoming text starting with "info" or "filter" drives QueryMode
		/// and QueryFilter, and SetFieldInfo writes a "fields:" list back into it.
		/// </summary>
		protected TextBox txt__AdvSearch__;
		protected HtmlInputHidden txtGenericEventsData;


        /// <summary>
        /// Binder name to grid ID map, filled by SetBinderGrid.
        /// </summary>
        private NameValueCollection   _binderGrid = new NameValueCollection();

        /// <summary>
        /// Stack of controls under validation. The constructor pushes null as its bottom, so
        /// PeekValidatingControl returns null instead of throwing when no control is pushed.
        /// Popping that bottom entry would make later Peek calls throw InvalidOperationException.
        /// </summary>
        private Stack _validatingControls = new Stack();
        /// <summary>
        /// Indicator tooltips keyed by a control's ClientID plus "Valid"; SetError concatenates the
        /// descriptions reported for the same key.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection _indicatorToolTips = new System.Collections.Specialized.NameValueCollection();
        /// <summary>
        /// Indicator colours under the same keys as the tooltips, holding Color.Yellow or
        /// Color.Red.
        /// </summary>
        private System.Collections.Hashtable _indicatorColors = new System.Collections.Hashtable();
        /// <summary>
        /// Rejected TextBox text keyed by the control's ClientID with no suffix, stored when
        /// SetError marks it red. GetValue returns this text in place of the bound value, so the
        /// entry is shown again as typed.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection _invalidValues = new System.Collections.Specialized.NameValueCollection();


        /// <summary>
        /// Made visible by CloseOk.
        /// </summary>
        protected PlaceHolder outParametersPlaceHolder;

        /// <summary>
        /// Returns null on this class; GetValue then finds no DataGridItem for grid controls and
        /// returns "".
        /// </summary>
        protected Object Container
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Yields null when only the constructor's sentinel remains.
        /// </summary>
        protected Control PeekValidatingControl()
        {
            return _validatingControls.Peek() as Control;
        }

        /// <summary>
        /// Pairs with PushValidatingControl; each push needs one pop so the sentinel stays at the
        /// bottom.
        /// </summary>
        protected Control PopValidatingControl()
        {
            return _validatingControls.Pop() as Control;
        }

        protected void PushValidatingControl(Control ctrl)
        {
            _validatingControls.Push(ctrl);
        }

        void ILayoutContainer.LayoutActiveForm()
        {
        }
        
        /// <summary>
        /// Reports at SevLevel.UnexpectedError.
        /// </summary>
        public void SetError(string strDescription)
        {
            this.SetError(strDescription, SevLevel.UnexpectedError);
        }

        /// <summary>
        /// Appends to any existing description, so several messages in one round trip build up: "A"
        /// then "B" gives "AB". A null description leaves existing text as is, because "A" + null
        /// is "A". An empty string replaces the text with "".
        /// </summary>
        public void SetError(string strDescription, SevLevel sevLevel)
        {
            if (strDescription != "" && this.ErrorDescription != null)
                this.ErrorDescription += strDescription;
            else
                this.ErrorDescription = strDescription;
            // When the page has a txtError control, its text mirrors the accumulated description.
            Control t = this.FindControl("txtError");
            if (t != null)
                ((TextBox)t).Text = this.ErrorDescription;

            // Clearing the error also clears every indicator tooltip and colour, so the next
            // validation pass starts with no marked fields.
            if (this.ErrorDescription == null || this.ErrorDescription == "")
            {
                _indicatorToolTips.Clear();
                _indicatorColors.Clear();
            }
        }

        /// <summary>
        /// Builds a ClientID-style key: container "grd_ctl02" and name "txtA" give
        /// "grd_ctl02_txtA"; a null or empty container gives just the name.
        /// </summary>
        private string GetControlClientId(string containerId, string controlName)
        {
            if (containerId == null || containerId == "")
            {
                return controlName;
            }
            else
                return containerId + "_" + controlName;
        }

        /// <summary>
        /// Matches entries written by SetError only when containerId_labelName equals the
        /// validating control's ClientID followed by "Valid". Returns "" when nothing was recorded.
        /// </summary>
        protected string GetIndicatorLabelToolTip(string containerId, string labelName)
        {
            String res = _indicatorToolTips[GetControlClientId(containerId, labelName)];
            return res == null ? "" : res;
        }

        /// <summary>
        /// Returns Color.Empty when no colour was recorded for the key.
        /// </summary>
        protected Color GetIndicatorLabelForeColor(string containerId, string labelName)
        {
            Object res = _indicatorColors[GetControlClientId(containerId, labelName)];
            return res == null ? Color.Empty : (Color)res;
        }

        /// <summary>
        /// The control argument is not read; the indicator goes to whichever control is on top of
        /// the validating stack. Levels at or above Warning mark the key yellow unless it is
        /// already red. Lower levels, or a warning on a red key, mark it red and, for a TextBox,
        /// store its current text in _invalidValues. Descriptions for the same key concatenate.
        /// </summary>
        public void SetError(object control, string description, SevLevel level)
        {
            this.SetError(description, level);
            Control ctrl = PeekValidatingControl();
            if (ctrl != null)
            {
                String key = ctrl.ClientID + "Valid";
                String oldValue = _indicatorToolTips[key];
                if (oldValue == null)
                    _indicatorToolTips[key] = description;
                else
                    _indicatorToolTips[key] = oldValue + description;

                Object oldColor = _indicatorColors[key];
                if (level >= SevLevel.Warning && (oldColor == null || (Color)oldColor != Color.Red))
                    _indicatorColors[key] = Color.Yellow;
                else
                {
                    _indicatorColors[key] = Color.Red;
                    TextBox txt = ctrl as TextBox;
                    if (txt != null)
                        _invalidValues[ctrl.ClientID] = txt.Text;
                }
            }
            // Focus goes to the control on top of the stack; when only the null sentinel is there,
            // the storage field is not touched.
            SetFocusToValidatingControl();
        }

        /// <summary>
        /// True only when the control's ClientID + "Valid" indicator is red. A yellow indicator, no
        /// indicator, or an argument that is not a Control all give false.
        /// </summary>
        public bool IsValueInvalid(object control)
        {
            Control ctrl = control as Control;
            if (ctrl != null)
            {
                Object color = _indicatorColors[ctrl.ClientID + "Valid"];
                if (color != null)
                    return (Color)color == Color.Red;
            }
            return false;
        }

        /// <summary>
        /// Fixed at "PDF".
        /// </summary>
        public string PrintExportFormat
        {
            get
            {
                return "PDF";
            }
        }

        /// <summary>
        /// The monitor is not used; the print object runs directly.
        /// </summary>
        public void Print(PrintMonitor monitor, ScaPrintObject obj)
        {
            obj.Execute();
        }

        /// <summary>
        /// The base class returns null.
        /// </summary>
        public virtual NameValueCollection Params
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the mode by prefix: "info…" gives GetInfo, "filter…" gives SearchFilter, and
        /// anything else, "" included, gives DoQuery.
        /// </summary>
        public GenericQueryMode QueryMode
        {
            get
            {
                string strQuery = this.txt__AdvSearch__.Text;
                if (strQuery.StartsWith("info"))
                    return GenericQueryMode.GetInfo;
                else if (strQuery.StartsWith("filter"))
                    return GenericQueryMode.SearchFilter;
                else
                    return GenericQueryMode.DoQuery;
            }
        }

        /// <summary>
        /// Expects "filter", one separator character, then groups of four pipe-separated parts:
        /// field ID, operator, value, second value. For example, "filter:A|=|x&amp;vr;y|" splits
        /// into ["A","=","x&amp;vr;y",""] and yields one condition A = "x|y" with an empty second
        /// value. Any other text gives an empty filter.
        /// </summary>
        public QueryFilter QueryFilter
        {
            get
            {
                string strQuery = this.txt__AdvSearch__.Text;
                if (strQuery.StartsWith("filter"))
                {
                    QueryFilter objFilter = new QueryFilter();

                    string filter = strQuery.Substring("filter".Length + 1);
                    string[] arrFilter = filter.Split('|');
                    
                    // The bound j + 3 < Length drops a trailing group with fewer than four parts.
                    for (int j=0; j + 3 < arrFilter.Length; j+=4)
                    {
                        SearchCondition objCondition = new SearchCondition();
                        objCondition.FieldID     = arrFilter[j];
                        objCondition.Operator    = arrFilter[j+1];
                        // "&vr;" is decoded before "&amp;", so an encoded "&amp;vr;" becomes a
                        // literal "&vr;" instead of a pipe.
                        objCondition.Value       = arrFilter[j+2].Replace("&vr;","|").Replace("&amp;","&");
                        objCondition.SecondValue = arrFilter[j+3].Replace("&vr;","|").Replace("&amp;","&");
                        objFilter.Add(objCondition);
                    }
                    return objFilter;
                }
                else
                    return new QueryFilter("");
            }
        }

        /// <summary>
        /// Writes "fields:" followed by ID|description|type| for each field, keeping the trailing
        /// pipe. For example, two fields give "fields:F1|Name|String|F2|Date|DateTime|".
        /// </summary>
        public void SetFieldInfo(QueryStructure objQueryStructure)
        {
            string strText = "fields:";
            foreach (QueryFieldDescription field in objQueryStructure)
            {
                strText += field.ID + "|" + field.Description + "|" + field.Type + "|";
            }
            txt__AdvSearch__.Text = strText;
        }

        /// <summary>
        /// Shows the out-parameter placeholder and sets blnTransferOuts.
        /// </summary>
        public void CloseOk()
        {
            outParametersPlaceHolder.Visible = true;
            blnTransferOuts = true;
        }

        /// <summary>
        /// Only sets blnCloseCancel.
        /// </summary>
        public void CloseCancel()
        {
            blnCloseCancel = true;
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public string DumpControlSets()
        {
            return String.Empty;
        }

        /// <summary>
        /// The base class performs no action and returns false.
        /// </summary>
        public virtual bool StartAction(bool NoAction, string sCode, string sMenuParam, int nType, string[] param, string sName, bool bRunInNewSession)
        {
            return false;
        }

        bool ILayoutContainer.ScaStartAction(bool NoAction, string sCode, string sMenuParam, int nType, string[] param, string sName, bool bRunInNewSession)
        {
            return StartAction(NoAction, sCode, sMenuParam, nType, param, sName, bRunInNewSession);
        }

        bool ILayoutContainer.IsWinForm()
        {
            return false;
        }

        bool ILayoutContainer.IsWebForm()
        {
            return true;
        }

		/// <summary>
		/// Doubles backslashes before escaping quotes, so the backslashes added for quotes are not
		/// doubled again. For example, it's "x"\ becomes it\'s \"x\"\\. Null passes through
		/// unchanged.
		/// </summary>
		public static string EscapeJS(string strVal)
		{
            if (strVal == null)
                return null;
            else
    			return strVal.Replace(@"\", @"\\").Replace("\"", "\\\"").Replace("'", @"\'");
		}

        /// <summary>
        /// Hands out the instance created with the page by the parameterless constructor, which
        /// formats in a culture-independent way.
        /// </summary>
        public DateTimeFormatInfo DateTimeInfo
        {
            get
            {
                return m_objDateTimeFormatInfo;
            }
        }

        /// <summary>
        /// Used as the suffix of the session key for RegisterSessionVars and ClearSessionVars;
        /// while it is null, that key is just "colSessionVars".
        /// </summary>
        protected string FormName
		{
			get
			{
				return FormName_;
			}
			set
			{
				FormName_ = value;
			}
		}

        /// <summary>
        /// Creates the COM manager from its ProgID on each call, asks it through Heartbeat for the
        /// session matching sid, address and agent, then releases the manager. A missing
        /// registration, a failed cast or a throwing call all yield null. The caller owns the
        /// returned session object.
        /// </summary>
        public static object GetWebTrackSession(string strSid, string strAddr, string strAgent)
        {
            object objSession = null;
            try
            {
                Type objType = Type.GetTypeFromProgID("ScaWebTrack.Manager");
                IManager objManager = Activator.CreateInstance(objType) as IManager;
                if (objManager != null)
                {
                    try
                    {
                        objSession = objManager.Heartbeat(strSid,strAddr,strAgent);
                    }
                    catch
                    {
                    }
                    // Releases the manager whether or not Heartbeat threw, because that inner
                    // catch swallows the failure.
                    Marshal.ReleaseComObject(objManager);
                }
            }
            catch
            {
            }
            return objSession;
        }

        /// <summary>
        /// Fetches a named item from the session and releases the session's wrapper at once. The
        /// caller releases the item, as GetBOContext and FillSessionValues do.
        /// </summary>
        public static object GetRtlItem(string strSid, string strAddr, string strAgent, string strItemName)
        {
            object objItem = null;
            try
            {
                ISession objSession = GetWebTrackSession(strSid,strAddr,strAgent) as ISession;
                if (objSession != null)
                {
                    objItem = objSession[strItemName];
                    Marshal.ReleaseComObject(objSession);
                }
            }
            catch
            {
            }
            return objItem;
        }

        /// <summary>
        /// Takes the sid from the query string and the REMOTE_ADDR and HTTP_USER_AGENT server
        /// variables, the same triple Heartbeat receives. It reads BOContext from the "MyInfo" item
        /// and returns null when the sid is absent, the item is missing, or any call throws.
        /// </summary>
        public object GetBOContext(HttpRequest request)
        {
            string strSid = request.QueryString["sid"];
            if (strSid != null)
            {
                try
                {
                    NameValueCollection objServerVariables = request.ServerVariables;
                    IMyInfo objMyInfo = GetRtlItem(strSid,objServerVariables["REMOTE_ADDR"],objServerVariables["HTTP_USER_AGENT"],"MyInfo") as IMyInfo;
                    if (objMyInfo != null)
                    {
                        object objBOContext = objMyInfo.BOContext;
                        Marshal.ReleaseComObject(objMyInfo);
                        objMyInfo = null;
                        return objBOContext;
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Registers two execute-URL commands on the session's "SyncCommands" item, named after the
        /// ASP.NET session ID plus "-OnShake" or "-OnRelease". Names that already exist are
        /// skipped, so repeated calls add each command once per session. Failures are swallowed.
        /// </summary>
        public void SubscribeSessSyncCommands(HttpRequest request)
        {
            string strSid = request.QueryString["sid"];
            if (strSid != null)
            {
                try
                {
                    NameValueCollection objServerVariables = request.ServerVariables;
                    ISessSyncCommands objSyncCommands = GetRtlItem(strSid,objServerVariables["REMOTE_ADDR"],objServerVariables["HTTP_USER_AGENT"],"SyncCommands") as ISessSyncCommands;
                    if (objSyncCommands != null)
                    {
                        string strAspSessionID = Session.SessionID;
                        string strHost = objServerVariables["HTTP_HOST"];
                        
                        string strCmdName;
                        string strURL;
                        string strPath = "";
                        if (strAspSessionID != null && strAspSessionID != "")
                            strPath = "/(S(" + strAspSessionID + "))";
                        strCmdName = strAspSessionID + "-OnShake";
                        strURL = "http://" + strHost + Response.ApplyAppPathModifier("../../../ShakeSession.aspx");
                        if (!objSyncCommands.Exists(strCmdName))
                        {
                            objSyncCommands.Add(strCmdName, EnumSessionEvents.cmOnShake, EnumSessionCommandTypes.ctExecuteURL, strURL, null);
                        }
                        strCmdName = strAspSessionID + "-OnRelease";
                        strURL = "http://" + strHost + Response.ApplyAppPathModifier("../../../ReleaseSession.aspx");
                        if (!objSyncCommands.Exists(strCmdName))
                        {
                            objSyncCommands.Add(strCmdName, EnumSessionEvents.cmOnRelease, EnumSessionCommandTypes.ctExecuteURL, strURL, null);
                        }
                        Marshal.ReleaseComObject(objSyncCommands);
                        objSyncCommands = null;
                    }
                }
                catch
                {
                }
            }
        }
        
        /// <summary>
        /// Same as the three-argument overload but discards the error message.
        /// </summary>
        public static NameValueCollection GetQueryString(HttpRequest request, ref bool blnIsUnauthorized)
        {
            string errorMessage = "";
            return GetQueryString(request, ref blnIsUnauthorized, ref errorMessage);
        }

        /// <summary>
        /// Copies logon identity from the "MyInfo" item into values under usr, pwd, lid, cid, year,
        /// ccode and usrlan, with deflan fixed to "ENG". The indexer replaces any query-string
        /// value under the same key. When the item cannot be obtained, only isUnauthorized is set
        /// to true and values is left as it was.
        /// </summary>
        public static void FillSessionValues(string sid, string addr, string agent, ref bool isUnauthorized, ref NameValueCollection values)
        {
            ScaRTL2.IMyInfo	objMyInfo = GetRtlItem(sid, addr, agent, "MyInfo") as ScaRTL2.IMyInfo;
            if (objMyInfo != null)
            {
                values["usr"] = objMyInfo.Username;
                values["pwd"] = objMyInfo.Password;
                values["lid"] = objMyInfo.LogonID;
                values["cid"] = objMyInfo.CompanyID.ToString();
                values["year"] = objMyInfo.CompanyYear.ToString();
                values["ccode"] = objMyInfo.CompanyCode;
                values["deflan"] = "ENG";
                values["usrlan"] = objMyInfo.Language;
                try
                {
                    // Formats the logon date as yyyy-MM-dd. Components that form no valid date,
                    // such as month 0, make the constructor throw, and the catch stores DateTime's
                    // default instead, "0001-01-01".
                    values["sysdate"] = new DateTime(
                     objMyInfo.LogonYear, 
                     objMyInfo.LogonMonth, 
                     objMyInfo.LogonDay
                     ).ToString("yyyy-MM-dd");
                }
                catch (Exception)
                {
                    values["sysdate"] = default(DateTime).ToString("yyyy-MM-dd");
                }

                Marshal.ReleaseComObject(objMyInfo);
                objMyInfo = null;
            }
            else {
                isUnauthorized = true;
            }
        }

        /// <summary>
        /// Obtains a new sid by posting a SOAP company-logon request built from usr, pwd, cid and
        /// year, and reading DoCompanyLogonResponse/sid from the reply. It returns null when no sid
        /// is present. It falls back to the incoming sid when credentials or svr are missing, any
        /// step throws, the server answers with an error status, or the reply lacks a sid node.
        /// </summary>
        public static string CloneSid(NameValueCollection objParams)
        {
            // In the current specification, the SID is added to the
            // query string and this may so also become visible in the
            // location bar. However, because the location bar is not meant
            // to be visible, some helper applications don't show the
            // location bar and so make the SID accessible to the user.
            // To avoid security breaches, it is recommended that the
            // generation of secure SIDs is only done by the service
            // responsible for authenticating the user prior to
            // forwarding him to the ERP.

            string username = objParams["usr"];
            string password = objParams["pwd"];
            string company_id = objParams["cid"];
            string company_year = objParams["year"];
            string sid = objParams["sid"];

            if (sid == null)
                return null;

            if (username == null || password == null || 
                company_id == null || company_year == null)
            {
                // If another kind of authentication is used besides 
                // using username, password, company, year, the sid 
                // should be taken over directly
                return sid;
            }

            try
            {
                string str = @"<?xml version='1.0' encoding='UTF-8'?>" +
                    @"<soapenv:Envelope " +
                    @"xmlns:soapenv='http://schemas.xmlsoap.org/soap/envelope/'>" +
                    @"<soapenv:Header>";

                // Add authentication token
                str += @"<scasec:Security soapenv:mustUnderstand=""1""" +
                    @" xmlns:scasec=""urn:syrarel-com:ws-security"">";
                // The logon server goes into the token's LogonServer attribute, and "(default)" is
                // sent when the parameter is missing.
                string logon_server = objParams["lh"];
                if (logon_server == null)
                {
                    logon_server = "(default)";
                }
                // SecurityElement.Escape replaces <, >, &, " and ' with entities, so values
                // containing them keep the envelope well-formed.
                str += 
                  "<scasec:UsernameToken LogonServer=\"" + SecurityElement.Escape(logon_server) + "\">" +
                    "<scasec:Username>" + SecurityElement.Escape(username) + "</scasec:Username>" +
                    "<scasec:Password>" + SecurityElement.Escape(password) + "</scasec:Password>" +
                  "</scasec:UsernameToken>" +
                  "</scasec:Security>";

                // Add delegation of remote address and user agent
                string remote_addr = objParams["remoteaddr"];
                string user_agent = objParams["useragent"];
                string delegation = "";
                // The delegation header is sent only when both parameters are present;
                // FillPlainValues adds both to every parameter set built by GetQueryString.
                if (remote_addr != null && user_agent != null)
                {
                    delegation =
                      "<scasec:Delegation soapenv:mustUnderstand=\"1\"" +
                      " xmlns:scasec=\"urn:syrarel-com:ws-security\">" +
                      "<scasec:RemoteAddress>" + SecurityElement.Escape(remote_addr) +
                                                 "</scasec:RemoteAddress>" +
                      "<scasec:UserAgent>" + SecurityElement.Escape(user_agent) + "</scasec:UserAgent>" +
                      "</scasec:Delegation>";
                }
                str += delegation;

                str += @"</soapenv:Header>";

                // Build the body of an authentication request
                str += @"<soapenv:Body>";
                str += @"<sca:DoCompanyLogonRequest " +
                  @"xmlns:sca='urn:syrarel-com:wsdl-soap-doc-literal'>" +
                  "<sca:usr>" + SecurityElement.Escape(username) + "</sca:usr>" +
                  "<sca:pwd>" + SecurityElement.Escape(password) + "</sca:pwd>" +
                  "<sca:cid>" + SecurityElement.Escape(company_id) + "</sca:cid>" +
                  "<sca:year>" + SecurityElement.Escape(company_year) + "</sca:year>" +
                  @"<sca:share>Shared</sca:share>" +
                  @"</sca:DoCompanyLogonRequest>";
                str += @"</soapenv:Body>";
                str += @"</soapenv:Envelope>";

                // Get the session server
                String svr = objParams["svr"];
                // Without a session server there is nothing to call, so the incoming sid is
                // returned.
                if (svr == null)
                    return sid;
                

                int len = svr.Length;
                if (len > 0 && svr[len-1] != '/')
                {
                    svr = svr + "/";
                }
                
                HttpWebRequest httpreq;
                try
                {
                    httpreq = (HttpWebRequest)WebRequest.Create(svr + "scawww.dll?func=31");
                }
                catch
                {
                    return sid;
                }
                httpreq.Credentials = CredentialCache.DefaultCredentials;
                httpreq.Method = "POST";
                httpreq.ContentType = "text/xml";
                // Counts UTF-8 bytes to match the StreamWriter, which writes UTF-8 by default; "é"
                // counts as 2 bytes, not 1.
                httpreq.ContentLength = Encoding.UTF8.GetByteCount(str);
                httpreq.UserAgent = objParams["useragent"];

                try
                {
                    // Disposing the writer closes the request stream, which finishes the upload
                    // before GetResponse is called.
                    using (StreamWriter writer = new StreamWriter(httpreq.GetRequestStream()))
                    {
                        writer.Write(str);
                    }
                }
                catch
                {
                    return sid;
                }

                bool is_response_error = false;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)httpreq.GetResponse();
                }
                catch (WebException e)
                {
                    // A WebException for an error status still carries the response body. The flag
                    // stops a sid being read from it. When there is no response at all, reading a
                    // null response throws and the outer catch returns the incoming sid.
                    response = (HttpWebResponse)e.Response;
                    is_response_error = true;
                }

                StreamReader reader = new StreamReader(response.GetResponseStream());
                str = reader.ReadToEnd();
                reader.Close();

                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs or entities named in the response are not
                // fetched.
                document.XmlResolver = null;
                document.LoadXml(str);

                // XPath prefixes must be registered against the document's name table to match the
                // namespaced response elements.
                XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
                ns.AddNamespace("sca", "urn:syrarel-com:wsdl-soap-doc-literal");

                if (!is_response_error)
                {
                    XmlNode sidNode = document.SelectSingleNode(@"/soapenv:Envelope/soapenv:Body/sca:DoCompanyLogonResponse/sca:sid", ns);
                    if (sidNode != null)
                    {
                        sid = sidNode.InnerText;
                    }
                }
            }
            catch
            {
                // Ignore error
                return sid;
            }

            return sid;
        }

        /// <summary>
        /// Adds today's local date as yyyy-MM-dd plus the caller's user agent and host address. Add
        /// appends rather than replaces, so a query string that already has one of these keys gives
        /// a comma-joined value such as "x,Mozilla/5.0".
        /// </summary>
        private static void FillPlainValues(HttpRequest request, ref NameValueCollection values)
        {
            values.Add("logdate", String.Format("{0:0000}-{1:00}-{2:00}",
                DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
            values.Add("useragent", request.UserAgent);
            values.Add("remoteaddr", request.UserHostAddress);
        }

        /// <summary>
        /// Copies the query string and adds the plain values. Only when a sid is present and no lid
        /// is given are session values filled in, overwriting usr, pwd and the other logon keys. An
        /// exception's message goes to errorMessage. isUnauthorized is only ever set to true here,
        /// never reset.
        /// </summary>
        public static NameValueCollection GetQueryString(HttpRequest request, ref bool isUnauthorized, ref string errorMessage)
        {
            NameValueCollection values = new NameValueCollection(request.QueryString);

            FillPlainValues(request, ref values);

            String sid = request.QueryString["sid"];
            String lid = request.QueryString["lid"];
            if (sid != null && lid == null)
            {
                try
                {
                    NameValueCollection vars = request.ServerVariables;

                    FillSessionValues(sid, vars["REMOTE_ADDR"], vars["HTTP_USER_AGENT"],
                      ref isUnauthorized, ref values);
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                }
                // Puts the sid used for the lookup under "sid" again, replacing whatever the copy
                // held for that key.
                values["sid"] = sid;
            }
	        return values;
        }

        /// <summary>
        /// Builds the parameter set once per page. A session lookup failure is reported through
        /// SetError at SevLevel.Empty, so it appends to ErrorDescription.
        /// </summary>
        public NameValueCollection QueryString(HttpRequest request)
        {
            if (values_ == null)
            {
                string error_message = "";

                values_ = GetQueryString(request, ref this.m_blnIsUnauthorized, ref error_message);
                if (error_message != "")
                {
                    SetError(error_message, SevLevel.Empty);
                }
            }
            return values_;
        }

		/// <summary>
		/// Returns "ccode-year - logdate - [name] - " followed by resource text 24 from UIBEHAVIOUR
		/// in the user's language, or text 25 when sps is "1". For example, ccode "AB", year "7"
		/// and name "Orders" give "AB-7 - &lt;logdate&gt; - [Orders] - &lt;text&gt;". objBinderList
		/// must already be set.
		/// </summary>
		protected string ComposeTitle(string strName)
        {
			NameValueCollection objUrlParams = this.QueryString(this.Request);
            RscData res = objBinderList.GetFirstFoundModel().FindRscData();
			string title = res.GetByRef("SY", RscType.BehaviourMessage, "UIBEHAVIOUR", objUrlParams["usrlan"], 24);
			string smallTitle = res.GetByRef("SY", RscType.BehaviourMessage, "UIBEHAVIOUR", objUrlParams["usrlan"], 25);
			
			if (objUrlParams["sps"] != "1")
				return objUrlParams["ccode"] + "-" + objUrlParams["year"] + " - " +
					objUrlParams["logdate"] + " - [" + strName + "] - " + title;
			else
				return objUrlParams["ccode"] + "-" + objUrlParams["year"] + " - " +
					objUrlParams["logdate"] + " - [" + strName + "] - " + smallTitle;
        }

        /// <summary>
        /// Creates a string column whose default is "", so newly added rows hold an empty string
        /// instead of DBNull.
        /// </summary>
        protected void AddColumnToTable(string ColName, DataTable dtBind)
        {
            dtBind.Columns.Add(new ScaDataColumn(ColName, this));
            dtBind.Columns[ColName].DataType = typeof(string);
            dtBind.Columns[ColName].DefaultValue = "";
        }

        /// <summary>
        /// Turns the control's grid column into one that holds a SortedList, defaulting to null;
        /// BindGridToDataTable reads such cells as nested row sets. The grid's DataSource must
        /// already be a DataTable.
        /// </summary>
        protected void SetColumnBinderType(string strCtrlName)
		{
            System.Web.UI.WebControls.DataGrid myDataGrid = GetContainigGrid(strCtrlName);
			if (myDataGrid != null)
			{
                DataTable dtSource = (DataTable)myDataGrid.DataSource;
                dtSource.Columns[strCtrlName].DefaultValue = null;
				dtSource.Columns[strCtrlName].DataType = typeof(SortedList);
			}
        }

        /// <summary>
        /// Produces the binding key for a grid column: a table object named "grdLines" and column
        /// "txtQty" give grdLines.Columns["txtQty"]. The table object must implement IControl.
        /// </summary>
        protected static string GetColumnExpression(Object table, string columnName)
        {
            return ((IControl)table).Name + ".Columns[\"" + columnName + "\"]";
        }

        /// <summary>
        /// A control inside a grid becomes a string column of the grid's DataTable and is bound
        /// through its column expression; an empty binder name adds the column without a binding. A
        /// control outside any grid is bound directly by its name and object.
        /// </summary>
        protected void AddControlToForm(string controlName, string binderName, Object control, string itemName)
        {
            System.Web.UI.WebControls.DataGrid containigGrid = GetContainigGrid(controlName);

            if (containigGrid != null)
            {
                DataTable tab = (DataTable)containigGrid.DataSource;

                AddColumnToTable(controlName, tab);
                if (binderName != "")
                {
                    objBinderList.AddBinding(binderName, GetColumnExpression(tab, controlName), tab.Columns[controlName], itemName);
                }
            }
            else
            {
                objBinderList.AddBinding(binderName, controlName, control, itemName);
            }
        }

        protected bool IsInGrid(String objTest)
		{
			return GetContainigGrid(objTest) != null;
        }

        /// <summary>
        /// lstControls maps a control name either to the DataGrid holding it or to its parent's
        /// name as a string. The chain of names is followed until a DataGrid or an unknown name is
        /// reached. For example, "txtQty" → "pnlLine" → the grid returns that grid, and an unknown
        /// name returns null, meaning not in a grid.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid GetContainigGrid(String objTest)
        {
            Object objContainer = lstControls[objTest];
            if (objContainer == null || (objContainer.GetType() == typeof(System.Web.UI.WebControls.DataGrid)) || objContainer.GetType().IsSubclassOf(typeof(System.Web.UI.WebControls.DataGrid)))
                return (System.Web.UI.WebControls.DataGrid)objContainer;
            else
                return GetContainigGrid((string)objContainer);
        }

        /// <summary>
        /// Walks the Parent chain and returns the first DataGrid found, or null after passing the
        /// root.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid GetContainigGrid(Control objTest)
        {
            if (objTest == null || (objTest.GetType() == typeof(System.Web.UI.WebControls.DataGrid)) || objTest.GetType().IsSubclassOf(typeof(System.Web.UI.WebControls.DataGrid)))
            {
                return (System.Web.UI.WebControls.DataGrid)objTest;
            }
            else
            {
                return GetContainigGrid(objTest.Parent);
            }
        }

        /// <summary>
        /// For a grid control inside a DataGridItem, a Text request first returns any rejected text
        /// stored under the row's ClientID + "_" + name, and otherwise the row's bound column
        /// value. A grid control without a DataGridItem container gives "". Outside grids, the
        /// named property is read by reflection from the page control.
        /// </summary>
        protected string GetValue(Object container, string controlName, string propertyName)
        {
			if (IsInGrid(controlName))
			{
				DataGridItem containerItem = container as DataGridItem;
                String strVal;
                if (containerItem != null)
                {
                    strVal = _invalidValues[containerItem.ClientID + "_" + controlName];
                    if (propertyName == "Text" && strVal != null)
                        return strVal;
                    return (String)DataBinder.Eval(containerItem.DataItem, controlName);
                }
            }
            else
                return (string)Page.FindControl(controlName).GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, Page.FindControl(controlName), null);
            return "";
        }

        /// <summary>
        /// When rejected text is being shown for a grid TextBox, this writes the row's bound value
        /// into its validValue attribute, so the rendered element carries both values. Returns ""
        /// in every case; the attribute is its only effect.
        /// </summary>
        protected string SetValidValueAttribute(Object container, Object target, string controlName)
        {
            TextBox txt = target as TextBox;
            if (txt != null && IsInGrid(controlName))
            {
                DataGridItem containerItem = container as DataGridItem;
                if (containerItem != null)
                {
                    if (_invalidValues[containerItem.ClientID + "_" + controlName] != null)
                        txt.Attributes["validValue"] = (String)DataBinder.Eval(containerItem.DataItem, controlName);
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the Text property.
        /// </summary>
        protected string GetValue(object Container, string strKey)
		{
			return GetValue(Container, strKey, "Text");
		}

		/// <summary>
		/// Adds the prefix only when it is missing: with prefix "+", "12" becomes "+12" and "+12"
		/// stays as is. StartsWith here is culture-sensitive.
		/// </summary>
		protected string GetPrefixedValue(object Container, string strKey, string strPrefix)
		{
			string strValue=GetValue(Container, strKey, "Text");
			if(!strValue.StartsWith(strPrefix))
			{
				strValue=strPrefix+strValue;
			}
			return strValue;
		}
		/// <summary>
		/// Counts the rows visible in the row's DataView, after any filter, rather than the table's
		/// rows.
		/// </summary>
		protected int GetRowsCount(DataRowView row)
		{
            return row.DataView.Count;
		}

		/// <summary>
		/// Scans the view linearly, comparing DataRowView objects, and returns the position within
		/// the view or -1 when the row is not visible in it.
		/// </summary>
		protected int GetRowIndex(DataRowView row)
		{
			DataView table = row.DataView;
			for (int rowIndex = 0; rowIndex < table.Count; rowIndex++)
			{
				if (row == table[rowIndex]) 
				{
					return rowIndex;
				}
			}

			return -1;
		}
		
		/// <summary>
		/// In a grid row, the ID is the column's ITEMID extended property, "_" and the row's view
		/// index: "Qty" on the third row gives "Qty_2". Elsewhere it is the control's itemId
		/// attribute, which is null when the attribute is absent, or "" when the control is neither
		/// an HTML nor a web control. Only an exact DataGridItem counts as a grid row.
		/// </summary>
		protected string GetItemID(object container, string controlName)
		{
			string itemID = "";
			if (container != null && container.GetType() == typeof(DataGridItem))
			{
				DataRowView row = (DataRowView)((DataGridItem)container).DataItem;
				int rowIndex = GetRowIndex(row);
				itemID = row.DataView.Table.Columns[controlName].ExtendedProperties[Properties.ITEMID] + "_" + rowIndex;
			}
			else
			{
				Object control = this.Page.FindControl(controlName);
				if (control != null)
				{
					if (control.GetType().IsSubclassOf(typeof(System.Web.UI.HtmlControls.HtmlControl)))
						itemID = ((System.Web.UI.HtmlControls.HtmlControl)control).Attributes["itemId"];
					else if (control.GetType().IsSubclassOf(typeof(System.Web.UI.WebControls.WebControl)))
						itemID = ((System.Web.UI.WebControls.WebControl)control).Attributes["itemId"];
				}
			}
			
			return itemID;
		}

		/// <summary>
		/// Outside grid rows this is true. In a view of three rows, rows 0 and 1 give true and row
		/// 2 gives false; a view of one row gives true.
		/// </summary>
		protected bool CanBeMandatory(object container)
		{
			if (container != null && container.GetType() == typeof(DataGridItem))
			{
				DataRowView row = (DataRowView)((DataGridItem)container).DataItem;
				DataView table = row.DataView;
				if (table.Count <= 1)
					return true;
				else
					return !IsLastRow(row);
			}
			else
				return true;
		}

		/// <summary>
		/// An empty view gives false.
		/// </summary>
		protected bool IsLastRow(DataRowView row)
		{
			DataView table = row.DataView;
			int rowCount = table.Count;
			if (rowCount > 0)
			{
				DataRowView lastRow = table[rowCount-1];

				return lastRow == row;
			}
			else
				return false;
		}

		/// <summary>
		/// Falls back to "" when the property cannot be read.
		/// </summary>
		protected Object GetProperty(string strKey, string strPropName)
		{
			return GetProperty(strKey, strPropName, "");
		}

		public Object GetProperty(string strKey, string strPropName, object objDefault)
		{
			return GetProperty(strKey, strKey, strPropName, objDefault);
		}

        /// <summary>
        /// The grid is found by strSerchKey, but the column read is strKey; in a grid, the property
        /// comes from that column's extended properties. Outside grids it is read by reflection
        /// from the control. A missing value or any exception returns objDefault.
        /// </summary>
        public Object GetProperty(string strSerchKey, string strKey, string strPropName, object objDefault)
        {
            System.Web.UI.WebControls.DataGrid myDataGrid = GetContainigGrid(strSerchKey);
            try
            {
                if (myDataGrid != null)
                {
                    DataTable dtSource = (DataTable)myDataGrid.DataSource;
                    Object obj = dtSource.Columns[strKey].ExtendedProperties[strPropName];
                    if (obj == null)
                        obj = objDefault;
                    return obj;
                }
                else
                {
                    Control ctrl = this.Page.FindControl(strKey);
                    if (ctrl != null)
                        return ctrl.GetType().InvokeMember(strPropName, BindingFlags.GetProperty, null, this.Page.FindControl(strKey), null);
                    else
                        return objDefault;
                }
            }
            catch
            {
                return objDefault;
            }
        }

        /// <summary>
        /// True when the control or any descendant listed in lstChilds is visible. For example, a
        /// hidden "pnlA" with children "txtB,txtC", where txtC is visible, gives true. Once the
        /// result is true, || skips the remaining recursive calls. lstChilds is filled by
        /// CreateReverceList.
        /// </summary>
        protected bool HasVisibleChild(string strKey)
        {
            bool blnRes = (bool)GetProperty(strKey, "Visible", false);
            string children = (string)lstChilds[strKey];
            if (children != null)
            {
                string[] childrenArr = children.Split(',');
                for (int i = 0; i < childrenArr.Length; i++)
                    blnRes = blnRes || HasVisibleChild(childrenArr[i]);
            }
            return blnRes;
        }

        /// <summary>
        /// Skips DBNull cells. For a SortedList cell, it climbs from the named binder to the
        /// ancestor directly under objBinderList and binds it to a shallow copy of the list. The
        /// binder can then add or drop keys without changing the list stored in the cell, though
        /// the values themselves are shared.
        /// </summary>
        protected void BindGridToDataTable(object container, string tableName, string binderName)
		{
            if (DataBinder.Eval(((DataGridItem)container).DataItem, tableName).GetType() != typeof(DBNull))
			{
				SortedList bindTable = (SortedList)DataBinder.Eval(((DataGridItem)container).DataItem,tableName);
                IItemBinder parent = objBinderList[binderName];
                while (parent.Parent != null && parent.Parent != objBinderList)
                    parent = parent.Parent as IItemBinder;
				((IBindItem)parent).Bind((SortedList)bindTable.Clone());
			}
		}

        /// <summary>
        /// Reads row positions from a UniqueID. For "grdA$ctl03$grdB$ctl05$txt", the last "$ctl05"
        /// gives 5 - 2 = 3 for this binder, and the prefix "grdA$ctl03$grdB" is processed first for
        /// the parent binder, giving 1. Outer binders are therefore positioned before inner ones.
        /// An ID with no "$ctl" segment followed by another "$" returns 0 and sets nothing.
        /// </summary>
        protected int SetBindersPosition(string controlId, object binderObject)
        {
            int pos = controlId.LastIndexOf("$ctl");
            int endPos = (pos == -1) ? -1 : controlId.IndexOf("$", pos + 4);
            if (endPos == -1)
            {
                return 0;
            }
            pos += 4;
            int position = Convert.ToInt32(controlId.Substring(pos, endPos - pos)) - 2;
            ItemBinder bd = (ItemBinder)binderObject;
            controlId = controlId.Substring(0, pos - 4);

            SetBindersPosition(controlId, bd.Parent);

            string gridId = GetBinderGrid(bd.Name);
            // A position equal to the binder's item count means the row just past its last item.
            // The binder is first placed on its last item, and the Append grid's column expression
            // is validated before the position moves on.
            if (gridId != null && objBinderList.GetCount(bd.Name) == position)
            {
                objBinderList.SetPosition(bd.Name, position - 1);
                string appendName = gridId + "Append";
                System.Web.UI.WebControls.DataGrid appendGrid = GetContainigGrid(appendName);
                if (appendGrid != null)
                {
                    objBinderList.Validate(GetColumnExpression(appendGrid.DataSource, appendName));
                }
            }
            objBinderList.SetPosition(bd.Name, position);
            return position;
        }

        /// <summary>
        /// Returns at once when both arguments are the same table, since Clear would otherwise
        /// empty the source before copying. ImportRow keeps each row's values and state and matches
        /// columns by name.
        /// </summary>
        public static void CopyTable(DataTable dtSource, DataTable dtDestination)
        {
            if (Object.Equals(dtSource, dtDestination))
                return;
            dtDestination.Clear();
                for (int i=0; i < dtSource.Rows.Count; i++)
                {
                    dtDestination.ImportRow(dtSource.Rows[i]);
                }				
        }

        /// <summary>
        /// Parses "binder:Command[:arg]" entries separated by ';'. For example,
        /// "bndLines:SetPos:4;bndHead:IncPos" moves bndLines to position 3, since SetPos is
        /// 1-based, and bndHead forward by one. Entries with fewer than two parts and unknown
        /// commands are ignored.
        /// </summary>
        protected void ProcessGenericEventsData(string strData)
        {
            foreach (string strEventData in strData.Split(';'))
            {
                string[] arrEventData = strEventData.Split(':');
                if (arrEventData.Length < 2) 
                    continue;
                switch (arrEventData[1])
                {
                    case "InsBnd":
                        objBinderList.InsertItemSet(arrEventData[0]);
                        break;
                    case "AppBnd":
                        objBinderList.AppendItemSet(arrEventData[0]);
                        break;
                    case "RemBnd":
                        objBinderList.RemoveItemSet(arrEventData[0]);
                        break;
                    case "IncPos":
                        objBinderList.SetPosition(arrEventData[0], objBinderList.GetPosition(arrEventData[0]) + 1);
                        break;
                    case "DecPos":
                        objBinderList.SetPosition(arrEventData[0], objBinderList.GetPosition(arrEventData[0]) - 1);
                        break;
                    case "LastPos":
                        objBinderList.SetPosition(arrEventData[0], objBinderList.GetCount(arrEventData[0]) - 1);
                        break;
                    case "FirstPos":
                        objBinderList.SetPosition(arrEventData[0], 0);
                        break;
                    case "SetPos":
                        objBinderList.SetPosition(arrEventData[0], Convert.ToInt32(arrEventData[2]) - 1);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Inverts the string entries of lstControls into lstChilds, keyed by parent. A child named
        /// "grd…Table" is stored without "Table", so "grdLinesTable" becomes "grdLines". Add joins
        /// several children of one parent with commas, which HasVisibleChild splits.
        /// </summary>
        protected void CreateReverceList()
        {
            for (int i=0; i < lstControls.Count; i++)
                if (lstControls.GetByIndex(i).GetType() == typeof(string))
                {
                    string contr = (string)lstControls.GetKey(i);
                    if (contr.StartsWith("grd") && contr.EndsWith("Table")) contr = contr.Substring(0, contr.Length - 5);
                    lstChilds.Add((string)lstControls.GetByIndex(i), contr);
                }
        }

        private System.Collections.Specialized.NameValueCollection	lstChilds	= new System.Collections.Specialized.NameValueCollection();

        /// <summary>
        /// Uses the sid as given, without cloning.
        /// </summary>
        public static string GetCredentialsJS(NameValueCollection objParams)
        {
            return GetCredentialsJS(objParams, false);
        }

        /// <summary>
        /// Builds a URL fragment, preferring sid over lid over usr and pwd, with absent credentials
        /// encoded as empty. For example, sid "a b" gives "sid=a+b". With blnCloneSid, CloneSid's
        /// result is sent; it returns the incoming sid on any failure.
        /// </summary>
        public static string GetCredentialsJS(NameValueCollection objParams, bool blnCloneSid)
        {
            string result = "";

            string lid = objParams["lid"];
            string sid = objParams["sid"];
            string usr = objParams["usr"];
            string pwd = objParams["pwd"];
            if (sid != null)
            {
                if (blnCloneSid)
                {
                    sid = CloneSid(objParams);
                }
                result += "sid=" + HttpUtility.UrlEncode(sid);
            }
            else if (lid != null)
            {
                result += "lid=" + HttpUtility.UrlEncode(lid);
            }
            else
            {
                result += "usr=" + (usr == null ? "" : HttpUtility.UrlEncode(usr))
                    + "&pwd=" + (pwd == null ? "" : HttpUtility.UrlEncode(pwd));
            }
            return result;
        }

        /// <summary>
        /// A launch input overrides the page parameter of the same name. For example, prefix
        /// "&amp;", name "year" and value "7" give "&amp;year=7"; a name missing from both gives
        /// "".
        /// </summary>
        private static string GetUrlParameter(string strPrefix, string strName, NameValueCollection objParams, IDictionary objInputParams)
        {
            string strVal = objInputParams[strName] as string;
            if (strVal == null)
                strVal = objParams[strName];
            return strVal == null ? "" : strPrefix + strName + "=" + HttpUtility.UrlEncode(strVal);
        }

        /// <summary>
        /// For each queued form, the script adds "|ID" to __LaunchedForms and opens ScaPgm.aspx in
        /// the cookieless session path; Module "AB" and Name "Order" give pgm=ScaLABOrderWeb. The
        /// URL carries svr, credentials, standard parameters, the shaking period, and then the
        /// extra inputs. Modal forms use showModalDialog and then submit the page; other forms open
        /// in a "_blank" window.
        /// </summary>
        protected string GetLaunchFormsJS(NameValueCollection objParams, string strHost, string strAspSessionID)
        {
            string result = "";
			foreach (LaunchForm objLaunchForm in m_lstLaunchForms)
			{
				IDictionary objInputParams = objLaunchForm.Inputs;
				result += "window.getByID('__LaunchedForms').value += '|" + objLaunchForm.ID + "';";
                result += (objLaunchForm.Modal ? "retVal = window.showModalDialog" : "window.open")
                     + "(\"http://" + strHost + "/WebDS/(S(" + strAspSessionID
                     + "))/ScaPgm.aspx?pgm=ScaL" + objLaunchForm.Module + objLaunchForm.Name
                     + "Web&svr=" + HttpUtility.UrlEncode(objParams["svr"]) + "&";
              // Only non-modal launches request a cloned sid, which costs one logon round trip per
              // form; modal dialogs reuse the current credentials.
              result += GetCredentialsJS(objParams, !objLaunchForm.Modal);
				result += GetUrlParameter("&", "year", objParams, objInputParams);
				result += GetUrlParameter("&", "ccode", objParams, objInputParams);
				result += GetUrlParameter("&", "deflan", objParams, objInputParams);
				result += GetUrlParameter("&", "usrlan", objParams, objInputParams);
				result += GetUrlParameter("&", "crm", objParams, objInputParams);
				result += GetUrlParameter("&", "style", objParams, objInputParams);
                if (objLaunchForm.Modal)
                {
                    result += "&shakingPeriod=5";
                }
                else
                {
                    result += "&notifyOnUnload=1&shakingPeriod=5";
                }
				IDictionaryEnumerator objEnumerator = objInputParams.GetEnumerator();
				while (objEnumerator.MoveNext())
				{
					// Skips keys already written or reserved, so each appears once. For example,
					// inputs {year:"7", doc:"A 1"} take year from the standard part and then
					// append "&doc=A+1".
					switch (objEnumerator.Key as string){
						case "pgm": case "lid": case "sid": case "usr": case "pwd": case "year": case "ccode": case "deflan": case "usrlan": case "crm": case "style": case "notifyOnUnload": case "shakingPeriod":
							continue;
						default:
							result = result + "&" + HttpUtility.UrlEncode(objEnumerator.Key.ToString()) + "=" + HttpUtility.UrlEncode(objEnumerator.Value.ToString());
							continue;
					}
				}
				
				// Builds the modal tail: if the dialog returns a value, its hiddenInputs are added
				// to the form and __SubmitLFID is set. The form is submitted even when the dialog
				// returns null.
				if (objLaunchForm.Modal)
				{
					result += "\", \"\", \"resizable:1;\");\n";
						result += "if (retVal != null)\n";
						result += "{\n";
						result += "  document.forms[0].innerHTML += retVal.hiddenInputs;\n";
						result += "  window.getByID('__SubmitLFID').value = '" + objLaunchForm.ID + "';\n";
						result += "}\n";
                        // Unless the form is processed on cancel, the txtQuery element is emptied
                        // before the submit.
                        if (!objLaunchForm.ProcessOnCancel)
                        {
                            result += "iQuery = getByID('txtQuery');\n";
                            result += "if(iQuery != null)\n";
                            result += "  iQuery.value='';";
                        }
                        result += "ActionsBeforeSubmit();\n";
						result += "document.forms[0].submit();\n";
						result += "return true;";
				}
				else
					result += "\",\"_blank\");";
			}
            return result;
        }

        /// <summary>
        /// Removes every session entry whose key is missing from the snapshot that
        /// RegisterSessionVars saved for this FormName; without a snapshot nothing happens. The
        /// snapshot's own key was taken with the rest, so it survives holding null. Iterating
        /// backwards keeps RemoveAt indices valid.
        /// </summary>
        protected void ClearSessionVars()
        {
            StringCollection sessionVars = (StringCollection)Session["colSessionVars" + this.FormName]; 
            if (sessionVars == null)
                return;

            Session["colSessionVars" + this.FormName] = null;

            for (int i = Session.Count-1; i >= 0; i--)
            {
                if (!sessionVars.Contains(Session.Keys[i]))
                {
                    Session.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Snapshots all current session keys, its own storage key included, since it is stored
        /// before the keys are listed.
        /// </summary>
        protected void RegisterSessionVars()
        {
            StringCollection sessionVars = new StringCollection();
            Session["colSessionVars" + this.FormName] = sessionVars;

            for (int i = Session.Count-1; i >= 0; i--)
            {
                sessionVars.Add(Session.Keys[i]);
            }
        }

		/// <summary>
		/// Wraps the control in a new cell of the first row, creating that row when the table is
		/// empty, so successive controls line up horizontally.
		/// </summary>
		protected HtmlTableCell AppendControl(HtmlTable ctrlTable, Control ctrl)
		{
			HtmlTableCell tCell = new HtmlTableCell();
			tCell.Controls.Add(ctrl);

			if (ctrlTable.Rows.Count == 0)
			{
				ctrlTable.Rows.Add(new HtmlTableRow());
			}
			ctrlTable.Rows[0].Cells.Add(tCell);

			return tCell;
		}

		/// <summary>
		/// txtClientDataStorage holds five pipe-separated slots. Slot 2 lists ";"-terminated
		/// ClientIDs of collapsed blocks, and an ID is added once: "a;b;" with "c" gives "a;b;c;".
		/// The leading ";" lets the first entry match. Storage with fewer than three slots is
		/// replaced by five slots containing only this ID. Returns "".
		/// </summary>
		protected string SetBlockTitleCollapsed(Control ctrl)
		{
			if (ctrl != null && ctrl.ClientID != null)
			{
				string strId = ctrl.ClientID;
				HtmlInputHidden objDataStorage = this.FindControl("txtClientDataStorage") as HtmlInputHidden;

				string[] arrDataStorage = objDataStorage.Value.Split('|');

				if (arrDataStorage.Length > 2)
				{
					if ((";" + arrDataStorage[2]).IndexOf(";" + strId + ";") == -1)
					{
						arrDataStorage[2] = arrDataStorage[2] + strId + ";";
					}
				}
				else
				{
					arrDataStorage = new string[5] {"", "", strId + ";", "", ""};
				}
				objDataStorage.Value = String.Join("|", arrDataStorage);
			}
			return "";
		}

        /// <summary>
        /// __InitiallyCollapsed records IDs already handled. Only the first call for a ClientID
        /// adds it there and marks the block collapsed; later calls return "" without touching the
        /// storage.
        /// </summary>
        protected string SetInitialCollapse(Control ctrl)
		{
			if (ctrl != null && ctrl.ClientID != null)
			{
				string strId = ctrl.ClientID;
				HtmlInputHidden __InitiallyCollapsed = this.FindControl("__InitiallyCollapsed") as HtmlInputHidden;

				if ((";" + __InitiallyCollapsed.Value).IndexOf(";" + strId + ";") == -1)
				{
					__InitiallyCollapsed.Value = __InitiallyCollapsed.Value + strId + ";";
					return SetBlockTitleCollapsed(ctrl);
				}
			}
			return "";
		}

        private void SetFocusToValidatingControl()
        {
            SetFocusToControl(PeekValidatingControl());
        }

        /// <summary>
        /// Writes the control's UniqueID into slot 3 of txtClientDataStorage. Storage with fewer
        /// than four slots is replaced by five slots holding only the focus value. A null control
        /// changes nothing.
        /// </summary>
        private void SetFocusToControl(Control ctrl)
        {
            if (ctrl != null && ctrl.UniqueID != null)
            {
				string strVal = ctrl.UniqueID;
                HtmlInputHidden objDataStorage = this.FindControl("txtClientDataStorage") as HtmlInputHidden;
                string[] arrDataStorage = objDataStorage.Value.Split('|');

                if (arrDataStorage.Length > 3)
                {
                    arrDataStorage[3] = strVal;
                }
                else
                {
                    arrDataStorage = new string[5] {"", "", "", strVal, ""};
                }

                objDataStorage.Value = String.Join("|", arrDataStorage);
			}
		}

        ///////////////////////  page dynamics /////////////////////////////

        public bool Compress
        {
            get
            {
                return compress_ != 0;
            }
            set
            {
                Interlocked.Exchange(ref compress_, value ? 1 : 0);
            }
        }
        
        /// <summary>
        /// 1 means compress. The setter writes through Interlocked.Exchange, and the getter reads
        /// the field directly.
        /// </summary>
        private int compress_ = 1;

        /// <summary>
        /// An unset "httpCompression" setting or the value "gzip" enables compression; any other
        /// value disables it and leaves Page_Init unattached. The null pushed here is the sentinel
        /// that PeekValidatingControl relies on.
        /// </summary>
        public Page()
        {
            string httpCompression = ConfigurationSettings.AppSettings["httpCompression"];
            if (httpCompression == null)
                Compress = true;
            else if (httpCompression == "gzip")
                Compress = true;
            else
                Compress = false;
            if (Compress)
                this.Init += new EventHandler(Page_Init);
            _validatingControls.Push(null);
        }

        /// <summary>
        /// Looks up the posted ID through the text box's FindControl and empties the box so the
        /// event is not raised again on the next post. It raises TextChanged on a ScaTextBox or
        /// CheckedChanged on a ScaCheckBox; other types get no event. Focus then moves to the
        /// control when it is marked red or any error text exists.
        /// </summary>
        private void SubmitControlID_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            if (tb.Text == "") return;
            string controlID = tb.Text;
            Control control = tb.FindControl(controlID);
            tb.Text = "";
            if (control != null)
            {
                Type controlType = control.GetType();
                if (controlType == typeof(ScaTextBox) || controlType.IsSubclassOf(typeof(ScaTextBox)))
                {
                    ScaTextBox stb = (ScaTextBox)control;
                    stb.FireTextChanged(EventArgs.Empty);
                }
                else if (controlType == typeof(ScaCheckBox) || controlType.IsSubclassOf(typeof(ScaCheckBox)))
                {
                    ScaCheckBox scb = (ScaCheckBox)control;
                    scb.FireCheckedChanged(EventArgs.Empty);
                }
                if (this.IsValueInvalid(control) || (ErrorDescription != "" && ErrorDescription != null))
                    SetFocusToControl(control);
            }
        }


        /// <summary>
        /// Attaches the handler before base.OnInit raises Init. txt__SubmitControlID__ must already
        /// be assigned by the derived page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.txt__SubmitControlID__.TextChanged += new EventHandler(SubmitControlID_TextChanged);
            base.OnInit(e);
        }

        /// <summary>
        /// Compresses only when Accept-Encoding is exactly "gzip, deflate"; "gzip" alone or "gzip,
        /// deflate, br" turns compression off for this page instance. The GZipStream wraps the
        /// existing output filter, and the Content-Encoding header tells the client to decode it.
        /// </summary>
        private void Page_Init(object sender, System.EventArgs e) 
        {
            if (Request.Headers["Accept-Encoding"] != "gzip, deflate")
            {
                Compress = false;
            }
            if (Compress)
            {
                Response.AddHeader("Content-Encoding", "gzip");
                Response.BufferOutput = true;
                Response.Filter = new  GZipStream(Response.Filter, CompressionMode.Compress);
            }
        }


        
		/// <summary>
		/// Set to true by QueryString when session logon data cannot be obtained for a sid.
		/// </summary>
		protected bool	m_blnIsUnauthorized		= false;
		protected ArrayList m_arrStartURL = new ArrayList();

		protected bool blnTransferOuts	= false;
		protected bool blnCloseCancel	= false;

		protected Queue	 m_queInputParams = new Queue();
		protected StringCollection m_colOutParams = new StringCollection();

		protected System.Collections.Specialized.NameValueCollection colTextBoxButtons = new System.Collections.Specialized.NameValueCollection(); 

		private string FormName_ = null;

        /// <summary>
        /// Maps a control name to its containing DataGrid or to its parent's name; GetContainigGrid
        /// and CreateReverceList read it.
        /// </summary>
        public SortedList lstControls = new SortedList();
        /// <summary>
        /// Null until assigned; the binding, grid and title helpers dereference it.
        /// </summary>
        public ItemBinderList objBinderList = null;
        protected PrintMonitor	m_objPrintMonitor				= null;
        private DateTimeFormatInfo m_objDateTimeFormatInfo	= new DateTimeFormatInfo();

       #region Active and Changes

        protected StringCollection _activeUnchanged = new StringCollection();
        protected StringCollection _activeChanged = new StringCollection();
        #endregion
    }
}
