/*
 * DataGrid bound to a DataTable that builds its own pager and generic-query columns.
 * FillPagingList reads paging info from the binding's model storage and fills the placeholder
 * named "plh" plus UniqueID with arrow buttons, page links and a total. Each page link clicks a
 * hidden button that follows it, and every button routes to MovePage, which asks the model for the
 * page in its CommandArgument and rebinds. FormGridFromTable adds one bound column per table
 * column and updates the txtQuery box and a label on the page. DataBind HTML-encodes string cells
 * once for grids built that way.
 */
namespace Brironix.UISigma.Layout {
	using Brironix.UISigma.Behaviour;
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Data;

	public class ScaDataGrid : DataGrid {
		/// <summary>
		/// Hides the base Page with the project's Page type, whose FindControl, objBinderList,
		/// lstControls and GetProperty members are used below.
		/// </summary>
		public new Page Page {
			get {return (Page)base.Page;}
		}

		// new page functionality
		// this variable contains a count of pages, visible to user
		private int m_iPagesVisible = 0;
		public int PagesVisible {get {return m_iPagesVisible;} set {m_iPagesVisible = value;}}

		private ItemBinding m_binding;	
		public ItemBinding Binding {get {return m_binding;} set {m_binding = value;}}

		public Boolean ReadOnly {
			get {
				return (DataSource as IControl).ReadOnly;
			}
		}

		/// <summary>
		/// Returns null when the table has no DataID or no binding is set; otherwise the model's
		/// storage supplies the paging info.
		/// </summary>
		private PagingInfo GetPageInfo() {
			string itemDataID = (string)((DataTable)DataSource).ExtendedProperties["DataID"];
			if (itemDataID == null)
				return null;
			return (m_binding == null) ? null : m_binding.Parent.Model.XmlDataStorage.GetPagingInfo(itemDataID);
		}

		public void FillPagingList() {
			PlaceHolder holder = (PlaceHolder) Page.FindControl("plh" + UniqueID);
			// No pager is built without the placeholder; the zero check also keeps iPageStep, a
			// divisor below, from being zero.
			if (holder != null && PagesVisible != 0) {
				// retrieve information about paging
				PagingInfo info = GetPageInfo();

				// Cleared first so repeated calls do not stack controls; with one page or no info
				// the placeholder stays empty.
				holder.Controls.Clear();
				if (info != null && info.PageCount > 1) {
					// compose new control div
					int iPageStep = (PagesVisible > 1) ? PagesVisible - 1 : PagesVisible;		// step from one window's first page to the next
					// Windows overlap by one page: with PagesVisible 5 the step is 4, so pages
					// 1-5, 5-9, 9-13. CurrentPage 6 gives ((5/4)*4)+1 = 5.
					int iFirstPage = (((info.CurrentPage - 1) / iPageStep) * iPageStep) + 1;	// calculated number of first visible page
					bool blnEnabled = info.CurrentPage > iPageStep;
					// "<<" goes to the page just before the window, e.g. 4 for a window starting
					// at 5; it is enabled once CurrentPage passes the first step.
					holder.Controls.Add(CreateButton("<<", blnEnabled ? "cnGridButtonBB" : "cnGridButtonBBd", blnEnabled, true, (iFirstPage-1).ToString()));
					blnEnabled = info.CurrentPage != 1;
					holder.Controls.Add(CreateButton("<", blnEnabled ? "cnGridButtonB" : "cnGridButtonBd", blnEnabled, true, (info.CurrentPage-1).ToString()));
					int i = 0;
					while (iFirstPage + i <= info.PageCount && i < PagesVisible) {
						// Link and button must stay adjacent in this order, because the link's
						// onclick clicks its nextSibling. The current page appears as a plain SPAN
						// and its button is disabled.
						holder.Controls.Add(CreateLink((i + iFirstPage).ToString(), (i + iFirstPage) != info.CurrentPage));
						holder.Controls.Add(CreateButton((i + iFirstPage).ToString(), "", (i + iFirstPage) != info.CurrentPage, false, (i + iFirstPage).ToString()));
						i++;
					}
					blnEnabled = info.PageCount != info.CurrentPage;
					holder.Controls.Add(CreateButton(">", blnEnabled ? "cnGridButtonF" : "cnGridButtonFd", blnEnabled, true, (info.CurrentPage+1).ToString()));
					// ">>" targets the page after the window, e.g. 10 for window 5 with
					// PagesVisible 5, and is enabled only when that window ends before PageCount.
					blnEnabled = iFirstPage + PagesVisible - 1 < info.PageCount;
					holder.Controls.Add(CreateButton(">>", blnEnabled ? "cnGridButtonFF" : "cnGridButtonFFd", blnEnabled, true, (iFirstPage+PagesVisible).ToString()));
					holder.Controls.Add(CreateTotalLabel(info.PageCount));
				}
			}
		}
	
