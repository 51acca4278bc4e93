/*
 * DataColumn that also keeps the Page given to its named constructor; the default constructor
 * leaves Page null.
 */
namespace Brironix.UISigma.Layout {
	using System.Data;
	using System.Web.UI;

	public class ScaDataColumn : DataColumn {
		private Page m_objPage;
		//Default constructor;
		public ScaDataColumn () {
		}
		//constructor with Name
		public ScaDataColumn (string strName, Page objPage) : base(strName) {
			m_objPage = objPage;
			ColumnName = strName;
		}

		public Page Page {get {return m_objPage;}}
	}
}
