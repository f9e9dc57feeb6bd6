/*
 * Renders meshes in a single pass with GLSL shaders whose branches are switched on by prepended
 * preprocessor defines. The vertex stage can add linear or dual-quaternion skinning. The fragment
 * stage combines vertex color, an albedo texture, a normal map, a matcap lookup with an optional
 * mask, and a fresnel term read from a gradient texture. Setters that change which branches apply
 * call Invalidate, which drops the instance's program references; the next Apply builds a
 * Specialization from the current flags and texture presence and takes the matching program from a
 * static cache, compiling it only on a miss. Apply uploads uniforms, binds blend state, program
 * and textures, and refreshes the fresnel gradient, so it must run before drawing; SetBones
 * supplies skinning data.
 */
using System;
using Yuzu;
using Lime;
using System.Collections.Generic;

namespace ModelMaterialsLibrary.Materials
{
	public class ArtMaterial : IMaterial, IMaterialSkin
	{
		#region Shader sources
		/// <summary>
		/// Skinning runs only when SKIN_ENABLED and one skinning define are both present, so
		/// setting SkinningMode alone changes nothing. The dual-quaternion path flips each bone's
		/// quaternion sign to agree with bone x before blending, so two bones with near-equal
		/// rotations but opposite signs do not cancel out. It then divides both parts by the real
		/// part's length before rotating and translating the position; normals and tangents get
		/// only the rotation. Bone arrays are sized 50, so a blend index must stay below 50. With
		/// FRESNEL_ENABLED the vertex stage also passes the normalized view-space position.
		/// </summary>
		private const string VertexShaderSource = @"
			#ifdef GL_ES
			precision highp float;
			#endif

			attribute vec4 a_Position;
			attribute vec3 a_Normal;
			attribute vec3 a_Tangent;
			attribute vec2 a_TexCoords;
			attribute vec4 a_Color;
			attribute vec4 a_BlendIndices;
			attribute vec4 a_BlendWeights;

			varying vec3 v_Normal;
			varying vec3 v_Tangent;
			varying vec2 v_TexCoords;
			varying vec4 v_Color;
			#ifdef FRESNEL_ENABLED
			varying vec3 v_Position;
			#endif

			uniform vec4 u_ColorFactor;
			uniform mat4 u_WorldView;
			uniform mat4 u_WorldViewProjection;
			#ifdef LINEAR_SKINNING
				uniform mat4 u_Bones[50];
			#endif
			#ifdef DUAL_QUATERNION_SKINNING
				uniform vec4 u_DualQuaternionPartA[50];
				uniform vec4 u_DualQuaternionPartB[50];
			#endif
			uniform vec4 u_DiffuseColor;

