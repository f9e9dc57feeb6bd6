/*
 * Represents a room in the isometric world. While in game it is registered in RoomsManager under
 * its Id, and RoomsManager pushes availability into FillState. FillState plays the matching marker
 * of the "Mode" animation and enables or disables every hosted item target. Items added through
 * IItemHost take the current state, and removed ones are switched back on. The serialized mode
 * properties forward to SelectAnimationsHelper, and Size and Pivot are locked against external
 * edits.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.IsometricSorting;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer2.Common;
using Robot.Layer3.Common.World.Items;
using System;
using System.Collections.Generic;
using Yuzu;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions;

namespace Robot.Layer3.Common.World.Rooms
{
    [TangerineRegisterNode(CanBeRoot = true)]
    [TangerineMenuPath("Custom/Robot/")]
    public class RoomWidget : CitronBaseFrame, IItemHost, IPropertyLocker
    {
        /// <summary>
        /// Stored inside selectModeAnimationsHelper, so this must not run before the constructor
        /// creates that helper.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
        [Obsolete("Yuzu Only")]
        public string ModeAnimationId
        {
            get => selectModeAnimationsHelper.DisplayAnimationId;
            set => selectModeAnimationsHelper.DisplayAnimationId = value;
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        [Obsolete("Yuzu Only")]
        public string ModeAvailableMarkerId
        {
            get => selectModeAnimationsHelper.GetMarkerId(RoomAvailability.Available);
            set => selectModeAnimationsHelper.SetMarkerId(RoomAvailability.Available, value);
        }

        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
        [Obsolete("Yuzu Only")]
        public string ModeUnavailableMarkerId
        {
            get => selectModeAnimationsHelper.GetMarkerId(RoomAvailability.Unavailable);
            set => selectModeAnimationsHelper.SetMarkerId(RoomAvailability.Unavailable, value);
        }
        public string ModeRuntimeAnimationId => selectModeAnimationsHelper.AnimationId;

        private List<IItemTarget> items;
        /// <summary>
        /// Null until the first FillState and reset to null when the widget leaves the game. The
        /// first fill after that is therefore applied without animation.
        /// </summary>
        private RoomAvailability? availability;

        private readonly SelectAnimationsHelper<RoomAvailability> selectModeAnimationsHelper;

        public RoomWidget()
        {
            Layer = RenderLayers.World;
            RenderChainBuilder = new IsometricHostRenderChainBuilder(this);
            // Maps Available and Unavailable to the "Available" and "Unavailable" markers of the
            // "Mode" animation.
            selectModeAnimationsHelper = new SelectAnimationsHelper<RoomAvailability>(this, "Mode", (RoomAvailability.Available, "Available"), (RoomAvailability.Unavailable, "Unavailable"));
            // Creates the items list that FillState and IItemHost.Add rely on.
            CtorPartial();
        }

        protected override void OnInGameChanged()
        {
            base.OnInGameChanged();
            if (this.IsInGame())
            {
                RoomsManager.Instance.Register(Id, this);
            }
            else
            {
                RoomsManager.Instance.Unregister(Id, this);
                availability = null;
            }
        }

        public void FillState(RoomAvailability newAvailability)
        {
            void SetEnable(bool isEnabled)
            {
                foreach (var item in items)
                {
                    item.IsEnabled = isEnabled;
                }
            }

            // Only a change from a known state may animate. For example, going from null to
            // Available gives animated = false, so the marker is applied at once.
            var animated = availability != null;
            // A null availability never equals a value, so the first fill always updates. Going
            // from Available to Available changes nothing: no animation runs and items are left as
            // they are.
            var somethingUpdated = !availability.Equals(newAvailability);
            availability = newAvailability;
            if (somethingUpdated)
            {
                switch (availability)
                {
                    case RoomAvailability.Unavailable:
                        // If the helper reports the Available marker as not advanced, the switch
                        // is forced to be non-animated.
                        if (selectModeAnimationsHelper.IsMarkerAdvanced(RoomAvailability.Available) == false)
                        {
                            animated = false;
                        }
                        // Passes 0 when animated and 1 otherwise.
                        selectModeAnimationsHelper.TryRunAnimation(RoomAvailability.Unavailable, StartMode.Always, animated ? 0 : 1);
                        SetEnable(false);
                        break;
                    case RoomAvailability.Available:
                        if (selectModeAnimationsHelper.IsMarkerAdvanced(RoomAvailability.Unavailable) == false)
                        {
                            animated = false;
                        }
                        selectModeAnimationsHelper.TryRunAnimation(RoomAvailability.Available, StartMode.Always, animated ? 0 : 1);
                        SetEnable(true);
                        break;
                    default:
                        // Reachable only with an enum value outside the two handled ones.
                        throw new InvalidOperationException($"Unknown availability: {availability}");
                }
            }
        }

        void IItemHost.Add(IItemTarget itemTarget)
        {
            items.Add(itemTarget);
            // While availability is null, before the first fill, new items start disabled.
            itemTarget.IsEnabled = availability==RoomAvailability.Available;
        }

        void IItemHost.Remove(IItemTarget itemTarget)
        {
            items.Remove(itemTarget);
            // A removed item is re-enabled whatever the room's state.
            itemTarget.IsEnabled = true;
        }

        public IEnumerable<(string id, object value)> TangerineListAnimationIds()
        {
            return selectModeAnimationsHelper.TangerineListAnimationIds();
        }

        public IEnumerable<(string id, object value)> TangerineListMarkerIds()
        {
            return selectModeAnimationsHelper.TangerineListMarkerIds();
        }
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // Only external edits are locked, and for those only Size and Pivot.
            if (!isExternal) return false;
            switch (propertyName)
            {
                case nameof(Size):
                case nameof(Pivot):
                    return true;
                default:
                    return false;
            }
        }
        private void CtorPartial()
        {
            items = new List<IItemTarget>();
        }
    }
}
