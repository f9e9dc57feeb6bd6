/*
 * Holds a grid position, an intercellular mechanic and its IntercellularExtra data as one mutable
 * record, with a Deconstruct method so the three can be unpacked positionally in one assignment or
 * foreach.
 */
using Lime;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public class IntercellularDescription
	{
		public IntVector2 Position;

		public IIntercellular Intercellular;

		public IntercellularExtra ExtraData;

		public IntercellularDescription(IntVector2 position, IIntercellular intercellular, IntercellularExtra extraData)
		{
			Position = position;
			Intercellular = intercellular;
			ExtraData = extraData;
		}

		public void Deconstruct(out IntVector2 position, out IIntercellular intercellular, out IntercellularExtra extraData)
		{
			position = Position;
			intercellular = Intercellular;
			extraData = ExtraData;
		}
	}
}
