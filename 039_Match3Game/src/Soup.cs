/*
 * Shows a soup-drop counter with flying-drop animations, using one of two layouts chosen by
 * orientation. Drop clones a drop template and tracks it until its "Count" marker; the count on
 * screen leaves out drops still in flight, so the number rises as each drop lands. Timers advanced
 * by the root's Updating event hide the panel after a quiet spell and briefly refuse new drops.
 * The goal shown is the first tier in Match3GlobalEnvironment.SoupTiers not yet reached.
 */
using System.Linq;
using Lime;

namespace Match3.Game
{
	// Анимация этой ситемы сложена из трёх кусков - см Soup/Soup.jsonc
	public class Soup
	{
		public static int[] Tiers = { 30, 70, 100, 150, 200 };
		/// <summary>
		/// Last tier, 200.
		/// </summary>
		public static int MaxTier => Tiers[Tiers.Length - 1];

		private Widget[] roots = new Widget[2];

		private int currentRoot = 0;
		private const int RootLandscape = 0;
		private const int RootPortrait = 1;

		/// <summary>
		/// Seconds the panel stays shown; the minimum gap between "Count" animations; and a lockout
		/// after hiding that IsAcceptingDrops reads.
		/// </summary>
		private float visibilityTimer;
		private float countAnimationCooldownTimer;
		private float dontAcceptDropsTimer;
		/// <summary>
		/// Index into SoupTiers, or -1 when every tier is reached.
		/// </summary>
		private int currentGoal;

		private Widget[] dropTemplates = new Widget[2];
		private Widget[] dropRenderingContainers = new Widget[2];

		// Mandatory only because of zoom-up effect
		private class FlyingDrop
		{
			public Widget Gfx;
			public bool Counted;
		}

		private System.Collections.Generic.List<FlyingDrop> currentlyFlyingDrops = new System.Collections.Generic.List<FlyingDrop>();

		public Soup(Widget root)
		{
			roots[RootLandscape] = root["SoupLandscape"]["SoupGroup"];
			roots[RootPortrait] = root["SoupPortrait"]["SoupGroup"];
			for (int i = 0; i < roots.Length; i++) {
				dropTemplates[i] = roots[i]["FlyingDrop"];
				dropRenderingContainers[i] = roots[i]["DrawFlyingDropHere"];
			}
			currentRoot = Match3GlobalEnvironment.Instance.IsPortraitOrientation ? RootPortrait : RootLandscape;
			RefreshGoal();
			RefreshDropsCounter();
			root.Updating += Update;
		}

		public bool IsAcceptingDrops()
		{
			// Update clamps the lockout to exactly 0, so this equality becomes true once it runs
			// out.
			return dontAcceptDropsTimer == 0;
		}

		// itemWidget can be null
		public void Drop(Widget fromWidget, Vector2 fromPosition, Widget itemWidget)
		{
			// The item widget is moved into the clone and scaled by the lengths of the
			// transition's axes, so it keeps its on-screen size. The start point is stored in
			// units of its parent's size.
			var root = roots[currentRoot];
			var ani = dropTemplates[currentRoot].CloneInplace().AsWidget;
			var marbleGroup = ani["MarbleGroup"];
			marbleGroup.Nodes.Clear();
			var transition = fromWidget.CalcTransitionToSpaceOf(marbleGroup);
			if (itemWidget != null) {
				marbleGroup.AddNode(itemWidget);
				itemWidget.CenterOnParent();
				itemWidget.Scale = itemWidget.Scale * new Vector2(transition.U.Length, transition.V.Length);
			}

			var startPoint = ani.Find<SplinePoint>("StartPoint");
			var startParent = startPoint.Parent.AsWidget;
			startPoint.Position = fromWidget.CalcTransitionToSpaceOf(startParent) * fromPosition / startParent.Size;

			ani.AnimationSpeed = Mathf.RandomFloat(0.8f, 1);
			ani.Update(0);
			ani.RunAnimation("Start");
			var drop = new FlyingDrop { Gfx = ani, Counted = false };
			// Remove returns false for drops that OrientationChanged already disposed, so no drop
			// is disposed twice.
			ani.AnimationStopped += () => {
				bool removed = currentlyFlyingDrops.Remove(drop);
				if (removed) {
					ani.UnlinkAndDispose();
					RefreshDropsCounter();
				}
			};
			// At the marker the drop counts toward the text; the "Count" animation is throttled to
			// once per 0.35 s and keeps the panel up at least 0.7 s more.
			ani.DefaultAnimation.Markers["Count"].CustomAction = () => {
				drop.Counted = true;
				RefreshDropsCounter();
				if (countAnimationCooldownTimer == 0) {
					root.RunAnimation("Count");
					countAnimationCooldownTimer = 0.35f;
					visibilityTimer = Mathf.Max(visibilityTimer, 0.7f);
				}
			};
			currentlyFlyingDrops.Add(drop);

			if (visibilityTimer <= 0) {
				roots[currentRoot].RunAnimation("Show");
				RefreshGoal();
			}
			// Covers the flight time: at an animation speed of 0.8 the panel stays at least 1.5 s.
			visibilityTimer = Mathf.Max(visibilityTimer, 1.2f / ani.AnimationSpeed);

			RefreshDropsCounter();
			dropRenderingContainers[currentRoot].AddNode(new RenderProxyWidget(ani as Frame, root));
		}

