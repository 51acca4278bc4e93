/*
 * Button whose own Text property reports an empty string while Render runs and the stored text at
 * any other time.
 */
namespace Brironix.UISigma.Layout
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScaButtonEmpty : Button
	{
		private bool m_blnRender = false;
		private string m_strText;
    
		protected override void Render(HtmlTextWriter objWriter) {
			m_blnRender = true;
			base.Render(objWriter);
			m_blnRender = false;
		}
		
		/// <summary>
		/// This property hides the base Text rather than overriding it, so it is used only when the
		/// object is reached through this type.
		/// </summary>
		public string Text {
			get {if (m_blnRender) return ""; else return m_strText;} 
			set {m_strText = value;}
		}
	}
}
