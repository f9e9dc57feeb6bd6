/*
 * Loads the power-up type list once from a settings asset and serves it whole, by id, or by legacy
 * enum value. Activate creates the singleton, which needs the asset bundle initialized first and
 * throws if called twice.
 */
using Cyvinix.Core1.Common.Yuzu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3PowerUpTypesManager
	{
		public static Match3PowerUpTypesManager Instance { get; private set; }

		private readonly List<Match3PowerUpType> powerUpTypes;
		private readonly Dictionary<string, Match3PowerUpType> powerUpTypeById;
		private readonly Dictionary<Match3.Game.PowerUpType, Match3PowerUpType> powerUpTypeByLegacy;

		private Match3PowerUpTypesManager(string boostersTypesPath)
		{
			if (!Lime.AssetBundle.Initialized)
			{
				throw new InvalidOperationException("AssetBundle is not initialized");
			}

			this.powerUpTypes = PersistenceLibrary.ReadAsset<List<Match3PowerUpType>>(PersistenceLibrary.ForSettings, boostersTypesPath);
			// ToDictionary throws on a duplicate or null Id, so a bad asset fails activation
			// rather than later lookups.
			this.powerUpTypeById = this.powerUpTypes.ToDictionary(type => type.Id, type => type);
			this.powerUpTypeByLegacy = this.powerUpTypes.Where(type => type.LegacyType != null).ToDictionary(type => type.LegacyType.Value, type => type);
		}

		public ReadOnlyCollection<Match3PowerUpType> GetPowerUpTypes()
		{
			return this.powerUpTypes.AsReadOnly();
		}

		public Match3PowerUpType GetPowerUpType(string id)
		{
			// An unknown id leaves type at its default, so null is returned; a null id makes
			// TryGetValue throw.
			this.powerUpTypeById.TryGetValue(id, out var type);
			return type;
		}

		public Match3PowerUpType GetPowerUpTypeByLegacy(Match3.Game.PowerUpType legacyType)
		{
			// Types without a LegacyType are not in this dictionary, so their legacy values return
			// null.
			this.powerUpTypeByLegacy.TryGetValue(legacyType, out var type);
			return type;
		}

		public static void Activate(string powerUpTypesPath)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("Match3PowerUpTypesManager already activated");
			}

			Instance = new Match3PowerUpTypesManager(powerUpTypesPath);
		}
	}
}
