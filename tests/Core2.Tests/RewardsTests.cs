/*
 * Checks the reward flow in two ways. In the first test, a running game asks a registered provider
 * for a reward through a consumption fragment, applies that reward, shows its presenter in front
 * and notifies it once the presenter is closed. In the second, a RewardType applies only through a
 * copy built for applying. The test doubles record what the reward system does to them: Coins
 * counts its applications, ChestReward keeps its one presenter and a presented flag, and Chest
 * hands out its reward a single time.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Xunit;

[Collection("Game")]
public class RewardsTests
{
	private class Coins : IRewardItem
	{
		/// <summary>
		/// The tests assert this equals 1 to show the reward was applied exactly once.
		/// </summary>
		public int Applied;
		string IListEntity.EntityId => "coins";
		IListEntity.AfterType IListEntity.IsAfterOf(IListEntity another, bool updatePreferred) => IListEntity.AfterType.None;
		string IRewardItem.GetModeMarkerId() => "Coins";
		void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> numbers, IEnumerable<ITextAcceptor> texts) { }
		void IRewardItem.Apply() => Applied++;
		/// <summary>
		/// Returning the same instance lets the test read Applied on the object it added to the
		/// type.
		/// </summary>
		IRewardItem IRewardItem.BuildForApplying() => this;
		bool IRewardItem.TryMergeWith(IRewardItem another) => false;
		IRewardItem IRewardItem.CloneForMerge() => this;
	}

	private class ChestReward : Reward
	{
		/// <summary>
		/// One presenter instance, so the test can check that the front fragment is this very
		/// object.
		/// </summary>
		public readonly Fragment Presenter = new Fragment(3);
		public bool Presented;
		public ChestReward(RewardType type) : base(type) { }
		protected override void OnApplied() { }
		public override Fragment CreatePresenter() => Presenter;
		public override void NotifyPresented() => Presented = true;
	}

	private class Chest : IRewardsProvider
	{
		/// <summary>
		/// ConsumeReward clears this, so a second request for a reward gets null.
		/// </summary>
		public ChestReward Reward;
		/// <summary>
		/// It starts non-null, so Assert.Null in the test proves ConsumeReward ran and was given a
		/// null consumer id type.
		/// </summary>
		public Type AskedFor = typeof(Chest);

		Reward IRewardsProvider.ConsumeReward(Type consumerIdType, IEnumerable<IRewardConsumerId> consumerIds, Type activityType)
		{
			AskedFor = consumerIdType;
			var reward = Reward;
			Reward = null;
			return reward;
		}

		Reward IRewardsProvider.ConsumeConcurrentReward(Type consumerIdType, IEnumerable<IRewardConsumerId> consumerIds, Type activityType, Reward activeReward) => null;
	}

	private class RewardActivity : Activity
	{
		/// <summary>
		/// The consumption fragment added when the activity starts is what asks the registered
		/// providers for rewards.
		/// </summary>
		protected override void OnStarted(Activity previous) =>
			AddFragment(new RewardsConsumptionFragment(0), AddMode.Normal, Fragment.BehaviourType.Dependent);
	}

	[Fact]
	public void AShownConsumerTakesTheRewardItsPresenterShowsAndClosingItEndsThePresentation()
	{
		// Starts the shared game, whose startup activates RewardsManager and ActivityManager.
		TestGame.Ensure();
		var coins = new Coins();
		var type = new RewardType();
		type.Items.Add(coins);
		var chest = new Chest { Reward = new ChestReward(type) };
		RewardsManager.Instance.RegisterProvider(chest, 0);
		var activity = ActivityManager.Instance.ShowActivity<RewardActivity>();
		// The test relies on four frames being enough to start the activity, consume and apply the
		// reward, and show its presenter.
		for (int i = 0; i < 4; i++)
			TestGame.Frame();

		Assert.Null(chest.AskedFor);
		Assert.Equal(1, coins.Applied);
		var reward = Assert.IsType<ChestReward>(activity.GetFrontFragment().Source);
		Assert.Same(reward.Presenter, activity.GetFrontFragment());
		Assert.True(RewardsManager.Instance.HasActivePresenters());

		// Closing the presenter should end the presentation, after which the reward is notified
		// and the manager has no active presenters.
		reward.Presenter.RemoveFromActivity();
		for (int i = 0; i < 3; i++)
			TestGame.Frame();
		Assert.True(reward.Presented);
		Assert.False(RewardsManager.Instance.HasActivePresenters());
		Assert.True(RewardsManager.Instance.UnregisterProvider(chest));
	}

	[Fact]
	public void ARewardTypeAppliesOnlyAsABuiltCopyAndOnlyOnce()
	{
		var coins = new Coins();
		var type = new RewardType();
		type.Items.Add(coins);
		// The template type itself refuses to apply; only the built copy applies, and a second
		// TryApply on it returns false.
		Assert.Throws<InvalidOperationException>(() => type.TryApply());
		var built = type.BuildForApplying();
		Assert.True(built.TryApply());
		Assert.False(built.TryApply());
		Assert.Equal(1, coins.Applied);
	}
}
