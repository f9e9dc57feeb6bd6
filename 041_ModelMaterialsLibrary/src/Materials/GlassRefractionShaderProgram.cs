/*
 * Samples tex1 at coordinates shifted by an offset read from tex2. The fragment shader centers
 * tex2's rg around 0.5 and scales it by strength, tex2's alpha and a fixed factor. It then tints
 * the shifted tex1 sample by the vertex color.
 */
using Lime;

namespace ModelMaterialsLibrary.Materials
{
	public class GlassRefractionShaderProgram : ShaderProgram
	{
		const string VertexShader = @"
			attribute vec4 inPos;
			attribute vec4 inPos2;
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
			}";

		/// <summary>
		/// Example: tex2 rg (0.75, 0.5), alpha 1 and strength (1,1) give an offset of (0.25 ×
		/// 0.06274509, 0) ≈ (0.0157, 0); alpha 0 gives no shift.
		/// </summary>
		const string FragmentShader = @"
			varying lowp vec4 color;
			varying lowp vec2 texCoords1;
			varying lowp vec2 texCoords2;

			uniform lowp sampler2D tex1;
			uniform lowp sampler2D tex2;
			uniform lowp vec2 strength;

			void main() {
				lowp vec4 reflect = texture2D(tex2, texCoords2);
				lowp vec2 reflectOffset = (reflect.rg - vec2(0.5)) * strength * reflect.a * 0.06274509;
				gl_FragColor = texture2D(tex1, texCoords1 + reflectOffset) * color;
			}";

		static GlassRefractionShaderProgram instance;
		/// <summary>
		/// Created on first call and reused after that.
		/// </summary>
		public static GlassRefractionShaderProgram GetInstance()
		{
			return instance ?? (instance = new GlassRefractionShaderProgram());
		}

		GlassRefractionShaderProgram() : base(CreateShaders(), ShaderPrograms.Attributes.GetLocations(), ShaderPrograms.GetSamplers())
		{
		}

		static Lime.Shader[] CreateShaders()
		{
			var vs = new VertexShader(VertexShader);
			var fs = new FragmentShader(FragmentShader);
			return new Shader[] { vs, fs };
		}
	}
}
