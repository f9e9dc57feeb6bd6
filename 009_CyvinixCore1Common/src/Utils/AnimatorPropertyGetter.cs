/*
 * Reads a typed property of a Lime node, either through an animator bound to that property or, if
 * there is none, through reflection as one fixed value. TryCreate looks up an animator for the
 * property name and animation id first. Failing that, it looks for a public property of type T on
 * the node's runtime type and reads it once. Create wraps TryCreate and throws when neither source
 * exists. Callers then use the getter's GetValue for a time and Values for the keyframe values.
 */
namespace Cyvinix.Core1.Common.Utils;

using Lime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class AnimatorPropertyGetter
{
	public interface IPropertyValueGetter<T>
	{
		IEnumerable<T> Values { get; }
		T GetValue(double time);
	}

	private class AnimatorValueGetter<T> : IPropertyValueGetter<T>
	{
		private readonly Animator<T> animator;

		public IEnumerable<T> Values => animator.ReadonlyKeys.Select(keyframe => keyframe.Value);

		public AnimatorValueGetter(Animator<T> source)
		{
			animator = source;
		}

		public T GetValue(double time)
		{
			return animator.CalcValue(time);
		}
	}

	private class FixedValueGetter<T> : IPropertyValueGetter<T>
	{
		private readonly T value;

		/// <summary>
		/// Yields the captured value exactly once, so code that walks keyframe values works
		/// unchanged for a non-animated property.
		/// </summary>
		public IEnumerable<T> Values => Enumerable.Repeat(value, 1);

		public FixedValueGetter(T fixedValue)
		{
			value = fixedValue;
		}

		public T GetValue(double time)
		{
			return value;
		}
	}

	public static IPropertyValueGetter<T> Create<T>(Node owner, string propertyName, string animationId)
	{
		if (TryCreate(owner, propertyName, animationId, out IPropertyValueGetter<T> getter))
		{
			return getter;
		}

		throw new InvalidOperationException($"Property \"{propertyName}\" not found. Animation: \"{animationId}\"");
	}

	public static bool TryCreate<T>(Node owner, string propertyName, out IPropertyValueGetter<T> getter)
	{
		return TryCreate(owner, propertyName, null, out getter);
	}

	public static bool TryCreate<T>(Node owner, string propertyName, string? animationId, out IPropertyValueGetter<T> getter)
	{
		if (owner.Animators.TryFind(propertyName, out Animator<T> animator, animationId))
		{
			getter = new AnimatorValueGetter<T>(animator);
			return true;
		}
		else
		{
			// The lookup matches both the name and the return type T, so a property of that name
			// with another type is not found. The value is read once here, and later assignments
			// to the property are not seen by GetValue.
			PropertyInfo propertyInfo = owner.GetType().GetProperty(propertyName, typeof(T));

			if (propertyInfo is not null)
			{
				getter = new FixedValueGetter<T>((T)propertyInfo.GetValue(owner));
				return true;
			}
		}

		getter = null;
		return false;
	}
}
