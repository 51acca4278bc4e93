/*
 * Label that always reports a black ForeColor and Enabled true, ignores sets of both, and escapes
 * angle brackets in its text when rendering.
 */
namespace Brironix.UISigma.Layout
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Drawing;

	public class ScaLabel : Label
	{
		public override System.Drawing.Color ForeColor
		{
			get {return Color.Black;}
			set {}
		}

		protected override void Render(HtmlTextWriter objWriter)
		{
			string strSaveText=Text;
			if (Text != null)
			{
				// Only < and > are replaced; the original text is put back after rendering.
				Text=Text.Replace("<", "&lt;").Replace(">","&gt;");
			}
			base.Render(objWriter);
			if (Text != null)
			{
				Text=strSaveText;
			}

		}

		public override bool Enabled{get{return true;}set{}}
	}
}
