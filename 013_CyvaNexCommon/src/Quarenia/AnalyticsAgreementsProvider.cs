/*
 * Ties the analytics license flag to a set of availability conditions loaded from a settings node.
 * Activate loads the conditions and subscribes, writing the check result to AnalyticsManager on
 * each change. Deactivate clears the flag and drops the subscription.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Quarenia.Analytics;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Quarenia
{
	public class AnalyticsAgreementsProvider
	{
		[TangerineRegisterNode(CanBeRoot = true)]
		[TangerineMenuPath("Custom/Setup/")]
		public class AnalyticsAgreementsSettings : Frame
		{
			[YuzuMember]
			public AvailabilityConditions AgreementConditions { get; [Obsolete("Yuzu Only")] set; }
		}

		private readonly string configPath;

		private IConditionsSubscription subscription;

		/// <summary>
		/// Never reset, so Activate throws on a second call even after Deactivate.
		/// </summary>
		private bool isActivated;

		public AnalyticsAgreementsProvider(string configPath)
		{
			this.configPath = configPath;
		}

		public void Activate()
		{
			if (isActivated)
			{
				throw new InvalidOperationException($"{nameof(AnalyticsAgreementsProvider)} already activated");
			}

			isActivated = true;

			var settings =
				Node.Load<AnalyticsAgreementsSettings>(configPath);

			settings.AgreementConditions.Subscribe(out subscription, () => { AnalyticsManager.Instance.LicenseAgreementsAccepted = subscription.Check(); });
		}

		public void Deactivate()
		{
			AnalyticsManager.Instance.LicenseAgreementsAccepted = false;
			subscription?.Unsubscribe();
			subscription = null;
		}
	}
}
