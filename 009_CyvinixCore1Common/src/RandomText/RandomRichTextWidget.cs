/*
 * Rich text that displays one randomly chosen '|'-separated variant of its text.
 */
using Lime;

namespace Cyvinix.Core1.Common.src.RandomText
{
	[TangerineRegisterNode]
    [TangerineMenuPath("Custom/Text/")]
    public class RandomRichTextWidget : RichText
    {
        private readonly RandomTextHelper randomTextHelper;

        public RandomRichTextWidget()
        {
            randomTextHelper = new RandomTextHelper();
            TextProcessor += randomTextHelper.ProcessText;
        }
    }
}
