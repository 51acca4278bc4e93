namespace Brironix.UISigma.Behaviour {
	using System.Collections;
	using System.Data;
	using System.Reflection;

	/// <summary>
	/// Binds a model's item sets to controls: a control shows the item set at the position, a
	/// DataColumn's table gets a row per item set.
	/// </summary>
	public class ItemBinder : IItemBinder, IBindItem {
		private string m_strName;
		private object m_objParent;
		private ItemSet m_objModel;
		private int m_intPosition = 0;
		internal ArrayList m_arrBindings = new ArrayList();
		private ArrayList m_arrChildren = new ArrayList();

		/// <summary>
		/// Registers the binder in objList, and under objParent when it has one.
		/// </summary>
		public ItemBinder(ItemBinderList objList, string strName, ItemBinder objParent, ItemSet objModel) {
			m_strName = strName;
			m_objModel = objModel;
			if (objParent == null) {
				m_objParent = objList;
			}
			else {
				m_objParent = objParent;
				objParent.m_arrChildren.Add(this);
			}
			objList.m_arrBinders.Add(this);
		}

		public string Name {get {return m_strName;}}
		public object Parent {get {return m_objParent;}}
		public ItemSet Model {get {return m_objModel;}}

		internal ArrayList ItemSets {
			get {return m_objModel == null ? new ArrayList() : m_objModel.m_arrItemSets;}
		}

		// Kept within the item sets.
		internal int Position {
			get {return m_intPosition;}
			set {m_intPosition = System.Math.Max(0, System.Math.Min(value, ItemSets.Count - 1));}
		}

		internal string GetItemValue(int intIndex, string strItemName) {
			if (intIndex >= ItemSets.Count)
				return "";
			object objValue = ((Hashtable)ItemSets[intIndex])[strItemName];
			return objValue == null ? "" : (string)objValue;
		}

		/// <summary>
		/// Sets the positions colPositions holds (binder name to position), writes the model into
		/// the bound controls, then binds the child binders.
		/// </summary>
		public void Bind(SortedList colPositions) {
			if (colPositions[m_strName] != null)
				Position = (int)colPositions[m_strName];
			ArrayList arrTables = new ArrayList();
			foreach (ItemBinding objBinding in m_arrBindings) {
				DataColumn objColumn = objBinding.m_objControl as DataColumn;
				if (objColumn != null) {
					if (!arrTables.Contains(objColumn.Table))
						arrTables.Add(objColumn.Table);
				}
				else if (objBinding.m_objControl != null) {
					objBinding.m_objControl.GetType().InvokeMember("Text", BindingFlags.SetProperty, null, objBinding.m_objControl, new object[] {GetItemValue(Position, objBinding.m_strItemName)});
				}
			}
			foreach (DataTable objTable in arrTables) {
				objTable.Rows.Clear();
				for (int i = 0; i < ItemSets.Count; i++) {
					DataRow objRow = objTable.NewRow();
					foreach (ItemBinding objBinding in m_arrBindings) {
						DataColumn objColumn = objBinding.m_objControl as DataColumn;
						if (objColumn == null || objColumn.Table != objTable)
							continue;
						if (objColumn.DataType == typeof(SortedList)) {
							// What BindGridToDataTable hands back to Bind for a grid nested in this row.
							SortedList colRowPositions = new SortedList();
							colRowPositions[m_strName] = i;
							objRow[objColumn] = colRowPositions;
						}
						else
							objRow[objColumn] = GetItemValue(i, objBinding.m_strItemName);
					}
					objTable.Rows.Add(objRow);
				}
			}
			foreach (ItemBinder objChild in m_arrChildren) {
				objChild.Bind(colPositions);
			}
		}
	}
}
