/*
 * Drives an animated vertical score meter in which the player's marker climbs past a list of
 * targets kept sorted by score: friend targets from the extension, an optional score-goal target
 * and generated targets. Initialize must run before UpdateScore does anything; it places each
 * target at a position equal to its score and picks the highest non-goal target as the top friend.
 * Each UpdateScore call advances the goal progress bar, eases the player and camera toward
 * positions derived from the neighbouring targets, and lays out target widgets with compressed
 * margins. It then marks targets the player has passed, crowning the player when the top friend is
 * overtaken, and counts overtakes that come close together to drive a burst effect.
 */
using Lime;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Match3;

namespace Match3.Game
{
	/// <summary>
	/// Почему-то мне показалось что будет лучше если весь код в одном файле.
	/// Поэтому оно такое.
	/// </summary>
	public class Scoremeter
	{
		/// <summary>
		/// Read only by InitializeFakeFriends, where each flag adds a run of extra generated
		/// targets at fixed score steps.
		/// </summary>
		public static bool MoreFakeFriends = false;
		public static bool EvenMoreFakeFriends = false;
		/// <summary>
		/// A target shown on the meter. CreateAndAddTargets uses a non-null AttachmentId to replace
		/// earlier targets with the same id and to add the widget under Marks; targets with a null
		/// id are never replaced that way.
		/// </summary>
		public interface ITarget
		{
			object AttachmentId { get; }

			Widget Widget { get; }

			int Score { get; }

			bool IsMe { get; }

			bool IsTopTarget { set; }
		}

		/// <summary>
		/// Supplies friend and generated targets and debug overlays, and gives GetStableTime, the
		/// clock used for the overtake timing window.
		/// </summary>
		public interface IExtension
		{
			IEnumerable<ITarget> EnumerateTargets();

			ITarget CreateFakeTarget(int score, int avatar);

			void AddDebugVisualizationToWidget(Widget widget);

			void RemoveDebugVisualizationFromWidget(Widget widget);

			DateTime GetStableTime();

			bool IsEnabled();

			bool IsPortraitOrientation();
		}

		/// <summary>
		/// The player's own goal marker: IsMe is true, so its score can raise MyBestScore, and
		/// setting IsTopTarget only toggles a "ChefsHat" child if one exists.
		/// </summary>
		private class ScoreGoalTarget: ITarget
		{
			public object AttachmentId
			{
				get { return null; }
			}

			public Widget Widget { get; }

			public int Score { get; }

			public bool IsMe { get { return true; } }

			public bool IsTopTarget
			{
				set
				{
					var chefsHat = Widget.TryFindNode("ChefsHat")?.AsWidget;
					if (chefsHat != null) {
						chefsHat.Visible = value;
					}
				}
			}

			public ScoreGoalTarget(Widget widget, int score)
			{
				this.Widget = widget;
				this.Score = score;
			}

		}

		private const int UnlockLevel = 14;

		/// <summary>
		/// Per-target layout state. The position is set from the score in InitializeTargets;
		/// distanceBefore and distanceAfter are the gaps CalcPlayerPosition keeps before reaching
		/// and after passing the target; the flags make each one-shot animation run only once.
		/// </summary>
		private class Target
		{
			public ITarget Inner;

			public int Score
			{
				get { return Inner.Score; }
			}

			public Widget Widget
			{
				get { return Inner.Widget; }
			}

			public float position;

			public float distanceBefore;

			public float distanceAfter;

			public bool overtaked;

			public bool appeared;

			public bool isScoreGoal;

			public bool fake;
			public bool scoreHidden;
			public bool scoreShown;
		}

		/// <summary>
		/// Rounding step RoundScore uses for scores from 5000 to 49999, and the base score
		/// InitializeFakeFriends falls back to when there is no goal.
		/// </summary>
		public const int SomeScoreValue = (500);

		/// <summary>
		/// Overtakes closer together than this many seconds raise overcomeTargetCounter; a longer
		/// gap resets it.
		/// </summary>
		private const float secondsBetweenFriendsPassing = 1.5f;
		private const float ScoreToPositionFactor = 1;

		private Widget root;
		private IExtension extension = null;
		private static int topFakePlayerAvatarIndex = (4);

