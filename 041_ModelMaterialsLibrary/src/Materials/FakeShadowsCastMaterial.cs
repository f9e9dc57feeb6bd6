/*
 * Draws tex1's red channel as the alpha of the vertex color and adds it onto the target. It uses
 * only the global shader params and a single nested program that is created once.
 */
using Lime;

namespace ModelMaterialsLibrary.Materials {
	public class FakeShadowsCastMaterial : IMaterial {
		private readonly ShaderParams[] shaderParamsArray = { Renderer.GlobalShaderParams };

		public string Id { get; set; }

		public int PassCount => 1;

		public void Apply(int pass) {
			PlatformRenderer.SetBlendState(Blending.Add.GetBlendState(false));
			PlatformRenderer.SetShaderParams(shaderParamsArray);
			PlatformRenderer.SetShaderProgram(ShaderProgram.Instance);
		}
		public void Invalidate() { }

		/// <summary>
		/// Inside the material this nested class hides Lime.ShaderProgram, so
		/// ShaderProgram.Instance in Apply refers to it.
		/// </summary>
		private class ShaderProgram : Lime.ShaderProgram {
			private const string VertexShader = @"
				attribute vec4 inPos;
				attribute vec4 inColor;
				attribute vec2 inTexCoords1;

				uniform mat4 matProjection;

				varying lowp vec4 color;
				varying lowp vec2 texCoords1;

				void main()
				{
					gl_Position = matProjection * inPos;
					color = inColor;
					texCoords1 = inTexCoords1;
				}
				";

			private const string FragmentShader = @"
				varying lowp vec4 color;
				varying lowp vec2 texCoords1;

				uniform lowp sampler2D tex1;

				void main() {
					gl_FragColor = color * vec4(1.0, 1.0, 1.0, texture2D(tex1, texCoords1).r);
				}
			";

			/// <summary>
			/// Built once when the nested type is initialized and shared by every instance of the
			/// material.
			/// </summary>
			public static readonly ShaderProgram Instance = new ShaderProgram();

			private ShaderProgram() : base(new Shader[] { new VertexShader(VertexShader), new FragmentShader(FragmentShader) },
				ShaderPrograms.Attributes.GetLocations(), ShaderPrograms.GetSamplers()) { }
		}
	}
}
