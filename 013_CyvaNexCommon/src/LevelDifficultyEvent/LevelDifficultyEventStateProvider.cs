/*
 * Produces a marker id string from the current level difficulty. Subscribe finds the nearest
 * ILevelDifficultyMetaProvider through the context seeker and re-evaluates when its meta changes.
 * Each evaluation formats the difficulty of the resolved type into the pattern. It relies on
 * LevelDifficultyEventManager.Instance having been activated.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.LevelDifficultyEvent
{
	[TangerineTooltip(
		"Нужен для поиска ближайшего ILevelDifficultyMetaProvider и получает у него сложность уровня." +
		"\n\n" +
		"It is needed to find the nearest ILevelDifficultyMetaProvider and gets the difficulty level from it.")]
	public class LevelDifficultyEventStateProvider : IStateProvider
	{
		#region States

		[YuzuMember]
		[TangerineStaticProperty]
		// $"Difficulty{n}"
		public string MarkerIdByDifficultyPattern { get; [Obsolete("Yuzu Only")] set; } = "Difficulty{0}";

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Если не удалось найти сложность уровня от окружения, то проверяется" +
"\n" +
"задано ли это значение, и если задано, то именно оно используется" +
"\n" +
"в качестве идентификатора маркера, а если это значение не задано," +
"\n" +
"то будет взята дефолтная сложность, заданная в менеджере" + "\n" +
"If it was not possible to find the complexity of the level from the environment," +
"\n" +
"then it is checked whether this value is set, and if it is set, then it is used" +
"\n" +
"as a marker identifier, and if this value is not set, then the default complexity" +
"\n" +
"set in the manager will be taken")]
		public string UndefinedDifficultyMarkerId { get; [Obsolete("Yuzu Only")] set; } = "";

		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates => "MarkerIdByDifficultyPattern{0..n}";

		#endregion

		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			// With no context seeker or no provider found, provider stays null: no change
			// subscription is made, and the value falls back to the undefined id or to the default
			// meta.
			var provider = contextSeeker?.FindContext<ILevelDifficultyMetaProvider>();

			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder =>
				{
					provider?.MetaChanged.Subscribe(ref holder.Subscription, null, onChanged);
				},
				() =>
				{
					var difficultyMeta = provider?.CurrentMeta;

					// The undefined marker id wins only when the meta is missing and the id is
					// non-empty; otherwise a null meta resolves through the manager's default.
					if (difficultyMeta == null && !string.IsNullOrEmpty(UndefinedDifficultyMarkerId))
					{
						return UndefinedDifficultyMarkerId;
					}

					var difficultyItem =
						LevelDifficultyEventManager.Instance.GetLevelDifficultyItem(difficultyMeta);

					return string.Format(MarkerIdByDifficultyPattern, difficultyItem.DifficultyType.Difficulty);
				},
				holder => holder.Subscription?.Unsubscribe()
			).Start();
		}
	}
}
