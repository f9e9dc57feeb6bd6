/*
 * Provides a once-activated singleton over an ICutSceneEnvironment, which decides which cutscene
 * comes next or may come soon and hands out cutscene sources. It caches three asset loading
 * descriptors matched by path (potential, next and buffer), so that when a path moves between
 * these roles the same descriptor object is returned again instead of a new one. It also keeps a
 * checkpoint input reason in shared async storage.
 */
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem
{
    public class CutScenesManager
    {
        /// <summary>
        /// Stays null until Activate is called, so any use of the instance before that fails.
        /// </summary>
        public static CutScenesManager Instance { get; private set; }
        public SubscriptionHelper Changed => environment.Changed;
        
        private readonly ICutSceneEnvironment environment;
        /// <summary>
        /// Potential holds the descriptor for a cutscene that may come soon; next holds the one for
        /// the upcoming cutscene; buffer holds one displaced potential descriptor, which can be
        /// reused later.
        /// </summary>
        private AssetsManager.LoadingDescriptor cachedPotentialCutsceneLoadingDescriptor;
        private AssetsManager.LoadingDescriptor cachedNextCutsceneLoadingDescriptor;
        private AssetsManager.LoadingDescriptor cachedBufferCutsceneLoadingDescriptor;
        
        private CutScenesManager(ICutSceneEnvironment environment)
        {
            this.environment = environment;
        }

        /// <summary>
        /// Looks for a descriptor matching the environment's next path in buffer, then potential,
        /// then next, and only creates one if none matches. When forUsage is true, the result is
        /// returned but not kept as the cached next.
        /// </summary>
        public AssetsManager.LoadingDescriptor GetNextCutSceneLoadingDescriptor(bool forUsage)
        {
            string nextCutscenePath = environment.GetNextCutscenePath();
            if (nextCutscenePath == null)
            {
                // When buffer and next share a path, the buffer is dropped along with next.
                if (cachedBufferCutsceneLoadingDescriptor?.Path == cachedNextCutsceneLoadingDescriptor?.Path)
                {
                    cachedBufferCutsceneLoadingDescriptor = null;
                }
                
                cachedNextCutsceneLoadingDescriptor = null;
                return null;
            }
            // A buffered descriptor is moved into next and leaves the buffer; a potential match
            // stays cached as potential as well.
            if (cachedBufferCutsceneLoadingDescriptor?.Path == nextCutscenePath)
            {
                AssetsManager.LoadingDescriptor result = cachedBufferCutsceneLoadingDescriptor;
                cachedNextCutsceneLoadingDescriptor = cachedBufferCutsceneLoadingDescriptor;
                
                cachedBufferCutsceneLoadingDescriptor = null;
                
                if (forUsage)
                {
                    cachedNextCutsceneLoadingDescriptor = null;
                }
                return result;
            }
            if (cachedPotentialCutsceneLoadingDescriptor?.Path == nextCutscenePath)
            {
                cachedNextCutsceneLoadingDescriptor = cachedPotentialCutsceneLoadingDescriptor;
                if (forUsage)
                {
                    cachedNextCutsceneLoadingDescriptor = null;
                }
                return cachedPotentialCutsceneLoadingDescriptor;
            }
            if (cachedNextCutsceneLoadingDescriptor?.Path == nextCutscenePath)
            {
                AssetsManager.LoadingDescriptor result = cachedNextCutsceneLoadingDescriptor;
                if (forUsage)
                {
                    cachedNextCutsceneLoadingDescriptor = null;
                }
                return result;
            }

            // A fresh descriptor uses the Singleton cache policy and always preloads its assets.
            AssetsManager.LoadingDescriptor loadingDescriptor = new AssetsManager.LoadingDescriptor(nextCutscenePath,
                AssetsManager.CachePolicy.Singleton,
                AssetsManager.PreloadAssetsType.Always);
            cachedNextCutsceneLoadingDescriptor = loadingDescriptor;
            if (forUsage)
            {
                cachedNextCutsceneLoadingDescriptor = null;
            }
            return loadingDescriptor;
        }

        /// <summary>
        /// For example, if the potential path changes from A to B, A's descriptor moves into buffer
        /// and B gets a new one; if a later next path is A, GetNextCutSceneLoadingDescriptor
        /// returns that buffered object.
        /// </summary>
        public AssetsManager.LoadingDescriptor GetPotentialCutSceneLoadingDescriptor()
        {
            string cutscenePath = environment.GetPotentialCutscenePath();
            if (cutscenePath == null)
            {
                // When no cutscene is pending any more, the old potential descriptor is kept in
                // buffer instead of being discarded.
                if (cachedPotentialCutsceneLoadingDescriptor != null)
                {
                    cachedBufferCutsceneLoadingDescriptor = cachedPotentialCutsceneLoadingDescriptor;
                }
                cachedPotentialCutsceneLoadingDescriptor = null;
                return null;
            }
            
            if (cachedPotentialCutsceneLoadingDescriptor?.Path == cutscenePath)
            {
                return cachedPotentialCutsceneLoadingDescriptor;
            }
            // When buffer or next already holds this path, that descriptor becomes the potential
            // one; the buffer copy is left in place.
            if (cachedBufferCutsceneLoadingDescriptor?.Path == cutscenePath)
            {
                cachedPotentialCutsceneLoadingDescriptor = cachedBufferCutsceneLoadingDescriptor;
                return cachedPotentialCutsceneLoadingDescriptor;
            }
            if (cachedNextCutsceneLoadingDescriptor?.Path == cutscenePath)
            {
                cachedPotentialCutsceneLoadingDescriptor = cachedNextCutsceneLoadingDescriptor;
                return cachedPotentialCutsceneLoadingDescriptor;
            }

            // Buffer holds only one descriptor, so any earlier buffered descriptor is overwritten
            // here.
            if (cachedPotentialCutsceneLoadingDescriptor != null)
            {
                cachedBufferCutsceneLoadingDescriptor = cachedPotentialCutsceneLoadingDescriptor;
            }
            
            cachedPotentialCutsceneLoadingDescriptor = new AssetsManager.LoadingDescriptor(cutscenePath,
                AssetsManager.CachePolicy.Singleton,
                AssetsManager.PreloadAssetsType.Always);
            return cachedPotentialCutsceneLoadingDescriptor;
        }

        public ICutSceneSource ConsumeNextCutScene()
        {
            return environment.PullNextCutSceneSource();
        }

        public bool CanShowCutScene()
        {
            return environment.HasNextCutSceneSource();
        }

        public bool IsNextCutsceneRequiresImmediateLaunch()
        {
            return environment.IsNextCutsceneRequiresImmediateLaunch();
        }

        /// <summary>
        /// Reads the reason from the Storage member of the shared async storage.
        /// </summary>
        public string GetCheckPointInputReason()
        {
            return AsyncStorage2<SharedStorage>.Instance.Get<Storage>().CheckPointInputReason;
        }

        public void SaveCheckPointInput(string reason)
        {
            AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => { storage.CheckPointInputReason = reason; });
        }
        
        /// <summary>
        /// A second call throws, so the environment cannot be swapped once set.
        /// </summary>
        public static void Activate(ICutSceneEnvironment environment)
        {
            if (Instance != null)
            {
                throw new System.InvalidOperationException("CutScenesManager already activated");
            }

            Instance = new CutScenesManager(environment);
        }
        
        /// <summary>
        /// The shared storage member that holds the checkpoint reason; Clone returns a shallow
        /// memberwise copy of it.
        /// </summary>
        private class Storage : IAsyncStorage2Member
        {
            [YuzuMember]
            public string CheckPointInputReason;
        
            void IAsyncStorage2Member.OnChanged() {}

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                return (Storage) MemberwiseClone();
            }
        }
    }
}
