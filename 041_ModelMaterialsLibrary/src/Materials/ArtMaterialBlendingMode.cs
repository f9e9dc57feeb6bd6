/*
 * Ways a layer can blend; Screen is the zero default.
 */
namespace ModelMaterialsLibrary.Materials
{
	public enum ArtMaterialBlendingMode
	{
		Screen = 0,
		Add,
		Multiply,
	}
}
