/*
 * Registers a Triggering-menu editor component whose behaviour comes from MultiComponent over
 * TriggerOnMarkerMember entries; the constructor only passes false to the base.
 */
using System;
using Cyvinix.Core1.Common.Widgets;
using Exception = System.Exception;
using Lime;

namespace Cyvinix.Core1.Common.Components;

[TangerineRegisterComponent]
[TangerineMenuPath("Triggering/")]
[TangerineTooltip("[Art]\n" +
				  "Инициирует триггер при прохождении определенного маркера в заданной анимации\n" +
				  "Initiates a trigger when a specific marker traverses in a specified animation")]
public class TriggerOnMarkerComponent : MultiComponent<TriggerOnMarkerMember>
{
	public TriggerOnMarkerComponent() : base(false) { }
}
