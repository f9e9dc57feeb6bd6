/*
 * Carries an analytics event as an intent: Yuzu-serialized fields hold the event type, privacy
 * severity, consumer tags and two feature maps, and Handle turns them into a SpecialAnalyticsEvent
 * that it passes with the tags to AnalyticsManager.Instance.TrackEvent.
 */
using Cyvinix.Core2.Common.IntentSystem;
using Quarenia.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;

namespace CyvaNex.Common.Analytics
{
	public class SpecialAnalyticsIntent : IIntent
	{
		[YuzuMember]
		[Obsolete("Yuzu Only")] public Dictionary<AnalyticsEventParameterName, object> Features;

		[YuzuMember]
		[Obsolete("Yuzu Only")] public Dictionary<string, object> AdditionalFeatures;

		[YuzuMember]
		[Obsolete("Yuzu Only")] public readonly AnalyticsEventType Type;

		[YuzuMember]
		[Obsolete("Yuzu Only")] public PrivacyRegulationsSeverity Severity;

		[YuzuMember]
		[Obsolete("Yuzu Only")] public string[] ConsumerTags;

		[Obsolete("Yuzu Only")]
		public SpecialAnalyticsIntent ()
		{
			// Starts with an empty Features map, while AdditionalFeatures stays null, which Handle
			// allows.
			Features = new Dictionary<AnalyticsEventParameterName, object>();
		}

		public SpecialAnalyticsIntent (
			AnalyticsEventType type,
			PrivacyRegulationsSeverity severity,
			string[] consumerTags,
			Dictionary<AnalyticsEventParameterName, object> features,
			Dictionary<string, object> additionalFeatures)
		{
			// A null features map becomes empty so that Handle can still enumerate it.
			Features = features ?? new Dictionary<AnalyticsEventParameterName, object>();
			AdditionalFeatures = additionalFeatures;
			ConsumerTags = consumerTags;
			Type = type;
			Severity = severity;
		}

		public SpecialAnalyticsIntent (
			AnalyticsEventType type,
			PrivacyRegulationsSeverity severity,
			string[] consumerTags,
			params (AnalyticsEventParameterName, object)[] features)
		{
			Features = new Dictionary<AnalyticsEventParameterName, object>();
			// Add throws on a repeated name, so two tuples with the same name fail here; this
			// constructor leaves AdditionalFeatures null.
			foreach (var (name, value) in features)
				Features.Add(name, value);
			ConsumerTags = consumerTags;
			Type = type;
			Severity = severity;
		}

		public void Handle ()
		{
			var aEvent = new SpecialAnalyticsEvent(Type, Severity, Features.Select(feature => (feature.Key, feature.Value)).ToArray());
			// Each entry is written by indexer, so a key already in the event's additional
			// features is overwritten.
			if (AdditionalFeatures != null)
				foreach (var feature in AdditionalFeatures)
					aEvent.AdditionalFeatures[feature.Key] = feature.Value;

			AnalyticsManager.Instance.TrackEvent(aEvent, ConsumerTags);
		}
	}
}
