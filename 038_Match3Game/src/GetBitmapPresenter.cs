/*
 * Presenter that, when rendered, passes the widget and callback to the current renderer wrapper's
 * GetBitmap, then removes itself from the node's post-presenters, so it acts once.
 */
using System;
using System.Collections.Generic;
using Lime;

namespace Match3.Game
{
	public class GetBitmapPresenter : CustomPresenter
	{
		private readonly Widget widget;
		private readonly Action<Bitmap> action;

		public GetBitmapPresenter(Widget widget, Action<Bitmap> action)
		{
			this.widget = widget;
			this.action = action;
		}

		public override void Render(Node node)
		{
			RendererWrapper.Current.GetBitmap(widget, action);
			((List<IPresenter>)node.AsWidget.CompoundPostPresenter).Remove(this);
		}
	}
}
