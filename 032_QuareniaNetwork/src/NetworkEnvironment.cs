/*
 * Reports request errors by writing the request and its error to the console.
 */
using System;

namespace Quarenia.Network
{
	public class NetworkEnvironment : INetworkEnvironment
	{
		public void OnError(INetworkRequest request)
		{
			Console.WriteLine(request);
			Console.WriteLine(request.Error);
		}
	}
}
