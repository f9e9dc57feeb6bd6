using System;

namespace Quarenia.Network
{
    /// <summary>
    /// NetworkRequest interface
    /// </summary>
	public interface INetworkRequest : IDisposable
	{
        /// <summary>
        /// See Quarenia.Network.RequestParams
        /// </summary>
        RequestParams RequestParams { get; }
        /// <summary>
        /// See Quarenia.Network.IRequestAction
        /// </summary>
        IRequestAction RequestAction { get; }

        /// <summary>
        /// Parameter indicating the progress of the download from the internet.
        /// </summary>
		float ResponseProgress { get; set; }
        /// <summary>
        /// The size of the request submitted for download from the Internet
        /// </summary>
        long ResponseTotalSize { get; set; }
        /// <summary>
        /// Uploaded size of data loaded from the Internet
        /// </summary>
        long ResponseAvailableSize { get; set; }
        /// <summary>
        /// Downloaded request from the Internet
        /// </summary>
        bool IsResponseAvailable { get; set; }
        /// <summary>
        /// The request has been loaded from the cache - see Quarenia.Network.IRequestCache
        /// </summary>
        bool IsResponseByCache { get; set; }
        /// <summary>
        /// Updated request
        /// </summary>
        bool IsResponseUpdating { get; set; }
        /// <summary>
        /// The request has been disposed
        /// </summary>
        bool IsDisposed { get; }
        /// <summary>
        /// The request has activated
        /// </summary>
        bool IsActive { get; }
        /// <summary>
        /// If an error occurs during the request, then the parameter is not NULL, see Quarenia.Network.INetworkError
        /// </summary>
        INetworkError Error { get; set; }

        /// <summary>
        /// Redeclared so every request exposes a readable description; implementations are expected
        /// to override the default object text, which only names the type.
        /// </summary>
        string ToString();
    }
}
