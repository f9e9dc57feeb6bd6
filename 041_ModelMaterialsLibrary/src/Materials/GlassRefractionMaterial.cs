/*
 * Binds the glass refraction program with a chosen blend mode and a per-material strength uniform.
 * Apply writes RefractionStrength into the material's own params and sets the blend state, program
 * and parameter array.
 */
using Lime;
using Yuzu;

namespace ModelMaterialsLibrary.Materials {
	public class GlassRefractionMaterial : IMaterial {
		private readonly ShaderParams[] shaderParamsArray;
		private readonly ShaderParams shaderParams;
		private readonly ShaderParamKey<Vector2> strengthKey;

		/// <summary>
		/// Blending.Add by default
		/// </summary>
		[YuzuMember]
		public Blending Blending { get; set; }
		[YuzuMember]
		public Vector2 RefractionStrength { get; set; } = Vector2.One;

		public string Id { get; set; }
		public int PassCount => 1;

		///<summary>
		/// Blending.Add material
		///</summary>
		public GlassRefractionMaterial() : this(Blending.Add) { }

		///<summary>
		/// This material uses 2 texture slots
		///</summary>
		///<param name="blending">Blending mode</param>
		public GlassRefractionMaterial(Blending blending) {
			// The parameterless constructor passes Blending.Add here.
			Blending = blending;
			shaderParams = new ShaderParams();
			shaderParamsArray = new[] { Renderer.GlobalShaderParams, shaderParams };
			// The key name must match the strength uniform in GlassRefractionShaderProgram's
			// fragment shader.
			strengthKey = shaderParams.GetParamKey<Vector2>("strength");
		}

		public void Apply(int pass) {
			shaderParams.Set(strengthKey, RefractionStrength);
			PlatformRenderer.SetBlendState(Blending.GetBlendState(false));
			PlatformRenderer.SetShaderProgram(GlassRefractionShaderProgram.GetInstance());
			PlatformRenderer.SetShaderParams(shaderParamsArray);
		}

		public void Invalidate() { }
	}
}
