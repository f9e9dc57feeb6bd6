// Stand-in for the Lime engine: what the model materials library and the DLC bundles call (gradients, material and texture state, packed bundle files with a manifest and patches); the GPU does nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Yuzu;
using Yuzu.Json;

namespace Lime
{
	public partial interface IMaterialSkin
	{
	}

	public enum SkinningMode
	{
		Default,
		Linear,
		DualQuaternion,
	}

	public partial class GradientControlPoint
	{
		public Color4 Color { get; set; }
		public float Position { get; set; }
		public GradientControlPoint(Color4 color, float position) { Color = color; Position = position; }
	}

	/// <summary>Colour stops by position; it orders its own points and hashes by their values.</summary>
	public partial class ColorGradient : List<GradientControlPoint>, IComparer<GradientControlPoint>
	{
		public ColorGradient(Color4 start, Color4 end)
		{
			Add(new GradientControlPoint(start, 0));
			Add(new GradientControlPoint(end, 1));
		}

		public int Compare(GradientControlPoint a, GradientControlPoint b) => a.Position.CompareTo(b.Position);

		public override int GetHashCode()
		{
			var hash = new HashCode();
			foreach (var p in this) {
				hash.Add(p.Color);
				hash.Add(p.Position);
			}
			return hash.ToHashCode();
		}
	}

	public enum TextureWrapMode
	{
		Clamp,
	}

	public enum TextureFilter
	{
		Linear,
	}

	public partial class TextureParams
	{
		public TextureWrapMode WrapMode { get; set; }
		public TextureFilter MinMagFilter { get; set; }
	}

	public partial class Texture2D
	{
		public TextureParams TextureParams { get; set; }
		public bool IsDisposed => false;
		public void LoadImage(Color4[] pixels, int width, int height) => ImageSize = new Size(width, height);
	}

	public partial class CommonMaterial
	{
		public static bool ShadowsRenderingMode { get; set; }
	}

	public static partial class Renderer
	{
		public static Matrix44 WorldView { get; set; } = Matrix44.Identity;
		public static Matrix44 WorldViewProjection { get; set; } = Matrix44.Identity;
		public static Color4 ColorFactor { get; set; } = Color4.White;
		public static Matrix44 FixupWVP(Matrix44 projection) => projection;
	}

	public partial class ShaderParams
	{
		public void Set<T>(ShaderParamKey<T> key, T[] value, int count) => values[key.Name] = value.Take(count).ToArray();
	}

	public partial class ShaderProgram
	{
		public ShaderProgram(IEnumerable<Shader> shaders, IEnumerable<ShaderProgram.AttribLocation> attribLocations, IEnumerable<ShaderProgram.Sampler> samplers, object options)
			: this(shaders, attribLocations, samplers) { }
	}

	public static partial class BlendingExtensions
	{
		public static BlendState GetBlendState(this Blending blending, bool premultipliedAlpha) => blending.GetBlendState();
	}

	public static partial class PlatformRenderer
	{
		public static ITexture[] Textures { get; } = new ITexture[8];
		public static void SetTexture(int stage, ITexture texture) => Textures[stage] = texture;
		public static void SetTextureLegacy(int stage, ITexture texture) => Textures[stage] = texture;
	}

	public static partial class Debug
	{
		public static void Write(string message) => Console.WriteLine(message);
	}

	[Flags]
	public enum AssetBundleFlags
	{
		None = 0,
		Writable = 1,
	}

	/// <summary>
	/// A packed bundle file is a zip archive here; opening it unpacks it into a temporary folder that
	/// is read like a folder bundle. A folder path is read in place.
	/// </summary>
	public partial class PackedAssetBundle
	{
		private readonly string packPath;
		private readonly AssetBundleFlags flags;

		public PackedAssetBundle(string path, AssetBundleFlags flags) : base(Unpack(path))
		{
			packPath = path;
			this.flags = flags;
		}

		/// <summary>A bundle packed into a resource of one of the app's assemblies, unpacked like a pack file.</summary>
		public PackedAssetBundle(string resourceId, string resourceAssemblyName) : base(Unpack(resourceId, () =>
			(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == resourceAssemblyName) ?? Assembly.Load(resourceAssemblyName))
				.GetManifestResourceStream(resourceId) ?? throw new FileNotFoundException("Asset bundle not found", resourceId)))
		{
			packPath = resourceId;
		}

		private static string Unpack(string path) => Directory.Exists(path) ? path : Unpack(path, () => File.OpenRead(path));

		private static string Unpack(string path, Func<Stream> open)
		{
			var folder = Path.Combine(Path.GetTempPath(), "lime-packs", Guid.NewGuid().ToString("N"));
			// A bundle the app never disposes is removed when the app ends.
			AppDomain.CurrentDomain.ProcessExit += (_, _) => {
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			};
			try {
				using var pack = open();
				ZipFile.ExtractToDirectory(pack, folder);
			} catch (System.Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException) {
				throw new Lime.Exception("Can't open asset bundle '{0}': {1}", path, e.Message);
			}
			return folder;
		}

		public override void Dispose()
		{
			if (packPath != null && BaseDirectory != packPath && Directory.Exists(BaseDirectory))
				Directory.Delete(BaseDirectory, true);
		}

		/// <summary>Writes every file of the patch (its manifest too) over this bundle and saves the pack.</summary>
		public void ApplyPatch(PackedAssetBundle patch)
		{
			if ((flags & AssetBundleFlags.Writable) == 0)
				throw new InvalidOperationException("Asset bundle is read-only: " + packPath);
			foreach (var file in patch.EnumerateFiles()) {
				using var s = patch.OpenFile(file);
				ImportFile(file, s);
			}
			if (File.Exists(packPath)) {
				File.Delete(packPath);
				ZipFile.CreateFromDirectory(BaseDirectory, packPath);
			}
		}

		public partial class Manifest
		{
			public const string FileName = "Manifest.json";

			[YuzuMember]
			public int? BundleVersion { get; set; }

			public static Manifest Create(AssetBundle bundle)
			{
				if (!bundle.FileExists(FileName))
					return new Manifest();
				using var reader = new StreamReader(bundle.OpenFile(FileName));
				try {
					return new JsonDeserializer().FromString<Manifest>(reader.ReadToEnd());
				} catch (YuzuException e) {
					throw new Lime.Exception("Bad bundle manifest: {0}", e.Message);
				}
			}
		}
	}
}
