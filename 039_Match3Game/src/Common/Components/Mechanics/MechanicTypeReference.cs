using Cyvinix.Core1.Common.Conditions;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	/// <summary>
	/// Ссылка на тип механики.
	/// Mechanics type link
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3Mechanics/")]
	[TangerineTooltip("Ссылка на тип механики.\n\nMechanics type link")]
	[TangerineToStringUsingMethod(nameof(TangerineGetId))]
	public class MechanicTypeReference
	{
		/// <summary>
		/// Идентификатор механики.
		/// Mechanic Id
		/// </summary>
		[YuzuRequired]
		[TangerineTooltip("Идентификатор механики.\n\nMechanic Id")]		
		public MechanicComplexId MechanicId { get; [Obsolete("Yuzu Only")] set; }
		
		/// <summary>
		/// Путь до описания типа механики.
		/// Mechanic type path
		/// </summary>
		[YuzuMember]
		[TangerineFileProperty("tan")]
		[TangerineTooltip("Путь до описания типа механики.\n\nMechanic type path")]
		public string AssetPath { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Условие доступности конкретного визуального представления механики.
		/// Skin availability conditions of specified mechanic
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Условие доступности конкретного визуального представления механики.\n\nSkin availability conditions of specified mechanic")]		
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Conditions and id start out non-null, so a reference loaded without them can still be
		/// checked and matched without null tests on these members. The id's own fields may still
		/// be unset.
		/// </summary>
		public MechanicTypeReference()
		{
			AvailabilityConditions = new AvailabilityConditions();
			MechanicId = new MechanicComplexId();
		}

		/// <summary>
		/// The error flag makes any code call a compile error; the editor reaches this method only
		/// by name, to label the reference with its id.
		/// </summary>
		[Obsolete("Tangerine Only", true)]
		public static string TangerineGetId(MechanicTypeReference source)
		{
			return source.MechanicId.Id;
		}
	}
}
