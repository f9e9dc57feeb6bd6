/*
 * Registry of goal types for the whole process, loaded once from an asset by Activate. Activate
 * must run after the asset bundle is initialized, and it can run only once. Instance stays null
 * until then. Lookups accept either a string id or a legacy GoalType enum value, which is
 * converted to its name. The Try methods return null on a miss, while the Get methods throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Yuzu;
using Exception = System.Exception;

namespace Robot.Layer3.Common.Match3Game;

public class Match3GoalTypeManager
{
    public static Match3GoalTypeManager Instance { get; private set; }

    private readonly List<Match3GoalType> goals;
    private readonly Dictionary<string, Match3GoalType> goalById;

    private Match3GoalTypeManager(string goalsTypesPath)
    {
        if (!AssetBundle.Initialized)
        {
            throw new InvalidOperationException("AssetBundle is not initialized");
        }

        goals = PersistenceLibrary.ReadAsset<List<Match3GoalType>>(PersistenceLibrary.ForCommon, goalsTypesPath, AssetsManager.CachePolicy.Immutable);
        // ToDictionary throws if two goal types share an Id or an Id is null, so the asset must
        // have unique, non-null ids.
        goalById = goals.ToDictionary(goal => goal.Id, goal => goal);
    }

    public Match3GoalType TryGetGoalType(string id)
    {
        // Dictionary.TryGetValue throws on a null id. A missing id leaves goalType null.
        goalById.TryGetValue(id, out var goalType);
        return goalType;
    }

    public Match3GoalType GetGoalType(string id)
    {
        var match3GoalType = TryGetGoalType(id);
        if (match3GoalType == null)
        {
            throw new Exception("Missing goal type '" + id + "'");
        }

        return match3GoalType;
    }

    public Match3GoalType TryGetGoalType(GoalType legacyType)
    {
        // Format "G" gives the enum member name, so the legacy value is looked up by its name as
        // the string id.
        return TryGetGoalType(legacyType.ToString("G"));
    }

    public Match3GoalType GetGoalType(GoalType legacyType)
    {
        return GetGoalType(legacyType.ToString("G"));
    }

    public static void Activate(string goalsTypesPath)
    {
        // A second activation throws, and the instance loaded first remains in place.
        if (Instance != null)
        {
            throw new InvalidOperationException("Match3GoalTypeManager already activated");
        }

        Instance = new Match3GoalTypeManager(goalsTypesPath);
    }
}
