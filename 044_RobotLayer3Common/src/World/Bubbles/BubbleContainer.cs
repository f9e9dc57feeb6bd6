/*
 * Shows a speech bubble beside anchor points from an IBubbleProvider and places it so that it
 * avoids cut-out frames and stays inside its parent widget. Initialize must run first: it resolves
 * the referenced child widgets, records the padding around the text and creates the anchor cache.
 * UpdateBubble and IsOutOfScreen refresh that cache through PrepareLastSuccessfulBubblePositions
 * and read it back through GetLastSuccessfulBubblePositionInSpaceOf. While the frame is in game, a
 * registry subscription keeps cutoutFrames current for the placement search. Show and Hide play
 * markers of the "Mode" animation, and the inspector properties at the end are serialized and
 * edited through the helpers that the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;
using ValueTuple = System.ValueTuple;

namespace Robot.Layer3.Common.World.Bubbles
{
	/// <summary>
	/// Implements IPropertyLocker so that external edits to FreezeInvisible are refused.
	/// </summary>
	public class BubbleContainer : CitronBaseFrame, Lime.IPropertyLocker
	{
		private SimpleText bubbleMessageText;
		private Image bubbleMessageImage;
		private Widget bubbleTail;
		private Widget bubbleSlidingArea;
		private Widget bubbleTailHolder;
		private Widget bubble;
		private Widget parentContainer;

		/// <summary>
		/// Distances from the frame's Position to its left and right edges, set by
		/// RecalculateOffsetsByPivot from the clamped pivot; availableBubbleHeight is the frame
		/// height used for the placement rectangles.
		/// </summary>
		private float xLeftCornerOffset;
		private float xRightCornerOffset;
		private float availableBubbleHeight;

		/// <summary>
		/// For each anchor, the provider's points as (weak widget reference, point local to that
		/// widget). A null answer from the provider keeps the previous list, so the bubble stays at
		/// the last known location. The weak references do not keep the widgets alive.
		/// </summary>
		private Dictionary<Anchor, List<(WeakReference<Widget>, Vector2)>> lastSuccessfulAnchorPositions;

		private ReplicaDescription currentReplica;
		private ISubscription cutoutsIndexationSubscription;
		/// <summary>
		/// Replaced wholesale by the registry callback in OnInGameChanged; Initialize starts it
		/// empty so UpdateBubble can enumerate it before any callback.
		/// </summary>
		private IEnumerable<Frame> cutoutFrames;

		private enum ModeMarkerType { Show, Hide, Gone }
		private enum FadeMarkerType { Out, In, }

		private readonly SelectAnimationsHelper<ModeMarkerType> selectModeAnimationsHelper;
		private readonly SelectAnimationsHelper<FadeMarkerType> selectFadeAnimationsHelper;

		private readonly LimeReferenceHelper<SimpleText> textHelper;
		private readonly LimeReferenceHelper<Image> imageHelper;
		private readonly LimeReferenceHelper<Widget> tailHelper;
		private readonly LimeReferenceHelper<Widget> SlidingAreaHelper;
		private readonly LimeReferenceHelper<Widget> bubbleHelper;

		private IBubbleProvider BubbleProvider { get; set; }
		private bool IsSnappable { get; set; }
		private Vector2 BubbleInitialPosition { get; set; }
		private float BubbleTextTopDownPaddingSize { get; set; }
		private float BubbleTextLeftRightPaddingSize { get; set; }
		private float BubbleTextInitialWidth { get; set; }

		public BubbleContainer()
		{
			// Maps each mode value to the marker name it plays on the "Mode" animation; the marker
			// ids can be changed through the inspector properties below.
			this.selectModeAnimationsHelper = new SelectAnimationsHelper<ModeMarkerType>(
				this,
				"Mode",
				new ValueTuple<ModeMarkerType, string>(ModeMarkerType.Show, "Show"),
				new ValueTuple<ModeMarkerType, string>(ModeMarkerType.Hide, "Hide"),
				new ValueTuple<ModeMarkerType, string>(ModeMarkerType.Gone, "Gone"));

			this.selectFadeAnimationsHelper = new SelectAnimationsHelper<FadeMarkerType>(
				this,
				"Fade",
				new ValueTuple<FadeMarkerType, string>(FadeMarkerType.In, "In"),
				new ValueTuple<FadeMarkerType, string>(FadeMarkerType.Out, "Out"));

			// Each helper resolves nodes by the given path; Initialize takes the first resolved
			// instance.
			this.textHelper = new LimeReferenceHelper<SimpleText>(lifeCycleProvider: this, targetPath: "BubbleMessageText");

			this.imageHelper = new LimeReferenceHelper<Image>(lifeCycleProvider: this, targetPath: "BubbleMessageImage");

			this.tailHelper = new LimeReferenceHelper<Widget>(lifeCycleProvider: this, targetPath: "BubbleTail");

			this.SlidingAreaHelper = new LimeReferenceHelper<Widget>(lifeCycleProvider: this, targetPath: "BubbleSlidingArea");

			this.bubbleHelper = new LimeReferenceHelper<Widget>(lifeCycleProvider: this, targetPath: "Bubble");
		}

		public void Initialize(BubbleDescription bubbleDescription)
		{
			// Both collections are created only here, and UpdateBubble and IsOutOfScreen
			// dereference the anchor cache, so Initialize has to come before them.
			this.cutoutFrames = new List<Frame>();
			this.lastSuccessfulAnchorPositions = new Dictionary<Anchor, List<(WeakReference<Widget>, Vector2)>>();

			this.BubbleProvider = bubbleDescription.BubbleProvider;
			// Starts hidden on the Gone marker until ShowBubble runs.
			this.selectModeAnimationsHelper.TryRunAnimation(ModeMarkerType.Gone);
			this.IsSnappable = bubbleDescription.BubbleProvider.IsSnappable();

			this.bubbleMessageText = this.textHelper.EnumerateReferencedInstances().FirstOrDefault();
			if (this.bubbleMessageText != null) {
				// Padding is the frame size minus the text size at setup, e.g. frame 300x120 with
				// text 260x80 gives 40 and 40; the initial width 300 later caps
				// ExpandBubbleByTextSize.
				this.BubbleTextTopDownPaddingSize = this.Height - this.bubbleMessageText.Height;
				this.BubbleTextLeftRightPaddingSize = this.Width - this.bubbleMessageText.Width;
				this.BubbleTextInitialWidth = this.Width;
			}

			this.bubbleMessageImage = this.imageHelper.EnumerateReferencedInstances().FirstOrDefault();

			// Tail, sliding area and bubble use First(), which throws when no instance is
			// referenced, while text and image may be absent.
			this.bubbleTail = this.tailHelper.EnumerateReferencedInstances().First();
			this.bubbleTailHolder = this.bubbleTail.Parent as Widget;

			this.bubbleSlidingArea = this.SlidingAreaHelper.EnumerateReferencedInstances().First();

			this.bubble = this.bubbleHelper.EnumerateReferencedInstances().First();
			this.parentContainer = this.ParentWidget;
			this.BubbleInitialPosition = this.bubble?.Position ?? Vector2.Zero;

			// Hit testing on contents makes clicks reach OnClicked.
			this.HitTestTarget = true;
			this.HitTestMethod = HitTestMethod.Contents;
			this.Clicked = this.OnClicked;
		}

		public void FillState(ReplicaDescription replica)
		{
			// Kept for CompliesWith; the text and image are only set when those children exist.
			this.currentReplica = replica;
			if (this.bubbleMessageText != null) {
				this.bubbleMessageText.Text = replica.Text;
			}

			if (this.bubbleMessageImage != null) {
				this.bubbleMessageImage.Texture = replica.Sprite;
			}
		}

		/// <summary>
		/// Computes the frame position, the inner bubble pivot and the tail orientation from the
		/// cached anchors, parent size and cut-outs; it hides the frame when the top-right or
		/// middle-right anchor cannot be resolved.
		/// </summary>
		public void UpdateBubble()
		{
			this.PrepareLastSuccessfulBubblePositions();

			List<Rectangle> GetCutOutRects() {
				// Cut-out bounds go into parent-container space, the same space as the anchor
				// positions and parentSize used in the search.
				var cutOutRects = new List<Rectangle>();

				foreach (var frame in cutoutFrames) {
					cutOutRects.Add(frame.CalcAABBInSpaceOf(this.parentContainer));
				}

				return cutOutRects;
			}

			void RecalculateLocalPositionByPivot(Vector2 pivot)
			{
				// Offsetting by size times pivot keeps the inner bubble's top-left corner at
				// BubbleInitialPosition whatever the pivot, e.g. 200x100 with pivot (0.5, 1) gives
				// Position = initial + (100, 100).
				var pivotOffsetX = this.bubble.Width * pivot.X;
				var pivotOffsetY = this.bubble.Height * pivot.Y;
				this.bubble.Position = new Vector2(
					this.BubbleInitialPosition.X + pivotOffsetX,
					this.BubbleInitialPosition.Y + pivotOffsetY);
				this.bubble.Pivot = pivot;
			}

			void RecalculateOffsetsByPivot(Vector2 pivot)
			{
				// The pivot X is limited to the sliding area's horizontal span as a fraction of
				// frame width, e.g. width 400, area X 200, width 300, pivot 0.5 gives the range
				// 0.125..0.875, so pivot X 0 becomes 0.125 and the offsets 50 and 350.
				var slidingAreaLeftExtent = this.bubbleSlidingArea.Width * this.bubbleSlidingArea.Pivot.X;
				var slidingAreaRightExtent = this.bubbleSlidingArea.Width * (1f - this.bubbleSlidingArea.Pivot.X);
				var minPivotX = (this.bubbleSlidingArea.X - slidingAreaLeftExtent) / this.Width;
				var maxPivotX = (this.bubbleSlidingArea.X + slidingAreaRightExtent) / this.Width;
				var clampedPivot = new Vector2(Mathf.Clamp(pivot.X, minPivotX, maxPivotX), pivot.Y);

				this.xLeftCornerOffset = this.Width * clampedPivot.X;
				this.xRightCornerOffset = this.Width * (1f - clampedPivot.X);
				this.availableBubbleHeight = this.Height;
				this.Pivot = clampedPivot;
			}

			// Reset to a fixed pivot before measuring, so the offsets and the inner position do
			// not depend on the pivot left by the previous update.
			RecalculateOffsetsByPivot(Vector2.Down);
			RecalculateLocalPositionByPivot(Vector2.Down);

			var cutOutRects = GetCutOutRects();
			var topRightPosition = this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopRight, space: this.parentContainer);
			var middleRightPosition = this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.MiddleRight, space: this.parentContainer);

			if (!topRightPosition.HasValue || !middleRightPosition.HasValue) {
				this.Visible = false;
				return;
			}

			this.Visible = true;
			// The top-right anchor places the bubble above; the middle-right anchor is used when
			// it has to go below.
			var parentNormalPosition = topRightPosition.Value;
			var parentInverselyPosition = middleRightPosition.Value;
			var parentSize = this.parentContainer.Size;

			var finalPosition = parentNormalPosition;
			var finalPivot = this.bubble.Pivot;

			var fitsBelow = false;
			var flipHorizontally = false;

			if (this.IsSnappable) {
				{
					// The rectangle spans the area above the anchor; the search returns the
					// shortest offset to a spot free of cut-outs and inside the parent.
					finalPosition = parentNormalPosition + GetOffsetToClosestPositionOf(new Rectangle(
						left: parentNormalPosition.X - this.xLeftCornerOffset,
						top: parentNormalPosition.Y - this.availableBubbleHeight,
						right: parentNormalPosition.X + this.xRightCornerOffset,
						bottom: parentNormalPosition.Y));
					// Y grows downward, so a positive Y offset means the space above was blocked
					// and pushed the rectangle down.
					fitsBelow = finalPosition.Y > parentNormalPosition.Y;
				}

				if (fitsBelow) {
					finalPosition =
						parentInverselyPosition + GetOffsetToClosestPositionOf(new Rectangle(
							left: parentInverselyPosition.X - this.xLeftCornerOffset,
							top: parentInverselyPosition.Y,
							right: parentInverselyPosition.X + this.xRightCornerOffset,
							bottom: parentInverselyPosition.Y + this.availableBubbleHeight));
					// The frame pivot still sits on its bottom edge, so the bottom of the
					// below-anchor rectangle is added to get Position.
					finalPosition.Y += this.availableBubbleHeight;
				}
			}

			// from now, finalPosition - is position of parent point (top right or bottom right) including determination. It's because we move bubble with Offsets before calculation this position
			this.Position = finalPosition;
			{
				// Flip when the midpoint of the right and left anchors lies right of the frame's
				// centre, Position.X + (half - Pivot.X) * Width, e.g. 500 + (0.5 - 0.125) * 400 =
				// 650; an anchor midpoint of 700 flips.
				var relativeParentPosition = fitsBelow
					? GetLastSuccessfulBubblePositionInSpaceOf(Anchor.MiddleRight, parentContainer)
					: GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopRight, parentContainer);

				var relativeParentPositionLeft = fitsBelow
					? GetLastSuccessfulBubblePositionInSpaceOf(Anchor.MiddleLeft, parentContainer)
					: GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopLeft, parentContainer);

				if (relativeParentPosition.HasValue && relativeParentPositionLeft.HasValue)
				{
					flipHorizontally = ((relativeParentPosition.Value + relativeParentPositionLeft.Value)/2f).X > this.Position.X + (Vector2.Half.X - this.Pivot.X) * this.Width;
				}
			}

			// Pivot X becomes the anchor X as a fraction of frame width, clamped to 0..1, so the
			// inner bubble's pivot lines up with the anchor.
			var relativeBubblePosition = flipHorizontally
				? GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopLeft, this)
				: GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopRight, this);

			if (relativeBubblePosition.HasValue) {
				finalPivot.X = Mathf.Clamp(relativeBubblePosition.Value.X / this.Width, 0, 1);
			}

			// Top-edge pivot when below, bottom edge when above.
			finalPivot.Y = fitsBelow ? 0 : 1;
			RecalculateLocalPositionByPivot(finalPivot);

			// The tail is placed in its holder's space; the absolute scale is taken first so signs
			// from an earlier update do not add up.
			var relativeTailPosition = this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopRight, space: this.bubbleTailHolder);
			if (relativeTailPosition.HasValue) {
				var initialTailPosition = relativeTailPosition.Value;
				var initialTailScale = new Vector2(Math.Abs(this.bubbleTail.Scale.X), Math.Abs(this.bubbleTail.Scale.Y));
				if (fitsBelow) {
					initialTailScale.Y = -initialTailScale.Y;
				}

				// Mirrors the tail only when the top-left anchor resolves; otherwise it keeps the
				// right-side position and sign.
				if (flipHorizontally) {
					var topLeftPosition = this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopLeft, space: this.bubbleTailHolder);
					if (topLeftPosition.HasValue)
					{
						initialTailScale.X = -initialTailScale.X;
						initialTailPosition = topLeftPosition.Value;
					}
				}

				this.bubbleTail.Scale = initialTailScale;
				// The tail X is clamped into the holder; Y snaps to the holder's top edge when
				// below and its bottom edge when above.
				this.bubbleTail.Position = new Vector2(
					x: Mathf.Clamp(initialTailPosition.X, 0, this.bubbleTailHolder.Width),
					y: fitsBelow ? 0 : this.bubbleTailHolder.Height);
			}

			// Counts only a true overlap: edges that touch, even within approximate float
			// tolerance, do not block, so a rectangle moved flush against a cut-out is free of it.
			bool Overlaps(Rectangle cutOut, Rectangle rect)
			{
				return !(cutOut.Right <= rect.Left)
					&& !(cutOut.Left >= rect.Right)
					&& !(cutOut.Bottom <= rect.Top)
					&& !(cutOut.Top >= rect.Bottom)
					&& !cutOut.Right.EqualsApproximate(rect.Left)
					&& !cutOut.Left.EqualsApproximate(rect.Right)
					&& !cutOut.Bottom.EqualsApproximate(rect.Top)
					&& !cutOut.Top.EqualsApproximate(rect.Bottom);
			}

			// Breadth-first search over shifted copies of bubbleRect. The first overlapping
			// cut-out not yet visited spawns four copies moved flush to each of its sides, leaving
			// out the move back the way the copy came. visitedCutOuts is shared across the whole
			// search, so each cut-out branches once. Otherwise one bound is corrected per pass,
			// and each unblocked copy inside the bounds competes by squared centre distance. With
			// no candidate the offset is zero.
			Vector2 GetOffsetToClosestPositionOf(Rectangle bubbleRect)
			{
				var candidates = new Queue<(Rectangle, Direction2DStaticOrthogonal)>();
				var visitedCutOuts = new HashSet<Rectangle>();
				var closest = (rect: bubbleRect, sqrDistance: float.MaxValue);
				candidates.Enqueue((bubbleRect, Direction2DStaticOrthogonal.None));

				while (candidates.Count > 0) {
					var (rect, movedTo) = candidates.Dequeue();
					var isBlocked = false;
					var isBranched = false;

					foreach (var cutOut in cutOutRects) {
						if (!Overlaps(cutOut, rect)) {
							continue;
						}

						isBlocked = true;
						// A cut-out already branched from still marks this copy blocked; if it is
						// also inside the bounds it is dropped.
						if (!visitedCutOuts.Add(cutOut)) {
							continue;
						}

						var movedLeft = rect.OffsetBy(new Vector2(cutOut.Left - rect.Right, 0f));
						var movedRight = rect.OffsetBy(new Vector2(cutOut.Right - rect.Left, 0f));
						var movedUp = rect.OffsetBy(new Vector2(0f, cutOut.Top - rect.Bottom));
						var movedDown = rect.OffsetBy(new Vector2(0f, cutOut.Bottom - rect.Top));

						if (movedTo != Direction2DStaticOrthogonal.Right) {
							candidates.Enqueue((movedLeft, Direction2DStaticOrthogonal.Left));
						}
						if (movedTo != Direction2DStaticOrthogonal.Left) {
							candidates.Enqueue((movedRight, Direction2DStaticOrthogonal.Right));
						}
						if (movedTo != Direction2DStaticOrthogonal.Down) {
							candidates.Enqueue((movedUp, Direction2DStaticOrthogonal.Up));
						}
						if (movedTo != Direction2DStaticOrthogonal.Up) {
							candidates.Enqueue((movedDown, Direction2DStaticOrthogonal.Down));
						}

						isBranched = true;
						break;
					}

					if (isBranched) {
						continue;
					}

					// Bounds run from zero to parentSize; the else-if chain fixes one side per
					// pass, and the next dequeue checks the rest.
					if (rect.Left < 0f) {
						isBlocked = true;
						if (movedTo != Direction2DStaticOrthogonal.Left) {
							candidates.Enqueue((rect.OffsetBy(new Vector2(-rect.Left, 0f)), Direction2DStaticOrthogonal.Right));
						}
					} else if (rect.Top < 0f) {
						isBlocked = true;
						if (movedTo != Direction2DStaticOrthogonal.Up) {
							candidates.Enqueue((rect.OffsetBy(new Vector2(0f, -rect.Top)), Direction2DStaticOrthogonal.Down));
						}
					} else if (rect.Right > parentSize.X) {
						isBlocked = true;
						if (movedTo != Direction2DStaticOrthogonal.Right) {
							candidates.Enqueue((rect.OffsetBy(new Vector2(-(rect.Right - parentSize.X), 0f)), Direction2DStaticOrthogonal.Left));
						}
					} else if (rect.Bottom > parentSize.Y) {
						isBlocked = true;
						if (movedTo != Direction2DStaticOrthogonal.Down) {
							candidates.Enqueue((rect.OffsetBy(new Vector2(0f, -(rect.Bottom - parentSize.Y))), Direction2DStaticOrthogonal.Up));
						}
					} else if (!isBlocked) {
						// Squared distance orders the candidates the same way as true distance.
						var sqrDistance = (rect.Center - bubbleRect.Center).SqrLength;
						if (sqrDistance < closest.sqrDistance) {
							closest = (rect, sqrDistance);
						}
					}
				}

				return closest.rect.Center - bubbleRect.Center;
			}
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();

			// Subscribes to registry changes under CutoutFramesId while in game and replaces
			// cutoutFrames with the frames indexed under that key; leaving the game unsubscribes
			// and clears the field.
			if(this.IsInGame())
			{
				// ReSharper disable once ImplicitlyCapturedClosure
				NodeIndexationRegistry.Changed.Subscribe(ref this.cutoutsIndexationSubscription, null, this.CutoutFramesId, key => {
					this.cutoutFrames = NodeIndexationRegistry.GetNodesById<Frame>(key);
				});
			}
			else
			{
				this.cutoutsIndexationSubscription?.Unsubscribe();
				this.cutoutsIndexationSubscription = null;
			}
		}

		private void PrepareLastSuccessfulBubblePositions()
		{
			// Asks the provider for each anchor's points within this frame's topmost parent; a
			// null answer keeps the old list, which is itself null if none was ever returned.
			void CacheAnchors(Anchor anchor)
			{
				this.lastSuccessfulAnchorPositions.TryGetValue(anchor, out var previousBubbleAnchorPoints);
				var currentBubbleAnchorPoints = this.BubbleProvider.GetBubbleAnchorPoint(anchor, requiredTopmostParent: this.FindTopmostParentWidget());
				this.lastSuccessfulAnchorPositions[anchor] = currentBubbleAnchorPoints ?? previousBubbleAnchorPoints;
			}

			CacheAnchors(Anchor.MiddleLeft);
			CacheAnchors(Anchor.MiddleRight);
			CacheAnchors(Anchor.TopLeft);
			CacheAnchors(Anchor.TopRight);
		}

		/// <summary>
		/// Returns the first entry whose widget is still alive and shares a topmost parent with
		/// space, with its point transformed into that space; a NaN coordinate gives null instead
		/// of a position.
		/// </summary>
		private Vector2? GetLastSuccessfulBubblePositionInSpaceOf(Anchor anchor, Widget space)
		{
			this.lastSuccessfulAnchorPositions.TryGetValue(anchor, out var bubbleAnchorPoints);
			if (bubbleAnchorPoints == null)
			{
				return null;
			}

			foreach (var (widgetReference, bubbleAnchorPoint) in bubbleAnchorPoints)
			{
				if (widgetReference.TryGetTarget(out var widget) && widget.FindTopmostParentWidget() == space.FindTopmostParentWidget()) {
					var translatedToBubblePointInSpace = widget.CalcTransitionToSpaceOf(space) * bubbleAnchorPoint;

					if (float.IsNaN(translatedToBubblePointInSpace.X) || float.IsNaN(translatedToBubblePointInSpace.Y)) {
						return null;
					}

					return translatedToBubblePointInSpace;
				}
			}
			return null;
		}

		public void ExpandBubbleByTextSize()
		{
			// Needs the text child. Text wider than the initial width caps the frame at that
			// width; otherwise width is padding + text + tail, e.g. 40 + 150 + 20 = 210 against a
			// cap of 300.
			if (bubbleMessageText.MeasureUncutText().X > BubbleTextInitialWidth)
			{
				Width = BubbleTextInitialWidth;
			}
			else
			{
				Width = BubbleTextLeftRightPaddingSize + bubbleMessageText.MeasureUncutText().X + bubbleTail.Width;
			}

			// The text height is set to its measured size, then the frame height adds the vertical
			// padding back.
			bubbleMessageText.Height = bubbleMessageText.MeasureText().Height;
			Height = bubbleMessageText.Height + BubbleTextTopDownPaddingSize;
		}

		/// <summary>
		/// True when any of the four anchors is missing or lies outside 0..parent size on either
		/// axis; it refreshes the cache first, like UpdateBubble.
		/// </summary>
		public bool IsOutOfScreen() {
			bool IsOutOfScreen(Vector2? position) {
				if (!position.HasValue) {
					return true;
				}

				return position.Value.X < 0 || position.Value.Y < 0 || position.Value.X > parentContainer.Size.X || position.Value.Y > parentContainer.Size.Y;
			}

			this.PrepareLastSuccessfulBubblePositions();
			return IsOutOfScreen(this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopRight, parentContainer))
				|| IsOutOfScreen(this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.TopLeft, parentContainer))
				|| IsOutOfScreen(this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.MiddleRight, parentContainer))
				|| IsOutOfScreen(this.GetLastSuccessfulBubblePositionInSpaceOf(Anchor.MiddleLeft, parentContainer));
		}

		/// <summary>
		/// Compares against the replica last passed to FillState.
		/// </summary>
		public bool CompliesWith(ReplicaDescription replica) => this.currentReplica.Equals(replica);

		public void ShowBubble(Action callback)
		{
			// The callback is tied to the mode animation stopping, so it runs when the Show marker
			// finishes.
			this.selectModeAnimationsHelper.TryRunAnimation(ModeMarkerType.Show);
			this.SubscribeAnimationStopped(this.selectModeAnimationsHelper.AnimationId, callback);
		}

		public void HideBubble(Action callback)
		{
			this.selectModeAnimationsHelper.TryRunAnimation(ModeMarkerType.Hide);
			this.SubscribeAnimationStopped(this.selectModeAnimationsHelper.AnimationId, callback);
		}

		public string GetInfo() => $"{nameof(BubbleContainer)} {this.BubbleProvider}" + "\n" + $"\t{nameof(this.bubbleMessageText)}" + " " + this.bubbleMessageText?.Text + $"\n\t{nameof(this.bubbleMessageImage)} {this.bubbleMessageImage?.Texture}";

		void OnClicked() {
			Log.Instance.Info("You just clicked on bubble");
		}

		/// <summary>
		/// Id of the animation that plays the mode markers.
		/// </summary>
		public string ModeRuntimeAnimationId
		{
			get { return this.selectModeAnimationsHelper.AnimationId; }
		}

		#region Inspector properties

		/// <summary>
		/// Serialized inspector references; the setters sync the value into the existing readonly
		/// helper rather than replacing it.
		/// </summary>
		[YuzuMember, TangerineStaticProperty, Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на SimpleText текста бабла. \nLink to SimpleText bubble message. \n")]
		public LimeReferenceHelper<SimpleText> TextMessageReference
		{
			get
			{
				return this.textHelper;
			}
			set
			{
				this.textHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на Image изображения бабла. \nLink to Image bubble image. \n")]
		public LimeReferenceHelper<Image> ImageReference
		{
			get
			{
				return this.imageHelper;
			}
			set
			{
				this.imageHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на Widget хвоста бабла. \nLink to Widget bubble tail. \n")]
		public LimeReferenceHelper<Widget> TailReference
		{
			get
			{
				return this.tailHelper;
			}
			set
			{
				this.tailHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на Widget зоны слайда бабла. \nLink to Widget bubble sliding area. \n")]
		public LimeReferenceHelper<Widget> SlidingAreaReference
		{
			get { return this.SlidingAreaHelper; }
			set { this.SlidingAreaHelper.SyncSetWith(value); }
		}

		[YuzuMember, TangerineStaticProperty, Obsolete("Yuzu Only")]
		[TangerineTooltip("Ссылка на Widget бабла. \nLink to bubble Widget. \n")]
		public LimeReferenceHelper<Widget> BubbleReference
		{
			get { return this.bubbleHelper; }
			set { this.bubbleHelper.SyncSetWith(value); }
		}

		/// <summary>
		/// Registry key that OnInGameChanged subscribes to for cut-out frames.
		/// </summary>
		private string cutoutFramesId = "BubbleCutOut";

		[YuzuMember, TangerineStaticProperty]
		public string CutoutFramesId
		{
			get { return this.cutoutFramesId; }
			[Obsolete("Yuzu Only")]set { this.cutoutFramesId = value; }
		}

		/// <summary>
		/// The drop-down list names point to the TangerineList methods at the end of the class.
		/// </summary>
		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListModeAnimationIds"),
		 Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get { return this.selectModeAnimationsHelper.DisplayAnimationId; }
			set { this.selectModeAnimationsHelper.DisplayAnimationId = value; }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListModeMarkerIds"),
		 Obsolete("Yuzu Only")]
		public string ShowMarkerId
		{
			get { return this.selectModeAnimationsHelper.GetMarkerId(ModeMarkerType.Show); }
			set { this.selectModeAnimationsHelper.SetMarkerId(ModeMarkerType.Show, value); }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListModeMarkerIds"),
		 Obsolete("Yuzu Only")]
		public string HideMarkerId
		{
			get { return this.selectModeAnimationsHelper.GetMarkerId(ModeMarkerType.Hide); }
			set { this.selectModeAnimationsHelper.SetMarkerId(ModeMarkerType.Hide, value); }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListModeMarkerIds"),
		 Obsolete("Yuzu Only")]
		public string GoneMarkerId
		{
			get { return this.selectModeAnimationsHelper.GetMarkerId(ModeMarkerType.Gone); }
			set { this.selectModeAnimationsHelper.SetMarkerId(ModeMarkerType.Gone, value); }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListFadeAnimationIds"),
		 Obsolete("Yuzu Only")]
		public string FadeAnimationId
		{
			get { return this.selectFadeAnimationsHelper.DisplayAnimationId; }
			set { this.selectFadeAnimationsHelper.DisplayAnimationId = value; }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListFadeMarkerIds"),
		 Obsolete("Yuzu Only")]
		public string InMarkerId
		{
			get { return this.selectFadeAnimationsHelper.GetMarkerId(FadeMarkerType.In); }
			set { this.selectFadeAnimationsHelper.SetMarkerId(FadeMarkerType.In, value); }
		}

		[YuzuMember, TangerineStaticProperty,
		 TangerineDropDownListPropertyEditorAttribute("TangerineListFadeMarkerIds"),
		 Obsolete("Yuzu Only")]
		public string OutMarkerId
		{
			get { return this.selectFadeAnimationsHelper.GetMarkerId(FadeMarkerType.Out); }
			set { this.selectFadeAnimationsHelper.SetMarkerId(FadeMarkerType.Out, value); }
		}

		#endregion

		/// <summary>
		/// Only external edits are checked, and FreezeInvisible is the only property they may not
		/// change.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) {
			if (!isExternal) {
				return false;
			}

			if (propertyName == nameof(this.FreezeInvisible)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Supply the choices for the inspector drop-downs from the two animation helpers.
		/// </summary>
		public IEnumerable<ValueTuple<string, object>> TangerineListModeAnimationIds() => this.selectModeAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<ValueTuple<string, object>> TangerineListModeMarkerIds() => this.selectModeAnimationsHelper.TangerineListMarkerIds();

		public IEnumerable<ValueTuple<string, object>> TangerineListFadeAnimationIds() => this.selectFadeAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<ValueTuple<string, object>> TangerineListFadeMarkerIds() => this.selectFadeAnimationsHelper.TangerineListMarkerIds();
	}
}
