/*
 * A scene component that takes a failed file request and shows its required space. Each time it
 * fills, it writes the request's SpaceRequiredBytes into every INumberAcceptor reached through its
 * Lime reference. ExtendedStorageManager passes the request in through ProvideFileRequest, which
 * asks the fill helper to refresh. The helper runs only while the owner is in game.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.StorageManagement;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.StorageManagement
{
    [TangerineRegisterComponent, TangerineMenuPath("Storage/"), TangerineTooltip("Принимает IFileRequest и отображает данные из него\nReceives an IFileRequest and displays data from it")]
    public partial class StorageOccupationComponent : CyvinixComponent<StorageOccupationComponent>, IPropertyLocker
    {
        private FillStateHelper fillStateHelper;
        private StorageManager.IFileRequest request;
        private readonly LimeReferenceHelper<INumberAcceptor> requiredSpaceReferenceHelper;


        public StorageOccupationComponent()
        {
            // The reference is resolved among this component's descendants.
            requiredSpaceReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "", ReferenceTargetPathTypeEnum.Descendants, false, true, "", null, null, null);
            CtorPartial();
        }

        public void ProvideFileRequest(StorageManager.IFileRequest newRequest)
        {
            request = newRequest;

            // A new request triggers a refresh, so acceptors pick up its size without waiting for
            // another model change.
            fillStateHelper.ModelChanged(null, false);
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            // Leaving the game stops filling, and re-entering the game starts it again.
            if (Owner?.IsInGame() == true)
                fillStateHelper.Start();
            else
                fillStateHelper.Stop();
        }

        private void OnFillStateInner(bool animated)
        {
            foreach (var acceptorInstance in requiredSpaceReferenceHelper.EnumerateReferencedInstances())
                acceptorInstance.Number = request?.SpaceRequiredBytes ?? 0;
        }


        [YuzuMember, Obsolete("Yuzu Only"), TangerineTooltip("Lime-ссылка на NumberAcceptor, в который присваивать количество требуемого места в байтах\nLime reference to NumberAcceptor, into which to assign the amount of space required in bytes")]
        public LimeReferenceHelper<INumberAcceptor> RequiredSpaceReference
        {
            get { return requiredSpaceReferenceHelper; }
            // The deserialized value is synced into the existing helper instead of replacing it,
            // so the readonly helper stays bound to this component.
            set { requiredSpaceReferenceHelper.SyncSetWith(value); }
        }


        /// <summary>
        /// Only RequiredSpaceReference is locked, and only against external edits. Internal edits
        /// and all other properties stay editable.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
                return false;

            if (propertyName == nameof(RequiredSpaceReference))
                return true;

            return false;
        }
    }
}
