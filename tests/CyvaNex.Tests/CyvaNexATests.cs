/*
 * Tests CyvaNex's authorization, GDPR consent, in-game purchase and in-place reward features
 * against small fakes: Gem counts how often it is applied, Google hands out a chosen account,
 * SoftCurrency spends a static balance, and Scene builds when told. All four tests work through
 * shared static manager instances and the game set up by TestGame, with frames advanced by hand.
 * Each test activates a manager, or finds it already active, acts on it and then checks its state
 * or the fakes' counters.
 */
using System;
using System.Collections.Generic;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.Google.Authorization;
using CyvaNex.Common.InGamePurchaseSystem;
using CyvaNex.Common.InPlaceReward;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Quarenia.GoogleServices;
using Xunit;

/// <summary>A reward item that counts how often it was applied.</summary>
internal class Gem : IRewardItem
{
	public int Applied;
	string IListEntity.EntityId => "gem";
	IListEntity.AfterType IListEntity.IsAfterOf(IListEntity another, bool updatePreferred) => IListEntity.AfterType.None;
	string IRewardItem.GetModeMarkerId() => "Gem";
	void IRewardItem.Fill(Widget placeholder, IEnumerable<INumberAcceptor> numbers, IEnumerable<ITextAcceptor> texts) { }
	void IRewardItem.Apply() => Applied++;
	/// <summary>
	/// Returning this rather than a copy means an Apply on the built item still lands on this
	/// counter.
	/// </summary>
	IRewardItem IRewardItem.BuildForApplying() => this;
	bool IRewardItem.TryMergeWith(IRewardItem another) => false;
	IRewardItem IRewardItem.CloneForMerge() => this;
}

/// <summary>
/// xUnit runs the tests of one collection one after another, not in parallel, which these tests
/// need because they share static managers and game state.
/// </summary>
[Collection("Game")]
public class CyvaNexATests
{
	/// <summary>
	/// The device's Google sign-in as the test wants it: the next login gives Next, or no account.
	/// </summary>
	private class Google : IGoogleService
	{
		public Quarenia.GoogleServices.GoogleAccount Next;
		public Quarenia.GoogleServices.GoogleAccount CurrentAccount { get; private set; }
		/// <summary>
		/// Login copies Next into CurrentAccount before calling back, so with Next still null the
		/// sign-in ends with no account.
		/// </summary>
		public void Login(Action callback) { CurrentAccount = Next; callback(); }
		public void Logout() => CurrentAccount = null;
	}

	private class GdprEnvironment : IGdprManagerEnvironment
	{
		public (string ConfigName, int Fallback) TermsOfUseWindowInfo => (null, 0);
	}

