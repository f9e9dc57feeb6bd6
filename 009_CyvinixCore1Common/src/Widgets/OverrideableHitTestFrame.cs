/*
 * A frame that forces hit testing and can treat the widgets listed by an IProvider as holes or as
 * the only hit spots. PartialHitTestByContents first asks the base frame and then, if that misses
 * and a provider is set, tests the point against each listed widget. The OnElementsPassingPolicy
 * value selects which of the two modes applies.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode(CanBeRoot = true)]
	[TangerineMenuPath("Custom/Input/")]
	public class OverrideableHitTestFrame : CitronBaseFrame
	{
		public enum PassingPolicy
		{
			Pass,
			DoNotPass,
		}
		
		public interface IProvider
		{
			System.Collections.Generic.IEnumerable<Widget> EnumerateWidgetsForPartialHitTest();
		}

		private IProvider provider;
		/// <summary>
		/// Re-entry guard, needed because LocalHitTest on a listed widget may lead back into this
		/// frame.
		/// </summary>
		private bool recursive;
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Будет ли пропускать или наоборот НЕ пропускать клики по перечисленным элементам\n" +
		                  "Will skip or vice versa NOT skip clicks on the listed elements")]
		public PassingPolicy OnElementsPassingPolicy
		{
			get => onElementsPassingPolicy;
			[Obsolete("Yuzu Only")]
			set => onElementsPassingPolicy = value;
		}

		private PassingPolicy onElementsPassingPolicy;
		
		public OverrideableHitTestFrame()
		{
			HitTestMethod = HitTestMethod.ForceHitTest;
		}

		public OverrideableHitTestFrame(PassingPolicy onElementsPassingPolicy) : this()
		{
			OnElementsPassingPolicy = onElementsPassingPolicy;
		}

		public void SetProvider(IProvider provider)
		{
			this.provider = provider;
		}

		protected override bool PartialHitTestByContents(ref HitTestArgs args)
		{
			var result = base.PartialHitTestByContents(ref args);

			// Returns true whether or not the base check hit, so with no provider every contents
			// test counts as a hit.
			if (result || provider == null)
				return true;

			// A nested call made during the enumeration below reports no hit instead of recursing.
			if (recursive)
				return false;

			recursive = true;
			try
			{
				Vector2 localPos = args.Point;
				
				// Pass, the default, hits only when the point is on none of the listed widgets.
				// DoNotPass hits only when the point is on at least one of them. With an empty
				// list, Pass hits and DoNotPass misses.
				return OnElementsPassingPolicy switch
				{
					PassingPolicy.DoNotPass  => provider.EnumerateWidgetsForPartialHitTest()
						.Any(target => target.LocalHitTest(localPos)),
					_ => provider.EnumerateWidgetsForPartialHitTest()
						.All(target => !target.LocalHitTest(localPos))
				};
			}
			finally
			{
				recursive = false;
			}
		}

	}
}
