using System;
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	/// <summary>
	/// Реестр механик.
	/// Mechanics registry
	/// </summary>
	[TangerineTooltip("Реестр механик.\n\nMechanics registry")]
	public class MechanicTypesReferences : Frame
	{
		/// <summary>
		/// Список ссылок на тип механик.
		/// Mechanic types reference list.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Список ссылок на тип механик.\n\nMechanic types reference list.")]		
		public List<MechanicTypeReference> References { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Starts empty rather than null, so a registry with no saved references copies cleanly
		/// into the manager's list.
		/// </summary>
		public MechanicTypesReferences()
		{
			References = new List<MechanicTypeReference>();
		}
	}
}
