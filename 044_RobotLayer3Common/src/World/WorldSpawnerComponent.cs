/*
 * Adds the world fragment to the current activity while the component is enabled and its owner is
 * in game, and returns it to WorldManager otherwise. Changes to the owner's in-game state and
 * animation of Enabled both call ModelChanged, which runs FillState to reconcile.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.World;
using System;
using Cyvinix.Core2.Common.GameSystem;
using Yuzu;

namespace Robot.Layer3.Common.World
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip("[Art]\n" +
                      "Компонент необходим для создания мира в активити.\n\n" +
                      "The component is required to create the world in the activity.")]
    public class WorldSpawnerComponent : CitronComponent<WorldSpawnerComponent>
    {
        private readonly FillStateHelper fillStateHelper;
        /// <summary>
        /// Non-null exactly while this component holds WorldManager's fragment lock.
        /// </summary>
        private Fragment fragmentWorld;

        [YuzuMember]
        public bool Enabled
        {
            get => enabled;

#pragma warning disable CS0618
            [Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref enabled, value);
#pragma warning restore CS0618
        }

        private bool enabled = true;

        public WorldSpawnerComponent()
        {
            // Starts by itself and consumes changes at once.
            // FillState decides add or remove from the current model each time.
            fillStateHelper = new FillStateHelper(true, true, false, FillState);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            fillStateHelper.ModelChanged();
        }

        protected override void OnAnimated()
        {
            base.OnAnimated();
            fillStateHelper.ModelChanged();
        }

        private void FillState(bool animated)
        {
            // Both conditions are needed. A disabled component, or one whose owner is missing or
            // not in game, releases the world.
            var addFragment = Enabled && (Owner?.IsInGame(false) == true);
            if (addFragment)
            {
                if (fragmentWorld == null)
                {
                    var activity = ActivityManager.Instance?.GetActivity();
                    if (activity == null)
                    {
                        // With no activity, nothing is locked, so the next model change tries
                        // again.
                        return;
                    }

                    // Locks before adding. Two spawners active at once would make the second
                    // LockFragmentWorld throw.
                    fragmentWorld = WorldManager.Instance.LockFragmentWorld();
                    // Added as dependent on the owner node.
                    activity.AddFragment(fragmentWorld, Activity.AddMode.Normal, Fragment.BehaviourType.Dependent,
                        this.Owner);
                }
            }
            else
            {
                if (fragmentWorld != null)
                {
                    // The field is cleared first. UnlockFragmentWorld then removes the fragment
                    // from its activity.
                    fragmentWorld = null;
                    WorldManager.Instance.UnlockFragmentWorld();
                }
            }
        }
    }
}
