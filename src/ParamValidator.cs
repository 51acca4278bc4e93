/*
 * Keeps a target object, a string value and a handler; Validate writes the value into the target's
 * Text property through reflection, then raises the handler.
 */
namespace Brironix.UISigma.Layout {
	public class ParamValidator {
		private object sender_;
		private string value_;

		public ParamValidator(object sender, string Value, System.EventHandler eh) {
			sender_ = sender;
			value_ = Value;
			Validating += eh;
		}

		public void Validate() {
			// Nothing happens when the constructor was given a null handler, so the Text property
			// is then left unchanged.
			if (Validating != null) {
				// Reflection sets a public property named Text on whatever type the sender is; if
				// that type has no such property, the call throws.
				sender_.GetType().InvokeMember("Text", System.Reflection.BindingFlags.SetProperty, null, sender_, new object[] {value_});
				Validating(sender_, System.EventArgs.Empty);
			}
		}

		private event System.EventHandler Validating;
	}
}