			void main()
			{
				vec4 position = a_Position;
				vec3 normal = a_Normal;
				vec3 tangent = a_Tangent;
				#ifdef SKIN_ENABLED
					#ifdef DUAL_QUATERNION_SKINNING
						// Take in account antipodality
						float xySign = sign(dot(u_DualQuaternionPartA[int(a_BlendIndices.y)], u_DualQuaternionPartA[int(a_BlendIndices.x)]));
						float xzSign = sign(dot(u_DualQuaternionPartA[int(a_BlendIndices.z)], u_DualQuaternionPartA[int(a_BlendIndices.x)]));
						float xwSign = sign(dot(u_DualQuaternionPartA[int(a_BlendIndices.w)], u_DualQuaternionPartA[int(a_BlendIndices.x)]));
						vec4 b_0 =
							u_DualQuaternionPartA[int(a_BlendIndices.x)] * a_BlendWeights.x +
							u_DualQuaternionPartA[int(a_BlendIndices.y)] * xySign * a_BlendWeights.y +
							u_DualQuaternionPartA[int(a_BlendIndices.z)] * xzSign * a_BlendWeights.z +
							u_DualQuaternionPartA[int(a_BlendIndices.w)] * xwSign * a_BlendWeights.w;
						vec4 b_e =
							u_DualQuaternionPartB[int(a_BlendIndices.x)] * a_BlendWeights.x +
							u_DualQuaternionPartB[int(a_BlendIndices.y)] * xySign * a_BlendWeights.y +
							u_DualQuaternionPartB[int(a_BlendIndices.z)] * xzSign * a_BlendWeights.z +
							u_DualQuaternionPartB[int(a_BlendIndices.w)] * xwSign * a_BlendWeights.w;
						vec4 c_0 = b_0 / length(b_0);
						vec4 c_e = b_e / length(b_0);
						vec3 pos = position.xyz +
							cross(2.0 * c_0.xyz, cross(c_0.xyz, position.xyz) + c_0.w * position.xyz) +
							2.0 * (c_0.w * c_e.xyz - c_e.w * c_0.xyz + cross(c_0.xyz, c_e.xyz));
						position = vec4(pos, 1.0);
						normal = normal + cross(2.0 * c_0.xyz, cross(c_0.xyz, normal) + c_0.w * normal);
						tangent = tangent + cross(2.0 * c_0.xyz, cross(c_0.xyz, tangent) + c_0.w * tangent);
					#endif
					#ifdef LINEAR_SKINNING
						mat4 skinTransform =
							u_Bones[int(a_BlendIndices.x)] * a_BlendWeights.x +
							u_Bones[int(a_BlendIndices.y)] * a_BlendWeights.y +
							u_Bones[int(a_BlendIndices.z)] * a_BlendWeights.z +
							u_Bones[int(a_BlendIndices.w)] * a_BlendWeights.w;
						position = skinTransform * position;
						normal = (skinTransform * vec4(normal, 0.0)).xyz;
						tangent = (skinTransform * vec4(tangent, 0.0)).xyz;
					#endif
				#endif

				v_Color = a_Color * u_ColorFactor * u_DiffuseColor;
				v_TexCoords = a_TexCoords;
				v_Normal = (u_WorldView * vec4(normal, 0.0)).xyz;
				v_Tangent = (u_WorldView * vec4(tangent, 0.0)).xyz;
				#ifdef FRESNEL_ENABLED
				v_Position = normalize((u_WorldView * position).xyz);
				#endif
				gl_Position = u_WorldViewProjection * position;
			}
		";

		/// <summary>
		/// The matcap lookup maps the view-space normal to texture coordinates: a normal facing the
		/// viewer, (0,0,1), samples (0.5,0.5), while (1,0,0) samples (1,0.5). Screen blending
		/// computes c + (1 - c) * g, so 0.5 screened with 0.5 gives 0.75. The fresnel coordinate is
		/// the dot of the surface normal with the direction toward the viewer: 1 when facing the
		/// camera, near 0 at grazing angles. With fresnel-based alpha the base color is
		/// premultiplied and the gradient supplies alpha; otherwise the gradient color is
		/// premultiplied and the base alpha is kept. Shadow mode writes flat red and keeps alpha.
		/// </summary>
		private const string FragmentShaderSource = @"
			#ifdef GL_ES
			precision highp float;
			#endif

			varying vec3 v_Normal;
			varying vec3 v_Tangent;
			varying vec2 v_TexCoords;
			varying vec4 v_Color;

			uniform sampler2D u_Albedo;

			#ifdef MATCAP_ENABLED
			uniform sampler2D u_Glossiness;
			#endif
			
			#ifdef NORMAL_MAP_ENABLED
			uniform sampler2D u_NormalMap;
			#endif
			
			#ifdef MATCAP_MASK_ENABLED
			uniform sampler2D u_MatcapMask;
			#endif

			#ifdef FRESNEL_ENABLED
			varying vec3 v_Position;
			uniform sampler2D u_Fresnel;
			#endif

