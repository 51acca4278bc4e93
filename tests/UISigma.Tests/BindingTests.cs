/*
 * Tests the binding layer against one small XML document. The constructor builds bndOrder (page
 * size 1) with a child bndLines (page size 3, so only C1 to C3 load) and makes tabLines the data
 * source of grdLines. Each test then either calls the helpers directly, or sets OnLoaded and calls
 * Run with a query string. It asserts on the table rows, the binder positions and the storage's
 * paging info.
 */
namespace Brironix.UISigma.Tests {
	using Brironix.UISigma.Behaviour;
	using Brironix.UISigma.Layout;
	using System;
	using System.Collections;
	using System.Data;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Xml;
	using Xunit;

	/// <summary>
	/// Forms that bind an ItemBinderList to ItemSets read from a few lines of XML: an order, its
	/// seven lines and the parts of a line.
	/// </summary>
	public class BindingTests : FormPage {
		/// <summary>
		/// Seven Lines sets at page size 3 give (7 + 3 - 1) / 3 = 3 pages, the last holding only
		/// C7; Sub has three parts for the nested grid.
		/// </summary>
		private const string XML = "<data><Order><set><Customer>ACME</Customer></set></Order><Lines>"
			+ "<set><Code>C1</Code></set><set><Code>C2</Code></set><set><Code>C3</Code></set><set><Code>C4</Code></set>"
			+ "<set><Code>C5</Code></set><set><Code>C6</Code></set><set><Code>C7</Code></set></Lines>"
			+ "<Sub><set><Part>P1</Part></set><set><Part>P2</Part></set><set><Part>P3</Part></set></Sub></data>";

		private XmlDataStorage m_objStorage;
		private ScaDataGrid grdLines;
		/// <summary>
		/// Codes reads the txtCode column of this table; the tests expect that column to exist only
		/// after AddControlToForm("txtCode", ...) has run.
		/// </summary>
		private ScaDataTable tabLines = new ScaDataTable("grdLinesTable");

		public BindingTests() {
			XmlDocument objDocument = new XmlDocument();
			objDocument.LoadXml(XML);
			m_objStorage = new XmlDataStorage(objDocument);
			objBinderList = new ItemBinderList();
			// objBinderList must exist before the binders register into it. bndOrder is created
			// first because it is the parent of bndLines, so binding bndOrder also binds bndLines.
			ItemBinder bndOrder = new ItemBinder(objBinderList, "bndOrder", null, LoadModel("Order", 1));
			new ItemBinder(objBinderList, "bndLines", bndOrder, LoadModel("Lines", 3));
			grdLines = Add(new ScaDataGrid(), "grdLines");
			tabLines.ExtendedProperties["DataID"] = "Lines";
			grdLines.DataSource = tabLines;
			// txtCode has no control of its own; this entry points it at grdLines, and the tests
			// pass null as the control for it.
			lstControls["txtCode"] = grdLines;
		}

		/// <summary>
		/// ScaCall only stores page 1 under strDataID; ScaBind then copies it into this model's
		/// item sets, and without it the model stays empty. Every call overwrites the storage's
		/// paging info for strDataID.
		/// </summary>
		private ItemSet LoadModel(string strDataID, int intPageSize) {
			ItemSet objModel = new ItemSet(m_objStorage);
			objModel.ScaCall(this, strDataID, strDataID, intPageSize, 1, new ManagerConfig());
			objModel.ScaBind(objModel, strDataID);
			return objModel;
		}

		/// <summary>
		/// Each row adds its code and a comma, so an empty cell shows as ",," and an empty table
		/// gives "".
		/// </summary>
		private string Codes() {
			string strCodes = "";
			foreach (DataRow objRow in tabLines.Rows)
				strCodes += objRow["txtCode"] + ",";
			return strCodes;
		}

		/// <summary>
		/// Stands in for a rendered grid row, so the helpers that take a row can run without
		/// rendering; DataItem is the table's DefaultView row at intIndex.
		/// </summary>
		private static DataGridItem Row(DataTable objTable, int intIndex) {
			DataGridItem objItem = new DataGridItem(intIndex, intIndex, ListItemType.Item);
			objItem.DataItem = objTable.DefaultView[intIndex];
			return objItem;
		}

