/*
 * Makes an AudioSource play a randomly picked sample from an editor-set list. On each trigger it
 * counts the entries with a non-empty sample path, draws a random position among them, and writes
 * the matching sample into the owner's Sample. Before serialization the owner's Sample is cleared,
 * so a randomly picked value is not saved with the node.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Widgets;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components;

[TangerineRegisterComponent]
[AllowedComponentOwnerTypes(typeof(AudioSource))]
[TangerineMenuPath("Audio/")]
[TangerineTooltip(
	"Добавляется на AudioSource, чтобы игрался не конкретный Sample, а случайный из заданного списка\n\n"
	+ "Added to AudioSource so that not a specific Sample is played, but a random one from a given list")]
public class AudioSourceRndSampleComponent : NodeBehavior
{
	[YuzuMember]
	[TangerineKeyframeColor(28)]
	[TangerineTooltip("Replaces Sample by random value on Play")]
	public AnimableList<SampleItem> RndSample { get; } = new AnimableList<SampleItem>();

	public class SampleItem : IAnimable
	{
		private IAnimable owner;

		[YuzuMember]
		public SerializableSample Sample
		{
			get => sample;
			[Obsolete("Yuzu only")]
			set => sample = value;
		}

		private SerializableSample sample;

		public IAnimable Owner
		{
			get => owner;
			set
			{
				owner?.UnbindAnimators();
				owner = value;
				owner?.UnbindAnimators();
			}
		}
	}

	public override void OnTrigger(string property, object value, double animationTimeCorrection = 0d)
	{
		var validSamples = 0;
		foreach (var p in RndSample)
		{
			if (!string.IsNullOrEmpty(p.Sample?.Path))
			{
				validSamples++;
			}
		}

		// With no usable entries the AudioSource keeps whatever Sample it already has.
		if (validSamples <= 0)
		{
			return;
		}

		var audioSource = (AudioSource)Owner;
		// A draw of k selects the (k+1)-th valid entry. For [A, empty, B] and a draw of 1, A
		// brings the counter to 0 and is skipped, the empty entry is ignored, and B takes it to -1
		// and is assigned.
		int orderSample = Mathf.RandomInt(validSamples);

		foreach (var sampleItem in RndSample)
		{
			if (string.IsNullOrEmpty(sampleItem.Sample?.Path))
			{
				continue;
			}

			orderSample--;
			if (orderSample >= 0)
			{
				continue;
			}

			audioSource.Sample = sampleItem.Sample;
			break;
		}
	}

	[YuzuBeforeSerialization]
	public void OnBeforeSerialization()
	{
		var audioSource = (AudioSource)Owner;
		if (audioSource == null)
		{
			return;
		}

		audioSource.Sample = null;
	}
}
