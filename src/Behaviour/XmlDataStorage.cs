namespace Brironix.UISigma.Behaviour {
	using System.Collections;
	using System.Xml;

	/// <summary>
	/// The data as XML: under the root, an element per data ID holding one element per item set,
	/// whose child elements are its items. Keeps the paging of each data ID that was paged.
	/// </summary>
	public class XmlDataStorage {
		private XmlDocument m_objDocument;
		private Hashtable m_colPagingInfo = new Hashtable();

		public XmlDataStorage(XmlDocument objDocument) {
			m_objDocument = objDocument;
		}

		public PagingInfo GetPagingInfo(string strDataID) {
			return (PagingInfo)m_colPagingInfo[strDataID];
		}

		/// <summary>
		/// Reads page intPageNumber (from 1, kept within the pages) of intPageSize item sets.
		/// </summary>
		internal ArrayList ReadPage(string strDataID, int intPageSize, int intPageNumber) {
			ArrayList arrAll = new ArrayList();
			foreach (XmlNode objData in m_objDocument.DocumentElement.ChildNodes) {
				if (objData.Name == strDataID) {
					foreach (XmlNode objSet in objData.ChildNodes) {
						if (objSet.NodeType == XmlNodeType.Element) {
							Hashtable colItems = new Hashtable();
							foreach (XmlNode objItem in objSet.ChildNodes) {
								if (objItem.NodeType == XmlNodeType.Element) {
									colItems[objItem.Name] = objItem.InnerText;
								}
							}
							arrAll.Add(colItems);
						}
					}
				}
			}
			int intPageCount = (arrAll.Count + intPageSize - 1) / intPageSize;
			if (intPageCount < 1)
				intPageCount = 1;
			if (intPageNumber > intPageCount)
				intPageNumber = intPageCount;
			if (intPageNumber < 1)
				intPageNumber = 1;
			m_colPagingInfo[strDataID] = new PagingInfo(intPageSize, intPageNumber, intPageCount);
			int intFirst = (intPageNumber - 1) * intPageSize;
			return arrAll.GetRange(intFirst, System.Math.Min(intPageSize, arrAll.Count - intFirst));
		}
	}
}
