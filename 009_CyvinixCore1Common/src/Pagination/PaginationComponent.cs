/*
 * Pages through widgets supplied by a provider, shifting them along one axis of the owner in
 * response to drags, previous/next buttons and page picks from progress indicators. Entering or
 * leaving the game starts or stops a helper built around StartState, FillState and CleanState, and
 * each update notifies that helper. FillState keeps an active page and at most one neighbour page,
 * picks a target page from drag speed or drag distance, builds an easing toward it, and moves
 * every child of the owner by the same per-frame delta. StartState must run before FillState,
 * because FillState uses the gesture and start index it sets up. The nested easing classes report
 * how far to move on each frame, measured from a start of zero.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Color = Lime.Color4;
using Window = Lime.Window;

namespace Cyvinix.Core1.Common.Pagination
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Pagination/")]
	[TangerineTooltip("Осуществляет навигацию по страницам, путем их перелистывания. Также с возможностью их фоновой предзагрузки\n." +
	                  "\nNavigates through the pages by flipping through them. Also with the ability to preload them in the background.")]
	public class PaginationComponent : CitronComponent<PaginationComponent>
	{
		/// <summary>
		/// Built in CtorPartial with the StartState, FillState and CleanState callbacks;
		/// OnInGameOwnerChanged starts and stops it.
		/// </summary>
		private FillStateHelper fillStateHelper;
		/// <summary>
		/// Each of these three helpers is readonly and created in the constructor, so the
		/// serialized properties below sync into it rather than replace it.
		/// </summary>
		private readonly LimeReferenceHelper<PaginationButtonComponent> nextPaginationButtonReferenceHelper;
		private readonly LimeReferenceHelper<PaginationButtonComponent> previousPaginationButtonReferenceHelper;
		private readonly LimeReferenceHelper<IPaginationProgressAcceptor> paginationProgressReferenceHelper;

		/// <summary>
		/// The node that received the gesture is kept, so CleanState removes the gesture from that
		/// node even if Owner has changed since.
		/// </summary>
		private DragGesture dragGesture;
		private Node dragGestureOwner;

		/// <summary>
		/// Page nearest the centre, whose position along the axis is ScrollPosition; its widget's
		/// pivot is its centre, so at rest ScrollPosition equals CenterPosition.
		/// </summary>
		private PageData activePage;
		/// <summary>
		/// The single extra page shown beside the active one, either the neighbour revealed by a
		/// drag or the page being scrolled to.
		/// </summary>
		private PageData nextPage;
		/// <summary>
		/// Destination index, or null when there is none; it can hold out-of-range values until
		/// FillState clamps it on a frame with no drag.
		/// </summary>
		private int? targetPageIndex;
		private int pagesCount;
		/// <summary>
		/// Holds the frame's delta only while OnUpdate notifies the helper, then goes back to zero;
		/// it is the time step for drag speed and easing.
		/// </summary>
		private float accumulatedDeltaTime;

		/// <summary>
		/// Mouse position on the scroll axis from the previous frame, so each drag frame moves
		/// content by the difference from the current one.
		/// </summary>
		private float startPosition;
		/// <summary>
		/// Drag speed in owner sizes per second, computed as startPosition minus mouse, so a finger
		/// moving toward the negative axis gives a positive value; null means no pending fling.
		/// </summary>
		private float? kinematicSpeed;
		/// <summary>
		/// Scroll speed in owner sizes per second; a positive value carries content toward higher
		/// page indices.
		/// </summary>
		private float speed;
		/// <summary>
		/// When set, FillState returns after the drag checks; it is set only when an easing ends
		/// with no next page.
		/// </summary>
		private bool isStopped;
		private IEasing easing;
		/// <summary>
		/// Starts true so the first idle frame builds an easing; drag release, button clicks,
		/// progress picks and new next pages set it again.
		/// </summary>
		private bool isRecalculateEasing = true;

		/// <summary>
		/// For example, 0.1 with an 800-point owner gives an 80-point tension zone.
		/// </summary>
		private float PointsBounceZoneThickness => BounceZoneThickness * OwnerSize;

		/// <summary>
		/// With 0.3 and 800 points, this is 240, so a slow release with the active page centre
		/// below 160 or above 640 goes to a neighbour.
		/// </summary>
		private float PointsGoToNeighborPageDragThreshold => GoToNeighborPageDragThreshold * OwnerSize;

		/// <summary>
		/// A unit vector along the owner's world transform axis, so world mouse positions are
		/// measured along the owner's rotated scroll direction.
		/// </summary>
		private Vector2 ScrollAxis => Direction == ScrollDirection.Horizontal
			? Owner.AsWidget.LocalToWorldTransform.U.Normalized
			: Owner.AsWidget.LocalToWorldTransform.V.Normalized;

		/// <summary>
		/// Read in the owner's local space, unlike mouse positions, which pass through ScrollAxis.
		/// </summary>
		private float ScrollPosition => ProjectToScrollAxis(activePage.Position);

		private float CenterPosition => OwnerSize / 2;

		/// <summary>
		/// Converts speed to points per second; speed 4 on an 800-point owner is 3200, so 160
		/// points of travel take 0.05 s.
		/// </summary>
		private float Speed => OwnerSize * speed;

		private float OwnerSize => ProjectToScrollAxis(Owner.AsWidget.Size);

		/// <summary>
		/// StartState, FillState and CleanState call it with no null check, so it has to be
		/// assigned before the owner enters the game.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Провайдер который возвращает страницы(объекты) и так же начальную страницу(индекс страницы).\n\nProvider that returns pages (objects) and also the starting page (page index).")]
		public IPaginationProvider Provider { get; [Obsolete(@"Yuzu Only")] set; }

		/// <summary>
		/// Instances referenced here get FillState each frame with OnNextButtonClicked, and are
		/// enabled unless the active page is the last.
		/// </summary>
		[YuzuMember]
		[Obsolete(@"Yuzu Only")]
		[TangerineTooltip("Ссылка на кнопку, для перехода на предыдущую страницу.\n\nLink to the button to go to the previous page.")]
		public LimeReferenceHelper<PaginationButtonComponent> NextWidgetReference
		{
			get => nextPaginationButtonReferenceHelper;
			set => nextPaginationButtonReferenceHelper.SyncSetWith(value);
		}

		[TangerineTooltip("Ссылка на кнопку, для перехода на следующую страницу.\n\nLink to the button to go to the next page.")]
		[YuzuMember]
		[Obsolete(@"Yuzu Only")]
		public LimeReferenceHelper<PaginationButtonComponent> PreviousWidgetReference
		{
			get => previousPaginationButtonReferenceHelper;
			set => previousPaginationButtonReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Referenced instances have PageSelected wired to OnProgressClicked in CtorPartial, and
		/// get FillState every frame with the page count, both indices and an opacity.
		/// </summary>
		[YuzuMember]
		[Obsolete(@"Yuzu Only")]
		[TangerineTooltip("Ссылка на компонент который нужен для того, чтобы реализовать стратегию перемотки в пагинации,\n" +
		                  "получает прогресс пагинации и возвращает на какой индекс объекта было нажатие.\n\n" +
		                  "Reference to component that it is needed in order to implement the rewind strategy in pagination,\n" +
		                  "receives the progress of pagination and returns what index of the object was clicked.")]
		public LimeReferenceHelper<IPaginationProgressAcceptor> PaginationProgressReference
		{
			get => paginationProgressReferenceHelper;
			set => paginationProgressReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Compared by absolute value with kinematicSpeed; on release, a faster drag flips one page
		/// in its direction regardless of distance.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтная скорость перемотки в долях от размера контейнера. Скорость применяется во время перемотки\n" +
		                  "от одно странице к другой, так же при возрате страницы в состояние покоя.\n\n"+
		                  "Default rewind speed in fractions of the container size. The speed is applied while rewinding" +
		                  "from one page to another, as well as when returning the page to rest.\n")]
		public float MinSpeedForDrag { get; [Obsolete(@"Yuzu Only")] set; }

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтная скорость перемотки в долях от размера контейнера. Скорость применяется во время перемотки\n" +
		                  "от одно странице к другой, так же при возрате страницы в состояние покоя.\n\n"+
		                  "Default rewind speed in fractions of the container size. The speed is applied while rewinding" +
		                  "from one page to another, as well as when returning the page to rest.\n")]
		public float MinSpeed { get; [Obsolete(@"Yuzu Only")] set; }

		/// <summary>
		/// Speed used to travel to a target page unless the current speed is already faster in that
		/// direction.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтная скорость перемотки в долях от размера контейнера. Скорость применяется во время перемотки\n" +
		                  "от одно странице к другой, так же при возрате страницы в состояние покоя.\n\n"+
		                  "Default rewind speed in fractions of the container size. The speed is applied while rewinding" +
		                  "from one page to another, as well as when returning the page to rest.\n")]
		public float DefaultSpeed { get; [Obsolete(@"Yuzu Only")] set; } = 4f;

		/// <summary>
		/// Applied when a fling is accepted: speed becomes the smaller of kinematicSpeed and
		/// MaxSpeed, multiplied by the fling's sign.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтная скорость перемотки в долях от размера контейнера. Скорость применяется во время перемотки\n" +
		                  "от одно странице к другой, так же при возрате страницы в состояние покоя.\n\n"+
		                  "Default rewind speed in fractions of the container size. The speed is applied while rewinding" +
		                  "from one page to another, as well as when returning the page to rest.\n")]
		public float MaxSpeed { get; [Obsolete(@"Yuzu Only")] set; }

		/// <summary>
		/// Used only when idle off centre with no other target and zero speed; the sign is chosen
		/// from which side of the centre the page is on.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтная скорость в долях возврата активной сцены в центр.\nDefault speed in fractions of return of the active scene to the center.\n")]
		public float MoveBackSpeed { get; [Obsolete(@"Yuzu Only")] set; }

		/// <summary>
		/// Divides a weak push's speed to get its easing duration; for example, 0.4 / 8 = 0.05 s,
		/// and on 800 points the push travels 0.4 * 800 * 0.05 = 16 points.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Дефолтное значение ускорения замедления перемотки в долях от размера контейнер. Ускорение применятся в\n" +
		                  "том случае, если при попытке перемотки из одной страници к другой, перемтка не происходит и нужно\n" +
		                  "замедлить начальную скорость, преданную активной странице.\n\n" +
		                  "The default value of the rewind deceleration acceleration in fractions of the container size.\n" +
		                  "Acceleration will be applied if, when you try to rewind from one page to another, the rewind\n" +
		                  "does not occur and you need to slow down the initial speed assigned to the active page.")]
		public float DefaultAcceleration { get; [Obsolete(@"Yuzu Only")] set; } = 8f;

		/// <summary>
		/// Cast straight to DragDirection in StartState, so the cast relies on these numeric values
		/// lining up with that enum's.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Направление скролла.\n\nScroll direction.")]
		public ScrollDirection Direction { get; [Obsolete(@"Yuzu Only")] set; } = ScrollDirection.Horizontal;

		/// <summary>
		/// Zero turns off the tension effect in ClampDeltaPositionWithinBounceZone.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Размер зоны в долях от размера контейнера, когда крайняя сцена для отяжки.\n\nThe size of the zone in fractions of the size of the container, when the outermost scene is for brace.")]
		[TangerineValidRange(0.0f, 0.5f)]
		public float BounceZoneThickness { get; [Obsolete(@"Yuzu Only")] set; } = 0.1f;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Размер зоны в долях от размера контейнера слева и справа от центра,\nпосле которой идет автоматический переход на следующую страницу.\n\nThe size of the zone in shares of the size of the container to the left and right of the center,\nafter which there is an automatic transition to the next page.")]
		[TangerineValidRange(0.0f, 0.5f)]
		public float GoToNeighborPageDragThreshold { get; [Obsolete(@"Yuzu Only")] set; } = 0.3f;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип изинга для слабого толчка страницы, когда не происходит перематывание на следующую.\nEasing type for weak page push when not rewinding to the next page.")]
		public EasingType KinematicEasing { get; [Obsolete(@"Yuzu Only")] set; } = EasingType.QuarticOut;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип изинга для возврата активной страницы в центр.\nEasing type to return the active page to the center.")]
		public EasingType MoveBackEasing { get; [Obsolete(@"Yuzu Only")] set; } = EasingType.QuarticOut;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип изинга для перехода на следующую страницу.\nEasing type to go to the next page.")]
		public EasingType MoveNextEasing { get; [Obsolete(@"Yuzu Only")] set; } = EasingType.QuarticOut;

		/// <summary>
		/// Has no initializer, so it defaults to the enum's first member, Linear.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Тип изинга для перехода на следующую страницу, когда потом нужно будет начать движение\n" + 
		                  "в обратном направлении.\nIsing type for going to the next page, when later it will be necessary to start moving\n" +
		                  "in the opposite direction. ")]
		public EasingType MoveNextToBackEasing { get; [Obsolete(@"Yuzu Only")] set; }

		/// <summary>
		/// The quoted names are passed to the reference helpers created here.
		/// </summary>
		public PaginationComponent()
		{
			nextPaginationButtonReferenceHelper = new LimeReferenceHelper<PaginationButtonComponent>(this, "NextButton", parentRelative: false);
			previousPaginationButtonReferenceHelper = new LimeReferenceHelper<PaginationButtonComponent>(this, "PreviousButton", parentRelative: false);
			paginationProgressReferenceHelper = new LimeReferenceHelper<IPaginationProgressAcceptor>(this, "PaginationProgress", parentRelative: false);
			CtorPartial();
		}

		/// <summary>
		/// Passes the helper a subscribe callback and an unsubscribe callback for PageSelected, so
		/// progress clicks reach OnProgressClicked.
		/// </summary>
		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(FillState, onStartState: StartState, onCleanState: CleanState);
			paginationProgressReferenceHelper.Resetup(
				paginationProgress => paginationProgress.PageSelected += OnProgressClicked,
				paginationProgress => paginationProgress.PageSelected -= OnProgressClicked);
		}

		/// <summary>
		/// A null owner, or one not in the game, stops the helper.
		/// </summary>
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		/// <summary>
		/// The reset after the notification means a FillState run outside this window sees zero
		/// time, so it skips drag speed and does not advance the easing.
		/// </summary>
		protected override void OnUpdate(float delta)
		{
			accumulatedDeltaTime += delta;
			fillStateHelper.ModelChanged();
			accumulatedDeltaTime = 0;
			base.OnUpdate(delta);
		}

		private void StartState()
		{
			// The gesture goes on the owner node, so drags anywhere on the container are
			// recognised.
			dragGesture = new DragGesture(0, (DragDirection)Direction, false, 5.0f);
			dragGestureOwner = Owner;
			dragGestureOwner.Gestures.Add(dragGesture);
			Provider.OnStart();
			// The start index becomes the target, and the first FillState spawns it as the active
			// page because activePage is still null.
			targetPageIndex = Provider.GetStartPageIndex();
		}

		/// <summary>
		/// Runs once per notified update. On each run it updates the page count and spawns pages,
		/// reads drag input, settles a target on release, and on frames with no drag it clamps,
		/// swaps, picks a speed and builds an easing. Finally it moves the children, sets opacity,
		/// progress and buttons, and finishes a completed easing.
		/// </summary>
		private void FillState(bool animated)
		{
			var newPagesCount = Provider.GetPagesCount();
			var delta = 0.0f;

			// A changed page count clears isStopped, so a paused pager reacts to the new count.
			if (pagesCount != newPagesCount)
			{
				isStopped = false;
			}

			pagesCount = newPagesCount;

			// Respawns the active page when there is none yet or it now lies past the end. For
			// example, shrinking from 10 to 5 pages with page 7 active and no target spawns page
			// 4.
			if (activePage == null || activePage.Index >= pagesCount)
			{
				if (targetPageIndex > pagesCount)
				{
					targetPageIndex = null;
				}

				if (nextPage != null && nextPage.Index > pagesCount)
				{
					nextPage = null;
				}

				// Reuses activePage's PageData and unlinks its previous widget first; with no
				// target it falls back to the last page.
				SpawnPage(targetPageIndex ?? (pagesCount - 1), ref activePage);
				targetPageIndex = null;
			}

			// No page widget means nothing to lay out, for instance when the provider returns null
			// or there are no pages.
			if (activePage?.Widget == null)
			{
				return;
			}

			// A pending rebuild keeps the frame from stopping early.
			if (isRecalculateEasing)
			{
				isStopped = false;
			}

			// Measuring from the press position makes the first drag frame include the movement
			// made before recognition.
			if (dragGesture.WasBegan())
			{
				startPosition = ProjectToScrollAxisWithFrameRotation(dragGesture.MousePressPosition);
				isStopped = false;
			}

			// If there has been dragging by the user, which is specified by the gesture.
			if (dragGesture.IsChanging() || dragGesture.IsRecognizing())
			{
				// Both values are projected onto the rotated scroll axis. From 500 to 480, delta
				// is 20, and every child moves 20 points toward the negative axis.
				var mousePosition = ProjectToScrollAxisWithFrameRotation(Window.Current.Input.MousePosition);
				var deltaPosition = startPosition - mousePosition;

				delta = startPosition - mousePosition;
				isStopped = false;
				// A drag discards any animation and destination, so the user's finger takes over.
				speed = 0.0f;
				easing = null;
				targetPageIndex = null;

				// We are starting from the speed and how many we have slid from the position.
				var nextKinematicSpeed = 0.0f;
				if (accumulatedDeltaTime > 0)
				{
					// For example, 20 points in 0.016 s on an 800-point owner gives about 1.56
					// owner sizes per second.
					nextKinematicSpeed = deltaPosition / accumulatedDeltaTime / OwnerSize;
				}

				// Values at or below 0.01 are ignored, so a brief pause before release keeps the
				// last fling speed.
				if (nextKinematicSpeed.Abs() > 0.01f)
				{
					kinematicSpeed = nextKinematicSpeed;
				}

				// Check that the offset does not exceed the total or becomes negative.
				if (ScrollPosition - delta < -OwnerSize / 2 || ScrollPosition - delta > OwnerSize * 1.5)
				{
					// On an 800-point owner, a frame's move is dropped if it would put the active
					// page centre outside the range from -400 to 1200.
					delta = 0;
				}
			}

			// If the user has lifted his finger after the drag gesture, we look at what movement it was
			// in slow/fast for a short period of time and on which page it stopped.
			if (dragGesture.WasEnded())
			{
				// Release rebuilds the easing and resumes processing.
				isRecalculateEasing = true;
				isStopped = false;

				// If the delay is large or small and held long enough, then we move to another
				// page, depending on the direction of the shift. If not, then we shift to the middle page.
				if (kinematicSpeed != null && kinematicSpeed.Value.Abs() > MinSpeedForDrag.Abs())
				{
					// A positive fling, with the finger moving toward the negative axis, goes to
					// the next index, and a negative one goes back.
					var speedSign = kinematicSpeed.Value.Sign();

					if (speedSign < 0)
					{
						targetPageIndex = activePage.Index - 1;
					}
					else if (speedSign > 0)
					{
						targetPageIndex = activePage.Index + 1;
					}
					else
					{
						targetPageIndex = activePage.Index;
					}
				}
				else
				{
					// On a slow release, distance decides: with 800 points and a 0.3 threshold, a
					// centre below 160 goes forward, above 640 goes back, and anything else
					// returns to the same page.
					if (ScrollPosition < CenterPosition - PointsGoToNeighborPageDragThreshold)
					{
						targetPageIndex = activePage.Index + 1;
					}
					else if (ScrollPosition > CenterPosition + PointsGoToNeighborPageDragThreshold)
					{
						targetPageIndex = activePage.Index - 1;
					}
					else
					{
						targetPageIndex = activePage.Index;
					}
				}
			}

			// Drag and release frames clear isStopped above, so only idle frames skip the rest.
			if (isStopped)
			{
				return;
			}

			// A next page is spawned only when there is none or no target; an existing next page
			// is kept while a target is set.
			if (nextPage == null || targetPageIndex == null)
			{
				var calculatedNextPageIndex = -1;

				// If there is no target page, then depending on the position, if we are on the right,
				// then open the page to the right, otherwise on the left.
				if (targetPageIndex == null)
				{
					// With no target, the page on the side being uncovered is shown: a page left
					// of centre reveals index + 1, and one right of centre reveals index - 1.
					if (ScrollPosition < CenterPosition)
					{
						if (nextPage == null || nextPage.Index != activePage.Index + 1)
						{
							calculatedNextPageIndex = activePage.Index + 1;
						}
					}
					else if (ScrollPosition > CenterPosition)
					{
						if (nextPage == null || nextPage.Index != activePage.Index - 1)
						{
							calculatedNextPageIndex = activePage.Index - 1;
						}
					}
				}
				else
				{
					// If we already have a target page, then we will decide which one to spawn next depending
					// on whether the target page is active.
					if (activePage.Index != targetPageIndex.Value)
					{
						// A target different from the active page is spawned directly, even if it
						// is several pages away, and placed one owner size beside the active page.
						calculatedNextPageIndex = targetPageIndex.Value;
					}
				}

				// Because -1 is the sentinel, a previous page is never spawned from page 0 by this
				// path.
				if (calculatedNextPageIndex != -1)
				{
					SpawnPage(calculatedNextPageIndex, ref nextPage);
					isRecalculateEasing = true;
				}
			}

			// If the drag they have already completed.
			if (!dragGesture.IsChanging() && !dragGesture.IsRecognizing())
			{
				// Clamping happens only on frames with no drag, so out-of-range targets from
				// drags, buttons or progress picks are fixed here.
				if (targetPageIndex != null)
				{
					// If the target page is smaller than the minimum, then we make it zero.
					if (targetPageIndex < 0)
					{
						// Clearing kinematicSpeed stops a fling past the first page from applying
						// fling speed.
						targetPageIndex = 0;
						kinematicSpeed = null;
					}

					// If the target page is larger than the last one, then we make the last.
					if (targetPageIndex > pagesCount - 1)
					{
						targetPageIndex = pagesCount - 1;
						kinematicSpeed = null;
					}
				}

				// Depending on the movement of the active and next page, we try to swap them when they
				// reach the point of maximum convergence.
				if (nextPage != null)
				{
					// Once the active page passes the threshold in the direction of motion, the
					// next page becomes active, so ScrollPosition keeps following the page nearest
					// the centre.
					if (ScrollPosition > CenterPosition + PointsGoToNeighborPageDragThreshold && speed < 0f)
					{
						var temp = nextPage;
						nextPage = activePage;
						activePage = temp;
					}
					else if (ScrollPosition < CenterPosition - PointsGoToNeighborPageDragThreshold && speed > 0f)
					{
						var temp = nextPage;
						nextPage = activePage;
						activePage = temp;
					}
				}

				// Depending on the speed, decide toward what page we are running.
				if (kinematicSpeed != null)
				{
					// If you have set a high speed, then we will move it to another page.
					if (kinematicSpeed.Value.Abs() > MinSpeedForDrag.Abs())
					{
						// The fling becomes the travel speed and is consumed, so it applies once.
						var speedSign = kinematicSpeed.Value.Sign();
						var needSpeed = Mathf.Min(kinematicSpeed.Value, MaxSpeed) * speedSign;
						speed = needSpeed;
						kinematicSpeed = null;
					}

					// If the speed is low, then we add a layer on top of a weak push and slow down the speed.
					else if (easing == null && targetPageIndex != null && activePage.Index == targetPageIndex.Value)
					{
						// A weak push on the same page adds an easing over duration = speed /
						// DefaultAcceleration, travelling kinematicSpeed * OwnerSize * duration
						// points.
						var duration = kinematicSpeed.Value.Abs() / DefaultAcceleration;
						var changePosition = kinematicSpeed.Value * OwnerSize * duration;
						easing = CreateEasing(KinematicEasing, changePosition, duration);
					}
					else if (easing == null || easing.IsStopped)
					{
						// The fling is dropped once there is no easing or the easing has finished.
						kinematicSpeed = null;
						easing = null;
					}
				}

				// If the target page is larger than the active one, then we will search for further
				// if there are no more non-zero speeds, then we set the default one.
				if (targetPageIndex != null
				    && targetPageIndex.Value > activePage.Index
				    && (nextPage == null || !(targetPageIndex.Value < nextPage.Index)))
				{
					// Moving forward needs a positive speed of at least DefaultSpeed: speed 0
					// becomes 4, and speed 6 stays 6.
					speed = speed <= 0
						? DefaultSpeed
						: Mathf.Max(speed, DefaultSpeed);
				}

				// If the target page is less than the active one, then we look further.
				// Just as in the previous step, we try to set the stub if the velocities are zero.
				else if (targetPageIndex != null
				         && targetPageIndex.Value < activePage.Index
				         && (nextPage == null || !(targetPageIndex.Value > nextPage.Index)))
				{
					// Backward travel is negative: with speed -6 and DefaultSpeed 4, Mathf.Max
					// gives 4, so speed becomes -4.
					speed = speed >= 0
						? -DefaultSpeed
						: -Mathf.Max(speed, DefaultSpeed);
				}
				else if (speed == 0)
				{
					// If we did not find a target page, then we consider it equal to the active one.
					if (targetPageIndex == null || activePage.Index == targetPageIndex.Value)
					{
						// A page resting off centre, with no other target, moves back toward the
						// centre at MoveBackSpeed.
						if (ScrollPosition > CenterPosition)
						{
							speed = -MoveBackSpeed;
						}
						else if (ScrollPosition < CenterPosition)
						{
							speed = MoveBackSpeed;
						}
					}
				}

				// Whether there is a dynamic change in the target page or the need to move
				// in the same scene.
				var isSameTargetPage = targetPageIndex == null || activePage.Index == targetPageIndex.Value;

				// If there is a change in speed and you need to recalculate
				// the easing, do it and count.
				if (speed != 0 && isRecalculateEasing)
				{
					// changePosition is how far content must move in points, where positive
					// carries it toward the negative axis; duration is that distance over Speed.
					// At 560 with centre 400 and Speed 3200, that is 160 points in 0.05 s.
					if (isSameTargetPage)
					{
						// A page already exactly centred gets no new easing.
						if (ScrollPosition > CenterPosition || ScrollPosition < CenterPosition)
						{
							var changePosition = ScrollPosition - CenterPosition;
							easing = CreateEasing(MoveBackEasing, changePosition, (changePosition / Speed).Abs());
						}
					}
					else if (nextPage != null)
					{
						if (targetPageIndex == nextPage.Index)
						{
							// Travel that brings the next page's centre onto the container centre.
							var changePosition = ProjectToScrollAxis(nextPage.Position) - CenterPosition;
							easing = CreateEasing(MoveNextEasing, changePosition, (changePosition / Speed).Abs());
						}
						else if (nextPage.Index > activePage.Index && targetPageIndex > nextPage.Index)
						{
							// The target lies beyond a forward next page, so one more owner size
							// is added: a next page at 1200 gives 800 + 800 = 1600 points.
							var changePosition = ProjectToScrollAxis(nextPage.Position) - CenterPosition + OwnerSize;
							easing = CreateEasing(MoveNextEasing, changePosition, (changePosition / Speed).Abs());
						}
						else if (nextPage.Index < activePage.Index && targetPageIndex < nextPage.Index)
						{
							// The mirror case, with the target beyond a backward next page,
							// subtracts an owner size.
							var changePosition = ProjectToScrollAxis(nextPage.Position) - CenterPosition - OwnerSize;
							easing = CreateEasing(MoveNextEasing, changePosition, (changePosition / Speed).Abs());
						}
						else if (targetPageIndex < activePage.Index)
						{
							if (targetPageIndex < nextPage.Index)
							{
								// The target is behind while the next page was spawned ahead, so
								// the active page is carried one owner size past the centre on the
								// backward side.
								var changePosition = ScrollPosition - CenterPosition - OwnerSize;
								easing = CreateEasing(MoveNextEasing, changePosition, (changePosition / Speed).Abs());
							}
							else
							{
								var changePosition = ScrollPosition - CenterPosition;
								// Otherwise the active page is only brought back to the centre,
								// using MoveNextToBackEasing.
								easing = CreateEasing(MoveNextToBackEasing, changePosition, (changePosition / Speed).Abs());
							}
						}
						else if (targetPageIndex > activePage.Index)
						{
							if (targetPageIndex > nextPage.Index)
							{
								// The mirror of the backward case: the target is ahead while the
								// next page is on the other side.
								var changePosition = ScrollPosition - CenterPosition + OwnerSize;
								easing = CreateEasing(MoveNextEasing, changePosition, (changePosition / Speed).Abs());
							}
							else
							{
								var changePosition = ScrollPosition - CenterPosition;
								easing = CreateEasing(MoveNextToBackEasing, changePosition, (changePosition / Speed).Abs());
							}
						}
					}
				}

				// If the stack has moved away, then we delete the page.
				if (easing != null && !easing.IsStopped && nextPage != null)
				{
					// On 800 points, a next page whose centre leaves the range from -400 to 1200
					// is unlinked, so a later frame can spawn another.
					if (ProjectToScrollAxis(nextPage.Position) < -OwnerSize / 2 || ProjectToScrollAxis(nextPage.Position) > OwnerSize * 1.5)
					{
						nextPage.Widget.Unlink();
						nextPage = null;
					}
				}

				// Cleared even when speed was zero and no easing was built.
				isRecalculateEasing = false;
			}

			// Accumulating an easing position and change if there is one.
			easing?.Update(accumulatedDeltaTime);
			// An easing's step replaces drag movement. Without one, the drag delta goes through
			// the bounce-zone damping.
			delta = easing?.DeltaPosition ?? ClampDeltaPositionWithinBounceZone(delta);

			// Every child of the owner moves, not just the two tracked pages, so the children have
			// to be widgets.
			foreach (var child in Owner.Nodes)
			{
				SetProjectedPosition(child.AsWidget, ProjectToScrollAxis(child.AsWidget.Position) - delta);
			}

			// Determining the actual opacity of the next page.
			var nextPageOpacity = 0.0;
			if (nextPage != null)
			{
				var nextPagePosition = ProjectToScrollAxis(nextPage.Position);
				// The denominator equals OwnerSize. A next page at 600, with centre 400 and 800
				// points, gets 1 - 200/800 = 0.75, and the active page gets 0.25.
				nextPageOpacity = 1 -  ((nextPagePosition - CenterPosition).Abs() / (CenterPosition + OwnerSize * 0.5f));
			}

			// Setting the drawing of progress indicators.
			var indexes = (nextPage?.Index ?? activePage.Index, activePage.Index);
			// With no next page both indices are the active one, and the active opacity is 1.
			foreach (var paginationProgress in paginationProgressReferenceHelper.EnumerateReferencedInstances())
			{
				// Arguments are the count, the active index, the next (or active) index and the
				// active page's opacity.
				paginationProgress.FillState(pagesCount, indexes.Item2, indexes.Item1, 1 - nextPageOpacity);
			}

			// Setting fills for active and next pages.
			if (nextPage != null)
			{
				// Only PaginationPageComponent instances on the page widget receive the opacity.
				foreach (var component in nextPage.Widget.Components)
				{
					if (component is PaginationPageComponent pagination)
					{
						pagination.FillState(nextPageOpacity);
					}
				}
			}

			foreach (var component in activePage.Widget.Components)
			{
				if (component is PaginationPageComponent pagination)
				{
					pagination.FillState(1 - nextPageOpacity);
				}
			}

			// Buttons are refreshed every frame: previous is enabled unless page 0 is active, and
			// each button is handed its click handler.
			foreach (var prevButtonReference in previousPaginationButtonReferenceHelper.EnumerateReferencedInstances())
			{
				prevButtonReference.FillState(activePage.Index != 0, OnPreviousButtonClicked);
			}

			foreach (var prevButtonReference in nextPaginationButtonReferenceHelper.EnumerateReferencedInstances())
			{
				prevButtonReference.FillState(activePage.Index != pagesCount - 1, OnNextButtonClicked);
			}

			// If the easing has finished, then we finish the dragging of the page and
			// erase the following, set up the preloads.
			if (easing != null && easing.IsStopped)
			{
				// The finished easing stays set. If there was a next page, a later run finds no
				// next page and takes the stop branch.
				if (nextPage != null)
				{
					// PreloadPages runs before the swap, so it receives the neighbours of the page
					// that was active until now.
					if (targetPageIndex != null && nextPage.Index == targetPageIndex.Value)
					{
						targetPageIndex = null;
						var temp = nextPage;
						Provider.PreloadPages(new HashSet<int> { activePage.Index - 1, activePage.Index + 1 });
						nextPage = activePage;
						activePage = temp;
					}

					nextPage.Widget.Unlink();
					nextPage = null;
				}
				else
				{
					// Full stop: motion state resets and neighbours are preloaded, and these
					// indices can be -1 or pagesCount at the ends.
					targetPageIndex = null;
					speed = 0.0f;
					kinematicSpeed = null;
					easing = null;
					isStopped = true;
					Provider.PreloadPages(new HashSet<int> { activePage.Index - 1, activePage.Index + 1 });
				}
			}

			// Saved for the next frame's drag delta.
			startPosition = ProjectToScrollAxisWithFrameRotation(Window.Current.Input.MousePosition);
		}

		/// <summary>
		/// Must follow StartState, because it removes the gesture from dragGestureOwner.
		/// </summary>
		private void CleanState()
		{
			activePage = null;
			nextPage = null;
			kinematicSpeed = null;
			dragGestureOwner.Gestures.Remove(dragGesture);
			dragGestureOwner = null;
			dragGesture = null;
			Provider.OnStop();
		}

		/// <summary>
		/// Writes only the coordinate on the scroll axis and leaves the other one unchanged.
		/// </summary>
		private void SetProjectedPosition(Widget w, float position)
		{
			if (Direction == ScrollDirection.Vertical)
			{
				w.Y = position;
			}
			else
			{
				w.X = position;
			}
		}

		/// <summary>
		/// Reads the local axis component and ignores any rotation of the owner.
		/// </summary>
		private float ProjectToScrollAxis(Vector2 vector)
		{
			return Direction == ScrollDirection.Horizontal ? vector.X : vector.Y;
		}

		/// <summary>
		/// A dot product with the unit world axis, for mouse positions given in world space.
		/// </summary>
		private float ProjectToScrollAxisWithFrameRotation(Vector2 v)
		{
			return Vector2.DotProduct(ScrollAxis, v);
		}

		/// <summary>
		/// Damps movement only when it would pull the last page toward lower positions or the first
		/// page toward higher ones. With an 80-point zone and the page 40 points off centre, d =
		/// 0.5 and the delta is scaled by 0.25; at 80 or more, d is 0.
		/// </summary>
		private float ClampDeltaPositionWithinBounceZone(float deltaPosition)
		{
			// If within the bounce tension zone, scale down the offset,
			// simulating the effect of tension.
			if (PointsBounceZoneThickness > 0f
			    && (ScrollPosition - deltaPosition < CenterPosition && activePage.Index == pagesCount - 1
			        || ScrollPosition - deltaPosition > CenterPosition && activePage.Index == 0))
			{
				var d = 1f - Mathf.Min(1f, (CenterPosition - ScrollPosition).Abs() / PointsBounceZoneThickness);
				deltaPosition *= d * d;
			}

			return deltaPosition;
		}

		private void OnNextButtonClicked()
		{
			// Counting from a pending target or next page lets repeated clicks queue up: with
			// active 2 and target 3, a click targets 4.
			var newIndex = activePage.Index + 1;

			if (targetPageIndex != null)
			{
				newIndex = targetPageIndex.Value + 1;
			}
			else if (nextPage != null)
			{
				newIndex = nextPage.Index + 1;
			}

			OnProgressClicked(newIndex);
		}

		private void OnPreviousButtonClicked()
		{
			var newIndex = activePage.Index - 1;

			if (targetPageIndex != null)
			{
				newIndex = targetPageIndex.Value - 1;
			}
			else if (nextPage != null)
			{
				newIndex = nextPage.Index - 1;
			}

			OnProgressClicked(newIndex);
		}

		private void OnProgressClicked(int index)
		{
			// Not range-checked here, because FillState clamps the target on the next frame with
			// no drag.
			targetPageIndex = index;
			isRecalculateEasing = true;
		}

		private void SpawnPage(int index, ref PageData pageData)
		{
			// The PageData object is reused, and its old widget is unlinked before the new one is
			// requested.
			pageData?.Widget?.Unlink();

			var widget = Provider.GetPage(index);

			if (widget == null)
			{
				return;
			}

			// A centre pivot makes Position the page centre, which is what CenterPosition and
			// ScrollPosition compare against.
			widget.Pivot = Vector2.One / 2f;
			// A new page starts at the active page's position, or the owner's centre when there is
			// none; the same index as the active page stays there.
			var position = activePage?.Position ?? Owner.AsWidget.Size * 0.5f;

			if (pageData == null)
			{
				pageData = new PageData();
			}

			pageData.Widget = widget;
			pageData.Position = position;
			pageData.Index = index;

			if (activePage != null && index < activePage.Index)
			{
				// Lower indices go one owner size toward the negative axis, and higher ones one
				// owner size toward the positive axis.
				SetProjectedPosition(pageData.Widget, ScrollPosition - OwnerSize);
			}
			else if (activePage != null && index > activePage.Index)
			{
				SetProjectedPosition(pageData.Widget, ScrollPosition + OwnerSize);
			}

			Owner.AddNode(pageData.Widget);
			pageData.Widget.ExpandToContainerWithAnchors();
		}

		/// <summary>
		/// Every easing starts at zero and covers changePosition over duration seconds; a value
		/// outside the listed types throws.
		/// </summary>
		private IEasing CreateEasing(EasingType type, float changePosition, double duration)
		{
			switch (type)
			{
				case EasingType.Linear:
					return new LinearEasing(changePosition, duration);
				case EasingType.QuadraticIn:
					return new QuadraticEasingIn(changePosition, duration);
				case EasingType.QuadraticOut:
					return new QuadraticEasingOut(changePosition, duration);
				case EasingType.QuadraticInOut:
					return new QuadraticEasingInOut(changePosition, duration);
				case EasingType.CubicIn:
					return new CubicEasingIn(changePosition, duration);
				case EasingType.CubicOut:
					return new CubicEasingOut(changePosition, duration);
				case EasingType.CubicInOut:
					return new CubicEasingInOut(changePosition, duration);
				case EasingType.QuarticIn:
					return new QuarticEasingIn(changePosition, duration);
				case EasingType.QuarticOut:
					return new QuarticEasingOut(changePosition, duration);
				case EasingType.QuarticInOut:
					return new QuarticEasingInOut(changePosition, duration);
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		/// <summary>
		/// Position and Size read as NaN with no widget, and their setters then do nothing.
		/// </summary>
		internal class PageData
		{
			public Widget Widget;
			public int Index;

			public Vector2 Position
			{
				get
				{
					return Widget?.Position ?? Vector2.NaN;
				}
				set
				{
					if (Widget != null)
					{
						Widget.Position = value;
					}
				}
			}

			public Vector2 Size
			{
				get
				{
					return Widget?.Size ?? Vector2.NaN;
				}
				set
				{
					if (Widget != null)
					{
						Widget.Size = value;
					}
				}
			}
		}

		public enum ScrollDirection
		{
			Horizontal,
			Vertical
		}

		public enum EasingType
		{
			Linear,
			QuadraticIn,
			QuadraticOut,
			QuadraticInOut,
			CubicIn,
			CubicOut,
			CubicInOut,
			QuarticIn,
			QuarticOut,
			QuarticInOut
		}
		
		/// <summary>
		/// Position is the offset from the start so far; DeltaPosition is the change made by the
		/// last Update, which FillState applies.
		/// </summary>
		public interface IEasing
		{
			float Position { get; }
			float DeltaPosition { get; }
			bool IsStopped { get; }

			float EasingMethod(double currentTime, float startPosition, float changePosition, double duration);

			void Update(float deltaTime);
		}

		public class EasingBase : IEasing
		{
			private double currentTime;
			private float startPosition;
			private float changePosition;
			private double duration;

			public float Position { get; private set; }
			public float DeltaPosition { get; private set; }
			
			public bool IsStopped { get; private set; }

			public EasingBase()
			{
			}

			public EasingBase(float startPosition, float finishPosition, double duration)
			{
				this.startPosition = startPosition;
				changePosition = finishPosition - startPosition;
				this.duration = duration;
			}

			public EasingBase(float changePosition, double duration)
			{
				this.changePosition = changePosition;
				this.duration = duration;
				startPosition = 0;
			}

			/// <summary>
			/// Once time reaches duration, the position snaps to start plus change, so the deltas
			/// add up exactly to changePosition. A zero duration finishes on the first call, and
			/// later calls report a delta of 0.
			/// </summary>
			public void Update(float deltaTime)
			{
				var lastPosition = Position;

				if (IsStopped)
				{
					DeltaPosition = 0;
					return;
				}

				currentTime += deltaTime;

				if (currentTime >= duration)
				{
					currentTime = duration;
					IsStopped = true;
					Position = startPosition + changePosition;
					DeltaPosition = Position - lastPosition;
					return;
				}

				Position = EasingMethod(currentTime, startPosition, changePosition, duration);
				DeltaPosition = Position - lastPosition;
			}

			/// <summary>
			/// Every easing type overrides this.
			/// </summary>
			public virtual float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				throw new InvalidOperationException();
			}
		}

		public class LinearEasing : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				// Proportional to time: halfway gives 0.5 of the change.
				return (float)(changePosition * currentTime / duration + startPosition);
			}

			public LinearEasing(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public LinearEasing(float changePosition, double duration) : base(changePosition, duration)
			{
			}
			
		}

		public class QuadraticEasingIn : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration;
				// Halfway gives 0.25 of the change.
				return (float)(changePosition * elapsedTime * elapsedTime + startPosition);
			}

			public QuadraticEasingIn(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public QuadraticEasingIn(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class QuadraticEasingOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration;
				// Equivalent to c * t * (2 - t); halfway gives 0.75 of the change.
				return (float)(-changePosition * elapsedTime * (elapsedTime - 2) + startPosition);
			}

			public QuadraticEasingOut(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public QuadraticEasingOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class QuadraticEasingInOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				// Time is counted in half-durations, so values below 1 fall in the accelerating
				// first half.
				var elapsedTime = currentTime / (duration / 2);

				if (elapsedTime < 1)
				{
					return (float)(changePosition / 2 * elapsedTime * elapsedTime + startPosition);
				}

				elapsedTime--;
				// The second half mirrors the first: at 1.5 half-durations, elapsed is 0.5, giving
				// 0.875 of the change.
				return (float)(-changePosition / 2 * (elapsedTime * (elapsedTime - 2f) - 1) + startPosition);
			}

			public QuadraticEasingInOut(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public QuadraticEasingInOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class CubicEasingIn : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration;
				// Halfway gives 0.125 of the change.
				return (float)(changePosition * elapsedTime * elapsedTime * elapsedTime + startPosition);
			}

			public CubicEasingIn(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public CubicEasingIn(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class CubicEasingOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration - 1;
				// Shifting t by -1 makes the curve decelerate: halfway gives (-0.125 + 1) = 0.875
				// of the change.
				return (float)(changePosition * (elapsedTime * elapsedTime * elapsedTime + 1) + startPosition);
			}

			public CubicEasingOut(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public CubicEasingOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class CubicEasingInOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				double elapsedTime = currentTime / (duration / 2);

				if (elapsedTime < 1)
				{
					return (float)(changePosition / 2 * elapsedTime * elapsedTime * elapsedTime + startPosition);
				}

				elapsedTime -= 2;
				// At 1.5 half-durations, elapsed becomes -0.5, and 0.5 * (-0.125 + 2) gives 0.9375
				// of the change.
				return (float)(changePosition / 2 * (elapsedTime * elapsedTime * elapsedTime + 2) + startPosition);
			}

			public CubicEasingInOut(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public CubicEasingInOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class QuarticEasingIn : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration;
				// Halfway gives 0.0625 of the change.
				return (float)(changePosition * elapsedTime * elapsedTime * elapsedTime * elapsedTime + startPosition);
			}

			public QuarticEasingIn(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public QuarticEasingIn(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class QuarticEasingOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / duration - 1;
				// Halfway gives -(0.0625 - 1) = 0.9375 of the change.
				return (float)(-changePosition * (elapsedTime * elapsedTime * elapsedTime * elapsedTime - 1) + startPosition);
			}

			public QuarticEasingOut(float startPosition, float finishPosition, double duration) : base(startPosition, finishPosition, duration)
			{
			}

			public QuarticEasingOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}

		public class QuarticEasingInOut : EasingBase
		{
			public override float EasingMethod(double currentTime, float startPosition, float changePosition, double duration)
			{
				var elapsedTime = currentTime / (duration / 2);

				if (elapsedTime < 1)
				{
					return (float)(changePosition / 2 * elapsedTime * elapsedTime * elapsedTime * elapsedTime + startPosition);
				}

				elapsedTime -= 2f;
				// At 1.5 half-durations, elapsed becomes -0.5, and -0.5 * (0.0625 - 2) gives
				// 0.96875 of the change.
				return (float)(-changePosition / 2 * (elapsedTime * elapsedTime * elapsedTime * elapsedTime - 2f) + startPosition);
			}

			public QuarticEasingInOut(float startPosition, float finishPosition, double duration)
				: base(startPosition, finishPosition, duration)
			{
			}

			public QuarticEasingInOut(float changePosition, double duration) : base(changePosition, duration)
			{
			}
		}
	}
}
