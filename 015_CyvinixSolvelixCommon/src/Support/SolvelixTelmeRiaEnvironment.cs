/*
 * Supplies the support manager with user, device, purchase and game details, leaving save id, user
 * data, languages, the fix-saves pattern and the currency logs to subclasses. Custom fields,
 * metadata, tags and breadcrumbs are lazy iterators. Every enumeration re-reads the platform,
 * authorization and purchase singletons and the abstract members at that moment. Custom fields and
 * metadata both embed a signed link built by BuildGdprRemoveLink. User-change notifications merge
 * the local user id manager's events with UserAbstractChanged, which a subclass can notify when
 * its own user data changes.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core2.Common.PlatformInfo;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.Identification;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.SupportManager;
using Cyvinix.Solvelix.Common.Native;
using Cyvinix.Core1.Common.Yuzu;
using System.Text;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Lime;

namespace Cyvinix.Solvelix.Common.Support
{
	public abstract class SolvelixTelmeRiaEnvironment: SupportManager.IEnvironment
	{
		#region SupportManager.IEnvironment Implementation

		SubscriptionHelper SupportManager.IEnvironment.UserChanged => userChanged;

		string SupportManager.IEnvironment.UserId => LocalUserIdManager.Instance.GetStableUserId();

		#endregion

		/// <summary>
		/// 500 MiB, that is 524,288,000 bytes; free storage below this sets the low_space field to
		/// true and adds the low_space tag.
		/// </summary>
		private const long FreeSpaceWarningThreshold = 500L * 1024 * 1024;
		private const int EarnedCurrencyLimit = 25;
		private const int PurchasesForCurrencyLimit = 25;

		public abstract string SaveId { get; }
		public abstract string UserName { get; }
		public abstract string UserEmail { get; }
		public abstract int UserLevel { get; }
		public abstract string GameName { get; }
		public abstract string GameTag { get; }
		public abstract IEnumerable<string> GameIsoLanguages { get; }
		public abstract string GameIsoLanguage { get; }
		public abstract string FixSavesPattern { get; }

		/// <summary>
		/// Protected so a derived class can notify it; listeners of the interface's UserChanged
		/// hear it through the compound helper built in the constructor.
		/// </summary>
		protected readonly SubscriptionHelper UserAbstractChanged;
		private readonly SubscriptionHelper userChanged;
		protected SolvelixTelmeRiaEnvironment()
		{
			UserAbstractChanged = new BasicSubscriptionHelper("UserAbstractChanged@SolvelixTelmeRiaEnvironment");
			userChanged = new CompoundSubscriptionHelper(
				nameof(SolvelixTelmeRiaEnvironment),
				LocalUserIdManager.Instance.Changed,
				UserAbstractChanged
			);
		}

		/// <summary>
		/// Builds the link in two passes. The save id, stable device id and platform id are
		/// serialized and MD5-hashed over their ASCII bytes, and the 32-character uppercase hex
		/// digest is added as sig. The dictionary is then serialized again, so the signature covers
		/// only the three original entries.
		/// </summary>
		private string BuildGdprRemoveLink() {
			var postContent = new Dictionary<string, string> {
				{ "saveId", SaveId},
				{"deviceId", LocalUserIdManager.Instance.GetStableUserId() },
				{"platform", NativeEnvironment.Instance.GetSolvelixGdprPlatformId() }
			};

			string serializedContent = PersistenceLibrary.ForInline.WriteToString(postContent);
			var buffer = new StringBuilder();
			using (MD5 md5Hash = MD5.Create()) {
				var inputBytes = System.Text.Encoding.ASCII.GetBytes(serializedContent);
				byte[] hash = md5Hash.ComputeHash(inputBytes);

				for (int i = 0; i < hash.Length; ++i) {
					buffer.Append(hash[i].ToString("X2"));
				}
			}
			// Must stay after hashing and before the second serialization, because the sig entry
			// is not part of the hashed text.
			postContent["sig"] = buffer.ToString();

			serializedContent = PersistenceLibrary.ForInline.WriteToString(postContent);

			// The whole serialized dictionary goes in as argument {0}; braces in the pattern that
			// are not valid format items make string.Format throw.
			return string.Format(FixSavesPattern, serializedContent);
		
		}

		/// <summary>
		/// Each field pairs a name with a two-element array: a type code ("sl", "n" or "b")
		/// followed by the value as a string.
		/// </summary>
		IEnumerable<(string, string[])> SupportManager.IEnvironment.EnumerateCustomFields()
		{
			yield return ("db_id", new[] { "sl", SaveId });
			// The account field appears only when the authorization manager exists and has an
			// account; its name is the account's TypeId followed by _id.
			var account = AuthorizationManager.Instance?.UserAccount;
			if (account != null)
				yield return ($"{account.TypeId}_id", new[] { "sl", account.UserId });
			yield return ("device_id", new[] { "sl", PlatformInfoManager.Instance.DeviceId });
			// Integer division gives whole mebibytes, rounding down: 3,221,225,472 bytes becomes
			// 3072.
			yield return ("device_ram", new[] { "n", (PlatformInfoManager.Instance.RamSizeBytes / 1024 / 1024).ToString() });
			yield return ("level", new[] { "n", UserLevel.ToString() });
			yield return ("gdpr", new[] { "sl", BuildGdprRemoveLink() });
			yield return ("low_space", new[] { "b", PlatformInfoManager.Instance.CalculateFreeSpaceStorageBytes() < FreeSpaceWarningThreshold ? "true" : "false" });

		}

		IEnumerable<(string, object)> SupportManager.IEnvironment.EnumerateMetaData()
		{
			yield return ("Level", UserLevel.ToString());
			yield return ("Device ID", PlatformInfoManager.Instance.ModelId);
			yield return ("Device RAM", (PlatformInfoManager.Instance.RamSizeBytes / 1024 / 1024).ToString());
			yield return ("DB ID", SaveId);
			yield return ("GDPR", BuildGdprRemoveLink());
			var account = AuthorizationManager.Instance?.UserAccount;
			if (account != null)
				yield return ($"{account.TypeId}_id", account.UserId);
		}

		IEnumerable<string> SupportManager.IEnvironment.EnumerateTags()
		{
			yield return GameTag;
			yield return PlatformInfoManager.Instance.BuildVersion;
			yield return NativeEnvironment.Instance.GetSolvelixCommonPlatformId();
			// Carries the device culture's two-letter language in lower case, separate from the
			// game languages yielded below.
			yield return $"devicelang_{Localization.GetCurrentCultureInfo().TwoLetterISOLanguageName.ToLower()}";
			yield return $"region_{PlatformInfoManager.Instance.Region}";

			foreach (var lang in GameIsoLanguages)
				yield return lang;
			// Free space is queried again on every enumeration rather than cached.
			if (PlatformInfoManager.Instance.CalculateFreeSpaceStorageBytes() < FreeSpaceWarningThreshold)
				yield return "low_space";

			if (PlatformInfoManager.Instance.IsLowEnd)
				yield return "low_end";

			if (PlatformInfoManager.Instance.IsEmulator)
				yield return "emulator";

		}

		IEnumerable<string> SupportManager.IEnvironment.EnumerateBreadcrumbs()
		{
			yield return $"DB ID: {SaveId}";
			var account = AuthorizationManager.Instance?.UserAccount;
			if (account != null)
				yield return $"{account.TypeId} ID: {account.AccountId}";
			yield return $"Device ID: {PlatformInfoManager.Instance.DeviceId}";
			yield return $"Device: {PlatformInfoManager.Instance.ModelId}";
			yield return $"Device RAM: {PlatformInfoManager.Instance.RamSizeBytes / 1024 / 1024}";
			yield return $"Time: {TimeManager.Instance.SystemNow.UtcDateTime:g}";
			yield return $"Game version: {PlatformInfoManager.Instance.BuildVersion}";
			yield return $"Level: {UserLevel}";
			if (InAppPurchaseManager.Instance != null)
			{
				// Reverse, Take(10), Reverse keeps the last ten logged purchases in logged order
				// and numbers them from 1. With 15 logged, entries 6 to 15 appear as 1 to 10.
				var purchasesInfo = string.Join("; ", InAppPurchaseManager.Instance.EnumerateLoggedPurchases().Reverse().Take(10).Reverse().Select((purchase, i) => $"{i + 1}: {purchase.StoreId} {purchase.Date:g} {purchase.Valueness}"));
				yield return $"InAppPurchases: {purchasesInfo}";
			}
			// At most 25 amounts are requested from the subclass and joined with commas; an empty
			// log leaves nothing after the label.
			var eranedCurrencyInfo = string.Join(", ", EnumerateLoggedEarnedSoftCurrency(EarnedCurrencyLimit).Select(count => count.ToString()));
			yield return $"EarnedCurrency: {eranedCurrencyInfo}";
			var spentCurrencyInfo = string.Join(", ", EnumerateLoggedSpentSoftCurrency(PurchasesForCurrencyLimit).Select(count => count.ToString()));
			yield return $"PurchasesForCurrency: {spentCurrencyInfo}";
			yield return $"Game: {GameName}";
			yield return $"Platform: {NativeEnvironment.Instance.GetSolvelixCommonPlatformId()}";
			yield return $"OS version: {PlatformInfoManager.Instance.SystemVersion}";
			yield return $"Language: {GameIsoLanguage}";
		}

		void SupportManager.IEnvironment.OnActivated() {}

		/// <summary>
		/// limit is the most logged amounts to return; the breadcrumbs pass 25 for each of the two
		/// methods.
		/// </summary>
		protected abstract IEnumerable<int> EnumerateLoggedEarnedSoftCurrency(int limit);
		protected abstract IEnumerable<int> EnumerateLoggedSpentSoftCurrency(int limit);
	}
}
