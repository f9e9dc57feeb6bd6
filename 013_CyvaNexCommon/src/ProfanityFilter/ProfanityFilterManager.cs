/*
 * Owns the filter's dictionaries and loads them lazily. The static Activate creates the single
 * instance and synchronously loads the description and settings assets. The first initialization
 * request then starts background loading of the five tries, and TryFilterText hands text to
 * ProfanityFilterFiltrationLogic once all of them are present. State moves from Uninitialized
 * through Initializing to Initialized via a StateHelper; its process callback checks the flag and
 * the tries, and its change callback starts the loads. Activate must run before
 * StartInitialization, because entering Initializing reads the dictionary paths from the
 * description.
 */
using System;
using System.Diagnostics;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.PrefixTrees;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;


namespace CyvaNex.Common.ProfanityFilter {
	public class ProfanityFilterManager {
		public enum StateType {
			Uninitialized, // Начальное состояние
			Initializing, // Идет загрузка
			Initialized // Инициализирован
		}

		private enum StateFlag {
			Initialize // Запрос на инициализацию
		}


		/// <summary>
		/// Notified on every state change; TryFilterText waits on it for Initialized.
		/// </summary>
		[NotNull] public readonly SubscriptionHelper StateChanged;
		[NotNull] private readonly string descriptionPath;
		[NotNull] private readonly StateHelper<StateType, StateFlag> stateHelper;

		/// <summary>
		/// Set by Activate; description supplies the settings path and all five dictionary paths.
		/// </summary>
		[CanBeNull] private ProfanityFilterDescription description;
		[CanBeNull] private ProfanityFilterSettings settings;
		/// <summary>
		/// Each trie stays null until its load completes, and all five being non-null is the
		/// condition for reaching Initialized.
		/// </summary>
		[CanBeNull] private PatriciaVoidTrie blackWordsTrie;
		[CanBeNull] private PatriciaVoidTrie blackWordsStrictlyTrie;
		[CanBeNull] private PatriciaVoidTrie whiteWordsTrie;
		[CanBeNull] private PatriciaVoidTrie blackSymbolsTrie;
		[CanBeNull] private PatriciaVoidTrie whiteSymbolsTrie;


		public StateType State {
			get { return stateHelper.Value; }
		}


		// Использовать только после вызова Activate
		[NotNull] public static ProfanityFilterManager Instance { get; private set; }


		private ProfanityFilterManager([NotNull] string descriptionPath) {
			this.descriptionPath = descriptionPath;
			this.stateHelper = new StateHelper<StateType, StateFlag>(StateType.Uninitialized, OnProcessState, OnStateChanged);
			this.StateChanged = new BasicSubscriptionHelper("ProfanityFilterManager");
		}

		private void Activate() {
			// Both loads are synchronous, and settings can only be loaded after description, since
			// its path comes from there.
			this.description = AssetsManager.Instance.GetSimpleSync<ProfanityFilterDescription>(this.descriptionPath, AssetsManager.PreloadAssetsType.None).Value;
			this.settings = AssetsManager.Instance.GetSimpleSync<ProfanityFilterSettings>(this.description.SettingsPath, AssetsManager.PreloadAssetsType.None).Value;
		}

		public void StartInitialization() {
			this.stateHelper.RiseFlag(StateFlag.Initialize);
		}

		public void TryFilterText([NotNull] string text, [NotNull] string wordsReplacement, [NotNull] string symbolsReplacement,
			[CanBeNull] Action<(string value, bool hasChanged)> onDone) {
			// Null or empty text is answered at once as unchanged, without starting
			// initialization.
			if (String.IsNullOrEmpty(text)) {
				onDone?.Invoke((text, false));
				return;
			}

			// Filtering runs inside a StateChanged handler that ignores notifications before
			// Initialized. The handler unsubscribes before filtering, so it filters once.
			this.StartInitialization();
			ISubscription subscription = null;
			this.StateChanged.Subscribe(ref subscription, null, () => {
				if (this.State != StateType.Initialized) {
					return;
				}

				subscription.Unsubscribe();
				subscription = null;
				bool hasChanged = ProfanityFilterFiltrationLogic.TryFilter(text, this.settings, this.whiteWordsTrie, this.blackWordsTrie, this.blackWordsStrictlyTrie, this.whiteSymbolsTrie,
					this.blackSymbolsTrie,
					wordsReplacement, symbolsReplacement, out string result);
				onDone?.Invoke((result, hasChanged));
			});
		}

