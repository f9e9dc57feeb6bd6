/*
 * Rich text with the typing animation that shows one randomly chosen '|'-separated variant of its
 * text.
 */
using Cyvinix.Core1.Common.RichTextAnimation;
using Lime;

namespace Cyvinix.Core1.Common.src.RandomText
{
	[TangerineRegisterNode]
    [TangerineMenuPath("Custom/Text/")]
    public class RandomRichTextAnimationWidget : RichTextAnimationWidget
    {
        private readonly RandomTextHelper randomTextHelper;

        public RandomRichTextAnimationWidget()
        {
            randomTextHelper = new RandomTextHelper();
            TextProcessor += randomTextHelper.ProcessText;
        }
    }
}