		public Lime.Widget HeadingTargetWidget { get { return headingTarget?.Widget; } }
		public Lime.Widget ScoreGoalWidget { get { return scoreGoalTarget?.Widget; } }

		public int MyBestScore { get; private set; } = 0;

		private Target headingTarget = null;

		private int score = 0;

		public bool KingOfTheHill { get; private set; }

		public bool DebugVisualizationEnabled { get; private set; }

		public List<int> TargetsScores
		{
			get { return targets.Select(t => t.Inner.Score).ToList(); }
		}

		/// <summary>
		/// Kept sorted ascending by score, which GetNextTarget, GetLastTarget, InitializeTargets
		/// and the layout loop in UpdateScore depend on.
		/// </summary>
		private readonly List<Target> targets = new List<Target>();
		private float playerPosition = 0;
		private float playerSpeed = 0;

		private float cameraPosition = 0;
		private float cameraSpeed = 0;

		private Target topFriendTarget = null;
		private Target scoreGoalTarget = null;
		private bool playedScoreGoalCompleteAnimation = false;

		private int topFriendOvertakedScore = 0;

		private Widget player;
		private Widget scoreText;
		private Widget scoreTextSize;
		private Widget scaleBottom;
		private Widget scaleTop;
		private Widget scrollAnim;

		private ManyFriendsOvertakeFx overtakeFx;

		private class ManyFriendsOvertakeFx
		{
			private readonly Widget root;
			public bool Shown { get; private set; }

			public ManyFriendsOvertakeFx(Widget root)
			{
				this.root = root;
			}

			public void Show()
			{
				Shown = true;
				root.RunAnimation("Show");
			}

			public void Hide()
			{
				Shown = false;
				root.RunAnimation("Hide");
			}
		}

		private DateTime lastTargetOvercomeTimeStamp = DateTime.MinValue;
		private int overcomeTargetCounter = 0;

		/// <summary>
		/// Midpoint between the two scale marks; TransformPosition compresses positions beyond this
		/// height.
		/// </summary>
		private float ScaleMiddle { get { return (scaleBottom.Y + scaleTop.Y) / 2; } }

		private bool initialized = false;
		private readonly Frame marks;

		/// <summary>
		/// curScoreBarValue is the bar fill from 0 to 1, mapped onto the root animation time
		/// between the two marker times.
		/// </summary>
		private double minScoreBarTime, maxScoreBarTime, curScoreBarValue;

		private List<int> avatarIndices;

		private System.Random rng;
		private int turnCount;

		public Lime.Widget Root { get { return root; } }

		/// <summary>
		/// Hiding the root when the extension is disabled turns UpdateScore and
		/// OnOrientationChanged into no-ops. The scroll animation starts at speed 0 so that
		/// UpdateScore can drive it through AnimationSpeed.
		/// </summary>
		public Scoremeter(Lime.Widget root, int randSeed, int turnCount, IExtension extension)
		{
			this.root = root;
			this.extension = extension;

			this.turnCount = turnCount;

			rng = new System.Random(randSeed);

			if (!extension.IsEnabled()) {
				root.Visible = false;
			}

			marks = root["Marks"] as Frame;
			scaleTop = marks["Top"];
			scaleBottom = marks["Bottom"];

			player = root["Player"];
			scoreText = root["PlayerScore"];
			scoreTextSize = root["PlayerScoreSize"];

			avatarIndices = new List<int>() { 1, 2, 3, 5 };

			overtakeFx = new ManyFriendsOvertakeFx(player["FastOvertakeGroup"]);
			root["ScoreGoal"].Visible = false;

			scrollAnim = root["Scroll"];
			scrollAnim.AnimationSpeed = 0;
			scrollAnim.RunAnimation("Start");

			minScoreBarTime = root.DefaultAnimation.Markers["ScoreGoalProgress"].Time;
			maxScoreBarTime = root.DefaultAnimation.Markers["ScoreGoalComplete"].Time;

			root.RunAnimation("NoScoreGoal");
		}

		public void EnableDebugMode()
		{
			extension.AddDebugVisualizationToWidget(player);
			foreach (var target in targets) {
				extension.AddDebugVisualizationToWidget(target.Inner.Widget);
			}
			DebugVisualizationEnabled = true;
		}

