/*
 * A clickable component that records GDPR consent. On click it reads the age typed into a
 * referenced InputText, passes it to GdprManager.Accept and, by default, removes the closest
 * enclosing fragment from its activity. It shows whether the input currently holds a valid age by
 * running the Available or Unavailable marker of a chosen animation. This is driven by a
 * fill-state helper that CtorPartial creates and OnBuilt starts. When no InputText is referenced,
 * any click accepts with age 0.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Cyvinix.Core2.Common.ActivitiesSystem;
using static CyvaNex.Common.GDPR.GdprManager;
using Exception = System.Exception;

namespace CyvaNex.Common.GDPR
{
	[TangerineRegisterComponent, 
	 TangerineAllowedParentTypes(typeof(Widget)), 
	 TangerineMenuPath("GDPR/"), 
	 TangerineTooltip("Нужен для того чтоб подтвердить Gdpr.\n\nNeeded in order to validate Gdpr.")]
	public partial class GdprAcceptButtonComponent : BaseOnClickComponent<GdprAcceptButtonComponent>, IPropertyLocker
	{
		/// <summary>
		/// Keys that the animation helper maps to marker ids; the constructor gives them the
		/// default marker names "Available" and "Unavailable".
		/// </summary>
		enum AnimationType
		{
			Available,
			Unavailable
		}

		FillStateHelper fillStateHelper;
		readonly SelectAnimationsHelper<AnimationType> availabilityAnimationsHelper;
		readonly LimeReferenceHelper<InputText> ageNodeReferenceHelper;

		/// <summary>
		/// Defaults to true, so accepting closes the surrounding fragment unless the scene sets
		/// this to false.
		/// </summary>
		[YuzuMember]
		public bool ClosesFragmentOnAccept { get; [Obsolete("Yuzu Only")] set; } = true;

		[YuzuMember, Obsolete("Yuzu Only")]
		public LimeReferenceHelper<InputText> AgeNodeReference
		{
			get => ageNodeReferenceHelper;
			set => ageNodeReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember, TangerineGroup("Accept button availability"), Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[TangerineStaticProperty]
		public string AcceptButtonAvailabilityAnimationId
		{
			get => availabilityAnimationsHelper.DisplayAnimationId;
			set => availabilityAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember, TangerineGroup("Accept button availability"), Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[TangerineStaticProperty]
		public string AcceptButtonAvailableMarkerId
		{
			get => availabilityAnimationsHelper.GetMarkerId(AnimationType.Available);
			set => availabilityAnimationsHelper.SetMarkerId(AnimationType.Available, value);
		}

		[YuzuMember, TangerineGroup("Accept button availability"), Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor("TangerineListMarkerIds")]
		[TangerineStaticProperty]
		public string AcceptButtonUnavailableMarkerId
		{
			get => availabilityAnimationsHelper.GetMarkerId(AnimationType.Unavailable);
			set => availabilityAnimationsHelper.SetMarkerId(AnimationType.Unavailable, value);
		}

		public GdprAcceptButtonComponent() : base()
		{
			ageNodeReferenceHelper = new LimeReferenceHelper<InputText>(this, "", ReferenceTargetPathTypeEnum.Relative);
			// The helper receives the current Owner here and the new one in OnOwnerChanged, so it
			// tracks the node the component is attached to.
			availabilityAnimationsHelper = new SelectAnimationsHelper<AnimationType>(this.Owner, "AcceptAvailability", (AnimationType.Available, "Available"), (AnimationType.Unavailable, "Unavailable"));

			CtorPartial();
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			// Starting the fill-state helper only after build ensures the referenced nodes and
			// animations exist when the first state is shown.
			OnBuiltPartial();
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			availabilityAnimationsHelper.OnOwnerChanged(Owner);
		}

		protected override void OnClick()
		{
			// An invalid age makes the click do nothing: consent is not recorded and the fragment
			// stays open.
			if (IsValidAge(out int age))
			{
				GdprManager.Instance?.Accept(age);
				if (ClosesFragmentOnAccept) Fragment.FindClosestFragmentFor(Owner)?.RemoveFromActivity();
			}
		}

		void FillStateInner(bool animated)
		{
			// Each fill recomputes availability from the current input text and always restarts
			// the matching marker, even if it is already shown.
			var animationType = IsValidAge(out _) ? AnimationType.Available : AnimationType.Unavailable;
			availabilityAnimationsHelper.TryRunAnimation(
				animationType, 
				AnimationExtensions.StartMode.Always, 
				0.0f, 
				AnimationExtensions.TriggersInvocationMode.InvokeAlways, 
				0);
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListAnimationIds()
		{
			return availabilityAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListMarkerIds()
		{
			return availabilityAnimationsHelper.TangerineListMarkerIds(false);
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits lock the three animation properties; internal edits are never
			// locked.
			if (!isExternal) return false;
			switch (propertyName)
			{
				case nameof(AcceptButtonAvailabilityAnimationId):
				case nameof(AcceptButtonAvailableMarkerId):
				case nameof(AcceptButtonUnavailableMarkerId):
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// fillStateHelper is created by CtorPartial.
		/// </summary>
		void OnBuiltPartial()
		{
			fillStateHelper.Start();
		}

		bool IsValidAge(out int result)
		{
			result = 0;

			// With no InputText referenced, the age counts as valid and the result stays 0.
			if (!(ageNodeReferenceHelper.GetFirstOrDefaultInstance() is InputText inputText)) return true;
			// Empty or whitespace text is invalid but is left as typed.
			if (string.IsNullOrWhiteSpace(inputText.Text)) return false;

			try
			{
				// There is no range check: "42" gives 42 and "-5" gives -5, both valid. "abc"
				// throws FormatException and "99999999999" throws OverflowException; both clear
				// the field and are invalid.
				result = Convert.ToInt32(inputText.Text);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
				inputText.Text = string.Empty;
				return false;
			}

			return true;
		}
	}
}
