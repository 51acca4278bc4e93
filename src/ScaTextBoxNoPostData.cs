/*
 * Reimplements IPostBackDataHandler with a LoadPostData that always returns false and never takes
 * a posted value.
 */
namespace Brironix.UISigma.Layout {
	using System.Collections.Specialized;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScaTextBoxNoPostData : TextBox, IPostBackDataHandler {
		public virtual bool LoadPostData(string strData, NameValueCollection colPostData) {return false;}
	}
}
