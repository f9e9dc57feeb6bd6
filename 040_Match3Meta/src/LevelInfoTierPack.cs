/*
 * Holds one level as an ordered array of LevelInfo tiers plus a list of untyped metadata objects,
 * read from and written to a line-based text format. Loading finds lines beginning with "Tier" and
 * lets each new LevelInfo read its own section from the same reader. A "MetadataCollection:" line
 * begins a bracketed block, which is read across lines and deserialized. The Identifier is built
 * from the first tier's statistics key. The KB and branch flags are pushed down to every tier
 * whenever they are set. Clone round-trips the tiers through text, gives the copy fresh statistics
 * keys and registers it in LevelsConfigCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Yuzu;
using Match3.Game;

namespace Match3.Meta
{
    public class LevelInfoTierPack: IEnumerable<LevelInfo>, ICloneable
    {
        public int LevelIndex { get; set; } = -1;

        /// <summary>
        /// The setter copies the flag to every tier so the pack and its tiers agree.
        /// </summary>
        public bool IsKBLevel
        {
            get { return isKBLevel; }
            set
            {
                isKBLevel = value;
                foreach (var tier in tiers)
                {
                    tier.IsKbLevel = isKBLevel;
                }
            }
        }

        public bool IsBranchLevel
        {
            get { return isBranchLevel; }
            set
            {
                isBranchLevel = value;
                foreach (var tier in tiers)
                {
                    tier.IsBranchLevel = isBranchLevel;
                }
            }
        }

        public LevelIdentifier Identifier { get; set; }

        public List<object> MetadataCollection { get; private set; } = new List<object>();

        /// <summary>
        /// Reads only the first tier, so it throws when the pack has no tiers.
        /// </summary>
        public bool IsHard => tiers[0].IsHard;

        public int Count => tiers.Length;

        /// <summary>
        /// Load tier packs data from stream
        /// </summary>
        public static LevelInfoTierPack LoadTierPacksData(Stream stream, int levelIndex = -1, bool isKB = false)
        {
            List<LevelInfo> tiersInfo;
            List<object> metadata;
            // The success flag is ignored, so a stream with no tiers still yields a pack whose
            // tier array is empty.
            TryLoadTierPacksData(stream, out tiersInfo, out metadata);

            return new LevelInfoTierPack(tiersInfo, metadata, levelIndex, isKB);
        }

        private static bool TryLoadTierPacksData(Stream stream, out List<LevelInfo> tiers, out List<object> metadata)
        {
            var tierList = new List<LevelInfo>(0);
            var metadataList = new List<object>(0);
            using (var sr = new StreamReader(stream))
            {
                while (true)
                {
                    var line = sr.ReadLine();
                    if (line == null) break;

                    // "Tier 1" matches, but a bare "Tier" does not. LoadLevel consumes that tier's
                    // lines from sr, so this loop resumes after the tier body.
                    if (line.Length > 4 && line.Substring(0, 4) == "Tier")
                    {
                        var tierInfo = new LevelInfo();
                        tierInfo.LoadLevel(sr);
                        tierInfo.OnLoad();

                        tierList.Add(tierInfo);
                    }

                    if (line.StartsWith(MetadataCollectionTag)) 
                    {
                        if (TryLoadMetadata(line, sr, out var loadedMetadata)) 
                        {
                            metadataList.AddRange(loadedMetadata);
                        }
                    }
                }

                tiers = tierList;
                metadata = metadataList;

                // True when either list has entries; both lists are non-null at this point.
                return !(tiers?.Count == 0) || !(metadata?.Count == 0);
            }
        }

        public LevelInfoTierPack(IEnumerable<LevelInfo> tiers, IEnumerable<object> metadata, int levelIndex, bool isKB)
            : this(tiers, metadata, setIsKb: isKB)
        {
            this.LevelIndex = levelIndex;
        }

        private LevelInfoTierPack(IEnumerable<LevelInfo> tiers, IEnumerable<object> metadata, bool? setIsKb)
        {
            // Copied into an array; the indexer setter replaces elements of this array.
            this.tiers = tiers.ToArray();

            MetadataCollection.AddRange(metadata);

            // A pack without tiers gets a random identifier instead of a statistics key.
            var key = this.tiers.Length > 0 ? this.tiers[0].StatisticsKey : Guid.NewGuid();
            this.Identifier = new LevelIdentifier(key);

            SetKB(setIsKb);
        }

        private void RecreateStatisticKeys()
        {
            foreach (var tier in tiers)
                tier.StatisticsKey = Guid.NewGuid();

            // The identifier follows the new first key, so the copy no longer matches its source
            // in the cache. Throws when there are no tiers.
            Identifier = new LevelIdentifier(tiers[0].StatisticsKey);
        }

        /// <summary>
        /// Null means the flag is inferred from the tiers, and mixed flags throw. Example: tiers
        /// flagged [true, true] set isKB true and isNotKB false, so the result is IsKBLevel true;
        /// [true, false] sets both true and throws.
        /// </summary>
        private void SetKB(bool? setIsKB)
        {
            if (tiers.Length == 0)
            {
                return;
            }

            if (setIsKB.HasValue)
            {
                IsKBLevel = setIsKB.Value;

                return;
            }

            var isKB = false;
            var isNotKB = false;

            foreach (var tier in tiers)
            {
                isKB = isKB || tier.IsKbLevel;
                isNotKB = isNotKB || !tier.IsKbLevel;
            }

            // The two flags can only be equal when both are true, because an empty pack returned
            // earlier.
            if (isKB == isNotKB)
            {
                throw new ArgumentException("all or no one tiers must be marked as KB");
            }

            IsKBLevel = isKB;
        }

        public LevelInfo this[int tier]{ get { return tiers[tier]; } set { tiers[tier] = value; } }

        public void SaveTiers(TextWriter w)
        {
            for (int ti = 0; ti < tiers.Length; ++ti)
            {
                // Every tier is given the first tier's IsHard before it is written. The one-based
                // "Tier n" header is what the loader's "Tier" prefix check looks for.
                tiers[ti].IsHard = IsHard;
                w.WriteLine($"Tier {ti + 1}");

                tiers[ti].SaveLevel(w);
            }
        }
        

        /// <summary>
        /// Disposing the StreamWriter also closes the stream it was given.
        /// </summary>
        public void SaveTiers(Stream stream)
        {
            using (var sw = new StreamWriter(stream))
            {
                SaveTiers(sw);
            }
        }

        public override string ToString()
        {
            // Example: a KB pack with index 4 prints "[KB][4]".
            return $"{(IsKBLevel ? "[KB]" : "")}[{LevelIndex}]";
        }

        public IEnumerator<LevelInfo> GetEnumerator()
        {
            return ((IEnumerable<LevelInfo>)tiers).GetEnumerator();
        }
 
        IEnumerator IEnumerable.GetEnumerator()
        {
            return tiers.GetEnumerator();
        }
        
        public LevelInfoTierPack Clone()
        {
            // SaveTiers writes no metadata, so the copy loads with an empty metadata list. The
            // list is copied on the next lines; the objects in it are shared.
            var newLevel = DeepCopy(this);
            newLevel.RecreateStatisticKeys();
            newLevel.MetadataCollection = new List<object>(this.MetadataCollection);

            // Fresh keys keep this Add from hitting an identifier that is already strongly cached.
            LevelsConfigCache.Instance.Add(newLevel);
            return newLevel;
        }

        private static LevelInfoTierPack DeepCopy(LevelInfoTierPack source)
        {
            // The writer is flushed but not disposed, so the stream stays open for reading.
            // LoadTierPacksData disposes its reader, which closes it.
            var mem = new MemoryStream();

            var writer = new StreamWriter(mem);
            source.SaveTiers(writer);
            writer.Flush();

            mem.Position = 0;

            // The KB flag is passed explicitly, so it is set on the copy rather than inferred from
            // the tiers.
            return LoadTierPacksData(mem, source.LevelIndex, source.IsKBLevel);
        }

        object ICloneable.Clone()
		{
			return Clone();
		}

        public bool TryGetMetadata<T>(out T value)
            where T: class
        {
            // Returns the first entry whose type is T, or T derived from it; later matches are
            // ignored.
            value = MetadataCollection.FirstOrDefault(metadata => metadata is T) as T;

            return value != null;
        }

        public T GetMetadata<T>()
            where T : class
        {
            if (!TryGetMetadata(out T value))
            {
                throw new InvalidOperationException($"Metadata {typeof(T)} is absent in {nameof(TierPackConfig)}");
            }

            return value;
        }

        /// <summary>
        /// Appends lines, starting with the tag line, until the '[' and ']' counts first match
        /// after at least one '['. Example: "MetadataCollection: [", "  x", "]" stops at the third
        /// line with 1 open and 1 closed. Without any '[' it reads to the end of the reader. Lines
        /// are joined without newlines, and the tag is stripped before deserializing.
        /// </summary>
        private static bool TryLoadMetadata(string startLine, TextReader reader, out List<object> metadata)
        {
            var stringBuilder = new StringBuilder();

            var openBracketsCounter = 0;
            var closedBracketsCounter = 0;

            for (var line = startLine; line != null; line = reader.ReadLine()) 
            {
                openBracketsCounter += line.Count(c => c == '[');
                closedBracketsCounter += line.Count(c => c == ']');

                stringBuilder.Append(line);

                if (openBracketsCounter > 0 && openBracketsCounter == closedBracketsCounter)
                    break;
            }

            PersistenceLibrary.ForAlterFormattedSettings.TryRead(stringBuilder.Remove(0, MetadataCollectionTag.Length).ToString(), out List<object> collection);
            // A failed read leaves collection null, which is reported as false.
            if (collection != null) 
            {
                metadata = collection;

                return true;
            }

            metadata = null;
            return false;
        }

        private readonly LevelInfo[] tiers;
        private bool isKBLevel;
        private bool isBranchLevel;
        private const string MetadataCollectionTag = "MetadataCollection:";
    }
}
