/*
 * Match-3 level preview with its number and typed metadata lookup, via out-parameter or default.
 */
namespace Robot.Layer3.Common.Match3Meta
{
	public interface IMatch3LevelPreview
	{
		int LevelNumber { get; }

		bool TryFindMeta<M>(out M meta);

		M FindMetaOrDefault<M>();
	}
}
