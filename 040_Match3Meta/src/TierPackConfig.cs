/*
 * Yuzu-serializable entry for one level in a pack: its level identifier and a list of untyped
 * metadata objects. Order itself is not serialized and is written only as a zero-padded string.
 */
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Match3.Game;

namespace Match3.Meta
{
    public class TierPackConfig
    {
        public int Order;
        [YuzuMember] public LevelIdentifier Level;
        
        [YuzuMember("AnOrder")]
        public string ParsedOrder
        {
            // Serialized under the name "AnOrder", e.g. Order 7 gives "007". The setter discards
            // input, so deserializing never sets Order.
            get { return Order.ToString("000"); }
            set {}
        }

        public bool TryGetMetadata<T>(out T value)
            where T : class
        {
            // Returns the first entry whose type is T, or T derived from it.
            value = MetadataCollection.FirstOrDefault(metadata => metadata is T) as T;

            return value != null;
        }

        public T GetMetadata<T>()
            where T : class
        {
            if (!TryGetMetadata(out T value))
            {
                // When Level is null, the message ends without a key.
                throw new System.InvalidOperationException($"Metadata {typeof(T)} is absent in {nameof(TierPackConfig)} {Level?.Key}");
            }

            return value;
        }

        [YuzuMember]
        public List<object> MetadataCollection { get; private set; } = new List<object>();
    }
}
