/*
 * Window widget whose node manager can come from a process-wide factory, and whose render pass can
 * use a custom viewport instead of the computed one.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Widgets
{
	public class CyvinixWindowWidget : WindowWidget
	{
		[Obsolete("Backfield")]
		static Func<(LayoutManager, WidgetContext), NodeManager> nodeManagerFactory;

		/// <summary>
		/// Once a non-null factory is stored, any further assignment throws.
		/// </summary>
		public static Func<(LayoutManager, WidgetContext), NodeManager> NodeManagerFactory
		{
			get { return nodeManagerFactory; }
			set
			{
				if (nodeManagerFactory != null) {
					throw new InvalidOperationException("NodeManagerFactory already set");
				}
				nodeManagerFactory = value;
			}
		}

		/// <summary>
		/// Виджет, содержащий корневой узел проекта NodeUI. Можно установить вторичное окно.
		/// </summary>
		public CyvinixWindowWidget(IWindow window) : base(window) { }

		public WindowRect? CustomViewport { get; set; }

		protected override void Render(RenderObjectList renderObjects)
		{
			// When CustomViewport is null, the viewport computed by GetViewport is used.
			RendererWrapper.Current.Viewport = new Viewport(CustomViewport ?? GetViewport());
			renderObjects.Render();
		}

		protected override NodeManager CreateManager(LayoutManager layoutManager, WidgetContext widgetContext)
		{
			// With no factory, or a factory that returns null, the base manager is created.
			return NodeManagerFactory?.Invoke((layoutManager, widgetContext))
				?? base.CreateManager(layoutManager, widgetContext);
		}
	}
}