		public HtmlControl CreateTotalLabel(int intPageCount) {
			HtmlGenericControl objLabel = new HtmlGenericControl("SPAN");
			objLabel.Attributes["class"] = "cnGridPagesTotal";
			// The total's caption comes from the first model found in the page's binder list; the
			// count is written in bold.
			objLabel.InnerHtml = Page.objBinderList.GetFirstFoundModel().GetStrTotal() + ": <B>"+intPageCount.ToString()+"</B>";
			return objLabel;
		}
	
		/// <summary>
		/// Enabled pages become anchors whose click is forwarded to the next sibling and cancelled;
		/// the disabled one, the current page, is a SPAN.
		/// </summary>
		public HtmlControl CreateLink(string strCaption, bool blnEnabled) {
			if (blnEnabled) {
				HtmlAnchor objLink = new HtmlAnchor();
				objLink.InnerHtml = strCaption;
				objLink.HRef = "about:blank";
				objLink.Attributes["class"] = "cnGridPage";
				objLink.Attributes["onclick"] = "nextSibling.click();return false;";
				return objLink;
			}
			else {
				HtmlGenericControl objSpan = new HtmlGenericControl("SPAN");
				objSpan.InnerHtml = strCaption;
				objSpan.Attributes["class"] = "cnGridPageCurrent";
				return objSpan;
			}
		}
		
		/// <summary>
		/// blnVisible true gives a one-space caption styled by the CSS class; false keeps the
		/// caption but hides the button. Example: "&lt;&lt;" gets the ID "ltlt" plus UniqueID, page
		/// "3" gets "3" plus UniqueID.
		/// </summary>
		public Button CreateButton (string strCaption, string strCssClass, bool blnEnabled, bool blnVisible, string strCommand) {
			Button objButton = new Button();
			objButton.Text = blnVisible ? " " : strCaption;
			if (strCssClass != "") {
				objButton.CssClass = strCssClass;
			}
			objButton.ID = strCaption.Replace("<", "lt").Replace(">", "gt") + UniqueID;
			objButton.Attributes["onfocus"] = "Help(this.title);";
			objButton.Attributes["onblur"] = "Help('');";
			objButton.Attributes["onclick"] = "collapsePanViewStorage(this.parentElement);";
			// Every pager button leads to MovePage; CommandArgument holds the target page number.
			objButton.Click += new System.EventHandler(MovePage);
			objButton.Enabled = blnEnabled;
			if (!blnVisible) {
				objButton.Style["visibility"]="hidden";
				objButton.Style["display"]="none";
			}
			objButton.CommandArgument = strCommand;
			return objButton;
		}

		private bool _isAutoGenerated = false;
		
		static char[] m_arTrimChars = {'[', ']'};

