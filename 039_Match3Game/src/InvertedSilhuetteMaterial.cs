/*
 * Material that draws in one pass with its Blending's blend state, the global shader parameters
 * and the inverted-silhouette shader program. Instances are shared: GetInstance returns one per
 * Blending value from a locked cache, and Clone returns the same object.
 */
using System.Collections.Generic;
using Lime;

namespace Match3.Game
{
	class InvertedSilhuetteMaterial : IMaterial
	{
		Blending blending;

		public string Id { get; set; }
		public int PassCount => 1;

		readonly ShaderParams[] shaderParamsArray = new[] { Renderer.GlobalShaderParams };

		/// <summary>
		/// Private, so instances come only from GetInstance, at most one per Blending value.
		/// </summary>
		InvertedSilhuetteMaterial(Blending blending)
		{
			this.blending = blending;
		}

		public static InvertedSilhuetteMaterial GetInstance(Blending blending)
		{
			lock(instanceCache)
			{
				if(!instanceCache.TryGetValue(blending, out var material))
				{
					material = new InvertedSilhuetteMaterial(blending);
					instanceCache.Add(blending, material);
				}
				return material;
			}
		}

		public void Apply(int pass)
		{
			PlatformRenderer.SetBlendState(blending.GetBlendState());
			PlatformRenderer.SetShaderParams(shaderParamsArray);
			PlatformRenderer.SetShaderProgram(InvertedSilhuetteShaderProgram.Instance);
		}

		public void Invalidate() { }
		public IMaterial Clone() => this;

		static Dictionary<Blending, InvertedSilhuetteMaterial> instanceCache = new Dictionary<Blending, InvertedSilhuetteMaterial>();
	}
}
