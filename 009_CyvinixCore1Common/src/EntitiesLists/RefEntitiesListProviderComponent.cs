/*
 * Acts as a go-between provider. It concatenates, in reference order, the entities of every
 * IEntitiesListProvider reached through its Lime reference, and re-raises each referenced
 * provider's Changed through its own. The reference helper's add and remove callbacks keep one
 * subscription per referenced provider in a dictionary.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
#pragma warning disable 618

// ReSharper disable InconsistentNaming
namespace Cyvinix.Core1.Common.EntitiesLists
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Entities List/")]
    [TangerineTooltip(
        "Компонент-посредник - его может обнаружить IEntitiesListComponent\n" +
        "через поиск контекста, а уже RefEntitiesListProviderComponent может\n" +
        "взять требуемый IEntitiesListProvider через сложную Lime-ссылку.\n\n" +
        
        "Mediator component - it can be detected by IEntitiesListComponent\n" +
        "through a context search, and RefEntitiesListProviderComponent\n" +
        "can take the required IEntitiesListProvider through a complex Lime reference."
    )]
    public class RefEntitiesListProviderComponent : CitronComponent<RefEntitiesListProviderComponent>, IEntitiesListProvider
    {
        private SubscriptionHelper entitiesChanged;
        SubscriptionHelper IEntitiesListProvider.Changed => entitiesChanged;
        
        /// <summary>
        /// Lazy: the referenced providers are enumerated when the caller iterates, not when the
        /// method is called.
        /// </summary>
        IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
        {
            foreach (var listProvider in entitiesListProviderReferenceHelper.EnumerateReferencedInstances())
            {
                foreach (var entity in listProvider.EnumerateEntities())
                {
                    yield return entity;
                }
            }
        }
        
        #region Content Fields
        
        private readonly LimeReferenceHelper<IEntitiesListProvider> entitiesListProviderReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<IEntitiesListProvider> EntitiesListProviderReference
        {
            get => entitiesListProviderReferenceHelper;
            // A deserialized reference is applied to the existing readonly helper, so the
            // callbacks set in CtorPartial remain in place.
            set => entitiesListProviderReferenceHelper.SyncSetWith(value);
        }

        #endregion
        
        /// <summary>
        /// One subscription holder per referenced provider. The holder object lets Subscribe write
        /// the subscription by ref while it lives in the dictionary.
        /// </summary>
        private readonly Dictionary<IEntitiesListProvider, ValueHolderClass<ISubscription>> subscriptions = new();

        #region Lifecycle

        public RefEntitiesListProviderComponent()
        {
            entitiesListProviderReferenceHelper = new LimeReferenceHelper<IEntitiesListProvider>(this, "", ReferenceTargetPathTypeEnum.Disabled, true);
            
            CtorPartial();
        }
        
        #endregion
        
        private void CtorPartial()
        {
            entitiesChanged = new BasicSubscriptionHelper("RefEntitiesListProviderComponent");
            
            entitiesListProviderReferenceHelper.Resetup(provider =>
            {
                var subscriptionHolder = new ValueHolderClass<ISubscription>(null);
                // Dictionary.Add throws if the same provider is added again before it has been
                // removed.
                subscriptions.Add(provider, subscriptionHolder);
                provider.Changed.Subscribe(ref subscriptionHolder.Value, default, () => entitiesChanged.Notify());
            }, provider =>
            {
                // The indexer throws if a provider that was never added is removed.
                var subscriptionHolder = subscriptions[provider];
                subscriptions.Remove(provider);
                subscriptionHolder.Value.Unsubscribe();
            }, default);
        }
    }
}
