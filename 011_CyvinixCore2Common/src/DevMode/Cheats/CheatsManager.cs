/*
 * Runs a developer cheat menu as a singleton. Activate builds the one instance and hooks the root
 * Updating and game FrameUpdating events. On every root update, each registered
 * ICheatActionsProvider handles its input; the built-in DefaultActions opens the menu on a long
 * tap in the top screen strip, F1, or touch index 3. ShowMenu collects actions from all providers,
 * groups them by section path, sorts the groups and builds nested menu sections, restoring the
 * snapshot taken when the last menu was hidden. TryExecuteCheatAction runs an action by section
 * path and name without opening the menu.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Tools;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Cyvinix.Core2.Common.ExtendedDisplay;
using Cyvinix.Core2.Common.Native;
using Lime;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Yuzu;

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
	[SuppressMessage("ReSharper", "ConvertClosureToMethodGroup")]
	public class CheatsManager
	{
		/// <summary>
		/// Top section for debug actions, and the first element of the FPS lock section path.
		/// </summary>
		public const string DebugCategoryName = "Debug";

		/// <summary>
		/// Keys read through the settings provider: the step values scale a multiplier up or down,
		/// and the default multipliers apply when storage holds no value and on reset.
		/// </summary>
		public enum Setting
		{
			GameSlowMoStep,
			GameSlowMoDefaultMultiplier,
			GameSpeedUpStep,
			GameSpeedUpDefaultMultiplier
		}

		/// <summary>
		/// Set only by Activate, so it stays null until then.
		/// </summary>
		public static CheatsManager Instance { get; private set; }

		/// <summary>
		/// Wraps a section path so it can serve as a dictionary key and a sort key; equality and
		/// ordering both go element by element.
		/// </summary>
		private class StringArrayHolder : IComparable<StringArrayHolder>, System.Collections.Generic.IEnumerable<string>
		{
			private readonly string[] items;

			public int Count => items.Length;

			public string this[int index] => items[index];

			public StringArrayHolder(string[] items)
			{
				this.items = items;
			}

			/// <summary>
			/// Paths are compared ordinally, element by element; a missing element counts as null,
			/// which sorts before any string, so ["Debug"] sorts before ["Debug", "FPS lock"].
			/// </summary>
			public int CompareTo(StringArrayHolder other)
			{
				if (ReferenceEquals(this, other))
					return 0;
				if (other is null)
					return 1;
				if (this is null)
					return -1;
				for (int i = 0; i < Math.Max(items.Length, other.items.Length); i++)
				{
					string first = i < items.Length ? items[i] : null;
					string second = i < other.items.Length ? other.items[i] : null;
					int compareResult = string.Compare(first, second, StringComparison.Ordinal);
					if (compareResult != 0)
						return compareResult;
				}
				return 0;
			}

			public override bool Equals(object obj)
			{
				if (obj is null)
					return false;
				if (ReferenceEquals(this, obj))
					return true;
				if (obj.GetType() != GetType())
					return false;
				return Equals((StringArrayHolder)obj);
			}

			/// <summary>
			/// Folds every element into the hash with a 397 multiplier, so paths that are equal
			/// element by element hash alike, as the dictionaries in ShowMenu require.
			/// </summary>
			public override int GetHashCode()
			{
				int result = 0;
				foreach (var item in items)
					result = (result * 397) ^ item.GetHashCode();
				return result;
			}

			/// <summary>
			/// Copies the half-open range [fromIndex, toIndex); for example, CreateRange(0, 2) on
			/// ["A", "B", "C"] gives ["A", "B"], which ShowMenu uses to look up a path's prefixes.
			/// </summary>
			public StringArrayHolder CreateRange(int fromIndex, int toIndex)
			{
				string[] newArray = new string[toIndex - fromIndex];
				Array.Copy(items, fromIndex, newArray, 0, toIndex - fromIndex);
				return new StringArrayHolder(newArray);
			}

			public System.Collections.Generic.IEnumerator<string> GetEnumerator()
			{
				foreach (var item in items)
					yield return item;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Equal only when the lengths match and every element is equal.
			/// </summary>
			private bool Equals(StringArrayHolder other)
			{
				if (items.Length != other.items.Length)
					return false;
				for (int i = 0; i < items.Length; i++)
				{
					if (!items[i].Equals(other.items[i]))
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Persisted speed settings; a null field means no value has been set, and the getters in
		/// DefaultActions then fall back to the settings default.
		/// </summary>
		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public float? SpeedUpMultiplier;
			[YuzuMember]
			public float? SlowMoMultiplier;

			public IAsyncStorage2Member Clone()
			{
				return (LocalStorage)MemberwiseClone();
			}

			public void OnChanged()
			{
			}
		}

		private class DefaultActions : ICheatActionsProvider
		{
			private const float LongTapActivationTime = 1;
			/// <summary>
			/// Full screen width by 20% of its height, anchored at the origin; on a 1024x768 root
			/// this gives a 1024x153.6 area.
			/// </summary>
			private static readonly Vector2 LongTapAreaScreenPart = new Vector2(1, 0.2f);

			private readonly CheatsManager manager;

			/// <summary>
			/// A null timestamp means no long tap is being timed.
			/// </summary>
			private double? longTapBeginTimestamp;
			private Vector2? longTapStartTouchPosition;

			/// <summary>
			/// Each lock field is non-null exactly while its effect is active, and the effect ends
			/// when the lock is disposed or freed.
			/// </summary>
			private LockHelper.ILock renderBatchLimitsLock;
			private Game.IFpsLock pauseFpsLock;
			private Game.IFpsLock slowMoFpsLock;
			private Game.IFpsLock speedUpFpsLock;
			private Game.IFpsLock deltaQuantumLock;
			private Game.IFpsLock fps30Lock;
			private Game.IFpsLock fps20Lock;
			private Game.IFpsLock fps15Lock;
			private Game.IFpsLock fps35To20Lock;

			public bool IsPauseActive => pauseFpsLock != null;

			private float SlowMoMultiplier
			{
				get
				{
					// Uses the stored multiplier if one is set, otherwise the configured default.
					return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().SlowMoMultiplier ?? manager.settings.GetValue<float>(Setting.GameSlowMoDefaultMultiplier);
				}
				set
				{
					AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => storage.SlowMoMultiplier = value, true);
				}
			}

			private float SpeedUpMultiplier
			{
				get
				{
					return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().SpeedUpMultiplier ?? manager.settings.GetValue<float>(Setting.GameSpeedUpDefaultMultiplier);
				}
				set
				{
					AsyncStorage2<LocalUnsafeStorage>.Change<LocalStorage>((ref LocalStorage storage) => storage.SpeedUpMultiplier = value, true);
				}
			}

			public DefaultActions(CheatsManager manager)
			{
				this.manager = manager;
			}

			public void TogglePause()
			{
				// Takes a lock with delta multiplier 0 when none is held, and releases the lock
				// when one is.
				PerformSpeedCorrection(pauseFpsLock == null, 0, ref pauseFpsLock);
			}

			/// <summary>
			/// When the condition holds and a lock already exists, the lock is kept as is, so a
			/// multiplier changed while a key is held only takes effect after release and the next
			/// acquire.
			/// </summary>
			private void PerformSpeedCorrection(bool condition, float multiplier, ref Game.IFpsLock fpsLock)
			{
				if (condition)
				{
					if (fpsLock == null)
						fpsLock = Game.Instance.LockFps(deltaMultiplier: multiplier);
				}
				else
				{
					fpsLock?.Dispose();
					fpsLock = null;
				}
			}

			/// <summary>
			/// Labels are worked out when the sequence is enumerated, and ShowMenu enumerates it
			/// again on every open, so the text matches the state at the moment the menu is built.
			/// </summary>
			IEnumerable<CheatAction> ICheatActionsProvider.OnGetCheatActions()
			{
				yield return new CheatAction(DebugCategoryName, renderBatchLimitsLock == null ? "Limit render batches" : "Unlimit render batches", () =>
				{
					if (renderBatchLimitsLock == null)
					{
						Game.Instance.RenderBatchLimitsOverride.Lock((8, 24), ref renderBatchLimitsLock);
					}
					else
					{
						renderBatchLimitsLock?.Free();
						renderBatchLimitsLock = null;
					}
				});
				yield return new CheatAction("Logging", CitronLifeCycle.IsLoggingActive ? "Stop logging" : "Start logging", () =>
				{
					if (CitronLifeCycle.IsLoggingActive)
					{
						// Passes the manager's event by ref so logging can add or remove a handler
						// that OnFrameUpdating invokes on every frame.
						CitronLifeCycle.DeactivateLogging(ref manager.onFrameUpdatingEvent);
					}
					else
					{
						CitronLifeCycle.ActivateLogging(ref manager.onFrameUpdatingEvent);
					}
				});
				yield return new CheatAction("Misc", "Clear storage", () =>
				{
					// Null-conditional, because either storage instance may not exist.
					AsyncStorage2<LocalUnsafeStorage>.Instance?.Reset();
					AsyncStorage2<LocalEncryptedStorage>.Instance?.Reset();
				});
				yield return new CheatAction("Misc", "Release textures under pressure", () =>
				{
					// Texture discarding is deferred to the rendering pass.
					Window.Current.InvokeOnRendering(() =>
					{
						TexturePool.Instance.DiscardTexturesUnderPressure();
					});
				});
				yield return new CheatAction("Debug", "Assets clear", () =>
				{
					AssetsManager.Instance.InvalidateAll();
				});
				yield return new CheatAction("Debug", "Toggle VSync", () =>
				{
					Window.Current.VSync = !Window.Current.VSync;
				});
				yield return new CheatAction("Game speed", "Speed up multiplier up", () =>
				{
					// Multiplied by the step and persisted; with step 2, a multiplier of 4 goes to
					// 8, and the "down" action below takes it back to 4.
					SpeedUpMultiplier *= manager.settings.GetValue<float>(Setting.GameSpeedUpStep);
				});
				yield return new CheatAction("Game speed", "Speed up multiplier down", () =>
				{
					SpeedUpMultiplier /= manager.settings.GetValue<float>(Setting.GameSpeedUpStep);
				});
				yield return new CheatAction("Game speed", "Speed up multiplier reset", () =>
				{
					SpeedUpMultiplier = manager.settings.GetValue<float>(Setting.GameSpeedUpDefaultMultiplier);
				});
				yield return new CheatAction("Game speed", "Slow motion up", () =>
				{
					SlowMoMultiplier *= manager.settings.GetValue<float>(Setting.GameSlowMoStep);
				});
				yield return new CheatAction("Game speed", "Slow motion down", () =>
				{
					SlowMoMultiplier /= manager.settings.GetValue<float>(Setting.GameSlowMoStep);
				});
				yield return new CheatAction("Game speed", "Slow motion reset", () =>
				{
					SlowMoMultiplier = manager.settings.GetValue<float>(Setting.GameSlowMoDefaultMultiplier);
				});
				yield return new CheatAction(DebugCategoryName, "Delta quantum", () =>
				{
					// Toggles a lock with a fixed delta quantum, in the same pattern as the other
					// lock fields.
					if (deltaQuantumLock == null)
						deltaQuantumLock = Game.Instance.LockFps(0, 0, deltaQuantum: 0.0300003f);
					else
					{
						deltaQuantumLock.Dispose(); deltaQuantumLock = null;
					}
				});
				// The getter and setter lambdas let the static helper read and replace this
				// instance's lock field.
				yield return MakeFpsLockAction("30", 30, 30, () => fps30Lock, l => fps30Lock = l);
				yield return MakeFpsLockAction("35 to 20", 20, 35, () => fps35To20Lock, l => fps35To20Lock = l);
				yield return MakeFpsLockAction("20", 20, 20, () => fps20Lock, l => fps20Lock = l);
				yield return MakeFpsLockAction("15", 15, 15, () => fps15Lock, l => fps15Lock = l);
			}

			/// <summary>
			/// Places each action under the path ["Debug", "FPS lock"]. The label reflects the lock
			/// state at build time, but the action checks the lock again when clicked, so it
			/// toggles correctly even if the state changed after the menu was built.
			/// </summary>
			internal static CheatAction MakeFpsLockAction(string name, int minFps, int maxFps, Func<Game.IFpsLock> onGetLock, Action<Game.IFpsLock> onSetLock)
			{
				return new CheatAction(new[] { DebugCategoryName, "FPS lock" }, onGetLock() == null ? $"Enable {name} FPS" : $"Disable {name} FPS", () =>
				{
					if (onGetLock() == null)
					{
						onSetLock(Game.Instance.LockFps(minFps, maxFps));
					}
					else
					{
						onGetLock().Dispose();
						onSetLock(null);
					}
				});
			}

			/// <summary>
			/// Called once per root update by CheatsManager.OnUpdating.
			/// </summary>
			void ICheatActionsProvider.OnHandleInput()
			{
				if (Game.Input.DirectInput.WasTouchBegan(0))
				{
					var position = Game.Input.DirectInput.GetTouchPosition(0);
					var screenSize = Game.Root.Size;
					if (new Rectangle(Vector2.Zero, new Vector2(LongTapAreaScreenPart.X * screenSize.X, LongTapAreaScreenPart.Y * screenSize.Y)).Contains(position))
					{
						longTapBeginTimestamp = TimeManager.Instance.SessionRealTime;
						longTapStartTouchPosition = position;
					}
				}
				else if (Game.Input.DirectInput.WasTouchEnded(0))
				{
					// Ending the touch clears the timestamp, which stops the check below.
					longTapBeginTimestamp = null;
				}

				if (longTapBeginTimestamp != null && longTapStartTouchPosition != null)
				{
					// Moving farther than the Normal threshold from the start point cancels the
					// long tap.
					if ((longTapStartTouchPosition.Value - Game.Input.DirectInput.MousePosition).Length > Game.Input.GetThresholdValue(GameInput.ThresholdType.Normal))
						longTapBeginTimestamp = null;
					else if (TimeManager.Instance.SessionRealTime - longTapBeginTimestamp >= LongTapActivationTime)
					{
						longTapBeginTimestamp = null;
						manager.ShowMenu();
					}
				}

				if (Game.Input.DirectInput.WasKeyPressed(Key.F1) || Game.Input.DirectInput.WasTouchBegan(3))
				{
					manager.ShowMenu();
				}

				if (Game.Input.DirectInput.WasKeyPressed(Key.F10))
				{
					Window.Current.InvokeOnRendering(() => TexturePool.Instance.DiscardAllTextures());
				}

				// The preset keys only work while display simulation is active; Shift is passed
				// along when switching presets.
				if (DisplaySimulatePresets.IsActive)
				{
					if (Game.Input.DirectInput.WasKeyPressed(Key.F11))
						DisplaySimulatePresets.Instance.SwitchToNextPreset(Game.Input.DirectInput.IsKeyPressed(Key.Shift));

					if (Game.Input.DirectInput.WasKeyPressed(Key.F12))
						DisplaySimulatePresets.Instance.ToggleOrientation();
				}

				if (Game.Input.DirectInput.WasKeyPressed(Key.P) && Game.Input.DirectInput.IsKeyPressed(Key.Control))
					TogglePause();

				// Speed-up is held only while F2, Mouse1 or a triple touch is down and
				// SpeedupSuppressLock is not locked; it is released on the first update where the
				// condition fails. Slow motion is held the same way while Tilde is down.
				PerformSpeedCorrection(!manager.SpeedupSuppressLock.IsLocked() && (Game.Input.DirectInput.IsKeyPressed(Key.F2) || Game.Input.DirectInput.IsKeyPressed(Key.Mouse1) || Game.Input.DirectInput.IsTripleTouch()), SpeedUpMultiplier, ref speedUpFpsLock);
				PerformSpeedCorrection(Game.Input.DirectInput.IsKeyPressed(Key.Tilde), SlowMoMultiplier, ref slowMoFpsLock);
			}
		}

		/// <summary>
		/// Non-null while a menu is shown; menuSnapshot carries the menu state from one hide to the
		/// next show.
		/// </summary>
		private Cyvinix.Core1.Common.Tools.RainbowMenu currentMenu;
		private RainbowMenuSnapshot menuSnapshot;
		private readonly string menuFontName;
		private readonly int renderLayer;
		private Action onFrameUpdatingEvent;

		/// <summary>
		/// Registered providers, kept as the keys of a LockHelper.
		/// </summary>
		private readonly LockHelper<ICheatActionsProvider> cheatActionsProviders;
		private readonly SettingsProvider<Setting> settings;

		/// <summary>
		/// Private; instances are created only through Activate.
		/// </summary>
		private CheatsManager(SettingsProvider<Setting> settings, int renderLayer, string menuFontName)
		{
			this.settings = settings;
			this.renderLayer = renderLayer;
			this.menuFontName = menuFontName;
			cheatActionsProviders = new LockHelper<ICheatActionsProvider>(null, null);
		}

		private void Initialize()
		{
			var root = Game.Root;
			root.Updating += OnUpdating;
			Game.Instance.FrameUpdating += OnFrameUpdating;
			InitializeDefault();
		}

		private void OnFrameUpdating(float delta, float frameRealDelta)
		{
			onFrameUpdatingEvent?.Invoke();
		}

		private void OnUpdating(float delta)
		{
			foreach (var cheatActionsProvider in cheatActionsProviders.EnumerateKeys())
			{
				cheatActionsProvider.OnHandleInput();
			}
		}

		/// <summary>
		/// The registration is held through lockInstance, like the other LockHelper locks in this
		/// class.
		/// </summary>
		public void AddCheatActionsProvider(ICheatActionsProvider provider, ref LockHelper.ILock lockInstance)
		{
			cheatActionsProviders.Lock(provider, ref lockInstance);
		}

		private void ShowMenu()
		{
			// Prevents a second menu from opening while one is already shown.
			if (currentMenu != null)
				return;
			var menu = new Cyvinix.Core1.Common.Tools.RainbowMenu(Game.Root, renderLayer, menuFontName, NativeEnvironment.Instance.CheatMenuSizeType);
			var availableCheatActions = EnumerateAllAvailableCheatActions();
			// Groups actions by section path; segregationKeys keeps each distinct path once so the
			// paths can be sorted.
			var segregation = new Dictionary<StringArrayHolder, List<CheatAction>>();
			List<StringArrayHolder> segregationKeys = new List<StringArrayHolder>();
			foreach (var action in availableCheatActions)
			{
				var key = new StringArrayHolder(action.Sections);
				if (!segregation.TryGetValue(key, out var list))
				{
					list = new List<CheatAction>();
					segregation[key] = list;
					segregationKeys.Add(key);
				}
				list.Add(action);
			}
			// Sorting puts each prefix before the longer paths that extend it, so parent sections
			// are created before their subsections.
			segregationKeys.Sort();
			var sections = new Dictionary<StringArrayHolder, Cyvinix.Core1.Common.Tools.Section>();
			foreach (var key in segregationKeys)
			{
				Cyvinix.Core1.Common.Tools.Section section = null;
				// Walks every prefix of the path, reusing a section that exists or creating one.
				// For ["Debug", "FPS lock"], the prefix ["Debug"] is found, and ["Debug", "FPS
				// lock"] is added through SubSection.
				for (int i = 0; i < key.Count; i++)
				{
					var subKey = key.CreateRange(0, i + 1);
					if (sections.ContainsKey(subKey))
						section = sections[subKey];
					else
					{
						section = section == null ? menu.Section(key[i]) : section.SubSection(key[i]);
						sections[subKey] = section;
					}
				}
				// An empty section path yields no section, so those actions are not shown.
				if (section == null)
					continue;
				foreach (var cheatAction in segregation[key])
				{
					section.Item(cheatAction.Name, cheatAction.Action);
				}
			}
			menu.Show();
			menu.Restore(menuSnapshot);
			currentMenu = menu;
			// Saves the snapshot and clears currentMenu when the menu is hidden, so ShowMenu can
			// open a menu again.
			menu.Hidden += () =>
			{
				menuSnapshot = currentMenu.MakeSnapshot();
				currentMenu = null;
			};
		}

		/// <summary>
		/// Invokes the first action whose name, path length and every path element match. It
		/// returns true even if that action's delegate is null, and false when nothing matches.
		/// </summary>
		public bool TryExecuteCheatAction(string[] sections, string name)
		{
			foreach (var cheatAction in EnumerateAllAvailableCheatActions())
			{
				if (cheatAction.Sections.Length == sections.Length && cheatAction.Name == name)
				{
					if (!cheatAction.Sections.Where((sectionName, sectionIndex) => sections[sectionIndex] != sectionName).Any())
					{
						cheatAction.Action?.Invoke();
						return true;
					}
				}
			}
			return false;
		}

		private IEnumerable<CheatAction> EnumerateAllAvailableCheatActions()
		{
			// Rebuilds the actions on every call and skips null providers and null actions.
			return cheatActionsProviders.EnumerateKeys().Where(provider => provider != null).SelectMany(provider => provider.OnGetCheatActions()).Where(action => action != null);
		}
		
		public static void Activate(SettingsProvider<Setting> settings, int renderLayer, string menuFontName)
		{
			// A second activation throws.
			if (Instance != null)
				throw new InvalidOperationException("CheatsManager already activated");
			Instance = new CheatsManager(settings, renderLayer, menuFontName);
			Instance.Initialize();
		}

		public static bool IsActivated()
		{
			return Instance != null;
		}

		/// <summary>
		/// While locked, holding a key no longer triggers speed-up; its callbacks add Mouse1 to, or
		/// remove it from, NodeCaptureKeys.
		/// </summary>
		public LockHelper SpeedupSuppressLock { get; private set; }

		/// <summary>
		/// False until the default actions exist.
		/// </summary>
		public bool IsPauseCheatActive => defaultActions?.IsPauseActive ?? false;

		public void TogglePauseCheat()
		{
			defaultActions?.TogglePause();
		}

		private DefaultActions defaultActions;
		private LockHelper.ILock defaultActionsLock;

		private void InitializeDefault()
		{
			// Removes Mouse1 from the captured keys to begin with; the lock created below adds it
			// back or removes it again.
			WidgetContext.NodeCaptureKeys.Remove(Key.Mouse1);
			SpeedupSuppressLock = new LockHelper(() => WidgetContext.NodeCaptureKeys.Add(Key.Mouse1), () => WidgetContext.NodeCaptureKeys.Remove(Key.Mouse1));
			defaultActions = new DefaultActions(this);
			AddCheatActionsProvider(defaultActions, ref defaultActionsLock);
		}
	}
}
