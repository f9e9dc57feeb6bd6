/*
 * Lists three execution environments, visible only inside this assembly.
 */
namespace Match3.Game
{
	internal enum ExecutionEnvironment
	{
		QA,
		Stage,
		Production
	}
}
