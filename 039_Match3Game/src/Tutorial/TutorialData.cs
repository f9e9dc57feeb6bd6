/*
 * Describes how one tutorial popup is shown: what to highlight and accent, where to place the
 * popup, which buttons appear and which widgets accept clicks. Positions, scales and the board
 * cell mask are given as delegates, so they are evaluated whenever the tutorial calls them.
 */
using System;
using System.Collections.Generic;
using Lime;

namespace Match3.Game.Tutorial
{
	public class TutorialData
	{
		public enum PositionMode
		{
			Automatic,
			AutomaticPreferHorizontal,
			Top,
			Bottom,
			TopCenter,
			BottomCenter
		}

		public Func<List<Widget>> AdditionalClickAcceptorWidgets;
		public string VisualModeName;
		public Highlight Highlight;
		public Accent Accent;
		public Func<ICollection<IntVector2>> BoardCellsMaskFunc;
		public Func<Vector2> HighlightPositionFunc;
		public Func<Vector2> AccentScaleFunc;
		public Func<List<Vector2>> CustomHighlightPositionsFunc;
		public bool AmplifyCustomHighlight;
		public Func<float> CustomHighlightPositionsScaleFunc;
		public string CustomHighlightShapeWidgetName;
		public Action<List<Widget>, List<Widget>> CustomHighlightSetupWidgets;
		public Action UnlockHandler;
		public bool IsCentered;
		public bool HideCloseButton;
		public float? PreferredHightlightAngle;
		public float? PreferredHightlightAnglePortrait;
		public PositionMode Position;
		public bool Skippable;
		public bool HideHost;
		/// <summary>
		/// AutoClose defaults to true, and every other flag defaults to false.
		/// </summary>
		public bool AutoClose = true;
		public Func<Widget, Vector2> HighlightWidgetOffsetFunc;
		public bool HideGotItButton;
		public bool ShowGotItButton;
		public Widget PopupWidget;
		public IEnumerable<Widget> PopupWidgets;
		internal PlayBoard Board;
	}
}
