// Stand-in for the Lime engine: the members Match3.Meta (040) calls that the other stand-in files lack; list views hold their items, settings are written as JSON.
using System.Collections.Generic;
using System.IO;

namespace Lime
{
	public partial class ListView
	{
		public void Remove(Widget item) => Content.Nodes.Remove(item);

		public void Clear() => Content.Nodes.Clear();

		public void AddRange(IEnumerable<Widget> items)
		{
			foreach (var item in items)
				Add(item);
		}
	}

	public partial class Persistence
	{
		public void WriteObject<T>(string path, Stream stream, T instance) => WriteObject(path, stream, instance, Format.Json);
	}
}
