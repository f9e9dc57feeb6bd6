/*
 * Runs registered initialization actions once each, in dependency order. A module's action runs
 * only after every module it lists as required has been registered and initialized. Each
 * registration stores the module under its tag, rejects a direct two-way dependency, and then
 * rescans all modules. That rescan runs any module whose requirements are now met, including ones
 * registered earlier and left waiting. The shared Instance holds the single registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quarenia.Common.Initializer
{
    public class QuareniaInitializer
    {
        public static QuareniaInitializer Instance { get; } = new QuareniaInitializer();

        /// <summary>
        /// A module stays in this registry after it has initialized, and its flags keep its action
        /// from running again.
        /// </summary>
        private readonly Dictionary<object, ModuleInfo> modules = new Dictionary<object, ModuleInfo>();

        public void RegisterModule(object moduleTag, Action initializeAction, params object[] requiredModulesTags)
        {
            // A repeated tag keeps the first registration and ignores the new action and
            // requirements, but the cycle check and the scan below still run.
            if (!modules.ContainsKey(moduleTag))
            {
                modules.Add(moduleTag, new ModuleInfo()
                {
                    Tag = moduleTag,
                    InitializeAction = initializeAction,
                    RequiredModulesTags = requiredModulesTags
                });
            }

            CheckCycleDependency(moduleTag);

            InitializeModules();
        }

        /// <summary>
        /// Looks only one step deep. It throws when a direct requirement lists moduleTag back, for
        /// example A requiring B while B requires A, or a module requiring itself. Requirements
        /// that are not registered yet are skipped.
        /// </summary>
        private void CheckCycleDependency(object moduleTag)
        {
            var requiredModulesTags = modules[moduleTag].RequiredModulesTags;

            foreach (var requiredModuleTag in requiredModulesTags)
            {
                if (!modules.TryGetValue(requiredModuleTag, out var moduleInfo)) continue;

                if (moduleInfo.RequiredModulesTags.Contains(moduleTag))
                {
                    throw new Exception("QuareniaInitializer: A dependency cycle was detected when trying to add new module");
                }
            }
        }

        private void InitializeModules()
        {
            var actionsInvoked = false;

            // Iterates over a copy because an action may call RegisterModule, which adds to the
            // dictionary while this loop is running.
            foreach (var module in modules.Values.ToList())
            {
                // IsInitializing skips a module whose action is already running further up the
                // call stack, so a nested registration cannot start it a second time.
                if (module.IsInitialized || module.IsInitializing) continue;

                var canInitializeModule = true;

                foreach (var requiredModuleTag in module.RequiredModulesTags)
                {
                    // A required tag that is not registered yet counts as not initialized, so the
                    // module keeps waiting.
                    if (!modules.TryGetValue(requiredModuleTag, out var requiredModule) || !requiredModule.IsInitialized)
                    {
                        canInitializeModule = false;
                        break;
                    }
                }

                if (!canInitializeModule) continue;

                module.IsInitializing = true;
                // If the action throws, the finally block resets the flag, IsInitialized stays
                // false, and the exception leaves RegisterModule. The module is tried again on the
                // next scan.
                try
                {
                    module.InitializeAction?.Invoke();
                }
                finally
                {
                    module.IsInitializing = false;
                }
                module.IsInitialized = true;
                actionsInvoked = true;
            }

            // Repeats until a pass runs nothing. If B requires A and B is visited first, the first
            // pass runs A, the second runs B, and the third runs nothing and stops.
            if (actionsInvoked)
                InitializeModules(); // a bit recursive
        }

        private class ModuleInfo
        {
            public object Tag { get; set; }
            public object[] RequiredModulesTags { get; set; }
            public Action InitializeAction { get; set; }
            public bool IsInitialized { get; set; }
            public bool IsInitializing { get; set; }
        }
    }
}
