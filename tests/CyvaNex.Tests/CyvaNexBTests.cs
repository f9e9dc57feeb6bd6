using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Task = System.Threading.Tasks.Task;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.PrefixTrees;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.ProfanityFilter;
using CyvaNex.Common.ShopSystem;
using CyvaNex.Common.UpdateManager;
using CyvaNex.Common.WinStreakEvent;
using Lime;
using Plugin.InAppBilling;
using Quarenia.Network;
using Quarenia.Purchasing;
using Robot.Layer3.Common.Player;
using Xunit;
using QuareniaModules = Quarenia.Common.Initializer.QuareniaInitializer;

[Collection("Game")]
public class CyvaNexBTests
{
	/// <summary>
	/// The device as the shop sees it: store-backed purchasing through the billing stand-in,
	/// which answers unpaid; nothing else of the device is used.
	/// </summary>
	private class Device : CyvaNex.Common.Native.INativeEnvironment
	{
		public bool IsInAppPurchaseDummy() => false;

		public void InitializeQuareniaPurchaseManager()
		{
			QuareniaModules.Instance.RegisterModule(NetworkManager.QuareniaInitializerTag,
				() => NetworkManager.Initialize(new NetworkEnvironment(), new CommonNetworkConnectionChecker(), new SimpleRuntimeCacheStrategy()));
			QuareniaModules.Instance.Purchasing(new InAppPurchasingPluginImplementation());
		}

		public void OnInitializing() { }
		public CyvaNex.Common.Apple.Authorization.IAppleAuthorizationService BuildAppleAuthorizationService(CyvaNex.Common.Apple.Authorization.IAuthorizationServiceEnvironment environment) => null;
		public CyvaNex.Common.Facebook.Authorization.IFacebookAuthorizationService BuildFacebookAuthorizationService(CyvaNex.Common.Facebook.Authorization.IFacebookAuthorizationServiceEnvironment environment) => null;
		public CyvaNex.Common.Google.Authorization.IGoogleAuthorizationService BuildGoogleAuthorizationService(CyvaNex.Common.Google.Authorization.IGoogleAuthorizationServiceEnvironment environment) => null;
		public CyvaNex.Common.Google.PlayGames.IPlayGamesServices BuildPlayGamesServices() => null;
		public void InitializeQuareniaBuildInfo() { }
		public void InitializeQuareniaDeviceInfo() { }
		public void InitializeQuareniaNetworkManager() { }
		public Quarenia.TelmeRia.ITelmeRiaNativeService BuildTelmeRiaNativeService() => null;
		public string GetTelmeRiaPlatformId() => null;
		public void QuareniaInitializerUseFacebook() { }
		public void QuareniaInitializerUsePlayGamesServices(string settingsPath) { }
		public void QuareniaInitializerUseGoogle(string settingsPath) { }
		public void InitializeQuareniaRateAppManager() { }
		public Quarenia.Social.ISocialNetworkManager QuareniaInitializerBuildNativeFacebookSocialManager() => null;
		public void InitializeQuareniaNotifications() { }
	}

	/// <summary>The order of the one purchase this test pays through the store.</summary>
	private const string PaidOrder = "order-paid-by-test";

	/// <summary>
	/// The purchase system knows the shop's bundles, as the game's environment tells it; as the
	/// game's server, it finds valid only the receipt of the order the test paid.
	/// </summary>
	private class Store : IInAppPurchaseEnvironment, InAppPurchaseManager.IValidator
	{
		public SubscriptionHelper KnownInAppPurchaseTypeIdsChanged => ShopManager.BundleTypesChanged;
		public AvailabilityConditions InAppPurchaseAvailabilityConditions { get; } = new AvailabilityConditions();

		public Store()
		{
			InAppPurchaseAvailabilityConditions.OrConditions.Add(new AvailabilityConditions.AndConditions());
			InAppPurchaseAvailabilityConditions.AddConditionToDefaultList(new ConditionAlways());
		}

		public IEnumerable<(string TypeId, int MaxPurchaseCount)> GetKnownInAppPurchaseTypes() =>
			ShopManager.Instance?.EnumerateShopBundleTypes().Select(type => (type.StoreId, type.Valueness)) ?? Enumerable.Empty<(string, int)>();

		void InAppPurchaseManager.IValidator.OnStart() { }
		void InAppPurchaseManager.IValidator.Validate(InAppPurchaseManager.IValidatableItem item) => item.OnResult(item.InAppId == PaidOrder, "refused");
	}

	private class Shop : IShopManagerEnvironment, ShopManager.IEventsConsumer
	{
		public int GetShopFragmentLayer() => 0;
		public int GetPurchaseFragmentLayer() => 0;
		public int GetErrorFragmentLayer() => 0;
		public int GetCancelFragmentLayer() => 0;
		public int GetSpecialOfferFragmentLayer() => 0;
		public string GetErrorFragmentPath() => null;
		public string GetCancelFragmentPath() => null;
		public string GetPurchaseFragmentPath() => null;
		public string GetSpecialOfferFragmentPath() => null;
		public List<string> GetSpecialOfferListIds() => new List<string>();
		public void OnInfoPresenting(string bundleId, bool byPlayer) { }
	}

