/*
 * Takes the entity list from a provider and hands the entities, in order, to a fixed list of
 * placeholder references. The list count goes to optional number acceptors and to a count-named
 * animation marker. Owner lifecycle events start and stop a fill-state helper, which runs
 * FillStateInner. Changes in the provider or the references send the helper back into
 * FillStateInner. The component is itself a provider: it forwards its source's entities and
 * notifies its own Changed at the start of every fill.
 */
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.EntitiesLists
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Entities List/")]
	[TangerineTooltip(@"Компонент, который заполняет полученный от EntitiesProvider список сущностей,
в соответствующие заданные плейсхолдеры, исходя из порядка сущностей.
Обычно используется, когда список стабилен и не меняется на глазах игрока,
но требует появлений разных элементов в очень разных местах и с какой-то сложной
скоорденированной последовательной анимацией появления/исчезновения всей группы в целом,
а не когда каждый элемент сам в себе.
Для заполнения данным, на плейсхолдерах должны висеть реализации IListEntityComponent,
зависящие от выбранного EntitiesProvider.

A component that fills the list of entities received from the EntitiesProvider
into the corresponding specified placeholders, based on the order of the entities.
Usually used when the list is stable and does not change before the player's eyes,
but requires the appearance of different elements in very different places and
with some kind of complex coordinated sequential animation of the appearance/disappearance
of the entire group as a whole, and not when each element is in itself.
To fill with data, placeholders must have IListEntityComponent
implementations that depend on the selected EntitiesProvider.")]
	public class EntitiesListPlaceholdersComponent : CitronComponent<EntitiesListPlaceholdersComponent>, IEntitiesListComponent, IEntitiesListProvider, IObjectAcceptor<IEntitiesListProvider>, IPropertyLocker
	{
		/// <summary>
		/// Drives the fill cycle: it calls FillStateInner to fill, OnStartFillState on start, and
		/// OnCleanFillState on clean.
		/// </summary>
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		/// <summary>
		/// Subscription to subscribedProvider's Changed; it is replaced only when the source
		/// provider changes.
		/// </summary>
		private ISubscription entitiesSubscription;
		private IEntitiesListProvider subscribedProvider;
		/// <summary>
		/// A provider supplied at runtime; when set, it takes precedence over the serialized
		/// EntitiesProvider.
		/// </summary>
		private IEntitiesListProvider runtimeProvider;
		private SubscriptionHelper listProviderChanged;
		private readonly LimeReferenceHelper<INumberAcceptor> countReferenceHelper;
		private readonly LimeReferencesListHelper<IListEntityComponent> placeholdersReferencesHelper;
		private readonly SelectAnimationsHelper<CountMarkers> selectAnimationsHelper;
		/// <summary>
		/// Reused buffer that snapshots the entities for one fill; it is emptied again before the
		/// fill ends.
		/// </summary>
		private readonly List<IListEntity> tmpEntitiesList = new List<IListEntity>();

		public EntitiesListPlaceholdersComponent()
		{
			// The default layout is a single relative placeholder reference named Placeholder1.
			placeholdersReferencesHelper = new LimeReferencesListHelper<IListEntityComponent>(this)
			{
				new LimeReferenceHelper<IListEntityComponent>(null, "Placeholder1", ReferenceTargetPathTypeEnum.Relative, false, true, null, null, null, null)
			};
			countReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "", ReferenceTargetPathTypeEnum.Disabled, false, true, "", null, null, null);
			// The helper is built with the Owner present at construction. OnOwnerChanged passes
			// later owners to it.
			selectAnimationsHelper = new SelectAnimationsHelper<CountMarkers>(Owner, true, "Count",
				(CountMarkers.MissingProvider, "MissingProvider")
			);
			CtorPartial();
		}

		private void CtorPartial()
		{
			listProviderChanged = new BasicSubscriptionHelper("EntitiesListTemplateComponent", 64);
			// Created here, before the Resetup calls, because they need its
			// ModelChangedForSubscription callback.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner, OnStartFillState, OnCleanFillState);
			// Edits to the placeholder or count references mark the model changed and lead to a
			// refill.
			placeholdersReferencesHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			countReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
		}

		/// <summary>
		/// Assigning a provider through this acceptor works the same as ProvideRuntimeListProvider.
		/// </summary>
		IEntitiesListProvider IObjectAcceptor<IEntitiesListProvider>.Value { set => ((IEntitiesListComponent)this).ProvideRuntimeListProvider(value); }

		SubscriptionHelper IEntitiesListProvider.Changed => listProviderChanged;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			// Filling runs only while the owner is in game. Leaving the game stops it under the
			// same OnOwnerChanged reason.
			if(Owner?.IsInGame() == true)
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			else
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		private void OnStartFillState() { }

		/// <summary>
		/// Dropping subscribedProvider makes the next fill resubscribe, even if the source stays
		/// the same.
		/// </summary>
		private void OnCleanFillState()
		{
			subscribedProvider = null;
			entitiesSubscription?.Unsubscribe();
			entitiesSubscription = null;
		}

		private void FillStateInner(bool animated)
		{
			// Listeners to this component as a provider are notified before anything is filled.
			listProviderChanged.Notify();
			var source = runtimeProvider ?? EntitiesProvider;
			// The component resubscribes only when the effective source differs from the one
			// already subscribed, so repeated fills keep a single subscription.
			if(subscribedProvider != source)
			{
				subscribedProvider = null;
				entitiesSubscription?.Unsubscribe();
				entitiesSubscription = null;
				subscribedProvider = source;
				source?.Changed.Subscribe(ref entitiesSubscription, null, fillStateHelper.ModelChangedForSubscription);
			}
			// With no source, the MissingProvider marker runs, the count becomes -1 and every
			// placeholder gets a Remove.
			if(source == null)
			{
				selectAnimationsHelper.TryRunAnimation(CountMarkers.MissingProvider);
				foreach(var reference in countReferenceHelper.EnumerateReferencedInstances())
					reference.Number = -1;
				foreach(var lime in placeholdersReferencesHelper)
				foreach(var place in lime.EnumerateReferencedInstances())
					place.ProvideEntity(null, animated, IListEntityComponent.EntityAction.Remove);
				return;
			}
			
			tmpEntitiesList.Clear();
			tmpEntitiesList.AddRange(source.EnumerateEntities());
			var sEnum = tmpEntitiesList.GetEnumerator();
			var i = 0;
			// Placeholder slots take entities in order. Example: 3 slots and 2 entities give
			// Appear to slots 1 and 2, Remove to slot 3, and i=2. Entities beyond the slot count
			// are ignored, and i never exceeds the slot count. Every instance a slot resolves to
			// gets the same entity.
			foreach(var lime in placeholdersReferencesHelper)
			{
				if(sEnum.MoveNext())
				{
					++i;
					foreach(var place in lime.EnumerateReferencedInstances())
						place.ProvideEntity(sEnum.Current, animated, IListEntityComponent.EntityAction.Appear);
				}
				else
				{
					foreach(var place in lime.EnumerateReferencedInstances())
						place.ProvideEntity(null, animated, IListEntityComponent.EntityAction.Remove);
				}
			}
			sEnum.Dispose();
			tmpEntitiesList.Clear();
			// The marker name is the decimal count, for example "2", run in the animation chosen
			// by CountAnimationId.
			Owner.AsWidget.TryRunAnimation(i.ToString(), selectAnimationsHelper.AnimationId);
			foreach(var reference in countReferenceHelper.EnumerateReferencedInstances())
				reference.Number = i;
		}

		/// <summary>
		/// A runtime provider change only marks the model changed. The actual swap happens in the
		/// next FillStateInner.
		/// </summary>
		void IEntitiesListComponent.ProvideRuntimeListProvider(IEntitiesListProvider provider)
		{
			runtimeProvider = provider;
			fillStateHelper.ModelChanged();
		}

		/// <summary>
		/// The source is picked by the same runtime-first rule as the fill. With no source, the
		/// result is an empty sequence.
		/// </summary>
		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities() => (runtimeProvider ?? EntitiesProvider)?.EnumerateEntities() ?? Enumerable.Empty<IListEntity>();

		[YuzuMember, TangerineStaticProperty]
		public IEntitiesListProvider EntitiesProvider { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferencesListHelper<IListEntityComponent> PlaceholdersReferences
		{
			get => placeholdersReferencesHelper;
			set => placeholdersReferencesHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(@"Lime-ссылка на NumberAcceptor, в который будет передано кол-во элементов в списке.
-1 - источник данных не задан.

Lime-reference to NumberAcceptor, to which the number of elements in the list will be passed.
-1 - data source not specified.")]
		public LimeReferenceHelper<INumberAcceptor> CountReference
		{
			get => countReferenceHelper;
			set => countReferenceHelper.SyncSetWith(value);
		}


		[YuzuMember, TangerineStaticProperty, TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(@"Анимация для которой будет запускаться маркер с числом, соответствующим количеству плейсхолдеров.

An animation for which a marker with a number corresponding to the number of placeholders will be launched.")]
		public string CountAnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember, TangerineStaticProperty, TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[Obsolete("Yuzu Only")]
		public string MissingProviderMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(CountMarkers.MissingProvider);
			set => selectAnimationsHelper.SetMarkerId(CountMarkers.MissingProvider, value);
		}


		public IEnumerable<(string Name, object Value)> TangerineListAnimationIds()
			=> selectAnimationsHelper.TangerineListAnimationIds();
		public enum CountMarkers {MissingProvider}
		public IEnumerable<(string Name, object Value)> TangerineListMarkerIds()
			=> selectAnimationsHelper.TangerineListMarkerIds();
		
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}

		/// <summary>
		/// These four properties are locked only when isExternal is true; every other property, and
		/// all internal edits, stay unlocked.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) => isExternal && propertyName switch
		{
			nameof(PlaceholdersReferences) => true,
			nameof(CountAnimationId) => true,
			nameof(EntitiesProvider) => true,
			nameof(CountReference) => true,
			_ => false
		};
	}

}
