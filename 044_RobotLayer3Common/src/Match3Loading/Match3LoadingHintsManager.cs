using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Yuzu;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Loading;

/// <summary>
/// The Match3LoadingHint class represents a hint that can be displayed during the match 3 loading
/// process in a game.
/// </summary>
public class Match3LoadingHint
{

	/// <summary>
	/// The `Id` property is of type `string` and represents the unique identifier of a
	/// `Match3LoadingHint` object.
	/// </summary>
	[YuzuMember]
	public string Id{ get; set; }
	
	/// <summary>
	/// The latest passed level from which the loading hint may be shown.
	/// </summary>
	[YuzuMember]
	public int SinceLevel{ get; set; }

	/// <summary>
	/// The TargetLevel property determines before which match level the loading hint will be shown
	/// </summary>
	[YuzuMember]
	public int TargetLevel{ get; set; }
}

/// <summary>
/// The `Match3LoadingHintsManager` class manages a list of hints that can be displayed during the
/// loading process of a match 3 game.
/// </summary>
public class Match3LoadingHintsManager
{
	public static Match3LoadingHintsManager Instance { get; private set; }

	private readonly List<Match3LoadingHint> hintsList;
	
	private Match3LoadingHint currentLoadingHint;
	
	/// <summary>
	/// Hints are read from the settings asset, so asset bundles must be ready first; otherwise
	/// construction throws.
	/// </summary>
	private Match3LoadingHintsManager(string hintsPath)
	{
		if (!AssetBundle.Initialized)
		{
			throw new InvalidOperationException("AssetBundle is not initialized");
		}

		hintsList = PersistenceLibrary.ReadAsset<List<Match3LoadingHint>>(PersistenceLibrary.ForSettings, hintsPath);
	}

	/// <summary>
	/// Candidate search order: hints targeted at exactly the next level, then hints with no target
	/// starting at exactly the latest passed level, then any untargeted hint that started at or
	/// before it. Every step also requires the hint id to be in the hints list.
	/// </summary>
	public void	GenerateRandomHint(List<string> hints, int latestPassedLevelNumber, int nextLevelNumber)
	{
		var tutorialList = hintsList.Where(t =>
			t.TargetLevel == nextLevelNumber && hints.Contains(t.Id)).ToList();
		if (tutorialList.Count == 0)
		{
			tutorialList = hintsList
				.Where(t => t.SinceLevel == latestPassedLevelNumber && t.TargetLevel <= 0 && hints.Contains(t.Id))
				.ToList();
		}

		if (tutorialList.Count == 0)
		{
			tutorialList = hintsList
				.Where(t => t.SinceLevel <= latestPassedLevelNumber && t.TargetLevel <= 0 && hints
					.Contains(t.Id)).ToList();
		}

		// When no step finds a candidate, the current hint is cleared, so GetCurrentTutorialId
		// then returns null.
		if (tutorialList.Count == 0)
		{
			currentLoadingHint = null;
			return;
		}

		// The upper bound is Count - 1, which assumes Mathf.RandomInt includes both ends; e.g. 3
		// candidates give an index from 0 to 2.
		var index = Mathf.RandomInt(0, tutorialList.Count - 1);
		currentLoadingHint = tutorialList[index];
	}

	public string GetCurrentTutorialId()
	{
		return currentLoadingHint?.Id;
	}

	/// <summary>
	/// Creates the single instance, reading the list of hints from the settings asset at the given path
	/// </summary>
	public static void Activate(string path)
	{
		// Only one activation is allowed; a second call throws instead of reloading the hints.
		if (Instance != null) throw new InvalidOperationException("Match3LoadingHintsManager already activated");
		
		Instance = new Match3LoadingHintsManager(path);
	}
}
