/*
 * Network environment that logs each failed request's ToString as a warning.
 */
using Cyvinix.Core1.Common;
using Quarenia.Network;

namespace CyvaNex.Common.Network
{
	public class DefaultNetworkManagerEnvironment : INetworkEnvironment
	{
		public void OnError(INetworkRequest error)
		{
			Log.Instance.Warning(error.ToString());
		}
	}
}
