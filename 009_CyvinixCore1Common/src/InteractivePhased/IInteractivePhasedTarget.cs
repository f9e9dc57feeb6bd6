/*
 * Describes a target whose animation timeline is advanced in phases, with its editor-facing
 * settings. Callers can read whether the current sequence is done and subscribe or unsubscribe a
 * callback for that. They can reach a skip widget and lockers through reference helpers, and
 * listen to float or int progress events whose handlers return an IEnumerator<object>.
 * AnimationName, ContinueButtonsId and the two additional id lists are Yuzu-serialized and
 * editable in the Tangerine inspector.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Yuzu;
using Lime;

namespace Cyvinix.Core1.Common.InteractivePhased;

public interface IInteractivePhasedTarget : IPropertyLocker
{
	LimeReferenceHelper<Widget> SkipWidgetReference { get; }
	bool IsCurrentSequenceDone { get; }
	void Subscribe(Action onDoneChanged);
	void Unsubscribe(Action onDoneChanged);
	LimeReferenceHelper<IInteractivePhasedLocker> LockersReference { get; }

	event Func<string, float, System.Collections.Generic.IEnumerator<object>> ProgressChangedFloat;
	event Func<string, int, System.Collections.Generic.IEnumerator<object>> ProgressChangedInt;

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineInspect]
	[TangerineTooltip("Идентификатор анимации таймлайн которой будет эдванситься пофазно\nThe identifier of the animation timeline which will be advanced in phases")]
	string AnimationName { get; set; }

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineInspect]
	[TangerineTooltip("Идентификаторы анимаций, которые будут адванситься пофазно после основной\nпри реатаче овнера.\n\nThe identifiers of the animations, which will be advanced in phases after reattach owner.")]
	List<string> AdditionalAnimationNames { get; }

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineInspect]
	[TangerineTooltip("Кнопки, которые надо нажать, чтобы перейти на следующую фазу.\nЕсли все кнопки невидимы или выключены, то переход в следующую фазу происходит автоматически.\nЕсли все кнопки выключены (а не только невидимы), то просиходит переход в следующую фазу и\nодновременно эта фаза полностью пропускается.\nList of buttons that must be pressed to proceed to the next phase.\nIf all buttons are invisible or disabled,\nthen the transition to the next phase is carried out automatically.\nIf all buttons are turned off (and not just invisible),\nthen a transition to the next phase occurs and at the same time it is completely skipped.")]
	string ContinueButtonsId { get; set; }

	/// <summary>
	/// Unlike the other inspected members it has no tooltip. Like AdditionalAnimationNames it has
	/// only a getter, so its contents are changed in place.
	/// </summary>
	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineInspect]
	List<string> AdditionalContinueButtonIds { get; }
	Node GetOwner();
}
