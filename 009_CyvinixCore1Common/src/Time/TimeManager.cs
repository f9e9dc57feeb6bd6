/*
 * Holds the global ITimeManager, lazily creating a BasicTimeManager on first access.
 */
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Time
{
	public class TimeManager
	{
		private static ITimeManager instance;

		public static ITimeManager Instance
		{
			get {
				if (instance == null) {
					Resetup(new BasicTimeManager());
				}

				return instance;
			}
		}

		/// <summary>
		/// Publishes the new manager before detaching the old one, then attaches it.
		/// </summary>
		public static void Resetup(ITimeManager timeManager)
		{
			ITimeManager temp = instance;
			instance = timeManager;
			temp?.OnDetached();
			timeManager.OnAttached();
		}
	}
}
