namespace Brironix.UISigma.Behaviour {
	/// <summary>
	/// Binds one item of the parent binder's model to a control or a DataColumn.
	/// </summary>
	public class ItemBinding {
		private ItemBinder m_objParent;
		internal string m_strExpression;
		internal object m_objControl;
		internal string m_strItemName;

		internal ItemBinding(ItemBinder objParent, string strExpression, object objControl, string strItemName) {
			m_objParent = objParent;
			m_strExpression = strExpression;
			m_objControl = objControl;
			m_strItemName = strItemName;
		}

		public ItemBinder Parent {get {return m_objParent;}}
	}
}
