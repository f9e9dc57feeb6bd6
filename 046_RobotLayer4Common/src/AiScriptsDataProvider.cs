/*
 * Answers AI script queries about a character by passing each one to the quest manager singleton:
 * disabled navigation points and groups, nailed state and parallel animation. Only the parallel
 * animation is adjusted, so AI scripts never receive a null or empty value for it.
 */
using System.Collections.Generic;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World.AiScripts;

namespace Robot.Layer4.Common
{
    public class AiScriptsDataProvider : IAiScriptsDataProvider
    {
        private const string EmptyParallelAnimationMarkerId = "Off";

        IEnumerable<string> IAiScriptsDataProvider.GetDisablePoints(string characterId)
        {
            return QuestManager.Instance.GetCharacterDisabledNavigationPoints(characterId);
        }

        IEnumerable<string> IAiScriptsDataProvider.GetDisabledGroups(string characterId)
        {
            return QuestManager.Instance.GetCharacterDisabledNavigationGroups(characterId);
        }

        string IAiScriptsDataProvider.GetCharacterParallelAnimation(string characterId)
        {
            var parallelAnimation = QuestManager.Instance.GetCharacterParallelAnimation(characterId);
            if (!string.IsNullOrEmpty(parallelAnimation))
            {
                return parallelAnimation;
            }
            // A null or empty animation from the quest manager becomes the Off marker, so ""
            // yields "Off".
            return EmptyParallelAnimationMarkerId;
        }

        bool IAiScriptsDataProvider.IsCharacterNailed(string characterId)
        {
            return QuestManager.Instance.IsCharacterNailed(characterId);
        }
    }
}
