/*
 * Wraps a Lime Audio in a four-state machine (Idle, Playing, Paused, PausedWithPending) run by a
 * StateHelper. Play and Stop only raise flags, and OnProcessState consumes them when processing
 * runs. Processing is triggered from the public getters, the Enabled setter, PauseLock callbacks,
 * in-game and root changes, the pausable host's Changed event and a per-frame polling task. A
 * sound plays either through the base Audio or as a PhasedAudio scene loaded from the Sample path
 * and attached as a child node. Any transition into Idle releases everything that a start
 * acquired.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Audio/")]
    public class AudioSource :Audio, CitronLifeCycle.IsInGamePattern.Entity, OnRootChangedPattern.IOnRootChangedHandler
    {
        /// <summary>
        /// Paused means a sound was started and then paused with base.Pause. PausedWithPending
        /// means nothing has started yet, and pendingPath and pendingIsPhasedAudio hold what to
        /// start once the pause lifts.
        /// </summary>
        private enum InnerState
        {
            Idle,
            Playing,
            Paused,

            PausedWithPending,
        }

        /// <summary>
        /// Requests raised by Play and Stop and read back through ConsumeFlag inside
        /// OnProcessState.
        /// </summary>
        private enum StateFlag
        {
            Play,
            Stop
        }

        /// <summary>
        /// Public view of InnerState, in which PausedWithPending is reported as Paused.
        /// </summary>
        public enum StateType
        {
            Idle,
            Playing,
            Paused
        }

        /// <summary>
        /// Pause holders shared with other code. Locking and unlocking both re-run state
        /// processing, and while it is locked IsPauseToggled returns true.
        /// </summary>
        public readonly LockHelper PauseLock;
        public readonly SubscriptionHelper Changed;

        /// <summary>
        /// Path given to the last successful start. With KeepSameSound set, a repeated Play leaves
        /// the sound running only when Sample still has this path.
        /// </summary>
        private string lastPlayedPath;

        /// <summary>
        /// Captured when Play arrives during a pause, so the sample chosen at that moment is the
        /// one started on resume, even if Sample changes in between.
        /// </summary>
        private string pendingPath;
        private bool pendingIsPhasedAudio;

        /// <summary>
        /// Runtime child node for a phased sound. It is detached before serialization and
        /// reattached afterwards.
        /// </summary>
        private PhasedAudio activePhasedAudio;

        /// <summary>
        /// Lock held on the phased audio's PauseLock while in Paused. It is freed on resume, on a
        /// Play while paused, and on Idle.
        /// </summary>
        private LockHelper.ILock phasedAudioPauseLock;

        /// <summary>
        /// Nonzero only while TryStartPlaying runs. If the Playing branch pauses during that
        /// window, it pauses with FadeTime set to 0.
        /// </summary>
        private int isInPlayCounter;


        private readonly StateHelper<InnerState, StateFlag> stateHelper;

        /// <summary>
        /// This instance's own hold on PauseLock, taken by Pause and freed by Resume. Only one is
        /// held at a time.
        /// </summary>
        private LockHelper.ILock pauseSelfLock;

        /// <summary>
        /// Host found from the node context when Play is consumed in Idle. Its Changed event
        /// re-runs processing through pausableHostSubscription, and both are cleared on Idle or
        /// when a start fails.
        /// </summary>
        private IPausableHost currentPausableHost;
        private ISubscription pausableHostSubscription;
        
        /// <summary>
        /// Per-frame polling task. It exists only from the moment Play is consumed until the state
        /// returns to Idle or the start fails.
        /// </summary>
        private Task updateRoutineTask;

        /// <summary>
        /// Processes state first, so flags raised since the last pass are reflected in the returned
        /// value.
        /// </summary>
        public StateType State
        {
            get
            {
                stateHelper.ProcessState();

                switch (stateHelper.Value)
                {
                    case InnerState.Idle:
                        return StateType.Idle;
                    case InnerState.Playing:
                        return StateType.Playing;
                    case InnerState.Paused:
                        return StateType.Paused;
                    case InnerState.PausedWithPending:
                        return StateType.Paused;

                    default:
                        return StateType.Idle;
                }
            }
        }

        private bool enabled = true;

        [YuzuMember]
        [TangerineKeyframeColor(30)]
        [TangerineTooltip("If audio is Disabled (Enabled = false) then sound will not Play even \"Play\" Action is called")]
        public bool Enabled
        {
            get { return enabled; }
            // Re-runs processing, so disabling moves Playing or Paused to Idle. Idle does not
            // consume Play flags while disabled.
            [Obsolete("Yuzu only")]
            set
            {
                enabled = value;
                stateHelper.ProcessState();
            }
        }

        [YuzuMember]
        [TangerineTooltip(
            "Флаг, от которого зависит, будет играться Sample как простое аудио или будет пытаться" +
            "\nзапуститься сцена с PhasedAudio." +
            "\nЧтобы заработало фазовое аудио, надо установить эту галочку и указать в Sample путь до сцены," +
            "\nрутом которой задан PhasedAudio." +
            "\n\nThe flag that determines whether the Sample will be played as simple audio or will try" +
            "\nto run a scene with PhasedAudio." +
            "\nFor phase audio to work, you need to set this checkbox and specify in Sample the path to the scene," +
            "\nwhich is rooted with PhasedAudio.")]
        public bool IsPhasedAudio { get; [Obsolete("Yuzu Only")] set; }


        /// <summary>
        /// The three serialized multipliers and the runtime one are multiplied into
        /// AuxiliaryVolume. For example, 0.5, 0.8, 1 and 1 give 0.4.
        /// </summary>
        private float volumeMul1 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(30)]
        [TangerineTooltip("Volume multiplier used to animate volume in multiple parallel animations")]
        public float VolumeMul1
        {
            get { return volumeMul1; }
            [Obsolete("Yuzu only")]
            set
            {
                volumeMul1 = value;
                VolumeMulChanged();
            }
        }

        private float volumeMul2 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(30)]
        [TangerineTooltip("Volume multiplier used to animate volume in multiple parallel animations")]
        public float VolumeMul2
        {
            get { return volumeMul2; }
            [Obsolete("Yuzu only")]
            set
            {
                volumeMul2 = value;
                VolumeMulChanged();
            }
        }

        private float volumeMul3 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(30)]
        [TangerineTooltip("Volume multiplier used to animate volume in multiple parallel animations")]
        public float VolumeMul3
        {
            get { return volumeMul3; }
            [Obsolete("Yuzu only")]
            set
            {
                volumeMul3 = value;
                VolumeMulChanged();
            }
        }

        private float volumeMulRuntime = 1;

        /// <summary>
        /// Lets subclasses scale volume without touching the serialized multipliers.
        /// </summary>
        protected float VolumeMulRuntime
        {
            get { return volumeMulRuntime; }
            set
            {
                volumeMulRuntime = value;
                VolumeMulChanged();
            }
        }

        private float pitchMul1 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(29)]
        [TangerineTooltip("Pitch multiplier used to animate pitch in multiple parallel animations")]
        public float PitchMul1
        {
            get { return pitchMul1; }
            [Obsolete("Yuzu only")]
            set
            {
                pitchMul1 = value;
                PitchMulChanged();
            }
        }

        private float pitchMul2 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(29)]
        [TangerineTooltip("Pitch multiplier used to animate pitch in multiple parallel animations")]
        public float PitchMul2
        {
            get { return pitchMul2; }
            [Obsolete("Yuzu only")]
            set
            {
                pitchMul2 = value;
                PitchMulChanged();
            }
        }

        private float pitchMul3 = 1;

        [YuzuMember]
        [TangerineKeyframeColor(29)]
        [TangerineTooltip("Pitch multiplier used to animate pitch in multiple parallel animations")]
        public float PitchMul3
        {
            get { return pitchMul3; }
            [Obsolete("Yuzu only")]
            set
            {
                pitchMul3 = value;
                PitchMulChanged();
            }
        }

        private float pitchMulRuntime = 1;

        /// <summary>
        /// Multiplied with the three serialized pitch multipliers into AuxiliaryPitch.
        /// </summary>
        protected float PitchMulRuntime
        {
            get { return pitchMulRuntime; }
            [Obsolete("Yuzu only")]
            set
            {
                pitchMulRuntime = value;
                PitchMulChanged();
            }
        }


        private bool singleSound = true;

        [YuzuMember]
        [TangerineKeyframeColor(14)]
        [TangerineTooltip("Если параметр задан, то этот AudioSource будет вести себя как и планировалось," +
                          "\nт.е. играть только один звук за раз. Но если его отключить, то AudioSource будет" +
                          "\nиграть и доигрывать все запущенные звуки одновременно, как это делал бы простой Audio." +
                          "\nIf set, then this AudioSource will behave as planned, i.e. play only one sound" +
                          "\nat a time. But if you disable it, then AudioSource will play and finish playing" +
                          "\nall running sounds at the same time, as a simple Audio would do.")]
        public bool SingleSound
        {
            get { return singleSound; }
            [Obsolete("Yuzu only")]
            set { singleSound = value; }
        }

        [YuzuMember]
        [TangerineKeyframeColor(29)]
        [TangerineTooltip("Если этот параметр true, то при запуске звука, который уже и так играет этот AudioSource," +
                          "\nзвук перезапущен не будет. Иначе поведение типичное - каждый запуск звука - останавилвает уже играющийся." +
                          "\n" +
                          "\nIf this parameter is true, then when starting a sound that is already playing this AudioSource," +
                          "\nthe sound will not be restarted. Otherwise, the behavior is typical -" +
                          "\nevery start of the sound stops the already playing one."
        )]
        public bool KeepSameSound { get; [Obsolete("Yuzu only")] set; }


        /// <summary>
        /// Passed together with PolyphonicMinIntervalMs to PolyphonicManager.CheckPolyphony. If
        /// that check fails, the start fails and the state stays Idle.
        /// </summary>
        [YuzuMember]
        [TangerineKeyframeColor(15)]
        [TangerineGroup("Polyphonic")]
        [TangerineTooltip(
            "Polyphonic group id, sounds in one group will play no more than once per PolyphonicMinIntervalMs")]
        public string PolyphonicGroupId { get; [Obsolete("Yuzu only")] set; }

        [YuzuMember]
        [TangerineKeyframeColor(16)]
        [TangerineGroup("Polyphonic")]
        [TangerineTooltip("Time in milliseconds, how often will play sounds with same PolyphonicGroupId")]
        public int PolyphonicMinIntervalMs { get; [Obsolete("Yuzu only")] set; } = 200;


        /// <summary>
        /// Nullable so the first in-game check always differs and triggers processing once.
        /// </summary>
        private bool? lastKnownIsInGame;
        bool CitronLifeCycle.IsInGamePattern.Entity.IsInGame => CitronLifeCycle.IsInGamePattern.IsInGame(this, true);

        public AudioSource()
        {
            Changed = new BasicSubscriptionHelper($"{nameof(AudioSource)}");

            PauseLock = new LockHelper(OnPauseLocked, OnPauseUnlocked);


            // Starts in Idle and wires the processing, per-change and final-change callbacks.
            stateHelper = new StateHelper<InnerState, StateFlag>(InnerState.Idle
                                                                 , OnProcessState, OnStateChanged, OnFinalStateChanged);
        }


        /// <summary>
        /// Returns true for every non-Idle state, paused ones included.
        /// </summary>
        public bool IsPlaying()
        {
            stateHelper.ProcessState();

            return stateHelper.Value != InnerState.Idle;
        }

        /// <summary>
        /// A pause comes from any of three sources: a held PauseLock, an effective animation speed
        /// of 0, or a paused host.
        /// </summary>
        public bool IsPauseToggled()
        {
            return PauseLock.IsLocked()
                   || EffectiveAnimationSpeed == 0
                   || (currentPausableHost?.IsPaused ?? false);
        }


        /// <summary>
        /// Only raises the flag; the sound starts in OnProcessState, and only if enabled, in game
        /// and able to pass the start checks.
        /// </summary>
        public override void Play()
        {
            stateHelper.RiseFlag(StateFlag.Play);
        }


        public override void Stop()
        {
            stateHelper.RiseFlag(StateFlag.Stop);
        }


        /// <summary>
        /// The guard keeps repeated Pause calls from stacking several locks, so a single Resume
        /// fully releases this instance's hold.
        /// </summary>
        public override void Pause()
        {
            base.Pause();

            if (pauseSelfLock != null)
                return;

            PauseLock.Lock(ref pauseSelfLock);
        }

        public override void Resume()
        {
            base.Resume();

            pauseSelfLock?.Free();
            pauseSelfLock = null;
        }


        [Obsolete("Yuzu only")]
        [YuzuBeforeSerialization]
        public void OnBeforeSerializationAudioSource()
        {
            // Keeps the runtime phased audio out of the serialized node list;
            // OnAfterSerializationAudioSource puts it back.
            if (activePhasedAudio != null)
                Nodes.Remove(activePhasedAudio);
        }

        [Obsolete("Yuzu only")]
        [YuzuAfterSerialization]
        public void OnAfterSerializationAudioSource()
        {
            if (activePhasedAudio != null)
                Nodes.Add(activePhasedAudio);
        }


        #region State

        /// <summary>
        /// Notifies Changed subscribers once a processing pass settles on a new state.
        /// </summary>
        private void OnFinalStateChanged(InnerState newState, InnerState oldState)
        {
            Changed.Notify();
        }

        /// <summary>
        /// Every route into Idle passes through here. It stops the base sound and the phased sound,
        /// unlinks the phased node, frees its pause lock, drops the host subscription and removes
        /// the polling task.
        /// </summary>
        private void OnStateChanged(InnerState newState, InnerState oldState)
        {
            if (newState == InnerState.Idle)
            {
                base.Stop();

                activePhasedAudio?.Stop();
                activePhasedAudio?.Unlink();
                activePhasedAudio = null;

                phasedAudioPauseLock?.Free();
                phasedAudioPauseLock = null;

                currentPausableHost = null;
                pausableHostSubscription?.Unsubscribe();
                pausableHostSubscription = null;

                Tasks.Remove(updateRoutineTask);
                updateRoutineTask = null;
            }
        }

        private void OnProcessState()
        {
            // Queried with false on each pass, so leaving the game is noticed by the Playing and
            // paused branches.
            var isCurrentlyInGame = CitronLifeCycle.IsInGamePattern.IsInGame(this, false);

            switch (stateHelper.Value)
            {
                case InnerState.Idle:
                    if (Enabled)
                    {
                        // Play is consumed only while enabled and in game; otherwise the request
                        // is not taken here.
                        if (isCurrentlyInGame && stateHelper.ConsumeFlag(StateFlag.Play))
                        {
                            currentPausableHost = new DefaultNodesContextSeeker(this)
                                .FindContext<IPausableHost>();

                            currentPausableHost?.Changed.Subscribe(ref pausableHostSubscription,
                                                                   null, stateHelper.ProcessState);
                            
                            updateRoutineTask = Tasks.Add(UpdateRoutine);
                            
                            // A Play that lands during a pause starts nothing. It records the
                            // current sample and waits in PausedWithPending until the pause lifts.
                            if (IsPauseToggled())
                            {
                                pendingPath = Sample?.Path;
                                pendingIsPhasedAudio = IsPhasedAudio;
                                stateHelper.Value = InnerState.PausedWithPending;
                                return;
                            }

                            // A failed start leaves the state at Idle, so OnStateChanged does not
                            // run. The host subscription and the polling task are undone here by
                            // hand.
                            if (!TryStartPlaying(Sample?.Path, IsPhasedAudio))
                            {
                                currentPausableHost = null;
                                pausableHostSubscription?.Unsubscribe();
                                pausableHostSubscription = null;

                                Tasks.Remove(updateRoutineTask);
                                updateRoutineTask = null;
                                return;
                            }
                        }
                    }

                    break;
                case InnerState.Playing:
                    if (!Enabled || !isCurrentlyInGame)
                    {
                        stateHelper.Value = InnerState.Idle;
                        return;
                    }

                    // Pausing here checks the lock, the speed and the host pause through
                    // IsPauseToggled.
                    if (IsPauseToggled())
                    {
                        // Saves FadeTime so it can be put back after an immediate pause made
                        // during a start.
                        var cachedFadeTime = FadeTime;
                        if (isInPlayCounter > 0) 
                            FadeTime = 0;

                        // Pauses the phased sound through its own lock, alongside the base sound.
                        activePhasedAudio?.PauseLock.Lock(ref phasedAudioPauseLock);
                        base.Pause();

                        if (isInPlayCounter > 0)
                            FadeTime = cachedFadeTime;

                        stateHelper.Value = InnerState.Paused;
                        return;
                    }

                    var playFlag = stateHelper.ConsumeFlag(StateFlag.Play, false);
                    var stopFlag = stateHelper.ConsumeFlag(StateFlag.Stop);

                    // A Stop request, or any Play request, ends the sound by moving to Idle. The
                    // exception is when KeepSameSound is set and the Sample path equals
                    // lastPlayedPath; for example, "a" against "a" keeps playing, and "a" against
                    // "b" does not.
                    if (stopFlag || (playFlag && (!KeepSameSound || lastPlayedPath != Sample?.Path)))
                    {
                        stateHelper.Value = InnerState.Idle;
                        return;
                    }

                    // Natural end: once neither the base sound nor the phased sound is playing,
                    // the state returns to Idle.
                    if (!base.IsPlaying())
                    {
                        if (activePhasedAudio == null || !activePhasedAudio.IsPlaying)
                        {
                            stateHelper.Value = InnerState.Idle;
                            return;
                        }
                    }

                    break;
                case InnerState.Paused:
                case InnerState.PausedWithPending:
                    // Stop, disabling or leaving the game ends a pause directly in Idle.
                    if (stateHelper.ConsumeFlag(StateFlag.Stop) || !Enabled || !isCurrentlyInGame)
                    {
                        stateHelper.Value = InnerState.Idle;
                        return;
                    }

                    if (!IsPauseToggled())
                    {
                        if (stateHelper.Value == InnerState.Paused)
                        {
                            // Resuming a real pause continues the same sound in both players.
                            base.Resume();

                            phasedAudioPauseLock?.Free();
                            phasedAudioPauseLock = null;

                            stateHelper.Value = InnerState.Playing;
                            return;
                        }

                        if (stateHelper.Value == InnerState.PausedWithPending)
                        {
                            // A pending request starts only now. It goes to Playing on success and
                            // to Idle on failure, where OnStateChanged cleans up the host and the
                            // task.
                            if (TryStartPlaying(pendingPath, pendingIsPhasedAudio))
                            {
                                stateHelper.Value = InnerState.Playing;
                            }
                            else
                            {
                                stateHelper.Value = InnerState.Idle;
                            }

                            return;
                        }
                    }

                    // Play during a pause drops any paused sound and replaces it with a pending
                    // start of the current sample.
                    if (stateHelper.ConsumeFlag(StateFlag.Play))
                    {
                        if (stateHelper.Value == InnerState.Paused)
                        {
                            base.Stop();
                            activePhasedAudio?.Stop();
                            activePhasedAudio = null;

                            phasedAudioPauseLock?.Free();
                            phasedAudioPauseLock = null;
                        }

                        pendingPath = Sample?.Path;
                        pendingIsPhasedAudio = IsPhasedAudio;
                        stateHelper.Value = InnerState.PausedWithPending;
                    }

                    break;
            }


            // Returns false without changing state if the audio cannot start: not enabled, refused
            // by the polyphony check, or non-Continuous without a Manager or while GloballyFrozen.
            // On success it sets Playing itself.
            bool TryStartPlaying(string samplePath, bool isPhasedAudio)
            {
                isInPlayCounter++;
                try
                {
                    if ((!Continuous && (Manager == null || GloballyFrozen)) || !Enabled)
                        return false;

                    if (!SoundSystem.PolyphonicManager.Instance.CheckPolyphony(PolyphonicGroupId,
                                                                               PolyphonicMinIntervalMs))
                        return false;
                    
                    lastPlayedPath = samplePath;

                    if (isPhasedAudio)
                    {
                        // Loads the phased scene synchronously. If Value is null, the state still
                        // becomes Playing, and the next pass finds nothing playing and returns to
                        // Idle.
                        var audio = Assets.AssetsManager.Instance.GetSimpleSync<PhasedAudio>(samplePath,
                                                                                             Assets.AssetsManager
                                                                                                 .PreloadAssetsType
                                                                                                 .OnlyInBackground,
                                                                                             Assets.AssetsManager
                                                                                                 .CachePolicy.Mutable).Value;
                        activePhasedAudio = audio;
                        if (audio != null)
                        {
                            Nodes.Add(audio);
                            // On completion the node unlinks itself and processing re-runs so
                            // Playing can detect the end. The identity check keeps a newer phased
                            // sound from being cleared.
                            audio.Play(Looping, () =>
                            {
                                audio.Unlink();
                                if (activePhasedAudio == audio)
                                    activePhasedAudio = null;
                                stateHelper.ProcessState();
                            });
                        }
                    }
                    else
                    {
                        base.Play();
                    }

                    stateHelper.Value = InnerState.Playing;
                    return true;
                }

                finally
                {
                    // Decremented in finally, so an early return or an exception cannot leave the
                    // counter raised.
                    isInPlayCounter--;
                }
            }
        }

        #endregion

        private void VolumeMulChanged()
        {
            AuxiliaryVolume = volumeMul1 * volumeMul2 * volumeMul3 * volumeMulRuntime;
        }

        /// <summary>
        /// For example, pitch multipliers 2, 0.5, 1 and 1 give an AuxiliaryPitch of 1.
        /// </summary>
        private void PitchMulChanged()
        {
            AuxiliaryPitch = pitchMul1 * pitchMul2 * pitchMul3 * pitchMulRuntime;
        }


        private void OnPauseLocked()
        {
            stateHelper.ProcessState();
        }

        private void OnPauseUnlocked()
        {
            stateHelper.ProcessState();
        }

        private void OnInGameChanged()
        {
            stateHelper.ProcessState();
        }
        
        /// <summary>
        /// Filters out repeated notifications, so processing runs only when the in-game value
        /// actually flips.
        /// </summary>
        private void TryNotifyInGameChanged()
        {
            var isInGameNow = CitronLifeCycle.IsInGamePattern.IsInGame(this, false);
            if (isInGameNow == lastKnownIsInGame)
                return;
                
            lastKnownIsInGame = isInGameNow;
            OnInGameChanged();
        }

        /// <summary>
        /// Root and in-game notifications both go through the same change filter.
        /// </summary>
        void OnRootChangedPattern.IOnRootChangedHandler.OnRootChanged()
        {
            TryNotifyInGameChanged();
        }

        void CitronLifeCycle.IsInGamePattern.Entity.OnInGameChanged()
        {
            TryNotifyInGameChanged();
        }

        /// <summary>
        /// Polls the effective animation speed and base playback each frame, since neither sends a
        /// notification. Processing runs only on a change; for example, a speed dropping from 1 to
        /// 0 makes IsPauseToggled true and moves Playing to Paused.
        /// </summary>
        private IEnumerator<object> UpdateRoutine()
        {
            var cachedEffectiveAnimationSpeed = EffectiveAnimationSpeed;
            var cachedIsPlaying = base.IsPlaying();
            
            while (true)
            {
                if (cachedEffectiveAnimationSpeed != EffectiveAnimationSpeed ||
                    cachedIsPlaying != base.IsPlaying())
                {
                    cachedEffectiveAnimationSpeed = EffectiveAnimationSpeed;
                    cachedIsPlaying = base.IsPlaying();
                    
                    stateHelper.ProcessState();
                }

                yield return null;
            }
        }
    }
}
