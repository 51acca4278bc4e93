<%@ Page Language="C#" Inherits="Brironix.UISigma.Layout.Page" %>
<%@ Register TagPrefix="sca" Namespace="Brironix.UISigma.Layout" Assembly="Brironix.UISigma.Layout" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="Brironix.UISigma.Behaviour" %>
<%@ Import Namespace="Brironix.UISigma.Layout" %>
<%-- An order form as a generated ERP form joins the library: its header and its paged lines are
     bound through an ItemBinderList to models read from App_Data/Order.xml, kept in the session. --%>
<script runat="server">
	protected string m_strTitle;

	private ItemSet GetModel(string strDataID, int intPageSize)
	{
		ItemSet objModel = (ItemSet)Session[strDataID];
		if (objModel == null)
		{
			XmlDataStorage objStorage = (XmlDataStorage)Session["storage"];
			if (objStorage == null)
			{
				XmlDocument objDocument = new XmlDocument();
				objDocument.Load(Server.MapPath("App_Data/Order.xml"));
				Session["storage"] = objStorage = new XmlDataStorage(objDocument);
			}
			objModel = new ItemSet(objStorage);
			objModel.ScaCall(this, strDataID, strDataID, intPageSize, 1, new ManagerConfig());
			objModel.ScaBind(objModel, strDataID);
			Session[strDataID] = objModel;
		}
		return objModel;
	}

	protected override void OnLoad(EventArgs e)
	{
		objBinderList = new ItemBinderList();
		new ItemBinder(objBinderList, "bndOrder", null, GetModel("Order", 1));
		new ItemBinder(objBinderList, "bndLines", objBinderList["bndOrder"], GetModel("Lines", 3));
		ScaDataTable tabLines = new ScaDataTable("grdLinesTable");
		tabLines.ExtendedProperties["DataID"] = "Lines";
		grdLines.DataSource = tabLines;
		lstControls["txtCode"] = grdLines;
		lstControls["txtQty"] = grdLines;
		AddControlToForm("txtCustomer", "bndOrder", txtCustomer, "Customer");
		AddControlToForm("dtmDate", "bndOrder", dtmDate, "Date");
		AddControlToForm("chkUrgent", "bndOrder", chkUrgent, "Urgent");
		AddControlToForm("txtCode", "bndLines", null, "Code");
		AddControlToForm("txtQty", "bndLines", null, "Qty");
		grdLines.Binding = objBinderList.AddBinding("bndLines", "grdLines", null, "");
		chkUrgent.CheckedChanged += delegate { lblStatus.Text = "Priority changed on the server"; };

		if (IsPostBack)
		{
			objBinderList.Validate("txtCustomer");
			objBinderList.Validate("dtmDate");
			objBinderList.Validate("chkUrgent");
			ProcessGenericEventsData(txtGenericEventsData.Value);
			txtGenericEventsData.Value = "";
			if (txtCustomer.Text == "")
			{
				PushValidatingControl(txtCustomer);
				SetError(txtCustomer, "Customer is required.", SevLevel.UnexpectedError);
				PopValidatingControl();
			}
		}
		// The pager's buttons must stand before the postback's click is raised.
		grdLines.FillPagingList();
		base.OnLoad(e);
	}

	protected override void OnPreRender(EventArgs e)
	{
		objBinderList["bndOrder"].Bind(new SortedList());
		grdLines.DataBind();
		grdLines.FillPagingList();
		m_strTitle = ComposeTitle("Order");
		base.OnPreRender(e);
	}
</script>
<html>
<head>
	<title><%= m_strTitle %></title>
	<script src="UISigma.js"></script>
</head>
<body>
<form id="frmMain" runat="server">
	<asp:TextBox id="txt__SubmitControlID__" runat="server" style="display:none" />
	<asp:TextBox id="txt__SearchButtonID__" runat="server" style="display:none" />
	<asp:TextBox id="txt__AdvSearch__" runat="server" style="display:none" />
	<asp:TextBox id="txtQuery" runat="server" style="display:none" />
	<input type="hidden" id="txtGenericEventsData" runat="server" />
	<input type="hidden" id="txtClientDataStorage" runat="server" />
	<input type="hidden" id="__InitiallyCollapsed" runat="server" />
	<input type="hidden" id="__LaunchedForms" runat="server" />
	<input type="hidden" id="__SubmitLFID" runat="server" />
	<asp:PlaceHolder id="outParametersPlaceHolder" runat="server" Visible="false" />
	<h3><%= m_strTitle %></h3>
	<asp:TextBox id="txtError" runat="server" ReadOnly="true" Width="400" />
	<table>
		<tr><td><sca:ScaControlLabel id="lblCustomer" runat="server" Text="Customer" /></td>
			<td><sca:ScaTextBox id="txtCustomer" runat="server" ValueCase="Upper" /></td></tr>
		<tr><td><sca:ScaControlLabel id="lblDate" runat="server" Text="Date" /></td>
			<td><sca:ScaDateTime id="dtmDate" runat="server" /></td></tr>
		<tr><td><sca:ScaControlLabel id="lblUrgent" runat="server" Text="Priority" /></td>
			<td><sca:ScaCheckBox id="chkUrgent" runat="server" checkedLabel="Urgent" uncheckedLabel="Normal" fireCheck="1" />
				<sca:ScaLabel id="lblStatus" runat="server" /></td></tr>
	</table>
	<sca:ScaDataGrid id="grdLines" runat="server" AutoGenerateColumns="false" PagesVisible="2">
		<Columns>
			<asp:BoundColumn DataField="txtCode" HeaderText="Code" />
			<asp:BoundColumn DataField="txtQty" HeaderText="Qty" />
		</Columns>
	</sca:ScaDataGrid>
	<asp:PlaceHolder id="plhgrdLines" runat="server" />
	<p><asp:Button id="btnSave" runat="server" Text="Save" /></p>
</form>
</body>
</html>
