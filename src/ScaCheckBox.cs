/*
 * Check box that writes its own HTML: an outer SPAN carrying the attributes and client events, an
 * INPUT checkbox, and an optional caption SPAN. The caption comes from the checkedLabel or
 * uncheckedLabel attributes and follows the current Checked state. Text exposes the state as "1"
 * or "0" and sets it through ScaTypeConverter. The m_blnRender flag is set for the length of
 * Render so that Text reads as empty meanwhile.
 */
namespace Brironix.UISigma.Layout
{
	using Brironix.UISigma.Behaviour;
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;

	public class ScaCheckBox : CheckBox
	{
		private bool m_blnRender = false;
		private bool m_blnReadOnly;
		private bool m_blnIsInGrid = false;

		public bool ReadOnly {
			set {
				m_blnReadOnly = value;
				// Each assignment of true appends the reset script again to any existing onclick;
				// false removes it.
				if (Attributes["onclick"] == null) {
					// With no onclick yet, setting false stores an empty onclick attribute rather
					// than leaving it absent.
					Attributes["onclick"] = m_blnReadOnly ? "this.firstChild.checked = this.firstChild.defaultChecked;" : "";
				}
				else {
					Attributes["onclick"] = m_blnReadOnly ? Attributes["onclick"] + "this.firstChild.checked = this.firstChild.defaultChecked;" : Attributes["onclick"].Replace("this.firstChild.checked = this.firstChild.defaultChecked;", "");
				}
			}
			get {
				return m_blnReadOnly;
			}
		}

		public bool IsInGrid {set {m_blnIsInGrid = value;} get {return m_blnIsInGrid;}}
    
		protected override void Render(HtmlTextWriter objWriter) {
			m_blnRender = true;
			objWriter.Write("<SPAN ");

			//--------process caption section------------
			bool blnIsLabelled = false;
			String strCheckedLabel = Attributes["checkedLabel"];
			String strUncheckedLabel = Attributes["uncheckedLabel"];
			// Either caption attribute alone makes the control labelled; a missing one then shows
			// no caption text in its state.
			if (strCheckedLabel != null || strUncheckedLabel != null) {
				blnIsLabelled = true;
				Attributes["class"] = "cnCheckBoxLabelled";
			}
			else {
				if (!IsInGrid) {
					Attributes["class"] = "cnCheckBoxLabelled"; // for events forwarding (not for control drawing)
				}
				else {
					Attributes["class"] = "cnCheckBox";			// for events forwarding (not for control drawing)
				}
			}

			// The attribute collection, including the chosen class, goes on the outer SPAN; the
			// INPUT written below carries only the attributes written explicitly.
			Attributes.Render(objWriter);
			if (ToolTip != null) {
				objWriter.WriteAttribute("title", ToolTip);
			}
			// An enabled wrapper hands focus to its first child, the INPUT; a disabled one gets a
			// focus handler only inside a grid.
			if (Enabled) {
				objWriter.WriteAttribute("onfocus", "this.firstChild.focus()");
			}
			else {
				if (IsInGrid) {
					objWriter.WriteAttribute("onfocus", "this.click()");
				}
			}

			//--------checkbox section------------
			objWriter.Write("><INPUT class=\"cnCheckBoxInput\" type=\"checkbox\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\"");

			// A TabIndex of 0 is treated as unset and no tabIndex attribute is written.
			if (TabIndex != 0) {
				objWriter.WriteAttribute("tabIndex", TabIndex.ToString());
			}
			if (Checked) {
				objWriter.Write(" checked ");
			}
			if (!Enabled) {
				objWriter.Write(" disabled");
			}
			if (Attributes["fireCheck"] != null) {
				objWriter.Write(" style=\"cursor:hand;\" ");
			}
			// A read-only box gets no click handlers here, so trackChange and fireCheckBoxEvent
			// are not called; switchCheck is added only when a caption is present.
			if (!ReadOnly) {
				if (blnIsLabelled) {
					objWriter.Write(" onclick=\"trackChange();switchCheck(this);fireCheckBoxEvent(this);\"");
				}
				else {
					objWriter.Write(" onclick=\"trackChange();fireCheckBoxEvent(this);\"");
				}

			}
			// Both branches close the INPUT tag with ">"; the grid branch also selects the
			// containing row when the box takes focus.
			if (IsInGrid) {
				objWriter.Write(" onblur=\"clearHelp();\" onfocus=\"setParentHelp(this);selectRow(parentElementN(this, 12));trackFocus();\">");
			}
			else {
				objWriter.Write(" onblur=\"clearParentHelpAndActive(this);\" onfocus=\"setParentHelpAndActive(this);trackFocus();\">");
			}

			//--------caption section ------------
			if (blnIsLabelled) {
				objWriter.Write("<SPAN class=\"cnCheckLabel\" onclick=\"fireCheckBoxLabelEvent(this);this.parentElement.firstChild.click();\"");
				// The hand cursor shows only when the attribute for the current state is present,
				// e.g. Checked with fireChecked set.
				if ((Checked && Attributes["fireChecked"] != null) || (!Checked && Attributes["fireUnchecked"] != null)) {
					objWriter.Write(" style=\"cursor:hand;\"");
				}
				if (!Enabled) {
					objWriter.Write(" disabled");
				}
				objWriter.Write(">");
				if (Checked) {
					if (strCheckedLabel != null) {
						objWriter.Write(strCheckedLabel);
					}
				}
				else {
					if (strUncheckedLabel != null) {
						objWriter.Write(strUncheckedLabel);
					}
				}
				objWriter.Write("</SPAN>");
			}

			objWriter.Write("</SPAN>");
			m_blnRender = false;
		}

		public override string Text {
			// Outside Render, Text reads "1" when checked and "0" otherwise.
			get {if (m_blnRender) return ""; else return Checked ? "1" : "0";} 
			// Checked becomes true only when the converter returns exactly "1"; any other result
			// unchecks the box.
			set {Checked = ScaTypeConverter.XmlStringToBoolean(value) == "1";}
		}
		
		/// <summary>
		/// Exposes the protected OnCheckedChanged so other code can raise CheckedChanged.
		/// </summary>
		public virtual void FireCheckedChanged(System.EventArgs e) {
			OnCheckedChanged(e);
		} 
	}
}
