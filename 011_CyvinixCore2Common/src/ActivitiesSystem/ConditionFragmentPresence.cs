using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	/// <summary>
	/// Нужен для проверки есть ли в активной активити фрагмент нужного типа(не использовать, т.к. абстрактный).\n\n
	/// It is needed to check if there is a fragment of the required type in the active activity(do not use it,
	/// because it is abstract).
	/// </summary>
	[TangerineMenuPath("Fragments/")]
	[TangerineTooltip("Нужен для проверки есть ли в активной активити фрагмент нужного типа(не использовать, т.к. абстрактный).\n\n" +
		"It is needed to check if there is a fragment of the required type in the active activity\n" +
		"(do not use it, because it is abstract).")]
	public abstract class ConditionFragmentPresence : AvailabilityConditionBase
	{
		/// <summary>
		/// Resolved once after deserialization; stays null when FragmentType is empty or names no
		/// loadable type, and then no fragment ever matches.
		/// </summary>
		private Type parsedFragmentType;
		private string fragmentType;

		[YuzuMember]
		public string FragmentType
		{
			get => fragmentType;
			[Obsolete("Yuzu Only")] set => fragmentType = value;
		}

		public override void Subscribe(out IConditionSubscription subscription,
			Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Re-evaluates whenever the current activity's fragment list changes. If there is no
			// current activity at subscribe time, nothing is subscribed and the value is not
			// refreshed by later changes.
			new DelegatableNaiveConditionSubscription(
				out subscription,
				holder =>
					ActivityManager.Instance.GetActivity()?.FragmentsChanged.Subscribe(ref holder.Subscription,
						onChanged: onChanged),
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					// The returned fragment may be null; subclasses decide what that means.
					return CheckFragment(GetFragment());
				},
				holder => { holder.Subscription?.Unsubscribe(); }
			).Start();
		}

		protected abstract bool CheckFragment(Fragment fragment);

		[YuzuAfterDeserialization]
		public void OnDeserialized()
		{
			if (string.IsNullOrEmpty(FragmentType))
			{
				Log.Instance.Write(Log.Level.Warning, "The FragmentType property should not be empty");
				return;
			}

			// Type.GetType needs a name it can resolve, normally namespace-qualified and, outside
			// the calling assembly, assembly-qualified; otherwise it returns null.
			var type = Type.GetType(FragmentType);
			if (type == null)
			{
				Log.Instance.Write(Log.Level.Warning, "The FragmentType property contains wrong type " + FragmentType);
				return;
			}

			parsedFragmentType = type;
		}

		private Fragment GetFragment()
		{
			if (parsedFragmentType == null)
			{
				return null;
			}

			// Like the subscription above, this tolerates a missing current activity and then
			// returns null.
			return ActivityManager.Instance.GetActivity()?.GetFrontFragment(fragment =>
			{
				return parsedFragmentType.IsInstanceOfType(fragment);
			});
		}
	}
}
