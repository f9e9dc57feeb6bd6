/*
 * Frame node that draws a textured 2D mesh from serialized polygons of Mesh2DPoint, each drawn as
 * a triangle strip. GetRenderObject converts the polygons to vertex arrays once, recolors them
 * when the global color changes, and hands them to a pooled render object. That render object sets
 * the world transform and draws one strip per polygon.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Vertex = Lime.Vertex;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode]
	[TangerineAllowedChildrenTypes()]
	[TangerineMenuPath("Custom/Mesh2D")]
	public class Mesh2D : CitronBaseFrame
	{
		private ITexture texture;
		private Vertex[][] forRenderPolygons;
		private Color4 forRenderColor;
		private List<List<Mesh2DPoint>> polygons;

		[global::Yuzu.YuzuMember]
		[TangerineKeyframeColor(15)]
		public sealed override ITexture Texture
		{
			get => texture;
			set
			{
				// Invalidates the current window, if there is one, only when a different texture
				// is assigned.
				if (texture != value)
				{
					texture = value;
					Window.Current?.Invalidate();
				}
			}
		}

		[global::Yuzu.YuzuMember]
		[TangerineIgnore]
		public List<List<Mesh2DPoint>> Polygons
		{
			get => polygons;
			[Obsolete("Yuzu Only")]
			set => polygons = value;
		}

		public Mesh2D()
		{
			Polygons = new List<List<Mesh2DPoint>>();
		}

		protected override Lime.RenderObject GetRenderObject()
		{
			// Conversion runs only while the cache is null, so the vertex arrays are built on the
			// first render and reused afterwards.
			if(forRenderPolygons == null)
				forRenderPolygons = ConvertPolygons(Polygons);
			// Vertex colors are rewritten only when GlobalColor differs from the last one applied,
			// which avoids a pass over every vertex each frame.
			if (forRenderColor != GlobalColor)
			{
				forRenderColor = GlobalColor;
				foreach (var polygon in forRenderPolygons)
				{
					for (var i = 0; i < polygon.Length; i++)
						polygon[i].Color = forRenderColor;
				}
			}
			var blending = GlobalBlending;
			var shader = GlobalShader;
			var ro = RenderObjectPool<RenderObject>.Acquire();
			ro.Texture = Texture;
			ro.Material = WidgetMaterial.GetInstance(blending, shader, 1, TextureBlending.Multiply, false);
			ro.LocalToWorldTransform = LocalToWorldTransform;
			// The render object receives the cached arrays themselves, not a copy.
			ro.Polygons = forRenderPolygons;
			return ro;
		}
		#region PolygonConverter
		/// <summary>
		/// Builds one Vertex array per polygon in point order, setting only position and UV;
		/// GetRenderObject fills in the color afterwards.
		/// </summary>
		private static Vertex[][] ConvertPolygons(List<List<Mesh2DPoint>> polygons)
		{
			var result = new Vertex[polygons.Count][];
			for (var i = 0; i < polygons.Count; i++)
			{
				var points = polygons[i];
				result[i] = new Vertex[points.Count];
				for (var j = 0; j < points.Count; j++)
				{
					var point = points[j];
					result[i][j] = new Vertex
					{
						Pos = point.Position,
						UV1 = point.UV
					};
				}
			}

			return result;
		}
		#endregion
		private class RenderObject : Lime.RenderObject
		{
			public ITexture Texture;
			public IMaterial Material;
			public Matrix32 LocalToWorldTransform;
			public Vertex[][] Polygons;

			public override void Render()
			{
				Renderer.Transform1 = LocalToWorldTransform;
				foreach (var polygon in Polygons)
				{
					// A polygon's points must be in strip order: n points give n - 2 triangles.
					Renderer.DrawTriangleStrip(Texture, null, Material, polygon, polygon.Length);
				}
			}

			protected override void OnRelease()
			{
				// Clears references so the pooled object does not keep the texture, material or
				// vertex arrays alive.
				Texture = null;
				Material = null;
				Polygons = null;
			}
		}
	}

	public class Mesh2DPoint
	{
		private Vector2 position;
		private Vector2 uv;
		[global::Yuzu.YuzuMember]
		public Vector2 Position { get => position;
			[Obsolete("Yuzu Only")]
			set => position = value;
		}
		[global::Yuzu.YuzuMember]
		public Vector2 UV { get => uv;
			[Obsolete("Yuzu Only")]
			set => uv = value;
		}
	}
}
