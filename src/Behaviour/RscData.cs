namespace Brironix.UISigma.Behaviour {
	using System.Xml;

	/// <summary>
	/// Texts from the resource XML embedded in the library.
	/// </summary>
	public class RscData {
		private XmlDocument m_objTexts = new XmlDocument();

		public RscData() {
			m_objTexts.Load(typeof(RscData).Assembly.GetManifestResourceStream("Brironix.UISigma.Behaviour.RscData.xml"));
		}

		/// <summary>
		/// The text, or "" when there is none.
		/// </summary>
		public string GetByRef(string strModule, RscType enmType, string strGroup, string strLanguage, int intNumber) {
			foreach (XmlElement objText in m_objTexts.DocumentElement.ChildNodes) {
				if (objText.GetAttribute("module") == strModule && objText.GetAttribute("type") == enmType.ToString()
					&& objText.GetAttribute("group") == strGroup && objText.GetAttribute("language") == strLanguage
					&& objText.GetAttribute("number") == intNumber.ToString()) {
					return objText.InnerText;
				}
			}
			return "";
		}
	}
}
