/*
 * Gives the character system placement, visibility and enablement data taken from quest progress,
 * the current world and a locally stored cheat flag. Transforms come from quest cutscenes already
 * watched in the matching world. Enablement combines the cheat flag with quest state, and
 * subscribers are told about changes from both the local settings storage and the quest manager.
 * The out-of-view test maps the character widget into camera space and intersects it with a
 * rectangle built from the camera frustum.
 */
using System;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.World;
using Robot.Layer3.Common.World.Characters;
using Yuzu;

namespace Robot.Layer4.Common
{
    public class CharacterEnvironment : ICharacterEnvironment
    {
        private readonly LegacySubscriptionHelperAdapter settingsChangedAdapter;

        /// <summary>
        /// Per-device settings record whose only field is the cheat flag that enables every
        /// character; Clone is a member copy, which copies the single bool in full.
        /// </summary>
        private class LocalStorage : IAsyncStorage2Member
        {
            [YuzuMember]
            public bool IsAllCharactersCheatEnable;

            void IAsyncStorage2Member.OnChanged()
            {
            }

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                return (LocalStorage)MemberwiseClone();
            }
        }

        public CharacterEnvironment()
        {
            // The adapter turns local-storage changes of LocalStorage into callbacks, so toggling
            // the cheat notifies character-enabled subscribers.
            settingsChangedAdapter = new LegacySubscriptionHelperAdapter(
                LocalUnsafeStorage.Instance.CreateSubscriptionHelperForType<LocalStorage>(
                    nameof(CharacterEnvironment),
                    50
                )
            );
        }

        bool ICharacterEnvironment.TryGetCharacterTransform(string characterId, int environmentId, out CharacterTransform transform)
        {
            transform = default;

            var questCutscenes = QuestManager.Instance.GetWatchedInReversOrderCutscenes();

            // The first entry in the returned sequence that belongs to environmentId and holds a
            // transform for the character wins. Within one entry, the appearance-cutscene
            // transform is checked before the post-cutscene transform.
            foreach (var (cutscene, questType) in questCutscenes)
            {
                // A quest type without a world path counts as belonging to the main world path
                // given here.
                if (WorldManagerExtension.CalcIdForWorldPath(questType.WorldPath ?? "Group_World/Master/MapMainWorld") == environmentId)
                {
                    if (questType.AppearanceCutscenePath == cutscene && questType.CharacterIdToCharacterTransformAfterAppearanceCutsceneMap.TryGetValue(characterId, out QuestType.CharacterTransform questTransformAfterAppearanceCutscene))
                    {
                        transform = new CharacterTransform(questTransformAfterAppearanceCutscene.Position, questTransformAfterAppearanceCutscene.Rotation);
                        return true;
                    }

                    if (questType.CutscenePath == cutscene && questType.CharacterIdToCharacterTransformAfterCutsceneMap.TryGetValue(characterId, out QuestType.CharacterTransform questTransform))
                    {
                        transform = new CharacterTransform(questTransform.Position, questTransform.Rotation);
                        return true;
                    }
                }
            }

            // With no match, transform keeps its default value.
            return false;
        }

        bool ICharacterEnvironment.IsCharacterEnabled(string characterId)
        {
            var isAllCharactersCheatEnable =
                LocalUnsafeStorage.Instance.Get<LocalStorage>().IsAllCharactersCheatEnable;
            // The cheat flag short-circuits the quest check and enables every character.
            return isAllCharactersCheatEnable || QuestManager.Instance.IsCharacterEnabled(characterId);
        }

        int ICharacterEnvironment.GetEnvironmentId()
        {
            return WorldManager.Instance.GetWorldId();
        }

        /// <summary>
        /// The same delegate is registered with both sources, so unsubscribe with that same
        /// instance to remove it from both.
        /// </summary>
        void ICharacterEnvironment.SubscribeOnCharacterEnabled(Action onChange)
        {
            settingsChangedAdapter.Subscribe(onChange);
            QuestManager.Instance.Subscribe(onChange);
        }

        void ICharacterEnvironment.UnsubscribeOnCharacterEnabled(Action onChange)
        {
            settingsChangedAdapter.Unsubscribe(onChange);
            QuestManager.Instance.Unsubscribe(onChange);
        }

        bool ICharacterEnvironment.IsCharacterOutOfView(Widget character)
        {
            var worldToView = WorldManager.Instance.Camera.CalcGlobalToLocalTransform();
            var characterTransform = character.LocalToWorldTransform;

            var newAnchorPos = Vector2.Zero * characterTransform * worldToView;
            var newSize = character.Size * characterTransform * worldToView;

            var viewArea = WorldManager.Instance.Camera.FrustumSize;

            var viewRect = new Rectangle(-viewArea.X / 2, -viewArea.Y / 2, viewArea.X / 2, viewArea.Y / 2);
            var characterRect = new Rectangle(newAnchorPos, newSize);

            // An empty intersection between the view rectangle and the character rectangle counts
            // as out of view.
            var intersection = Rectangle.Intersect(viewRect, characterRect);

            return intersection == Rectangle.Empty;
        }
    }
}
