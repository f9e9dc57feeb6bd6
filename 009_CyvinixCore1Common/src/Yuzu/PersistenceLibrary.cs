/*
 * Supplies Yuzu Persistence configurations for different kinds of content, plus an extension that
 * loads assets through AssetsManager. Each public property lazily creates and caches one instance.
 * The Create methods build a fresh instance from CreateDefault with JSON options adjusted for the
 * purpose; settings variants add enum-as-string and comments, and the inline variant strips all
 * whitespace, class tags and the BOM.
 */
using Cyvinix.Core1.Common.Assets;
using Lime;
using Yuzu;
using Yuzu.Json;

namespace Cyvinix.Core1.Common.Yuzu
{
	public static partial class PersistenceLibrary
	{
		/// <summary>
		/// Compact Json format for static content (average language changing).
		/// </summary>
		public static Persistence ForInline
		{
			get
			{
				// The first read creates the instance; later reads return that same object.
				return forInline ?? (forInline = CreateForInline());
			}
		}

		/// <summary>
		/// Default format for content.
		/// </summary>
		public static Persistence ForCommon
		{
			get
			{
				return forCommon ?? (forCommon = CreateForCommon());
			}
		}

		/// <summary>
		/// Json format for game progress.
		/// </summary>
		public static Persistence ForGameProgress
		{
			get
			{
				return forGameProgress ?? (forGameProgress = CreateForGameProgress());
			}
		}

		/// <summary>
		/// Default format for game settings.
		/// </summary>
		public static Persistence ForSettings
		{
			get
			{
				return forSettings ?? (forSettings = CreateForSettings());
			}
		}

		/// <summary>
		/// Pure Json-format without additional Yuzu tags.
		/// </summary>
		public static Persistence ForPureJson
		{
			get
			{
				return forPureJson ?? (forPureJson = CreateForPureJson());
			}
		}

		/// <summary>
		/// Text-style for settings.
		/// </summary>
		public static Persistence ForAlterFormattedSettings
		{
			get
			{
				return forAlterFormattedSettings ?? (forAlterFormattedSettings = CreateForAlterFormattedSettings());
			}
		}

		/// <summary>
		/// Single-line output: no indent, no field separators, no class names, no BOM, and enums
		/// written as names.
		/// </summary>
		public static Persistence CreateForInline()
		{
			var persistence = CreateDefault();
			persistence.YuzuJsonOptions.EnumAsString = true;
			persistence.YuzuJsonOptions.Indent = "";
			persistence.YuzuJsonOptions.FieldSeparator = "";
			persistence.YuzuJsonOptions.SaveClass = JsonSaveClass.None;
			persistence.YuzuJsonOptions.BOM = false;
			return persistence;
		}

		public static Persistence CreateForCommon()
		{
			// Same options as CreateDefault, but the property caches its own separate instance.
			return CreateDefault();
		}

		public static Persistence CreateForGameProgress()
		{
			return CreateDefault();
		}

		/// <summary>
		/// Enums written as names, with comments enabled.
		/// </summary>
		public static Persistence CreateForSettings()
		{
			var persistence = CreateDefault();
			persistence.YuzuJsonOptions.EnumAsString = true;
			persistence.YuzuJsonOptions.Comments = true;
			return persistence;
		}
		
		public static Persistence CreateForPureJson()
		{
			var persistence = CreateDefault();
			persistence.YuzuJsonOptions.SaveClass = JsonSaveClass.None;
			return persistence;
		}

		/// <summary>
		/// Builds on the settings options and only replaces the field separator with "\r\n".
		/// </summary>
		public static Persistence CreateForAlterFormattedSettings()
		{
			var persistence = CreateForSettings();
			persistence.YuzuJsonOptions.FieldSeparator = "\r\n";
			return persistence;
		}

		/// <summary>
		/// The loading descriptor is built in another part of this partial class; the asset is then
		/// fetched through AssetsManager.Instance and its Value returned.
		/// </summary>
		public static T ReadAsset<T>(this Persistence persistence, string path, AssetsManager.CachePolicy cachePolicy = AssetsManager.CachePolicy.Mutable, T obj = null)
			where T : class
		{
			var desc = BuildLoadingDescriptor(persistence, path, cachePolicy, true, obj);
			var asset = AssetsManager.Instance.Get<T>(desc, true, false);
			return asset.Value;
		}

		private static object AssetDeserializer<T>(this Persistence persistence, AssetsManager.LoadingDescriptor descriptor)
		{
			// Deserializes T straight from the descriptor's path with this persistence.
			return persistence.ReadObject<T>(descriptor.Path, null);
		}
		
		private static Persistence forInline;
		private static Persistence forCommon;
		private static Persistence forGameProgress;
		private static Persistence forSettings;
		private static Persistence forAlterFormattedSettings;
		private static Persistence forPureJson;

		/// <summary>
		/// Base configuration shared by every variant. Reading tolerates unknown fields and empty
		/// types. Writing uses tab indentation and newline separators, writes class names only for
		/// unknown types or the root, and adds a BOM.
		/// </summary>
		private static Persistence CreateDefault()
		{
			var commonOptions = new CommonOptions
				{
					TagMode = TagMode.Aliases,
					AllowEmptyTypes = true,
					CheckForEmptyCollections = true,
					AllowUnknownFields = true,
				};
			var persistence = new Persistence(commonOptions, new JsonSerializeOptions
				{
					ArrayLengthPrefix = false,
					Indent = "\t",
					FieldSeparator = "\n",
					SaveClass = JsonSaveClass.UnknownOrRoot,
					Unordered = true,
					MaxOnelineFields = 8,
					BOM = true,
				});
			return persistence;
		}
	}
}
