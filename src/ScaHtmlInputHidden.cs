/*
 * Hidden input whose Text property reads and writes its Value directly.
 */
namespace Brironix.UISigma.Layout
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class ScaHtmlInputHidden : HtmlInputHidden {
		
		public virtual string Text {
			get {return Value;}
			set {
				Value = value;
			}
		}
	}
}
