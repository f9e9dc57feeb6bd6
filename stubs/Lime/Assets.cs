// Stand-in for the Lime engine: asset bundles (a folder on disk, packed bundles read as folders, aggregates) and the Yuzu-backed persistence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Yuzu;
using Yuzu.Json;

namespace Lime
{
	public abstract partial class AssetBundle : IDisposable
	{
		private static AssetBundle current;
		public static bool Initialized => current != null;

		public static AssetBundle Current
		{
			get => current ?? throw new Lime.Exception("AssetBundle.Current must be initialized before use.");
			set => current = value;
		}

		public static void SetCurrent(AssetBundle bundle, bool resetTexturePool = true) => Current = bundle;

		public static string CurrentLanguage { get; set; }

		public abstract Stream OpenFile(string path, FileMode mode = FileMode.Open);
		public abstract bool FileExists(string path);
		public abstract IEnumerable<string> EnumerateFiles(string path = null, string extension = null);
		public virtual DateTime GetFileLastWriteTime(string path) => DateTime.MinValue;
		public virtual void DeleteFile(string path) => throw new NotSupportedException();
		public virtual void ImportFile(string destinationPath, Stream stream) => throw new NotSupportedException();
		public virtual void Dispose() { }

		/// <summary>Opens the file of the current language (Localization/&lt;lang&gt;/path) if there is one.</summary>
		public Stream OpenFileLocalized(string path) => OpenFile(GetLocalizedPath(path));

		public string GetLocalizedPath(string path)
		{
			if (string.IsNullOrEmpty(CurrentLanguage))
				return path;
			var localized = Path.Combine(Path.GetDirectoryName(path) ?? "", CurrentLanguage, Path.GetFileName(path)).Replace('\\', '/');
			return FileExists(localized) ? localized : path;
		}

		public byte[] ReadFile(string path)
		{
			using var s = OpenFile(path);
			var ms = new MemoryStream();
			s.CopyTo(ms);
			return ms.ToArray();
		}

		protected static string Normalize(string path) => path?.Replace('\\', '/').TrimStart('/');
	}

	/// <summary>A bundle that is a folder on disk; paths are relative to it and use '/'.</summary>
	public partial class UnpackedAssetBundle : AssetBundle
	{
		public readonly string BaseDirectory;
		public UnpackedAssetBundle(string baseDirectory) { BaseDirectory = baseDirectory; }
		private string Full(string path) => Path.Combine(BaseDirectory, Normalize(path));

		public override Stream OpenFile(string path, FileMode mode = FileMode.Open)
		{
			if (mode != FileMode.Open)
				Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
			return new FileStream(Full(path), mode, mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite);
		}

		public override bool FileExists(string path) => File.Exists(Full(path));
		public override DateTime GetFileLastWriteTime(string path) => File.GetLastWriteTimeUtc(Full(path));
		public override void DeleteFile(string path) => File.Delete(Full(path));

		public override void ImportFile(string destinationPath, Stream stream)
		{
			using var f = OpenFile(destinationPath, FileMode.Create);
			stream.CopyTo(f);
		}

		public override IEnumerable<string> EnumerateFiles(string path = null, string extension = null)
		{
			if (!Directory.Exists(BaseDirectory))
				yield break;
			foreach (var f in Directory.EnumerateFiles(BaseDirectory, "*", SearchOption.AllDirectories)) {
				var rel = Path.GetRelativePath(BaseDirectory, f).Replace('\\', '/');
				if (path != null && !rel.StartsWith(Normalize(path)))
					continue;
				if (extension != null && !rel.EndsWith(extension))
					continue;
				yield return rel;
			}
		}
	}

	/// <summary>A packed bundle; here the "pack" is read as a folder on disk of the same name.</summary>
	public partial class PackedAssetBundle : UnpackedAssetBundle
	{
		public PackedAssetBundle(string path) : base(path)
		{
			if (!Directory.Exists(path))
				throw new FileNotFoundException("Asset bundle not found", path);
		}

		public static bool IsBundleCorrupted(string path) { if (Directory.Exists(path)) return false; try { using var z = System.IO.Compression.ZipFile.OpenRead(path); return false; } catch (System.Exception) { return true; } }
	}

