using System;
using System.Collections.Generic;
using System.IO;

namespace Cyvinix.Core1.Common.TrieNet
{
	/// <summary>
	/// How a word relates to the keys of a trie.
	/// </summary>
	public struct TrieAnalysisResult
	{
		/// <summary>The word is a key.</summary>
		public bool FullMatch;

		/// <summary>The word is the start of a key (or a key).</summary>
		public bool WordIsPartOfDict;

		/// <summary>A key is the start of the word.</summary>
		public bool IsPartOfInputWord;

		/// <summary>The length of the longest key that starts the word; 0 when there is none.</summary>
		public int Depth;
	}
}

namespace Cyvinix.Core1.Common.TrieNet.PatriciaTrie
{
	/// <summary>
	/// A prefix tree of string keys with a value per key, which can be written to and read back
	/// from a binary stream.
	/// </summary>
	public class PatriciaTrie<TValue>
	{
		private sealed class TrieNode
		{
			public readonly SortedDictionary<char, TrieNode> Children = new SortedDictionary<char, TrieNode>();
			public bool HasValue;
			public TValue Value;
		}

		private TrieNode root = new TrieNode();

		public void Add(string key, TValue value)
		{
			var node = root;
			foreach (var c in key)
			{
				if (!node.Children.TryGetValue(c, out var next))
				{
					next = new TrieNode();
					node.Children.Add(c, next);
				}
				node = next;
			}
			node.HasValue = true;
			node.Value = value;
		}

		public bool IsEmpty() => root.Children.Count == 0 && !root.HasValue;

		public bool TryGetValue(string key, out TValue value)
		{
			var node = Find(key);
			value = node != null && node.HasValue ? node.Value : default;
			return node != null && node.HasValue;
		}

		/// <summary>
		/// Values of all keys that start with the query.
		/// </summary>
		public IEnumerable<TValue> Retrieve(string query)
		{
			var node = Find(query);
			return node == null ? Array.Empty<TValue>() : Collect(node, new List<TValue>());
		}

		public Cyvinix.Core1.Common.TrieNet.TrieAnalysisResult Analyze(string word)
		{
			var result = new Cyvinix.Core1.Common.TrieNet.TrieAnalysisResult();
			var node = root;
			var depth = 0;
			foreach (var c in word)
			{
				if (!node.Children.TryGetValue(c, out node))
				{
					break;
				}
				depth++;
				if (node.HasValue && depth < word.Length)
				{
					result.IsPartOfInputWord = true;
					result.Depth = depth;
				}
			}
			if (node != null && depth == word.Length)
			{
				result.WordIsPartOfDict = true;
				result.FullMatch = node.HasValue;
				if (node.HasValue)
				{
					result.Depth = depth;
				}
			}
			return result;
		}

		public void SerializeTo(BinaryWriter writer, Action<BinaryWriter, TValue> writeValue)
		{
			Write(root, writer, writeValue);
		}

		public void DeserializeFrom(BinaryReader reader, Func<BinaryReader, TValue> readValue)
		{
			root = Read(reader, readValue);
		}

		private TrieNode Find(string key)
		{
			var node = root;
			foreach (var c in key)
			{
				if (!node.Children.TryGetValue(c, out node))
				{
					return null;
				}
			}
			return node;
		}

		private static List<TValue> Collect(TrieNode node, List<TValue> result)
		{
			if (node.HasValue)
			{
				result.Add(node.Value);
			}
			foreach (var child in node.Children.Values)
			{
				Collect(child, result);
			}
			return result;
		}

		private static void Write(TrieNode node, BinaryWriter writer, Action<BinaryWriter, TValue> writeValue)
		{
			writer.Write(node.HasValue);
			if (node.HasValue)
			{
				writeValue(writer, node.Value);
			}
			writer.Write(node.Children.Count);
			foreach (var (c, child) in node.Children)
			{
				writer.Write(c);
				Write(child, writer, writeValue);
			}
		}

		private static TrieNode Read(BinaryReader reader, Func<BinaryReader, TValue> readValue)
		{
			var node = new TrieNode { HasValue = reader.ReadBoolean() };
			if (node.HasValue)
			{
				node.Value = readValue(reader);
			}
			for (var i = reader.ReadInt32(); i > 0; i--)
			{
				var c = reader.ReadChar();
				node.Children.Add(c, Read(reader, readValue));
			}
			return node;
		}
	}
}
