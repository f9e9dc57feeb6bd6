/*
 * Holds timing values for a tutorial step identified by Id, filled by Yuzu on deserialization. The
 * setters are marked obsolete, so writes outside Yuzu raise a compiler warning, and Slowdown
 * defaults to 1 when the data omits it.
 */
using System;
using Yuzu;

namespace Match3.Game.Tutorial
{
	public class Match3TutorialTiming
	{
		private string id;
		[YuzuMember]
		public string Id {
			get { return id; }
			[Obsolete("Yuzu Only")]
			set { id = value; }
		}
		private float secondsIn;
		[YuzuMember]
		public float SecondsIn {
			get { return secondsIn; }
			[Obsolete("Yuzu Only")]
			set { secondsIn = value; }
		}
		private float duration;
		[YuzuMember]
		public float Duration {
			get { return duration; }
			[Obsolete("Yuzu Only")]
			set { duration = value; }
		}
		private float secondsOut;
		[YuzuMember]
		public float SecondsOut {
			get { return secondsOut; }
			[Obsolete("Yuzu Only")]
			set { secondsOut = value; }
		}
		private float slowdown = 1f;
		[YuzuMember]
		public float Slowdown {
			get { return slowdown; }
			[Obsolete("Yuzu Only")]
			set { slowdown = value; }
		}
	}
}
