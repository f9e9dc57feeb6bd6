/*
 * Shows one provider's replica by picking one of three referenced bubble containers (text, image
 * or dots) and driving it through Hidden, Showing, Shown, Hiding and back to Hidden. FillState
 * only records the preferred replica. ProcessStateInner, run by the state helper, compares that
 * replica with the active container and starts show or hide animations; their completion callbacks
 * call ProcessState again to advance. The owner calls UpdateStateAndIsReadyToRemove each fill pass
 * and removes the widget once it reports Hidden, while Update refreshes only the active container.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.SpeechSystem;
using Yuzu;

namespace Robot.Layer3.Common.World.Bubbles
{
	public class BubbleWidget : CitronBaseFrame
	{
		/// <summary>
		/// The widget starts in Hidden, which is also the state in which the owner removes it.
		/// </summary>
		private enum State
		{
			Showing,
			Shown,
			Hiding,
			Hidden,
		}

		/// <summary>
		/// These flags are raised together for an immediate hide and consumed by the Showing and
		/// Hiding branches to jump their animation to its end.
		/// </summary>
		private enum StateFlag
		{
			ImmediateShowEnabled,
			ImmediateHideEnabled,
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на BubbleContainer текстового бабла. \nLink to BubbleContainer with text message bubble. \n")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<BubbleContainer> TextBubbleReference
		{
			get => this.textBubbleHelper;
			set => this.textBubbleHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на BubbleContainer бабла с изображением. \nLink to BubbleContainer with image bubble. \n")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<BubbleContainer> ImageBubbleReference
		{
			get => this.imageBubbleHelper;
			set => this.imageBubbleHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на BubbleContainer бабла с точками. \nLink to bubble BubbleContainer with dots bubble. \n")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<BubbleContainer> DotBubbleReference
		{
			get => this.dotBubbleHelper;
			set => this.dotBubbleHelper.SyncSetWith(value);
		}

		/// <summary>
		/// This is the container chosen in the Hidden branch. It stays null until a first show, so
		/// the other branches assume Hidden has run first.
		/// </summary>
		private BubbleContainer ActiveContainer { get; set; }

		/// <summary>
		/// This is the latest replica from FillState. It is compared with a container on every
		/// state step, not applied directly.
		/// </summary>
		private ReplicaDescription preferredReplica;
		private StateHelper<State, StateFlag> stateHelper;
		private readonly LimeReferenceHelper<BubbleContainer> textBubbleHelper;
		private readonly LimeReferenceHelper<BubbleContainer> imageBubbleHelper;
		private readonly LimeReferenceHelper<BubbleContainer> dotBubbleHelper;

		public BubbleWidget()
		{
			this.textBubbleHelper = new LimeReferenceHelper<BubbleContainer>(
				this, "TextBubble", ReferenceTargetPathTypeEnum.Relative, false, false, string.Empty, null, null, null);
			this.imageBubbleHelper = new LimeReferenceHelper<BubbleContainer>(
				this, "ImageBubble", ReferenceTargetPathTypeEnum.Relative, false, false, string.Empty, null, null, null);
			this.dotBubbleHelper = new LimeReferenceHelper<BubbleContainer>(
				this, "DotBubble", ReferenceTargetPathTypeEnum.Relative, false, false, string.Empty, null, null, null);
			this.CtorPartial();
		}

		/// <summary>
		/// Each helper gets the same description through Resetup callbacks, with ProcessState as
		/// the third callback. The loops then initialize the containers the references already
		/// resolve.
		/// </summary>
		public void Initialize(BubbleDescription bubbleDescription)
		{
			this.textBubbleHelper.Resetup(
				container => container.Initialize(bubbleDescription),
				_ => { },
				this.stateHelper.ProcessState);

			this.imageBubbleHelper.Resetup(
				container => container.Initialize(bubbleDescription),
				_ => { },
				this.stateHelper.ProcessState);

			this.dotBubbleHelper.Resetup(
				container => container.Initialize(bubbleDescription),
				_ => { },
				this.stateHelper.ProcessState);

			foreach (var container in this.textBubbleHelper.EnumerateReferencedInstances())
			{
				container.Initialize(bubbleDescription);
			}

			foreach (var container in this.imageBubbleHelper.EnumerateReferencedInstances())
			{
				container.Initialize(bubbleDescription);
			}

			foreach (var container in this.dotBubbleHelper.EnumerateReferencedInstances())
			{
				container.Initialize(bubbleDescription);
			}
		}

		public void FillState(ReplicaDescription replica)
		{
			this.preferredReplica = replica;
		}

		/// <summary>
		/// With immediate hide on, both flags are raised instead of calling ProcessState. The
		/// result is true only in Hidden. A bubble that could not be shown (for example, one that
		/// is off screen) also reports true and is removed.
		/// </summary>
		public bool UpdateStateAndIsReadyToRemove(bool isImmediateHideEnabled)
		{
			if (isImmediateHideEnabled)
			{
				this.stateHelper.RiseFlag(StateFlag.ImmediateHideEnabled, StateFlag.ImmediateShowEnabled);
			}
			else
			{
				this.stateHelper.ProcessState();
			}

			return this.stateHelper.Value == State.Hidden;
		}

		public void Update()
		{
			this.ActiveContainer?.UpdateBubble();
		}

		public string GetInfo()
			=> $"{nameof(BubbleWidget)} {this.stateHelper.Value}"
			   + $"\n\t{nameof(this.ActiveContainer)} = {this.ActiveContainer?.GetInfo()}"
			   + $"\n\t{nameof(preferredReplica)} = {this.preferredReplica}";

		/// <summary>
		/// The widget is stretched to its new parent's size with anchors, and only when it is
		/// attached.
		/// </summary>
		protected override void OnParentChanged(Node oldParent)
		{
			base.OnParentChanged(oldParent);
			if (this.Parent != null)
			{
				this.ExpandToContainerWithAnchors();
			}
		}

		private void CtorPartial()
		{
			this.stateHelper = new StateHelper<State, StateFlag>(
				State.Hidden, this.ProcessStateInner);
		}

		/// <summary>
		/// The switch handles one transition per call; later steps come from further ProcessState
		/// calls made by animation callbacks or the next fill pass.
		/// </summary>
		private void ProcessStateInner()
		{
			switch (this.stateHelper.Value)
			{
				case State.Showing:
					// ConsumeFlag is evaluated first, so the flag is cleared even when the replica
					// still matches. The show animation is rewound to its end with triggers
					// ignored only when the replica has already changed.
					if (this.stateHelper.ConsumeFlag(StateFlag.ImmediateShowEnabled) && !this.ActiveContainer.CompliesWith(this.preferredReplica))
					{
						this.ActiveContainer.RewindAnimation(this.ActiveContainer.ModeRuntimeAnimationId, 1f, AnimationExtensions.TriggersInvocationMode.Ignore);
					}

					// The state becomes Shown only once the show animation has finished; until
					// then a later ProcessState call (such as the ShowBubble callback) retries
					// this check.
					if (!this.ActiveContainer.IsAnimationRunning(this.ActiveContainer.ModeRuntimeAnimationId))
					{
						this.stateHelper.Value = State.Shown;
					}

					break;

				case State.Shown:
					// Any change of the preferred replica, including an empty one, starts the hide
					// animation and sets Hiding.
					if (!this.ActiveContainer.CompliesWith(this.preferredReplica))
					{
						this.ActiveContainer.HideBubble(this.stateHelper.ProcessState);
						this.stateHelper.Value = State.Hiding;
					}

					break;

				case State.Hiding:
					// If the replica matches the container again before the hide animation passes
					// its current marker, the animation is stopped. The check below then sees it
					// not running and finishes in Hidden.
					if (this.ActiveContainer.Animations.TryFind(this.ActiveContainer.ModeRuntimeAnimationId, out var anim)
						&& anim.IsCurrentMarkerAdvanced() == false
						&& this.ActiveContainer.CompliesWith(this.preferredReplica))
					{
						anim.Stop();
					}

					// An immediate hide jumps the hide animation to its end, so this same call can
					// reach Hidden.
					if (this.stateHelper.ConsumeFlag(StateFlag.ImmediateHideEnabled))
					{
						this.ActiveContainer.RewindAnimation(this.ActiveContainer.ModeRuntimeAnimationId, 1f, AnimationExtensions.TriggersInvocationMode.Ignore);
					}

					// On reaching Hidden, the active container is emptied so that its next
					// comparison with a non-empty replica fails and can trigger a new show.
					if (!this.ActiveContainer.IsAnimationRunning(this.ActiveContainer.ModeRuntimeAnimationId))
					{
						this.ActiveContainer.FillState(ReplicaDescription.BuildEmpty());
						this.stateHelper.Value = State.Hidden;
					}

					break;

				case State.Hidden:
					var needToShow = false;

					// First() throws if a reference resolves no container, so all three references
					// must point at a container.
					var textBubble = this.textBubbleHelper.EnumerateReferencedInstances().First();
					var imageBubble = this.imageBubbleHelper.EnumerateReferencedInstances().First();
					var dotBubble = this.dotBubbleHelper.EnumerateReferencedInstances().First();

					var hasTextBubbleWithoutText = !textBubble.CompliesWith(this.preferredReplica);
					var needToShowImage = !imageBubble.CompliesWith(this.preferredReplica);
					var needToShowDot = !dotBubble.CompliesWith(this.preferredReplica);

					// Priority is dots for a cinematic replica, then text if the replica has text,
					// then image. For example, a non-cinematic replica with Text "Hi" that the
					// text container does not yet match picks the text bubble.
					if (needToShowDot && this.preferredReplica.IsCinematic)
					{
						this.ActiveContainer = dotBubble;

						// All three containers receive the replica whichever one is active, so
						// later comparisons with any of them see the same state.
						textBubble.FillState(this.preferredReplica);
						imageBubble.FillState(this.preferredReplica);
						dotBubble.FillState(this.preferredReplica);

						needToShow = true;
					}
					else if (hasTextBubbleWithoutText && !string.IsNullOrEmpty(this.preferredReplica.Text))
					{
						this.ActiveContainer = textBubble;

						textBubble.FillState(this.preferredReplica);
						imageBubble.FillState(this.preferredReplica);
						dotBubble.FillState(this.preferredReplica);

						this.ActiveContainer.ExpandBubbleByTextSize();
						needToShow = true;
					}
					else if (needToShowImage)
					{
						this.ActiveContainer = imageBubble;

						textBubble.FillState(this.preferredReplica);
						imageBubble.FillState(this.preferredReplica);
						dotBubble.FillState(this.preferredReplica);

						if (!string.IsNullOrEmpty(this.preferredReplica.Sprite?.ToString()))
						{
							needToShow = true;
						}
					}

					if (needToShow)
					{
						this.ActiveContainer.UpdateBubble();
						// An off-screen bubble is not shown. All containers are emptied and the
						// state stays Hidden, so the owner removes the widget on this same pass.
						if (!this.ActiveContainer.IsOutOfScreen())
						{
							this.ActiveContainer.ShowBubble(this.stateHelper.ProcessState);
							this.stateHelper.Value = State.Showing;
						}
						else
						{
							textBubble.FillState(ReplicaDescription.BuildEmpty());
							imageBubble.FillState(ReplicaDescription.BuildEmpty());
							dotBubble.FillState(ReplicaDescription.BuildEmpty());
						}
					}

					break;
			}
		}
	}
}
