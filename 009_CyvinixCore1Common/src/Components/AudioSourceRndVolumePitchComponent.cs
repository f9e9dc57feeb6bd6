/*
 * Randomizes an AudioSource's VolumeMul3 and PitchMul3 each time it is triggered, drawing each
 * from its own serialized NumericRange. Before serialization both multipliers are reset to 1, so a
 * random draw is not saved with the node.
 */
using System;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components;

[TangerineRegisterComponent]
[AllowedComponentOwnerTypes(typeof(AudioSource))]
[TangerineMenuPath("Audio/")]
[TangerineTooltip("Добавляется на AudioSource, чтобы во время запуска звука у него была случайная громкость и высота\n\n" +
				  "Added to the AudioSource so that it has random volume and pitch when the sound is triggered")]
public class AudioSourceRndVolumePitchComponent : NodeBehavior
{
	[YuzuMember]
	[TangerineKeyframeColor(28)]
	[TangerineTooltip("Replaces VolumeMul3 by random value on Play")]
	public NumericRange RndVolumeMul3
	{
		get => rndVolumeMul3;
		[Obsolete("Yuzu only")]
		set => rndVolumeMul3 = value;
	}

	[YuzuMember]
	[TangerineKeyframeColor(28)]
	[TangerineTooltip("Replaces PitchMul3 by random value on Play")]
	public NumericRange RndPitchMul3
	{
		get => rndPitchMul3;
		[Obsolete("Yuzu only")]
		set => rndPitchMul3 = value;
	}

	/// <summary>
	/// Both ranges are built from the same arguments, 1 and 0.
	/// </summary>
	private NumericRange rndVolumeMul3 = new(1f, 0f);
	private NumericRange rndPitchMul3 = new(1f, 0f);

	/// <summary>
	/// The unchecked cast relies on the AllowedComponentOwnerTypes restriction to AudioSource.
	/// </summary>
	public override void OnTrigger(string property, object value, double animationTimeCorrection = 0d)
	{
		var audioSource = (AudioSource)Owner;
		audioSource.VolumeMul3 = RndVolumeMul3.UniformRandomNumber();
		audioSource.PitchMul3 = RndPitchMul3.UniformRandomNumber();
	}

	[YuzuBeforeSerialization]
	public void OnBeforeSerialization()
	{
		var audioSource = (AudioSource)Owner;
		if (audioSource == null)
		{
			return;
		}

		// 1.0 is written regardless of the ranges, so saved data keeps neutral multipliers.
		audioSource.PitchMul3 = 1.0f;
		audioSource.VolumeMul3 = 1.0f;
	}
}
