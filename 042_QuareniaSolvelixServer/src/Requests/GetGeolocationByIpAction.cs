/*
 * Posts an empty JSON body to the server's GeoIp endpoint and reads the country and IP address
 * from the reply.
 */
using Quarenia.Network.RequestActions;
using System.Net.Http;
using System;
using System.IO;
using System.Text;
using Yuzu;
using Yuzu.Json;

namespace Quarenia.Solvelix.Server.Requests
{
	public class GetGeolocationByIpAction : SimpleHttpRequestAction
	{
		/// <summary>
		/// Needs SolvelixServer to be initialized first, or Instance is null.
		/// </summary>
		public GetGeolocationByIpAction() : base(new Uri(Path.Combine(SolvelixServer.Instance.Config.ServerUrl, "GeoIp")), HttpRequestType.Post, new StringContent(string.Empty, Encoding.UTF8, "application/json"))
		{

		}
		
		/// <summary>
		/// Reply shape; its setters and constructor are meant for Yuzu only.
		/// </summary>
		public class GeolocationByIpResult
		{
			private string country;
			[YuzuMember("country")]
			public string Country
			{
				get
				{
					return country;
				}
				[Obsolete("Yuzu only")]
				set
				{
					country = value;
				}
			}

			private string ip;
			[YuzuMember("ip")]
			public string Ip
			{
				get
				{
					return ip;
				}
				[Obsolete("Yuzu only")]
				set
				{
					ip = value;
				}
			}

			[Obsolete("Yuzu only")]
			public GeolocationByIpResult() { }
		}

		/// <summary>
		/// Uses ServerUnwrappedResponseHandler, unlike the ServerResponseHandler of the other
		/// requests here.
		/// </summary>
		public static readonly ServerUnwrappedResponseHandler<GeolocationByIpResult> DefaultHandler = new ServerUnwrappedResponseHandler<GeolocationByIpResult>();
	}
}
