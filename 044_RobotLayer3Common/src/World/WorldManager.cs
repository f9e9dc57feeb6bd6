/*
 * Singleton, created once by Activate, that owns the game's world fragment. It follows the world
 * asset path supplied by registered providers. When the first provider with a non-empty path
 * changes it, the path is stored, the fragment reloads its WorldWidget and WorldChanged
 * subscribers are notified. The fragment is handed to one holder at a time through
 * LockFragmentWorld and UnlockFragmentWorld. The class also converts positions from a target's
 * screen space into the isometric ground plane. Most accessors call Initialize before touching
 * fragmentWorld.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Camera;
using Cyvinix.Core1.Common.NavigationSystem;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Robot.Layer3.Common;
using Robot.Layer3.Common.World.UserInput;
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Exception = System.Exception;

namespace Robot.Layer3.Common.World
{
    /// <summary>
    /// Читает глобальный <c>FragmentWorld</c> и возвращает его для пользования.<br/>
    /// </summary>
    public partial class WorldManager : IViewportProvider
    {
        /// <summary>
        /// Null until Activate runs; after that it never changes.
        /// </summary>
        public static WorldManager Instance { get; private set; }

        /// <summary>
        /// Returns null when the target's topmost parent widget is not the world widget's topmost
        /// parent, meaning they sit in different trees. Otherwise it returns the target's position
        /// in world widget space.
        /// </summary>
        public readonly IPositionConversionHost ScreenConversationHost;
        /// <summary>
        /// Ground positions are derived from the screen position multiplied by the fixed
        /// screen-to-ground projection.
        /// </summary>
        public readonly IPositionConversionHost GroundConversationHost;

        private readonly UserInputCameraSettings cameraSettings;
        public SubscriptionHelper WorldChanged { get; }
        private readonly IWorldManagerExtension extension;
        private FragmentWorld fragmentWorld;
        /// <summary>
        /// True between a successful LockFragmentWorld and the next UnlockFragmentWorld.
        /// </summary>
        private bool isFragmentWorldLocked;
        private bool isInitialized;
        public Cyvinix.Core1.Common.Camera.Camera Camera
        {
            get
            {
                Initialize();
                return fragmentWorld.Camera;
            }
        }

        private string worldPath;

        private WorldManager(IWorldManagerExtension extension)
        {
            this.extension = extension;
            WorldChanged = new BasicSubscriptionHelper("WorldManager");

            ScreenConversationHost = new DelegatablePositionConversionHost(target =>
            {
                Initialize();
                if (target.GetConversionTarget().FindTopmostParentWidget() != fragmentWorld.WorldWidget.FindTopmostParentWidget())
                {
                    return null;
                }

                return target.GetConversionTarget().CalcPositionInSpaceOf(fragmentWorld.WorldWidget);
            });
            GroundConversationHost = new DelegatablePositionConversionHost(target =>
            {
                var screenPosition = ScreenConversationHost.CalculatePositionFor(target);
                var projectionMatrix = CalcScreenToGroundTransform();
                return screenPosition * projectionMatrix;
            });

            cameraSettings = new UserInputCameraSettings(0.5f, 2f, 0.85f);
        }

        public NavigationGraph GetNavigationGraph()
        {
            // Null before any fragment exists, and also when the loaded world had no
            // NavigationMeshWidget, because EnsureNavigationGraph then leaves the graph unset.
            return fragmentWorld?.WorldWidget?.NavigationGraph;
        }

        /// <summary>
        /// Only one holder at a time: a second lock without an unlock in between throws.
        /// WorldSpawnerComponent takes the returned fragment and adds it to an activity.
        /// </summary>
        public Fragment LockFragmentWorld()
        {
            Initialize();

            if (isFragmentWorldLocked)
            {
                throw new Exception("Fragment is already locked");
            }

            isFragmentWorldLocked = true;
            return fragmentWorld;
        }

        public void UnlockFragmentWorld()
        {
            // Pulls the fragment out of whatever activity holds it and clears the flag. The
            // fragment field itself is kept, and unlocking twice does not throw.
            fragmentWorld?.RemoveFromActivityImmediately();
            isFragmentWorldLocked = false;
        }

        /// <summary>
        /// The delegate is evaluated when called, so it reports the current world widget's
        /// transform, or null if no world has loaded yet. It does not trigger Initialize.
        /// </summary>
        public Func<Matrix32?> GetWorldTransformProvider()
        {
            return () =>
            {
                return fragmentWorld?.WorldWidget?.LocalToWorldTransform;
            };
        }

        public Matrix32 CalculateZeroPositionToWorldTransform()
        {
            Initialize();
            // Translates by Size times Pivot. For example, size (2000, 1000) with pivot (0.5, 0.5)
            // gives a translation of (1000, 500), the pivot point measured from the widget's
            // origin.
            return Matrix32.Translation(fragmentWorld.WorldWidget.Size * fragmentWorld.WorldWidget.Pivot);
        }

        Vector2 IViewportProvider.ViewportSize => Game.Root.Size;

        /// <summary>
        /// Both projections are fixed defaults and do not depend on which world is loaded.
        /// </summary>
        public Matrix32 CalcScreenToGroundTransform()
        {
            return IsometricMath.DefaultScreenToWorldProjection;
        }

        public Matrix32 CalcGroundToScreenTransform()
        {
            return IsometricMath.DefaultWorldToScreenProjection;
        }

        public int GetWorldId()
        {
            // worldPath stays null until some provider reports a non-empty path, so the extension
            // may receive null here.
            return extension.CalcIdForWorldPath(worldPath);
        }

        public AssetsManager.LoadingDescriptor GetWorldLoadingDescriptor()
        {
            // Built from the current worldPath with singleton caching and no preloading.
            // WorldPreloadComponent subscribes with this descriptor.
            return new AssetsManager.LoadingDescriptor(worldPath, AssetsManager.CachePolicy.Singleton, AssetsManager.PreloadAssetsType.None);
        }

        private readonly List<WorldProviderRecord> worldProviders = new List<WorldProviderRecord>();

        /// <summary>
        /// Providers are checked in registration order, and the first non-empty path wins. If that
        /// path equals the current one, nothing is reloaded or notified.
        /// </summary>
        private void UpdateWorldProvider()
        {
            foreach (var providerRecord in worldProviders)
            {
                if (!string.IsNullOrEmpty(providerRecord.Provider.GetWorldPath()))
                {
                    var newWorldPath = providerRecord.Provider.GetWorldPath();

                    if (worldPath == newWorldPath)
                    {
                        return;
                    }

                    worldPath = newWorldPath;
                    fragmentWorld?.ProvideNewWorldPath(worldPath);
                    WorldChanged?.Notify();
                    return;
                }
            }
        }

        /// <summary>
        /// Registering does not read the provider's path. Each time any registered provider raises
        /// its change event, all providers are re-evaluated with the same first-non-empty rule.
        /// Example: A reports an empty path and B changes from "w1" to "w2", so worldPath becomes
        /// "w2", the fragment reloads and WorldChanged fires.
        /// </summary>
        public void RegisterProvider(IWorldProvider provider)
        {
            var record = new WorldProviderRecord(provider);
            worldProviders.Add(record);
            provider.WoldPathChanged.Subscribe(ref record.Subscription,
                null,
                () =>
                {
                    foreach (var providerRecord in worldProviders)
                    {
                        if (!string.IsNullOrEmpty(providerRecord.Provider.GetWorldPath()))
                        {
                            var newWorldPath = providerRecord.Provider.GetWorldPath();

                            if (worldPath == newWorldPath)
                            {
                                return;
                            }

                            worldPath = newWorldPath;
                            fragmentWorld?.ProvideNewWorldPath(worldPath);
                            WorldChanged?.Notify();
                            return;
                        }
                    }
                });
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not skip entries. Every record for the provider is
        /// unsubscribed and removed. The current worldPath is left as it was.
        /// </summary>
        public void UnregisterProvider(IWorldProvider provider)
        {
            for (int i = worldProviders.Count - 1; i >= 0; i--)
            {
                var record = worldProviders[i];
                if (record.Provider == provider)
                {
                    record.Subscription.Unsubscribe();
                    worldProviders.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Keeps each provider paired with its subscription so UnregisterProvider can cancel it.
        /// </summary>
        private class WorldProviderRecord
        {
            public readonly IWorldProvider Provider;
            public ISubscription Subscription;

            public WorldProviderRecord(IWorldProvider provider)
            {
                Provider = provider;
            }
        }

        private class FragmentWorld : Fragment
        {
            public readonly Cyvinix.Core1.Common.Camera.Camera Camera;

            public WorldWidget WorldWidget { get; private set; }

            public FragmentWorld(string worldWidgetPath, float cameraZoom, IViewportProvider viewportProvider, int fragmentLayer)
                : base(fragmentLayer)
            {
                HitTestTarget = true;
                // The camera reads WorldWidget through a delegate, so it follows the new widget
                // after every ProvideNewWorldPath.
                Camera = new Cyvinix.Core1.Common.Camera.Camera(() => WorldWidget, viewportProvider)
                {
                    Zoom = cameraZoom,
                };
                ProvideNewWorldPath(worldWidgetPath);
            }

            public void ProvideNewWorldPath(string actualPathWorld)
            {
                // Clearing the children first ensures the previous world widget is gone before the
                // newly loaded one is added.
                Nodes.Clear();
                WorldWidget = AssetsManager.Instance.GetSimpleSync<WorldWidget>(actualPathWorld, default, AssetsManager.CachePolicy.Singleton).Value;
                WorldWidget.EnsureNavigationGraph();
                AddNode(WorldWidget);

                // Camera start values from the extension take priority. Because this uses
                // WorldManager.Instance, the fragment can only be built after Activate.
                if (WorldManager.Instance.extension.TryGetCameraStartParams(out var startPosition, out var startZoom, Camera))
                {
                    Camera.Position = startPosition;
                    Camera.Zoom = startZoom;
                    return;
                }

                var cameraStartPoint = WorldWidget.TryFind<Widget>("CameraStartPositionPoint");
                // Converts the marker from widget-local coordinates to pivot-relative ones. For
                // example, a point at (1200, 800) in a (2000, 1000) widget with pivot (0.5, 0.5)
                // puts the camera at (200, 300).
                Camera.Position = cameraStartPoint.Position - WorldWidget.Pivot * WorldWidget.Size;
            }

            protected override void OnUpdated(float delta)
            {
                base.OnUpdated(delta);
                // The camera is updated every frame, after the base fragment update.
                Camera?.Update();
            }
        }


        public static void Activate(IWorldManagerExtension extension)
        {
            // Activation is one-time: a second call throws instead of replacing the instance.
            if (Instance != null)
            {
                throw new InvalidOperationException("WorldManager already activated");
            }

            Instance = new WorldManager(extension);
        }
    }
}
