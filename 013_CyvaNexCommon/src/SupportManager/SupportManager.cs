/*
 * A single-instance front for a pluggable support backend. Activate takes an environment that
 * supplies user identity and metadata, a service that does the actual support work, and a
 * description path. Initialize loads the description, initializes the service with the environment
 * and the description, and then tells the environment it is active. State, notification count,
 * change notifications and both show calls pass straight through to the service.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace CyvaNex.Common.SupportManager
{
    public class SupportManager
    {
        public static SupportManager Instance { get; private set; }


        private readonly IService service;
        private readonly IEnvironment environment;
        private readonly string descriptionPath;
        private SupportDescription description;


        /// <summary>
        /// These values are read from the service on every access; nothing is cached here.
        /// </summary>
        public SubscriptionHelper Changed => service.Changed;
        public SupportState State => service.State;
        public int NotificationsCount => service.NotificationsCount;


        private SupportManager(IEnvironment environment, IService service, string descriptionPath)
        {
            this.environment = environment;
            this.service = service;
            this.descriptionPath = descriptionPath;
        }


        public void ShowHelp()
        {
            service.ShowHelp();
        }

        public void ShowContactUs()
        {
            service.ShowContactUs();
        }

        private void Initialize()
        {
            // Loaded synchronously, before the service sees it.
            description = Node.Load<SupportDescription>(descriptionPath);
            service.Initialize(environment, description);
            // The environment is told it is active only after the service has been initialized.
            environment.OnActivated();
        }

        public static void Activate(IEnvironment environment, IService service, string descriptionPath)
        {
            // A second activation throws. Until the first one, Instance is null, which callers
            // such as the state provider must allow for.
            if (Instance != null)
                throw new InvalidOperationException("SupportManager already activated");

            Instance = new SupportManager(environment, service, descriptionPath);
            Instance.Initialize();
        }


        public enum SupportState
        {
            /// <summary>
            /// As the first member, this is also the enum's default value.
            /// </summary>
            Unavailable,
            Available
        }

        public interface IEnvironment
        {
            SubscriptionHelper UserChanged { get; }
            string UserId { get; }
            string UserName { get; }
            string UserEmail { get; }
            IEnumerable<(string Id, object Value)> EnumerateMetaData();
            IEnumerable<(string Id, string[] Values)> EnumerateCustomFields();
            IEnumerable<string> EnumerateTags();
            IEnumerable<string> EnumerateBreadcrumbs();
            void OnActivated();
        }

        public interface IService
        {
            SubscriptionHelper Changed { get; }
            SupportState State { get; }
            int NotificationsCount { get; }
            void Initialize(IEnvironment environment, SupportDescription description);
            void ShowHelp();
            void ShowContactUs();
        }
    }
}