		public override void DataBind() {
			// The table's strings are encoded once; it is marked so that a later DataBind leaves them.
			if (_isAutoGenerated && ((DataTable)DataSource).ExtendedProperties["HtmlEncoded"] == null) {
				DataTable table = (DataTable)DataSource;
				table.ExtendedProperties["HtmlEncoded"] = true;
				foreach (DataRow row in table.Rows) {
					foreach (DataColumn col in table.Columns) {
						string val = row[col] as string;
						if (val != null) {
							row[col] = HttpUtility.HtmlEncode(val);
						}
					}
				}
			}

			base.DataBind();
		}

		/// <summary>
		/// Work happens only when the table's GenericQuery property is true; the flag is reset to
		/// false afterwards, so a second call adds no columns.
		/// </summary>
		public void FormGridFromTable() {
			_isAutoGenerated = true;
			DataTable classificationTable = (DataTable)DataSource;
			if (classificationTable != null && classificationTable.ExtendedProperties["GenericQuery"] != null && (bool)(classificationTable.ExtendedProperties["GenericQuery"]) == true) {
				// The first three columns are kept; all columns after them are replaced by the
				// table's columns.
				while (Columns.Count > 3) {
					Columns.RemoveAt(3);
				}
				Attributes["GQMtitle"] = "|";
				for (int i = 0; i < classificationTable.Columns.Count; i++) {
					BoundColumn column = new BoundColumn();
					column.DataField = classificationTable.Columns[i].ColumnName;
					column.HeaderStyle.CssClass = "grHead";
					column.ItemStyle.CssClass = "grCell";
					column.DataFormatString = "<SPAN value=\"{0:S}\">{0:S}&nbsp</SPAN>";
					column.HeaderText = classificationTable.Columns[i].Caption;
					// GQMtitle lists 1-based positions and fields, e.g. "|1:Code|2:Name|".
					Attributes["GQMtitle"] = Attributes["GQMtitle"] + Convert.ToString(i + 1) + ":" + column.DataField + "|";
					Columns.Add(column);
				}
				classificationTable.ExtendedProperties["GenericQuery"] = false;
				TextBox txtQuery = (TextBox) Page.FindControl("txtQuery");
				// The fourth '|'-separated part holds the ReturnVal with its square brackets
				// trimmed: "a|b|c" becomes "a|b|c|X" for "[X]", and a longer text has its fourth
				// part replaced.
				if (txtQuery.Text != null && txtQuery.Text != "") {
					string[] values = txtQuery.Text.Split('|');
					if (values.Length < 4) {
						txtQuery.Text = txtQuery.Text + "|" + ((string)classificationTable.ExtendedProperties["ReturnVal"]).Trim(m_arTrimChars);
					} else {
						values[3] = ((string)classificationTable.ExtendedProperties["ReturnVal"]).Trim(m_arTrimChars);
						txtQuery.Text = string.Join("|", values);
					}
				}
				// The label's ID is found by looking up the table's Name in lstControls and then
				// looking up that result again.
				string label = (string)Page.lstControls[Page.lstControls[((IControl)classificationTable).Name]];
				((Label)Page.FindControl(label)).Text = (string)classificationTable.ExtendedProperties["QueryDescription"];
			}
		}

		/// <summary>
		/// Page size comes from the current paging info and the page number from the clicked
		/// button; the model is called, rebound for this DataID, and the parent then binds with an
		/// empty sorted list.
		/// </summary>
		public void MovePage(object sender, EventArgs e) {
			string strItemData = (string)((DataTable)DataSource).ExtendedProperties["DataID"];
			PagingInfo info = GetPageInfo();
			m_binding.Parent.Model.ScaCall(
				(ILayoutContainer)((System.Web.UI.Control)sender).Page, strItemData, strItemData, 
				info.PageSize, Convert.ToInt32(((Button) sender).CommandArgument), new ManagerConfig());
			m_binding.Parent.Model.ScaBind(m_binding.Parent.Model, strItemData);
			m_binding.Parent.Bind(new System.Collections.SortedList());
		}
	}
}
