namespace Brironix.UISigma.Behaviour {
	using System.Collections;

	public interface ILayoutContainer {
		void LayoutActiveForm();
		bool ScaStartAction(bool NoAction, string sCode, string sMenuParam, int nType, string[] param, string sName, bool bRunInNewSession);
		bool IsWinForm();
		bool IsWebForm();
	}

	public interface IControl {
		string Name {get;}
		bool ReadOnly {get;}
	}

	/// <summary>
	/// Parent is the parent binder, or the ItemBinderList for a top binder.
	/// </summary>
	public interface IItemBinder {
		object Parent {get;}
	}

	public interface IBindItem {
		void Bind(SortedList colPositions);
	}
}
