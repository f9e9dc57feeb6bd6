/*
 * Shows the quest currency count in every INumberAcceptor referenced from the editor, inside a
 * popup. While the popup is on screen it subscribes FillState to QuestManager, so each
 * notification writes QuestCurrency into all referenced widgets. It unsubscribes when the popup
 * disappears. Create loads the popup scene into a new instance.
 */
using System;
using Lime;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.Common;

namespace Robot.Layer3.Common.Fragments;

public class FragmentStarsTutorial : PopupFragment
{
	private const string AssetPath = "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentStarsTutorialPopup";

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на INumberAcceptor количества валюты (батареек).\nLink to INumberAcceptor currency count.")]
	public LimeReferenceHelper<INumberAcceptor> CurrencyCountReference
	{
		get => currencyCountWidgetReferenceHelper;
		[Obsolete("Yuzu Only")]
		set => currencyCountWidgetReferenceHelper.SyncSetWith(value);
	}

	readonly LimeReferenceHelper<INumberAcceptor> currencyCountWidgetReferenceHelper;

	[Obsolete("For Yuzu only")]
	public FragmentStarsTutorial()
	{
		currencyCountWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this);
	}

	protected override void OnBuilt()
	{
		base.OnBuilt();
		// Makes the popup root a hit-test target, so the popup itself takes part in input hit
		// testing.
		HitTestTarget = true;
	}

	protected override void OnAppeared()
	{
		base.OnAppeared();
		QuestManager.Instance.Subscribe(FillState);
	}

	protected override void OnDisappeared()
	{
		// Pairs with the subscription in OnAppeared, so FillState stops being called once the
		// popup is off screen.
		QuestManager.Instance.Unsubscribe(FillState);
		base.OnDisappeared();
	}

	void FillState()
	{
		// If no reference resolves to a widget, the loop does nothing.
		foreach (var referenceInstance in currencyCountWidgetReferenceHelper.EnumerateReferencedInstances())
		{
			referenceInstance.Number = QuestManager.Instance.QuestCurrency;
		}
	}

	public static FragmentStarsTutorial Create()
	{
		var fragment = new FragmentStarsTutorial();
		return Node.Load<FragmentStarsTutorial>(AssetPath, fragment);
	}
}
