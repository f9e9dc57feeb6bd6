/*
 * Loads the pre-level booster type list once from a settings asset and serves it whole or by id
 * through a singleton. Activate creates that singleton and throws if called twice or before the
 * asset bundle is initialized.
 */
using Cyvinix.Core1.Common.Yuzu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3PrelevelBoosterTypesManager
	{
		public static Match3PrelevelBoosterTypesManager Instance { get; private set; }

		private readonly List<Match3PrelevelBoosterType> prelevelBoosterTypes;
		private readonly Dictionary<string, Match3PrelevelBoosterType> prelevelBoosterTypeById;

		private Match3PrelevelBoosterTypesManager(string boostersTypesPath)
		{
			if (!Lime.AssetBundle.Initialized)
			{
				throw new InvalidOperationException("AssetBundle is not initialized");
			}

			this.prelevelBoosterTypes = PersistenceLibrary.ReadAsset<List<Match3PrelevelBoosterType>>(PersistenceLibrary.ForSettings, boostersTypesPath);
			// Duplicate or null Ids make ToDictionary throw during activation.
			this.prelevelBoosterTypeById = this.prelevelBoosterTypes.ToDictionary(type => type.Id, type => type);
		}

		public ReadOnlyCollection<Match3PrelevelBoosterType> GetPrelevelBoosterTypes()
		{
			return this.prelevelBoosterTypes.AsReadOnly();
		}

		public Match3PrelevelBoosterType GetPrelevelBoosterType(string id)
		{
			// Unknown ids return null, while a null id makes TryGetValue throw.
			this.prelevelBoosterTypeById.TryGetValue(id, out var type);
			return type;
		}

		public static void Activate(string boostersTypesPath)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("Match3PrelevelBoosterTypesManager already activated");
			}

			Instance = new Match3PrelevelBoosterTypesManager(boostersTypesPath);
		}
	}
}
