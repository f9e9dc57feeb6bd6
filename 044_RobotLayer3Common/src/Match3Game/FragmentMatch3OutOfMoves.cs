/*
 * A popup that offers to buy extra moves or leave the level. FillStateInner shows the purchase's
 * condition info in every referenced purchase widget and writes its count into every referenced
 * text target. A purchase click hands the purchase to the global in-game purchase manager. Close
 * and escape both go through LoseHelper, which receives the environment's close callback once
 * deserialization finishes. LoseHelper also receives each disappearance stage.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.InGamePurchaseSystem;
using Lime;
using Robot.Layer3.Common.Common;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public partial class FragmentMatch3OutOfMoves : PopupFragment
	{
		public interface IEnvironment
		{
			void OnClosePerformed();
			Match3GoalItemProgressCollection GetGoalsProgress();
		}

		private const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3OutOfMovesPopup";

		private readonly IEnvironment environment;

		private IInGamePurchaseType additionalMovesPurchase;

		private FillStateHelper fillStateHelper;

		private IConditionsSubscription purchaseSubscription;

		private readonly LimeReferenceHelper<Widget> buttonPurchaseReferenceHelper;
		private readonly LimeReferenceHelper<Widget> buttonCloseReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> movesPurchaseCountReferenceHelper;

		[YuzuAfterDeserialization]
		public void OnAfterDeserialization()
		{
			// This runs after Yuzu has filled the serialized members, so LoseHelper already exists
			// here. It passes environment.OnClosePerformed, which means environment must already
			// be set before the scene is loaded.
			LoseHelper.Init(this, environment.OnClosePerformed);
		}

		protected override void OnWillDisappear()
		{
			base.OnWillDisappear();
			LoseHelper.OnWillDisappear();
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			LoseHelper.OnDisappeared();
			// The null check allows for a subscription that was never made. Unsubscribing here
			// stops purchase-condition changes from reaching a fragment that is no longer shown.
			purchaseSubscription?.Unsubscribe();
			fillStateHelper.Stop();
		}

		protected override void OnEscape()
		{
			LoseHelper.PerformCommonExit();
		}

		/// <summary>
		/// The animated flag is not used. With no references configured, both loops do nothing.
		/// Each purchase widget gets the full info of the first purchase condition, and each text
		/// target gets the purchase count as text.
		/// </summary>
		private void FillStateInner(bool animated)
		{
			foreach (Widget buttonPurchaseReference in buttonPurchaseReferenceHelper.EnumerateReferencedInstances())
			{
				additionalMovesPurchase.PurchaseConditions.ShowFullInfoOfFirstImmediately(buttonPurchaseReference);
			}
			foreach (ITextAcceptor movesPurchaseCountReference in movesPurchaseCountReferenceHelper.EnumerateReferencedInstances())
			{
				movesPurchaseCountReference.Text = additionalMovesPurchase.LegacyPurchaseCount.ToString();
			}
		}

		/// <summary>
		/// The instance is built with its environment before the popup scene is loaded into it.
		/// Serialized members and the after-deserialization hook therefore run on an object that
		/// already has an environment.
		/// </summary>
		public static FragmentMatch3OutOfMoves Create(IEnvironment environment)
		{
			FragmentMatch3OutOfMoves data = new FragmentMatch3OutOfMoves(environment);
			return Node.Load<FragmentMatch3OutOfMoves>("Group_Match3/Assets_Fragments/Scenes/FragmentMatch3OutOfMovesPopup", data);
		}

		[Obsolete("For Yuzu only")]
		public FragmentMatch3OutOfMoves()
		{
			// The helpers are created here, with this fragment as owner, because their fields are
			// readonly. The serialized property setters can only sync into these helpers, never
			// replace them.
			buttonPurchaseReferenceHelper = new LimeReferenceHelper<Widget>(this);
			buttonCloseReferenceHelper = new LimeReferenceHelper<Widget>(this);
			movesPurchaseCountReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "", ReferenceTargetPathTypeEnum.Relative, false, true);
		}

		[YuzuMember]
		[TangerineTooltip("Ссылка на виджет покупки ходов.\nLink to Widget of purchase moves.")]
		[TangerineStaticProperty]
		public LimeReferenceHelper<Widget> ButtonPurchaseReference
		{
			get
			{
				return buttonPurchaseReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				buttonPurchaseReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember]
		[TangerineTooltip("Ссылка на виджет закрытия фрагмента.\nLink to Widget of close fragment.")]
		[TangerineStaticProperty]
		public LimeReferenceHelper<Widget> ButtonCloseReference
		{
			get
			{
				return buttonCloseReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				buttonCloseReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember]
		[TangerineTooltip("Ссылка на ITextAcceptor количества покупаемых ходов.\nLink to ITextAcceptor of count purchased moves.")]
		[TangerineStaticProperty]
		public LimeReferenceHelper<ITextAcceptor> MovesPurchaseCountReference
		{
			get
			{
				return movesPurchaseCountReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				movesPurchaseCountReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember]
		public LoseFragmentHelper LoseHelper { get; [Obsolete("Yuzu Only")] set; }

		private void AddButtonPurchaseEvents(Widget widget)
		{
			widget.Clicked = (Action)Delegate.Combine(widget.Clicked, new Action(OnPurchaseClick));
		}

		private void RemoveButtonPurchaseEvents(Widget widget)
		{
			// Delegate.Remove matches on target and method, so a fresh delegate for
			// OnPurchaseClick removes the one added earlier.
			widget.Clicked = (Action)Delegate.Remove(widget.Clicked, new Action(OnPurchaseClick));
		}

		private void AddButtonCloseEvents(Widget widget)
		{
			widget.Clicked = (Action)Delegate.Combine(widget.Clicked, new Action(LoseHelper.PerformCommonExit));
		}

		private void RemoveButtonCloseEvents(Widget widget)
		{
			// The delegate is bound to the current LoseHelper instance. Removal only matches if
			// LoseHelper has not been replaced since the handler was added.
			widget.Clicked = (Action)Delegate.Remove(widget.Clicked, new Action(LoseHelper.PerformCommonExit));
		}

		private void OnPurchaseClick()
		{
			InGamePurchaseManager.Instance.TryStartPurchaseProcess(additionalMovesPurchase, new DefaultNodesContextSeeker(this), null);
		}
	}
}
