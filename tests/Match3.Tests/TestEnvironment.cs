// Test helper: a host provider for the match-3 game that hands out the game's settings from the program's Data (read as the game reads them), defaults for the rest and the level board provider, and no window, sound or scene; the devices answer with defaults.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Match3.Game;
using Match3.Game.AdaptiveHints;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Components.PowerUps.Settings;
using Robot.Layer2.Common;

namespace Match3.Tests
{
	/// <summary>
	/// Create&lt;TInterface, TestEnvironment&gt;() returns a proxy object that is a TestEnvironment
	/// implementing the interface; every interface call lands in Invoke, which answers by return
	/// type only. Each Create makes a separate instance with its own cache and board provider.
	/// </summary>
	public class TestEnvironment : DispatchProxy
	{
		/// <summary>
		/// Answers keyed by return type: filled up front by ReadSettings and lazily by Invoke for
		/// plain classes, so a type is answered with the same object on each call.
		/// </summary>
		private readonly Dictionary<Type, object> settings = new Dictionary<Type, object>();

		/// <summary>
		/// Handed out for every method whose return type is IBoardProvider.
		/// </summary>
		private readonly LevelInfoEnsureBoardProvider boardProvider = new LevelInfoEnsureBoardProvider();

		/// <summary>
		/// Makes Install a no-op after its first run in the process, so every test may call it.
		/// </summary>
		private static bool installed;

		public static void Install()
		{
			if (!installed) {
				NativeEnvironment.Initialize(Create<INativeEnvironment, TestEnvironment>());
				Match3.Game.Common.Native.NativeEnvironment.Initialize(Create<Match3.Game.Common.Native.INativeEnvironment, TestEnvironment>());
				// The program's Data folder is attached to the bundle manager's own bundle, as the game's bundle is.
				var data = new DirectoryInfo(AppContext.BaseDirectory);
				// Walks up from the output folder to the first ancestor holding the Data tree. If
				// none does, Parent reaches null and data.FullName throws.
				while (!File.Exists(Path.Combine(data.FullName, "Data", "Group_Match3Game", "Master", "Paths.json")))
					data = data.Parent;
				// The cast below throws InvalidCastException unless the current thread's bundle is
				// an AggregateAssetBundle.
				AssetBundleManager.Instance.EnsureAssetBundleForCurrentThread();
				((AggregateAssetBundle)AssetBundle.Current).Attach(new UnpackedAssetBundle(Path.Combine(data.FullName, "Data")));
				// The proxy is typed as the interface, so it is cast through object to reach
				// ReadSettings; settings are read before the provider is handed to the game.
				var provider = Create<Match3GlobalEnvironment.IExtensionProvider, TestEnvironment>();
				((TestEnvironment)(object)provider).ReadSettings();
				Match3GlobalEnvironment.Instance.ExtensionProvider = provider;
				// Runs after the Data folder is attached, since it reads the same Paths.json.
				MechanicTypesManager.Activate(new SettingsProvider<MechanicTypesManager.Setting>("Group_Match3Game/Master/Paths.json", PersistenceLibrary.ForSettings, false));
				installed = true;
			}
		}

		/// <summary>The board's settings and the power-ups' settings, from the files the game reads them from.</summary>
		private void ReadSettings()
		{
			var config = new Match3GlobalEnvironment.GameConfiguration();
			// Settings.json and Paths.json are read first; paths supplies the asset paths every
			// later entry is loaded from.
			new StringSettingsProvider("Group_Match3Game/Master/Settings.json", PersistenceLibrary.ForSettings, false).AutoAssignTo(ref config);
			var paths = new Match3GlobalEnvironment.PathsConfiguration();
			new StringSettingsProvider("Group_Match3Game/Master/Paths.json", PersistenceLibrary.ForSettings, false).AutoAssignTo(ref paths);
			settings[typeof(Match3GlobalEnvironment.GameConfiguration)] = config;
			settings[typeof(Match3GlobalEnvironment.PathsConfiguration)] = paths;
			settings[typeof(Match3GlobalEnvironment.AdaptiveHintsConfiguration)] = new Match3GlobalEnvironment.AdaptiveHintsConfiguration {
				AdaptiveHintTypes = new ReadOnlyCollection<AdaptiveHintType>(Read<List<AdaptiveHintType>>(paths.AdaptiveHints))
			};
			settings[typeof(Match3GlobalEnvironment.BonusConfiguration)] = new Match3GlobalEnvironment.BonusConfiguration {
				LineSettings = Read<LineBonusSettings>(paths.LineBonusSettings),
				BombSettings = Read<BombBonusSettings>(paths.BombBonusSettings),
				KiteSettings = Read<KiteBonusSettings>(paths.KiteBonusSettings),
				DiscoBallSettings = Read<ColorDamagerSettings>(paths.DiscoBallBonusSettings)
			};
			settings[typeof(Match3GlobalEnvironment.MechanicsConfiguration)] = new Match3GlobalEnvironment.MechanicsConfiguration {
				MarbleColorDamagerSettings = Read<ColorDamagerSettings>(paths.MarbleColorDamagerSettings)
			};
			settings[typeof(Match3GlobalEnvironment.PowerUpsConfiguration)] = new Match3GlobalEnvironment.PowerUpsConfiguration {
				PowerUpsSettings = Read<PowerUpsSettings>(paths.PowerUpsSettings)
			};
			settings[typeof(Match3GlobalEnvironment.FinalCascadeConfiguration)] = new Match3GlobalEnvironment.FinalCascadeConfiguration {
				FinalCascadeSettings = AssetsManager.Instance.GetSimpleSync<FinalCascadeSettings>(paths.FinalCascadeSettings, AssetsManager.PreloadAssetsType.None, AssetsManager.CachePolicy.Immutable).Value
			};
		}

		/// <summary>
		/// The class and new() constraints let a fresh T be built and passed along with the path.
		/// </summary>
		private static T Read<T>(string path) where T : class, new() =>
			PersistenceLibrary.ReadAsset(PersistenceLibrary.ForSettings, path, AssetsManager.CachePolicy.Immutable, new T());

		/// <summary>
		/// Arguments are ignored. The checks run in order: void, board provider, empty string,
		/// stored settings, value-type default, cached plain class, else null. For example, a bool
		/// method gets false and an interface-typed one gets null.
		/// </summary>
		protected override object Invoke(MethodInfo method, object[] args)
		{
			var type = method.ReturnType;
			if (type == typeof(void)) {
				return null;
			}
			if (type == typeof(Match3GlobalEnvironment.IBoardProvider)) {
				return boardProvider;
			}
			if (type == typeof(string)) {
				return string.Empty;
			}
			// Tested before the value-type branch, so a stored settings value wins over a default
			// instance of the same type.
			if (settings.TryGetValue(type, out var setting)) {
				return setting;
			}
			if (type.IsValueType) {
				return Activator.CreateInstance(type);
			}
			// Node types are excluded and get null, so no scene objects are built. Classes without
			// a parameterless constructor also fall through to null.
			if (type.IsClass && !typeof(Node).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) {
				if (!settings.TryGetValue(type, out var value)) {
					settings[type] = value = Activator.CreateInstance(type);
				}
				return value;
			}
			return null;
		}
	}
}
