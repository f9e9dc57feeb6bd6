/*
 * Names two fake-shadow shader variants that differ in Gaussian sample count.
 */
namespace ModelMaterialsLibrary.Materials
{
	public enum FakeShadowsShaderId
	{
		GaussTwoDimensionalWith3Samples,
		GaussTwoDimensionalWith5Samples,
	}
}