		[Fact]
		public void GridPagesThroughTheModel() {
			grdLines.PagesVisible = 2;
			PlaceHolder plh = Add(new PlaceHolder(), "plhgrdLines");
			string strTotal = null;
			OnLoaded = delegate {
				AddControlToForm("txtCode", "bndLines", null, "Code");
				grdLines.Binding = objBinderList.AddBinding("bndLines", "grdLines", null, "");
				objBinderList["bndOrder"].Bind(new SortedList());
				grdLines.FillPagingList();
				// The total is read from the last child the placeholder holds after
				// FillPagingList.
				strTotal = ((HtmlGenericControl)plh.Controls[plh.Controls.Count - 1]).InnerHtml;
			};
			// ">>" goes to page 3, after the two pages shown.
			Run("__EVENTTARGET=&gtgtgrdLines=+");
			Assert.Equal("Total: <B>3</B>", strTotal);
			// Page 3 starts at index (3 - 1) * 3 = 6 and takes min(3, 7 - 6) = 1 set, so only C7
			// remains.
			Assert.Equal("C7,", Codes());
			Assert.Equal(3, m_objStorage.GetPagingInfo("Lines").CurrentPage);
		}

		[Fact]
		public void PagesStayWithinTheData() {
			// No model has read Sub yet, so there is no paging info for it.
			Assert.Null(m_objStorage.GetPagingInfo("Sub"));
			// Page 9 is past the 3 pages and is clamped to 3; page 0 below is raised to 1.
			LoadModel("Lines", 3).ScaCall(this, "Lines", "Lines", 3, 9, new ManagerConfig());
			Assert.Equal(3, m_objStorage.GetPagingInfo("Lines").CurrentPage);
			LoadModel("Lines", 3).ScaCall(this, "Lines", "Lines", 3, 0, new ManagerConfig());
			Assert.Equal(1, m_objStorage.GetPagingInfo("Lines").CurrentPage);
		}

		[Fact]
		public void GridFormsFromGenericQueryTable() {
			ScaDataGrid grdQuery = Add(new ScaDataGrid(), "grdQuery");
			for (int i = 0; i < 4; i++)
				grdQuery.Columns.Add(new BoundColumn());
			ScaDataTable tabQuery = new ScaDataTable("grdQueryTable");
			tabQuery.Columns.Add("Code").Caption = "Code";
			tabQuery.Columns.Add("Name").Caption = "Customer";
			tabQuery.Rows.Add("C1", "<b>");
			tabQuery.ExtendedProperties["GenericQuery"] = true;
			tabQuery.ExtendedProperties["ReturnVal"] = "[Code]";
			tabQuery.ExtendedProperties["QueryDescription"] = "Customers";
			grdQuery.DataSource = tabQuery;
			lstControls["grdQueryTable"] = "grdQuery";
			lstControls["grdQuery"] = "lblQuery";
			Label lblQuery = Add(new Label(), "lblQuery");
			OnLoaded = delegate {
				// The asserts expect the ReturnVal field Code to be appended to this text.
				txtQuery.Text = "a|b|c";
				grdQuery.FormGridFromTable();
				// DataBind runs twice, and the asserts expect Name encoded only once (&lt;b&gt;)
				// and the GenericQuery flag cleared, so the second pass must not repeat the work.
				grdQuery.DataBind();
				grdQuery.DataBind();
			};
			Run("");
			Assert.Equal(5, grdQuery.Columns.Count);
			Assert.Equal("Customer", grdQuery.Columns[4].HeaderText);
			Assert.Equal("|1:Code|2:Name|", grdQuery.Attributes["GQMtitle"]);
			Assert.Equal("a|b|c|Code", txtQuery.Text);
			Assert.Equal("Customers", lblQuery.Text);
			Assert.Equal("&lt;b&gt;", tabQuery.Rows[0]["Name"]);
			Assert.Equal(false, tabQuery.ExtendedProperties["GenericQuery"]);
		}

