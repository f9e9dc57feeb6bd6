using System;

namespace Cyvinix.Core1.Common.Utils
{
	public static class SelectAnimationsHelper
	{
		/// <summary>
		/// For helpers that only pick an animation and have no marker kinds of their own.
		/// </summary>
		public enum VoidMarkers
		{
		}
	}
}
