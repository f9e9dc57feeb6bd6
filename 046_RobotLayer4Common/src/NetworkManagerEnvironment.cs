/*
 * Supplies the network manager's IPv6 settings: the server address from the Solvelix helper, a
 * fixed 300-second refresh interval, and a JSON handler for IPv6 request results.
 */
using System;
using static CyvaNex.Common.Network.NetworkManager;
using Cyvinix.Solvelix.Common.Network;
using Quarenia.Network;
using Quarenia.Solvelix.Server.Requests;

namespace Robot.Layer4.Common
{
	public class NetworkManagerEnvironment : IEnvironment
	{
		string IEnvironment.IpV6ServerAddress
		{
			get
			{
				return SolvelixNetworkEnvironmentHelper.IpV6ServerAddress;
			}
		}

		TimeSpan IEnvironment.IpV6UpdateIntervalSeconds
		{
			get
			{
				return TimeSpan.FromSeconds(300.0);
			}
		}

		IResponseHandler<IpV6RequestResult> IEnvironment.IpV6ResponseHandler
		{
			get
			{
				return new JsonResponseHandler<IpV6RequestResult>();
			}
		}
	}
}
