/*
 * Sets an image's texture from a path and sizes the image to that texture's pixel dimensions.
 */
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class ImageExtensions
	{
		public static void FitToImageSize(this Image image, string texturePath)
		{
			var texture = new SerializableTexture(texturePath);
			image.Texture = texture;
			image.Width = texture.ImageSize.Width;
			image.Height = texture.ImageSize.Height;
		}
	}
}
