/*
 * Keeps art-shading settings, saved through Yuzu, and rebuilds the submesh materials whenever one
 * of them changes while the component has an owner. GetMaterial is the hook the base class calls
 * once for each affected submesh. It builds a new ArtMaterial from the current settings. It takes
 * the albedo texture from that submesh's previous material when that material is a CommonMaterial
 * or an ArtMaterial. Every setter ignores an unchanged value. With no owner, a setter only stores
 * the value, and the base class applies it later in Start or Update.
 */
using Lime;
using Yuzu;
using ModelMaterialsLibrary.Materials;

namespace ModelMaterialsLibrary.Components
{
	[TangerineRegisterComponent]
	public class ArtMaterialComponent : SubmeshMaterialComponent
	{
		/// <summary>
		/// Texture path, not a texture; GetMaterial wraps it in a new SerializableTexture on each
		/// call.
		/// </summary>
		private string glossinessTexture;
		private bool matcapEnabled;
		private bool fresnelBasedAlpha;
		private bool fresnelEnabled;
		private ArtMaterialBlendingMode fresnelBlendingMode;
		private bool albedoEnabled;
		private ColorGradient gradient;
		private Color4 diffuseColor;
		private Lime.Blending blending;
		private ArtMaterialBlendingMode matcapBlendingMode;
		private bool normalMapEnabled;
		private ITexture normalMap;
		private bool matcapMaskEnabled;
		private ITexture matcapMask;

		[YuzuMember]
		public string GlossinessTexture
		{
			get => glossinessTexture;
			set
			{
				if (glossinessTexture == value) {
					return;
				}
				glossinessTexture = value;
				// Without an owner there are no submeshes to change yet; the base class applies
				// the stored settings once it runs Start or Update.
				if (Owner != null) {
					SetMaterial();
				}
			}
		}

		[YuzuMember]
		public ColorGradient Gradient
		{
			get => gradient;
			set
			{
				if (gradient != value) {
					gradient = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public Color4 DiffuseColor
		{
			get => diffuseColor;
			set
			{
				if (diffuseColor != value) {
					diffuseColor = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool AlbedoEnabled
		{
			get => albedoEnabled;
			set
			{
				if (albedoEnabled != value) {
					albedoEnabled = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool MatcapEnabled
		{
			get => matcapEnabled;
			set
			{
				if (matcapEnabled != value) {
					matcapEnabled = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool FresnelEnabled
		{
			get => fresnelEnabled;
			set
			{
				if (fresnelEnabled != value) {
					fresnelEnabled = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool FresnelBasedAlpha
		{
			get => fresnelBasedAlpha;
			set
			{
				if (fresnelBasedAlpha != value) {
					fresnelBasedAlpha = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public ArtMaterialBlendingMode FresnelBlendingMode
		{
			get => fresnelBlendingMode;
			set
			{
				if (fresnelBlendingMode != value) {
					fresnelBlendingMode = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public Lime.Blending Blending
		{
			get => blending;
			set
			{
				if (blending != value) {
					blending = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public ArtMaterialBlendingMode MatcapBlendingMode
		{
			get => matcapBlendingMode;
			set
			{
				if (matcapBlendingMode != value) {
					matcapBlendingMode = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool NormalMapEnabled
		{
			get => normalMapEnabled;
			set
			{
				if (normalMapEnabled != value) {
					normalMapEnabled = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public ITexture NormalMap
		{
			get => normalMap;
			set
			{
				if (normalMap != value) {
					normalMap = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public bool MatcapMaskEnabled
		{
			get => matcapMaskEnabled;
			set
			{
				if (matcapMaskEnabled != value) {
					matcapMaskEnabled = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}

		[YuzuMember]
		public ITexture MatcapMask
		{
			get => matcapMask;
			set
			{
				if (matcapMask != value) {
					matcapMask = value;
					if (Owner != null) {
						SetMaterial();
					}
				}
			}
		}
		
		/// <summary>
		/// Starts as a white-to-black gradient with a white diffuse colour and albedo on; the other
		/// flags are false and both blending modes are Screen, the zero value.
		/// </summary>
		public ArtMaterialComponent()
		{
			gradient = new ColorGradient(Color4.White, Color4.Black);
			diffuseColor = Color4.White;
			albedoEnabled = true;
		}

		/// <summary>
		/// Receives the submesh's current material so its albedo texture can carry over into the
		/// replacement.
		/// </summary>
		protected override IMaterial GetMaterial(IMaterial oldMaterial)
		{
			ITexture albedo = null;

			// For example, a submesh whose CommonMaterial has DiffuseTexture T gets an ArtMaterial
			// with Albedo T; any other material type leaves Albedo null.
			if (oldMaterial is CommonMaterial) {
				albedo = (oldMaterial as CommonMaterial).DiffuseTexture;
			} else if (oldMaterial is ArtMaterial) {
				albedo = (oldMaterial as ArtMaterial).Albedo;
			}

			var glossiness = new SerializableTexture(glossinessTexture);
				
			// A fresh ArtMaterial on each call means no two submeshes share one instance; the base
			// class records what it replaced so it can restore it.
			return new ArtMaterial {
				Albedo = albedo,
				Glossiness = glossiness,
				Gradient = gradient,
				MatcapEnabled = matcapEnabled,
				FresnelEnabled = fresnelEnabled,
				FresnelBasedAlpha = fresnelBasedAlpha,
				FresnelBlendingMode = FresnelBlendingMode,
				Blending = blending,
				DiffuseColor = diffuseColor,
				AlbedoEnabled = albedoEnabled,
				MatcapBlendingMode = MatcapBlendingMode,
				NormalMapEnabled = NormalMapEnabled,
				NormalMap = NormalMap,
				MatcapMaskEnabled = MatcapMaskEnabled,
				MatcapMask = MatcapMask
			};
		}
	}
}
