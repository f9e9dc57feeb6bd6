/*
 * Immutable settings that decide how a request is batched, cached, held in its batch and repeated.
 * Default means no batching, no cache, no context provider, GCAfterComplete and no repeat
 * strategy.
 */
using System;
using System.Text;

namespace Quarenia.Network
{
    public class RequestParams
    {
        public readonly BatchingType BatchingType;
        public readonly CachingType CachingType;
        /// <summary>
        /// Type of context that should be associated with batching, caching and response handling
        /// </summary>
        public readonly Func<string> ContextProvider;

        public readonly ClearMethod ClearMethod;
        public readonly IRepeatRequestStrategy? RepeatStrategy;

        /// <summary>
        /// Shared instance; its fields are readonly, so callers cannot change it.
        /// </summary>
        public static readonly RequestParams Default = new RequestParams(BatchingType.NoBatch, CachingType.NoCache, null);

        public RequestParams(BatchingType batchingType, CachingType cachingType, Func<string>? contextProvider, ClearMethod clearMethod = ClearMethod.GCAfterComplete, IRepeatRequestStrategy? repeatStrategy = null)
        {
            BatchingType = batchingType;
            CachingType = cachingType;
            ContextProvider = contextProvider;
            ClearMethod = clearMethod;
            RepeatStrategy = repeatStrategy;
        }

        /// <summary>
        /// Lists every setting except the context provider.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            s.AppendLine($"BatchingType: {BatchingType}");
            s.AppendLine($"CachingType: {CachingType}");
            s.AppendLine($"ClearMethod: {ClearMethod}");
            s.AppendLine($"RepeatStrategy: {RepeatStrategy}");

            return s.ToString();
        }
    }
}
