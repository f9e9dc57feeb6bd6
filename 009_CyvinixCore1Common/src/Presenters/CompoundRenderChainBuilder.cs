/*
 * Sends one render chain to several builders, in the order they were added. Concat and Uncat let
 * callers grow and shrink a builder slot. Uncat collapses the compound back to a single builder,
 * or to null, when few builders remain.
 */
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.Presenters
{
	public class CompoundRenderChainBuilder: IRenderChainBuilder
	{
		private readonly List<IRenderChainBuilder> builders = new List<IRenderChainBuilder>();

		/// <summary>
		/// Null entries are dropped; unlike Attach, duplicates passed here are kept.
		/// </summary>
		public CompoundRenderChainBuilder(params IRenderChainBuilder[] builders)
		{
			foreach (var builder in builders)
			{
				if (builder != null)
				{
					this.builders.Add(builder);
				}
			}
		}

		public void AddToRenderChain(RenderChain chain)
		{
			foreach (var builder in builders)
			{
				builder.AddToRenderChain(chain);
			}
		}

		public void Attach(IRenderChainBuilder builder)
		{
			if (builder == null)
			{
				return;
			}
			if (builders.Contains(builder))
			{
				return;
			}
			builders.Add(builder);
		}

		public void Detach(IRenderChainBuilder builder)
		{
			// Walks backwards so removals don't shift indexes not yet visited. Every occurrence is
			// removed, and nested compounds are searched too.
			for (var i = builders.Count - 1; i >= 0; i--)
			{
				var builderAt = builders[i];
				if (builderAt == builder)
				{
					builders.RemoveAt(i);
				}
				if (builderAt is CompoundRenderChainBuilder ccpb)
				{
					ccpb.Detach(builder);
				}
			}
		}

		/// <summary>
		/// Changes src in place when it is already a compound; otherwise builds a new one, which
		/// drops a null src.
		/// </summary>
		public static IRenderChainBuilder Concat(IRenderChainBuilder src, IRenderChainBuilder dst)
		{
			if (src is CompoundRenderChainBuilder ccpb)
			{
				ccpb.Attach(dst);
				return src;
			}
			return new CompoundRenderChainBuilder(src, dst);
		}

		/// <summary>
		/// Example: a compound of A and B minus B returns A itself, and minus both returns null.
		/// </summary>
		public static IRenderChainBuilder Uncat(IRenderChainBuilder src, IRenderChainBuilder dst)
		{
			if (src is CompoundRenderChainBuilder ccpb)
			{
				ccpb.Detach(dst);
				if (ccpb.builders.Count == 0)
				{
					return null;
				}
				if (ccpb.builders.Count == 1)
				{
					return ccpb.builders[0];
				}
				return src;
			}
			if (src == dst)
			{
				return null;
			}
			return src;
		}
	}
}
