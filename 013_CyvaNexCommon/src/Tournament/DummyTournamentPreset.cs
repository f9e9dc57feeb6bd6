using System;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	public class DummyTournamentPreset
	{
		#region CitronSerializedProperties

		[YuzuMember]
		[TangerineTooltip("Длительность турнира в секундах\n\nTournaments duration in seconds.")]
		public int Duration
		{
			get => duration;
			[Obsolete("Yuzu Only")]
			set => duration = value;
		}

		[YuzuMember]
		[TangerineTooltip("Оставшееся время до конца турнира в секундах, после которого нельзя больше регистрироваться\n\nTime to tournament end after regestration will be closed.")]
		public int CloseDuration
		{
			get => closeDuration;
			[Obsolete("Yuzu Only")]
			set => closeDuration = value;
		}

		[YuzuMember]
		[TangerineTooltip("Длительность фазы подсчёта очков в секундах\n\nSummarizing duration in seconds.")]
		public int SummarizingDuration
		{
			get => summarizingDuration;
			[Obsolete("Yuzu Only")]
			set => summarizingDuration = value;
		}

		#endregion

		private int duration = 600;
		private int closeDuration = 180;
		private int summarizingDuration = 60;
	}
}
