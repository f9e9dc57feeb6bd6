using Cyvinix.Core1.Common.Conditions;
using System;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Условие проходит, если фрагмент на переднем плане.\n
	/// The condition is passed if the fragment is in the foreground.
	/// </summary>
	[TangerineMenuPath("Fragments/")]
	[TangerineTooltip("Условие проходит, если фрагмент на переднем плане.\n" +
		"The condition is passed if the fragment is in the foreground.")]
	public class ConditionOwnerFragmentFrontmost : AvailabilityConditionBase
	{
		public enum FrontmostTypeEnum
		{
			/// <summary>
			/// Находится ли фрагмент на переднем плане.
			/// </summary>
			InFrontmostUncovered,
			/// <summary>
			/// Находится ли независимый фрагмент на переднем плане.
			/// </summary>
			InFrontmostIndependent,
			/// <summary>
			/// Находится ли зависимый фрагмент на переднем плане.
			/// </summary>
			InUncoveredDependent,
			/// <summary>
			/// Находится ли фрагмент на переднем плане, при этом не являясь инструментальным фрагментом.
			/// </summary>
			InFrontmostExceptTool
		}

		/// <summary>
		/// Default value is InFrontmostUncovered, the first enum member, when nothing was
		/// serialized.
		/// </summary>
		private FrontmostTypeEnum frontmostType;
		/// <summary>
		/// Passed to every frontmost check; its meaning is defined by the Fragment methods it is
		/// handed to.
		/// </summary>
		private bool checkForIsActive;

		/// <summary>
		/// Стратегия определения фронтальности фрагмента.\n\n
		/// InFrontmostUncovered - находится ли фрагмент на переднем плане.\n
		/// InFrontmostIndependent - находится ли независимый фрагмент на переднем плане.\n
		/// InUncoveredDependent - находится ли зависимый фрагмент на переднем плане.\n
		/// InFrontmostExceptTool - находится ли фрагмент на переднем плане, при этом не являясь инструментальным фрагментом.\n
		/// A strategy for determining the frontality of a fragment.\n
		/// InFrontmostUncovered  Whether the fragment is in the foreground .\n
		/// InFrontmostIndependent - Whether the independent fragment is in the foreground.\n
		/// InUncoveredDependent  Whether the dependent fragment is in the foreground.\n
		/// InFrontmostExceptTool Whether the chunk is in the foreground without being an instrumental chunk.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Стратегия определения фронтальности фрагмента.\n" +
			"InFrontmostUncovered - находится ли фрагмент на переднем плане.\n" +
			"InFrontmostIndependent - находится ли независимый фрагмент на переднем плане.\n" +
			"InUncoveredDependent - находится ли зависимый фрагмент на переднем плане.\n" +
			"InFrontmostExceptTool - находится ли фрагмент на переднем плане,\nпри этом не являясь инструментальным фрагментом.\n" +
			"A strategy for determining the frontality of a fragment.\nInFrontmostUncovered " +
			"Whether the fragment is in the foreground.\nInFrontmostIndependent - Whether the independent " +
			"fragment is in the foreground.\nInUncoveredDependent Whether the dependent fragment is in the " +
			"foreground.\nInFrontmostExceptTool Whether the chunk is in the foreground without being an " +
			"instrumental chunk.")]
		public FrontmostTypeEnum FrontmostType
		{
			get => frontmostType;
			[Obsolete("Yuzu Only")] set => frontmostType = value;
		}

		/// <summary>
		/// Если выбрано, то начавшие исчезать фрагменты не будут считаться перекрывающими при анализе
		/// фронтальности текущего фрагмента\n\n
		/// If selected, the fragments that started to disappear will not be considered overlapping
		/// when analyzing the frontality of the current fragment.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Если выбрано, то начавшие исчезать фрагменты не будут считаться перекрывающими\n" +
			"при анализе фронтальности текущего фрагмента\n" +
			"If selected, the fragments that started to disappear will not be considered\n" +
			"overlapping when analyzing the frontality of the current fragment.")]
		public bool CheckForIsActive
		{
			get => checkForIsActive;
			[Obsolete("Yuzu Only")] set => checkForIsActive = value;
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			// The owning fragment is resolved once at subscribe time through the context seeker;
			// if none is found, every strategy evaluates to false.
			var fragment = contextSeeker?.FindContext<Fragment>();
			// Listens to the activity's fragment list rather than the fragment itself, since
			// covering depends on other fragments being added or removed. With no current activity
			// at subscribe time nothing is subscribed.
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
					ActivityManager.Instance.GetActivity()?.FragmentsChanged.Subscribe(ref holder.Subscription,
						onChanged: onChanged),
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// Mode and flag are read at each evaluation, not captured at subscribe time,
					// so the latest property values are used.
					switch (FrontmostType)
					{
						case FrontmostTypeEnum.InFrontmostIndependent:
							return fragment?.IsFrontmostIndependent(CheckForIsActive) ?? false;
						case FrontmostTypeEnum.InUncoveredDependent:
							return fragment?.IsUncoveredDependent(CheckForIsActive) ?? false;
						case FrontmostTypeEnum.InFrontmostUncovered:
							return fragment?.IsFrontmostUncovered(CheckForIsActive) ?? false;
						case FrontmostTypeEnum.InFrontmostExceptTool:
							return fragment?.IsFrontmostExceptTool(CheckForIsActive) ?? false;
						// Reached only for values outside the declared enum, for example an
						// integer cast or stale serialized data; such values make the condition
						// fail.
						default:
							return false;
					}
				},
				holder => { holder.Subscription?.Unsubscribe(); }
			).Start();

		}
	}
}
