/*
 * Publishes a speech bubble for the owning node and tells callers where that bubble may be
 * anchored. A FillStateHelper is started when the owner enters the game and stopped when it
 * leaves. It is told of model changes after animation and on Stop, and calls back into
 * OnFillState, which hands BubblesManager either the current text and sprite or an empty replica.
 * GetBubbleAnchorPoint picks an anchor child by id, falls back to the owner widget, and returns
 * that point expressed in the space of each ancestor it walks through.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.SpeechSystem;
using System;
using System.Collections.Generic;
using Yuzu;

namespace Robot.Layer3.Common.World.Bubbles
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip(
        "[Art]\n" +
        "Компонент необходим для заполнения баблов над персонажами и их настройкой.\n\n" +
        "The component is needed to fill the bubbles over the characters and their settings."
        )]
    public class BubbleComponent :
        CitronComponent<BubbleComponent>,
        IBubbleProvider
    {
        private FillStateHelper fillStateHelper;
        private string replicaText;
        private ITexture replicaSprite;
        private bool bubbleSnappable;

        public BubbleComponent()
        {
            // OnFillState is the callback the helper invokes whenever it refills the bubble.
            fillStateHelper = new FillStateHelper(false, true, false, OnFillState);
        }

        #region IBubbleProvider interface

        /// <summary>
        /// Returns null when there is no owner, when the owner's tree is not rooted at
        /// requiredTopmostParent, or when no ancestor was collected; otherwise it returns one entry
        /// per ancestor walked.
        /// </summary>
        List<(WeakReference<Widget> Character, Vector2 Position)> IBubbleProvider.GetBubbleAnchorPoint(Anchor anchor, Widget requiredTopmostParent)
        {
            if (Owner == null)
            {
                return null;
            }

            if (requiredTopmostParent != Owner.AsWidget?.FindTopmostParentWidget())
            {
                return null;
            }

            // TopRight and any other anchor value use TopRightAnchorId; an empty id, a missing
            // node or a non-widget node yields null here.
            Widget selectedWidget = anchor switch
            {
                Anchor.TopLeft => Owner.Nodes.TryFind(TopLeftAnchorId)?.AsWidget,
                Anchor.MiddleLeft => Owner.Nodes.TryFind(MiddleLeftAnchorId)?.AsWidget,
                Anchor.MiddleRight => Owner.Nodes.TryFind(MiddleRightAnchorId)?.AsWidget,
                _ => Owner.Nodes.TryFind(TopRightAnchorId)?.AsWidget
            };

            Vector2 pivot;
            // Without a usable anchor child, the owner widget itself is used with the East pivot.
            if (selectedWidget == null)
            {
                selectedWidget = Owner.AsWidget;
                pivot = Vector2.East;
            }
            else
            {
                pivot = selectedWidget.Pivot;
            }

            // Owner.AsWidget is null when the owner is not a widget, so the fallback can still
            // leave nothing to anchor to.
            if (selectedWidget == null)
            {
                return null;
            }

            var selectedWidget2 = selectedWidget;
            var widgetParents = new List<(WeakReference<Widget> widget, Vector2 position)>();
            // Climbs one parent per step while the current node still belongs to
            // requiredTopmostParent's tree, and stops when there is no further parent.
            while (selectedWidget2.FindTopmostParentWidget() == requiredTopmostParent)
            {
                selectedWidget2 = selectedWidget2.ParentWidget;

                if (selectedWidget2 == null)
                {
                    break;
                }

                var toParentTransform = selectedWidget.CalcTransitionToSpaceOf(selectedWidget2);
                // Pivot is a fraction of the size, so pivot (0.5, 0) on a 200x100 widget gives the
                // local offset (100, 0), which is then mapped into the ancestor's space.
                var toParentPivot = toParentTransform.TransformVector(pivot * selectedWidget.Size);
                widgetParents.Add((new WeakReference<Widget>(selectedWidget2), toParentPivot));
            }

            if (widgetParents.Count > 0)
            {
                return widgetParents;
            }

            return null;
        }

        #endregion IBubbleProvider interface

        #region Common actions

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            // A null owner fails this test and stops the helper as well.
            if (Owner?.IsInGame() == true)
            {
                fillStateHelper.Start();
            }
            else
            {
                fillStateHelper.Stop();
            }
        }

        public bool IsSnappable() => BubbleSnappable;

        #endregion Common actions

        #region TangerineLifeCycle

        protected override void OnAnimated()
        {
            base.OnAnimated();

            // Any animated property change marks the model dirty so the helper can refill the
            // bubble.
            fillStateHelper.ModelChanged();
        }

        private void OnFillState(bool animated)
        {
            // When the owner is out of the game, an empty description replaces this component's
            // replica instead of stale text.
            BubblesManager.Instance.SetReplica(
                this,
                Owner?.IsInGame() == true
                    ? new ReplicaDescription(ReplicaText, ReplicaSprite)
                    : ReplicaDescription.BuildEmpty());
        }

        protected override void Stop(Node owner)
        {
            base.Stop(owner);

            // Notifying after Stop lets the helper push the final state, which is empty once the
            // owner is no longer in the game.
            fillStateHelper.ModelChanged();
        }

        #endregion TangerineLifeCycle

        #region Common callbacks

        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListNodeIds))]
        [TangerineStaticProperty]
        public string TopLeftAnchorId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListNodeIds))]
        [TangerineStaticProperty]
        public string TopRightAnchorId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListNodeIds))]
        [TangerineStaticProperty]
        public string MiddleLeftAnchorId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListNodeIds))]
        [TangerineStaticProperty]
        public string MiddleRightAnchorId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public bool BubbleSnappable {
            get => bubbleSnappable;
            [Obsolete("Yuzu Only")]
            set {
                SetAnimatedField(ref bubbleSnappable, ref value);
            }
        }

        [YuzuMember]
        public string ReplicaText {
            get => replicaText;
            [Obsolete("Yuzu Only")]
            set {
                SetAnimatedField(ref replicaText, ref value);
            }
        }

        [YuzuMember]
        public ITexture ReplicaSprite {
            get => replicaSprite;
            [Obsolete("Yuzu Only")]
            set {
                SetAnimatedField(ref replicaSprite, ref value);
            }
        }

        #endregion Common callbacks

        #region Tangerine callbacks

        /// <summary>
        /// Feeds the anchor drop-downs: a blank first entry meaning no anchor, then the id of each
        /// direct child that is a widget, or only the blank entry when there is no owner.
        /// </summary>
        public IEnumerable<(string, object)> TangerineListNodeIds()
        {
            yield return ("", "");
            if (Owner is null)
            {
                yield break;
            }
            foreach (Node node in Owner.Nodes)
            {
                if (node.AsWidget is null)
                {
                    continue;
                }
                yield return (node.Id, node.Id);
            }
        }
        #endregion Tangerine callbacks
    }
}
