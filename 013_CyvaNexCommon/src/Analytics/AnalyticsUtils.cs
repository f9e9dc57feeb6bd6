/*
 * Reduces a feature dictionary to the shortest string that still carries its value: null for a
 * null or empty map, the lone value as text for a single entry, and JSON of the whole map
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Yuzu;


namespace CyvaNex.Common.Analytics
{
	public static class AnalyticsUtils
	{
		public static string ConvertJsonToSimplestStringForKeyValue(Dictionary<string, object> json)
		{
			if (json == null || json.Count == 0)
				return null;

			if (json.Count == 1)
			{
				object featureValueCounted = json.Values.First();

				// A single collection-valued entry is still written as JSON, so {"ids": [1,2]}
				// yields the array text and not the list type's ToString.
				if (featureValueCounted is IDictionary || featureValueCounted is ICollection)
					return PersistenceLibrary
							.ForCommon
							.WriteToString(featureValueCounted, Lime.Persistence.Format.Json);
				if (featureValueCounted == null)
					return null;

				return featureValueCounted.ToString();
			}

			return PersistenceLibrary.ForCommon.WriteToString(json, Lime.Persistence.Format.Json);
		}
	}
}