	/// <summary>Several bundles seen as one; the last attached wins for a path.</summary>
	public partial class AggregateAssetBundle : AssetBundle
	{
		private readonly List<AssetBundle> bundles = new List<AssetBundle>();
		public AggregateAssetBundle(params AssetBundle[] bundles) { this.bundles.AddRange(bundles); }
		public void Attach(AssetBundle bundle) { lock (bundles) bundles.Add(bundle); }
		public void Detach(AssetBundle bundle) { lock (bundles) bundles.Remove(bundle); }

		private AssetBundle Owner(string path)
		{
			lock (bundles)
				return Enumerable.Reverse(bundles).FirstOrDefault(b => b.FileExists(path));
		}

		public override Stream OpenFile(string path, FileMode mode = FileMode.Open) =>
			(Owner(path) ?? throw new FileNotFoundException($"File not found in bundles: {path}", path)).OpenFile(path, mode);

		public override bool FileExists(string path) => Owner(path) != null;
		public override DateTime GetFileLastWriteTime(string path) => Owner(path)?.GetFileLastWriteTime(path) ?? DateTime.MinValue;

		public override IEnumerable<string> EnumerateFiles(string path = null, string extension = null)
		{
			List<AssetBundle> copy;
			lock (bundles)
				copy = bundles.ToList();
			return copy.SelectMany(b => b.EnumerateFiles(path, extension)).Distinct();
		}

		public override void Dispose()
		{
			foreach (var b in bundles)
				b.Dispose();
		}
	}

	/// <summary>Reads and writes objects through the Yuzu serializer in JSON or binary form.</summary>
	public partial class Persistence
	{
		public enum Format
		{
			Json,
			Binary,
		}

		public CommonOptions YuzuCommonOptions { get; }
		public JsonSerializeOptions YuzuJsonOptions { get; }

		/// <summary>The engine's own persistence (scenes, clones) takes types with no serialized members, as empty objects.</summary>
		public Persistence() : this(new CommonOptions { AllowEmptyTypes = true }, new JsonSerializeOptions()) { }

		public Persistence(CommonOptions commonOptions, JsonSerializeOptions jsonOptions)
		{
			YuzuCommonOptions = commonOptions;
			YuzuJsonOptions = jsonOptions;
		}

		public void WriteObject<T>(string path, Stream stream, T instance, Format format)
		{
			AbstractSerializer s = format == Format.Json
				? new JsonSerializer { Options = YuzuCommonOptions, JsonOptions = YuzuJsonOptions }
				: new Yuzu.Binary.BinarySerializer { Options = YuzuCommonOptions };
			s.ToStream(instance, stream);
		}

		public void WriteObjectToFile<T>(string path, T instance, Format format)
		{
			using var f = new FileStream(path, FileMode.Create);
			WriteObject(path, f, instance, format);
		}

		/// <summary>Reads from the stream, or from the file of the current asset bundle when the stream is null; the format is detected.</summary>
		public T ReadObject<T>(string path, Stream stream = null, object obj = null)
		{
			if (stream == null) {
				using var f = AssetBundle.Current.OpenFile(path);
				return ReadObject<T>(path, f, obj);
			}
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			var bytes = ms.ToArray();
			AbstractDeserializer d = IsBinary(bytes)
				? new Yuzu.Binary.BinaryDeserializer { Options = YuzuCommonOptions }
				: new JsonDeserializer { Options = YuzuCommonOptions, JsonOptions = YuzuJsonOptions };
			var input = new MemoryStream(bytes);
			return obj != null ? (T)d.FromStream(obj, input) : d.FromStream<T>(input);
		}

		public T ReadObjectFromFile<T>(string path, object obj = null)
		{
			using var f = File.OpenRead(path);
			return ReadObject<T>(path, f, obj);
		}

		public T ReadObjectFromBundle<T>(AssetBundle bundle, string path, object obj = null)
		{
			using var f = bundle.OpenFile(path);
			return ReadObject<T>(path, f, obj);
		}

		/// <summary>JSON starts (after a BOM and spaces) with a bracket, quote, digit or literal; the binary form starts with a small tag byte.</summary>
		private static bool IsBinary(byte[] bytes) => bytes.Length > 0 && bytes[0] < 7;

		public static Persistence Instance { get; set; } = new Persistence();
	}

	public partial class InternalPersistence : Persistence
	{
		public static new InternalPersistence Instance { get; set; } = new InternalPersistence();
	}
}
