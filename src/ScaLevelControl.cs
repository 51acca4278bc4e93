/*
 * Writes a hidden SPAN with id "__lev" holding the Level attribute, unless the control is
 * invisible or the level is "NoConstraint".
 */
namespace Brironix.UISigma.Layout {
	using System.Web.UI;
	using System.Web.UI.HtmlControls;

	public class ScaLevelControl : HtmlControl {
		protected override void Render(System.Web.UI.HtmlTextWriter objWriter) {
			if (Visible) {
				string level = Attributes["Level"];
				// A missing Level attribute is not "NoConstraint", so it still writes the span,
				// with no text.
				if (level != "NoConstraint") {
					if (level == "BusinessRequired") {
						objWriter.Write("<SPAN style=\"display:none\" itemId=\"");
						objWriter.Write(Attributes["ItemID"]);
						objWriter.Write("\" id=\"__lev\">");
					}
					else
						objWriter.Write("<SPAN style=\"display:none\" id=\"__lev\">");
					objWriter.Write(level);
					objWriter.Write("</SPAN>");
				}
			}
		}
	}
}
