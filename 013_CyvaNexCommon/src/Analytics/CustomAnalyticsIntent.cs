using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core2.Common.Extensions;
using Cyvinix.Core2.Common.IntentSystem;
using Quarenia.Analytics;
using Yuzu;


namespace CyvaNex.Common.Analytics
{
	/// <summary>
	/// The type of intent, through which you can write your analytics.
	/// After receiving [Intent], you should cast it to the [CustomAnalyticsIntent] type.
	/// Then call the [Handle] method to write the event.
	/// </summary>
	public class CustomAnalyticsIntent : IIntent
	{
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public				string													EventName;
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public				PrivacyRegulationsSeverity								Severity;
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public				string[]												ConsumerTags;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public				Dictionary<string, object>								Features = new Dictionary<string, object>();


		[Obsolete("Yuzu Only")]
		public CustomAnalyticsIntent()
		{

		}

		/// <summary>
		/// Duplicate feature names throw from Dictionary.Add. Features are added before the other
		/// fields are set.
		/// </summary>
		public CustomAnalyticsIntent(string eventName, PrivacyRegulationsSeverity severity, string[] consumerTags, params (string, object)[] features)
		{
			foreach ((string featureName, object featureValue) in features)
				Features.Add(featureName, featureValue);
			ConsumerTags	= consumerTags;
			EventName		= eventName;
			Severity		= severity;
		}

		/// <summary>
		/// Features are sent as name and value pairs in dictionary order. AnalyticsManager.Instance
		/// must exist when this runs.
		/// </summary>
		public void Handle()
		{
			AnalyticsManager.Instance.TrackEvent(new CustomAnalyticsEvent(EventName, Severity, Features.Select(feature => (feature.Key, feature.Value)).ToArray()), ConsumerTags);
		}
	}
}
