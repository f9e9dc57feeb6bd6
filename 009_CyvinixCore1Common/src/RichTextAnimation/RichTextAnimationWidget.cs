/*
 * Rich text widget with a typewriter effect. Each update reveals characters at TypingSpeed per
 * second by raising MaxDisplayCharacters until the whole display text is shown. The Text setter
 * restarts the effect on any change. A one-shot Finished event reaches subscribers through
 * SubscribeOrInvoke when typing completes, is skipped or is restarted.
 */
using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.RichTextAnimation
{
	[TangerineRegisterNode]
    [TangerineMenuPath("Custom/Text/")]
    public class RichTextAnimationWidget : RichText, IUpdatableNode
    {
        private int textLength;
        private float accumulatedTime;
        private int typingSpeed = 50;
        /// <summary>
        /// Starts true so SubscribeOrInvoke calls back at once before any text has animated.
        /// </summary>
        public bool IsFinished { get; protected set; } = true;
        public bool IsAnimationActive { get; protected set; }

        [YuzuMember]
        [TangerineKeyframeColor(12)] 
        public override string Text
        {
            get => base.Text;
            set
            {
                // Only a changed value restarts the animation, so reassigning the same text does
                // not retype it.
                if (base.Text != value)
                {
                    base.Text = value;
                    RestartAnimation();
                }
            }
        }

        [YuzuMember]
        public int TypingSpeed
        {
            get => typingSpeed;
            [Obsolete("Yuzu Only")]
            set => typingSpeed = value;
        }

        /// <summary>
        /// One-shot: cleared after each invocation, so every subscriber is called at most once.
        /// </summary>
        private event Action Finished;

        public RichTextAnimationWidget()
        {
            // The UpdatableNodeBehavior component pairs with IUpdatableNode to deliver the
            // OnUpdate calls.
            Components.Add(new UpdatableNodeBehavior());
        }
        
        public void SkipAnimation()
        {
            MaxDisplayCharacters = textLength;
            IsAnimationActive = false;
            if (!IsFinished)
            {
                IsFinished = true;
                Finished?.Invoke();
                Finished = null;
            }
        }

        public virtual void OnUpdate(float delta)
        {
            if (MaxDisplayCharacters < textLength)
            {
                accumulatedTime += delta;
                // Characters shown = accumulated time × TypingSpeed, truncated and capped at the
                // length; for example, at 50 per second, 0.1 s shows 5 characters.
                MaxDisplayCharacters = Math.Min(textLength, (int) (accumulatedTime / (1f / TypingSpeed)));
            }
            if (MaxDisplayCharacters >= textLength)
            {
                IsAnimationActive = false;
                if (!IsFinished)
                {
                    IsFinished = true;
                    Finished?.Invoke();
                    Finished = null;
                }
            }
        }

        public void SubscribeOrInvoke(Action onChanged)
        {
            if (IsFinished)
            {
                onChanged();
                return;
            }
            Finished += onChanged;
        }

        public void Unsubscribe(Action onChanged)
        {
            Finished -= onChanged;
        }

        /// <summary>
        /// Pending Finished subscribers of the previous text are fired and dropped here. Null text
        /// leaves the previous animation state untouched.
        /// </summary>
        private void RestartAnimation()
        {
            if (Text != null)
            {
                IsAnimationActive = true;
                textLength = DisplayText.Length;
                accumulatedTime = 0f;
                MaxDisplayCharacters = 0;
                IsFinished = false;
                Finished?.Invoke();
                Finished = null;
            }
        }
    }
}
