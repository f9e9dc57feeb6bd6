/*
 * Material that draws a textured sprite with a color mixed over it by a custom shader. The four
 * public values are copied into a private ShaderParams on every Apply and sent together with the
 * renderer's global params. The shader program is built once and shared by all instances. Equals
 * compares those four values, which lets equal highlights be reused as one instance.
 */
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Components;

public class HighlightMaterial : IMaterial
{
	private static class HighlightShader
	{
		/// <summary>
		/// Transforms the position by the projection matrix and forwards the texture coordinates
		/// and the vertex color unchanged.
		/// </summary>
		private const string VertexShader = @"
				attribute vec4 inPos;
				attribute vec4 inColor;
				attribute vec2 inTexCoords1;

				uniform mat4 matProjection;

				varying lowp vec4 color;
				varying lowp vec2 texCoords;

				void main()
				{
					gl_Position = matProjection * inPos;
					texCoords = inTexCoords1;
					color = inColor;
				}";

		/// <summary>
		/// Per pixel, dst is the vertex color times the texel, and rgb = src.rgb·srcFactor·src.a +
		/// dst.rgb·dstFactor·(1 − src.a), then scaled by resFactor; alpha is dst.a. Example: src
		/// (1,0,0,0.5), both factors 1 and dst rgb (0,0,1) give (0.5,0,0.5), and resFactor 2 turns
		/// that into (1,0,1).
		/// </summary>
		private const string FragmentShader = @"
				varying lowp vec2 texCoords;
				varying lowp vec4 color;

				uniform lowp sampler2D tex1;
				uniform lowp vec4 src;
				uniform lowp float srcFactor;
				uniform lowp float dstFactor;
				uniform lowp float resFactor;

				void main()
				{
					lowp vec4 dst = color * texture2D(tex1, texCoords);
					gl_FragColor.rgb =
						src.rgb * srcFactor * src.a +
						dst.rgb * dstFactor * (1.0 - src.a);

					gl_FragColor.rgb *= resFactor;
					gl_FragColor.a = dst.a;
				}";

		private static ShaderProgram Create()
		{
			var shaders = new Shader[]
			{
				new VertexShader(VertexShader),
				new FragmentShader(FragmentShader)
			};

			return new ShaderProgram(shaders, ShaderPrograms.Attributes.GetLocations(), ShaderPrograms.GetSamplers());
		}

		/// <summary>
		/// Created once, on first use of HighlightShader, and shared by every HighlightMaterial.
		/// </summary>
		public static ShaderProgram Instance { get; } = Create();
	}


	public string Id { get; set; }
	public int PassCount => 1;
	public Color4 Source { get; set; }
	public float SourceFactor { get; set; }
	public float DestinationFactor { get; set; }
	public float ResultFactor { get; set; }

	private readonly ShaderParams shaderParams;
	private readonly ShaderParams[] shaderParamsArray;
	private readonly ShaderParamKey<Vector4> source;
	private readonly ShaderParamKey<float> sourceFactor;
	private readonly ShaderParamKey<float> destinationFactor;
	private readonly ShaderParamKey<float> resultFactor;

	public HighlightMaterial()
	{
		shaderParams = new ShaderParams();
		// Global params come first, then this material's own; Apply passes both to the renderer
		// together.
		shaderParamsArray = new[] { Renderer.GlobalShaderParams, shaderParams };
		// These key names must match the uniform names declared in FragmentShader.
		source = shaderParams.GetParamKey<Vector4>("src");
		sourceFactor = shaderParams.GetParamKey<float>("srcFactor");
		destinationFactor = shaderParams.GetParamKey<float>("dstFactor");
		resultFactor = shaderParams.GetParamKey<float>("resFactor");
	}

	public void Apply(int pass)
	{
		shaderParams.Set(source, Source.ToVector4());
		shaderParams.Set(sourceFactor, SourceFactor);
		shaderParams.Set(destinationFactor, DestinationFactor);
		shaderParams.Set(resultFactor, ResultFactor);
		PlatformRenderer.SetShaderProgram(HighlightShader.Instance);
		PlatformRenderer.SetShaderParams(shaderParamsArray);
		// Alpha blending is used, so the output is blended over what is already drawn by its alpha.
		PlatformRenderer.SetBlendState(Blending.Alpha.GetBlendState());
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(null, obj))
		{
			return false;
		}

		if (ReferenceEquals(this, obj))
		{
			return true;
		}

		if (obj.GetType() != GetType())
		{
			return false;
		}

		var compare = (HighlightMaterial)obj;
		// Id is not compared, so materials that differ only by Id count as equal.
		return Source.Equals(compare.Source)
			? (SourceFactor.Equals(compare.SourceFactor) && DestinationFactor.Equals(compare.DestinationFactor) && ResultFactor.Equals(compare.ResultFactor))
			: false;
	}

	/// <summary>
	/// Id is not copied to the clone.
	/// </summary>
	public IMaterial Clone()
	{
		return new HighlightMaterial
		{
			Source = Source,
			SourceFactor = SourceFactor,
			DestinationFactor = DestinationFactor,
			ResultFactor = ResultFactor
		};
	}

	public void Invalidate()
	{
	}
}
