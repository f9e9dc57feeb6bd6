/*
 * Ties a node to a room: while its owner is in game, it holds a lock in RoomsManager that forces
 * the room named by RoomId to be Available or Unavailable. OnFillState is the callback handed to
 * fillStateHelper, and Stop and OnAnimated ask that helper to refill. Each refill first releases
 * any lock that no longer matches the current type or game state, then relocks the matching one.
 * RoomsManager reads both lock sets when it decides a room's availability.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.IsometricSorting;

namespace Robot.Layer3.Common.World.Rooms
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip(
@"[Art]
Компонент необходим для разблокировки комнат.

The component is required to unlock rooms.")]
    public class RoomAvailabilityComponent : CitronComponent<RoomAvailabilityComponent>
    {
        /// <summary>
        /// None keeps neither lock, so the room's state comes from other locks or RoomsManager's
        /// data provider.
        /// </summary>
        public enum AvailabilityType
        {
            None,
            Unavailable,
            Available
        }
        [YuzuMember]
        public string RoomId
        {
            get => roomId;
            [Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref roomId, ref value);
        }
        [YuzuMember]
        public AvailabilityType RoomAvailabilityType
        {
            get => roomAvailabilityType;
            [Obsolete("Yuzu Only")]
            set => SetAnimatedField(ref roomAvailabilityType, ref value);
        }
        /// <summary>
        /// Set only while the type is Available and the owner is in game, and null otherwise. The
        /// unavailable lock below follows the same rule for Unavailable.
        /// </summary>
        private LockHelper.IContextualLock<string, string> availableLockInstance;
        private LockHelper.IContextualLock<string, string> unavailableLockInstance;
        private readonly FillStateHelper fillStateHelper;

        private string roomId;
        private AvailabilityType roomAvailabilityType;

        public RoomAvailabilityComponent()
        {
            fillStateHelper = new FillStateHelper(true, true, false, OnFillState);
        }

        /// <summary>
        /// Refills after the base stop so OnFillState can drop locks once the owner is no longer in
        /// game.
        /// </summary>
        protected override void Stop(Node owner)
        {
            base.Stop(owner);
            fillStateHelper.ModelChanged(null);
        }
        /// <summary>
        /// The animated setters change RoomId or the type, so the locks are refilled to follow the
        /// new values.
        /// </summary>
        protected override void OnAnimated()
        {
            base.OnAnimated();
            fillStateHelper.ModelChanged(null);
        }

        private void OnFillState(bool animated)
        {
            var owner = Owner;
            var inGame = owner?.IsInGame() ?? false;
            // Releases happen before any relock. For example, switching from Unavailable to
            // Available frees the unavailable lock first, otherwise RoomsManager would still pick
            // Unavailable.
            if (roomAvailabilityType != AvailabilityType.Unavailable || !inGame)
            {
                unavailableLockInstance?.Free();
                unavailableLockInstance = null;
            }
            if (roomAvailabilityType != AvailabilityType.Available || !inGame)
            {
                availableLockInstance?.Free();
                availableLockInstance = null;
            }
            if (!inGame) return;

            switch (RoomAvailabilityType)
            {
                case AvailabilityType.Unavailable:
                    // Passes the current roomId as both context and key, and the field by ref so
                    // the helper can store or replace the held lock.
                    RoomsManager.Instance.RoomsUnavailableLocks.TryRelockByContext(() => roomId, roomId, ref unavailableLockInstance);
                    break;
                case AvailabilityType.Available:
                    RoomsManager.Instance.RoomsAvailableLocks.TryRelockByContext(() => roomId, roomId, ref availableLockInstance);
                    break;
            }
        }
    }
}