		public void DisableDebugMode()
		{
			extension.RemoveDebugVisualizationFromWidget(player);
			foreach (var target in targets) {
				extension.RemoveDebugVisualizationFromWidget(target.Inner.Widget);
			}
			DebugVisualizationEnabled = false;
		}

		/// <summary>
		/// Must be called before UpdateScore. The goal target is added before InitializeTargets so
		/// that it gets a position and is already flagged isScoreGoal when the top friend is
		/// chosen.
		/// </summary>
		public void Initialize(int scoreGoal)
		{
			if (scoreGoal > 0) {
				var scoreGoalWidget = root["ScoreGoal"];
				// The goal target is built on a clone of the "ScoreGoal" template, which the
				// constructor hid, so the template stays out of sight. A null AttachmentId means
				// it removes no existing targets, so the clone is shown and added under Marks here.
				foreach (var t in CreateAndAddTargets(Enumerable.Repeat(new ScoreGoalTarget(scoreGoalWidget.Clone().AsWidget, scoreGoal), 1))) {
					scoreGoalTarget = t;
					scoreGoalTarget.isScoreGoal = true;
					t.Widget.Visible = true;
					marks.AddNode(t.Widget);
				}
			}

			InitializeTargets();

			initialized = true;
		}

		/// <summary>
		/// realScore drives positions and the twitch animation; displayScore drives the text and
		/// the progress bar. delta serves both as the bar increment and as the motion time step.
		/// </summary>
		public void UpdateScore(int realScore, int displayScore, float delta, bool comboActivated)
		{
			if (!initialized || !root.Visible) {
				return;
			}

			// The bar's full value is the goal score, or else the highest target score. It only
			// grows, by delta per call: with delta 0.016 it goes from empty to full in about 63
			// calls. The completion animation runs once, when the bar first reaches 1.
			if (!playedScoreGoalCompleteAnimation) {
				var maxScore = 0;

				if (scoreGoalTarget != null) {
					maxScore = scoreGoalTarget.Score;
				} else if (targets.Count > 0) {
					maxScore = targets.Max(t => t.Score);
				}

				if (maxScore > 0)
				{
					bool needCompleteAnimation = false;
					var max = Mathf.Clamp((float)displayScore / (float)maxScore, 0, 1);
					if (curScoreBarValue < max) {
						curScoreBarValue += delta;
						if (curScoreBarValue >= max) {
							curScoreBarValue = max;
							if (curScoreBarValue >= 1) {
								needCompleteAnimation = true;
							}
						}
						// Scrubs the root animation instead of playing it: with markers at 1.0 and
						// 3.0 and a value of 0.25, the time becomes 1.5.
						root.DefaultAnimation.Time = minScoreBarTime + curScoreBarValue * (maxScoreBarTime - minScoreBarTime);
					}

					if (needCompleteAnimation) {
						playedScoreGoalCompleteAnimation = true;
						root.RunAnimation("ScoreGoalComplete");
					}
				}
			}

			scoreText.Text = displayScore.Localize();
			// Picks the text size from the real score stored on the previous call: below 1,000,000
			// is six digits, below 10,000,000 is seven, and anything larger is eight.
			if (score < 1000000) {
				scoreTextSize.RunAnimation("SixDigits");
			} else if (score < 10000000) {
				scoreTextSize.RunAnimation("SevenDigits");
			} else {
				scoreTextSize.RunAnimation("EightDigits");
			}

			// The twitch plays only when the real score rose since the last call.
			if ((score < realScore)) {
				player["ScoreAnimated"].RunAnimation((comboActivated ? "Cascade" : "Score") + "Twitch");
			}

			score = realScore;

			// A long frame still gives the spring motion a step of at most 0.06 s.
			var dt = Mathf.Min(delta, 0.06f);

			// KingOfTheHill holds while the heading target is the top friend.
			headingTarget = GetNextTargetByPosition();
			KingOfTheHill = targets.Count > 0 && (headingTarget == topFriendTarget);

			// The player follows its computed position with stiffness 100 and damping 100; the
			// camera follows the player with 60 and 30.
			MoveAccelerated(ref playerPosition, ref playerSpeed, CalcPlayerPosition(), 100, 100, dt);
			MoveAccelerated(ref cameraPosition, ref cameraSpeed, CalcCameraShift(), 60, 30, dt);

			// Example: a cameraSpeed of 290 gives a scroll speed of 2, and the result is clamped
			// to 0..20.
			scrollAnim.AnimationSpeed = (cameraSpeed / 145).Clamp(0, 20);

			player.Y = TransformPosition(playerPosition);

			// Keeps the camera no more than 70 units behind the player.
			var playerCameraDistance = playerPosition - cameraPosition;
			if (playerCameraDistance > 70) {
				cameraPosition = playerPosition - 70;
			}

			// calc margin positions and hide targets if they are off-limit

			int nearerTargetsCount = 0;
			int furtherTargetsCount = 0;
			// Targets at exactly the player's position fall into neither count.
			foreach (var t in targets) {
				if (t.position < playerPosition) {
					nearerTargetsCount++;
				}
				if (t.position > playerPosition) {
					furtherTargetsCount++;
				}
			}

			int i = 0;
			// Because targets are sorted, the first nearerTargetsCount are behind the player. The
			// nearest one sits at most 30 below the bottom mark, and older ones stack lower: with
			// 4 behind, i=0 is capped at bottom+50 and i=2 at bottom+40. The first target ahead is
			// kept no higher than the top mark. Later ones are lifted 20 above it plus a spread:
			// with 3 ahead, the third ahead gets 20 + 20*1/3.
			foreach (var t in targets) {
				float y = TransformPosition(t.position);
				if (i == nearerTargetsCount - 1) {
					const float threshold = 30;
					float high = scaleBottom.Y + threshold;
					y = Mathf.Min(y, high);
				} else if (i < nearerTargetsCount) {
					const float threshold = 30, margin = 20;
					float high = scaleBottom.Y + threshold + margin * (nearerTargetsCount - i) / nearerTargetsCount;
					y = Mathf.Min(y, high);
				} else if (i == nearerTargetsCount) {
					float low = scaleTop.Y;
					y = Mathf.Max(y, low);
				} else if (i > nearerTargetsCount) {
					const float threshold = 20, margin = 20;
					float low = scaleTop.Y;
					y = Mathf.Max(y, low) - threshold - margin * (i - nearerTargetsCount - 1) / furtherTargetsCount;
				}
				t.Widget.Y = y;
				++i;
			}

			// retract targets to bounds visually and hide score

			i = 0;
			foreach (var t in targets) {
				// A target appears once, when its Y comes within 60 of the top mark; every target
				// except the heading one starts with its score hidden.
				if ((t.Widget.Y >= scaleTop.Y - 60) && !t.appeared && !t.overtaked) {
					t.appeared = true;
					t.Widget.RunAnimation("Def");

					if (t != headingTarget)
						t.Widget.RunAnimation("ScoreHidden");
				}

				// The heading target shows its score once, unless it has already been hidden.
				if ((t == headingTarget) && !t.scoreShown && !t.scoreHidden) {
					t.Widget.RunAnimation("ShowScore");
					t.scoreShown = true;
				}

				// Hides each passed target once. If its animation is still running, for example
				// "Complete", a repeating task waits until it stops before running "Hide".
				if (i < nearerTargetsCount && !t.scoreHidden) {
					t.scoreHidden = true;
					if (t.Widget.DefaultAnimation.IsRunning) {
						t.Widget.Tasks.Add(Task.Repeat(() => {
							if (!t.Widget.DefaultAnimation.IsRunning) {
								t.Widget.RunAnimation("Hide");
								return false;
							}
							return true;
						}));
					} else {
						t.Widget.RunAnimation("Hide");
					}
				}
				++i;
			}

			// flash player on near pass

			if (headingTarget != null && (headingTarget.position - playerPosition) < Math.Abs(scaleBottom.Y - scaleTop.Y) / 2
				&& !headingTarget.Widget.DefaultAnimation.IsRunning && score > 0) {
				// Plays again each time its animation ends, while the heading target is within
				// half the scale height of the player and the score is positive.
				headingTarget.Widget.RunAnimation("NearCompletion");
			}

			OvercomeTargets();

			// drop current target overcome counter on timeout

			if (extension.GetStableTime() - lastTargetOvercomeTimeStamp > TimeSpan.FromSeconds(secondsBetweenFriendsPassing)) {
				// Example: after more than 1.5 s of stable time without an overtake, the counter
				// falls back to 0.
				overcomeTargetCounter = 0;
			}

			// update overtake effect

			bool overtakeFxEnabled = overcomeTargetCounter > 0;

			// Because the first overtake after a long gap does not raise the counter, the effect
			// shows from the second overtake within the window.
			if (overtakeFxEnabled && !overtakeFx.Shown) {
				overtakeFx.Show();
			} else if (!overtakeFxEnabled && overtakeFx.Shown) {
				overtakeFx.Hide();
			}
		}

