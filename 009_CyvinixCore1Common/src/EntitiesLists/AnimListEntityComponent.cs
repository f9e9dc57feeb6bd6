/*
 * Drives the appear, replace, remove and reorder animations of one list item through a small state
 * machine. The list template passes entities in through IListEntityComponent.ProvideEntity, which
 * records preferences and a target entity and then asks the StateHelper to process.
 * ProcessSateInner picks the next state from the current one. OnStateChanged starts the marker for
 * that state and subscribes ProcessState to the animation's stop, so the machine moves on once the
 * animation ends. After every state change, the template registered through Setup is notified
 * through a weak reference, and reaching Disappeared unlinks the owner node.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.EntitiesLists
{
	/// <summary>
	/// Each instance animates one item. currentEntity is what the item shows now, targetEntity is
	/// what the list wants it to show, and the state machine closes the gap one animation at a
	/// time. Targets given while an animation runs are only acted on when processing resumes.
	/// </summary>
	[TangerineMenuPath("Entities List/")]
	[TangerineRegisterComponent]
	[TangerineTooltip(
@"Работает в паре с EntitiesListTemplateComponent.
EntitiesListTemplateComponent будет искать этот компонент (или другой подобный ему),
чтобы передать в него данные, по которым надо анимировать изменения списка сущностей.
Без этого компонента (или его альтернативы) EntitiesListTemplateComponent работать
корректно не будет.

Works with EntitiesListTemplateComponent.
EntitiesListTemplateComponent will look for this component (or another similar to it)
in order to pass data into it, on which it is necessary to animate changes
in the list of entities. Without this component (or its alternative)
EntitiesListTemplateComponent will not work correctly."
	)]
	public class AnimListEntityComponent
		: CyvinixComponent<AnimListEntityComponent>
			, IListEntityTemplateComponent, IListEntityComponent, IPropertyLocker
	{
		/// <summary>
		/// When set, every later ProvideEntity call stores preferredAnimated as false, whatever its
		/// animated argument is.
		/// </summary>
		public                                                      bool AnimationDisabled    { get; set; }
		/// <summary>
		/// The entity the item currently shows. It is copied from targetEntity only on entering
		/// Appearing, MoveDisappearing, AltSmoothAppearing or AltImmediateAppearing.
		/// </summary>
		private                                                     IListEntity currentEntity { get; set; }
		/// <summary>
		/// Holds the current EntityState and the pending RemoveByMove flag. CtorPartial builds it
		/// with ProcessSateInner and OnStateChanged as its callbacks.
		/// </summary>
		private StateHelper<EntityState, Flag> stateHelper;

		/// <summary>
		/// Set on each ProvideEntity call that is not ignored, and read whenever OnStateChanged
		/// starts a marker. It therefore reflects the most recent call rather than the call that
		/// caused the transition.
		/// </summary>
		private bool preferredAnimated;
		/// <summary>
		/// Chooses the smooth or the immediate replacement path in Appeared. It starts false and
		/// keeps its value until a later RemoveInsteadSmooth or RemoveInsteadImmediate action
		/// changes it.
		/// </summary>
		private bool preferredSmooth;
		/// <summary>
		/// Chooses DisappearingBefore over Disappearing when the target becomes null. RemoveBefore
		/// sets it, Remove clears it, and every other action leaves it unchanged.
		/// </summary>
		private bool preferredRemoveBefore;
		/// <summary>
		/// What the list wants shown; null means the item should go away. It is overwritten on each
		/// call, so only the latest value matters when the machine next processes.
		/// </summary>
		private IListEntity targetEntity;
		/// <summary>
		/// Set by a Move action and cleared on leaving Appeared for Moving. It takes priority over
		/// every other change checked in Appeared.
		/// </summary>
		private bool        positionIsDirty;
		/// <summary>
		/// Weak, so this item does not keep the template alive. When Setup was never called or the
		/// template is gone, change notifications are skipped.
		/// </summary>
		private WeakReference<EntitiesListTemplateComponent> listTemplateComponentRef;
		/// <summary>
		/// True only during Disappearing, Disappeared and MoveDisappearing. DisappearingBefore and
		/// the replacement states do not count.
		/// </summary>
		bool IListEntityTemplateComponent.IsInPlaceholderLikeState
		{
			get
			{
				switch (stateHelper.Value)
				{
					case EntityState.Disappearing:     return true;
					case EntityState.Disappeared:      return true;
					case EntityState.MoveDisappearing: return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Only Appeared qualifies, and Appeared is also the only state in which ProcessSateInner
		/// acts on positionIsDirty.
		/// </summary>
		bool IListEntityTemplateComponent.IsReadyForMoving
		{
			get
			{
				switch (stateHelper.Value)
				{
					case EntityState.Appeared: return true;
				}

				return false;
			}
		}

		IListEntity IListEntityTemplateComponent.CurrentEntity => currentEntity;

		/// <summary>
		/// Runs on each state change. Every animated state starts its action's marker and
		/// subscribes ProcessState to that animation's stop, which is what moves the machine
		/// forward without polling. DisappearingBefore reuses the Remove marker. Undefined and
		/// Appeared start nothing.
		/// </summary>
		private void OnStateChanged(EntityState newState, EntityState oldState)
		{
			switch (newState)
			{
				case EntityState.Appearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.Appear, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.Disappearing:
				case EntityState.DisappearingBefore:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.Remove, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.Moving:
					// Moving first aims the flight. When a target widget is referenced, every
					// referenced path acceptor gets a new path whose first argument is null and
					// whose target is that widget's global position. Only then does the Move
					// marker run.
					Widget targetPoint = moveTargetPointReferenceHelper.GetFirstOrDefaultInstance();

					if (targetPoint != null)
					{
						foreach (IObjectAcceptor<FlyableEntityPath> flyablePath in moveFlyablePathReferenceHelper.EnumerateReferencedInstances())
						{
							flyablePath.Value = new FlyableEntityPath(
								null,
								new GlobalPositionFlyableEntityTarget(targetPoint)
							);
						}
					}

					// Move is the only action started with IgnoreSameRunnedMarker; every other
					// action uses IgnoreSameMarker.
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.Move, AnimationExtensions.StartMode.IgnoreSameRunnedMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.AltSmoothAppearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.AppearInsteadSmooth, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.AltSmoothDisappearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.RemoveInsteadSmooth, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.AltImmediateAppearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.AppearInsteadImmediate, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.AltImmediateDisappearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.RemoveInsteadImmediate, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;
				case EntityState.MoveDisappearing:
					selectAnimationsHelper.TryRunAnimation(IListEntityComponent.EntityAction.RemoveByMove, AnimationExtensions.StartMode.IgnoreSameMarker, preferredAnimated ? 0 : 1,
						AnimationExtensions.TriggersInvocationMode.InvokeAlways);
					Owner.SubscribeAnimationStopped(selectAnimationsHelper.AnimationId, stateHelper.ProcessState);

					break;

				// Terminal state: the owner node is detached, and ProcessSateInner does nothing
				// further in this state.
				case EntityState.Disappeared:
					Owner?.Unlink();

					break;
			}

			// The notification is sent after the state's animation has been started. It is sent
			// for every state, including Appeared and Disappeared.
			EntitiesListTemplateComponent component = null;
			listTemplateComponentRef?.TryGetTarget(out component);
			component?.OnEntityStateChanged();
		}

		/// <summary>
		/// Chooses the next state from the current one. States whose animation is still running
		/// wait, so calls that arrive mid-animation change only targetEntity and the preferences.
		/// Example: showing A in Appeared, a RemoveInsteadSmooth call with B sets preferredSmooth
		/// and targetEntity to B. If A and B differ, the state becomes AltSmoothDisappearing. When
		/// that marker stops, currentEntity becomes B and AltSmoothAppearing runs, and when that
		/// one stops, Appeared is reached.
		/// </summary>
		private void ProcessSateInner()
		{
			switch (stateHelper.Value)
			{
				case EntityState.Undefined:
					// A pending RemoveByMove flag wins over a normal appearance. Only this state
					// consumes the flag, so it is acted on once. With no flag and a null target,
					// the item stays Undefined until a call provides an entity.
					if (stateHelper.ConsumeFlag(Flag.RemoveByMove))
					{
						currentEntity               = targetEntity;
						stateHelper.Value = EntityState.MoveDisappearing;

						break;
					}
					else if (targetEntity == null) break;

					currentEntity        = targetEntity;
					stateHelper.Value = EntityState.Appearing;

					break;
				case EntityState.Appearing:
					if (selectAnimationsHelper.IsRunning()) break;

					stateHelper.Value = EntityState.Appeared;

					break;
				// Checks run in priority order. A pending move comes first, then removal when the
				// target is null. Nothing happens when the target equals currentEntity by
				// IsListEntitiesEquals with both extra arguments 0. Any other target starts a
				// replacement.
				case EntityState.Appeared:
					if (positionIsDirty)
					{
						positionIsDirty   = false;
						stateHelper.Value = EntityState.Moving;

						break;
					}
					else if (targetEntity == null)
					{
						stateHelper.Value = preferredRemoveBefore ? EntityState.DisappearingBefore : EntityState.Disappearing;
					}
					else if (currentEntity.IsListEntitiesEquals(targetEntity, 0, 0)) break;
					else                                                       stateHelper.Value = preferredSmooth ? EntityState.AltSmoothDisappearing : EntityState.AltImmediateDisappearing;

					break;
				case EntityState.Disappearing:
				case EntityState.DisappearingBefore:
					if (selectAnimationsHelper.IsRunning()) break;

					stateHelper.Value = EntityState.Disappeared;

					break;
				// targetEntity is read again after the fade-out ends. A target changed to null
				// meanwhile therefore ends in Disappeared instead of showing a new entity;
				// AltImmediateDisappearing below does the same.
				case EntityState.AltSmoothDisappearing:
					if (selectAnimationsHelper.IsRunning()) break;
					else if (targetEntity == null)
						stateHelper.Value = EntityState.Disappeared;
					else
					{
						currentEntity        = targetEntity;
						stateHelper.Value = EntityState.AltSmoothAppearing;
					}

					break;
				case EntityState.AltImmediateDisappearing:
					if (selectAnimationsHelper.IsRunning()) break;
					else if (targetEntity == null)
						stateHelper.Value = EntityState.Disappeared;
					else
					{
						currentEntity        = targetEntity;
						stateHelper.Value = EntityState.AltImmediateAppearing;
					}

					break;
				case EntityState.AltSmoothAppearing:
				case EntityState.AltImmediateAppearing:
					if (selectAnimationsHelper.IsRunning()) break;

					stateHelper.Value = EntityState.Appeared;

					break;
				case EntityState.Moving:
					if (selectAnimationsHelper.IsRunning()) break;

					stateHelper.Value = EntityState.Appeared;

					break;
				// MoveDisappearing goes straight to Disappeared when its marker ends, which
				// unlinks the owner.
				case EntityState.MoveDisappearing:
					if (selectAnimationsHelper.IsRunning()) break;

					stateHelper.Value = EntityState.Disappeared;

					break;
				case EntityState.Disappeared: break;
				// Any value outside the enum throws.
				default:                           throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// States of one item. Appearing, Disappearing, DisappearingBefore, Moving,
		/// MoveDisappearing and the four Alt states each run one marker. Appeared is the resting
		/// state and Disappeared the terminal one.
		/// </summary>
		private enum EntityState
		{
			Undefined,
			Appearing,
			Appeared,
			Disappearing,
			DisappearingBefore,
			Disappeared,
			AltSmoothDisappearing,
			AltSmoothAppearing,
			AltImmediateDisappearing,
			AltImmediateAppearing,
			Moving,
			MoveDisappearing,
		}

		/// <summary>
		/// RemoveByMove is raised by ProvideEntity and consumed only while the state is Undefined.
		/// </summary>
		private enum Flag
		{
			RemoveByMove,
		}

		/// <summary>
		/// Maps each animated action to a marker on the owner's selected animation. Update and
		/// RemoveBefore have no entry.
		/// </summary>
		private readonly SelectAnimationsHelper<IListEntityComponent.EntityAction> selectAnimationsHelper;
		/// <summary>
		/// Both reference helpers are built with the same "EndPoint" string. This one receives the
		/// flight path, and the widget helper below supplies the path's target.
		/// </summary>
		private readonly LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> moveFlyablePathReferenceHelper;
		private readonly LimeReferenceHelper<Widget> moveTargetPointReferenceHelper;

		public AnimListEntityComponent()
		{
			// Owner is passed here, and OnOwnerChanged passes it again each time it changes.
			selectAnimationsHelper = new SelectAnimationsHelper<IListEntityComponent.EntityAction>(Owner, true, "ByList",
				(IListEntityComponent.EntityAction.Appear, "Appear"),
				(IListEntityComponent.EntityAction.AppearInsteadSmooth, "AppearInsteadSmooth"),
				(IListEntityComponent.EntityAction.AppearInsteadImmediate, "AppearInsteadImmediate"),
				(IListEntityComponent.EntityAction.Remove, "Remove"),
				(IListEntityComponent.EntityAction.RemoveInsteadSmooth, "RemoveInsteadSmooth"),
				(IListEntityComponent.EntityAction.RemoveInsteadImmediate, "RemoveInsteadImmediate"),
				(IListEntityComponent.EntityAction.RemoveByMove, "RemoveByMove"),
				(IListEntityComponent.EntityAction.Move, "Move")
			);

			moveFlyablePathReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(
				this,
				"EndPoint"
			);
			moveTargetPointReferenceHelper = new LimeReferenceHelper<Widget>(
				this,
				"EndPoint"
			);

			// stateHelper is created after the helpers that its callbacks use.
			CtorPartial();
		}

		private void CtorPartial()
		{
			stateHelper = new StateHelper<EntityState, Flag>(EntityState.Undefined, ProcessSateInner, OnStateChanged);
		}

		/// <summary>
		/// Must be called for the template to hear about state changes. A later call replaces the
		/// earlier reference.
		/// </summary>
		public void Setup(EntitiesListTemplateComponent listTemplateComponent) { listTemplateComponentRef = new WeakReference<EntitiesListTemplateComponent>(listTemplateComponent); }

		/// <summary>
		/// Update and the two AppearInstead actions return at once without touching any field. The
		/// removal actions only adjust preferences and then continue on the common path, as every
		/// other action does.
		/// </summary>
		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			switch (action)
			{
				case IListEntityComponent.EntityAction.Update:
				case IListEntityComponent.EntityAction.AppearInsteadSmooth:
				case IListEntityComponent.EntityAction.AppearInsteadImmediate:
					return;
				case IListEntityComponent.EntityAction.RemoveInsteadImmediate:
					preferredSmooth = false;

					break;
				case IListEntityComponent.EntityAction.RemoveInsteadSmooth:
					preferredSmooth = true;

					break;
				case IListEntityComponent.EntityAction.RemoveBefore:
					preferredRemoveBefore = true;

					break;
				case IListEntityComponent.EntityAction.Remove:
					preferredRemoveBefore = false;

					break;
			}

			preferredAnimated = animated && !AnimationDisabled;
			// When anotherEntity is given, it becomes the target instead of entity.
			targetEntity      = anotherEntity ?? entity;

			// RemoveByMove only raises the flag and returns without processing. It takes effect
			// when processing next runs while the state is Undefined.
			if (action == IListEntityComponent.EntityAction.RemoveByMove)
			{
				stateHelper.RiseFlag(Flag.RemoveByMove);
				return;
			}
			else if (action == IListEntityComponent.EntityAction.Move) positionIsDirty = true;

			// Move marks the position dirty and, like every other action that gets this far,
			// processes at once. A state mid-animation ignores the call until its animation stops.
			stateHelper.ProcessState();
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Анимация у которой будут запускаться маркеры для перехода между состояниями элементов списка.

The animation that will trigger markers to transition between the states of the list items."
		)]
		public string AnimationId
		{
			// Reading and writing both go through the animations helper's display id.
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при появлении абсолютно нового элемента списка на глазах игрока.

A marker when a completely new list item appears in front of the player."
		)]
		public string AppearMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.Appear);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.Appear, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при плавном появлении нового элемента вместо (на месте) другого,
появляется ли элемент вместо другого и плавно ли - зависит только от конкретного
EntitiesListProvider.

The marker when a new element appears smoothly instead of (in place) another,
whether the element appears instead of another and whether it smoothly depends
only on the specific EntitiesListProvider."
		)]
		public string AppearInsteadSmoothMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.AppearInsteadSmooth);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.AppearInsteadSmooth, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при резком появлении нового элемента вместо (на месте) другого,
появляется ли элемент вместо другого и резко ли - зависит только от конкретного
EntitiesListProvider.

The marker when a new element appears suddenly instead of (in place) another,
whether an element appears instead of another and whether it abruptly depends only
on the specific EntitiesListProvider."
		)]
		public string AppearInsteadImmediateMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.AppearInsteadImmediate);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.AppearInsteadImmediate, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при полноценном исчезновении (удалении) элемента списка на глазах игрока.

Marker for the complete disappearance (deletion) of a list item
in front of the player's eyes."
		)]
		public string RemoveMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.Remove);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.Remove, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при плавном исчезновении (удалении) элемента вместо (на месте)
которого приходит другой, появляется ли элемент вместо другого и плавно ли - зависит
только от конкретного EntitiesListProvider.

The marker when an element fades out (removes) instead (in place)
of which another comes, whether the element appears instead of another and
whether it smoothly depends only on the specific EntitiesListProvider."
		)]
		public string RemoveInsteadSmoothMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.RemoveInsteadSmooth);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.RemoveInsteadSmooth, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер при резком исчезновении (удалении) элемента вместо (на месте)
которого приходит другой, появляется ли элемент вместо другого и резко ли - зависит
только от конкретного EntitiesListProvider.

The marker when an element suddenly disappears (is deleted) instead (in place)
of which another comes, whether the element appears instead of another and
whether it abruptly depends only on the specific EntitiesListProvider."
		)]
		public string RemoveInsteadImmediateMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.RemoveInsteadImmediate);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.RemoveInsteadImmediate, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер запускается для анимирования исчезноваения пустого места,
которое остается, когда элемент перелетает на новую позицию.
Т.е. на время перелета на старом месте создается временный плейсхолдер,
из того же шаблона, что и летящий элемент, но для него сразу же запускается
этот маркер.

The marker is triggered to animate the disappearance of the empty space
that remains when the element flies to a new position.
Those for the duration of the flight, a temporary placeholder is created
at the old place, from the same template as the flying element,
but this marker is immediately launched for it."
		)]
		public string RemoveByMoveMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.RemoveByMove);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.RemoveByMove, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
@"Маркер запускается для анимирования полета элемента на новое место,
если произошло изменение порядка элементов.

The marker is triggered to animate the flight of an element to
a new location if there is a change in the order of the elements."
		)]
		public string MoveMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(IListEntityComponent.EntityAction.Move);
			set => selectAnimationsHelper.SetMarkerId(IListEntityComponent.EntityAction.Move, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
@"Lime-ссылка на виджет или компонент, который получит в качестве исходной точки
прежнее положение элемента списка, за которого отвечает этот AnimListEntityComponent,
во время анимации Move. Обычно это ссылка на FlyableEntityComponent,
который должен анимировать полет в новое положение.

A Lime reference to a widget or component that will take as a starting point
the previous position of the list item this AnimListEntityComponent
is responsible for during the Move animation. This is usually a reference to
the FlyableEntityComponent, which should animate the flight to a new position."
		)]
		public LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> MoveFlyablePathReference
		{
			get => moveFlyablePathReferenceHelper;
			// The helper field is readonly and keeps its identity; the incoming value is handed to
			// its SyncSetWith. MoveTargetPointReference below works the same way.
			set => moveFlyablePathReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
@"Lime-ссылка на виджет в который будет целиться виджет из MoveFlyablePathReference,
вернее его конец. Обычно они совпадают.

Lime-link to the widget that the widget from MoveFlyablePathReference will aim at,
or rather its end. They usually match."
		)]
		public LimeReferenceHelper<Widget> MoveTargetPointReference
		{
			get => moveTargetPointReferenceHelper;
			set => moveTargetPointReferenceHelper.SyncSetWith(value);
		}

		[PublicAPI]
		public IEnumerable<(string id, object value)> TangerineListAnimationIds()
		{
			// Supplies the choices for the AnimationId drop-down in the editor.
			return selectAnimationsHelper.TangerineListAnimationIds();
		}

		[PublicAPI]
		public IEnumerable<(string id, object value)> TangerineListMarkerIds()
		{
			// Supplies the drop-down choices for all eight marker properties, passing false to the
			// helper.
			return selectAnimationsHelper.TangerineListMarkerIds(false);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			// Keeps the animations helper pointed at the current owner, whose animations it
			// selects and on which the stop subscriptions are made.
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// External edits are refused for all ten editor properties. Edits that are not
			// external, and edits to any other property name, are allowed.
			if (isExternal)
			{
				switch (propertyName)
				{
					case nameof(AnimationId):                    return true;
					case nameof(AppearMarkerId):                 return true;
					case nameof(AppearInsteadSmoothMarkerId):    return true;
					case nameof(AppearInsteadImmediateMarkerId): return true;
					case nameof(RemoveMarkerId):                 return true;
					case nameof(RemoveInsteadSmoothMarkerId):    return true;
					case nameof(RemoveInsteadImmediateMarkerId): return true;
					case nameof(MoveMarkerId):                   return true;
					case nameof(MoveFlyablePathReference):       return true;
					case nameof(MoveTargetPointReference):       return true;
				}
			}

			return false;
		}
	}
}
