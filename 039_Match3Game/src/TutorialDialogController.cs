/*
 * Drives a tutorial overlay inside a host dialog. Setup reads a TutorialData, toggles the arrows,
 * fades and buttons under Root, collects click-through widgets, and attaches Root.Updated handlers
 * that keep highlights on moving targets. The collected widgets go to the frame named
 * ClicksBlockerFrame through the IProvider interface, which enumerates them for partial hit
 * testing. The static Instance marks the active controller, and a second Setup while one is active
 * closes the newcomer at once. The host's Closing event runs the unlock callback; its Closed event
 * clears Instance, raises Closed and detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using Match3.Game.Extensions;
using Match3.Game.Tutorial;

namespace Match3.Game
{
	public class TutorialDialogController : OverrideableHitTestFrame.IProvider
	{
		/// <summary>
		/// Sentinel passed as size or scale to PrepareHighlightMasks and ReHighlightMasks, meaning
		/// that property is left as it is; it is matched by value comparison.
		/// </summary>
		private static Vector2 DontChange = new Vector2(-666);

		/// <summary>
		/// Set near the end of a successful Setup and cleared in OnClosed; while it is non-null,
		/// any later Setup suppresses itself.
		/// </summary>
		public static TutorialDialogController Instance;
		public bool IsClosed { get; private set; }
		public Frame Root { get; }

		private Tutorial.TutorialData tutorialData;
		private bool modal = true;
		public Action Closed;
		private bool isCharApproval = false;
		private bool wasBtnCloseClicked;
		private CellHighlightData cellHighlightData = new CellHighlightData();
		/// <summary>
		/// Live list returned from EnumerateWidgetsForPartialHitTest. Setup clears it, then adds
		/// the highlight widget, any extra widgets, the custom masks and the cell-highlight images.
		/// </summary>
		private readonly List<Widget> clickAcceptors;
		private ITutorialDialogHost host;
		private Func<IntVector2, Vector2> boardCellPosFunc;

		/// <summary>
		/// Highlight values with no entry here, such as GentleFade, make GetHighlightWidget return
		/// null, so those values get no click acceptor and no positioning.
		/// </summary>
		private Dictionary<Tutorial.Highlight, string> highlightWidgetNames = new Dictionary<Tutorial.Highlight, string>
		{
			{ Tutorial.Highlight.Arrow, "Arrow" },
			{ Tutorial.Highlight.ArrowToBottom, "ArrowToBottom" },
			{ Tutorial.Highlight.ArrowToLeftTop, "ArrowToLeftTop" },
			{ Tutorial.Highlight.DoubleArrow, "DoubleArrow" },
			{ Tutorial.Highlight.RotationArrow, "RotationArrows" },
			{ Tutorial.Highlight.PinchOutArrow, "PinchOutArrow" },
			{ Tutorial.Highlight.PinchInArrow, "PinchInArrow" },
			{ Tutorial.Highlight.DoubleArrowHorizontal, "DoubleArrowHorizontal" },
			{ Tutorial.Highlight.FingerToBottom, "FingerToBottom" },
			{ Tutorial.Highlight.FingerToRight, "FingerToRight" },
			{ Tutorial.Highlight.FingerToTop, "FingerToTop" },
			{ Tutorial.Highlight.FingerToLeft, "FingerToLeft" },
			{ Tutorial.Highlight.FingerDoubleTap, "FingerDoubleTap" },
			{ Tutorial.Highlight.FingerSingleTap, "FingerSingleTap"},
		};

		public TutorialDialogController(Frame root, ITutorialDialogHost host)
		{
			Root = root;
			this.host = host;
			clickAcceptors = new List<Widget>();
			host.Closing += OnClosing;
			host.Closed += OnClosed;
		}

		internal void Setup(TutorialData td, Func<IntVector2, Vector2> boardCellPosFunc)
		{
			clickAcceptors.Clear();
			Root.TryFind<OverrideableHitTestFrame>("ClicksBlockerFrame")?.SetProvider(this);
			this.boardCellPosFunc = boardCellPosFunc;
			tutorialData = td;

			// Runs before the Instance check, so even a suppressed dialog has its BtnClose hidden
			// and its input scope released.
			if (td.HideCloseButton || td.UnlockHandler != null) {
				// Force non modal mode.
				DisableDialogMode();
			}

			isCharApproval = Mathf.RandomBool();
			Widget highlightWidget = GetHighlightWidget(td.Highlight);
			if (highlightWidget != null) {
				clickAcceptors.Add(highlightWidget);
			}
			if (td.AdditionalClickAcceptorWidgets != null) {
				clickAcceptors.AddRange(td.AdditionalClickAcceptorWidgets());
			}
			// Example: Accent.Default with Highlight.Arrow and neither a cell mask nor custom
			// positions gives true. Accent.Default with GentleFade gives false, because no
			// highlight widget is found.
			bool accent = (td.Accent == Accent.Enabled) ||
				((td.Accent == Accent.Default) && highlightWidget != null &&
				 (td.BoardCellsMaskFunc == null) &&
				 (td.CustomHighlightPositionsFunc == null));

			foreach (KeyValuePair<Highlight, string> kv in highlightWidgetNames) {
				Root[kv.Value].Visible = td.Highlight == kv.Key;
			}
			Root["GentleFade"].Visible = td.Highlight == Highlight.GentleFade;
			// The fade layer also appears for cell masks, custom shapes and HeavyFade, while
			// AccentCenter appears only when accent is true.
			Root["Accent"].Visible = accent || td.BoardCellsMaskFunc != null ||
				td.CustomHighlightPositionsFunc != null || td.Accent == Accent.HeavyFade;
			Root["AccentCenter"].Visible = accent;
			cellHighlightData.Template = Root["CellOrigin"] as Image;
			cellHighlightData.Template.Visible = false;

			// A suppressed controller hides its highlights, runs its unlock handler and hides its
			// host, then returns before any update handler or button is attached.
			if (Instance != null) {
				Console.WriteLine("Warning: Suppressed tutorial");
				EmergentlyClose();
				return;
			}
			Instance = this;
			if (td.HighlightPositionFunc != null) {
				// Repositions every frame; the IsClosed guard stops repositioning once the
				// controller has closed.
				Root.Updated += (delta => {
					if (!IsClosed) {
						UpdateHighlightPosition(highlightWidget, td.HighlightPositionFunc());
					}
				});
			}
			if (td.BoardCellsMaskFunc != null) {
				// Called once right away so the mask appears on the first frame, then again on
				// every update.
				ApplyCellHighlight();
				Root.Updated += delta => ApplyCellHighlight();
			}
			if (td.CustomHighlightPositionsFunc != null) {
				Widget origin = Root[td.CustomHighlightShapeWidgetName];
				origin.Visible = false;
				// Clones the named shape widget once per position. Size is left unchanged and only
				// the scale is set; the clones also become click acceptors.
				var cellMasks = PrepareHighlightMasks(origin, td.CustomHighlightPositionsFunc(),
					DontChange, CalcCustomHighlightScale());
				clickAcceptors.AddRange(cellMasks);
				var additiveMasks = new List<Widget>(cellMasks.Count);
				// Burn-blended copies are pushed into the grandparent of each mask. They follow
				// the same positions but are not click acceptors.
				if (td.AmplifyCustomHighlight) {
					foreach (Widget m in cellMasks) {
						Widget c = m.Clone() as Widget;
						additiveMasks.Add(c);
						m.Parent.Parent.Nodes.Push(c);
						c.Blending = Blending.Burn;
					}
				}
				td.CustomHighlightSetupWidgets(cellMasks, additiveMasks);
				// ReHighlightMasks moves only min(masks, positions) widgets, so positions beyond
				// the count from the first call are not shown.
				Root.Updated += (delta) => {
					var pos = td.CustomHighlightPositionsFunc();
					ReHighlightMasks(cellMasks, pos, DontChange, CalcCustomHighlightScale());
					ReHighlightMasks(additiveMasks, pos, DontChange, CalcCustomHighlightScale());
				};
			}

			{
				var btn = Root.TryFind<Widget>("BtnClose");
				if (btn != null) {
					btn.Clicked = OnBtnClosedClick;
				}
			}

			{
				var btn = Root.TryFind<Widget>("BtnX");
				if (btn != null) {
					btn.Clicked = host.Close;
				}
			}

			{
				var btn = Root.TryFind<Widget>("BtnXDialog");
				if (btn != null) {
					btn.Clicked = host.Close;
				}
			}

			// The got-it button is shown when there is no cell mask and it is not hidden, or when
			// ShowGotItButton forces it. Example: a cell mask with ShowGotItButton false selects
			// the "Text" animation and hides BtnClose.
			bool button = ((td.BoardCellsMaskFunc == null) && !td.HideGotItButton) || td.ShowGotItButton;
			if (button) {
				Root.TryRunAnimation("Button", "BubbleOptions");
			} else {
				Root.TryRunAnimation("Text", "BubbleOptions");
				var btn = Root.TryFind<Widget>("BtnClose");
				if (btn != null) {
					btn.Visible = false;
				}
			}

			{
				string modeName = string.IsNullOrEmpty(td.VisualModeName) ? "Default" : td.VisualModeName;
				Root.TryRunAnimation(modeName, "DialogOptions");
			}

			Widget dlgWidget = Root.TryFind<Widget>("Dialog");
			if (dlgWidget != null) {
				dlgWidget.Layer = Match3GlobalEnvironment.Instance.DialogTutorialLayerHack;
			}

			if (td.Skippable) {
				// Wires every descendant Button with id BtnSkip, not only the first one.
				Root.Descendants.OfType<Button>().Where((b) => b.Id == "BtnSkip").ToList().ForEach((b) => { b.Clicked = Skip; b.Visible = true; });
			}

			var hosts = Root.Descendants.OfType<Widget>().Where(w => w.Id == "Host").ToList();
			if (tutorialData.HideHost) {
				hosts.ForEach(w => w.Color = Color4.Transparent);
			} else {
				hosts.ForEach(w => w.TryRunAnimation("Idle"));
			}


			// Each popup widget is raised to the highlight layer. Its previous layer is restored
			// when the host raises Hidden.
			List<Widget> widgetsToHighlight = new List<Widget>();
			if (td.PopupWidget != null) {
				widgetsToHighlight.Add(td.PopupWidget);
			}
			if (td.PopupWidgets != null) {
				widgetsToHighlight.AddRange(td.PopupWidgets);
			}
			if (widgetsToHighlight.Count > 0) {
				foreach (Widget w in widgetsToHighlight) {
					int savedLayer = w.Layer;
					w.Layer = Match3GlobalEnvironment.Instance.DialogTutorialLayerHighlight;
					if (highlightWidget != null) {
						highlightWidget.Layer = Match3GlobalEnvironment.Instance.DialogTutorialLayerHighlight;
					}

					host.Hidden += () => {
						w.Layer = savedLayer;
					};
				}
			}

			Match3GlobalEnvironment.Instance.SubscribeOnOrientationChanged(OnDeviceRotated);
			// Invoked once so the current orientation is applied immediately.
			OnDeviceRotated();
		}

		/// <summary>
		/// Cache for the cell-mask overlay: the template image, 16 corner textures indexed by a
		/// 4-bit mask, the last mask cells, and each generated image paired with its grid corner.
		/// </summary>
		private class CellHighlightData
		{
			public Image Template;
			public SerializableTexture[] Textures;
			public List<IntVector2> Cells;
			public List<Tuple<Widget, IntVector2>> Widgets = new List<Tuple<Widget, IntVector2>>();
		}

		/// <summary>
		/// Stretches a corner's highlight vertically next to teleports. Example with height 80: a
		/// teleport target in the cell at (0,-1) or (-1,-1) shifts Y by +20 and makes the height
		/// 120. Otherwise a teleport source at (0,0) or (-1,0) shifts Y by -16 and makes the height
		/// 112.
		/// </summary>
		private void AdjustCellBoundsForTeleports(IntVector2 coord, ref Vector2 pos, ref Vector2 sz)
		{
			PlayBoard b = tutorialData.Board;
			if (b != null) {
				if ((b.IsValidCell(coord + new IntVector2(0, -1)) &&
					b.GetCell(coord + new IntVector2(0, -1)).teleportTarget != LogicBoard.InvalidCell)
					|| (b.IsValidCell(coord + new IntVector2(-1, -1)) &&
					b.GetCell(coord + new IntVector2(-1, -1)).teleportTarget != LogicBoard.InvalidCell)) {
					pos.Y += sz.Y * 0.25f;
					sz.Y *= 1.5f;
				} else if ((b.IsValidCell(coord + new IntVector2(0, 0)) &&
					b.GetCell(coord + new IntVector2(0, 0)).teleportSource != LogicBoard.InvalidCell)
					|| (b.IsValidCell(coord + new IntVector2(-1, 0)) &&
					b.GetCell(coord + new IntVector2(-1, 0)).teleportSource != LogicBoard.InvalidCell)) {
					pos.Y -= sz.Y * 0.2f;
					sz.Y *= 1.4f;
				}
			}
		}

		/// <summary>
		/// Draws the mask corner by corner. Each grid corner looks at the four cells around it, and
		/// the resulting 4-bit index picks one of 15 textures; index 0 means no neighbouring cell,
		/// so no image is made.
		/// </summary>
		private void ApplyCellHighlight()
		{
			var cellHighlightData = this.cellHighlightData;
			if (cellHighlightData.Textures == null) {
				cellHighlightData.Textures = new SerializableTexture[16];
				// Textures load lazily, once. Index 0 is never filled. The path suffix spells bits
				// a, b, c, d as digits; for example i=5 gives "1010".
				for (int i = 1; i < 16; i++) {
					int a = (i >> 0) & 1;
					int b = (i >> 1) & 1;
					int c = (i >> 2) & 1;
					int d = (i >> 3) & 1;
					string path = Match3GlobalEnvironment.Instance.GetPathToDataResource(
						"Shell/Board/TutorialHighlight/" + a.ToString() + b.ToString() + c.ToString() + d.ToString());
					cellHighlightData.Textures[i] = new SerializableTexture(path);
				}
			}

			// Rebuilds only when the mask function returns a different sequence. The comparison is
			// order-sensitive, so the same cells in another order also trigger a rebuild.
			if (cellHighlightData.Cells == null || !cellHighlightData.Cells.SequenceEqual(tutorialData.BoardCellsMaskFunc())) {
				cellHighlightData.Cells = tutorialData.BoardCellsMaskFunc().ToList();

				foreach (var i in cellHighlightData.Widgets) {
					i.Item1.Unlink();
				}
				cellHighlightData.Widgets.Clear();

				if (cellHighlightData.Cells.Count > 0) {
					IntVector2 min = new IntVector2(int.MaxValue);
					IntVector2 max = new IntVector2(int.MinValue);
					foreach (IntVector2 i in cellHighlightData.Cells) {
						min.X = Math.Min(min.X, i.X);
						min.Y = Math.Min(min.Y, i.Y);
						max.X = Math.Max(max.X, i.X);
						max.Y = Math.Max(max.Y, i.Y);
					}
					// Corners run from min to max+1 because cell (x,y) touches corners (x,y)
					// through (x+1,y+1). Example: the single cell (2,3) yields corner (2,3) with
					// index 1, (3,3) with 2, (3,4) with 4 and (2,4) with 8.
					for (int x = min.X; x <= (max.X + 1); x++) {
						for (int y = min.Y; y <= (max.Y + 1); y++) {
							int a = cellHighlightData.Cells.Contains(new IntVector2(x + 0, y + 0)) ? 1 : 0;
							int b = cellHighlightData.Cells.Contains(new IntVector2(x - 1, y + 0)) ? 1 : 0;
							int c = cellHighlightData.Cells.Contains(new IntVector2(x - 1, y - 1)) ? 1 : 0;
							int d = cellHighlightData.Cells.Contains(new IntVector2(x + 0, y - 1)) ? 1 : 0;
							int idx = (a << 0) | (b << 1) | (c << 2) | (d << 3);
							if (idx != 0) {
								var image = cellHighlightData.Template.Clone<Image>();
								image.Texture = cellHighlightData.Textures[idx];
								image.PushToNode(cellHighlightData.Template.Parent);
								image.Visible = true;
								clickAcceptors.Add(image);
								cellHighlightData.Widgets.Add(new Tuple<Widget, IntVector2>(image, new IntVector2(x, y)));
							}
						}
					}
				}
			}

			Vector2 size = CalcCellSize();
			int yOffset = (int)Match3GlobalEnvironment.Instance.Config.TutorialCellHighLightOffsetY;
			foreach (var i in cellHighlightData.Widgets) {
				// A corner's position is the midpoint between the positions of cell (x,y) and cell
				// (x-1,y-1), shifted by the configured Y offset.
				Vector2 pos = (boardCellPosFunc(i.Item2) + boardCellPosFunc(i.Item2 - IntVector2.One)) / 2f;
				pos.Y += yOffset;
				Vector2 sz = size;
				AdjustCellBoundsForTeleports(i.Item2, ref pos, ref sz);
				i.Item1.Position = pos;
				i.Item1.Size = sz;
			}
		}

		public IEnumerator<object> WaitForClickTask()
		{
			// Completes only after BtnClose is clicked while AutoClose is off. Resetting the flag
			// means the next wait needs a new click.
			yield return Task.WaitWhile(() => !wasBtnCloseClicked);
			wasBtnCloseClicked = false;
		}

		private Widget GetHighlightWidget(Tutorial.Highlight highlightType)
		{
			if (!highlightWidgetNames.TryGetValue(highlightType, out var widgetName)) {
				return null;
			}
			return Root[widgetName];
		}

		/// <summary>
		/// The difference between the positions of cells (1,1) and (0,0) gives both the width and
		/// the height. Without a position function it falls back to a square of DefaultCellSize.
		/// </summary>
		private Vector2 CalcCellSize()
		{
			Vector2 size = Vector2.One * LogicBoard.DefaultCellSize;
			if (boardCellPosFunc != null) {
				size = boardCellPosFunc(IntVector2.One) - boardCellPosFunc(IntVector2.Zero);
			}
			return size;
		}

		private Vector2 CalcCustomHighlightScale()
		{
			if (tutorialData.CustomHighlightPositionsScaleFunc != null) {
				// The single value from the function is applied to both axes.
				return new Vector2(tutorialData.CustomHighlightPositionsScaleFunc());
			}
			return Vector2.One;
		}

		private void OnDeviceRotated()
		{
		}

		/// <summary>
		/// Arrow angle priority: the portrait preference in portrait mode, then the general
		/// preference, then an edge rule on the raw position (not the offset one). Example:
		/// position (150,100) is within 200 of the top, so the angle is -90; it is also within 200
		/// of the left, so it becomes 90. Otherwise the angle is 0.
		/// </summary>
		private void UpdateHighlightPosition(Widget highlightWidget, Vector2 position)
		{
			if (highlightWidget != null) {
				Vector2 p = position;
				if (tutorialData.HighlightWidgetOffsetFunc != null) {
					p += tutorialData.HighlightWidgetOffsetFunc(highlightWidget);
				}
				highlightWidget.Position = p;

				if (tutorialData.Highlight == Highlight.Arrow) {
					float angle = 0;

					if (Match3GlobalEnvironment.Instance.IsPortraitOrientation &&
						tutorialData.PreferredHightlightAnglePortrait != null) {
						angle = tutorialData.PreferredHightlightAnglePortrait.Value;
					} else if (tutorialData.PreferredHightlightAngle != null) {
						angle = tutorialData.PreferredHightlightAngle.Value;
					} else if (position.Y - 200 < 0 ||
							   position.X + 200 >= Match3GlobalEnvironment.Instance.GameRootWidth) {
						angle = -90;
						if (position.X - 200 < 0) {
							angle = 90;
						}
					}

					highlightWidget.Rotation = angle;
				}

				if (tutorialData.Highlight == Highlight.FingerSingleTap) {
					// Mirrors the finger when it is within 80 of Root's right edge. Abs stops
					// repeated frames from flipping the sign back and forth.
					bool flip = p.X > (Root.Width - 80);
					highlightWidget.Scale = highlightWidget.Scale.Abs() * new Vector2(flip ? -1f : 1f, 1);
				}
			}

			// FadeAccent follows the position even when there is no highlight widget.
			Widget accent = Root["FadeAccent"];
			accent.Position = position;
			accent.Scale = tutorialData.AccentScaleFunc?.Invoke() ?? Vector2.One;
		}

		private void DisableDialogMode()
		{
			modal = false;
			Root["BtnClose"].Visible = false;
			Root.Input.DerestrictScope();
		}

		/// <summary>
		/// Closes a suppressed controller without host.Close. It marks itself closed and hides the
		/// host, leaving Instance pointing at the active controller.
		/// </summary>
		private void EmergentlyClose()
		{
			foreach (Highlight h in Enum.GetValues(typeof(Highlight))) {
				Widget widget = Root.TryFind<Widget>(h.ToString());
				if (widget != null) {
					widget.Visible = false;
				}
			}

			// Ensure unlock callback would be called.
			tutorialData.UnlockHandler?.Invoke();

			IsClosed = true;
			host.Hide();
		}

		private void Skip()
		{
			foreach (Highlight h in Enum.GetValues(typeof(Highlight))) {
				Widget widget = Root.TryFind<Widget>(h.ToString());
				if (widget != null) {
					widget.Visible = false;
				}
			}

			// Ensure unlock callback would be called.
			tutorialData.UnlockHandler?.Invoke();

			host.Close();
		}

		/// <summary>
		/// Each clone is pushed into the origin's parent, so the clones render beside the hidden
		/// origin.
		/// </summary>
		private static List<Widget> PrepareHighlightMasks(Widget origin, List<Vector2> positions, Vector2 size, Vector2 scale)
		{
			List<Widget> instances = new List<Widget>();
			foreach (Vector2 p in positions) {
				Widget w = origin.Clone<Widget>();
				if (size != DontChange) {
					w.Size = size;
				}
				if (scale != DontChange) {
					w.Scale = scale;
				}
				w.Position = p;
				w.Visible = true;
				w.PushToNode(origin.Parent);
				instances.Add(w);
			}
			return instances;
		}

		public static void ReHighlightMasks(List<Widget> masks, List<Vector2> highlights, Vector2 size, Vector2 scale)
		{
			int count = Math.Min(masks.Count, highlights.Count);
			for (int i = 0; i < count; i++) {
				masks[i].Position = highlights[i];
				if (size != DontChange) {
					masks[i].Size = size;
				}
				if (scale != DontChange) {
					masks[i].Scale = scale;
				}
			}
		}

		private void OnClosing()
		{
			// Ensure unlock callback would be called.
			tutorialData.UnlockHandler?.Invoke();
		}

		/// <summary>
		/// Host handlers are removed only after Closed is raised, so this controller ignores later
		/// host events.
		/// </summary>
		private void OnClosed()
		{
			Match3GlobalEnvironment.Instance.UnsubscribeOnOrientationChanged(OnDeviceRotated);
			Instance = null;
			IsClosed = true;
			Closed?.Invoke();

			host.Closing -= OnClosing;
			host.Closed -= OnClosed;
		}

		/// <summary>
		/// With AutoClose the click closes the host. Otherwise it only releases WaitForClickTask.
		/// </summary>
		private void OnBtnClosedClick()
		{
			if (tutorialData.AutoClose) {
				host.Close();
			} else {
				wasBtnCloseClicked = true;
			}
		}

		IEnumerable<Widget> OverrideableHitTestFrame.IProvider.EnumerateWidgetsForPartialHitTest() => clickAcceptors;
	}
}