			void main()
			{
				vec4 color = v_Color;		
				vec3 normal = normalize(v_Normal);
				vec3 tangent = normalize(v_Tangent);

				#ifdef NORMAL_MAP_ENABLED
					mat3 tbn = mat3(tangent, cross(normal, tangent), normal);
					normal = texture2D(u_NormalMap, v_TexCoords).rgb * 2.0 - 1.0;
					normal = normalize(tbn * normal);
				#endif

				float glossU = 0.5 + normal.x * 0.5;
				float glossV = 0.5 - normal.y * 0.5;

				#ifdef ALBEDO_ENABLED
					color *= texture2D(u_Albedo, v_TexCoords);
				#endif

				#ifdef SHADOWS_RENDERING_MODE
					gl_FragColor = vec4(1, 0.0, 0.0, color.a);
				#else
					#ifdef MATCAP_ENABLED
						vec4 glossinessColor = texture2D(u_Glossiness, vec2(glossU, glossV));
						
						#ifdef MATCAP_MASK_ENABLED
							glossinessColor.rgb *= texture2D(u_MatcapMask, v_TexCoords).r;
						#endif

						#ifdef MATCAP_SCREEN_BLENDING
							color = vec4(color.rgb + (vec3(1.0) - color.rgb) * glossinessColor.rgb, color.a);
						#endif

						#ifdef MATCAP_MULTIPLY_BLENDING
							color = vec4(color.rgb * glossinessColor.rgb, color.a);
						#endif

						#ifdef MATCAP_ADD_BLENDING
							color = vec4(color.rgb + glossinessColor.rgb, color.a);
						#endif

					#endif // MATCAP_ENABLED
					
					#ifdef FRESNEL_ENABLED
						float fresnel = dot(-v_Position, normal);
						vec4 fresnelColor = texture2D(u_Fresnel, vec2(fresnel, 0));
						float fresnelAlpha;

						#ifdef FRESNEL_BASED_ALPHA
							color.rgb *= color.a;
							fresnelAlpha = fresnelColor.a;
						#else
							fresnelColor.rgb *= fresnelColor.a;
							fresnelAlpha = color.a;
						#endif //FRESNEL_BASED_ALPHA

						#ifdef FRESNEL_SCREEN_BLENDING
							color = vec4(color.rgb + (vec3(1.0) - color.rgb) * fresnelColor.rgb, fresnelAlpha);
						#endif

						#ifdef FRESNEL_MULTIPLY_BLENDING
							color = vec4(color.rgb * fresnelColor.rgb, fresnelAlpha);
						#endif

						#ifdef FRESNEL_ADD_BLENDING
							color = vec4(color.rgb + fresnelColor.rgb, fresnelAlpha);
						#endif

					#endif //FRESNEL_ENABLED

					gl_FragColor = color;
				#endif // SHADOWS_RENDERING_MODE
			}
		";
		#endregion

		#region Shader programs caching
		// This field is using between instances of the material
		private static readonly Dictionary<Specialization, ShaderProgram> shaderPrograms = new Dictionary<Specialization, ShaderProgram>();

		// Specialization is a mask of options defining which branches the shaders will have
		private struct Specialization : IEquatable<Specialization>
		{
			/// <summary>
			/// Each field mirrors a shader define group, so two materials with equal values can
			/// share one compiled program.
			/// </summary>
			public bool SkinEnabled;
			public bool MatcapEnabled;
			public bool AlbedoEnabled;
			public bool FresnelEnabled;
			public bool FresnelBasedAlpha;
			public ArtMaterialBlendingMode FresnelBlendingMode;
			public bool ShadowsRenderingMode;
			public bool NormalMapEnabled;
			public bool MatcapMaskEnabled;
			public ArtMaterialBlendingMode MatcapBlendingMode;
			public SkinningMode SkinningMode;

			/// <summary>
			/// All eleven fields are compared; a field added to the struct must also be compared
			/// here and hashed below, or distinct option sets would share one cached program.
			/// </summary>
			public bool Equals(Specialization other)
			{
				return
					SkinEnabled == other.SkinEnabled &&
					MatcapEnabled == other.MatcapEnabled &&
					AlbedoEnabled == other.AlbedoEnabled &&
					FresnelEnabled == other.FresnelEnabled &&
					FresnelBasedAlpha == other.FresnelBasedAlpha &&
					FresnelBlendingMode == other.FresnelBlendingMode &&
					MatcapBlendingMode == other.MatcapBlendingMode &&
					SkinningMode == other.SkinningMode &&
					ShadowsRenderingMode == other.ShadowsRenderingMode &&
					NormalMapEnabled == other.NormalMapEnabled &&
					MatcapMaskEnabled == other.MatcapMaskEnabled;
			}

