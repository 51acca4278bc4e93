/*
 * Text box that keeps a date in an internal form in Text and shows it in Format using the page's
 * DateTimeInfo. For ItemType "date" the internal form is "yyyyMMddHHmm"; other types go through
 * ScaTypeConverter.XmlStringToDate when read and are stored as "yyyy-MM-dd". LoadPostData parses
 * the posted display string back to the internal form, and Render converts Text and validValue for
 * output only, restoring both afterwards.
 */
namespace Brironix.UISigma.Layout {
	using Brironix.UISigma.Behaviour;
	using System;
	using System.Collections.Specialized;
	using System.Globalization;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;

	public class ScaDateTime : ScaTextBox, IPostBackDataHandler {
		private string m_strFormat = "dd.MM.yyyy";
		private string m_strItemType = null;
		private string m_strCanBeEmpty = "false"; 
	
		/// <summary>
		/// Throws when the value does not match the expected internal form; the callers here catch
		/// that.
		/// </summary>
		protected static DateTime GetDateTime(string strItemType, string strValue) {
			if (strItemType == "date")
				return DateTime.ParseExact(strValue, "yyyyMMddHHmm", new CultureInfo("en-US").DateTimeFormat);
			else
				return DateTime.ParseExact(ScaTypeConverter.XmlStringToDate(strValue), "yyyyMMddHHmm", new CultureInfo("en-US").DateTimeFormat);
		}
	
		protected static string GetInternalString(string strItemType, DateTime dtmValue) {
			try {
				if (strItemType == "date")
					return dtmValue.ToString("yyyyMMddHHmm");
				else	
					return dtmValue.ToString("yyyy-MM-dd");
			}
			catch (Exception) {
			}
			return "";
		}

		public string ItemType {
			get {return m_strItemType;} 
			set {m_strItemType = value;}
		}
		
		public string Format {
			get {return m_strFormat;} 
			set {m_strFormat = value;}
		}

		public string CanBeEmpty {
			set {m_strCanBeEmpty = value;}
		}

		/// <summary>
		/// An empty post clears Text and reports a change only if Text was not already empty.
		/// </summary>
		public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			string strCurrent = Text;
			string strPosted = postCollection[postDataKey];
			
			if (strPosted == "") {
				Text = strPosted;
				return strCurrent != "";
			}
			try {
				// An empty current value compares as DateTime.MinValue, so any parsed post counts
				// as a change.
				DateTime dtmCurrent = (strCurrent != "") ? GetDateTime(ItemType, Text) : DateTime.MinValue;
				DateTime dtmPosted = DateTime.ParseExact(strPosted, Format, ((Page) Page).DateTimeInfo);
				if (dtmCurrent != dtmPosted) {
					// A post in display Format is stored in internal form and reported as changed;
					// one that fails to parse leaves Text as it was and returns false.
					Text = GetInternalString(ItemType, dtmPosted);
					return true;
				}
			}
			catch {
				return false;
			}
			return false;
		}

		protected override void Render(HtmlTextWriter output) {
			string origValue = Text;
			try {
				// If the value cannot be parsed, Text is rendered in its stored form.
				DateTime curValue = GetDateTime(ItemType, Text);
				Text = curValue.ToString(Format, ((Page)Page).DateTimeInfo);
			} catch {
			}

			string validValue = Attributes["validValue"];
			if (validValue != null) {
				try {
					DateTime validDate = GetDateTime(ItemType, validValue);
					Attributes["validValue"] = validDate.ToString(Format, ((Page)Page).DateTimeInfo);
				} catch {
				}
			}
			Attributes["CanBeEmpty"] = m_strCanBeEmpty;
			base.Render(output);
			// The internal value is restored so the display form is never kept in Text or
			// validValue.
			Text = origValue;
			if (validValue != null)
				Attributes["validValue"] = validValue;
		}
	}
}
