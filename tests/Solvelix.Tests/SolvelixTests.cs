/*
 * Drives the Solvelix client end to end against a local GameServer.Server, whose Url goes into the
 * server config. The static constructor sets up storages, server config, device info, network,
 * native environment and authorization in that order, then signs in through the Google service. It
 * runs game frames until SolvelixAuthorization has a SaveId, and every test builds on that save.
 * Until makes the test thread Lime's main thread and pumps TestGame frames. Send wraps a
 * NetworkManager request in a task that completes on a response or an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.CloudSave;
using CyvaNex.Common.Identification;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.Tournament;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Solvelix.Common.Authorization;
using Cyvinix.Solvelix.Common.CloudSave;
using Cyvinix.Solvelix.Common.InAppPurchase;
using Cyvinix.Solvelix.Common.Native;
using Cyvinix.Solvelix.Common.Tournament;
using Quarenia.Common.Initializer;
using Quarenia.DeviceInfo;
using Quarenia.Network;
using Quarenia.Solvelix.Server;
using Quarenia.Solvelix.Server.Requests;
using Quarenia.Solvelix.Server.Requests.Iap;
using Xunit;

/// <summary>
/// The Solvelix client as the game starts it, against the game-server stand-in that a setting
/// points at this machine: a player signed in with Google gets a save on the server first.
/// </summary>
[Collection("Game")]
public class SolvelixTests
{
	/// <summary>
	/// One object serves both environments. It is always ready, and each new save starts from a
	/// clone of the shared storage.
	/// </summary>
	private class Authorization : SolvelixAuthorization.IEnvironment, LocalUserIdManager.IEnvironment
	{
		public SubscriptionHelper Changed { get; } = new BasicSubscriptionHelper("Authorization@SolvelixTests");
		public bool IsReady => true;
		public SharedStorage GetClonedStorageForNewSave() => SharedStorage.Instance.Clone();
	}

	/// <summary>The Android platform's purchase data: the store receipt goes to the server.</summary>
	private class Device : INativeEnvironment
	{
		public void OnInitializing() { }
		public string GetSolvelixCommonPlatformId() => "android_gp";
		public string GetSolvelixGdprPlatformId() => "g";
		/// <summary>
		/// Builds the Google Play form of the validation request from the save id and the item's
		/// product id, order id, receipt and signature.
		/// </summary>
		public BaseValidateIapInfo BuildValidateIapInfo(InAppPurchaseManager.IValidatableItem item, string saveId) =>
			new GooglePlayValidateIapInfo(saveId, item.ProductId, item.InAppId, item.InAppReceipt, item.InAppReceiptSignature);
		public IEnumerable<(Quarenia.Analytics.IAnalyticsConsumer consumer, string[] tags)> GetAnalyticConsumers() => null;
	}

	private class Purchase : InAppPurchaseManager.IValidatableItem
	{
		/// <summary>
		/// Stays null until OnResult runs, and the purchase test waits on exactly that.
		/// </summary>
		public (bool IsValid, string Message)? Result;
		public string ProductId => "coins";
		public string InAppId => "order-1";
		public object InAppReceipt => "receipt";
		public string InAppReceiptSignature => "signature";
		public void OnResult(bool isValid, string errorMessage) => Result = (isValid, errorMessage);
	}

	/// <summary>The device's Google sign-in, with the player signed in.</summary>
	private class Google : Quarenia.GoogleServices.IGoogleService
	{
		public Quarenia.GoogleServices.GoogleAccount CurrentAccount { get; private set; }
		/// <summary>
		/// Signs in synchronously: the account is set before the callback runs.
		/// </summary>
		public void Login(Action callback) { CurrentAccount = new Quarenia.GoogleServices.GoogleAccount("player-1", "Player", "player@example.org"); callback(); }
		public void Logout() => CurrentAccount = null;
	}

	/// <summary>
	/// Saves are kept in a JSON file inside the test game's folder.
	/// </summary>
	private static readonly GameServer.Server Server = new GameServer.Server(0, Path.Combine(TestGame.Folder, "Saves.json"));

	static SolvelixTests()
	{
		// Runs first, because the storage files below are placed in TestGame.Folder.
		TestGame.Ensure();
		LocalEncryptedStorage.Activate(Path.Combine(TestGame.Folder, "Local.dat"), () => new Lime.Persistence(), Lime.Persistence.Format.Json, false, 0);
		LocalUnsafeStorage.Activate(Path.Combine(TestGame.Folder, "Unsafe.json"), () => new Lime.Persistence(), Lime.Persistence.Format.Json, false);
		// Points the client at the local server, with one active HMAC config that uses sha256 and
		// hex tokens.
		SolvelixServer.Initialize(new ServerConfig {
			ServerUrl = Server.Url, AuthHeaderName = "X-Auth", GameTokenHeaderName = "X-Game-Token",
			AuthConfigs = new Dictionary<int, AuthConfig> {
				[10] = new AuthConfig { Active = true, PermissionLevel = PermissionLevel.Prod, Type = AlgorithmType.HMAC, Algorithm = "sha256", Encoding = TokenEncoding.Hex, Secret = "secret" },
			},
		});
		QuareniaInitializer.Instance.DeviceInfo(new DummyDeviceInfoImplementation());
		QuareniaInitializer.Instance.Network(new NetworkEnvironment(), new CommonNetworkConnectionChecker(), new SimpleRuntimeCacheStrategy());
		NativeEnvironment.Initialize(new Device());
		AuthorizationManager.Activate();
		CyvaNex.Common.Google.Authorization.IGoogleAuthorizationService google = new CyvaNex.Common.Google.Authorization.QuareniaGoogleAuthorizationService(new Google());
		google.Initialize();
		AuthorizationManager.Instance.RegisterAuthorizationService(google, true);
		// Authorizes with no callback. The Google class above signs in at once.
		google.Authorize(null);
		var authorization = new Authorization();
		LocalUserIdManager.Activate(authorization);
		SolvelixAuthorization.Activate(authorization);
		// SaveId is filled in asynchronously, so frames are pumped until it is set.
		Until(() => SolvelixAuthorization.Instance.SaveId != null);
	}

	/// <summary>The test runs the frames, so its thread is the main thread while it waits.</summary>
	private static void Until(Func<bool> condition)
	{
		// Set on every call, so whichever thread runs the current test counts as the main thread.
		Lime.Application.MainThread = Thread.CurrentThread;
		// 250 tries with a 20 ms sleep each allow about five seconds, plus frame time, before the
		// test fails.
		for (var i = 0; i < 250; i++) {
			if (condition())
				return;
			TestGame.Frame();
			Thread.Sleep(20);
		}
		Assert.Fail("timed out");
	}

	private static Task<T> Send<T>(ServerRequestAction action, IResponseHandler<T> handler)
	{
		// RunContinuationsAsynchronously stops the awaiting code from running inside the Changed
		// handler.
		var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		NetworkManager.Instance.ExecuteRequest(action, handler, RequestParams.Default).Changed += r => {
			// An error also completes the task, with Response as it stands, so a failed request
			// does not leave the caller waiting.
			if (r.IsResponseAvailable || r.Error != null)
				done.TrySetResult(r.Response);
		};
		return done.Task;
	}

	[Fact]
	public void SignedInPlayerGetsASaveFoundByTheAccountAndTheDevice()
	{
		var saveId = SolvelixAuthorization.Instance.SaveId;
		// Repeats the search by the shared user id on each pass of Until, blocking on its Result,
		// until the server returns at least one save.
		Until(() => Send(new FindSavesAction(new FindSavesInfo(null, new[] { LocalUserIdManager.Instance.GetSharedUserId() }, new FindSavesInfo.IdInfo[0])), FindSavesAction.DefaultHandler).Result.Count > 0);
		// The primary id and the shared id must each find exactly one save, the one the sign-in
		// produced.
		foreach (var userId in new[] { LocalUserIdManager.Instance.GetPrimaryUserId(), LocalUserIdManager.Instance.GetSharedUserId() }) {
			var found = Send(new FindSavesAction(new FindSavesInfo(null, new[] { userId }, new FindSavesInfo.IdInfo[0])), FindSavesAction.DefaultHandler).Result;
			Assert.Equal(saveId, Assert.Single(found).SaveId);
		}
	}

	[Fact]
	public void PurchaseIsValidatedByTheServerWhichRefusesIt()
	{
		// The purchase is handed over before OnStart. Its verdict arrives later through OnResult,
		// which is why the test pumps frames.
		InAppPurchaseManager.IValidator validation = new SolvelixInAppPurchaseValidation();
		var purchase = new Purchase();
		validation.Validate(purchase);
		validation.OnStart();
		Until(() => purchase.Result != null);
		Assert.False(purchase.Result.Value.IsValid);
	}

	[Fact]
	public void CloudSaveIsUploadedDownloadedOnceAndBlockedWhenTheServerCopyIsBroken()
	{
		ICloudSaveService service = new SolvelixCloudSaveService();
		var uploaded = false;
		// No start callback is given. The completion callback sets uploaded.
		service.UploadSave(SharedStorage.Instance, null, () => uploaded = true);
		Until(() => uploaded);
		service.DownloadSave();
		// The downloaded copy can be consumed only once: the second call returns null.
		Until(() => service.ConsumeServerProgress() != null);
		Assert.Null(service.ConsumeServerProgress());

		// A copy that is no deflated base64 is refused, and uploading stops so it is not overwritten.
		var saveId = SolvelixAuthorization.Instance.SaveId;
		// Overwrites the player's save directly with a payload that cannot be decoded, and waits
		// for the reply before downloading.
		Send(new SaveGameAction<SaveInfo>(new SaveInfo(saveId, 1, 1, "", "not base64")), SaveGameAction<SaveInfo>.DefaultHandler).Wait();
		var changes = 0;
		ISubscription subscription = null;
		service.Changed.Subscribe(ref subscription, null, () => changes++);
		// Changes are counted from this point, so the wait below is for a change caused by the
		// next download.
		var known = changes;
		service.DownloadSave();
		Until(() => changes > known);
		// The broken copy yields no progress to consume.
		Assert.Null(service.ConsumeServerProgress());
		var started = false;
		service.UploadSave(SharedStorage.Instance, () => started = true, null);
		// The upload's start callback has not run, which shows that uploading is now blocked.
		Assert.False(started);
	}

	[Fact]
	public void RegistrationTheServerRefusesWithoutDetailsIsAnsweredAsFailed()
	{
		// Initializes this other NativeEnvironment only if no earlier test has done so, because it
		// can be set up once per process.
		if (Cyvinix.Core1.Common.Native.NativeEnvironment.Instance == null)
			Cyvinix.Core1.Common.Native.NativeEnvironment.Initialize(new global::Device());
		// The server runs no contest of this id and refuses with no payload.
		ITournamentService service = new SolvelixTournamentService("Weekly");
		ITournamentService.RegistrationResult result = null;
		// The result arrives through the callback. The team id sent is expected back even when
		// registration fails.
		service.RegisterPlayer(new ITournamentService.RegisterPlayerInfo { TournamentId = "Weekly-19700101", TeamId = "team-1" }, r => result = r);
		Until(() => result != null);
		Assert.False(result.Success);
		Assert.Equal("team-1", result.TeamId);
	}
}
