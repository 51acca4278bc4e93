/*
 * Small shared types: the key under which a DataColumn's item id is stored, the description of a
 * form a page opens on the client, and the paging counters that XmlDataStorage.ReadPage records
 * for each data ID and GetPagingInfo returns.
 */
namespace Brironix.UISigma.Behaviour {
	using System.Collections;

	public sealed class Properties {
		// The key of a column's item id in its ExtendedProperties.
		public const string ITEMID = "ItemID";

		/// <summary>
		/// The private constructor keeps the class from being created, so it serves only as a
		/// holder for its constant.
		/// </summary>
		private Properties() {
		}
	}

	/// <summary>
	/// A form that a page opens on the client; a derived page adds it to m_lstLaunchForms.
	/// </summary>
	public class LaunchForm {
		private string m_strID;
		private string m_strModule;
		private string m_strName;
		private bool m_blnModal;
		private bool m_blnProcessOnCancel;
		private IDictionary m_colInputs = new Hashtable();

		public string ID {get {return m_strID;} set {m_strID = value;}}
		public string Module {get {return m_strModule;} set {m_strModule = value;}}
		public string Name {get {return m_strName;} set {m_strName = value;}}
		public bool Modal {get {return m_blnModal;} set {m_blnModal = value;}}
		public bool ProcessOnCancel {get {return m_blnProcessOnCancel;} set {m_blnProcessOnCancel = value;}}
		/// <summary>
		/// The dictionary is created with the form and has no setter, so callers fill this one
		/// dictionary rather than replace it.
		/// </summary>
		public IDictionary Inputs {get {return m_colInputs;}}
	}

	public class PrintMonitor {
	}

	public class ManagerConfig {
	}

	public abstract class ScaPrintObject {
		public abstract void Execute();
	}

	public class PagingInfo {
		private int m_intPageSize;
		private int m_intCurrentPage;
		private int m_intPageCount;

		/// <summary>
		/// Only ReadPage creates these, after clamping, so CurrentPage is within 1..PageCount and
		/// PageCount is at least 1; 7 sets at size 3 give PageCount 3.
		/// </summary>
		internal PagingInfo(int intPageSize, int intCurrentPage, int intPageCount) {
			m_intPageSize = intPageSize;
			m_intCurrentPage = intCurrentPage;
			m_intPageCount = intPageCount;
		}

		public int PageSize {get {return m_intPageSize;}}
		public int CurrentPage {get {return m_intCurrentPage;}}
		public int PageCount {get {return m_intPageCount;}}
	}
}
