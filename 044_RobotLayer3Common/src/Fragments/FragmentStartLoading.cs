/*
 * Loads the main loading scene into a phased fragment on layer 50; the private constructor runs
 * the parameterless one, then Setup with that layer.
 */
using System;
using Lime;

namespace Robot.Layer3.Common.Fragments;

public class FragmentStartLoading : Cyvinix.Core2.Common.Fragments.InteractivePhasedFragment
{
	private const string MainLoadingAssetPath =
		"Group_Start/Assets_MainLoading/Scenes/MainLoading";

	public static FragmentStartLoading Create()
	{
		return Node.Load<FragmentStartLoading>(MainLoadingAssetPath, new FragmentStartLoading(50));
	}

	FragmentStartLoading(int fragmentLayer) : this()
	{
		Setup(fragmentLayer);
	}

	[Obsolete("For Yuzu only")]
	public FragmentStartLoading()
	{
	}
}
