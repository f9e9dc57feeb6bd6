/*
 * Exposes the four HighlightMaterial parameters and an on/off flag as serialized properties that
 * write straight into the inherited LocalMaterial. Because they live in that material,
 * BatchableMaterialComponent can compare them and share one equal material between owners.
 */
using System;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components;

/// <summary>
/// It sets a material on the owner of the component, which allows you to highlight pixels in color.
/// </summary>
[AllowOnlyOneComponent]
[TangerineRegisterComponent]
[TangerineMenuPath("Effects/")]
[TangerineTooltip("[Art]\nЗадает материал, который позволяет пересвечивать цвета\n\n" +
				  "Specifies a material that allows colors to be overexposed")]
public class HighlightComponent : BatchableMaterialComponent<HighlightMaterial>
{

	/// <summary>
	/// When false, the base class puts back the owner's own saved material instead of the
	/// highlight.
	/// </summary>
	[YuzuMember]
	public bool IsEnabled
	{
		get => IsLocalEnabled;
		[Obsolete("Yuzu Only")]
		set => IsLocalEnabled = value;
	}

	[YuzuMember]
	public Color4 Color
	{
		get => LocalMaterial.Source;
		[Obsolete("Yuzu Only")]
		set => LocalMaterial.Source = value;
	}

	[YuzuMember]
	public float ColorFactor
	{
		get => LocalMaterial.SourceFactor;
		[Obsolete("Yuzu Only")]
		set => LocalMaterial.SourceFactor = value;
	}

	[YuzuMember]
	public float TextureFactor
	{
		get => LocalMaterial.DestinationFactor;
		[Obsolete("Yuzu Only")]
		set => LocalMaterial.DestinationFactor = value;
	}

	[YuzuMember]
	public float ResultFactor
	{
		get => LocalMaterial.ResultFactor;
		[Obsolete("Yuzu Only")]
		set => LocalMaterial.ResultFactor = value;
	}

	/// <summary>
	/// The defaults are disabled with all factors at 1. Color stays at its default, whose zero
	/// alpha makes the shader output the unchanged textured color.
	/// </summary>
	public HighlightComponent()
	{
		IsEnabled = false;
		ColorFactor = 1.0f;
		TextureFactor = 1.0f;
		ResultFactor = 1.0f;
	}
}