		[Theory]
		[InlineData("", "ERP Web Client")]
		[InlineData("&sps=1", "ERP")]
		public void TitleComesFromTheResourceTexts(string strSps, string strTitle) {
			string strComposed = null;
			OnLoaded = delegate {strComposed = ComposeTitle("Orders");};
			Run("ccode=C1&year=2026&usrlan=ENG" + strSps);
			// With sps=1 the trailing title is expected to be "ERP"; otherwise it is "ERP Web
			// Client".
			Assert.Equal("C1-2026 - " + DateTime.Now.ToString("yyyy-MM-dd") + " - [Orders] - " + strTitle, strComposed);
		}

		[Fact]
		public void ResourceTextsAndConverters() {
			// The first binder registered, bndOrder, has a model; FindRscData hands back the one
			// static RscData that every ItemSet shares.
			RscData objRsc = objBinderList.GetFirstFoundModel().FindRscData();
			// A text that matches no entry on every attribute (here the language or the number)
			// gives "".
			Assert.Equal("", objRsc.GetByRef("SY", RscType.BehaviourMessage, "UIBEHAVIOUR", "DEU", 24));
			Assert.Equal("", objRsc.GetByRef("SY", RscType.BehaviourMessage, "UIBEHAVIOUR", "ENG", 99));
			// The yyyyMMddHHmm output drops the seconds, and a date alone gives midnight.
			Assert.Equal("202401311030", ScaTypeConverter.XmlStringToDate("2024-01-31T10:30:15"));
			Assert.Equal("202401310000", ScaTypeConverter.XmlStringToDate("2024-01-31"));
			Assert.Throws<FormatException>(() => ScaTypeConverter.XmlStringToDate("31.01.2024"));
			Assert.Equal("1", ScaTypeConverter.XmlStringToBoolean("true"));
			Assert.Equal("1", ScaTypeConverter.XmlStringToBoolean("1"));
			// The comparison is case-sensitive, so "True" gives "0", and a null value is simply
			// unequal and also gives "0".
			Assert.Equal("0", ScaTypeConverter.XmlStringToBoolean("True"));
			Assert.Equal("0", ScaTypeConverter.XmlStringToBoolean(null));
		}

		[Fact]
		public void BindingHelpersJoinControlsAndColumns() {
			ScaTextBox txtCustomer = Add(new ScaTextBox(), "txtCustomer");
			TextBox txtLoose = Add(new TextBox(), "txtLoose");
			OnLoaded = delegate {
				AddControlToForm("txtCustomer", "bndOrder", txtCustomer, "Customer");
				// No binder is named "", so AddBinding keeps no binding for it, and the test
				// expects the box to stay empty.
				AddControlToForm("txtLoose", "", txtLoose, "Loose");
				AddControlToForm("txtCode", "bndLines", null, "Code");
				objBinderList["bndOrder"].Bind(new SortedList());
				Assert.Equal("ACME", txtCustomer.Text);
				Assert.Equal("", txtLoose.Text);
				Assert.Equal("Customer", GetItemID(null, "txtCustomer"));
				Assert.Equal("ACME", GetValue(null, "txtCustomer"));
				Assert.Same(this, ((ScaDataColumn)tabLines.Columns["txtCode"]).Page);
				Assert.Equal("C1,C2,C3,", Codes());
				DataGridItem objRow = Row(tabLines, 2);
				// Inside a grid row, the item id is expected to be the item name, "_" and the row
				// index.
				Assert.Equal("Code_2", GetItemID(objRow, "txtCode"));
				Assert.Equal("C3", GetValue(objRow, "txtCode"));
				Assert.Equal(3, GetRowsCount((DataRowView)objRow.DataItem));
				Assert.True(IsLastRow((DataRowView)objRow.DataItem));
				// Row 2 is the last of the three rows and is expected not to be mandatory, unlike
				// row 1.
				Assert.False(CanBeMandatory(objRow));
				Assert.True(CanBeMandatory(Row(tabLines, 1)));

				txtCustomer.Text = "Brix";
				// Validate writes the box's text into bndOrder's set at position 0.
				objBinderList.Validate("txtCustomer");
				tabLines.Rows[1]["txtCode"] = "X2";
				// Validate reads the cell at the binder's position, so bndLines must be at 1
				// before X2 is taken from row 1.
				objBinderList.SetPosition("bndLines", 1);
				objBinderList.Validate(GetColumnExpression(tabLines, "txtCode"));
				objBinderList["bndOrder"].Bind(new SortedList());
				Assert.Equal("Brix", txtCustomer.Text);
				Assert.Equal("C1,X2,C3,", Codes());
			};
			Run("");
		}

