/*
 * Keeps one shared registry of character widgets keyed by character id, where several widgets
 * ("twins") can share an id, and pushes speech, movement, bubble snapping, animation and
 * visibility state to them. Speech, transform and bubble snapping values are cached per id
 * together with an environment id, but only when they target the current environment. On
 * registration these cached values are replayed to the new widget. Visibility is recomputed from
 * three sources: the environment's enabled flag, a per-id hide lock and a global hide lock.
 * Subscribers to available or fade changes are called back whenever those inputs change. The
 * single instance must be created through Activate before use.
 */
using System;
using System.Collections.Generic;
using Robot.Layer3.Common.World.SpeechSystem;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Animations;
using Cyvinix.Core1.Common.SettingsProvider;
using JetBrains.Annotations;
using Lime;
using Cyvinix.Core1.Common.Registrator;

namespace Robot.Layer3.Common.World.Characters
{
	public class CharacterManager :
		SimpleGroupRegistrator<string, CharacterWidget>
	{
		/// <summary>
		/// Keys read from the settings provider; CharacterOutOfViewSeconds is read as an int when a
		/// widget registers.
		/// </summary>
		public enum Setting
		{
			CharacterOutOfViewSeconds
		}

		/// <summary>
		/// Set once by Activate; a second Activate call throws while this is non-null.
		/// </summary>
		public static CharacterManager Instance;

		#region API

		/// <summary>
		/// A null environmentId means the current environment. The replica is cached only for the
		/// current environment, but it is pushed to the widgets whatever environment is given.
		/// </summary>
		public void Say(string characterId, ReplicaDescription replica, int? environmentId = null)
		{
			if (environmentId == null)
				environmentId = environment.GetEnvironmentId();

			if (environment.GetEnvironmentId() == environmentId)
				charactersReplicas[characterId] = (environmentId.Value, replica);

			ProcessValue(characterId,
				characterWidget =>
				{
					characterWidget.ProvideReplica(replica,
						environmentId.Value);
				});
		}

		/// <summary>
		/// Compare-and-set: speaks only if a replica is already cached for the id, it equals
		/// expectedReplica, and its environment matches, or no environment is given. This way a
		/// newer replica is never replaced by a caller that expected an older one. Without a cached
		/// entry it does nothing.
		/// </summary>
		public void SaySafe(string characterId,
			ReplicaDescription replica,
			ReplicaDescription expectedReplica,
			int? environmentId)
		{
			if (!charactersReplicas.TryGetValue(characterId, out var lastReplicaData))
				return;

			if (expectedReplica.Equals(lastReplicaData.Replica) &&
			    (environmentId == null || lastReplicaData.EnvironmentId == environmentId))
				Say(characterId,
					replica,
					environmentId);
		}

		/// <summary>
		/// Saying the empty replica is how speech is cleared.
		/// </summary>
		public void Quiet(string characterId, int environmentId)
		{
			Say(characterId,
				ReplicaDescription.BuildEmpty(),
				environmentId);
		}

		/// <summary>
		/// Clears the speech only while the expected replica is still the last one said.
		/// </summary>
		public void QuietSafe(string characterId,
			ReplicaDescription expectedReplica,
			int? environmentId = null)
		{
			SaySafe(characterId,
				ReplicaDescription.BuildEmpty(),
				expectedReplica,
				environmentId);
		}

		#endregion

		#region Transforms

		/// <summary>
		/// Lookup runs in three steps. First it uses the cache if its environment id matches. Then
		/// it asks the environment and caches the result. Last it asks the registered widgets for
		/// their own last transform.
		/// </summary>
		private bool TryGetCharacterTransform(string characterId,
			int forEnvironmentId,
			out CharacterTransform transform)
		{
			if (charactersTransforms.TryGetValue(characterId, out var cachedTransform) &&
			    cachedTransform.EnvironmentId == forEnvironmentId)
			{
				transform = cachedTransform.Transform;

				return true;
			}

			if (environment.TryGetCharacterTransform(characterId,
				forEnvironmentId,
				out transform))
			{
				charactersTransforms[characterId] = (environment.GetEnvironmentId(), transform);

				return true;
			}

			//fallback to character last transform
			{
				var charTransformIsKnown = false;
				var charTransform = default(CharacterTransform);

				ProcessValue(characterId,
					character =>
					{
						// The pattern takes only a non-null result; if several twins return one,
						// the last one processed wins.
						if ((character as ICharacter)?.GetTransform(forEnvironmentId) is { } lastTransform)
						{
							charTransformIsKnown = true;
							charTransform = lastTransform;
						}
					});

				if (charTransformIsKnown)
				{
					// As elsewhere, only transforms for the current environment go into the cache.
					if (environment.GetEnvironmentId() == forEnvironmentId)
						charactersTransforms[characterId] = (environment.GetEnvironmentId(), charTransform);

					transform = charTransform;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A widget counts as attended while the environment does not report it as out of view.
		/// </summary>
		internal bool IsCharacterAttended(CharacterWidget characterWidget)
		{
			return
				!environment.IsCharacterOutOfView(characterWidget.AsWidget);
		}

		/// <summary>
		/// The whole list is collected before anyone is notified, so each twin receives the
		/// complete set, including itself.
		/// </summary>
		private void OnTwinsChanged(string characterId)
		{
			var twins = new List<CharacterWidget>();

			//collect
			ProcessValue(characterId,
				character => { twins.Add(character); });

			//notify
			foreach (var twin in twins)
			{
				twin.OnTwinsChanged(twins);
			}
		}

		#endregion

		/// <summary>
		/// CharacterMoved fires even when the move targets a different environment and is therefore
		/// not cached.
		/// </summary>
		internal void Move(string characterId, CharacterTransform characterTransform, int environmentId, object reason)
		{
			if (environment.GetEnvironmentId() == environmentId)
				charactersTransforms[characterId] = (environmentId, characterTransform);

			ProcessValue(characterId,
				item => { item.ProvideMove(characterTransform, environmentId); });
			CharacterMoved?.Invoke(characterId, reason, environmentId);
		}

		internal void Animate(string characterId,
			IEnumerable<AnimationState> animations,
			int environmentId,
			object reason)
		{
			// Null animations return early, and CharacterAnimated is not raised.
			if (animations == null)
				return;

			// The helper was built with ProcessValue, so it reaches this id's widgets itself.
			AnimationSyncManagerHelper.ProvideAnimation(characterId, animations, environmentId);

			CharacterAnimated?.Invoke(characterId, reason, environmentId);
		}

		/// <summary>
		/// Uses the same cache-for-current-environment and push-to-all-twins pattern as Move, but
		/// raises no event.
		/// </summary>
		internal void SetupBubbleSnappingType(
			string characterId,
			CharacterWidget.BubbleSnappingType bubbleSnappingType,
			int environmentId,
			object reason)
		{
			if (environment.GetEnvironmentId() == environmentId)
				charactersBubbleSnappingTypes[characterId] = (environmentId, bubbleSnappingType);

			ProcessValue(characterId,
				item =>
				{
					item.ProvideBubbleSnappingType(bubbleSnappingType, environmentId);
				});
		}

		public event Action<string, object, int> CharacterMoved;

		public event Action<string, object, int> CharacterAnimated;

		/// <summary>
		/// Includes widgets of controllable kind that the environment reports enabled; the HashSet
		/// drops duplicates.
		/// </summary>
		public IEnumerable<ICharacter> GetAvailableControllableCharacters()
		{
			var availableCharacters = new HashSet<ICharacter>();

			ProcessAllData(characterWidget =>
				{
					if (characterWidget.IsControllableKind() &&
						environment.IsCharacterEnabled(characterWidget.Id))
						availableCharacters.Add(characterWidget);
				});

			return availableCharacters;
		}

		private event Action AvailableCharactersChanged;

		/// <summary>
		/// The callback runs once at once, so the subscriber starts from the current state without
		/// waiting for a change.
		/// </summary>
		public void SubscribeOnAvailableCharacters(Action onChanged)
		{
			AvailableCharactersChanged += onChanged;
			onChanged();
		}

		public void UnsubscribeOnAvailableCharacters(Action onChanged)
		{
			AvailableCharactersChanged -= onChanged;
		}

		private event Action FadeCharactersChanged;

		/// <summary>
		/// Like the available-characters subscription, the callback is called immediately.
		/// </summary>
		public void SubscribeOnFadeCharacters(Action onChanged)
		{
			FadeCharactersChanged += onChanged;
			onChanged();
		}

		public void UnsubscribeOnFadeCharacters(Action onChanged)
		{
			FadeCharactersChanged -= onChanged;
		}

		public bool IsFaded()
		{
			return FadeLocker.IsLocked();
		}

		#region Locks

		/// <summary>
		/// The global hide lock makes every character invisible; HideExactLocker hides single ids;
		/// FadeLocker drives IsFaded.
		/// </summary>
		public readonly LockHelper HideAllLocker;
		public readonly LockHelper<string> HideExactLocker;
		public readonly LockHelper FadeLocker;

		public readonly AnimationSyncManagerHelper<CharacterWidget> AnimationSyncManagerHelper;

		/// <summary>
		/// Only the one id's widgets are recomputed, but available-character subscribers are still
		/// notified.
		/// </summary>
		private void OnSingleHiddenConditionChanged(string characterId)
		{
			var (isVisible, hasGlobalLock) = CalculateIsCharacterVisible(characterId);
			ProcessValue(characterId, characterWidget =>
			{
				characterWidget.ProvideHiddenState(isVisible, hasGlobalLock);
			});

			AvailableCharactersChanged?.Invoke();
		}

		/// <summary>
		/// Enabled state can change for any character, so every widget is recomputed.
		/// </summary>
		private void OnEnabledConditionChanged()
		{
			OnGlobalHiddenConditionChanged();
		}

		private void OnGlobalHiddenConditionChanged()
		{
			ProcessAllData(character =>
			{
				var (isVisible, hasGlobalLock) = CalculateIsCharacterVisible(character.Id);
				character.ProvideHiddenState(isVisible, hasGlobalLock);
			});

			AvailableCharactersChanged?.Invoke();
		}

		/// <summary>
		/// Fade is not pushed to widgets; only subscribers are told.
		/// </summary>
		private void OnFadedConditionChanged()
		{
			FadeCharactersChanged?.Invoke();
		}

		#endregion

		/// <summary>
		/// Each LockHelper gets the same handler for both of its callbacks, so visibility is
		/// recomputed on either transition.
		/// </summary>
		private CharacterManager(SettingsProvider<Setting> settings, ICharacterEnvironment environment)
		{
			this.environment = environment;
			this.settings = settings;

			HideAllLocker = new LockHelper(
				OnGlobalHiddenConditionChanged,
				OnGlobalHiddenConditionChanged);
			HideExactLocker = new LockHelper<string>(
				OnSingleHiddenConditionChanged,
				OnSingleHiddenConditionChanged);
			FadeLocker = new LockHelper(OnFadedConditionChanged,
				OnFadedConditionChanged);

			AnimationSyncManagerHelper = new AnimationSyncManagerHelper<CharacterWidget>(ProcessValue);
		}

		private readonly Dictionary<string, (int EnvironmentId, ReplicaDescription Replica)> charactersReplicas =
			new Dictionary<string, (int EnvironmentId, ReplicaDescription Replica)>();

		private readonly Dictionary<string, (int EnvironmentId, CharacterTransform Transform)> charactersTransforms =
			new Dictionary<string, (int EnvironmentId, CharacterTransform Transform)>();

		private readonly Dictionary<string, (int environmentId, CharacterWidget.BubbleSnappingType bubbleSnappingType)>
			charactersBubbleSnappingTypes =
				new Dictionary<string, (int environmentId, CharacterWidget.BubbleSnappingType bubbleSnappingType)>();

		private readonly SettingsProvider<Setting> settings;
		private readonly ICharacterEnvironment environment;

		/// <summary>
		/// Kept apart from the constructor and called by Activate once Instance is assigned.
		/// </summary>
		private void Initialize()
		{
			environment.SubscribeOnCharacterEnabled(
				OnEnabledConditionChanged);
		}

		#region Register/Unregister

		/// <summary>
		/// base.Register must come first so that OnTwinsChanged and ProcessValue already see the
		/// new widget. Cached state is then replayed. The transform uses the current environment,
		/// while bubble snapping and replica keep the environment they were stored with.
		/// </summary>
		public override void Register(string characterId, CharacterWidget characterWidget)
		{
			base.Register(characterId, characterWidget);

			var envId = environment.GetEnvironmentId();

			characterWidget.OnRegistered(characterId,
				envId,
				settings.GetValue<int>(Setting.CharacterOutOfViewSeconds));

			OnTwinsChanged(characterId);

			var (isVisible, hasGlobalLock) = CalculateIsCharacterVisible(characterId);
			characterWidget.ProvideHiddenState(isVisible, hasGlobalLock);

			if (TryGetCharacterTransform(characterId, envId, out var transform))
				characterWidget.ProvideMove(transform, envId);

			if (charactersBubbleSnappingTypes.TryGetValue(characterId, out var bubbleSnappingType))
				characterWidget.ProvideBubbleSnappingType(bubbleSnappingType.bubbleSnappingType, bubbleSnappingType.environmentId);

			if (charactersReplicas.TryGetValue(characterId, out var replica))
				characterWidget.ProvideReplica(replica.Replica, replica.EnvironmentId);

			AvailableCharactersChanged?.Invoke();
		}

		/// <summary>
		/// base.Unregister runs first, so the remaining twins get a list without the removed
		/// widget.
		/// </summary>
		public override void Unregister(string characterId, CharacterWidget character)
		{
			base.Unregister(characterId, character);

			character.OnUnregistered();

			OnTwinsChanged(characterId);

			AvailableCharactersChanged?.Invoke();
		}

		#endregion

		/// <summary>
		/// Each blocking condition adds one to the counter, and the character is visible only at
		/// zero. For example, a disabled character under the global lock gives a count of 2 and
		/// returns (false, true). An enabled one under only its exact lock returns (false, false).
		/// </summary>
		private (bool IsVisible, bool HasGlobalLock) CalculateIsCharacterVisible(string characterId)
		{
			var hasGlobalLock = false;

			var lockCounter = 0;

			if (!environment.IsCharacterEnabled(characterId))
				lockCounter++;

			if (HideExactLocker.IsLocked(characterId)) //single
			{
				lockCounter++;
			}

			if (HideAllLocker.IsLocked()) //global
			{
				lockCounter++;
				hasGlobalLock = true;
			}

			return (lockCounter <= 0, hasGlobalLock);
		}

		/// <summary>
		/// Throws InvalidOperationException on a second call.
		/// </summary>
		public static void Activate(SettingsProvider<Setting> settings,
			[NotNull] ICharacterEnvironment characterEnvironment)
		{
			if (Instance != null)
				throw new InvalidOperationException($"{nameof(CharacterManager)} already activated");

			Instance = new CharacterManager(settings, characterEnvironment);
			Instance.Initialize();
		}
	}
}
