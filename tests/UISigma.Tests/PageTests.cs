/*
 * Each test adds its controls with Add, serves the page through Run, then checks the rendered
 * Output or the controls' state. Checks that need the live request, such as those on Request or
 * Session, sit in OnLoaded, which OnLoad calls while the request is being processed. A test that
 * needs a second request builds a new FormPage for it. A test that never calls Run only calls page
 * members directly.
 */
namespace Brironix.UISigma.Tests {
	using Brironix.UISigma.Behaviour;
	using Brironix.UISigma.Layout;
	using System;
	using System.Collections.Specialized;
	using System.Drawing;
	using System.IO.Compression;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Xunit;

	/// <summary>
	/// Each test is a form deriving from Page, served once to a request made here.
	/// </summary>
	public class PageTests : FormPage {
		/// <summary>
		/// Reads back the hidden field that the page fills with its client-side state.
		/// </summary>
		private string ClientData {get {return ((HtmlInputHidden)FindControl("txtClientDataStorage")).Value;}}

		[Fact]
		public void DateTimeShowsItsValueInFormat() {
			// The text is stored year first but rendered day first with dots; validValue loses its
			// time part, and Text itself stays unchanged.
			ScaDateTime dtm = Add(new ScaDateTime(), "dtmDue");
			dtm.Text = "2024-01-31";
			dtm.Attributes["validValue"] = "2024-01-15T10:30";
			Run("");
			Assert.Contains("value=\"31.01.2024\"", Output);
			Assert.Contains("validValue=\"15.01.2024\"", Output);
			Assert.Equal("2024-01-31", dtm.Text);
		}

		/// <summary>
		/// A posted day.month.year becomes the twelve-digit year-month-day-hour-minute form with
		/// zero time, an empty post clears the text, and an impossible date leaves the previous
		/// text in place.
		/// </summary>
		[Theory]
		[InlineData("05.02.2024", "202402050000")]
		[InlineData("", "")]
		[InlineData("32.13.2024", "202401311200")]
		public void DateTimeTakesThePostedDate(string strPosted, string strExpected) {
			ScaDateTime dtm = Add(new ScaDateTime(), "dtmDue");
			dtm.ItemType = "date";
			dtm.Text = "202401311200";
			Run("__EVENTTARGET=&dtmDue=" + strPosted);
			Assert.Equal(strExpected, dtm.Text);
		}

		[Fact]
		public void TextBoxNoPostDataKeepsItsText() {
			ScaTextBoxNoPostData txt = Add(new ScaTextBoxNoPostData(), "txtFixed");
			txt.Text = "kept";
			Run("__EVENTTARGET=&txtFixed=posted");
			Assert.Equal("kept", txt.Text);
		}

		/// <summary>
		/// Naming a control in txt__SubmitControlID__ raises that control's change event, for a
		/// check box and for a text box alike.
		/// </summary>
		[Fact]
		public void SubmittedControlRaisesItsEvent() {
			ScaCheckBox chk = Add(new ScaCheckBox(), "chkClosed");
			bool blnChecked = false;
			chk.CheckedChanged += delegate {blnChecked = true;};
			Run("__EVENTTARGET=&txt__SubmitControlID__=chkClosed");
			Assert.True(blnChecked);

			// A second page is needed because this one has already served its request.
			FormPage page = new FormPage();
			ScaTextBox txtOther = page.Add(new ScaTextBox(), "txtName");
			bool blnChanged = false;
			txtOther.TextChanged += delegate {blnChanged = true;};
			page.Run("__EVENTTARGET=&txt__SubmitControlID__=txtName");
			Assert.True(blnChanged);
		}