	/// <summary>The player's wallet and lives, which the shop's bundles fill.</summary>
	private class Player : IPlayerInventoryEnvironment, PlayerInventory.IEventsConsumer, PlayerHealth.IEventsConsumer
	{
		bool IPlayerInventoryEnvironment.IsSkinAvailable(string skinId) => true;
		void IPlayerInventoryEnvironment.ShowCurrencyPurchasing(Action onDone) => onDone();
		void PlayerInventory.IEventsConsumer.OnAnySkinChanging() { }
		void PlayerInventory.IEventsConsumer.OnPowerUpSpending(string id) { }
		void PlayerInventory.IEventsConsumer.OnPowerUpEarning(string id, int count, int reasonTag) { }
		void PlayerInventory.IEventsConsumer.OnBoosterSpending(string id) { }
		void PlayerInventory.IEventsConsumer.OnBoosterEarning(string id, int count, int reasonTag) { }
		void PlayerInventory.IEventsConsumer.OnAnySkinChanged(string itemId, Robot.Layer3.Common.World.Items.ItemSkinPurchaseInfo skinPurchaseInfo) { }
		void PlayerHealth.IEventsConsumer.OnInfinityHealthTimeAdded(double seconds, string reasonTag) { }
	}

	/// <summary>The update notices' windows, which the test does not open.</summary>
	private class UpdateWindows : IUpdateManagerEnvironment
	{
		public (string ConfigName, int Fallback) HasUpdateWindowInfo => (null, 0);
		public (string ConfigName, int Fallback) ForcedUpdateWindowInfo => (null, 0);
	}

