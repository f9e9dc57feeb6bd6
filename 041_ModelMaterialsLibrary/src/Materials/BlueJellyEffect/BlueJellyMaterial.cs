/*
 * Binds the blue jelly shader with four uniforms and two distortion textures, and copies captured
 * values onto a material at render time. Apply writes the current property values into the
 * material's own ShaderParams. It then turns blending off and binds the global and own parameters,
 * the distortion textures on stages 2 and 3, and the shared program.
 * BlueJellyMaterialSetupRenderObject.Render only assigns properties, so its values reach the GPU
 * only through a later Apply on the same material.
 */
using Lime;
using Yuzu;

namespace ModelMaterialsLibrary.Materials.BlueJellyEffect
{
	class BlueJellyMaterial : IMaterial
	{
		ShaderParams shaderParams;
		ShaderParams[] shaderParamsArray;
		ShaderParamKey<float> fractionKey;
		ShaderParamKey<Vector2> xDirKey;
		ShaderParamKey<Vector2> yDirKey;
		ShaderParamKey<Vector2> originKey;

		[YuzuMember] public float Fraction { get; set; }
		[YuzuMember] public Vector2 XDir { get; set; } = Vector2.Right;
		[YuzuMember] public Vector2 YDir { get; set; } = Vector2.Down;
		[YuzuMember] public Vector2 Origin { get; set; } = Vector2.Zero;
		[YuzuMember] public ITexture Distortion1 { get; set; }
		[YuzuMember] public ITexture Distortion2 { get; set; }
		public string Id { get; set; }
		public int PassCount => 1;

		public BlueJellyMaterial()
		{
			shaderParams = new ShaderParams();
			// Global params come first and this material's own params second; the same
			// ShaderParams object stays in the array, so later Set calls are picked up without
			// rebuilding it.
			shaderParamsArray = new [] { Renderer.GlobalShaderParams, shaderParams };

			// Key names must match the uniform names declared in BlueJellyShaderProgram's fragment
			// shader: fraction, xdir, ydir and origin.
			fractionKey = shaderParams.GetParamKey<float>("fraction");
			xDirKey = shaderParams.GetParamKey<Vector2>("xdir");
			yDirKey = shaderParams.GetParamKey<Vector2>("ydir");
			originKey = shaderParams.GetParamKey<Vector2>("origin");
		}

		public void Invalidate()
		{
		}

		public void Apply(int pass)
		{
			shaderParams.Set(fractionKey, Fraction);
			shaderParams.Set(xDirKey, XDir);
			shaderParams.Set(yDirKey, YDir);
			shaderParams.Set(originKey, Origin);
			PlatformRenderer.SetBlendState(Blending.None.GetBlendState(false));
			PlatformRenderer.SetShaderParams(shaderParamsArray);
			// Stages 2 and 3 match the tex1distort and tex2distort samplers; stages 0 and 1, for
			// tex1 and tex2, are not set here.
			PlatformRenderer.SetTexture(2, Distortion1);
			PlatformRenderer.SetTexture(3, Distortion2);
			PlatformRenderer.SetShaderProgram(BlueJellyShaderProgram.Instance);
		}
	}

	class BlueJellyMaterialSetupRenderObject : RenderObject
	{
		public BlueJellyMaterial Material;
		public float Fraction;
		public ITexture Distortion1;
		public ITexture Distortion2;

		public Vector2 XDir;
		public Vector2 YDir;
		public Vector2 Origin;

		/// <summary>
		/// Draws nothing; it only copies the captured values onto Material for its next Apply.
		/// </summary>
		public override void Render()
		{
			Material.Fraction = Fraction;
			Material.Distortion1 = Distortion1;
			Material.Distortion2 = Distortion2;
			Material.XDir = XDir;
			Material.YDir = YDir;
			Material.Origin = Origin;
		}

		/// <summary>
		/// Clears the reference fields only; the float and vector fields keep their values.
		/// </summary>
		protected override void OnRelease()
		{
			Material = null;
			Distortion1 = null;
			Distortion2 = null;
		}
	}
}
