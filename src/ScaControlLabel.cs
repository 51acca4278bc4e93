/*
 * Label whose text, while Render runs, has trailing spaces and colons removed and one colon
 * appended; outside Render it stays as stored.
 */
namespace Brironix.UISigma.Layout
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScaControlLabel : ScaLabel
	{
		private string m_strText = "";
		private bool m_blnRender = false;
    
		protected override void Render(HtmlTextWriter objWriter) {
			m_blnRender = true;
			base.Render(objWriter);
			m_blnRender = false;
		}
		
		public override string Text {
			// Example: "Name :" renders as "Name:"; an empty text renders as empty, with no colon.
			get {if (m_blnRender && m_strText.Length > 0) return m_strText.TrimEnd(m_arTrimChars) + ":"; else return m_strText;} 
			set {m_strText = value;}
		}

		private static char[] m_arTrimChars = { ' ', ':' };
	}
}