		public void OrientationChanged()
		{
			// Discarding in-flight drops makes them count at once in VisuallyCollected; each
			// layout then snaps to shown or hidden.
			currentRoot = Match3GlobalEnvironment.Instance.IsPortraitOrientation ? RootPortrait : RootLandscape;
			foreach (var drop in currentlyFlyingDrops) {
				drop.Gfx.UnlinkAndDispose();
			}
			currentlyFlyingDrops.Clear();
			RefreshDropsCounter();
			for (int i = 0; i < roots.Length; i++) {
				bool visible = (i == currentRoot && visibilityTimer > 0);
				roots[i].RunAnimation(visible ? "Shown" : "Hidden");
			}
		}

		private void Update(float delta)
		{
			if (visibilityTimer > 0) {
				visibilityTimer -= delta;
				// When the panel times out it closes with a 1.5 s lockout if the goal tier is
				// reached, and hides with a 0.4 s lockout otherwise.
				if (visibilityTimer <= 0) {
					if (IsGoalReached()) {
						roots[currentRoot].RunAnimation("ClosedHide");
						dontAcceptDropsTimer = 1.5f;
					} else {
						roots[currentRoot].RunAnimation("Hide");
						dontAcceptDropsTimer = 0.4f;
					}
				}
			}
			countAnimationCooldownTimer = Mathf.Max(countAnimationCooldownTimer - delta, 0);
			dontAcceptDropsTimer = Mathf.Max(dontAcceptDropsTimer - delta, 0);
		}

		bool IsGoalReached()
		{
			return (currentGoal >= 0) && (Match3GlobalEnvironment.Instance.CollectedSoupDrops >= Match3GlobalEnvironment.Instance.SoupTiers[currentGoal]);
		}

		int VisuallyCollected
		{
			get {
				// Example: 50 collected with 3 uncounted drops still flying shows 47.
				return Match3GlobalEnvironment.Instance.CollectedSoupDrops - currentlyFlyingDrops.Count(d => !d.Counted);
			}
		}

		void RefreshGoal()
		{
			// Example: with tiers 30 and 70, a visual count of 45 selects index 1; at 70 or more
			// the goal stays -1.
			currentGoal = -1;
			var collected = VisuallyCollected;
			for (int i = 0; i < Match3GlobalEnvironment.Instance.SoupTiers.Length; i++) {
				if (collected < Match3GlobalEnvironment.Instance.SoupTiers[i]) {
					currentGoal = i;
					break;
				}
			}
		}

		void RefreshDropsCounter()
		{
			// Produces, for example, "47/70", or the bare count when no tier is left; both layouts
			// get the same text.
			string text = VisuallyCollected.Localize();
			if (currentGoal >= 0) {
				text += "/" + Match3GlobalEnvironment.Instance.SoupTiers[currentGoal];
			}

			for (int i = 0; i < roots.Length; i++) {
				roots[i]["SoupCounter"].Text = text;
			}
		}
	}
}
