namespace Cyvinix.Core1.Common.Utils.StatesLibrary
{
	/// <summary>
	/// Visibility of a widget that appears and disappears through transitions: IsShowing and
	/// IsHiding while a transition runs, ToBeShown and ToBeHidden once it has finished.
	/// NeedBeHidden is the state before anything was shown; Hidden is that of a widget taken away.
	/// </summary>
	public enum TransitionalVisibilityWidgetState
	{
		Hidden,
		NeedBeHidden,
		IsShowing,
		ToBeShown,
		IsHiding,
		ToBeHidden,
	}
}
