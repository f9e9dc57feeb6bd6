/*
 * A reward item that, when applied, adds its booster spawn description with a spawn priority to
 * the current match-3 start parameters. Its values are filled by Yuzu deserialization, and the
 * setters are marked obsolete for other callers. Items can be merged: the higher priority is kept
 * and the spawn descriptions are combined. When shown, it reports the number of booster types as
 * its number.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Match3.Game;
using Robot.Layer3.Common.Match3Game;
using static Robot.Layer3.Common.Match3Game.Match3StartParameters;
using Yuzu;

namespace Robot.Layer4.Common.RewardSystem
{
	/// <summary>
	/// По сути просто перехватывает и запоминает бустеры с помощью <see cref="AdditionalBooster"/>.
	/// </summary>
	public class Match3BoosterRewardItem : IRewardItem, IListEntity
	{
		/// <summary>
		/// Идентификатор предмета.
		/// </summary>
		[YuzuMember]
		public string Id
		{
			get { return this.id; }
#pragma warning disable 618
			[Obsolete("Yuzu Only")]
			set { this.id = value; }
#pragma warning restore 618
		}
		string id;

		/// <summary>
		/// Надо ли объединять предметы с одинаковыми маркерами (<see cref="IRewardItem.GetModeMarkerId"/>).
		/// </summary>
		[YuzuMember]
		public bool MergeByGroupId
		{
			get { return this.mergeByGroupId; }
#pragma warning disable 618
			[Obsolete("Yuzu Only")]
			set { this.mergeByGroupId = value; }
#pragma warning restore 618
		}
		/// <summary>
		/// Defaults to true and is passed to AddAdditionalBooster when the reward is applied.
		/// </summary>
		bool mergeByGroupId = true;

		string IListEntity.EntityId => null;

		/// <inheritdoc cref="BoostersSpawnDescription"/>
		[YuzuMember]
		public BoostersSpawnDescription BoostersSpawnDescription
		{
			get { return this.boostersSpawnDescription; }
#pragma warning disable 618
			[Obsolete("Yuzu Only")]
			set { this.boostersSpawnDescription = value; }
#pragma warning restore 618
		}
		BoostersSpawnDescription boostersSpawnDescription;

		/// <inheritdoc cref="AdditionalBooster.SpawnPriority"/>
		[YuzuMember]
		public int SpawnPriority
		{
			get { return this.spawnPriority; }
#pragma warning disable 618
			[Obsolete("Yuzu Only")]
			set { this.spawnPriority = value; }
#pragma warning restore 618
		}
		int spawnPriority;

		[Obsolete("For Yuzu Only", true)]
		public Match3BoosterRewardItem() { }

		/// <summary>
		/// The Id serves as the marker by which reward items are grouped for merging.
		/// </summary>
		string IRewardItem.GetModeMarkerId() => this.Id;

		void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> suggestedNumberAcceptors, IEnumerable<ITextAcceptor> suggestedTextAcceptors)
		{
			// suggestedNumberAcceptors можно использовать для того, чтобы описать вознаграждение в виде числа
			if (suggestedNumberAcceptors != null)
			{
				foreach (var numberAcceptor in suggestedNumberAcceptors)
				{
					// Each acceptor gets the count of booster types, not a booster quantity; a
					// description with two types shows 2.
					numberAcceptor.Number = BoostersSpawnDescription.BoosterTypes.Count;
				}
			}
		}

		void IRewardItem.Apply()
		{
			// If there are no current start parameters, the null-conditional call skips the
			// addition, so the reward has no effect.
			Match3Manager.Instance.CurrentStartParameters?
				.AddAdditionalBooster(
					new AdditionalBooster(this.BoostersSpawnDescription.Clone(false), this.SpawnPriority),
					MergeByGroupId);
		}

		public IRewardItem BuildForApplying()
		{
			return this;
		}

		bool IRewardItem.TryMergeWith(IRewardItem another)
		{
			var comparable = another as Match3BoosterRewardItem;
			// Items of any other type are never merged, and this item stays unchanged.
			if (comparable == null)
			{
				return false;
			}
#pragma warning disable 618
			// Merging changes this item in place: priorities 3 and 5 give 5.
			this.SpawnPriority = Math.Max(this.SpawnPriority, comparable.SpawnPriority);
#pragma warning restore 618
			this.BoostersSpawnDescription.MergeWith(comparable.BoostersSpawnDescription);
			return true;
		}

		IListEntity.AfterType IListEntity.IsAfterOf(IListEntity anotherEntity, bool updatePreferred)
		{
			return IListEntity.AfterType.None;
		}

		IRewardItem IRewardItem.CloneForMerge()
		{
			// Callers merge into the result of Cloner.Clone, since TryMergeWith changes its
			// receiver.
			return Cloner.Clone(this);
		}
	}
}