	/// <summary>
	/// The shared test game with the part's Data folder added to its assets and the transitions
	/// the events read; the events are activated once, as the game does.
	/// </summary>
	static CyvaNexBTests()
	{
		TestGame.Ensure();
		var data = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(data.FullName, "Robot.sln")))
			data = data.Parent;
		if (Cyvinix.Core1.Common.Native.NativeEnvironment.Instance == null)
			Cyvinix.Core1.Common.Native.NativeEnvironment.Initialize(new global::Device());
		// The bundle manager makes its own bundle current, which the settings are read from.
		AssetBundleManager.Instance.EnsureAssetBundleForCurrentThread();
		((AggregateAssetBundle)AssetBundle.Current).Attach(new UnpackedAssetBundle(Path.Combine(data.FullName, "Data")));
		if (TransitionalNumberManager.Instance == null)
			TransitionalNumberManager.Activate(Game.Root);
		WinStreakEventManager.Activate("Group_EventWinStreak/Master/WinStreakEventDescription", 10);
		if (CyvaNex.Common.Native.NativeEnvironment.Instance == null)
			CyvaNex.Common.Native.NativeEnvironment.Initialize(new Device());
		var player = new Player();
		PlayerInventory.Activate(new SettingsProvider<PlayerInventory.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, false), player, player);
		PlayerHealth.Activate(new SettingsProvider<PlayerHealth.Setting>("Master/GameSettings.json", PersistenceLibrary.ForSettings, false), player);
		// The store holds a paid StarterPack purchase when the game starts; only a test makes one.
		InAppBillingImplementation.AddOwnedPurchaseForTest(new InAppBillingPurchase { Id = PaidOrder, ProductId = "starter_pack", PurchaseToken = "token" });
		ShopManager.Activate("Group_Shop/Master/ShopBundles", new Shop(), new Shop(), 10);
		var store = new Store();
		InAppPurchaseManager.Instance.Activate(store, store);
	}

	private static async Task Until(Func<bool> condition)
	{
		for (var i = 0; i < 100 && !condition(); i++) {
			TestGame.Frame();
			await Task.Delay(20);
		}
		Assert.True(condition());
	}

	/// <summary>A folder of files the test adds to the game's assets.</summary>
	private static string AssetsFolder(string name, string subfolder)
	{
		var folder = Path.Combine(TestGame.Folder, name);
		Directory.CreateDirectory(Path.Combine(folder, subfolder));
		((AggregateAssetBundle)AssetBundle.Current).Attach(new UnpackedAssetBundle(folder));
		return Path.Combine(folder, subfolder);
	}

	private static int WinStreakLevel => WinStreakEventManager.Instance.GetItem().Level;

	[Fact]
	public void WinStreakLevelsAdvanceUpToTheCapAndConsumingTakesThemBackOnce()
	{
		Assert.Equal(WinStreakEventManager.WinStreakState.Available, WinStreakEventManager.Instance.GetItem().State);
		new WinStreakEventManager.WinStreakLevelRewardItem { Count = 2 }.Apply();
		Assert.Equal(2, WinStreakLevel);
		// The description allows levels 0 to 3, so the extra levels are lost.
		new WinStreakEventManager.WinStreakLevelRewardItem { Count = 5 }.Apply();
		Assert.Equal(3, WinStreakLevel);

		var consumption = WinStreakEventManager.Instance.ConsumeLevels();
		Assert.Equal(0, WinStreakLevel);
		Assert.True(consumption.IsSignificant());

		consumption.Return();
		consumption.Return();
		Assert.Equal(3, WinStreakLevel);
		Assert.False(consumption.IsSignificant());
		Assert.Throws<ArgumentException>(() => new WinStreakEventManager.WinStreakLevelRewardItem { Count = -1 }.Apply());
	}

	[Fact]
	public async Task TheStarterPackIsGrantedForAPaidPurchaseAndNotForAnUnpaidOne()
	{
		var starterPack = ShopManager.Instance.EnumerateShopBundleTypes().Single();
		ShopManager.ShopBundleState State() => ShopManager.Instance.GetBundleItem(starterPack).State;
		IRewardsProvider provider = ShopManager.Instance;

		// The paid purchase is validated and hands the player the bundle's soft currency and lives.
		await Until(() => State() == ShopManager.ShopBundleState.Purchased);
		PlayerHealth.Instance.ConsumeLife();
		provider.ConsumeReward(typeof(ShopManager.ShopPurchaseConsumerId), null, null).Apply();
		Assert.Equal((100, PlayerHealth.Instance.MaxHealth), (PlayerInventory.Instance.SoftCurrency, PlayerHealth.Instance.CalculateHealth(false)));
		await Until(() => State() == ShopManager.ShopBundleState.Available);

		// A purchase the store leaves unpaid is a failure shown to the player and grants nothing.
		ShopManager.Instance.Purchase(starterPack);
		await Until(() => State() is ShopManager.ShopBundleState.Error or ShopManager.ShopBundleState.Canceled);
		provider.ConsumeReward(typeof(ShopManager.ShopPurchaseConsumerId), null, null).Apply();
		Assert.Equal(100, PlayerInventory.Instance.SoftCurrency);
		Assert.Single(ShopManager.Instance.GetBundlePurchasingItem(starterPack).PurchaseDates);
	}

	[Fact]
	public void TheProfanityFilterAnswersOnceItsDictionariesHaveLoaded()
	{
		// The five word and symbol lists the description names, empty.
		var folder = AssetsFolder("Profanity", "Group_ProfanityFilter/Master");
		foreach (var name in new[] { "BlackWords", "BlackWordsStrictly", "WhiteWords", "BlackSymbols", "WhiteSymbols" }) {
			Assert.True(new PatriciaVoidTrie().TrySerializeToFile(Path.Combine(folder, name + "Dictionary.bin")));
		}
		ProfanityFilterManager.Activate("Group_ProfanityFilter/Master/ProfanityFilterDescription");

		(string value, bool hasChanged)? result = null;
		ProfanityFilterManager.Instance.TryFilterText("hello there", "***", "*", done => result = done);
		// The lists load in the background and are handed over on the game's frames.
		for (var i = 0; i < 100 && result == null; i++) {
			TestGame.Frame();
			System.Threading.Thread.Sleep(20);
		}
		Assert.Equal(("hello there", false), result);
	}

	[Fact]
	public void ViewingTheUpdateNoticeTellsTheWaitForTheNextOneToStartAgain()
	{
		// Conditions as the settings file holds them: the notice may be shown, a forced update may not.
		const string conditions = "{{ \"class\": \"Cyvinix.Core1.Common.Conditions.AvailabilityConditions, 009_CyvinixCore1Common\", \"Or\": [{0}] }}";
		File.WriteAllText(Path.Combine(AssetsFolder("Update", "Update"), "UpdateSettings.json"), "{ \"HasUpdate\": true, \"ForcedUpdate\": false, " +
			"\"HasUpdateConditions\": " + string.Format(conditions, "{ \"And\": [ { \"class\": \"Cyvinix.Core1.Common.Conditions.ConditionAlways, 009_CyvinixCore1Common\" } ] }") +
			", \"ForcedUpdateConditions\": " + string.Format(conditions, "") + " }");
		UpdateManager.Activate(new UpdateWindows(), new SettingsProvider<UpdateManager.Settings>("Update/UpdateSettings.json", PersistenceLibrary.ForSettings, false), 0);
		var changes = 0;
		new ConditionTimePassedSinceLastWatchedUpdate().Subscribe(out var due, () => changes++);
		Assert.True(due.Check(out _, out _));

		// The player is shown the update notice; the next one waits a day from now.
		IRewardsProvider provider = UpdateManager.Instance;
		var before = changes;
		provider.ConsumeReward(typeof(UpdateManager.UpdateInfoConsumerId), null, null).NotifyPresented();
		Assert.True(changes > before);
		Assert.False(due.Check(out _, out _));
	}
}