		/// <summary>
		/// A warning turns the indicator yellow but leaves the value valid; an unexpected error
		/// turns it red and marks it invalid. The messages are joined in the tooltip and in
		/// txtError, and the control's ID goes into the client data. Popping the control and
		/// setting an empty error clears both.
		/// </summary>
		[Fact]
		public void SetErrorMarksTheValidatingControl() {
			ScaTextBox txt = Add(new ScaTextBox(), "txtCustomer");
			OnLoaded = delegate {
				txt.Text = "bad";
				PushValidatingControl(txt);
				SetError(txt, "Check. ", SevLevel.Warning);
				Assert.Equal(Color.Yellow, GetIndicatorLabelForeColor("", "txtCustomerValid"));
				Assert.False(IsValueInvalid(txt));
				SetError(txt, "Wrong.", SevLevel.UnexpectedError);
				Assert.Equal(Color.Red, GetIndicatorLabelForeColor("", "txtCustomerValid"));
				Assert.Equal("Check. Wrong.", GetIndicatorLabelToolTip("", "txtCustomerValid"));
				Assert.True(IsValueInvalid(txt));
				Assert.Equal("Check. Wrong.", ((TextBox)FindControl("txtError")).Text);
				Assert.Equal("|||txtCustomer|", ClientData);
				PopValidatingControl();
				SetError("");
				Assert.False(IsValueInvalid(txt));
				Assert.Equal("", ((TextBox)FindControl("txtError")).Text);
			};
			Run("");
		}

		/// <summary>
		/// The advanced-search box sets the mode: empty means a plain query, "info" asks for field
		/// information, and a "filter:" prefix holds pipe-separated conditions. Within a value,
		/// &amp;vr; stands for a pipe and &amp;amp; for an ampersand. SetFieldInfo writes the field
		/// list back into the same box.
		/// </summary>
		[Fact]
		public void AdvancedSearchReadsTheFilter() {
			OnLoaded = delegate {
				Assert.Equal(GenericQueryMode.DoQuery, QueryMode);
				Assert.Empty(QueryFilter);
				txt__AdvSearch__.Text = "info";
				Assert.Equal(GenericQueryMode.GetInfo, QueryMode);
				txt__AdvSearch__.Text = "filter:Name|like|a&vr;b|x&amp;y|Qty|>|1|";
				Assert.Equal(GenericQueryMode.SearchFilter, QueryMode);
				QueryFilter objFilter = QueryFilter;
				Assert.Equal(2, objFilter.Count);
				SearchCondition objFirst = (SearchCondition)objFilter[0];
				Assert.Equal("Name|like|a|b|x&y", objFirst.FieldID + "|" + objFirst.Operator + "|" + objFirst.Value + "|" + objFirst.SecondValue);
				Assert.Equal("Qty", ((SearchCondition)objFilter[1]).FieldID);
				QueryStructure objStructure = new QueryStructure();
				objStructure.Add(new QueryFieldDescription("Name", "Customer", "string"));
				SetFieldInfo(objStructure);
				Assert.Equal("fields:Name|Customer|string|", txt__AdvSearch__.Text);
			};
			Run("");
		}

		/// <summary>
		/// QueryString adds the current date and the remote address to the URL values. The
		/// credentials script prefers sid, then lid, and otherwise falls back to usr and pwd, all
		/// URL-encoded.
		/// </summary>
		[Fact]
		public void UrlParametersAndCredentials() {
			NameValueCollection colValues = null;
			OnLoaded = delegate {colValues = QueryString(Request);};
			Run("sid=abc&usrlan=ENG");
			Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), colValues["logdate"]);
			Assert.Equal("ENG", colValues["usrlan"]);
			Assert.Contains("remoteaddr", colValues.AllKeys);
			// Under Mono the session server is not reached, so the sid has no session.
			Assert.True(m_blnIsUnauthorized);
			Assert.Null(GetBOContext(Request));
			Assert.Equal("sid=abc", GetCredentialsJS(colValues));

