/*
 * Loads an external scene into this frame on demand and swaps the frame's own children, components
 * and animations for the loaded frame's, with Mode deciding what is preloaded and what is
 * attached. All work funnels through FillStateInner, which FillStateHelper calls back when the
 * model changes: on animation, on preload progress through an AssetsManager subscription, and in
 * sense-zone modes from a PostLateUpdate component. Each pass first works out a preload config and
 * then a load config, reuses any descriptor already matching that config, replaces the content
 * when the load descriptor changes, and replays triggers buffered before the spawn. The helper is
 * started when the node enters the game and stopped when it leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Optimization/")]
	[TangerineTooltip(
		"Фрейм для оптимизации. Позволяет отложенно вкладывать в себя содержимое внешних сцен.\n" + 
		"А также осуществлять предзагрузку требуемых сцен несколькими вариантами эвристик.\n" + 
		"ВНИМАНИЕ! Может вкладывать только виджеты типа Frame и CitronBaseFrame.\n" + 
		"Если надо вложить виджет другого типа, то надо создать сцену прокси,\n" + 
		"которая будет типа Frame или CitronBaseFrame, а уже в нее вложить желаемый\n" + 
		"для отложенного появления виджет.\n" +
		"Frame for optimization. Allows delayed nesting of the contents of external scenes.\n" +
		"And also to preload the required scenes with several options for heuristics.\n" +
		"ATTENTION! Can only nest widgets of type Frame and CitronBaseFrame.\n" +
		"If you need to nest a widget of another type, then you need to create a proxy scene,\n" +
		"which will be of the Frame or CitronBaseFrame type, and already nest the widget\n" +
		"you want for delayed appearance into it."
	)]
	public class OptimalSpawner : CitronBaseFrame, IPropertyLocker, ITextAcceptor
	{
		/// <summary>
		/// Triggers received through OnTrigger, kept so they can be replayed onto freshly loaded
		/// content; the finally block in FillStateInner decides when they are dropped.
		/// </summary>
		private readonly List<PendingTrigger> pendingTriggers = new List<PendingTrigger>();
		private readonly FillStateHelper fillStateHelper;
		
		/// <summary>
		/// Set through ITextAcceptor.Text; when non-null it overrides ScenePath in ActualScenePath.
		/// </summary>
		private string providedScenePath;

		private string animatedScenePath;
		private ModeType mode = ModeType.SpawnSync;
		private string lowLevelScenePath;
		private AssetsManager.CachePolicy sceneCachePolicy;
		private AssetsManager.PreloadAssetsType scenePreloadAssetsType = AssetsManager.PreloadAssetsType.OnlyInBackground;

		private float attachDistance;

		/// <summary>
		/// The detach distance is larger than the attach distance, and the stop-preload distance is
		/// larger than the start one. That gap gives hysteresis: with defaults, preloading starts
		/// once the frame expanded by 300 touches the root and stops only after the frame expanded
		/// by 400 leaves it. This keeps the state from flipping while the frame sits near a
		/// boundary.
		/// </summary>
		private float detachDistance = 200f;

		private float startPreloadDistance = 300f;

		private float stopPreloadDistance = 400f;

		private bool isSaveTriggers = true;

		/// <summary>
		/// Raised while content is being replaced and triggers replayed, so any FillStateInner pass
		/// started during that window returns at once.
		/// </summary>
		private bool isFillStateSuppressed;
		private ISubscription preloadingSubscription;
		private AssetsManager.LoadingDescriptor activePreloadingDescriptor;
		private AssetsManager.LoadingDescriptor activeLoadDescriptor;
		/// <summary>
		/// These two flags persist between passes, because the hysteresis checks depend on the
		/// previous zone state.
		/// </summary>
		private bool senseZonePreloadStarted;
		private bool senseZoneAttached;
		/// <summary>
		/// Present only in the SenseZone modes, where the frame's position relative to the root has
		/// to be rechecked continually rather than only on model changes.
		/// </summary>
		private PostLateUpdate<OptimalSpawner> postLaterUpdateComponent;

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan" }, null)]
		[TangerineTooltip("Путь до сцены, которую создавать в себя.\nWay up to the stage, which you create in yourself.")]
		public string ScenePath
		{
			get => animatedScenePath;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref animatedScenePath, value);
		}

		[YuzuMember]
		[TangerineTooltip("В каком режиме в данный момент работает спаунер.\nAsset preload type for asynchronous loading.")]
		public ModeType Mode
		{
			get => mode;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref mode, value);
		}

		[YuzuMember]
		[TangerineTooltip("Тип кэширования сцены при асинхронной загрузке.\nScene caching type for asynchronous loading.")]
		public AssetsManager.CachePolicy SceneCachePolicy
		{
			get => sceneCachePolicy;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref sceneCachePolicy, value);
		}

		[YuzuMember]
		[TangerineTooltip("Тип предзагрузки ассетов при асинхронной загрузке.\nAsset preload type for asynchronous loading.")]
		public AssetsManager.PreloadAssetsType ScenePreloadAssetsType
		{
			get => scenePreloadAssetsType;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref scenePreloadAssetsType, value);
		}

		[YuzuMember]
		[TangerineFileProperty(new[] { "tan" }, null)]
		[TangerineGroup("Async custom props")]
		[TangerineTooltip(
			"Путь до сцены, которая будет показана, пока заканчивается фоновая загрзука,\n" +
			"работает при Async вариантах.\n" +
			"Path to scene to be shown while background loading finishes,\n" +
			"works with Async options."
		)]
		public string LowLevelScenePath
		{
			get => lowLevelScenePath;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref lowLevelScenePath, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup("Sense zone props")]
		[TangerineTooltip("Этим числом определяется дистанция, в которой проиходит добавление в иерархию.\nThis number determines the distance in which the addition to the hierarchy takes place.")]
		public float AttachDistance
		{
			get => attachDistance;
			[Obsolete("Yuzu only")]
			set => attachDistance = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup("Sense zone props")]
		[TangerineTooltip("Этим числом определяется дистанция, вне которой фрейм удаляется из иерархии.\nThis number determines the distance beyond which a frame is removed to the hierarchy.")]
		public float DetachDistance
		{
			get => detachDistance;
			[Obsolete("Yuzu only")]
			set => detachDistance = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup("Sense zone props")]
		[TangerineTooltip("Этим числом определяется дистанция, в которой начинается асинхронная загрузка фрейма.\nThis number determines the distance at which the asynchronous loading of the frame begins.")]
		public float StartPreloadDistance
		{
			get => startPreloadDistance;
			[Obsolete("Yuzu only")]
			set => startPreloadDistance = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup("Sense zone props")]
		[TangerineTooltip("Этим числом определяется дистанция, вне которой асинхронная загрузка прекращается.\nThis number determines the distance beyond which the asynchronous download stops.")]
		public float StopPreloadDistance
		{
			get => stopPreloadDistance;
			[Obsolete("Yuzu only")]
			set => stopPreloadDistance = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Нужно ли сохранять тригеры пока объект не заспавнен, а потом их вызывать после спавна.\nWhether to save triggers while the object is not spawned, and then call them after spawning.")]
		public bool IsSaveTriggers
		{
			get => isSaveTriggers;
			[Obsolete("Yuzu only")]
			set => isSaveTriggers = value;
		}

		private string ActualScenePath => providedScenePath ?? animatedScenePath;

		string ITextAcceptor.Text 
		{ 
			set 
			{ 
				// A value set here wins over ScenePath from then on, because ActualScenePath
				// prefers providedScenePath whenever it is non-null.
				SetAnimatedField(ref providedScenePath, value); 
			} 
		}

		public OptimalSpawner()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();
			if (CitronLifeCycle.IsInGamePattern.IsInGame(this))
			{
				fillStateHelper.Start();
				return;
			}

			fillStateHelper.Stop();
		}

		public override void OnTrigger(string property, object value, double animationTimeCorrection = 0.0)
		{
			base.OnTrigger(property, value, animationTimeCorrection);
			// The trigger is applied at once to the current content and also recorded, so it can
			// be reapplied to content spawned later.
			pendingTriggers.Add(new PendingTrigger(property, value, animationTimeCorrection));

			NotifyAnimatedPropertyChanged();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			fillStateHelper.ModelChanged();
		}

		private void FillStateInner(bool animated)
		{
			// Adds or removes the PostLateUpdate driver to match the current Mode. A mode change
			// applied through animation therefore takes effect on the next pass.
			if (Mode == ModeType.SenseZoneAsync || Mode == ModeType.SenseZoneSync)
			{
				if (postLaterUpdateComponent == null)
				{
					postLaterUpdateComponent = new PostLateUpdate<OptimalSpawner>(_ => fillStateHelper.ModelChanged());
					Components.Add(postLaterUpdateComponent);
				}
			}
			else
			{
				if (postLaterUpdateComponent != null)
				{
					// The field is cleared before Remove, so the removal runs against the local
					// copy after the field no longer points to the component.
					var postLaterUpdateComponent = this.postLaterUpdateComponent;
					this.postLaterUpdateComponent = null;
					Components.Remove(postLaterUpdateComponent);
				}
			}

			// Preloading and SpawnAsync always preload when a path is set. The SenseZone modes
			// preload only while inside the start/stop preload zone. SpawnSync, TanPreview and
			// None never preload.
			AssetsManager.LoadingDescriptorConfig? GetRequiredPreloadConfig()
			{
				if (string.IsNullOrEmpty(ActualScenePath))
				{
					return null;
				}

				switch (Mode)
				{
					case ModeType.Preloading:
					case ModeType.SpawnAsync:
						return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
					case ModeType.SpawnSync:
					case ModeType.TanPreview:
						break;
					case ModeType.SenseZoneSync:
					case ModeType.SenseZoneAsync:
						{
							var root = GetRoot().AsWidget;
							if (root == null)
							{
								break;
							}

							if (senseZonePreloadStarted)
							{
								// The local rect is grown by the distance on every side, its
								// corners are mapped to world space, and it is tested against the
								// root's rect from (0,0) to root.Size. For example, Size 100x50
								// with distance 400 gives local corners (-400,-400) and (500,450).
								Rectangle stopPreloadDistanceRect = new Rectangle(LocalToWorldTransform * (-Vector2.One * StopPreloadDistance), LocalToWorldTransform * (Size + Vector2.One * StopPreloadDistance));
								if (Rectangle.Intersect(stopPreloadDistanceRect, new Rectangle(Vector2.Zero, root.Size)) == Rectangle.Empty)
								{
									senseZonePreloadStarted = false;
								}
							}
							else
							{
								Rectangle startPreloadDistance = new Rectangle(LocalToWorldTransform * (-Vector2.One * StartPreloadDistance), LocalToWorldTransform * (Size + Vector2.One * StartPreloadDistance));
								if (Rectangle.Intersect(startPreloadDistance, new Rectangle(Vector2.Zero, root.Size)) != Rectangle.Empty)
								{
									senseZonePreloadStarted = true;
								}
							}

							if (senseZonePreloadStarted)
							{
								return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
							}

							break;
						}
				}

				return null;
			}

			// SpawnSync loads the scene at once. SpawnAsync loads it only after the preload
			// descriptor reports Loaded, and shows LowLevelScenePath until then. Preloading,
			// TanPreview and None return null, which clears the content.
			AssetsManager.LoadingDescriptorConfig? GetRequiredLoadConfig()
			{
				if (string.IsNullOrEmpty(ActualScenePath))
				{
					return null;
				}

				switch (Mode)
				{
					case ModeType.Preloading:
					case ModeType.TanPreview:
						break;
					case ModeType.SpawnSync:
						return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
					case ModeType.SenseZoneSync:
					case ModeType.SenseZoneAsync:
						{
							var root = GetRoot().AsWidget;
							if (root == null)
							{
								break;
							}

							if (senseZoneAttached)
							{
								// The same corner-expansion test as in preloading, but using
								// DetachDistance and AttachDistance. With the default
								// AttachDistance of 0, attaching needs the frame itself to overlap
								// the root.
								Rectangle stopPreloadDistanceRect = new Rectangle(LocalToWorldTransform * (-Vector2.One * DetachDistance), LocalToWorldTransform * (Size + Vector2.One * DetachDistance));
								if (Rectangle.Intersect(stopPreloadDistanceRect, new Rectangle(Vector2.Zero, root.Size)) == Rectangle.Empty)
								{
									senseZoneAttached = false;
								}
							}
							else
							{
								Rectangle startPreloadDistance = new Rectangle(LocalToWorldTransform * (-Vector2.One * AttachDistance), LocalToWorldTransform * (Size + Vector2.One * AttachDistance));
								if (Rectangle.Intersect(startPreloadDistance, new Rectangle(Vector2.Zero, root.Size)) != Rectangle.Empty)
								{
									senseZoneAttached = true;
								}
							}

							switch (Mode)
							{
								case ModeType.SenseZoneSync:
									if (senseZoneAttached)
									{
										return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
									}
									break;
								case ModeType.SenseZoneAsync:
									// SenseZoneAsync attaches the real scene only when the frame
									// is inside the attach zone and its preload has finished. In
									// every other case it falls back to LowLevelScenePath when one
									// is set, whether or not the frame is attached.
									if (senseZoneAttached && activePreloadingDescriptor != null && AssetsManager.Instance.Get<Frame>(activePreloadingDescriptor, false).State == BackgroundCachingHelper.DataState.Loaded)
									{
										return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
									}

									if (!string.IsNullOrEmpty(LowLevelScenePath))
									{
										return new AssetsManager.LoadingDescriptorConfig(LowLevelScenePath, SceneCachePolicy, ScenePreloadAssetsType);
									}
									break;
							}

							break;
						}
					case ModeType.SpawnAsync:
						if (activePreloadingDescriptor != null && AssetsManager.Instance.Get<Frame>(activePreloadingDescriptor, false).State == BackgroundCachingHelper.DataState.Loaded)
						{
							return new AssetsManager.LoadingDescriptorConfig(ActualScenePath, SceneCachePolicy, ScenePreloadAssetsType);
						}

						if (!string.IsNullOrEmpty(LowLevelScenePath))
						{
							return new AssetsManager.LoadingDescriptorConfig(LowLevelScenePath, SceneCachePolicy, ScenePreloadAssetsType);
						}

						break;
				}

				return null;
			}

			// Returning an existing descriptor for an equal config lets the reference comparisons
			// below detect "no change". In SpawnAsync the load config equals the preload config,
			// so loading reuses the preloaded descriptor.
			AssetsManager.LoadingDescriptor EnsureLoadingDescriptor(AssetsManager.LoadingDescriptorConfig config)
			{
				if (activePreloadingDescriptor != null && AssetsManager.LoadingDescriptorConfig.Comparer.Equals(activePreloadingDescriptor.ToLoadingDescriptorConfig(), config))
				{
					return activePreloadingDescriptor;
				}

				if (activeLoadDescriptor != null && AssetsManager.LoadingDescriptorConfig.Comparer.Equals(activeLoadDescriptor.ToLoadingDescriptorConfig(), config))
				{
					return activeLoadDescriptor;
				}

				return new AssetsManager.LoadingDescriptor(config);
			}

			// Content is cleared only if something was loaded, so passes that load nothing leave
			// children created in the scene editor alone.
			void TryCleanContent()
			{
				if (activeLoadDescriptor == null)
				{
					return;
				}

				CleanContent();
			}

			try
			{
				if (isFillStateSuppressed)
				{
					return;
				}

				var requiredPreloadConfig = GetRequiredPreloadConfig();
				if (requiredPreloadConfig != null)
				{
					var preloadingDescriptor = EnsureLoadingDescriptor(requiredPreloadConfig.Value);
					if (activePreloadingDescriptor != preloadingDescriptor)
					{
						preloadingSubscription?.Unsubscribe();
						activePreloadingDescriptor = preloadingDescriptor;
						// Every change to the preload descriptor's state triggers another pass.
						// This is how SpawnAsync and SenseZoneAsync switch from the low-level
						// scene to the real one once loading completes.
						AssetsManager.Instance.Subscribe(ref preloadingSubscription, activePreloadingDescriptor,
							_ => fillStateHelper.ModelChanged());
					}
				}

				var requiredLoadConfig = GetRequiredLoadConfig();
				if (requiredLoadConfig != null)
				{
					var loadingDescriptor = EnsureLoadingDescriptor(requiredLoadConfig.Value);
					// A changed descriptor means the old content must go before the new frame is
					// fetched. activeLoadDescriptor is set even if Get returns no frame, so the
					// same config is not fetched again on the next pass.
					if (activeLoadDescriptor != loadingDescriptor)
					{
						TryCleanContent();
						activeLoadDescriptor = loadingDescriptor;
						var loadedFrame = AssetsManager.Instance.Get<Frame>(loadingDescriptor, true).Value;
						if (loadedFrame != null)
						{
							isFillStateSuppressed = true;
							ReplaceContent(loadedFrame);
							// ContentsPath is written here by the spawner itself; IPropertyLocker
							// keeps the editor from changing it.
							ContentsPath = loadingDescriptor.Path;
							NotifyOnBuilt();
							if (pendingTriggers.Count > 0)
							{
								foreach (var pendingTrigger in pendingTriggers)
								{
									// base.OnTrigger is used so replayed triggers are not recorded
									// into pendingTriggers a second time.
									base.OnTrigger(pendingTrigger.Property, pendingTrigger.Value, pendingTrigger.TimeCorrection);
								}
							}
							isFillStateSuppressed = false;
						}
					}
				}
				else
				{
					TryCleanContent();
				}

				// Dropping the preload config unsubscribes and forgets the descriptor. Moving back
				// into the zone later therefore creates or finds a descriptor again and
				// resubscribes.
				if (requiredPreloadConfig == null)
				{
					preloadingSubscription?.Unsubscribe();
					preloadingSubscription = null;
					activePreloadingDescriptor = null;
				}
			}
			finally
			{
				// Equivalent to "not saving, or something is loaded". Triggers are kept only while
				// saving is enabled and nothing has been spawned yet, so they stay available for
				// replay.
				if (!IsSaveTriggers || (IsSaveTriggers && activeLoadDescriptor != null))
				{
					pendingTriggers.Clear();
				}
			}
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (propertyName == nameof(ContentsPath))
			{
				return true;
			}

			return false;
		}

		private void CleanContent()
		{
			// Only components whose types are serializable are removed; the others stay. ToList
			// copies the selection first so Components is not modified while it is being
			// enumerated.
			Nodes.Clear();
			foreach (NodeComponent nodeComponent in Components.Where(i => NodeComponent.IsSerializable(i.GetType())).ToList())
			{
				Components.Remove(nodeComponent);
			}

			Animations.Clear();
			ContentsPath = "";
			// Clearing the descriptor makes the next pass treat any load config as new and spawn
			// it afresh.
			activeLoadDescriptor = null;
		}


		/// <summary>
		/// An immutable record of one OnTrigger call, holding the arguments needed to replay it
		/// through base.OnTrigger.
		/// </summary>
		private class PendingTrigger
		{
			public readonly string Property;
			public readonly object Value;
			public readonly double TimeCorrection;

			public PendingTrigger(string property, object value, double timeCorrection)
			{
				Property = property;
				Value = value;
				TimeCorrection = timeCorrection;
			}
		}

		/// <summary>
		/// None matches no case in either config method, so it neither preloads nor loads, and any
		/// spawned content is cleared.
		/// </summary>
		public enum ModeType
		{
			None = 0,
			Preloading = 1,
			SpawnSync = 2,
			SpawnAsync = 3,
			TanPreview = 4,
			
			SenseZoneSync = 5,
			SenseZoneAsync= 6,
		}
	}
}
