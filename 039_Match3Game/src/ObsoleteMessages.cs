/*
 * Constant message text, usable as an Obsolete attribute argument.
 */
using System;

namespace Match3.Game
{
	internal static class ObsoleteMessages
	{
		public const string CellBlocker = "Enum 'CellBlocker' is legacy. Use 'Reserved' for new mechanics.";
	}
}
