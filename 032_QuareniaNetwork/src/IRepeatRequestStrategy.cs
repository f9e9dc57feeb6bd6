using System;

namespace Quarenia.Network
{
    /// <summary>
    /// Strategy for setting the time for repeated requests.
    /// </summary>
    public interface IRepeatRequestStrategy
    {
        /// <summary>
        /// Evaluate whether you need to repeat the request
        /// </summary>
        /// <param name="request">An object containing information about the request</param>
        /// <param name="time">Time to repeat the request</param>
        bool NeedToRepeat(INetworkRequest request, out TimeSpan time);
    }
}
