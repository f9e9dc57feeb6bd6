/*
 * Tallies one level play's purchases and usage: power-ups are counted per name in two
 * dictionaries, while lives and gold are plain counters set by callers. Extra moves or time count
 * as one purchase and one use at once.
 */
using System.Collections.Generic;

namespace Match3.Game
{
	public class LevelPlaySessionData
	{
		public Dictionary<string, int> PowerUpsBought { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, int> PowerUpsUsed { get; set; } = new Dictionary<string, int>();
		public int LivesCollected { get; set; }
		public int GoldBought { get; set; }
		public int GoldSpent { get; set; }

		public void RegisterPowerUpUsage(PowerUpType powerUp)
		{
			Register(powerUp.ToString(), PowerUpsUsed, 1);
		}

		public void RegisterPowerUpPurchase(PowerUpType powerUp, int count)
		{
			Register(powerUp.ToString(), PowerUpsBought, count);
		}

		public void RegisterExtraMoves(int gain)
		{
			RegisterExtraTurns(gain, "moves");
		}

		public void RegisterExtraTime(int gain)
		{
			RegisterExtraTurns(gain, "time");
		}

		private static void Register(string name, Dictionary<string, int> collection, int count)
		{
			// A missing key starts at zero, so the first call stores just count.
			if (!collection.ContainsKey(name))
				collection[name] = 0;
			collection[name] += count;
		}

		private void RegisterExtraTurns(int gain, string type)
		{
			// A gain of 5 moves gives "plus5moves", so each gain size is tallied separately.
			var name = "plus" + gain + type;
			Register(name, PowerUpsBought, 1);
			Register(name, PowerUpsUsed, 1);
		}
	}
}
