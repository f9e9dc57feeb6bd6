/*
 * Lets a scene widget launch the next level of the main match-3 sequence. While the owner is in
 * game, fillStateHelper runs OnFillState. OnFillState asks Match3MetaManager for the next level
 * preview, plays the Available or Unavailable marker, and writes the level number into every
 * referenced INumberAcceptor. CtorPartial hooks Clicked on each referenced start widget to
 * TryStartNextLevel. That call passes DuplicationType to the manager, which checks the requested
 * level against its queue. Marker ids and the animation id live in selectOptionAnimationsHelper,
 * and the Tangerine drop-downs list their choices through the two TangerineList methods.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.Match3Game;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta
{
	[TangerineRegisterComponent]
	[TangerineTooltip("Компонент, для запуска следующего уровня из главной матч 3 секвенции.\n"+
	                  "Component to launch the next level from the main match 3 sequence.")]
	[TangerineMenuPath("Match3 Meta/")]
	public partial class NextMatch3MetaComponent : CitronComponent<NextMatch3MetaComponent>
	{
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Lime-ссылка на INumberAcceptor в который присваивается номер текущего М3 уровня\n"+
			"Lime-reference to INumberAcceptor in which the number of the current M3 level is assigned")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> LevelNumberReference
		{
			// Reference properties sync into the existing helpers, so the handlers CtorPartial
			// wired up stay attached to the same helper objects.
			get { return levelNumberAcceptorReferenceHelper; }
			set { levelNumberAcceptorReferenceHelper.SyncSetWith(value); }
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Lime-ссылка на Widget клик на который запустит следующий М3 уровень\n"+
			"Lime-link to Widget click on which will launch the next M3 level")]
		public LimeReferenceHelper<Widget> StartLevelOnClickReference
		{
			get { return startLevelOnClickReferenceHelper; }
			set { startLevelOnClickReferenceHelper.SyncSetWith(value); }
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Анимация, которая запускается в зависимости от доступности следующего М3 уровня\n" +
		                  "Animation that starts depending on the availability of the next M3 level")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListOptionAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string OptionAnimationId
		{
			// Serialized values are stored straight in the animation helper rather than in fields
			// of this component.
			get { return selectOptionAnimationsHelper.DisplayAnimationId; }
			set { selectOptionAnimationsHelper.DisplayAnimationId = value; }
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListOptionsMarkersIds))]
		[TangerineTooltip("Маркер, который запускается если следующий М3 уровень доступен\n"+
		                  "A marker that starts if the next M3 level is available")]
		public string AvailableOptionMarkerId
		{
			// Each marker property reads and writes one slot of the helper, keyed by an
			// OptionMarker value.
			get { return selectOptionAnimationsHelper.GetMarkerId(OptionMarker.Available); }
			[Obsolete("Yuzu Only")]
			set { selectOptionAnimationsHelper.SetMarkerId(OptionMarker.Available, value); }
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListOptionsMarkersIds))]
		[TangerineTooltip("Маркер, который запускается если следующий М3 уровень НЕ доступен\n"+
		                  "A marker that starts if the next M3 level is NOT available")]
		public string UnavailableOptionMarkerId
		{
			get { return selectOptionAnimationsHelper.GetMarkerId(OptionMarker.Unavailable); }
			[Obsolete("Yuzu Only")]
			set { selectOptionAnimationsHelper.SetMarkerId(OptionMarker.Unavailable, value); }
		}

		[YuzuMember]
		[TangerineTooltip("Тип проверки на дублирование с текущими уровнями в очереди Match3Manager:\n"+
			"None – не проверять;/nCompareAll – проверять с каждым из очереди;" +
			              "CompareLast – проверять с последним добавленным.\n\n" +
		                  "Type of the check for duplication with current levels in the Match3Manager's queue:\n"+
		                  "None – do not check;" +
			"CompareAll – check with each of the queue;" +
		                  "CompareLast – check with latest added.")]
		public Match3Manager.DuplicationType DuplicationType
		{
			get { return duplicationType; }
			[Obsolete("Yuzu Only")]
			set { duplicationType = value; }
		}

		#region Constructors
		/// <summary>
		/// The helpers are created before CtorPartial because it calls Resetup on
		/// startLevelOnClickReferenceHelper. Reversing this order would dereference a null field.
		/// </summary>
		public NextMatch3MetaComponent()
		{
			selectOptionAnimationsHelper = new SelectAnimationsHelper<OptionMarker>(null, "");
			
			levelNumberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "LevelNumber",
				ReferenceTargetPathTypeEnum.Relative);
			startLevelOnClickReferenceHelper = new LimeReferenceHelper<Widget>(this, "StartLevel",
				ReferenceTargetPathTypeEnum.Relative);
			
			CtorPartial();
		}
		#endregion Constructors
		
		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// A missing owner counts as not in game, so the helper is stopped.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		private void OnFillState(bool animated)
		{
			// A null preview means there is no next level. It selects the Unavailable marker and a
			// displayed number of 0.
			var nextPreview = Match3MetaManager.Instance.GetNextLevelPreview();
			selectOptionAnimationsHelper.TryRunAnimation(nextPreview != null
				? OptionMarker.Available
				: OptionMarker.Unavailable);

			// Every acceptor gets the same number, for example 12 when the preview reports level
			// 12, or 0 when there is none.
			var levelNumber = nextPreview?.LevelNumber ?? 0;
			foreach (var levelNumberAcceptor in levelNumberAcceptorReferenceHelper.EnumerateReferencedInstances())
			{
				levelNumberAcceptor.Number = levelNumber;
			}
		}

		private void TryStartNextLevel()
		{
			// The manager decides whether a level actually starts. This component only forwards
			// the click and the duplication check type.
			Match3MetaManager.Instance.TryStartNextLevel(DuplicationType);
		}

		private LimeReferenceHelper<INumberAcceptor> levelNumberAcceptorReferenceHelper;
		private LimeReferenceHelper<Widget> startLevelOnClickReferenceHelper;
		
		/// <summary>
		/// Defaults to comparing with every queued level, unless the scene overrides it.
		/// </summary>
		private Match3Manager.DuplicationType duplicationType = Match3Manager.DuplicationType.CompareAll;
		
		private FillStateHelper fillStateHelper;
		
		private readonly SelectAnimationsHelper<OptionMarker> selectOptionAnimationsHelper;

		/// <summary>
		/// Keeps the animation helper pointed at the current owner whenever the component is moved.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectOptionAnimationsHelper.OnOwnerChanged(Owner);
		}

		/// <summary>
		/// Called by name from the TangerineDropDownListPropertyEditor attributes, so renaming
		/// these methods breaks the editor drop-downs.
		/// </summary>
		public IEnumerable<(string id, object value)> TangerineListOptionAnimationIds() =>
			selectOptionAnimationsHelper.TangerineListAnimationIds();
		
		public IEnumerable<(string name, object value)> TangerineListOptionsMarkersIds() =>
			selectOptionAnimationsHelper.TangerineListMarkerIds();

		private enum OptionMarker
		{
			Available,
			Unavailable,
		}

		private void CtorPartial()
		{
			// Pairs OnFillState with the start and stop callbacks. OnInGameOwnerChanged drives
			// this helper.
			fillStateHelper = new FillStateHelper(false, true, false, OnFillState, OnStart, OnStop);
			
			// Resetup takes an attach and a detach action, so Clicked is hooked on each referenced
			// widget and can be unhooked again with the same handler.
			startLevelOnClickReferenceHelper.Resetup(widget => widget.Clicked += TryStartNextLevel,
				widget => widget.Clicked -= TryStartNextLevel);
		}
	}
}
