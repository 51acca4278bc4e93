namespace Brironix.UISigma.Behaviour {
	using System.Collections;

	/// <summary>
	/// A model on an XmlDataStorage: its item sets, each a table of item name to value.
	/// </summary>
	public class ItemSet {
		private static RscData m_objRscData;
		private XmlDataStorage m_objStorage;
		private Hashtable m_colPages = new Hashtable();
		internal ArrayList m_arrItemSets = new ArrayList();

		public ItemSet(XmlDataStorage objStorage) {
			m_objStorage = objStorage;
		}

		public XmlDataStorage XmlDataStorage {get {return m_objStorage;}}

		/// <summary>
		/// Reads page intPageNumber of intPageSize item sets of strItemData and keeps it under
		/// strItemData2 for ScaBind.
		/// </summary>
		public void ScaCall(ILayoutContainer objContainer, string strItemData, string strItemData2, int intPageSize, int intPageNumber, ManagerConfig objConfig) {
			m_colPages[strItemData2] = m_objStorage.ReadPage(strItemData, intPageSize, intPageNumber);
		}

		public void ScaBind(ItemSet objSource, string strItemData) {
			ArrayList arrPage = (ArrayList)objSource.m_colPages[strItemData];
			if (arrPage != null)
				m_arrItemSets = new ArrayList(arrPage);
		}

		public RscData FindRscData() {
			if (m_objRscData == null)
				m_objRscData = new RscData();
			return m_objRscData;
		}

		public string GetStrTotal() {
			return FindRscData().GetByRef("SY", RscType.BehaviourMessage, "UIBEHAVIOUR", "ENG", 26);
		}
	}
}
