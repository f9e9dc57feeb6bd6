/*
 * Runs the animation selected in the RunAnimationComponent base when the owner enters the game.
 * With the default OncePerLife setting, isAnimated records that a run has happened and is never
 * reset, so later re-entries of the owner do nothing. With Always, the animation runs on every
 * entry into the game.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Components;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Components
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Animation/")]
    [TangerineTooltip("[Art]\nНужен для запуска конкретного маркера в конкретной анимации.\n\nNeeded to trigger a specific marker in a specific animation.")]
    public class AnimateOnAppearedComponent : RunAnimationComponent<AnimateOnAppearedComponent>
    {
        private bool isAnimated = false;

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            if ((Owner != null) && Owner.IsInGame()) {
                // For example, an owner removed from the game and added back runs the animation
                // again only under Always.
                if (isAnimated && AcceptanceType == AcceptanceTypeEnum.OncePerLife)
                {
                    return;
                }

                isAnimated = true;
                RunSelectedAnimation();
            }
        }
        
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Тип запуска:\nAlways – всегда при появлении;\nOncePerLife – один раз.\n\nAnimate type:\nAlways – always at the appearance;\nOncePerLife – once.")]
        public AcceptanceTypeEnum AcceptanceType { get; 
            [System.Obsolete("Yuzu Only")]
            set; } = AcceptanceTypeEnum.OncePerLife;
        
        #region Utils

        public enum AcceptanceTypeEnum
        {
            Always,
            OncePerLife
        }

        #endregion
    }
}