		/// <summary>
		/// All five loads start together and complete in any order; each completion re-runs
		/// OnProcessState. Every change of state is told to StateChanged subscribers.
		/// </summary>
		private void OnStateChanged(StateType newValue, StateType oldValue) {
			if (newValue == StateType.Initializing) {
				LoadPrefixTrieFromAssetBundle(this.description.BlackWordsDictionaryPath, this.OnBlackWordsTrieLoadingDone);
				LoadPrefixTrieFromAssetBundle(this.description.BlackWordsStrictlyDictionaryPath, this.OnBlackWordsStrictlyTrieLoadingDone);
				LoadPrefixTrieFromAssetBundle(this.description.WhiteWordsDictionaryPath, this.OnWhiteWordsTrieLoadingDone);
				LoadPrefixTrieFromAssetBundle(this.description.BlackSymbolsDictionaryPath, this.OnBlackSymbolsTrieLoadingDone);
				LoadPrefixTrieFromAssetBundle(this.description.WhiteSymbolsDictionaryPath, this.OnWhiteSymbolsTrieLoadingDone);
			}

			this.StateChanged.Notify();
		}

		private void OnProcessState() {
			switch (this.stateHelper.Value) {
				case StateType.Uninitialized:
					// Only in Uninitialized is the Initialize flag acted on; the other states do
					// not look at it here.
					if (this.stateHelper.ConsumeFlag(StateFlag.Initialize)) {
						this.stateHelper.Value = StateType.Initializing;
					}

					break;
				case StateType.Initializing:
					// Stays in Initializing until the last of the five tries has arrived.
					// Initialized has no case, so it is never left.
					if (this.blackWordsTrie != null && this.blackWordsStrictlyTrie != null && this.whiteWordsTrie != null && this.blackSymbolsTrie != null &&
						this.whiteSymbolsTrie != null) {
						this.stateHelper.Value = StateType.Initialized;
					}

					break;
			}
		}

		public static void Activate(string descriptionPath) {
			// A second activation throws, so Instance is assigned at most once.
			if (Instance != null) {
				throw new InvalidOperationException("ProfanityFilterManager already activated");
			}

			Instance = new ProfanityFilterManager(descriptionPath);
			Instance.Activate();
		}

		private void OnBlackWordsTrieLoadingDone(PatriciaVoidTrie trie) {
			OnTrieLoadingDone(out this.blackWordsTrie, trie);
		}

		private void OnBlackWordsStrictlyTrieLoadingDone(PatriciaVoidTrie trie) {
			OnTrieLoadingDone(out this.blackWordsStrictlyTrie, trie);
		}

		private void OnWhiteWordsTrieLoadingDone(PatriciaVoidTrie trie) {
			OnTrieLoadingDone(out this.whiteWordsTrie, trie);
		}

		private void OnBlackSymbolsTrieLoadingDone(PatriciaVoidTrie trie) {
			OnTrieLoadingDone(out this.blackSymbolsTrie, trie);
		}

		private void OnWhiteSymbolsTrieLoadingDone(PatriciaVoidTrie trie) {
			OnTrieLoadingDone(out this.whiteSymbolsTrie, trie);
		}

		/// <summary>
		/// Stores the trie in the matching field through the out parameter, then re-processes the
		/// state so Initializing can advance after the last load.
		/// </summary>
		private void OnTrieLoadingDone(out PatriciaVoidTrie trie, PatriciaVoidTrie value) {
			trie = value;
			this.stateHelper.ProcessState();
		}

		internal static void LoadPrefixTrieFromAssetBundle([NotNull] string path, [NotNull] Action<PatriciaVoidTrie> onDone) {
			// The trie is loaded in the background under an immutable cache policy and built by
			// DeserializeFromAssetBundle from the descriptor's path.
			AssetsManager.LoadingDescriptor descriptor = new AssetsManager.LoadingDescriptor(path, AssetsManager.CachePolicy.Immutable,
				AssetsManager.PreloadAssetsType.OnlyInBackground, null, descr => PatriciaVoidTrie.DeserializeFromAssetBundle(descr.Path), false, true);
			Stopwatch stopwatch = Stopwatch.StartNew();
			ISubscription subscription = null;
			AssetsManager.Instance.Subscribe(ref subscription, descriptor, (AssetsManager.LoadingDescriptor descr) => {
				AssetHolder<PatriciaVoidTrie> holder = AssetsManager.Instance.Get<PatriciaVoidTrie>(descr, false);
				// The handler can run before the asset is ready; it waits for the Loaded state,
				// then unsubscribes and passes the trie on once.
				if (holder.State != BackgroundCachingHelper.DataState.Loaded) {
					return;
				}

				stopwatch.Stop();
				subscription.Unsubscribe();
				subscription = null;
				onDone?.Invoke(holder.Value);
			});
		}
	}
}
