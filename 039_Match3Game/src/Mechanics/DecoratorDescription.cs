/*
 * Bundles a grid position, a decorator mechanic and its cell extra data into one mutable record;
 * Deconstruct lets callers unpack all three positionally in one step.
 */
using Lime;
using Match3.Game.Common.Extra;

namespace Match3.Game.Mechanics
{
	public class DecoratorDescription
	{
		public IntVector2 Position;

		public IMechanic Decorator;

		public ICellExtraData ExtraData;

		public DecoratorDescription(IntVector2 position, IMechanic decorator, ICellExtraData extraData)
		{
			Position = position;
			Decorator = decorator;
			ExtraData = extraData;
		}

		public void Deconstruct(out IntVector2 position, out IMechanic decorator, out ICellExtraData extraData)
		{
			position = Position;
			decorator = Decorator;
			extraData = ExtraData;
		}
	}
}