		[Fact]
		public void NestedGridBindsTheRowsPosition() {
			ScaDataTable tabSub = new ScaDataTable("grdSubTable");
			lstControls["grdSubTable"] = grdLines;
			lstControls["txtPart"] = Add(new ScaDataGrid(), "grdSub");
			((ScaDataGrid)lstControls["txtPart"]).DataSource = tabSub;
			new ItemBinder(objBinderList, "bndSub", objBinderList["bndLines"], LoadModel("Sub", 3));
			OnLoaded = delegate {
				AddControlToForm("grdSubTable", "bndLines", null, "");
				// The grdSubTable column is expected to hold, for each row, the SortedList that
				// ItemBinder.Bind writes into a SortedList-typed column. This is how row 2 later
				// gives bndLines position 2.
				SetColumnBinderType("grdSubTable");
				AddControlToForm("txtCode", "bndLines", null, "Code");
				AddControlToForm("txtPart", "bndSub", null, "Part");
				objBinderList["bndOrder"].Bind(new SortedList());
				BindGridToDataTable(Row(tabLines, 2), "grdSubTable", "bndSub");
				Assert.Equal(2, objBinderList.GetPosition("bndLines"));
				Assert.Equal(3, tabSub.Rows.Count);
				Assert.Equal("P1", tabSub.Rows[0]["txtPart"]);
			};
			Run("");
		}

		[Fact]
		public void GenericEventsMoveAndChangeItemSets() {
			AddControlToForm("txtCode", "bndLines", null, "Code");
			// The asserts match this trace: LastPos 2, DecPos 1, InsBnd at 1 (C1, new, C2, C3),
			// IncPos 2, RemBnd drops C2, AppBnd adds a fourth set and moves to 3. Then FirstPos 0,
			// DecPos held at 0, and SetPos:9 and IncPos held at 3; junk changes nothing.
			ProcessGenericEventsData("bndLines:LastPos;junk;bndLines:DecPos;bndLines:InsBnd;bndLines:IncPos;bndLines:RemBnd;"
				+ "bndLines:AppBnd;bndLines:FirstPos;bndLines:DecPos;bndLines:SetPos:9;bndLines:IncPos");
			Assert.Equal(4, objBinderList.GetCount("bndLines"));
			Assert.Equal(3, objBinderList.GetPosition("bndLines"));
			// SetPos:2 is expected to give position 1, so the value counts from 1.
			ProcessGenericEventsData("bndLines:SetPos:2");
			Assert.Equal(1, objBinderList.GetPosition("bndLines"));
			objBinderList["bndLines"].Bind(new SortedList());
			Assert.Equal("C1,,C3,,", Codes());
		}

		[Theory]
		[InlineData("grdLines$ctl03$grdSub$ctl04$txtPart")]
		[InlineData("ctl00$Main$grdLines$ctl03$grdSub$ctl04$txtPart")]
		public void BinderPositionsFollowTheRowOfTheControl(string strUniqueID) {
			new ItemBinder(objBinderList, "bndSub", objBinderList["bndLines"], LoadModel("Sub", 3));
			// Each ctlNN segment is expected to give position NN minus 2: ctl03 gives bndLines 1
			// and ctl04 gives bndSub 2. The ctl00$Main$ prefix is expected to change nothing, and
			// the call returns the position of the binder passed.
			Assert.Equal(2, SetBindersPosition(strUniqueID, objBinderList["bndSub"]));
			Assert.Equal(2, objBinderList.GetPosition("bndSub"));
			Assert.Equal(1, objBinderList.GetPosition("bndLines"));
		}
	}
}
