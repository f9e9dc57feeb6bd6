#if TOURNAMENT_EVENT && TANGERINE

using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Languages;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace CyvaNex.Common.Tournament
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Tournament Event/")]
	[TangerineTooltip("Компонент необходим для отображения всех возможных параметров для участников турнира.\n\nThe component is needed to display all possible parameters of tournament members.")]
	public class TournamentMemberComponent : CitronComponent<TournamentMemberComponent>, IListEntityComponent, IPropertyLocker
	{
		private enum Flags
		{
			OnBuilt = 0,
			OnCurrentMember = 1,
		}

		private enum PlayerMarkers
		{
			Player = 0,
			Opponent = 1,
		}

		private FillStateHelper<Flags> fillStateHelper;
		private TournamentMember currentMember;
		private TournamentMember anotherMember;
		private TournamentMember runtimeCurrentMember;
		private WeakReference<Fragment> lastShowedFragment;
		private readonly LimeReferenceHelper<INumberAcceptor> leaderbordPlaceReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> scoreReferenceHelper;
		private readonly LimeReferenceHelper<Image> iconImageReferenceHelper;
		private readonly LimeReferenceHelper<IText> nameReferenceHelper;
		private readonly SelectAnimationsHelper<PlayerMarkers> playerSelectAnimationsHelper;
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> rewardIconSelectAnimationsHelper;
		private readonly LimeReferenceHelper<Core2.Common.RewardSystem.IRewardComponent> rewardsPresenterReferenceHelper;
		private readonly LimeReferenceHelper<Widget> onClickWidgetShowInfoReferenceHelper;
		private string infoFragmentPath;

		#region CitronSerializedProperties

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс INumberAcceptor'а, который отображает текущее место.\n\nReference to INumberAcceptor, which displays current place.")]
		public LimeReferenceHelper<INumberAcceptor> PlaceReference
		{
			get => leaderbordPlaceReferenceHelper;
			set => leaderbordPlaceReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс INumberAcceptor'а, который отображает текущий счет.\n\nReference to INumberAcceptor, which displays current score.")]
		public LimeReferenceHelper<INumberAcceptor> ScoreReference
		{
			get => scoreReferenceHelper;
			set => scoreReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс IText, который отображает имя.\n\nReference to INumberAcceptor, which displays player's name.")]
		public LimeReferenceHelper<IText> NameReference
		{
			get => nameReferenceHelper;
			set => nameReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс Image, который отображает иконку игрока.\n\nReference to Image, which displays player's icon.")]
		public LimeReferenceHelper<Image> IconImageReference
		{
			get => iconImageReferenceHelper;
			set => iconImageReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс RewardComponent'а, который отображает награду за текущее место.\n\nReference to RewardComponent, which displays rewards for current place.")]
		public LimeReferenceHelper<Core2.Common.RewardSystem.IRewardComponent> RewardsPresenterReference
		{
			get => rewardsPresenterReferenceHelper;
			set => rewardsPresenterReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(PlayerTangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Анимация, запускаемая в зависимости от того, отображается текущий игрок или нет.\n\nAnimation, run depending on whether the current player is displayed or not.")]
		public string PlayerAnimationId
		{
			get => playerSelectAnimationsHelper.DisplayAnimationId;
			set => playerSelectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер PlayerAnimationId, запускаемый в случае, если отображается текущий игрок.\n\nPlayerAnimationId's marker that is run if the current player is displayed.")]
		public string PlayerMarkerId
		{
			get => playerSelectAnimationsHelper.GetMarkerId(PlayerMarkers.Player);
			set => playerSelectAnimationsHelper.SetMarkerId(PlayerMarkers.Player, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер PlayerAnimationId, запускаемый в случае, если отображается не текуший игрок.\n\nPlayerAnimationId's marker that is run if the not current player is displayed.")]
		public string OpponentMarkerId
		{
			get => playerSelectAnimationsHelper.GetMarkerId(PlayerMarkers.Opponent);
			set => playerSelectAnimationsHelper.SetMarkerId(PlayerMarkers.Opponent, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(PlayerTangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Анимация для отображения внешнего вида подарка.\n\nAnimation to display present.")]
		public string RewardAnimationId
		{
			get => rewardIconSelectAnimationsHelper.DisplayAnimationId;
			set => rewardIconSelectAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Референс виджета, по нажатию на который открывается информация о награде.\n\nReference to Widget, by clicking on which reward information is opens.")]
		public LimeReferenceHelper<Widget> OnClickWidgetShowInfoReference
		{
			get => onClickWidgetShowInfoReferenceHelper;
			set => onClickWidgetShowInfoReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineFileProperty(new[] { "tan" })]
		[TangerineTooltip("Путь к сцене для отображения информации о награде.\n\nPath to the scene, which displays reward information.")]
		public string InfoFragmentPath
		{
			get => infoFragmentPath;
			[Obsolete("Yuzu Only")]
			set => infoFragmentPath = value;
		}

		#endregion

		public TournamentMemberComponent()
		{
			leaderbordPlaceReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Place", autoRefreshing: true);
			scoreReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Score", autoRefreshing: true);
			nameReferenceHelper = new LimeReferenceHelper<IText>(this, "Name", autoRefreshing: true);
			iconImageReferenceHelper = new LimeReferenceHelper<Image>(this, "IconImage", autoRefreshing: true);
			rewardsPresenterReferenceHelper = new LimeReferenceHelper<Core2.Common.RewardSystem.IRewardComponent>(this, "Rewards", autoRefreshing: true);
			onClickWidgetShowInfoReferenceHelper = new LimeReferenceHelper<Widget>(this, "ShowRewards");

			playerSelectAnimationsHelper = new SelectAnimationsHelper<PlayerMarkers>(Owner, defaultMarkerStartMode: true, "Player",
				(PlayerMarkers.Player, "Player"),
				(PlayerMarkers.Opponent, "Opponent"));
			rewardIconSelectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(Owner, defaultMarkerStartMode: true, "RewardIcon");

			CtorPartial();
		}

		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<Flags>(true, false, FillStateInner);
			leaderbordPlaceReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			scoreReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			nameReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			iconImageReferenceHelper.Resetup(null, null, fillStateHelper.ModelChangedForSubscription);
			onClickWidgetShowInfoReferenceHelper.Resetup(
				widget => widget.Clicked += ShowInfo,
				widget => widget.Clicked -= ShowInfo,
				null);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			playerSelectAnimationsHelper.OnOwnerChanged(Owner);
			rewardIconSelectAnimationsHelper.OnOwnerChanged(Owner);
		}

		public IEnumerable<(string, object)> PlayerTangerineListAnimationIds()
		{
			return playerSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string, object)> TangerineListMarkerIds()
		{
			return playerSelectAnimationsHelper.TangerineListMarkerIds(false);
		}

		public IEnumerable<(string, object)> RewardTangerineListAnimationIds()
		{
			return rewardIconSelectAnimationsHelper.TangerineListAnimationIds();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(PlaceReference):
				case nameof(ScoreReference):
				case nameof(NameReference):
				case nameof(IconImageReference):
				case nameof(PlayerAnimationId):
				case nameof(PlayerMarkerId):
				case nameof(OpponentMarkerId):
				case nameof(RewardAnimationId):
				case nameof(RewardsPresenterReference):
				case nameof(OnClickWidgetShowInfoReference):
				case nameof(InfoFragmentPath):
					return true;
				default:
					return false;
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(Flags.OnBuilt);
			CheckCurrentMember();
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			CheckCurrentMember();
		}

		private void FillStateInner(bool animated)
		{
			foreach (INumberAcceptor leaderboardPlaceAnimator in leaderbordPlaceReferenceHelper.EnumerateReferencedInstances())
			{
				leaderboardPlaceAnimator.Number = RealCurrentMember.LeaderbordPlace;
			}

			foreach (INumberAcceptor scoreAnimator in scoreReferenceHelper.EnumerateReferencedInstances())
			{
				scoreAnimator.Number = RealCurrentMember.Score;
			}

			foreach (IText nameView in nameReferenceHelper.EnumerateReferencedInstances())
			{
				nameView.Text = RealCurrentMember.Name;
			}

			foreach (Image iconView in iconImageReferenceHelper.EnumerateReferencedInstances())
			{
				if (!string.IsNullOrWhiteSpace(RealCurrentMember.AvatarId))
				{
					iconView.Texture = new SerializableTexture(RealCurrentMember.AvatarId);
				}
			}

			playerSelectAnimationsHelper.TryRunAnimation(RealCurrentMember.IsPlayer ? PlayerMarkers.Player : PlayerMarkers.Opponent);
			Owner.TryRunAnimation(TournamentManager.Instance.GetRewardIconMarker(RealCurrentMember.LeaderbordPlace), rewardIconSelectAnimationsHelper.AnimationId);

			foreach (Core2.Common.RewardSystem.IRewardComponent rewardsPresenter in rewardsPresenterReferenceHelper.EnumerateReferencedInstances())
			{
				rewardsPresenter.ProvideType(TournamentManager.Instance.GetRewardTypeByMember(RealCurrentMember));
			}
		}

		public TournamentMember RuntimeCurrentMember
		{
			set
			{
				if (!ReferenceEquals(runtimeCurrentMember, value))
				{
					runtimeCurrentMember = value;
					CheckCurrentMember();
				}
			}
		}

		public TournamentMember RealCurrentMember => runtimeCurrentMember ?? currentMember;

		private void ShowInfo()
		{
			if (string.IsNullOrEmpty(InfoFragmentPath)
			    || lastShowedFragment != null && lastShowedFragment.TryGetTarget(out Fragment lastFragment) && lastFragment.VisibilityState != TransitionalVisibilityWidgetState.Hidden
			    )
			{
				return;
			}

			InfoFragmentPath.LoadInGameAssetAsync<Fragment>(nextFragment => {
				TournamentMemberComponent nextMemberComponent = nextFragment?.Components.Get<TournamentMemberComponent>();
				if (nextMemberComponent == null)
				{
					return;
				}

				lastShowedFragment = new WeakReference<Fragment>(nextFragment);
				nextMemberComponent.RuntimeCurrentMember = RealCurrentMember;
				ActivityManager.Instance.GetActivity().AddFragment(nextFragment, Activity.AddMode.AddTop, Fragment.BehaviourType.AddToStack, Owner);
			});
		}

		private void CheckCurrentMember()
		{
			if (RealCurrentMember != null)
			{
				fillStateHelper.Start(Flags.OnCurrentMember);
			}
			else
			{
				fillStateHelper.Stop(Flags.OnCurrentMember);
			}
		}

		#region IListEntityComponent

		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			if (anotherEntity is TournamentMember anotherTournamentMember)
			{
				anotherMember = anotherTournamentMember;
				fillStateHelper.ModelChanged();
			}

			if (entity is TournamentMember tournamentMember)
			{
				currentMember = tournamentMember;
				CheckCurrentMember();
			}
		}

		#endregion
	}

	/// <summary>
	/// Провайдер списка участников турнира. Располагать в том же Node, что и таблица с элементами.
	/// </summary>
	public class TournamentMemberEntitiesListProvider : IEntitiesListProvider
	{
		public SubscriptionHelper Changed => TournamentManager.Instance.Changed;

		IEnumerable<IListEntity> IEntitiesListProvider.EnumerateEntities()
		{
			if (TournamentManager.Instance.ActiveTournament == null)
			{
				yield break;
			}

			bool isActive = TournamentManager.Instance.ActiveTournament.State == TournamentManager.TournamentState.Active;
			foreach (TournamentMember tournamentMember in TournamentManager.Instance.EnumerateTeam(isActive))
			{
				yield return tournamentMember;
			}
		}
	}

	/// <summary>
	/// Нужен для проксирования маркера награды игрока за турнир.
	/// </summary>
	[TangerineTooltip("Нужен для проксирования маркера награды игрока за турнир.\n\nNeeded for proxying the player's reward marker.")]
	public class TournamentRewardIconStateProvider : Core1.Common.States.IStateProvider
	{
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder =>
				{
					TournamentManager.Instance?.Changed.Subscribe(ref holder.Subscription, null, onChanged);
				},
				() => TournamentManager.Instance?.GetRewardIconMarker(TournamentManager.Instance.PlayerLeaderboardPlace) ?? "Missing",
				holder =>
				{
					holder.Subscription?.Unsubscribe();
				}
			).Start();
		}

		[TangerineInspect, TangerineReadOnly, TangerineStaticProperty]
		public string AvailableStates => "<See config> or 'Missing'";
	}
}

#endif
