// Stand-in for the Lime engine: text editing (editor, caret, selection, focus); it keeps the state, there is no keyboard.
using System;

namespace Lime
{
	public partial class EditorParams
	{
		public int MaxLines { get; set; }
		public int MaxLength { get; set; }
		public Func<string, bool> AcceptText { get; set; }
		public bool SelectAllOnFocus { get; set; }
	}

	public partial class CaretPosition
	{
		public int TextPos { get; set; }
		public bool Visible { get; set; }
	}

	/// <summary>Edits the text of its widget; text that AcceptText refuses is not taken.</summary>
	public partial class Editor
	{
		public readonly Widget Container;
		public readonly EditorParams EditorParams;
		public readonly CaretPosition CaretPos = new CaretPosition();
		public readonly CaretPosition SelectionStart = new CaretPosition();
		public readonly CaretPosition SelectionEnd = new CaretPosition();

		public Editor(Widget container, EditorParams editorParams, Widget eventsOwner = null)
		{
			Container = container;
			EditorParams = editorParams;
		}

		public bool TrySetText(string text)
		{
			if (!(Container is IText t) || EditorParams.AcceptText?.Invoke(text) == false)
				return false;
			if (EditorParams.MaxLength > 0 && text.Length > EditorParams.MaxLength)
				return false;
			t.Text = text;
			CaretPos.TextPos = text.Length;
			return true;
		}
	}

	public partial class CaretParams
	{
		public float BlinkInterval { get; set; }
		public ICaretPresenter CaretPresenter { get; set; }
	}

	public partial class CaretDisplay
	{
		/// <summary>
		/// BlinkInterval and caretPos are ignored and the presenter is only added, unlike Lime,
		/// where the caret blinks and follows its position.
		/// </summary>
		public CaretDisplay(Widget container, CaretPosition caretPos, CaretParams caretParams)
		{
			if (caretParams?.CaretPresenter != null)
				container.CompoundPostPresenter.Add(caretParams.CaretPresenter);
		}
	}

	public partial class SelectionParams
	{
		public Thickness Padding { get; set; }
		public Color4 OutlineColor { get; set; }
		public Color4 Color { get; set; }
	}

	public partial class SelectionPresenter : CustomPresenter
	{
		public SelectionPresenter(Widget container, CaretPosition selectionStart, CaretPosition selectionEnd, SelectionParams selectionParams)
		{
			container.CompoundPresenter.Add(this);
		}
	}

	public partial class Widget
	{
		private static Widget focused;
		public bool IsFocused() => focused == this;
		public void SetFocus() => focused = this;
		public void RevokeFocus()
		{
			if (focused == this)
				focused = null;
		}
	}
}