	/// <summary>
	/// The player's soft currency as the game's own condition handles it: spent when there is
	/// enough, otherwise the player declines to buy more.
	/// </summary>
	private class SoftCurrency : AvailabilityConditionBase
	{
		/// <summary>
		/// Balance is static, so every SoftCurrency instance spends from the same coins; the
		/// purchase test sets it before its first run.
		/// </summary>
		public static int Balance;
		public int Cost;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription, null,
				(out TimeSpan? time, out int? increment) => { time = null; increment = null; return Balance >= Cost; },
				null, null,
				context =>
				{
					// With Cost 30 and Balance 50 this spends to 20 and succeeds; at 20 it fails
					// and leaves the balance as it is.
					if (Balance >= Cost) { Balance -= Cost; return true; }
					if (context.ReplenishAllowed) context.NotifyReplenishDone(null);
					return false;
				}).Start();
		}
	}

	private class PurchaseEnvironment : InGamePurchaseManager.IEnvironment { }

	private class ShopActivity : Activity { }

	/// <summary>A widget whose scene is built when the test says so, as loading the scene does.</summary>
	private class Scene : Widget
	{
		public void Build() => NotifyOnBuilt();
	}

	[Fact]
	public void GoogleSignInAuthorizesTheManagerOnlyWithAnAccount()
	{
		// The instance outlives a single test, so it is only activated when no earlier test has
		// done so.
		if (AuthorizationManager.Instance == null)
			AuthorizationManager.Activate();
		var google = new Google();
		IGoogleAuthorizationService service = new QuareniaGoogleAuthorizationService(google);
		service.Initialize();
		AuthorizationManager.Instance.RegisterAuthorizationService(service, true);
		// The fake has no account yet, so registering leaves the manager unauthorized.
		Assert.Equal(AuthorizationManager.StateType.Unauthorized, AuthorizationManager.Instance.State);

		// A refused sign-in leaves the player unauthorized.
		service.Authorize(null);
		Assert.Equal(AuthorizationManager.StateType.Unauthorized, AuthorizationManager.Instance.State);
		Assert.Null(AuthorizationManager.Instance.UserAccount);

		// Once Next is set, the next Authorize signs in as "user-1", and the manager reports that
		// id.
		google.Next = new Quarenia.GoogleServices.GoogleAccount("user-1", "Name", "user@example.org");
		service.Authorize(null);
		Assert.Equal(AuthorizationManager.StateType.Authorized, AuthorizationManager.Instance.State);
		Assert.Equal("user-1", AuthorizationManager.Instance.UserAccount.AccountId);

		AuthorizationManager.Instance.Deauthorize();
		Assert.Equal(AuthorizationManager.StateType.Unauthorized, AuthorizationManager.Instance.State);
		// CurrentAccount becomes null here only through the fake's Logout, so this shows that
		// Deauthorize reached the Google sign-in.
		Assert.Null(google.CurrentAccount);
	}

	[Fact]
	public void GdprConsentIsStoredAndThenNoLongerAsked()
	{
		TestGame.Ensure();
		GdprManager.Activate(new GdprEnvironment(), 0);
		IRewardsProvider provider = GdprManager.Instance;
		Assert.Equal(GdprManager.ManagerState.Unaccepted, GdprManager.Instance.State);
		// A reward is still offered to the GDPR consumer while consent is missing; after
		// Accept(30) none is, so consent is not asked for again.
		Assert.NotNull(provider.ConsumeReward(typeof(GdprManager.GdprConsumerId), null, null));

		GdprManager.Instance.Accept(30);
		Assert.Equal(GdprManager.ManagerState.Accepted, GdprManager.Instance.State);
		Assert.Equal(30, GdprManager.Instance.PlayerAge);
		Assert.Null(provider.ConsumeReward(typeof(GdprManager.GdprConsumerId), null, null));
	}

	[Fact]
	public void InGamePurchaseSpendsSoftCurrencyAndGrantsItsRewardOnlyWhenPaid()
	{
		TestGame.Ensure();
		InGamePurchaseManager.Activate(new PurchaseEnvironment(), 0);
		LockHelper.ILock consumerLock = null;
		// The consumer applies each reward it receives, so Gem.Applied shows whether the purchase
		// granted its reward.
		RewardsManager.Instance.ConsumersRegistry.Lock(
			new BasicRewardConsumer(new InGamePurchaseManager.InGamePurchaseConsumerId(), reward => reward.Apply()), ref consumerLock);
		ActivityManager.Instance.ShowActivity<ShopActivity>();

		var gem = new Gem();
		var type = new InGamePurchaseType();
		type.PurchaseConditions.OrConditions.Add(new AvailabilityConditions.AndConditions());
		type.PurchaseConditions.AddConditionToDefaultList(new SoftCurrency { Cost = 30 });
		type.RewardType.Items.Add(gem);
		var results = new List<bool>();

		SoftCurrency.Balance = 50;
		InGamePurchaseManager.Instance.TryStartPurchaseProcess(type, null, result => results.Add(result.success));
		// The purchase runs across frames, so three frames are stepped before the result is read.
		for (int i = 0; i < 3; i++)
			TestGame.Frame();
		Assert.Equal(new[] { true }, results);
		Assert.Equal(20, SoftCurrency.Balance);
		Assert.Equal(1, gem.Applied);

		// Not enough coins left: the purchase fails at once and nothing is granted.
		InGamePurchaseManager.Instance.TryStartPurchaseProcess(type, null, result => results.Add(result.success));
		for (int i = 0; i < 3; i++)
			TestGame.Frame();
		// The second result is false and neither the balance nor the applied count moved, because
		// 20 is less than the cost of 30.
		Assert.Equal(new[] { true, false }, results);
		Assert.Equal(20, SoftCurrency.Balance);
		Assert.Equal(1, gem.Applied);
	}

	[Fact]
	public void AnInPlaceRewardTakenOutOfTheGameIsNoLongerHeld()
	{
		TestGame.Ensure();
		// The game's environment setup, which tells nodes when they enter or leave the game.
		Cyvinix.Core1.Common.CitrusEnvironment.Setup();
		// As with authorization, the manager is activated only if no earlier test did it.
		if (InPlaceRewardManager.Instance == null)
			InPlaceRewardManager.Activate();
		// Placing and removing the reward in a local function leaves this frame without a strong
		// reference to it; collecting twice around the finalizers also frees objects released by
		// finalizers.
		var placed = PlaceAndTakeOut();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Assert.False(placed.IsAlive);

		// The reward is offered while it is in the game, then its widget leaves the game.
		static WeakReference PlaceAndTakeOut()
		{
			var widget = new Scene();
			var reward = new InPlaceRewardManager.InPlaceRewardComponent { Enabled = true, RewardId = "chest" };
			widget.Components.Add(reward);
			Game.Root.Nodes.Add(widget);
			// Build raises the built notification that loading a scene would, so the reward
			// component sees its widget as ready before the frame.
			widget.Build();
			TestGame.Frame();
			widget.Unlink();
			TestGame.Frame();
			// Only a weak reference leaves the function, so the caller can check that the
			// component was collected without keeping it alive.
			return new WeakReference(reward);
		}
	}
}
