/*
 * Reads the serialization path of a texture when it is a SerializableTexture. The Try form reports
 * failure through its return value, while the other throws.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class TextureExtensions
	{
		public static bool TryGetSerializationPath(this ITexture texture, out string serializationPath)
		{
			if (texture is SerializableTexture serializableTexture) {
				serializationPath = serializableTexture.SerializationPath;
				return true;
			} else {
				// Any texture of another type, and a null texture, end up here with a null path.
				serializationPath = null;
				return false;
			}
		}
		
		public static string GetSerializationPath(this ITexture texture)
		{
			if (!texture.TryGetSerializationPath(out var serializationPath)) {
				throw new ArgumentException("Argument is not a serializable texture", nameof(texture));
			}
			return serializationPath;
		}
	}
}
