/*
 * Cell extra that stores only a decorator kind string under the fixed id "SpawnerDecorator". It
 * needs no checks after deserialization, so its validation hook is empty, and only DecoratorKind
 * is marked for Yuzu serialization.
 */
using System;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	[TangerineIgnore]
	public class SpawnerDecoratorExtra : ICellExtraData
	{
		public const string DefaultExtraId = "SpawnerDecorator";

		private string decoratorKind;
		private string extraId;

		public SpawnerDecoratorExtra()
			: this(string.Empty) { }

		public SpawnerDecoratorExtra(string decoratorKind)
		{
			ExtraId = DefaultExtraId;
			DecoratorKind = decoratorKind;
		}

		void ICellExtraData.OnValidateAfterDeserialization() { }

		#region Yuzu Only

#pragma warning disable 0809

		[YuzuMember]
		[TangerineIgnore]
		public string DecoratorKind
		{
			get { return decoratorKind; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { decoratorKind = value; }
		}

		public string ExtraId
		{
			get { return extraId; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { extraId = value; }
		}

#pragma warning restore 0809

		#endregion
	}
}
