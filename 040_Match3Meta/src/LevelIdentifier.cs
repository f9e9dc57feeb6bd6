/*
 * Names a level's data file by a Guid key with an optional explicit file name. Equality and
 * hashing use only the key, so Filename never affects comparisons.
 */
using System;
using Yuzu;

namespace Match3.Meta
{
	public class LevelIdentifier : IEquatable<LevelIdentifier>
	{
		public static readonly LevelIdentifier Dummy = new LevelIdentifier();

		/// <summary>
		/// Serialized as a string under "Key". Setting it parses the text with the Guid
		/// constructor, which throws on malformed text.
		/// </summary>
		[YuzuMember("Key")]
		public string KeyReader
		{
			get => Key.ToString();
			set {
				Key = new Guid(value);
			}
		}
		public Guid Key { get; private set; }
		[YuzuMember]
		public string Filename = "";

		public LevelIdentifier(Guid levelKey)
		{
			Key = levelKey;
		}

		public LevelIdentifier() : this(Guid.Empty)
		{
		}

		public string GetFilename()
		{
			// Blank or whitespace Filename falls back to "<Key>.txt".
			return !string.IsNullOrWhiteSpace(Filename) ? Filename : $"{Key}.txt";
		}

		public bool Equals(LevelIdentifier other)
		{
			return this == other || other != null && this.Key.Equals(other.Key);
		}

		public override bool Equals(object other)
		{
			// Requires the exact same runtime type before comparing keys.
			return other != null && GetType() == other.GetType() && Equals(other as LevelIdentifier);
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}
	}
}
