/*
 * Writes the platform build number into each text acceptor found through a relative
 * "VersionNumber" reference while the owning node is in game. Owner changes drive the fill-state
 * helper: it is started when the owner is in game and stopped otherwise, and FillState pushes the
 * current value. The reference property is locked against external edits.
 */
using System;
using Lime;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Yuzu;
using Cyvinix.Core2.Common.PlatformInfo;

namespace CyvaNex.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("System/")]
    [TangerineTooltip("Передает значение текущего номера билда в TextAcceptor.\n\nPass the current build number value to the TextAcceptor.")]
    public partial class BuildNumberToTextAcceptorComponent : CitronComponent<BuildNumberToTextAcceptorComponent>,
     IPropertyLocker
    {
        private FillStateHelper fillStateHelper;

        private readonly LimeReferenceHelper<ITextAcceptor>
            textAcceptorReferenceHelper;

        public BuildNumberToTextAcceptorComponent()
        {
            // Looks up text acceptors on a descendant named VersionNumber; the include-components
            // flag differs from the version component's reference.
            textAcceptorReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "VersionNumber",
                ReferenceTargetPathTypeEnum.Relative, false, true, null, null, null, null);
            CtorPartial();
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // A null owner or one outside the game stops the helper, so nothing is written while
            // editing or detached.
            if(Owner != null && IsInGamePattern.IsInGame(Owner))
            {
                fillStateHelper.Start(null);
            }
            else
            {
                fillStateHelper.Stop();
            }
        }

        /// <summary>
        /// Reads the build number on each call and assigns the same text to every referenced
        /// acceptor; with no acceptors found nothing changes.
        /// </summary>
        private void FillState(bool animated)
        {
            var text = PlatformInfoManager.Instance.BuildNumber;
            
            foreach(var instance in textAcceptorReferenceHelper.EnumerateReferencedInstances())
            {
                instance.Text = text;
            }
        }

        /// <summary>
        ///     Ссылка на ITextAcceptor.
        ///
        ///     A reference to a ITextAcceptor.
        /// </summary>
        [YuzuMember]
        [System.Obsolete("Yuzu Only")]
        [TangerineTooltip("Ссылка на ITextAcceptor.\n\nA reference to a ITextAcceptor.")]
        public LimeReferenceHelper<ITextAcceptor> TextAcceptorReference
        {
            get => textAcceptorReferenceHelper;
            // The setter syncs the given value into the existing helper instead of replacing it,
            // so the readonly field stays the instance built in the constructor with this
            // component as owner.
            set => textAcceptorReferenceHelper.SyncSetWith(value);
        }

        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            // Only external edits of TextAcceptorReference are locked; internal edits and every
            // other property stay editable.
            return isExternal && propertyName == "TextAcceptorReference";
        }
    }
}
