/*
 * Compiles the GLSL program for the blue jelly effect and shares one instance of it. The vertex
 * shader passes on the vertex color and the first texture coordinates. The fragment shader reads
 * an rg pair from each distortion texture and maps it through the xdir, ydir and origin basis to
 * get a lookup position. It samples tex1 and tex2 at those positions and blends them by fraction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Lime;

namespace ModelMaterialsLibrary.Materials.BlueJellyEffect
{
	class BlueJellyShaderProgram : ShaderProgram
	{
		static BlueJellyShaderProgram instance;

		/// <summary>
		/// The program is created on first access and reused after that.
		/// </summary>
		public static BlueJellyShaderProgram Instance {
			get {
				if (instance == null) {
					instance = new BlueJellyShaderProgram();
				}
				return instance;
			}
		}

		public BlueJellyShaderProgram() : base(CreateShaders(), ShaderPrograms.Attributes.GetLocations(), GetSamplers())
		{
		}

		/// <summary>
		/// Each sampler name is tied to a texture stage, and BlueJellyMaterial binds its distortion
		/// textures to stages 2 and 3 to match.
		/// </summary>
		static IEnumerable<ShaderProgram.Sampler> GetSamplers()
		{
			yield return new ShaderProgram.Sampler() { Name = "tex1", Stage = 0 };
			yield return new ShaderProgram.Sampler() { Name = "tex2", Stage = 1 };
			yield return new ShaderProgram.Sampler() { Name = "tex1distort", Stage = 2 };
			yield return new ShaderProgram.Sampler() { Name = "tex2distort", Stage = 3 };
		}

		static readonly string vertexShaderText = @"
				attribute vec4 inPos;
				attribute vec4 inColor;
				attribute vec2 inTexCoords1;
				attribute vec2 inTexCoords2;

				uniform mat4 matProjection;

				varying lowp vec4 color;
				varying mediump vec2 texCoords;

				void main()
				{
					gl_Position = matProjection * inPos;
					color = inColor;
					texCoords = inTexCoords1;
				}
			";

		/// <summary>
		/// Example: a distortion texel with rg (0.25, 0.5), xdir (1,0), ydir (0,1) and origin (0,0)
		/// samples at (0.25, 0.5); fraction 0 shows only tex1, 1 only tex2.
		/// </summary>
		static readonly string fragmentShaderText = @"
				varying lowp vec4 color;
				varying mediump vec2 texCoords;

				uniform lowp sampler2D tex1;
				uniform lowp sampler2D tex2;
				uniform mediump sampler2D tex1distort;
				uniform mediump sampler2D tex2distort;
				uniform mediump float fraction;
				uniform mediump vec2 xdir;
				uniform mediump vec2 ydir;
				uniform mediump vec2 origin;

				void main()
				{
					mediump vec2 uv1 = texture2D(tex1distort, texCoords).rg;
					uv1 = xdir * vec2(uv1.x) + ydir * vec2(uv1.y) + origin;
					lowp vec4 src = texture2D(tex1, uv1);

					mediump vec2 uv2 = texture2D(tex2distort, texCoords).rg;
					uv2 = xdir * vec2(uv2.x) + ydir * vec2(uv2.y) + origin;
					lowp vec4 dst = texture2D(tex2, uv2);

					gl_FragColor = mix(src, dst, fraction);
				}
			";

		static Lime.Shader[] CreateShaders()
		{
			// Each '$' becomes '#' before compiling; the texts shown contain no '$', so they
			// compile as written.
			var vs = new VertexShader(vertexShaderText.Replace('$', '#'));
			var fs = new FragmentShader(fragmentShaderText.Replace('$', '#'));
			return new Shader[] { vs, fs };
		}
	}
}
