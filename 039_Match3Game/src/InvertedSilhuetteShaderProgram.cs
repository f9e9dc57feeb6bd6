/*
 * Defines a shader program that draws a texture with its alpha cut away wherever a second mask
 * texture is opaque. The vertex stage only projects positions and passes two sets of texture
 * coordinates through. The fragment stage keeps the first texture's color and multiplies its alpha
 * by one minus the mask's alpha. A single instance is created lazily on first access to Instance.
 */
using Lime;

namespace Match3.Game
{
	public class InvertedSilhuetteShaderProgram : ShaderProgram
	{
		private InvertedSilhuetteShaderProgram() :
            base(CreateShaders(), ShaderPrograms.Attributes.GetLocations(), ShaderPrograms.GetSamplers())
		{
		}

		private static readonly string vertexShaderText =
			@"
				attribute vec4 inPos;
				attribute vec4 inColor;
				attribute vec2 inTexCoords1;
				attribute vec2 inTexCoords2;

				uniform mat4 matProjection;

				varying lowp vec4 color;
				varying lowp vec2 texCoords1;
				varying lowp vec2 texCoords2;

				void main()
				{
					gl_Position = matProjection * inPos;
					color = inColor;
					texCoords1 = inTexCoords1;
					texCoords2 = inTexCoords2;
				}
				";

		/// <summary>
		/// Example: a pixel with alpha 1 under a mask alpha of 0.25 comes out with alpha 0.75 and
		/// unchanged RGB.
		/// </summary>
		private static readonly string fragmentShaderText =
			@"
				varying lowp vec4 color;
				varying lowp vec2 texCoords1;
				varying lowp vec2 texCoords2;

				uniform lowp sampler2D tex1;
				uniform lowp sampler2D tex2;

				void main() {
					lowp vec4 c = texture2D(tex1, texCoords1);
					lowp vec4 mask = texture2D(tex2, texCoords2);

					gl_FragColor = c * vec4(vec3(1.), 1. - mask.a);
				}
				";

		static InvertedSilhuetteShaderProgram instance;
		public static InvertedSilhuetteShaderProgram Instance
		{
			get {

				if (instance == null) {
					instance = new InvertedSilhuetteShaderProgram();
				}

				return instance;
			}
		}

		static Shader[] CreateShaders()
		{
			return new Shader[] {
				new VertexShader(vertexShaderText.Replace('$', '#')),
				new FragmentShader(fragmentShaderText.Replace('$', '#'))
			};
		}
	}
}