			/// <summary>
			/// Folds every field in with the common multiply-by-397 then XOR pattern; equal
			/// specializations always produce equal hashes, which the dictionary key needs.
			/// </summary>
			public override int GetHashCode()
			{
				return
					(((((((((SkinEnabled.GetHashCode() * 397 ^ MatcapEnabled.GetHashCode()) * 397 ^
						AlbedoEnabled.GetHashCode()) * 397 ^ FresnelEnabled.GetHashCode()) * 397 ^
						FresnelBasedAlpha.GetHashCode()) * 397 ^ (int)FresnelBlendingMode) * 397 ^
						(int)MatcapBlendingMode) * 397 ^ (int)SkinningMode) * 397 ^
						ShadowsRenderingMode.GetHashCode()) * 397 ^ NormalMapEnabled.GetHashCode()) * 397 ^
						MatcapMaskEnabled.GetHashCode();
			}
		}

		// Creates specialized shader program using a given set of options
		private static IEnumerable<Shader> GetShaders(Specialization specialization)
		{
			// The same option set is applied to both stages, so defines such as FRESNEL_ENABLED
			// declare the shared varying on both sides consistently.
			yield return new VertexShader(Specialize(VertexShaderSource, specialization));
			yield return new FragmentShader(Specialize(FragmentShaderSource, specialization));
		}

		private static IEnumerable<ShaderProgram.AttribLocation> GetAttribLocations()
		{
			// These fixed locations bind the attribute names to vertex buffer slots; a mesh's
			// vertex layout must use the same indices, e.g. blend weights in slot 7.
			yield return new ShaderProgram.AttribLocation { Name = "a_Position", Index = 0 };
			yield return new ShaderProgram.AttribLocation { Name = "a_Normal", Index = 10 };
			yield return new ShaderProgram.AttribLocation { Name = "a_Tangent", Index = 11 };
			yield return new ShaderProgram.AttribLocation { Name = "a_TexCoords", Index = 2 };
			yield return new ShaderProgram.AttribLocation { Name = "a_Color", Index = 1 };
			yield return new ShaderProgram.AttribLocation { Name = "a_BlendIndices", Index = 6 };
			yield return new ShaderProgram.AttribLocation { Name = "a_BlendWeights", Index = 7 };
		}

		private static IEnumerable<ShaderProgram.Sampler> GetSamplers()
		{
			// Stage numbers here must match the slots passed to SetTextureLegacy in Apply, e.g.
			// the fresnel gradient bound at slot 2 is read through u_Fresnel.
			yield return new ShaderProgram.Sampler { Name = "u_Albedo", Stage = 0 };
			yield return new ShaderProgram.Sampler { Name = "u_Glossiness", Stage = 1 };
			yield return new ShaderProgram.Sampler { Name = "u_Fresnel", Stage = 2 };
			yield return new ShaderProgram.Sampler { Name = "u_NormalMap", Stage = 3 };
			yield return new ShaderProgram.Sampler { Name = "u_MatcapMask", Stage = 4 };
		}

