/*
 * Text processor that picks one random '|'-separated variant and reuses that pick until the source
 * text changes.
 */
using Lime;

namespace Cyvinix.Core1.Common.src.RandomText
{
	public class RandomTextHelper
	{
		private string targetText = "";
		private string randomText;

		public void ProcessText(ref string text, Widget widget)
		{
			// The random pick is redone only when the source differs. For example, "Hi|Hello"
			// keeps showing the same word each frame until the text is replaced; null gives "".
			if (randomText != text)
			{
				randomText = text;
				targetText = randomText != null ? Mathf.RandomItem(randomText.Split('|')) : "";
			}
			text = targetText;
		}
	}
}
