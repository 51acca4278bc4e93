/*
 * Renders single controls to HTML with no page and checks both the markup and the property values
 * kept on the object. The checks cover text case, locking until render, check box captions and
 * variants, label escaping, the level span and the order in ParamValidator.
 */
namespace Brironix.UISigma.Tests {
	using Brironix.UISigma.Behaviour;
	using Brironix.UISigma.Layout;
	using System;
	using System.Drawing;
	using System.IO;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Xunit;

	public class ControlTests {
		/// <summary>
		/// Writes the control's HTML into a string so the asserts can search the markup.
		/// </summary>
		public static string Render(Control ctrl) {
			StringWriter objWriter = new StringWriter();
			ctrl.RenderControl(new HtmlTextWriter(objWriter));
			return objWriter.ToString();
		}

		[Fact]
		public void TextBoxFollowsValueCaseAndLocks() {
			ScaTextBox txt = new ScaTextBox();
			txt.ValueCase = ValueCase.Upper;
			txt.Text = "Abc";
			Assert.Equal("ABC", txt.Text);
			Assert.Equal("upper", txt.Attributes["valueCase"]);
			txt.ValueCase = ValueCase.Lower;
			txt.Text = "Abc";
			Assert.Equal("abc", txt.Text);
			txt.ValueCase = ValueCase.NoConstraint;
			Assert.Null(txt.Attributes["valueCase"]);

			txt.LockedTillRender = true;
			// While LockedTillRender is set, this text is expected to be dropped and "abc" kept.
			txt.Text = "dropped";
			// The markup is expected to show readonly while the ReadOnly property stays false;
			// after Render, text sets are kept again.
			txt.ReadOnlyOnRender = true;
			Assert.Contains("readonly", Render(txt));
			Assert.False(txt.ReadOnly);
			Assert.Equal("abc", txt.Text);
			txt.Text = "kept";
			Assert.Equal("kept", txt.Text);
		}

		[Fact]
		public void CheckBoxRendersCaptionAndVariants() {
			ScaCheckBox chk = new ScaCheckBox();
			chk.ID = "chkClosed";
			chk.Attributes["checkedLabel"] = "Closed";
			chk.Attributes["uncheckedLabel"] = "Open";
			// "true" is expected to check the box, and Text then reads back "1", and "0" once
			// unchecked.
			chk.Text = "true";
			Assert.True(chk.Checked);
			Assert.Equal("1", chk.Text);
			string strHtml = Render(chk);
			Assert.StartsWith("<SPAN ", strHtml);
			Assert.Contains("class=\"cnCheckBoxLabelled\"", strHtml);
			Assert.Contains(" checked ", strHtml);
			Assert.Contains("switchCheck(this);fireCheckBoxEvent(this);", strHtml);
			Assert.Contains(">Closed</SPAN></SPAN>", strHtml);
			chk.Text = "false";
			Assert.Equal("0", chk.Text);
			Assert.Contains(">Open</SPAN></SPAN>", Render(chk));

			ScaCheckBox chkGrid = new ScaCheckBox();
			// In a grid, a read-only box is expected to fire no event and to put the check back to
			// its default on click; once editable, it fires the event again.
			chkGrid.IsInGrid = true;
			chkGrid.ReadOnly = true;
			strHtml = Render(chkGrid);
			Assert.Contains("class=\"cnCheckBox\"", strHtml);
			Assert.Contains("selectRow(parentElementN(this, 12))", strHtml);
			Assert.DoesNotContain("fireCheckBoxEvent", strHtml);
			Assert.Contains("this.firstChild.checked = this.firstChild.defaultChecked;", strHtml);
			chkGrid.ReadOnly = false;
			strHtml = Render(chkGrid);
			Assert.Contains("fireCheckBoxEvent", strHtml);
			Assert.DoesNotContain("this.firstChild.checked = this.firstChild.defaultChecked;", strHtml);
		}

		[Fact]
		public void LabelsEscapeAndTakeOneColon() {
			ScaLabel lbl = new ScaLabel();
			lbl.Text = "a<b>";
			lbl.ForeColor = Color.Red;
			// The markup escapes the text while Text keeps the raw value; the colour and the
			// disabled state set here are expected not to stay.
			lbl.Enabled = false;
			Assert.Contains("a&lt;b&gt;", Render(lbl));
			Assert.Equal("a<b>", lbl.Text);
			Assert.Equal(Color.Black, lbl.ForeColor);
			Assert.True(lbl.Enabled);

			ScaControlLabel lblCaption = new ScaControlLabel();
			// Text keeps the space, but the rendered caption is expected to close up to "Name:".
			lblCaption.Text = "Name :";
			Assert.Equal("Name :", lblCaption.Text);
			Assert.Contains(">Name:<", Render(lblCaption));
		}

		[Fact]
		public void ButtonEmptyDrawsNoCaption() {
			ScaButtonEmpty btn = new ScaButtonEmpty();
			btn.Text = "Go";
			Assert.DoesNotContain("Go", Render(btn));
			Assert.Equal("Go", btn.Text);
		}

		[Fact]
		public void HiddenInputTextIsValue() {
			ScaHtmlInputHidden hdn = new ScaHtmlInputHidden();
			hdn.Text = "v";
			Assert.Equal("v", hdn.Value);
		}

		[Fact]
		public void LevelControlRendersBusinessRequiredOnly() {
			ScaLevelControl lev = new ScaLevelControl();
			lev.Attributes["Level"] = RequiredLevel.BusinessRequired.ToString();
			lev.Attributes["ItemID"] = "Customer";
			Assert.Equal("<SPAN style=\"display:none\" itemId=\"Customer\" id=\"__lev\">BusinessRequired</SPAN>", Render(lev));
			// Only BusinessRequired renders the hidden span; NoConstraint renders nothing at all.
			lev.Attributes["Level"] = RequiredLevel.NoConstraint.ToString();
			Assert.Equal("", Render(lev));
		}

		[Fact]
		public void ParamValidatorSetsTextBeforeTheHandler() {
			TextBox txt = new TextBox();
			string strSeen = null;
			// The handler sees "42", so Validate must set the text before calling it.
			new ParamValidator(txt, "42", delegate(object sender, EventArgs e) {strSeen = ((TextBox)sender).Text;}).Validate();
			Assert.Equal("42", strSeen);
		}
	}
}