		// Updates shader source to include defines required for specific options
		private static string Specialize(string source, Specialization specialization)
		{
			// Every define is prepended, so later branches end up earlier in the text; order is
			// irrelevant because each define only needs to come before the #ifdef that tests it.
			if (specialization.SkinEnabled) {
				source = "#define SKIN_ENABLED\n" + source;
			}
			if (specialization.ShadowsRenderingMode) {
				source = "#define SHADOWS_RENDERING_MODE\n" + source;
			}
			// Any mode other than Linear or DualQuaternion adds no skinning define, leaving
			// vertices untransformed even when SKIN_ENABLED is set.
			switch (specialization.SkinningMode) {
				case SkinningMode.Linear:
					source = "#define LINEAR_SKINNING\n" + source;
					break;
				case SkinningMode.DualQuaternion:
					source = "#define DUAL_QUATERNION_SKINNING\n" + source;
					break;
				default:
					break;
			}
			// Only the true case adds anything; with matcap off the blending mode is never read,
			// so an unlisted blending value throws only when matcap is enabled.
			switch (specialization.MatcapEnabled)
			{
				case true:
					source = "#define MATCAP_ENABLED\n" + source;
					switch (specialization.MatcapBlendingMode)
					{
						case ArtMaterialBlendingMode.Screen:
							source = "#define MATCAP_SCREEN_BLENDING\n" + source;
							break;
						case ArtMaterialBlendingMode.Add:
							source = "#define MATCAP_ADD_BLENDING\n" + source;
							break;
						case ArtMaterialBlendingMode.Multiply:
							source = "#define MATCAP_MULTIPLY_BLENDING\n" + source;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					break;
			}
			if (specialization.AlbedoEnabled) {
				source = "#define ALBEDO_ENABLED\n" + source;
			}
			if (specialization.NormalMapEnabled) {
				source = "#define NORMAL_MAP_ENABLED\n" + source;
			}
			if (specialization.MatcapMaskEnabled) {
				source = "#define MATCAP_MASK_ENABLED\n" + source;
			}
			// Same scheme as matcap: the alpha and blending choices are consulted only when
			// fresnel is enabled, and an unlisted blending mode throws
			// ArgumentOutOfRangeException.
			switch (specialization.FresnelEnabled)
			{
				case true:
					source = "#define FRESNEL_ENABLED\n" + source;
					switch (specialization.FresnelBasedAlpha)
					{
						case true:
							source = "#define FRESNEL_BASED_ALPHA\n" + source;
							break;
					}
					switch (specialization.FresnelBlendingMode)
					{
						case ArtMaterialBlendingMode.Screen:
							source = "#define FRESNEL_SCREEN_BLENDING\n" + source;
							break;
						case ArtMaterialBlendingMode.Add:
							source = "#define FRESNEL_ADD_BLENDING\n" + source;
							break;
						case ArtMaterialBlendingMode.Multiply:
							source = "#define FRESNEL_MULTIPLY_BLENDING\n" + source;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					break;
			}
			return source;
		}
		#endregion
		
		// Supported texture channels
		[YuzuMember] public ITexture Albedo { get { return albedo; } set { if (albedo != value) { albedo = value; Invalidate(); } } }
		/// <summary>
		/// Setting the same reference again skips Invalidate; a change matters because whether the
		/// texture is null decides if the matcap branch is compiled.
		/// </summary>
		[YuzuMember] public ITexture Glossiness { get { return glossiness; } set { if (glossiness != value) { glossiness = value; Invalidate(); } } }
		/// <summary>
		/// Blending and DiffuseColor are applied on every Apply as blend state and a uniform, so
		/// changing them needs no program rebuild.
		/// </summary>
		[YuzuMember] public Blending Blending { get; set; }
		[YuzuMember] public Color4 DiffuseColor { get; set; }
		
		// Supported texture channels
		[YuzuMember] public ITexture NormalMap { get { return normalMap; } set { if (normalMap != value) { normalMap = value; Invalidate(); } } }
		[YuzuMember] public ITexture MatcapMask { get { return matcapMask; } set { if (matcapMask != value) { matcapMask = value; Invalidate(); } } }

		// Supported passes count
		public int PassCount { get { return 1; } }

		// Identification string to make serialization possible
		public string Id { get; set; }

		// Skinned mesh enabling option
		public bool SkinEnabled { get { return skinEnabled; } set { if (skinEnabled != value) { skinEnabled = value; Invalidate(); } } }
		/// <summary>
		/// Unlike SkinEnabled just above, this property carries a YuzuMember attribute, so the
		/// skinning mode is serialized while the enabling flag is not.
		/// </summary>
		[YuzuMember]
		public SkinningMode SkinningMode { get { return skinningMode; } set { if (skinningMode != value) { skinningMode = value; Invalidate(); } } }

		// Matcap enabling option
		[YuzuMember] public bool MatcapEnabled { get { return matcapEnabled; } set { if (matcapEnabled != value) { matcapEnabled = value; Invalidate(); } } }

		// Fresnel enabling and settings
		[YuzuMember] public bool FresnelEnabled { get { return fresnelEnabled; } set { if (fresnelEnabled != value) { fresnelEnabled = value; Invalidate(); } } }
		[YuzuMember] public bool FresnelBasedAlpha { get { return fresnelBasedAlpha; } set { if (fresnelBasedAlpha != value) { fresnelBasedAlpha = value; Invalidate(); } } }
		[YuzuMember] public ArtMaterialBlendingMode FresnelBlendingMode { get { return fresnelBlendingMode; } set { if (fresnelBlendingMode != value) { fresnelBlendingMode = value; Invalidate(); } } }

		// Albedo enabling option
		[YuzuMember] public bool AlbedoEnabled { get { return albedoEnabled; } set { if (albedoEnabled != value) { albedoEnabled = value; Invalidate(); } } }

		// Gradient for fresnel and custom gradients
		[YuzuMember] public ColorGradient Gradient { get { return gradient; }
			// Gradient changes rebuild the pixel row immediately through a forced refresh; this
			// also creates the gradient texture even while fresnel is disabled.
			set {
				if (gradient != value)
				{
					gradient = value;
					InvalidateTextureIfNecessary(true);
				}
			}
		}

		// Matcap blending settings
		[YuzuMember] public ArtMaterialBlendingMode MatcapBlendingMode { get { return matcapBlendingMode; } set { if (matcapBlendingMode != value) { matcapBlendingMode = value; Invalidate(); } } }

		// Normal map enabling option
		[YuzuMember] public bool NormalMapEnabled { get { return normalMapEnabled; } set { if (normalMapEnabled != value) { normalMapEnabled = value; Invalidate(); } } }

		// Matcap mask enabling option
		[YuzuMember] public bool MatcapMaskEnabled { get { return matcapMaskEnabled; } set { if (matcapMaskEnabled != value) { matcapMaskEnabled = value; Invalidate(); } } }

		// Constant parameters
		private readonly ShaderParams[] shaderParamsArray;
		/// <summary>
		/// A single ShaderParams instance holds every uniform; the one-element array wraps it in
		/// the form PlatformRenderer.SetShaderParams takes.
		/// </summary>
		private readonly ShaderParams shaderParams;
		private readonly ShaderParamKey<Matrix44> worldViewParamKey;
		private readonly ShaderParamKey<Matrix44> worldViewProjectionParamKey;
		private readonly ShaderParamKey<Vector4> colorFactorParamKey;
		private readonly ShaderParamKey<Vector4> diffuseColorParamKey;
		private readonly ShaderParamKey<Matrix44> bonesParamKey;
		private readonly ShaderParamKey<Vector4> dualQuaternionAKey;
		private readonly ShaderParamKey<Vector4> dualQuaternionBKey;

		// Source textures
		private ITexture albedo;
		private ITexture glossiness;
		private ITexture normalMap;
		private ITexture matcapMask;

		// Gradient cache to cache the gradient into one row texture instead of setting 4 floats wit Vector4
		private int currentVersion;
		/// <summary>
		/// currentSize is the number of gradient points copied at the last rebuild; the next
		/// rebuild clears only that many slots of cachedPoints.
		/// </summary>
		private int currentSize;
		/// <summary>
		/// Width in pixels of the one-row gradient texture and the capacity of both cache arrays.
		/// </summary>
		private const int gradientTexturePixelCount = 2048;
		private readonly Color4[] pixels;
		private readonly GradientControlPoint[] cachedPoints;

		// Rendering technique settings
		private bool skinEnabled;
		private bool matcapEnabled;
		private bool matcapMaskEnabled;
		private bool fresnelEnabled;
		private bool fresnelBasedAlpha;
		private ArtMaterialBlendingMode fresnelBlendingMode;
		private Texture2D gradientTexture;
		private ColorGradient gradient;
		private ArtMaterialBlendingMode matcapBlendingMode;
		private SkinningMode skinningMode;
		private bool normalMapEnabled;
		private bool albedoEnabled;

		// Rendering shader programs caches
		private ShaderProgram shaderProgram;
		/// <summary>
		/// Two slots are kept because CommonMaterial.ShadowsRenderingMode is global state that
		/// Invalidate does not track; each slot holds the program built for one mode.
		/// </summary>
		private ShaderProgram shadowsShaderProgram;

		// Constructor
		public ArtMaterial()
		{
			// Albedo is the only technique enabled by default; the other flags start false, and
			// the default gradient runs from white to black.
			albedoEnabled = true;
			DiffuseColor = Color4.White;
			shaderParams = new ShaderParams();
			shaderParamsArray = new[] { shaderParams };
			gradient = new ColorGradient(Color4.White, Color4.Black);
			// Parameter keys are resolved once here so Apply and SetBones set uniforms by key, not
			// by name on every call.
			worldViewParamKey = shaderParams.GetParamKey<Matrix44>("u_WorldView");
			worldViewProjectionParamKey = shaderParams.GetParamKey<Matrix44>("u_WorldViewProjection");
			colorFactorParamKey = shaderParams.GetParamKey<Vector4>("u_ColorFactor");
			diffuseColorParamKey = shaderParams.GetParamKey<Vector4>("u_DiffuseColor");
			bonesParamKey = shaderParams.GetParamKey<Matrix44>("u_Bones");
			dualQuaternionAKey = shaderParams.GetParamKey<Vector4>("u_DualQuaternionPartA");
			dualQuaternionBKey = shaderParams.GetParamKey<Vector4>("u_DualQuaternionPartB");
			cachedPoints = new GradientControlPoint[gradientTexturePixelCount];
			pixels = new Color4[gradientTexturePixelCount];
		}

		/// <summary>
		/// Used with linear skinning: uploads the first boneCount matrices to u_Bones.
		/// </summary>
		public void SetBones(Matrix44[] boneTransforms, int boneCount)
		{
			shaderParams.Set(bonesParamKey, boneTransforms, boneCount);
		}

		/// <summary>
		/// Used with dual-quaternion skinning: both arrays are uploaded with the same count,
		/// element i of each describing bone i.
		/// </summary>
		public void SetBones(Vector4[] dualQuaternionPartA, Vector4[] dualQuaternionPartB, int boneCount)
		{
			shaderParams.Set(dualQuaternionAKey, dualQuaternionPartA, boneCount);
			shaderParams.Set(dualQuaternionBKey, dualQuaternionPartB, boneCount);
		}

		public void Apply(int pass)
		{
			// Disposing the gradient while fresnel is off means that re-enabling it finds a
			// disposed texture, which InvalidateTextureIfNecessary recreates and refills.
			if (fresnelEnabled) {
				InvalidateTextureIfNecessary();
			} else {
				gradientTexture?.Dispose();
			}
			shaderParams.Set(worldViewParamKey, Renderer.WorldView);
			// The world-view-projection matrix goes through Renderer.FixupWVP before upload, while
			// world-view is sent as is for view-space normals.
			shaderParams.Set(worldViewProjectionParamKey, Renderer.FixupWVP(Renderer.WorldViewProjection));
			shaderParams.Set(colorFactorParamKey, Renderer.ColorFactor.ToVector4());
			shaderParams.Set(diffuseColorParamKey, DiffuseColor.ToVector4());
			PlatformRenderer.SetBlendState(GetBlendState());
			PlatformRenderer.SetShaderParams(shaderParamsArray);
			PlatformRenderer.SetShaderProgram(GetEffectiveShaderProgram());
			// Binding conditions match those used to build the Specialization, so a sampler is
			// bound only when its shader branch is compiled in; PassCount is 1, so pass is not
			// read.
			if (AlbedoEnabled && Albedo != null) {
				PlatformRenderer.SetTextureLegacy(0, Albedo);
			}
			if (MatcapEnabled && Glossiness != null) {
				PlatformRenderer.SetTextureLegacy(1, Glossiness);
			}
			if (FresnelEnabled) {
				PlatformRenderer.SetTextureLegacy(2, gradientTexture);
			}
			if (NormalMapEnabled && NormalMap != null) {
				PlatformRenderer.SetTextureLegacy(3, NormalMap);
			}
			if (MatcapMaskEnabled && MatcapMask != null) {
				PlatformRenderer.SetTextureLegacy(4, MatcapMask);
			}
		}

		private void InvalidateTextureIfNecessary(bool forceInvalidate = false)
		{
			// A missing or disposed texture is recreated with clamped, linearly filtered sampling;
			// clamping makes negative fresnel values read the first pixel, and the rebuild is
			// forced.
			if (gradientTexture == null || gradientTexture.IsDisposed) {
				gradientTexture = new Texture2D{TextureParams = new TextureParams{WrapMode = TextureWrapMode.Clamp, MinMagFilter = TextureFilter.Linear}};
				forceInvalidate = true;
			}
			// Rebuilds are skipped while the gradient's hash code matches the one stored at the
			// last rebuild.
			var version = Gradient.GetHashCode();
			if (forceInvalidate || currentVersion != version) {
				currentVersion = version;
				// Clearing the previous range first means a gradient that shrank leaves no stale
				// points behind.
				Array.Clear(cachedPoints, 0, currentSize);
				currentSize = Gradient.Count;
				for(int i = 0; i < currentSize; i++) {
					cachedPoints[i] = Gradient[i];
				}
				int pixelIndex = 0;
				// Points are sorted by the gradient object itself acting as the comparer, because
				// the pixel walk below needs ascending positions.
				Array.Sort(cachedPoints, 0, currentSize, Gradient);
				for(int i = 0; i < currentSize - 1; i++) {
					// Positions are scaled to pixel units: with a white point at 0 and a black
					// point at 1, nextPosition is 2048 and pixel 1024 gets t = 0.5, midway between
					// them.
					float nextPosition = cachedPoints[i + 1].Position * gradientTexturePixelCount;
					while(pixelIndex < nextPosition) {
						float prevPosition = cachedPoints[i].Position * gradientTexturePixelCount;
						float t = (pixelIndex - prevPosition) / (nextPosition - prevPosition);
						pixels[pixelIndex++] = Color4.Lerp(t, cachedPoints[i].Color, cachedPoints[i + 1].Color);
					}
				}
				// Pixels past the last point take its color, extending the final stop to the end
				// of the row.
				while(pixelIndex < gradientTexturePixelCount - 1) {
					pixels[pixelIndex++] = cachedPoints[currentSize - 1].Color;
				}
				// Uploads the whole cached row as a 2048-by-1 image, replacing the previous
				// contents.
				gradientTexture.LoadImage(pixels, gradientTexturePixelCount, 1);
			}
		}

		public void Invalidate()
		{
			// Only the references are dropped; the static cache keeps its programs, so returning
			// to a previously used option set reuses the compiled program.
			shaderProgram = null;
			shadowsShaderProgram = null;
		}

		private BlendState GetBlendState()
		{
			// Passing false to GetBlendState selects one of its two variants for this material's
			// Blending value.
			return Blending.GetBlendState(false);
		}

		private ShaderProgram GetEffectiveShaderProgram()
		{
			// A null slot is filled lazily on first use, so the program reflects the properties as
			// they are at the first Apply after an Invalidate.
			return CommonMaterial.ShadowsRenderingMode ?
			   (shadowsShaderProgram ?? (shadowsShaderProgram = GetShaderProgram())) :
			   (shaderProgram ?? (shaderProgram = GetShaderProgram()));
		}

		private ShaderProgram GetShaderProgram()
		{
			// Texture-dependent branches are enabled only when the texture is also present, e.g.
			// MatcapEnabled with a null Glossiness compiles no matcap code.
			var specialization = new Specialization
			{
				ShadowsRenderingMode = CommonMaterial.ShadowsRenderingMode,
				SkinEnabled = SkinEnabled,
				MatcapEnabled = MatcapEnabled && Glossiness != null,
				FresnelEnabled = FresnelEnabled,
				FresnelBasedAlpha = FresnelBasedAlpha,
				FresnelBlendingMode = FresnelBlendingMode,
				AlbedoEnabled = AlbedoEnabled && Albedo != null,
				MatcapBlendingMode = MatcapBlendingMode,
				SkinningMode = SkinningMode,
				NormalMapEnabled = NormalMapEnabled && NormalMap != null,
				MatcapMaskEnabled = MatcapMaskEnabled && MatcapMask != null
			};
			ShaderProgram result;
			// On a miss the program is built from specialized sources, fixed attribute locations
			// and sampler stages, then stored for every instance; entries are never removed.
			if (!shaderPrograms.TryGetValue(specialization, out result)) {
				result = new ShaderProgram(GetShaders(specialization), GetAttribLocations(), GetSamplers(), null);
				shaderPrograms.Add(specialization, result);
			}
			return result;
		}
	}
}
