/*
 * Cell extra for the Void mechanic that stores only an id. The id starts as "Void" and is reset to
 * it after deserialization when it comes back null or empty.
 */
#region Using Directives

using System;
using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики Void.\n\n" +
		"A data set used to create a Void mechanic."
	)]
	public class VoidExtra : ICellExtraData
	{
		public const string DefaultExtraId = "Void";

		private string extraId;

		public VoidExtra()
		{
			ExtraId = DefaultExtraId;
		}

		void ICellExtraData.OnValidateAfterDeserialization()
		{
			if (string.IsNullOrEmpty(ExtraId))
			{
				ExtraId = DefaultExtraId;
			}
		}

		public string ExtraId
		{
			get => extraId;
			[Obsolete("Yuzu only")] set => extraId = value;
		}
	}
}