		/// <summary>
		/// Snaps the player and camera to their computed positions with zero speed and overtakes
		/// silently, so the new layout does not animate in. It replays the crown pose if the top
		/// friend was already passed.
		/// </summary>
		public void OnOrientationChanged()
		{
			if (initialized && root.Visible)
			{
				playerPosition = CalcPlayerPosition();
				cameraPosition = CalcCameraShift();
				playerSpeed = 0;
				cameraSpeed = 0;
				player.Y = TransformPosition(playerPosition);

				OvercomeTargets(false);

				if (topFriendTarget != null && topFriendTarget.overtaked) {
					player.RunAnimation(Match3GlobalEnvironment.Instance.IsPortraitOrientation ? "King" : "KingLandscape");
				}
			}
		}

		public int? GetHeadingFriendScore()
		{
			return headingTarget?.Score;
		}

		/// <summary>
		/// Maps a meter position to a Y coordinate above the bottom mark, relative to the camera.
		/// Beyond the limit the position is compressed by a square root: with a limit of 100, a
		/// position of 400 becomes sqrt(4)*100 = 200.
		/// </summary>
		private float TransformPosition(float value) {
			float position = value - cameraPosition;
			float limit = Mathf.Abs(ScaleMiddle - scaleBottom.Y);
			if (position > limit) {
				position = Mathf.Pow(position / limit, 0.5f) * limit;
			}

			return scaleBottom.Y - position;
		}

