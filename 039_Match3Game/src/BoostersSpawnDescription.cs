/*
 * A serializable description of a booster spawn that can take in other descriptions of its kind
 * and be copied with a flag set per copy.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Match3.Game
{
	public class BoostersSpawnDescription : IMergeableEntity
	{
		[YuzuMember]
		public string Id { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
		public string PresentationId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
		public string GroupId { get; [Obsolete("Yuzu Only")] set; }

        [YuzuMember]
        public List<BoosterType> BoosterTypes { get; [Obsolete("Yuzu Only")] set; } = new List<BoosterType>();

        [YuzuMember]
        public int DirectorInvestmentLevel { get; [Obsolete("Yuzu Only")] set; }

        public bool IsSpawnCloserToGoal { get; private set; }

		/// <summary>
		/// Appends the other description's boosters in order, keeping duplicates, and adds the two
		/// investment levels together. Id, PresentationId and GroupId keep their current values,
		/// and an entity of any other type is ignored.
		/// </summary>
		public void MergeWith(IMergeableEntity entity)
		{
            if (!(entity is BoostersSpawnDescription bDescription)) {
                return;
            }
            BoosterTypes.AddRange(bDescription.BoosterTypes);
            DirectorInvestmentLevel += bDescription.DirectorInvestmentLevel;
        }

		public BoostersSpawnDescription Clone(bool isFree)
		{
			// The flag has a private setter and no YuzuMember mark, so Clone is the only shown
			// code that sets it.
			var clone = Cloner.Clone<BoostersSpawnDescription>(this);
			clone.IsSpawnCloserToGoal = isFree;
			return clone;
		}
	}
}
