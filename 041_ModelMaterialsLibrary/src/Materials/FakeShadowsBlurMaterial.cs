/*
 * Blurs the red channel of tex1 with a Gaussian kernel and outputs it as the alpha of the vertex
 * color, with additive blending. Apply scales Step by Radius into the step uniform and selects a
 * program by kernel size and cut-black flag. The nested program generates its fragment source with
 * one weighted sample line per kernel cell, each offset a multiple of step. Compiled programs are
 * cached per combination. When cut-black is on, the result is zeroed wherever the center texel is
 * near black in all of r, g and b.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Lime;
using Yuzu;

namespace ModelMaterialsLibrary.Materials {
	/// <summary>
	/// Each value picks a square kernel in gaussKernelsWeights, 3×3 or 5×5.
	/// </summary>
	public enum FakeShadowsShaderId {
		GaussTwoDimensionalWith3Samples,
		GaussTwoDimensionalWith5Samples,
	}

	public class FakeShadowsBlurMaterial : IMaterial {
		private readonly ShaderParams[] shaderParamsArray;
		private readonly ShaderParams shaderParams;
		private readonly ShaderParamKey<Vector2> stepKey;

		[YuzuMember]
		public float Radius { get; set; } = 1;
		[YuzuMember]
		public Vector2 Step { get; set; } = Vector2.One * (1.0f / 128f);
		[YuzuMember]
		public FakeShadowsShaderId FakeShadowsShaderId { get; set; }
		[YuzuMember]
		public bool RequireCutBlack { get; set; }
		public string Id { get; set; }
		public int PassCount => 1;

		public FakeShadowsBlurMaterial() {
			shaderParams = new ShaderParams();
			shaderParamsArray = new[] { Renderer.GlobalShaderParams, shaderParams };
			stepKey = shaderParams.GetParamKey<Vector2>("step");
		}

		public void Apply(int pass) {
			// Radius scales the tap spacing: with defaults Radius 1 and Step 1/128 per axis, the
			// outermost taps sit 1/128 from the center, and Radius 2 doubles that.
			shaderParams.Set(stepKey, Radius * Step);
			PlatformRenderer.SetBlendState(Blending.Add.GetBlendState(false));
			// Changing FakeShadowsShaderId or RequireCutBlack just selects another cached program
			// on the next Apply.
			PlatformRenderer.SetShaderProgram(FakeShadowsShaderProgram.GetInstance(FakeShadowsShaderId, RequireCutBlack));
			PlatformRenderer.SetShaderParams(shaderParamsArray);
		}

		public void Invalidate() { }

		private class FakeShadowsShaderProgram : ShaderProgram {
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

			private const string FragmentShaderPart1 = @"
				varying lowp vec4 color;
				varying lowp vec2 texCoords1;

				uniform lowp sampler2D tex1;
				uniform lowp vec2 step;

				void main() {
					lowp float sum = 0.0;
			";

			/// <summary>
			/// nonBlackCheck is 1 if any of r, g, b exceeds 0.01176471, and 0 when all are at or
			/// below it, taken as the sign of the summed excesses.
			/// </summary>
			private const string FragmentShaderAllocationsCutBlack = @"
				lowp vec4 selfColor = texture2D(tex1, texCoords1);
				lowp float nonBlackCheck = sign(max(0.0, selfColor.r - 0.01176471) + max(0.0, selfColor.g - 0.01176471) + max(0.0, selfColor.b - 0.01176471));
			";

			/// <summary>
			/// {0} is the weight and {1} the offset text placed between texCoords1 and step, such
			/// as "-" or "+ vec2(...) *".
			/// </summary>
			private const string FragmentShaderSummNeighborFormat = "				sum += texture2D(tex1, texCoords1 {1} step).r * {0};\n";
			private const string FragmentShaderSummSelfFormat = "				sum += texture2D(tex1, texCoords1).r * {0};\n";
			private const string FragmentShaderSummSelfCutBlackFormat = "				sum += selfColor.r * {0};\n";

			private const string FragmentShaderPart2 = @"
					gl_FragColor = color * vec4(1.0, 1.0, 1.0, sum);
				}
			";
			private const string FragmentShaderPart2CutBlack = @"
					gl_FragColor = color * vec4(1.0, 1.0, 1.0, sum * nonBlackCheck);
				}
			";

			/// <summary>
			/// Row index i gives the x offset and column j the y offset; each kernel is symmetric
			/// and its weights sum to about 1.
			/// </summary>
			private static readonly Dictionary<FakeShadowsShaderId, float[,]> gaussKernelsWeights = new Dictionary<FakeShadowsShaderId, float[,]> {
				{ FakeShadowsShaderId.GaussTwoDimensionalWith3Samples, new float[,] {
						{0.077847f, 0.123317f, 0.077847f},
						{0.123317f, 0.195346f, 0.123317f},
						{0.077847f, 0.123317f, 0.077847f},
					}
				},
				{ FakeShadowsShaderId.GaussTwoDimensionalWith5Samples, new float[,] {
						{0.003765f, 0.015019f, 0.023792f, 0.015019f, 0.003765f},
						{0.015019f, 0.059912f, 0.094907f, 0.059912f, 0.015019f},
						{0.023792f, 0.094907f, 0.150342f, 0.094907f, 0.023792f},
						{0.015019f, 0.059912f, 0.094907f, 0.059912f, 0.015019f},
						{0.003765f, 0.015019f, 0.023792f, 0.015019f, 0.003765f},
					}
				},
			};

			private static readonly Dictionary<int, FakeShadowsShaderProgram> instances;

			static FakeShadowsShaderProgram() {
				// Capacity equals the kernel count only; cut-black variants also go in here and
				// the dictionary grows as needed.
				instances = new Dictionary<int, FakeShadowsShaderProgram>(gaussKernelsWeights.Count);
			}

			static int GetInstanceKey(FakeShadowsShaderId fakeShadowsShaderId, bool requireCutBlack) {
				// The enum value takes the low bits and the cut-black flag bit 8, so
				// GaussTwoDimensionalWith5Samples (1) with cut-black gives 1 | 256 = 257; keys
				// stay distinct while enum values are below 256.
				return (int)fakeShadowsShaderId | (requireCutBlack ? 1 : 0) << 8;
			}

			public static FakeShadowsShaderProgram GetInstance(FakeShadowsShaderId fakeShadowsShaderId = FakeShadowsShaderId.GaussTwoDimensionalWith3Samples, bool requireCutBlack = false) {
				var instanceKey = GetInstanceKey(fakeShadowsShaderId, requireCutBlack);
				// The first request for a key compiles and stores a program; later requests return
				// the stored one.
				if (!instances.TryGetValue(instanceKey, out var result)) {
					return instances[instanceKey] = new FakeShadowsShaderProgram(fakeShadowsShaderId, requireCutBlack);
				}
				return result;
			}

			private FakeShadowsShaderProgram(FakeShadowsShaderId fakeShadowsShaderId, bool requireCutBlack)
				: base(CreateShaders(fakeShadowsShaderId, requireCutBlack), ShaderPrograms.Attributes.GetLocations(), ShaderPrograms.GetSamplers()) { }

			private static Shader[] CreateShaders(FakeShadowsShaderId fakeShadowsShaderId, bool requireCutBlack) {
				// The initial capacity covers only the fixed parts, so the builder grows as the
				// per-tap lines are appended.
				var fragmentShaderSourceBuilder = new StringBuilder(FragmentShaderPart1.Length + (requireCutBlack ? FragmentShaderAllocationsCutBlack.Length : 0) + (requireCutBlack ? FragmentShaderPart2CutBlack.Length : FragmentShaderPart2.Length));
				fragmentShaderSourceBuilder.Append(FragmentShaderPart1);
				if (requireCutBlack) {
					fragmentShaderSourceBuilder.Append(FragmentShaderAllocationsCutBlack);
				}
				var weights = gaussKernelsWeights[fakeShadowsShaderId];
				var matrixSize = weights.GetLength(0);
				// Center index is 1 for a 3×3 kernel and 2 for a 5×5 one.
				var matrixCenter = matrixSize / 2;
				for (var i = 0; i < matrixSize; i++)
				for (var j = 0; j < matrixSize; j++) {
					// Invariant culture with F6 always writes '.' as the decimal separator, so the
					// GLSL parses under any locale.
					var weight = weights[i, j].ToString("F6", CultureInfo.InvariantCulture);
					if (i == matrixCenter && j == matrixCenter) {
						// The center tap has no offset, and with cut-black it reuses the selfColor
						// already sampled.
						fragmentShaderSourceBuilder.Append(string.Format(requireCutBlack ? FragmentShaderSummSelfCutBlackFormat : FragmentShaderSummSelfFormat, weight));
						continue;
					}

					// Offsets are normalized so the outermost taps lie one step away: in 5×5, i=0
					// gives (0-2)/2 = -1 and i=1 gives -0.5.
					var xDelta = (float)(i - matrixCenter) / matrixCenter;
					var yDelta = (float)(j - matrixCenter) / matrixCenter;
					var xDeltaSign = xDelta < 0 ? '-' : '+';
					var yDeltaSign = yDelta < 0 ? '-' : '+';
					var xDeltaAbs = Mathf.Abs(xDelta);
					var yDeltaAbs = Mathf.Abs(yDelta);

					string neighborOffset;
					// Equal sign and size on both axes allow a scalar offset: (0,0) in 3×3 yields
					// "texCoords1 - step", and (1,1) in 5×5 yields "texCoords1 -0.500000 * step".
					if (xDeltaSign == yDeltaSign && Math.Abs(xDeltaAbs - yDeltaAbs) < 1e-6) {
						neighborOffset = Math.Abs(xDeltaAbs - 1) < 1e-6 ? $"{xDeltaSign}" : $@"{xDeltaSign}{xDeltaAbs.ToString("F6", CultureInfo.InvariantCulture)} * ";
					} else {
						// Otherwise the offset is a vec2, e.g. i=0, j=2 in 3×3 yields "+
						// vec2(-1.000000, +1.000000) * step", and a zero delta gets '+'.
						neighborOffset = $@"+ vec2({xDeltaSign}{xDeltaAbs.ToString("F6", CultureInfo.InvariantCulture)}, {yDeltaSign}{yDeltaAbs.ToString("F6", CultureInfo.InvariantCulture)}) *";
					}
					fragmentShaderSourceBuilder.Append(string.Format(FragmentShaderSummNeighborFormat, weight, neighborOffset));
				}
				// Closes main; the cut-black ending also multiplies the alpha by nonBlackCheck.
				fragmentShaderSourceBuilder.Append(requireCutBlack ? FragmentShaderPart2CutBlack : FragmentShaderPart2);

				return new Shader[] { new VertexShader(VertexShader), new FragmentShader(fragmentShaderSourceBuilder.ToString()) };
			}
		}
	}
}