		/// <summary>
		/// Returns the single new Target flagged as fake, or null if CreateAndAddTargets returned
		/// none.
		/// </summary>
		private Target CreateFakeTarget(int score, int avatar)
		{
			var fakeTarget = extension.CreateFakeTarget(score, avatar);
			foreach (var t in CreateAndAddTargets(Enumerable.Repeat(fakeTarget, 1))) {
				t.fake = true;
				return t;
			}
			return null;
		}

		/// <summary>
		/// Chooses the rounding step: 50 below 5000, SomeScoreValue below 50000, and 5000 above
		/// that. For example, 12345 is rounded with step 500.
		/// </summary>
		private int RoundScore(int score) {
			int round;
			if (score < 50000) {
				if (score < 5000)
					round = 50;
				else
					round = SomeScoreValue;
			} else {
				round = 5000;
			}

			return score.RoundTo(round);
		}

		/// <summary>
		/// Without a goal, the three targets scale with turnCount at 40, 60 and 90 per turn; with a
		/// goal, they sit at 120%, 130% and 150% of it. A goal of 10000 gives 12000, 13000 and
		/// 15000. The last target always uses topFakePlayerAvatarIndex.
		/// </summary>
		private void InitializeFakeFriends()
		{
			int baseScore = scoreGoalTarget?.Score ?? SomeScoreValue;

			if (scoreGoalTarget == null) {
				CreateFakeTarget(RoundScore(turnCount * 40), avatarIndices.PopRandom(rng));
				CreateFakeTarget(RoundScore(turnCount * 60), avatarIndices.PopRandom(rng));
				CreateFakeTarget(RoundScore(turnCount * 90), topFakePlayerAvatarIndex);
			} else {
				CreateFakeTarget(RoundScore(baseScore + baseScore / 5), avatarIndices.PopRandom(rng));
				CreateFakeTarget(RoundScore(baseScore + baseScore * 3 / 10), avatarIndices.PopRandom(rng));
				CreateFakeTarget(RoundScore(baseScore + baseScore / 2), topFakePlayerAvatarIndex);
			}

			// Adds 33 targets scored 250 to 3450 in steps of 100.
			if (EvenMoreFakeFriends) {
				for (int i = 250; i < 3500; i += 100) {
					CreateFakeTarget(i, (i % 5) + 1);
				}
			}

			// Adds 9 targets scored 450 to 2850 in steps of 300.
			if (MoreFakeFriends) {
				for (int i = 450; i < 3000; i += 300) {
					CreateFakeTarget(i, (i % 5) + 1);
				}
			}
		}

