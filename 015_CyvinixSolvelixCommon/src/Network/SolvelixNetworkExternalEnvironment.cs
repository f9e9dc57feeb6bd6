/*
 * Supplies the client's IP address and country code to NetworkManager by asking the server for
 * geolocation by IP. The subscription helper receives two callbacks: one starts the geolocation
 * request, and the other disposes it. Changed is raised on each successful completion of that
 * request.
 */
namespace Cyvinix.Solvelix.Common.Network
{
    using Cyvinix.Core1.Common.Utils;
    using Quarenia.Network;
    using Quarenia.Solvelix.Server.Requests;
    using static Quarenia.Solvelix.Server.Requests.GetGeolocationByIpAction;
    using System;
    using NetworkManager = CyvaNex.Common.Network.NetworkManager;

    public class SolvelixNetworkExternalEnvironment : NetworkManager.IExternalEnvironment
    {
        readonly SubscriptionHelper changed;
        private NetworkRequest<GeolocationByIpResult> request;

        SubscriptionHelper NetworkManager.IExternalEnvironment.Changed => changed;
        /// <summary>
        /// Reads "undefined" until a request exists and has a response; the same applies to
        /// CountryCode.
        /// </summary>
        string NetworkManager.IExternalEnvironment.IpAddress => request?.Response?.Ip ?? "undefined";
        string NetworkManager.IExternalEnvironment.CountryCode => request?.Response?.Country ?? "undefined";

        public SolvelixNetworkExternalEnvironment()
        {
            this.changed = new BasicSubscriptionHelper(
                nameof(SolvelixNetworkExternalEnvironment),
                64,
                onSubscribed: null,
                onUnsubscribed: null,
                () =>
                {
                    // DirectManager is used, and ClearMethod.Manual means the request stays alive
                    // until the Dispose call in the second callback. MissingUpdate caching applies
                    // to the response.
                    this.request = NetworkManager.Instance.DirectManager.ExecuteRequest(
                        new GetGeolocationByIpAction(),
                        GetGeolocationByIpAction.DefaultHandler,
                        new RequestParams(
                            BatchingType.NoBatch,
                            CachingType.MissingUpdate,
                            null,
                            ClearMethod.Manual,
                            RepeatRequestStrategies.ExponentialBackoff(
                                true,
                                TimeSpan.FromSeconds(5.0f),
                                2,
                                -1)));

                    this.request.Changed += innerRequest =>
                    {
                        if (!innerRequest.IsCompeteSuccessful)
                            return;

                        // Failed attempts raise nothing, so subscribers only hear about a response
                        // that has values to read.
                        this.changed?.Notify();
                    };
                },
                () =>
                {
                    this.request.Dispose();
                });
        }
    }
}
