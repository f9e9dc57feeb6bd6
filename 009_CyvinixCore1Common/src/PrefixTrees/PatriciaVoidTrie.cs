/*
 * Uses a Patricia trie as a set of strings: every key carries one shared placeholder value, and
 * serialization stores no payload. The trie can be written to a file and read back from the
 * current asset bundle.
 */
using Cyvinix.Core1.Common.TrieNet.PatriciaTrie;
using System.IO;
using System;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.PrefixTrees
{
	public class PatriciaVoidTrie:PatriciaTrie<PatriciaVoidTrie.Void>
	{
		private readonly Void voidValue = new Void();
		public class Void{}

		public void Add(string key)
		{
			Add(key, voidValue);
		}

		public bool TrySerializeToFile(string path)
		{
			try
			{
				using (var binaryWriter = new BinaryWriter(File.Open(path, FileMode.Create)))
				{
					// Values are written as nothing, so the file holds only the keys.
					SerializeTo(binaryWriter, (bw, value) => { });
					return true;
				}
			}
			catch (Exception)
			{
				// On any failure the possibly partial file is removed. A failure to remove it is
				// ignored, and the caller only sees false.
				try
				{
					File.Delete(path);
				}
				catch (Exception) { }
				return false;
			}
		}

		public static PatriciaVoidTrie DeserializeFromAssetBundle(string path)
		{
			PatriciaVoidTrie patriciaStringTrie;
			using (var f = AssetBundle.Current.OpenFileLocalized(path))
			{
				// Streams that are not already in memory are copied into a memory stream and
				// rewound to the start before reading.
				var ms = f as MemoryStream;
				if (ms == null)
				{
					ms = new MemoryStream();
					f.CopyTo(ms);
					ms.Seek(0, SeekOrigin.Begin);
				}
				using (var binaryReader = new BinaryReader(ms))
				{
					patriciaStringTrie = new PatriciaVoidTrie();
					// Each stored value comes back as this trie's shared placeholder, and nothing
					// is read for it.
					patriciaStringTrie.DeserializeFrom(binaryReader, binaryReader1 => patriciaStringTrie.voidValue);
					return patriciaStringTrie;
				}
			}
		}
	}
}
