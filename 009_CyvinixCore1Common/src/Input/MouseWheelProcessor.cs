/*
 * Relays mouse wheel movement over a widget to a callback. Attach adds a looping task to the
 * widget's own task list, marked with one shared tag. On each run the task checks whether the
 * wheel moved up or down and passes the mouse position and scroll amount to the handler. Detach
 * stops every task on that widget that carries the tag.
 */
using System;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Input
{
	public static class MouseWheelProcessor
	{
		public delegate void OnMouseWheelHandler(Vector2 position, float mouseDelta);

		private class Processor
		{
			private readonly Widget target;

			private readonly OnMouseWheelHandler handler;

			public static readonly object Tag = new object();

			public Processor(Widget widget, OnMouseWheelHandler onMouseWheel)
			{
				target = widget;
				handler = onMouseWheel;
			}

			public void Process()
			{
				if (target.Input.WasKeyPressed(Key.MouseWheelUp) || target.Input.WasKeyPressed(Key.MouseWheelDown))
				{
					handler(target.Input.MousePosition, target.Input.WheelScrollAmount);
				}
			}
		}

		public static void Attach(Widget target, OnMouseWheelHandler onMouseWheel)
		{
			if (onMouseWheel == null)
			{
				throw new NullReferenceException("onMouseWheel is null");
			}

			// The tag is shared by all processors, but the lookup covers only this widget's tasks,
			// so each widget can hold at most one processor.
			if (target.Tasks.AnyTagged(Processor.Tag))
			{
				throw new Exception("target already contains\nMouseWheelProcessor");
			}

			var processor = new Processor(target, onMouseWheel);
			target.Tasks.AddLoop(processor.Process, Processor.Tag);
		}

		public static void Detach(Widget target)
		{
			target.Tasks.StopByTag(Processor.Tag);
		}
	}
}
