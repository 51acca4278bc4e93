/*
 * Text box that can be forced read-only only while rendering, can ignore Text writes until its
 * next render, and upper- or lower-cases assigned text by ValueCase. The ValueCase setter mirrors
 * the choice into a valueCase attribute; RequiredLevel is only stored.
 */
namespace Brironix.UISigma.Layout {
	using Brironix.UISigma.Behaviour;
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class ScaTextBox : TextBox {
		private bool m_blnReadOnlyOnRender=false;
		private bool m_blnLockedTillRender=false;
		private RequiredLevel _level = RequiredLevel.NoConstraint;
		private ValueCase _valueCase = ValueCase.NoConstraint;
		/// <summary>
		/// ReadOnly is forced for the output only and then restored; each render also ends the
		/// LockedTillRender lock.
		/// </summary>
		protected override void Render(System.Web.UI.HtmlTextWriter objWriter) {
			bool blnLockReadOnly = ReadOnly;
			ReadOnly = ReadOnly || m_blnReadOnlyOnRender;
			base.Render(objWriter);
			ReadOnly = blnLockReadOnly;
			m_blnLockedTillRender = false;
		}

		public bool ReadOnlyOnRender {
			get {return m_blnReadOnlyOnRender;} set {m_blnReadOnlyOnRender = value;}
		}

		public bool LockedTillRender {
			get {return m_blnLockedTillRender;} set {m_blnLockedTillRender = value;}
		}

		public override string Text {
			get {
				return base.Text;
			}
			set {
				// While locked, assignments are dropped; the old text stays until the next Render
				// clears the lock.
				if (!m_blnLockedTillRender) {
					switch (_valueCase)
					{
						case ValueCase.Upper:
							base.Text = value == null ? null : value.ToUpper();
							break;
						case ValueCase.Lower:
							base.Text = value == null ? null : value.ToLower();
							break;
						case ValueCase.NoConstraint:
							base.Text = value;
							break;
					}
				}
			}
		}

		public RequiredLevel RequiredLevel {
			get{ return _level; }
			set{ _level = value; }
		}

		public ValueCase ValueCase {
			get { return _valueCase; }
			set { 
				_valueCase = value;
				// Setting NoConstraint removes the attribute instead of writing a value.
				switch (_valueCase)
				{
					case ValueCase.Upper:
						this.Attributes["valueCase"] = "upper";
						break;
					case ValueCase.Lower:
						this.Attributes["valueCase"] = "lower";
						break;
					case ValueCase.NoConstraint:
						this.Attributes.Remove("valueCase");
						break;
				}
			}
		}

		/// <summary>
		/// Exposes the protected OnTextChanged so other code can raise TextChanged.
		/// </summary>
		public virtual void FireTextChanged(System.EventArgs e) {
			OnTextChanged(e);
		} 
	}
}
