namespace Brironix.UISigma.Layout {
	using Brironix.UISigma.Behaviour;
	using System.Data;

	/// <summary>
	/// The DataTable a grid's DataSource must be: an IControl named by its table name.
	/// </summary>
	public class ScaDataTable : DataTable, IControl {
		private bool m_blnReadOnly = false;

		public ScaDataTable(string strName) : base(strName) {
		}

		public string Name {get {return TableName;}}
		public bool ReadOnly {get {return m_blnReadOnly;} set {m_blnReadOnly = value;}}
	}
}
