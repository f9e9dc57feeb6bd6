/*
 * Single-line editable text widget. On its first build it attaches an editor, a blinking caret
 * drawn by a custom presenter, and a selection presenter, all built from the serialized properties
 * as they are at that moment. It also starts a task that raises InputBeginning and InputFinished
 * on focus changes. The editor accepts text only if TextFilter leaves it unchanged. Focus is
 * revoked when the widget leaves the game, which is checked on both root changes and in-game
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lime;
using Exception = System.Exception;
using Yuzu;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using static Cyvinix.Core1.Common.CitronLifeCycle.IsInGamePattern;
using static Cyvinix.Core1.Common.Utils.OnRootChangedPattern;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Input Text")]
	public class InputText : SimpleText, Entity, IOnRootChangedHandler
	{
		public event Action InputFinished;
		public event Action InputBeginning;

		private bool configured;
		private int maxInputCharsLength;
		private Color4 caretColor = Color4.White;
		private Color4 selectionColor = Color4.Blue;
		private float caretOffsetX;
		private float caretThickness = 3;

		bool Entity.IsInGame => this.IsInGame(true);

		protected override void OnBuilt()
		{
			base.OnBuilt();
			HitTestTarget = true;
			// The flag stops a second editor and presenter set from being attached if OnBuilt runs
			// again. Property values changed after this point do not reach the editor or the
			// caret.
			if (!configured) {
				configured = true;
				var editor = new Editor(this, new EditorParams {
					MaxLines = 1,
					MaxLength = MaxInputCharsLength,
					AcceptText = IsTextValid,
					SelectAllOnFocus = true
				}, this);
				var _ = new CaretDisplay(this, editor.CaretPos, new CaretParams {
					BlinkInterval = 0.4f,
					CaretPresenter = new NiceVerticalCaret {
						Color = CaretColor,
						Thickness = CaretThickness,
						OffsetX = CaretOffsetX,
					}
				});
				var __ = new SelectionPresenter(this, editor.SelectionStart, editor.SelectionEnd, new SelectionParams {
					Padding = Thickness.Zero,
					OutlineColor = SelectionColor,
					Color = SelectionColor
				});

				Tasks.Add(HandleFocusTask());
			}
		}

		/// <summary>
		/// Polls focus once per task step and raises an event only on a transition, never while the
		/// focus state stays the same.
		/// </summary>
		private IEnumerator<object> HandleFocusTask()
		{
			bool wasFocused = false;
			while (true) {
				bool isFocused = IsFocused();
				if (!wasFocused && isFocused) {
					InputBeginning?.Invoke();
				}
				if (wasFocused && !isFocused) {
					InputFinished?.Invoke();
				}
				wasFocused = isFocused;
				yield return null;
			}
		}

		/// <summary>
		/// A filter that would alter the text causes the edit to be rejected. For example,
		/// NumberFilter turns "12a" into "12", which does not match.
		/// </summary>
		private bool IsTextValid(string value) =>
			TextFilter == null || TextFilter.OnTextChanging(value) == value;

		void IOnRootChangedHandler.OnRootChanged() => OnInGameChanged();

		void Entity.OnInGameChanged() => OnInGameChanged();

		private void OnInGameChanged()
		{
			if (!this.IsInGame(false)) {
				RevokeFocus();
			}
		}

		public interface IFilter
		{
			string OnTextChanging(string text);
		}

		/// <summary>
		/// Matches any character that is not a digit, so the minus sign is stripped too.
		/// </summary>
		private static readonly Regex NumberPattern = new Regex("[^0123456789]");

		public class NumberFilter : IFilter
		{
			[YuzuMember]
			public int MinValue
			{
				get => minValue;
				[System.Obsolete("Yuzu Only")]
				set => minValue = value;
			}

			[YuzuMember]
			public int MaxValue
			{
				get => maxValue;
				[System.Obsolete("Yuzu Only")]
				set => maxValue = value;
			}

			int minValue = int.MinValue;
			int maxValue = int.MaxValue;

			/// <summary>
			/// Example: with MaxValue 100, "250" becomes "100". Empty input or a value beyond int
			/// range makes Convert throw, and the result is an empty string.
			/// </summary>
			public string OnTextChanging(string text)
			{
				string input = NumberPattern.Replace(text, string.Empty);
				try {
					int value = Convert.ToInt32(input);
					if (value > MaxValue) {
						input = MaxValue.ToString();
					}
					if (value < MinValue) {
						input = MinValue.ToString();
					}
				} catch (Exception) {
					input = string.Empty;
				}
				return input;
			}
		}

		[YuzuMember]
		public int MaxInputCharsLength
		{
			get => maxInputCharsLength;
			[System.Obsolete("Yuzu Only")]
			set => maxInputCharsLength = value;
		}

		[YuzuMember]
		public Color4 CaretColor
		{
			get => caretColor;
			[System.Obsolete("Yuzu Only")]
			set => caretColor = value;
		}

		[YuzuMember]
		public Color4 SelectionColor
		{
			get => selectionColor;
			[System.Obsolete("Yuzu Only")]
			set => selectionColor = value;
		}

		[YuzuMember]
		public float CaretOffsetX
		{
			get => caretOffsetX;
			[System.Obsolete("Yuzu Only")]
			set => caretOffsetX = value;
		}

		[YuzuMember]
		public float CaretThickness
		{
			get => caretThickness;
			[System.Obsolete("Yuzu Only")]
			set => caretThickness = value;
		}

		/// <summary>
		/// Draws a line spanning the full widget height at Position.X + OffsetX, or a rectangle
		/// outline when Width is positive.
		/// </summary>
		class NiceVerticalCaret : CustomPresenter, ICaretPresenter
		{
			public float Thickness { get; set; } = 1;

			public float OffsetX { get; set; }

			public Vector2 Position { get; set; }
			public Color4 Color { get; set; }
			public bool Visible { get; set; }
			public float Width { get; set; }

			public override void Render(Node node)
			{
				if (Visible) {
					var widget = node.AsWidget;
					RendererWrapper.Current.Transform1 = widget.LocalToWorldTransform;
					RendererWrapper.Current.Blending = widget.GlobalBlending;
					RendererWrapper.Current.Shader = widget.GlobalShader;
					Vector2 caretPos = new Vector2(Position.X + OffsetX, 0);
					Vector2 caretPos2 = caretPos + new Vector2(Width, widget.Height);
					if (Width <= 0) {
						RendererWrapper.Current.DrawLine(caretPos, caretPos2, Color, Thickness, LineCap.Butt);
					} else {
						RendererWrapper.Current.DrawRectOutline(caretPos, caretPos2, Color, Thickness);
					}
				}
			}
		}

		/// <summary>
		/// A null filter lets any text through.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public IFilter TextFilter { get; set; }
	}
}
