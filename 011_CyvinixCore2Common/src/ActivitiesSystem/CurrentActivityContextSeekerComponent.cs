using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Костыль! Применять с умом и осторожно!\nРеализует IContextSeeker, которые находит текущую Activity.\n
	/// Следует применять только в тех ситуациях, когда другой компонент или технология ищет контекст\n
	/// по иерархии виджетов, но по какой-то причине сам виджет находится вне системы активити и фрагментов.\n\n
	/// Crutch! Apply wisely and carefully!\nImplements IContextSeeker that finds the current Activity.\n
	/// Should only be used in situations where another component or technology is looking for context through the hierarchy of widgets,
	/// but for some reason the widget itself is outside of the activity and fragments system.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Context/")]
	[TangerineTooltip("Костыль! Применять с умом и осторожно!\n" +
	                  "Реализует IContextSeeker, которые находит текущую Activity.\n" +
	                  "Следует применять только в тех ситуациях, когда другой компонент\n" +
	                  "или технология ищет контекст по иерархии виджетов, но по какой-то причине\n" +
	                  "сам виджет находится вне системы активити и фрагментов.\n\n" +
	                  "Crutch! Apply wisely and carefully!\n" +
	                  "Implements IContextSeeker that finds the current Activity.\n" +
	                  "Should only be used in situations where another component or technology\n" +
	                  "is looking for context through the hierarchy of widgets, but for some reason\n" +
	                  "the widget itself is outside of the activity and fragments system.")]
	public class CurrentActivityContextSeekerComponent : CitronComponent<CurrentActivityContextSeekerComponent>,
		IContextSeeker
	{
		#region IContextSeeker implementation

		/// <summary>
		/// Ignores the predicate and the set of already analyzed objects, and always starts from
		/// the current activity instead of walking the widget hierarchy.
		/// </summary>
		T IContextSeeker.FindContext<T>(Func<T, bool> predicate, HashSet<object> analyzedObjects)
		{
			// Whatever the current activity yields for T is returned, possibly default(T) when it
			// has nothing of that type or there is no current activity.
			ContextSeeker.AnalyzeObject(ActivityManager.Instance.GetActivity(), null, null, out T context);
			return context;
		}

		#endregion
	}
}
