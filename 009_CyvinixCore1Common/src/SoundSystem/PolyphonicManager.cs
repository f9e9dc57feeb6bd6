/*
 * Limits how often sounds of one group may start, through a single shared instance.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Time;

namespace Cyvinix.Core1.Common.SoundSystem
{
	public class PolyphonicManager
	{
		private readonly Dictionary<string, double> playTimestampsStorage = new Dictionary<string, double>();

		private PolyphonicManager()
		{
		}

		/// <summary>
		/// Null or empty groups are never limited. Otherwise a play within minIntervalMs of the
		/// last accepted one is refused and the stored time is kept. For example, with the last
		/// play at 10.00 s, a call at 10.05 s and a 100 ms limit gives 50 &lt; 100, so the result
		/// is false.
		/// </summary>
		public bool CheckPolyphony(string groupId, int minIntervalMs)
		{
			if (string.IsNullOrEmpty(groupId))
			{
				return true;
			}

			var now = TimeManager.Instance.SessionRealTime;
			if (playTimestampsStorage.TryGetValue(groupId, out var lastPlayDateTime) && (now - lastPlayDateTime) * 1000 < minIntervalMs)
			{
				return false;
			}

			playTimestampsStorage[groupId] = now;
			return true;
		}

		public static readonly PolyphonicManager Instance = new PolyphonicManager();
	}
}
