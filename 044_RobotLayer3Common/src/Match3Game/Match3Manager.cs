/*
 * Drives one match-3 session through a state machine: levels are queued by PushLevel, one is
 * started once ActivateLevel supplies start parameters, and the session then advances on board
 * reports passed to ProvideBoardState. Each public call stores its input and asks the StateHelper
 * to process state, and ProcessStateInner moves on from the current State. Whether it moves
 * depends on the queue, the start parameters, the board state and the PopRequired flag together.
 * The level provider is told about start, first move, failure and wins. Every exit clears the
 * board state, level and start parameters and returns to None.
 */
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3Manager
	{
		public enum Setting
		{
			AdditionalMovesInGamePurchaseId
		}

		public enum State
		{
			None,
			Preview,
			Ready,
			PrePlay,
			Play,
			NoMoves,
			Win,
			WinConfirmed,
		}

		private enum StateFlag
		{
			PopRequired,
		}

		public enum Match3FailReason
		{
			None,
			Player,
			Game,
		}

		public enum DuplicationType
		{
			None,
			CompareLast,
			CompareAll,
		}

		/// <summary>
		/// Snapshot the board pushes in through ProvideBoardState; in PrePlay, Play and NoMoves,
		/// IsExitRequired is checked before Phase, so an exit request wins over a pending fail or
		/// win.
		/// </summary>
		public struct BoardState
		{
			public enum PhaseType
			{
				Normal,
				Win,
				WinConfirmed,
				Fail,
			}

			public bool IsMoveMade;
			public bool IsExitRequired;
			public Match3WinParameters WinParameters;
			public PhaseType Phase;
		}

		/// <summary>
		/// Reward that grants extra moves: applying it raises MovesIncreased on the singleton with
		/// Count, and merging adds counts, so items of 3 and 2 become one item of 5.
		/// </summary>
		public class AdditionMovesRewardItem : IRewardItem, IListEntity
		{
			[YuzuMember]
			public int Count { get; [Obsolete("Yuzu Only")] set; }

			string IListEntity.EntityId => null;

			[Obsolete("For Yuzu Only", true)]
			public AdditionMovesRewardItem()
			{
			}

			string IRewardItem.GetModeMarkerId()
			{
				return "AdditionMoves";
			}

			void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
			{
				if (suggestedNumberAcceptors != null)
				{
					foreach (var acceptor in suggestedNumberAcceptors)
					{
						acceptor.Number = this.Count;
					}
				}
			}

			void IRewardItem.Apply()
			{
				Match3Manager.Instance.IncreaseMoves(this.Count);
			}

			IRewardItem IRewardItem.BuildForApplying()
			{
				return this;
			}

			bool IRewardItem.TryMergeWith(IRewardItem another)
			{
				if (another is AdditionMovesRewardItem additionMoves)
				{
					this.Count += additionMoves.Count;
					return true;
				}

				return false;
			}

			IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
			{
				return default(IListEntity.AfterType);
			}

			IRewardItem IRewardItem.CloneForMerge()
			{
				return Cloner.Clone(this);
			}
		}

		public class Match3ConsumerId : IRewardConsumerId
		{
			public Match3ConsumerId()
			{
			}
		}

		public static Match3Manager Instance { get; private set; }

		public event Action<int> MovesIncreased;

		public State CurrentState => this.stateHelper.Value;

		public Match3GameProvider CurrentLevel { get; private set; }

		public Match3StartParameters CurrentStartParameters { get; private set; }

		private readonly SettingsProvider<Setting> settings;
		private readonly Queue<Match3GameProvider> levelsQueue;
		private readonly StateHelper<State, StateFlag> stateHelper;
		/// <summary>
		/// Null until the board first reports; Ready waits for it, and each exit path sets it back
		/// to null.
		/// </summary>
		private BoardState? boardState;

		private Match3Manager(SettingsProvider<Setting> settings)
		{
			this.settings = settings;
			this.levelsQueue = new Queue<Match3GameProvider>();

			this.stateHelper = new StateHelper<State, StateFlag>(State.None, ProcessStateInner);
		}

		public void Subscribe(Action onChanged)
		{
			this.stateHelper.Subscribe(onChanged);
		}

		public void Unsubscribe(Action onChanged)
		{
			this.stateHelper.Unsubscribe(onChanged);
		}

		public IInGamePurchaseType GetAdditionalMovesPurchase()
		{
			return InGamePurchaseTypesManager.Instance.GetInGamePurchaseType(this.settings.GetValue<string>(Setting.AdditionalMovesInGamePurchaseId));
		}

		public void PushLevel(Match3GameProvider metaLevelInfo, DuplicationType duplicationType)
		{
			switch (duplicationType)
			{
				case DuplicationType.None:
					this.levelsQueue.Enqueue(metaLevelInfo);
					break;
				case DuplicationType.CompareLast:
					if (this.levelsQueue.Count == 0 || !metaLevelInfo.IsDuplicateOf(this.levelsQueue.Peek()))
					{
						this.levelsQueue.Enqueue(metaLevelInfo);
					}
					break;
				case DuplicationType.CompareAll:
					// CompareAll enqueues only if no queued level is reported as a duplicate by
					// IsDuplicateOf.
					if (!this.levelsQueue.Any(metaLevelInfo.IsDuplicateOf))
					{
						this.levelsQueue.Enqueue(metaLevelInfo);
					}
					break;
			}

			this.stateHelper.ProcessState();
		}

		public void ActivateLevel(Match3StartParameters startParameters)
		{
			this.CurrentStartParameters = startParameters;
			this.stateHelper.ProcessState();
		}

		public void PopLevel()
		{
			// Only raises the flag; it is consumed, and the front level dropped, when processing
			// finds the manager in Preview with no start parameters.
			this.stateHelper.RiseFlag(StateFlag.PopRequired);
		}

		public Match3GameProvider PeekLevel()
		{
			// Queue.Peek throws InvalidOperationException when no level is queued.
			return this.levelsQueue.Peek();
		}

		public DateTimeOffset GetStableTime()
		{
			return TimeManager.Instance.VerifiedNow;
		}

		public void ProvideBoardState(BoardState boardState)
		{
			this.boardState = boardState;
			this.stateHelper.ProcessState();
		}

		private void IncreaseMoves(int count)
		{
			this.MovesIncreased?.Invoke(count);
		}

		private void ProcessStateInner()
		{
			switch (this.stateHelper.Value)
			{
				case State.None:
					if (this.levelsQueue.Count > 0)
					{
						// The level stays in the queue while in Preview, until it is either
						// started or popped.
						this.stateHelper.Value = State.Preview;
					}
					break;
				case State.Preview:
					if (this.levelsQueue.Count == 0)
					{
						this.stateHelper.Value = State.None;
					}
					else if (this.CurrentStartParameters != null)
					{
						// Start parameters are checked before a pending pop, so an activated level
						// is dequeued and started even if PopLevel was also called.
						this.CurrentLevel = this.levelsQueue.Dequeue();
						this.CurrentLevel.NotifyStart();
						this.stateHelper.Value = State.Ready;
					}
					else if (this.stateHelper.ConsumeFlag(StateFlag.PopRequired))
					{
						this.levelsQueue.Dequeue();
						this.stateHelper.Value = State.None;
					}
					break;
				case State.Ready:
					if (this.boardState != null)
					{
						this.stateHelper.Value = State.PrePlay;
					}
					break;
				case State.PrePlay:
				case State.Play:
					if (this.boardState.Value.IsExitRequired)
					{
						// Leaving from PrePlay reports nothing; only an exit from Play reports a
						// player failure.
						if (this.stateHelper.Value == State.Play)
						{
							this.CurrentLevel.NotifyFailed(Match3FailReason.Player);
						}
						this.boardState = null;
						this.CurrentLevel = null;
						this.CurrentStartParameters = null;
						this.stateHelper.Value = State.None;
					}
					else if (this.stateHelper.Value == State.PrePlay && this.boardState.Value.IsMoveMade)
					{
						// A false result aborts the level, and the session is then cleared just as
						// on exit.
						var isNotAborted = this.CurrentLevel.NotifyFirstMoveMade(this.CurrentStartParameters);
						if (!isNotAborted)
						{
							this.boardState = null;
							this.CurrentLevel = null;
							this.CurrentStartParameters = null;
							this.stateHelper.Value = State.None;
						}
						else
						{
							this.stateHelper.Value = State.Play;
						}
					}
					else if (this.boardState.Value.Phase == BoardState.PhaseType.Fail)
					{
						this.stateHelper.Value = State.NoMoves;
					}
					else if (this.boardState.Value.Phase == BoardState.PhaseType.Win)
					{
						this.CurrentLevel.NotifyWonHappened(this.CurrentStartParameters, this.boardState.Value.WinParameters);
						this.stateHelper.Value = State.Win;
					}
					break;
				case State.NoMoves:
					if (this.boardState.Value.IsExitRequired)
					{
						this.CurrentLevel.NotifyFailed(Match3FailReason.Game);
						// The level is kept in a local because CurrentLevel is cleared first, and
						// TryReplay runs only after the manager is back in None.
						var level = this.CurrentLevel;
						this.boardState = null;
						this.CurrentLevel = null;
						this.CurrentStartParameters = null;
						this.stateHelper.Value = State.None;
						level.TryReplay();
					}
					else if (this.boardState.Value.Phase == BoardState.PhaseType.Normal)
					{
						// When the board returns to the Normal phase the session resumes, in Play
						// if a move has been made and in PrePlay if not.
						this.stateHelper.Value = this.boardState.Value.IsMoveMade ? State.Play : State.PrePlay;
					}
					break;
				case State.Win:
					if (this.boardState.Value.Phase == BoardState.PhaseType.WinConfirmed || this.boardState.Value.IsExitRequired)
					{
						// An exit while in Win confirms the win instead of failing, so
						// NotifyWonConfirmed is still sent before WinConfirmed.
						this.CurrentLevel.NotifyWonConfirmed(this.CurrentStartParameters, this.boardState.Value.WinParameters);
						this.stateHelper.Value = State.WinConfirmed;
					}
					break;
				case State.WinConfirmed:
					if (this.boardState.Value.IsExitRequired)
					{
						this.boardState = null;
						this.CurrentLevel = null;
						this.CurrentStartParameters = null;
						this.stateHelper.Value = State.None;
					}
					break;
			}
		}

		public static void Activate(SettingsProvider<Setting> settings)
		{
			// A second call throws, so Instance is created once and never replaced.
			if (Instance != null)
			{
				throw new InvalidOperationException("Match3Manager already activated");
			}

			Instance = new Match3Manager(settings);
		}
	}
}
