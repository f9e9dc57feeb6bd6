using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using LockHelper = Cyvinix.Core1.Common.Utils.LockHelper;

namespace Cyvinix.Core1.Common.Widgets
{
	/// <summary>
	/// A player building from markers of animations.
	/// When playing sequentially follows the phases through the marker names.
	/// These markers will be played in series one after another but only if all the sounds and animations of the current marker have finished.
	/// </summary>
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Audio/")]
	[TangerineTooltip(
		"Проигрывает аудио по фазам. Фаза считается законченной, когда доиграют все аудио,\n" +
		"запущенные в фазе.\n\n" +
		"Plays audio in phases. The phase is completed when all audio started in the current phase have finished playing."
	)]
	public class PhasedAudio : CitronBaseFrame, IPausableHost
	{
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[TangerineTooltip("Id анимации, в которой воспроизводятся звуки.\n\nId of the animation, which sounds are playing.")]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}
		public readonly Core1.Common.Utils.LockHelper PauseLock;

		public bool IsPlaying { get; private set; }
		
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;
		private readonly List<Audio> descendantAudios = new List<Audio>();
		private Action onStopped;
		private bool looping;
		private bool isWaitingForContinue;
		private bool startPending;
		private readonly SubscriptionHelper changed = new BasicSubscriptionHelper("PhasedAudio");

		public PhasedAudio()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Sound", Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());
			PauseLock = new Core1.Common.Utils.LockHelper(changed.Notify, changed.Notify);
		}

		public IEnumerable<(string status, object value)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		/// <summary>
		/// Play a sound with an inner animation hierarchy of notes that exist in this widget.
		/// An inner animation is played according to phases.
		/// </summary>
		/// <param name="looping">Looping of a playback.</param>
		/// <param name="onStopped">Callback at the end of a playback.</param>
		public void Play(bool looping, Action onStopped = null)
		{
			IsPlaying = true;
			this.looping = looping;
			
			if (onStopped != null)
			{
				this.onStopped += onStopped;
			}

			// An animation with no markers has nothing to play, so the call stops at once and
			// invokes the onStopped callbacks.
			if (this.TryFindAnimation(selectAnimationsHelper.AnimationId, AnimationExtensions.SearchType.Direct, out var animation) && animation.Markers.Count > 0)
			{
				// While paused, playback only arms the wait flag and marks the first marker as pending.
				// ProcessPhasedAnimation runs it once the pause lock is released.
				if (PauseLock.IsLocked())
				{
					isWaitingForContinue = true;
					startPending = true;
				}
				else
				{
					startPending = false;
					TryRunMarkerAndSubscribe(animation, animation.Markers[0].Id);
				}
			}
			else
			{
				Stop();
			}
		}

		/// <summary>
		/// Stop playing voice.
		/// </summary>
		public void Stop()
		{
			IsPlaying = false;
			var localOnStopped = onStopped;
			// The callback is taken and cleared before it is invoked, so a callback that calls
			// Play again can register a new onStopped without it being wiped.
			onStopped = null;
			if (localOnStopped != null)
			{
				localOnStopped();
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			
			// Предварительно собираем список аудио из дочерних узлов, чтобы не пробегаться по ним каждый кадр.
			FillChildAudios();
		}

		protected override void OnUpdated(float delta)
		{
			base.OnUpdated(delta);

			if (!IsPlaying)
			{
				return;
			}
			
			ProcessPhasedAnimation();
		}
		
		private void ProcessPhasedAnimation()
		{
			// Nothing advances while paused. Sounds already running are left as they are.
			if (PauseLock.IsLocked())
			{
				return;
			}
			
			// This flag is true only after the current marker's animation has stopped, as
			// scheduled in TryRunMarkerAndSubscribe.
			if (!isWaitingForContinue)
			{
				return;
			}

			// A phase ends only when no collected audio is still playing. A single playing sound
			// holds the phase.
			foreach (var child in descendantAudios)
			{
				if (child is AudioSource audio)
				{
					if (audio.IsPlaying())
					{
						return;
					}
					else
					{
						continue;
					}
				}

				if (child.IsPlaying())
				{
					return;
				}
			}

			if (!this.TryFindAnimation(selectAnimationsHelper.AnimationId, AnimationExtensions.SearchType.Direct, out var animation))
			{
				Stop();
				return;
			}

			if (startPending)
			{
				startPending = false;
				TryRunMarkerAndSubscribe(animation, animation.Markers[0].Id);
				return;
			}

			var wasCurrent = false;
			var looped = false;
			for (int i = 0; i < animation.Markers.Count; i++)
			{
				var current = animation.Markers[i];
				// A null RunningMarkerId is treated as the current position. The search then runs
				// the next marker that has a non-empty Id.
				if (animation.RunningMarkerId == null || animation.RunningMarkerId == current.Id)
				{
					wasCurrent = true;
					looped = true;

					for (int j = i + 1; j < animation.Markers.Count; j++)
					{
						var next = animation.Markers[j];
						if (string.IsNullOrEmpty(next.Id))
						{
							continue;
						}

						looped = false;
						TryRunMarkerAndSubscribe(animation, next.Id);
						break;
					}

					break;
				}
			}

			if (!wasCurrent)
			{
				Stop();
			}

			// No later marker with an Id means the last phase has finished. The widget then
			// restarts when looping and stops otherwise.
			if (looped)
			{
				if (looping)
				{
					Play(looping);
				}
				else
				{
					Stop();
				}
			}
		}

		private void TryRunMarkerAndSubscribe(Animation animation, string markerId)
		{
			if (animation == null)
			{
				Stop();
				return;
			}

			if (!animation.TryRun(markerId, 0.0))
			{
				Stop();
				return;
			}

			// The flag is cleared before the stop callback is scheduled, so the next phase waits
			// for this marker's animation to finish.
			isWaitingForContinue = false;
			animation.ScheduleAssuredStopped(() => isWaitingForContinue = true, true);
		}

		private void FillChildAudios()
		{
			// The list is rebuilt only on OnBuilt. Audio nodes added later are not waited for.
			descendantAudios.Clear();
			foreach (var child in Descendants)
			{
				if (child is Audio audio)
				{
					descendantAudios.Add(audio);
				}
			}
		}

		SubscriptionHelper IPausableHost.Changed => changed;
		bool IPausableHost.IsPaused => PauseLock.IsLocked();
	}
}
