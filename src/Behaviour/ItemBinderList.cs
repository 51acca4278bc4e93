namespace Brironix.UISigma.Behaviour {
	using System.Collections;
	using System.Data;
	using System.Reflection;
	using System.Web.UI;

	/// <summary>
	/// The binders of a form, found by name.
	/// </summary>
	public class ItemBinderList {
		internal ArrayList m_arrBinders = new ArrayList();

		public ItemBinder this[string strName] {
			get {
				foreach (ItemBinder objBinder in m_arrBinders) {
					if (objBinder.Name == strName)
						return objBinder;
				}
				return null;
			}
		}

		/// <summary>
		/// Marks the item id of the control or DataColumn and binds it to the item of that binder;
		/// a name no binder has binds nothing.
		/// </summary>
		public ItemBinding AddBinding(string strBinderName, string strExpression, object objControl, string strItemName) {
			DataColumn objColumn = objControl as DataColumn;
			if (objColumn != null)
				objColumn.ExtendedProperties[Properties.ITEMID] = strItemName;
			else if (objControl is IAttributeAccessor)
				((IAttributeAccessor)objControl).SetAttribute("itemId", strItemName);
			ItemBinder objBinder = this[strBinderName];
			ItemBinding objBinding = new ItemBinding(objBinder, strExpression, objControl, strItemName);
			if (objBinder != null)
				objBinder.m_arrBindings.Add(objBinding);
			return objBinding;
		}

		public int GetCount(string strName) {
			return this[strName].ItemSets.Count;
		}

		public int GetPosition(string strName) {
			return this[strName].Position;
		}

		public void SetPosition(string strName, int intPosition) {
			this[strName].Position = intPosition;
		}

		public void InsertItemSet(string strName) {
			ItemBinder objBinder = this[strName];
			objBinder.ItemSets.Insert(System.Math.Min(objBinder.Position, objBinder.ItemSets.Count), new Hashtable());
		}

		public void AppendItemSet(string strName) {
			ItemBinder objBinder = this[strName];
			objBinder.ItemSets.Add(new Hashtable());
			objBinder.Position = objBinder.ItemSets.Count - 1;
		}

		public void RemoveItemSet(string strName) {
			ItemBinder objBinder = this[strName];
			if (objBinder.Position < objBinder.ItemSets.Count)
				objBinder.ItemSets.RemoveAt(objBinder.Position);
			// Brings the position back within the item sets left.
			objBinder.Position = objBinder.Position;
		}

		/// <summary>
		/// Puts the current value of the control bound under strExpression (for a DataColumn, the
		/// cell at the binder's position) into the model.
		/// </summary>
		public void Validate(string strExpression) {
			foreach (ItemBinder objBinder in m_arrBinders) {
				foreach (ItemBinding objBinding in objBinder.m_arrBindings) {
					if (objBinding.m_strExpression != strExpression || objBinder.Position >= objBinder.ItemSets.Count)
						continue;
					object objValue;
					DataColumn objColumn = objBinding.m_objControl as DataColumn;
					if (objColumn == null)
						objValue = objBinding.m_objControl.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, objBinding.m_objControl, null);
					else if (objBinder.Position < objColumn.Table.Rows.Count)
						objValue = objColumn.Table.Rows[objBinder.Position][objColumn];
					else
						continue;
					((Hashtable)objBinder.ItemSets[objBinder.Position])[objBinding.m_strItemName] = System.Convert.ToString(objValue);
				}
			}
		}

		public ItemSet GetFirstFoundModel() {
			foreach (ItemBinder objBinder in m_arrBinders) {
				if (objBinder.Model != null)
					return objBinder.Model;
			}
			return null;
		}
	}
}
