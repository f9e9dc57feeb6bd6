/*
 * Analytics consumer that turns each tracked event into one multi-line Info log message. Prepare,
 * Activate and Deactivate do nothing, so only TrackEvent has an effect. Special events print their
 * type, custom events their type and name, and each feature adds its own args line under that
 * header.
 */
using System;
using System.Text;
using Cyvinix.Core1.Common;
using Quarenia.Analytics;
using Lime;
using Log = Cyvinix.Core1.Common.Log;


namespace CyvaNex.Common.Analytics
{
	public class LogAnalyticsConsumer : IAnalyticsConsumer
	{
		void IAnalyticsConsumer.Prepare(Action<Action> a) { }

		void IAnalyticsConsumer.Activate() { }

		void IAnalyticsConsumer.Deactivate() { }

		void IAnalyticsConsumer.TrackEvent(global::Quarenia.Analytics.AnalyticsEvent @event)
		{
			StringBuilder resultMessage = new StringBuilder();

			// An event of any other subtype matches neither case and leaves the builder empty, yet
			// an empty message is still logged below.
			switch (@event)
			{
				case global::Quarenia.Analytics.SpecialAnalyticsEvent specialEvent:
					resultMessage.Append($"[AnalyticsManager] processed new special event [{specialEvent.Type}]");

					foreach ((global::Quarenia.Analytics.AnalyticsEventParameterName parameterName, object parameterValue)
							in specialEvent.Features)
					{
						resultMessage.Append($"\n[AnalyticsManager][{specialEvent.Type}] args: <{parameterName} : {parameterValue}>");
					}
					break;
				case global::Quarenia.Analytics.CustomAnalyticsEvent customEvent:
					resultMessage.Append($"[AnalyticsManager] processed new custom event [{customEvent.Type}][{customEvent.EventName}]");

					foreach ((string parameterName, object parameterValue)
							in customEvent.Features)
					{
						resultMessage.Append($"\n[AnalyticsManager][{customEvent.Type}] args: <{parameterName} : {parameterValue}>");
					}
					break;
			}

			Log.Instance.Info(resultMessage.ToString());
		}
	}
}
