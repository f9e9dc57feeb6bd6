using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Match3.Game
{
	/// <summary>
	/// Dresses a goal's widget in the look of its goal type.
	/// </summary>
	public interface ISkinner
	{
		void ApplySkinTo(Node skinnedNode, IContextSeeker contextSeeker);
	}
}
