/*
 * Grid template column whose header text comes from a label, whose visibility is read from the
 * owning ScaDataGrid's page by ControlName, and whose zero-percent width marks its cells hidden.
 */
using Brironix.UISigma.Behaviour;

namespace Brironix.UISigma.Layout
{
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScaTemplateColumn : TemplateColumn {
		private string _controlName = "";

		public string ControlName {
			// A null name is stored as an empty string.
			set { _controlName = value == null ? "" : value; }
			get { return _controlName;}
		}

		public void ChangeStyles(Label objControl) {
			this.HeaderText = (objControl.Visible) ? objControl.Text : "";
			this.Visible =  (bool) ((ScaDataGrid) Owner).Page.GetProperty(ControlName, "Visible", false);
			// A zero percent item width gives both the header and the cells the grHidden class.
			if (this.ItemStyle.Width == Unit.Percentage(0)) {
				this.ItemStyle.CssClass = this.HeaderStyle.CssClass = "grHidden";
			}
		}
	}
}
