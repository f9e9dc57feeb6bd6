// Stand-in for the Yuzu serialization library: the same tree as JSON, written with a BinaryWriter.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Yuzu.Binary
{
	/// <summary>
	/// These tag bytes are this stub's own layout, not the real Yuzu binary format, so neither can
	/// read what the other writes.
	/// </summary>
	internal enum Tag : byte { Null, False, True, String, Number, List, Object }

	public partial class BinarySerializer : AbstractSerializer
	{
		internal override Json.JsonSaveClass SaveClass => Json.JsonSaveClass.Unknown;

		public override void ToStream(object obj, Stream stream)
		{
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true)) {
				Write(writer, ToTree(obj));
			}
		}

		private static void Write(BinaryWriter w, object node)
		{
			switch (node) {
				case null: w.Write((byte)Tag.Null); break;
				case bool b: w.Write((byte)(b ? Tag.True : Tag.False)); break;
				case string s: w.Write((byte)Tag.String); w.Write(s); break;
				case Num n: w.Write((byte)Tag.Number); w.Write(n.Raw); break;
				case List<object> list:
					w.Write((byte)Tag.List);
					w.Write(list.Count);
					list.ForEach(i => Write(w, i));
					break;
				case Dictionary<string, object> dict:
					w.Write((byte)Tag.Object);
					w.Write(dict.Count);
					foreach (var kv in dict) {
						w.Write(kv.Key);
						Write(w, kv.Value);
					}
					break;
			}
		}
	}

	public partial class BinaryDeserializer : AbstractDeserializer
	{
		internal override object ReadTree(Stream stream)
		{
			using (var reader = new BinaryReader(stream, Encoding.UTF8, true)) {
				return Read(reader);
			}
		}

		private static object Read(BinaryReader r)
		{
			var tag = (Tag)r.ReadByte();
			switch (tag) {
				case Tag.Null: return null;
				case Tag.False: return false;
				case Tag.True: return true;
				case Tag.String: return r.ReadString();
				case Tag.Number: return new Num(r.ReadString());
				case Tag.List:
					var list = new List<object>();
					for (var i = r.ReadInt32(); i > 0; i--) {
						list.Add(Read(r));
					}
					return list;
				case Tag.Object:
					var dict = new Dictionary<string, object>();
					for (var i = r.ReadInt32(); i > 0; i--) {
						var key = r.ReadString();
						dict[key] = Read(r);
					}
					return dict;
				default: throw new YuzuException("Binary: unknown tag " + tag);
			}
		}
	}
}
