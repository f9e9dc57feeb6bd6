/*
 * Makes a signed-distance-field component take its look from a named style held by
 * FontStylesManager. Its own serialized data is just the Style id. A FillStateHelper, started
 * after build and told of every owner change, calls FillState. FillState copies the style's field
 * settings and shadow lists and, when the owner is a text node, its font and color settings. The
 * animated behaviour component moves with this component from owner to owner.
 */
using System.Collections.Generic;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.FontStyles;

[TangerineRegisterComponent]
[TangerineMenuPath("Styles/")]
[TangerineTooltip("[Art]\nНужен для задания стилей текста.\n\nUsed to set text styles.")]
public class StyledSignedDistanceFieldComponent : SignedDistanceFieldComponent
{
	private readonly FillStateHelper stateHelper;
	private readonly Animated<StyledSignedDistanceFieldComponent> animatableNodeBehaviour;

	[YuzuMember]
	[TangerineDropDownListPropertyEditor(nameof(TangerineListStyles))]
	public string Style
	{
		get => styleId;
		[System.Obsolete("Yuzu Only")]
		set
		{
			styleId = value;
			animatableNodeBehaviour?.NotifyAnimatedPropertyChanged();
		}
	}

	[System.Obsolete("For Yuzu only")]
	private string styleId;

	protected override void OnBuilt()
	{
		base.OnBuilt();
		stateHelper.Start();
	}

	protected override void OnOwnerChanged(Node oldOwner)
	{
		base.OnOwnerChanged(oldOwner);

		stateHelper.ModelChanged();
		// The behaviour is removed from the old owner before it is added to the new one, so it
		// stays attached only to the current owner. When there is no new owner, it is only
		// removed.
		oldOwner?.Components.Remove(animatableNodeBehaviour);
		Owner?.Components.Add(animatableNodeBehaviour);
	}

	private void FillState(bool isAnimated)
	{
		// FontStylesManager.Activate must have run first, because Instance is dereferenced here.
		var style = FontStylesManager.Instance.GetStyle(Style);
		var (text, signDistanceComponent) = style;
		// An unset or unknown Style leaves every current value unchanged.
		if (text == null && signDistanceComponent == null) {
			return;
		}

		if (style.component != null) {
			Dilate = style.component.Dilate;
			Gradient = style.component.Gradient;
			Thickness = style.component.Thickness;
			Softness = style.component.Softness;
			GradientAngle = style.component.GradientAngle;
			GradientEnabled = style.component.GradientEnabled;
			OutlineColor = style.component.OutlineColor;
			// The lists are cleared first so the style's entries replace the earlier ones instead
			// of being added to them. Each item is passed through Cloner.Clone rather than added
			// as the style's own object.
			Overlays.Clear();
			Shadows.Clear();
			InnerShadows.Clear();
			foreach (var item in style.component.Overlays) {
				Overlays.Add(Cloner.Clone<ShadowParams>(item));
			}

			foreach (var item in style.component.Shadows) {
				Shadows.Add(Cloner.Clone<ShadowParams>(item));
			}

			foreach (var item in style.component.InnerShadows) {
				InnerShadows.Add(Cloner.Clone<ShadowParams>(item));
			}
		}

		if (style.text != null) {
			switch (Owner) {
				case SimpleText owner:
					owner.Font = style.text.Font;
					owner.Spacing = style.text.Spacing;
					owner.TextColor = style.text.TextColor;
					owner.GradientMapIndex = style.text.GradientMapIndex;
					owner.LetterSpacing = style.text.LetterSpacing;
					break;
				case TextStyle textStyle:
					textStyle.Font = style.text.Font;
					// The style's Spacing goes to SpaceAfter here. Owners of any other type get
					// only the field settings copied above.
					textStyle.SpaceAfter = style.text.Spacing;
					textStyle.TextColor = style.text.TextColor;
					textStyle.GradientMapIndex = style.text.GradientMapIndex;
					textStyle.LetterSpacing = style.text.LetterSpacing;
					break;
			}
		}
	}

	/// <summary>
	/// Each style id is used as both the shown text and the stored value.
	/// </summary>
	public IEnumerable<(string text, object value)> TangerineListStyles()
	{
		foreach (var style in FontStylesManager.Instance.GetStyleIds()) {
			yield return (style, style);
		}
	}
}
