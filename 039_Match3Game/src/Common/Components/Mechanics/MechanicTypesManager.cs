/*
 * Resolves a mechanic type by id or by goal type from a registry asset whose path is read from the
 * settings provider. Activate must run once before Instance is used. Every lookup first loads the
 * registry if needed, then scans its references in order. The first reference that passes both the
 * predicate and its availability conditions decides the result: its asset is loaded as a Frame and
 * the IMechanicType component is read from it, and no later reference is tried.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using System.Collections.Generic;

namespace Match3.Game.Common.Components.Mechanics
{
	public class MechanicTypesManager : IContextSeeker
	{
		public enum Setting
		{
			MechanicTypesReferences,
			Match3Root
		}

		private List<MechanicTypeReference> typesReferences;
		private bool isInitialized;
		private readonly SettingsProvider<Setting> settingsProvider;

		public bool TryGetAvailableMechanicTypeById(string id, out IMechanicType mechanicType) =>
			TryGetAvailableMechanicBy(reference => reference.MechanicId.Id == id, out mechanicType);

		/// <summary>
		/// References without an IdByGoalType never match a goal-type lookup.
		/// </summary>
		public bool TryGetAvailableMechanicTypeByGoalType(GoalType goalType, out IMechanicType mechanicType) =>
			TryGetAvailableMechanicBy(reference =>
			{
				var idByGoalType = reference.MechanicId.IdByGoalType;

				if (idByGoalType is null)
				{
					return false;
				}

				return idByGoalType.Type == goalType;
			}, out mechanicType);

		private bool TryGetAvailableMechanicBy(Func<MechanicTypeReference, bool> predicate, out IMechanicType mechanicType)
		{
			EnsureInitialize();
			// Still null when the registry failed to load.
			if (typesReferences is null)
			{
				mechanicType = null;
				return false;
			}
			for (int i = 0, iMax = typesReferences.Count; i < iMax; i++)
			{
				var reference = typesReferences[i];

				if (!predicate(reference))
				{
					continue;
				}
				var conditions = reference.AvailabilityConditions;
				// An unavailable reference is skipped, so a later one with the same id can still
				// match.
				if (!conditions.CheckImmediately(this))
				{
					continue;
				}

				// From here on the search stops: an empty path or missing asset returns false
				// without trying later references.
				if (string.IsNullOrEmpty(reference.AssetPath))
				{
					break;
				}

				var referenceType = AssetsManager.Instance.GetSimpleSync<Frame>(
					reference.AssetPath,
					AssetsManager.PreloadAssetsType.None,
					AssetsManager.CachePolicy.Immutable,
					null,
					false,
					false).Value;
				if (referenceType is null)
				{
					break;
				}

				return referenceType.Components.TryGet(out mechanicType);
			}

			mechanicType = null;
			return false;
		}

		/// <summary>
		/// Supplies no context to availability conditions; it always returns default.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			return default;
		}

		/// <summary>
		/// If the registry fails to load, the error is logged and isInitialized stays false, so the
		/// next lookup retries. Until then lookups return false.
		/// </summary>
		private void EnsureInitialize()
		{
			if (isInitialized)
			{
				return;
			}

			var reference = settingsProvider.GetValue<string>(Setting.MechanicTypesReferences);
			var types = AssetsManager.Instance.GetSimpleSync<MechanicTypesReferences>(
				reference,
				AssetsManager.PreloadAssetsType.None,
				AssetsManager.CachePolicy.Mutable,
				null,
				false,
				true).Value;
			if (types is null)
			{
				Log.Instance.Error("Can't load a mechanic types bundle");
				return;
			}
			// Copies References into a list owned by this manager.
			typesReferences = new List<MechanicTypeReference>(types.References);
			isInitialized = true;
		}

		public static MechanicTypesManager Instance { get; private set; }

		private MechanicTypesManager(SettingsProvider<Setting> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		/// <summary>
		/// Throws on a second call.
		/// </summary>
		public static void Activate(SettingsProvider<Setting> settingsProvider)
		{
			if (Instance != null)
			{
				throw new InvalidOperationException("MechanicTypesManager already activated");
			}

			Instance = new MechanicTypesManager(settingsProvider);
		}

		/// <summary>
		/// Returns one entry with an empty id and link.
		/// </summary>
		public IEnumerable<(string id, object link)> TangerineGetSpawnableMechanicIds()
		{
			return new List<(string id, object link)> { (string.Empty, string.Empty) };
		}
    }
}