		/// <summary>
		/// Writes the scores of generated targets into their "Score" nodes. It then positions every
		/// target at its score and snaps the player and camera. The heading target starts as the
		/// lowest target.
		/// </summary>
		private void InitializeTargets()
		{
			List<Target> fake = targets.Where(t => t.fake).ToList();
			foreach (var target in fake) {
				var scoreNode = target.Widget.TryFind<Widget>("Score");
				if (scoreNode != null) {
					scoreNode.Text = target.Score.Localize();
				}
			}

			foreach (var target in targets) {
				target.position = target.Score * ScoreToPositionFactor;
			}
			playerPosition = CalcPlayerPosition();
			cameraPosition = CalcCameraShift();

			topFriendTarget = null;

			if (targets.Count > 0) {
				headingTarget = targets[0];

				// Clears IsTopTarget on every non-goal target while walking the sorted list, so
				// the last one seen, the highest scoring, ends as the only top friend.
				foreach (var t in targets) {
					if (!t.isScoreGoal) {
						t.Inner.IsTopTarget = false;
						topFriendTarget = t;
					}
				}

				if (topFriendTarget != null) {
					topFriendTarget.Inner.IsTopTarget = true;
				}
			}
		}

		/// <summary>
		/// A target counts as passed once the player is within 10 units below its position. Nothing
		/// is passed in bot testing mode.
		/// </summary>
		private void OvercomeTargets(bool withSound = true)
		{
			if (!Match3GlobalEnvironment.Instance.IsBotTestingMode) {
				for (int i = 0; i < targets.Count; ++i) {
					var target = targets[i];
					if (!target.overtaked && (playerPosition > target.position - 10)) {
						TargetOvercome(target, withSound);
					}
				}
			}
		}

		/// <summary>
		/// Moves the target's widget to the slot right after the player among its siblings, then
		/// marks it overtaken. It runs the crown animations for the top friend and records the
		/// score at that moment.
		/// </summary>
		private void TargetOvercome(Target target, bool withSound = true)
		{
			// move up to player

			var nodes = target.Widget.Parent.Nodes;
			var node = target.Widget;
			node.Unlink();
			nodes.Insert(nodes.IndexOf(player) + 1, node);

			target.Widget.SwitchAnimation("Complete");

			target.overtaked = true;

			if (target == topFriendTarget) {
				topFriendOvertakedScore = score;
				player.RunAnimation(extension.IsPortraitOrientation() ? "BecomeKing" : "BecomeKingLandscape");
				target.Widget.RunAnimation("Uncrown");
			} else {
				player.RunAnimation("OvertakeFriend");
			}

			if (withSound) {
				Match3GlobalEnvironment.Instance.PlaySound("JingleOvertake", null, 0, 50, 1, 0.6f, 0.5f, false, null, null);
			}

			// The counter rises only if the previous overtake was within the window; the timestamp
			// is refreshed either way.
			if ((extension.GetStableTime() - lastTargetOvercomeTimeStamp) <= TimeSpan.FromSeconds(secondsBetweenFriendsPassing))
				overcomeTargetCounter++;
			lastTargetOvercomeTimeStamp = extension.GetStableTime();
		}

		/// <summary>
		/// A damped spring: acceleration is (target - position)*acceleration - speed*damping. Speed
		/// is clamped at zero or above, and an approach from below stops exactly at the target.
		/// Example: position 0, target 10, speed 0, both factors 100 and dt 0.05 give speed 50 and
		/// position 2.5.
		/// </summary>
		private void MoveAccelerated(ref float position, ref float speed, float target, float acceleration, float damping, float dt)
		{
			damping = speed * -damping;
			acceleration = (target - position) * acceleration;
			speed += (acceleration + damping) * dt;
			speed = Mathf.Max(speed, 0);
			if (position < target) {
				position = Mathf.Min(position + speed * dt, target);
			} else if (position > target) {
				position = Mathf.Max(position + speed * dt, target);
			} else {
				speed = 0;
			}
		}

