using System.Runtime.CompilerServices;
using Lime;
using static Match3.Game.Scoremeter;

namespace Robot.Layer3.Common.Match3Game
{
	/// <summary>
	/// Frame that serves as its own scoremeter target, with the score fixed at construction. IsMe
	/// is always false, and each instance gets its own AttachmentId object.
	/// </summary>
	public class Match3DummyFakeScoremeterTarget : Frame, ITarget
	{
		public Widget Widget => this;

		public object AttachmentId
		{
			get;
		} = new object();

		public int Score
		{
			get;
		}

		public bool IsMe => false;

		public bool IsTopTarget
		{
			get;
			set;
		}

		public Match3DummyFakeScoremeterTarget(int score)
		{
			Score = score;
		}
	}
}
