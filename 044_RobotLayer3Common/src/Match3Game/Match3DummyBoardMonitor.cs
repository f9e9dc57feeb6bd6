/*
 * Board monitor that keeps its statistics in plain settable properties. It starts with empty
 * dictionaries and BoardPhase 1. Change runs the processor against this object and then raises
 * Changed. The read-only interface views return the same dictionary instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Match3.Game;
using Match3.Game.AdaptiveHints;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3DummyBoardMonitor : IMatch3BoardMonitorEditor, IMatch3BoardMonitor
	{
		private event Action Changed;

		public Dictionary<GoalType, int> ResourceCount
		{
			get;
			set;
		}

		public Dictionary<AdaptiveHintTargets, int> MissingBonusTimes
		{
			get;
			set;
		}

		public int TurnsElapsed
		{
			get;
			set;
		}

		public float TimeElapsedSec
		{
			get;
			set;
		}

		public float TurnTimeElapsedSec
		{
			get;
			set;
		}

		public int BoardPhase
		{
			get;
			set;
		}

		public Match3HostController.State BoardState
		{
			get;
			set;
		}

		IReadOnlyDictionary<GoalType, int> IMatch3BoardMonitor.ResourceCount => ResourceCount;

		IReadOnlyDictionary<AdaptiveHintTargets, int> IMatch3BoardMonitor.MissingBonusTimes => MissingBonusTimes;

		public Match3DummyBoardMonitor()
		{
			ResourceCount = new Dictionary<GoalType, int>();
			MissingBonusTimes = new Dictionary<AdaptiveHintTargets, int>();
			BoardPhase = 1;
		}

		void IMatch3BoardMonitor.Change(Action<IMatch3BoardMonitorEditor> processor)
		{
			processor(this);
			this.Changed?.Invoke();
		}

		void IMatch3BoardMonitor.Subscribe(Action onChanged)
		{
			this.Changed += onChanged;
			// The new subscriber is called at once, so it sees the current state without waiting
			// for the next Change.
			onChanged();
		}

		void IMatch3BoardMonitor.Unsubscribe(Action onChanged)
		{
			this.Changed -= onChanged;
		}
	}
}