		private float CalcCameraShift()
		{
			return playerPosition;
		}

		private float Project(Vector2 v) {
			return v.Y;
		}

		/// <summary>
		/// Interpolates between the gap after the last reached target and the gap before the next
		/// one. Example: previous target at score and position 1000 gives a base of 1100; next at
		/// 2000 gives an aim of 1960; a score of 1500 gives factor 0.5 and position 1530. Past all
		/// targets the position keeps growing 1:1 with score; with no targets it is 100 + score.
		/// </summary>
		private float CalcPlayerPosition()
		{
			Target nextTarget = GetNextTarget();
			Target prevTarget = GetLastTarget();

			if (nextTarget != null) {
				int prevScore = prevTarget?.Score ?? 0;
				float factor = (float)(score - prevScore) / (nextTarget.Score - prevScore);
				float aimPositionDelta = nextTarget.position - nextTarget.distanceBefore;
				float basePositionDelta = prevTarget?.position + prevTarget?.distanceAfter ?? Project(player.CalcActualSize());
				return basePositionDelta + factor * (aimPositionDelta - basePositionDelta);
			}

			if (prevTarget == null) {
				return 100.0f + score * ScoreToPositionFactor;
			}

			return prevTarget.position + prevTarget.distanceAfter + (score - prevTarget.Score) * ScoreToPositionFactor;
		}

		/// <summary>
		/// Scans in score order for the first non-overtaken target whose widget lies above the
		/// player in Marks space.
		/// </summary>
		private Target GetNextTargetByPosition()
		{
			for (int i = 0; i < targets.Count; ++i) {
				var target = targets[i];
				if (!target.overtaked &&
					(target.Widget.CalcPositionInSpaceOf(marks).Y < player.CalcPositionInSpaceOf(marks).Y)) {
					return target;
				}
			}
			return null;
		}

		/// <summary>
		/// First target with a score strictly above the current score; this relies on the ascending
		/// sort.
		/// </summary>
		private Target GetNextTarget()
		{
			for (int i = 0; i < targets.Count; ++i) {
				var target = targets[i];
				if (target.Score > score) {
					return target;
				}
			}

			return null;
		}

		/// <summary>
		/// Last target with a score at or below the current score.
		/// </summary>
		private Target GetLastTarget()
		{
			for (int i = targets.Count - 1; i >= 0; --i) {
				var target = targets[i];
				if (target.Score <= score) {
					return target;
				}
			}

			return null;
		}

		/// <summary>
		/// Targets whose AttachmentId matches an existing one replace the old entry; new ids are
		/// added.
		/// </summary>
		public void NotifyTargetsChanged()
		{
			CreateAndAddTargets(extension.EnumerateTargets());
		}

		/// <summary>
		/// First removes existing targets that share an AttachmentId with the new batch, unlinking
		/// their widgets, then adds each new target and re-sorts. ToList forces the lazy Select, so
		/// targets are added even when the caller ignores the result.
		/// </summary>
		List<Target> CreateAndAddTargets(IEnumerable<ITarget> targets)
		{
			var attachmentsIds = new HashSet<object>(targets.Select(target => target.AttachmentId).Where(o => o != null));
			if (attachmentsIds.Count > 0) {
				this.targets.RemoveAll(target => {
					if (!attachmentsIds.Contains(target.Inner.AttachmentId)) {
						return false;
					}
					target.Widget.Unlink();
					return true;
				});
			}

			// for each target add widget and add it to this.targets
			return targets.Select(targetSource => {

				if (targetSource.IsMe && this.MyBestScore < targetSource.Score) {
					this.MyBestScore = targetSource.Score;
				}

				var newTarget = new Target {
					Inner = targetSource,
					distanceBefore = 40,
					distanceAfter = 100
				};

				this.targets.Add(newTarget);
				this.targets.Sort((t1, t2) => t1.Score.CompareTo(t2.Score));

				if (targetSource.AttachmentId != null) {
					marks.AddNode(targetSource.Widget);
				}

				Logger.Write("have a friend target with score {0}", newTarget.Score);

				return newTarget;
			}).ToList();
		}
	}
}
