namespace Brironix.UISigma.Behaviour {
	using System.Collections;

	public class SearchCondition {
		private string m_strFieldID;
		private string m_strOperator;
		private string m_strValue;
		private string m_strSecondValue;

		public string FieldID {get {return m_strFieldID;} set {m_strFieldID = value;}}
		public string Operator {get {return m_strOperator;} set {m_strOperator = value;}}
		public string Value {get {return m_strValue;} set {m_strValue = value;}}
		public string SecondValue {get {return m_strSecondValue;} set {m_strSecondValue = value;}}
	}

	/// <summary>
	/// The search conditions of an advanced search.
	/// </summary>
	public class QueryFilter : ArrayList {
		public QueryFilter() {
		}

		// An empty filter; the text is not parsed.
		public QueryFilter(string strFilter) {
		}
	}

	public class QueryFieldDescription {
		private string m_strID;
		private string m_strDescription;
		private string m_strType;

		public QueryFieldDescription(string strID, string strDescription, string strType) {
			m_strID = strID;
			m_strDescription = strDescription;
			m_strType = strType;
		}

		public string ID {get {return m_strID;}}
		public string Description {get {return m_strDescription;}}
		public string Type {get {return m_strType;}}
	}

	/// <summary>
	/// The fields a generic query offers, as QueryFieldDescription items.
	/// </summary>
	public class QueryStructure : ArrayList {
	}
}
