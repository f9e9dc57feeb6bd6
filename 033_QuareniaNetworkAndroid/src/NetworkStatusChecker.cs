/*
 * Reports the device's current network connection on Android by reading the active network info
 * from the system ConnectivityManager. The constructor fetches that manager once from the native
 * activity, and both query methods reuse it. GetConnectionType maps a connected network to Mobile,
 * Wifi or Other, and GetIsNetworkAvailable turns the same connected test into a plain boolean.
 */
using System;
using Android.Content;
using Android.Net;
using Quarenia.Native.Android;

namespace Quarenia.Network.Android
{
    public class NetworkStatusChecker : INetworkConnectionChecker
    {
        private readonly ConnectivityManager connectivityManager;

        public NetworkStatusChecker()
        {
            // NativeEnvironment.Instance.Activity must be available before this checker is
            // constructed, because the service is looked up here and not on each call.
            connectivityManager = NativeEnvironment.Instance.Activity.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
        }

        public NetworkConnectionType GetConnectionType()
        {
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            // A null ActiveNetworkInfo means no active network, and the null-conditional check
            // reports it as None.
            if (networkInfo?.IsConnected == true)
            {
                switch (networkInfo.Type)
                {
                    case ConnectivityType.Mobile:
                        return NetworkConnectionType.Mobile;
                    case ConnectivityType.Wifi:
                        return NetworkConnectionType.Wifi;
                    // Connected through any other transport reports Other rather than None.
                    default:
                        return NetworkConnectionType.Other;
                }
            }

            return NetworkConnectionType.None;
        }

        public bool GetIsNetworkAvailable()
        {
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            // This is the same test GetConnectionType uses, so true here matches any result other
            // than None.
            return networkInfo?.IsConnected == true;
        }
    }
}