			bool blnUnauthorized = false;
			FormPage page = new FormPage();
			page.OnLoaded = delegate {colValues = GetQueryString(page.Request, ref blnUnauthorized);};
			page.Run("sid=abc&lid=L%201");
			Assert.False(blnUnauthorized);
			colValues.Remove("sid");
			Assert.Equal("lid=L+1", GetCredentialsJS(colValues));
			colValues.Remove("lid");
			colValues["usr"] = "a b";
			Assert.Equal("usr=a+b&pwd=", GetCredentialsJS(colValues));
		}

		/// <summary>
		/// Session keys present at RegisterSessionVars survive ClearSessionVars; keys added after
		/// it are removed.
		/// </summary>
		[Fact]
		public void SessionVarsRegisteredStay() {
			OnLoaded = delegate {
				Session["kept"] = 1;
				RegisterSessionVars();
				Session["added"] = 2;
				ClearSessionVars();
				Assert.Equal(1, Session["kept"]);
				Assert.Null(Session["added"]);
			};
			Run("");
		}

		/// <summary>
		/// Collapsing the same block twice stores its ID only once, both in the hidden field and in
		/// the client data.
		/// </summary>
		[Fact]
		public void CollapsedBlocksAreStored() {
			Label lblBlock = Add(new Label(), "lblBlock");
			OnLoaded = delegate {
				SetInitialCollapse(lblBlock);
				SetInitialCollapse(lblBlock);
				Assert.Equal("lblBlock;", ((HtmlInputHidden)FindControl("__InitiallyCollapsed")).Value);
				Assert.Equal("||lblBlock;||", ClientData);
			};
			Run("");
		}

		/// <summary>
		/// The header reaches the request through WorkerRequest; gzip in Accept-Encoding makes the
		/// response filter a GZipStream, and a page served without the header does not compress.
		/// </summary>
		[Fact]
		public void ResponseIsCompressedForGzip() {
			Headers["Accept-Encoding"] = "gzip, deflate";
			Run("");
			Assert.IsType<GZipStream>(Response.Filter);
			Assert.False(new FormPage().Run("").Compress);
		}

		/// <summary>
		/// ChangeStyles copies the label's text and visibility into the column, and a zero-percent
		/// item width gives it the grHidden class. When the named control is absent and the label
		/// hidden, the column is hidden with an empty header.
		/// </summary>
		[Fact]
		public void TemplateColumnTakesLabelAndVisibility() {
			ScaTemplateColumn col = new ScaTemplateColumn();
			col.ControlName = "txtCode";
			col.ItemStyle.Width = Unit.Percentage(0);
			Add(new ScaDataGrid(), "grdLines").Columns.Add(col);
			Add(new ScaTextBox(), "txtCode");
			Label lbl = new Label();
			lbl.Text = "Code";
			OnLoaded = delegate {
				col.ChangeStyles(lbl);
				Assert.True(col.Visible);
				Assert.Equal("Code", col.HeaderText);
				Assert.Equal("grHidden", col.ItemStyle.CssClass);
				col.ControlName = "txtMissing";
				lbl.Visible = false;
				col.ChangeStyles(lbl);
				Assert.False(col.Visible);
				Assert.Equal("", col.HeaderText);
			};
			Run("");
		}

		/// <summary>
		/// Records that Print called Execute.
		/// </summary>
		private class PrintObject : ScaPrintObject {
			public bool Executed;
			public override void Execute() {Executed = true;}
		}

		/// <summary>
		/// Runs without a request: closing sets the transfer and cancel flags and shows the output
		/// parameters again. EscapeJS backslash-escapes backslashes and both quote marks, and
		/// StartAction returns false for these empty arguments.
		/// </summary>
		[Fact]
		public void DialogAndMisc() {
			PrintObject objPrint = new PrintObject();
			Print(null, objPrint);
			Assert.True(objPrint.Executed);
			outParametersPlaceHolder.Visible = false;
			CloseOk();
			CloseCancel();
			Assert.True(outParametersPlaceHolder.Visible && blnTransferOuts && blnCloseCancel);
			Assert.Equal("a\\\\b\\\"c\\'d", EscapeJS("a\\b\"c'd"));
			Assert.Equal("PDF", PrintExportFormat);
			Assert.Equal("", DumpControlSets());
			Assert.False(StartAction(false, "", "", 0, null, "", false));
		}
	}
}
