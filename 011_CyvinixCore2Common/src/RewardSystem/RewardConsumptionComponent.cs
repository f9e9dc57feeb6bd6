/*
 * Registers the owner as a reward consumer in RewardsManager's ConsumersRegistry while Enabled is
 * true, the owner is in game and its closest fragment meets RequiredFrontmostType. It frees the
 * registration when any of these stops holding. A second FillStateHelper, started in OnBuilt, runs
 * FillState. ModelChanged is called on it from OnAnimated, when the owner leaves the game, and
 * when the activity's fragments change. When a reward is consumed, its type is passed to the base
 * component's ProvideType so the widget shows it.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Utils;
using static Cyvinix.Core1.Common.Utils.LockHelper;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using System;
using Yuzu;

namespace Cyvinix.Core2.Common.RewardSystem
{
	[TangerineRegisterComponent, TangerineMenuPath("Reward System/"), TangerineTooltip("[Art]\nНужен для того чтоб сказать системе что нужно потребить Reward.\n\nIt is needed in order to tell the system that it needs to consume Reward.")]
	public partial class RewardConsumptionComponent: RewardComponent<RewardConsumptionComponent>, IRewardConsumer
	{
		/// <summary>
		/// Defaults to true; the Enabled setter changes it through SetAnimatedField.
		/// </summary>
		private bool enabled = true;
		private FrontmostTypeEnum _RequiredFrontmostType = FrontmostTypeEnum.InFrontmostUncovered;
		/// <summary>
		/// A separate private field from the base class's helper of the same name: the base one
		/// drives the reward display, and this one drives registration.
		/// </summary>
		private readonly FillStateHelper fillStateHelper;

		/// <summary>
		/// Non-null exactly while registered; FillState checks it so Lock is not called twice.
		/// </summary>
		private ILock consumerIdLock;
		/// <summary>
		/// Created lazily on the first frontmost check that needs it, then reused.
		/// </summary>
		private ISubscription fragmentsSubscription;

		/// <summary>
		/// Comes straight from ConsumerId, which is null until set through serialization.
		/// </summary>
		IRewardConsumerId IRewardConsumer.Id => ConsumerId;

		public RewardConsumptionComponent(): base()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillState);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			// Registration state is evaluated only once the component is built.
			fillStateHelper.Start();
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// Leaving the game calls ModelChanged so FillState runs, sees the owner out of game,
			// and frees the lock.
			if(Owner?.IsInGame() == true)
				NotifyAnimatedPropertyChanged();
			else
				fillStateHelper.ModelChanged();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			// Changes to animated properties such as Enabled re-run FillState through
			// ModelChanged.
			fillStateHelper.ModelChanged();
		}

		/// <summary>
		/// The component is registered as a consumer while it is enabled, its owner is in game and
		/// its fragment is in front as RequiredFrontmostType asks.
		/// </summary>
		private void FillState(bool animated)
		{
			if(Enabled && Owner?.IsInGame() == true && IsFrontmostAsRequired())
			{
				if(consumerIdLock == null)
					RewardsManager.Instance.ConsumersRegistry.Lock(this, ref consumerIdLock);
			}
			else
			{
				// The null-conditional covers the case where the component was never registered.
				consumerIdLock?.Free();
				consumerIdLock = null;
			}
		}

		private bool IsFrontmostAsRequired()
		{
			// None skips both the fragment lookup and the fragment subscription.
			if(RequiredFrontmostType == FrontmostTypeEnum.None)
				return true;

			// Covering changes with the activity's fragments, which the owner does not notice.
			if(fragmentsSubscription == null)
				ActivityManager.Instance.GetActivity()?.FragmentsChanged.Subscribe(ref fragmentsSubscription, null, () => fillStateHelper.ModelChanged());

			// When no fragment is found, every case below returns false, so the component is not
			// registered.
			var fragment = Fragment.FindClosestFragmentFor(Owner);
			switch(RequiredFrontmostType)
			{
			case FrontmostTypeEnum.InFrontmostUncovered:
				return fragment?.IsFrontmostUncovered(CheckForIsActive) ?? false;
			case FrontmostTypeEnum.InFrontmostIndependent:
				return fragment?.IsFrontmostIndependent(CheckForIsActive) ?? false;
			case FrontmostTypeEnum.InUncoveredDependent:
				return fragment?.IsUncoveredDependent(CheckForIsActive) ?? false;
			case FrontmostTypeEnum.InFrontmostExceptTool:
				return fragment?.IsFrontmostExceptTool(CheckForIsActive) ?? false;
			default:
				// Unknown enum values count as not frontmost.
				return false;
			}
		}

		void IRewardConsumer.OnConsumed(Reward consumedReward)
		{
			// A null reward leaves the displayed type unchanged.
			if(consumedReward == null)
				return;

			((IRewardComponent)this).ProvideType(consumedReward.RewardType);
		}

		/// <summary>
		/// Searches the owner's node context for a Fragment that is the given presenter. A null
		/// owner yields false.
		/// </summary>
		bool IRewardConsumer.IsPutInPresenter(Fragment presenter) => Owner == null ? false : new DefaultNodesContextSeeker(Owner).FindContext<Fragment>(fragment => fragment == presenter) != null;

		[YuzuMember, TangerineStaticProperty]
		public IRewardConsumerId ConsumerId
		{
			get => _ConsumerId;
			[Obsolete("Yuzu Only")]
			set => _ConsumerId = value;
		}
		private IRewardConsumerId _ConsumerId;

		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, value);
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Определиение включенности от фронтальности вложения во фрагмент.\nInFrontmostUncovered - находится ли фрагмент на переднем плане.\nInFrontmostIndependent - находится ли независимый фрагмент на переднем плане.\nInUncoveredDependent - находится ли зависимый фрагмент на переднем плане.\nInFrontmostExceptTool - находится ли фрагмент на переднем плане,\nпри этом не являясь инструментальным фрагментом.\nDetermination of inclusion from the frontality of nesting in a fragment.\nInFrontmostUncovered Whether the fragment is in the foreground.\nInFrontmostIndependent - Whether the independent fragment is in the foreground.\nInUncoveredDependent Whether the dependent fragment is in the foreground.\nInFrontmostExceptTool Whether the chunk is in the foreground without being an instrumental chunk.")]
		public FrontmostTypeEnum RequiredFrontmostType
		{
			get => _RequiredFrontmostType;
			[Obsolete("Yuzu Only")]
			set => _RequiredFrontmostType = value;
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Если выбрано, то начавшие исчезать фрагменты не будут считаться перекрывающими\nпри анализе фронтальности текущего фрагмента\nIf selected, the fragments that started to disappear will not be considered\noverlapping when analyzing the frontality of the current fragment.")]
		public bool CheckForIsActive
		{
			get => _CheckForIsActive;
			[Obsolete("Yuzu Only")]
			set => _CheckForIsActive = value;
		}
		/// <summary>
		/// Defaults to false; the value is passed unchanged to each fragment check.
		/// </summary>
		private bool _CheckForIsActive = false;

		/// <summary>
		/// Selects which fragment check IsFrontmostAsRequired uses; None means no check is made.
		/// </summary>
		public enum FrontmostTypeEnum
		{
			/// <summary>
			/// Нет требований.
			/// No requirements.
			/// </summary>
			None,
			/// <summary>
			/// Находится на переднем плане.
			/// In the foreground. 
			/// </summary>
			InFrontmostUncovered,
			/// <summary>
			/// Находится на переднем плане и фрагмент не зависимый.
			/// Is in the foreground and fragment is independent. 
			/// </summary>
			InFrontmostIndependent,
			/// <summary>
			/// Находится на переднем плане зависимом.
			/// Is in the foreground and fragment is dependent. 
			/// </summary>
			InUncoveredDependent,
			/// <summary>
			/// Находится на переднем плане и при этом является не инструментальным.
			/// Is in the foreground and fragment is not tool. 
			/// </summary>
			InFrontmostExceptTool
		}
	}
}
