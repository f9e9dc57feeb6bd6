/*
 * Draws a debug line chart of helper intensity over the top fifth of an overlay frame whenever the
 * static Enabled flag is set. RegisterHelper appends a sample at the current turn. RegisterTurn
 * moves to a new turn and repeats the last value, so the line steps. Render draws only the newest
 * samples that fit the frame's width.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game
{
	class DirectorChartImage
	{
		private int turnNumber;
		private readonly Frame frame;

		private readonly List<Pair> values = new List<Pair>();
		/// <summary>
		/// The vertical range. Render widens it to cover every sample it draws and never narrows
		/// it.
		/// </summary>
		private float min = -0.1f;
		private float max = 0.1f;

		public static bool Enabled;

		public DirectorChartImage(Frame parent)
		{
			frame = new Frame();
			frame.Size = parent.Size;
			frame.Anchors = Anchors.Left | Anchors.Top | Anchors.Right | Anchors.Bottom;
			frame.PushToNode(parent);
			frame.AddEventOnRendered(Render);
		}

		public void RegisterHelper(float helper)
		{
			values.Add(new Pair(turnNumber, helper));
		}

		public void RegisterTurn(int turnNumber)
		{
			this.turnNumber = turnNumber;
			if (values.Any()) {
				values.Add(new Pair(turnNumber, values[values.Count - 1].Helper));
			}
		}

		private void Render()
		{
			if (!Enabled) {
				return;
			}

			RendererWrapper.Current.Blending = Blending.Alpha;
			RendererWrapper.Current.Shader = ShaderId.Silhuette;

			var chartHeight = frame.Height * 0.2f;
			// Each sample takes 10 pixels, so a 600-pixel frame shows the last 60 samples.
			var scalarX = 10;
			var countVertical = (int)(frame.Width / scalarX);

			RendererWrapper.Current.DrawRect(0, 0, frame.Width, chartHeight, new Color4(75, 75, 75, 75));
			var zeroHeight = (1 + min / (max - min)) * chartHeight;
			RendererWrapper.Current.DrawLine(0, zeroHeight, frame.Width, zeroHeight, Color4.Yellow);

			var start = System.Math.Max(0, values.Count - countVertical);
			var prevTurn = 0;
			for (int i = start; i < values.Count; i++) {
				var pair = values[i];

				var x = (i - start) * scalarX;
				max = Mathf.Max(max, pair.Helper);
				min = Mathf.Min(min, pair.Helper);
				// Maps min to the bottom of the chart and max to its top. With a range of
				// -0.1..0.1, a helper of 0.05 lands at 0.25 of the height.
				var y = (1 - (pair.Helper - min) / (max - min)) * chartHeight;

				var yPrev = y;
				if (i - 1 > 0) {
					yPrev = (1 - (values[i - 1].Helper - min) / (max - min)) * chartHeight;
				}

				// A yellow vertical line marks the first sample of each new turn.
				if (prevTurn != pair.Turn) {
					prevTurn = pair.Turn;
					RendererWrapper.Current.DrawLine(x, 0, x, chartHeight, Color4.Yellow);
				}

				RendererWrapper.Current.DrawLine(x - scalarX, yPrev, x, y, Color4.Red, 3);
			}

			const int textSize = 32;
			RendererWrapper.Current.DrawTextLine(0, 0, $"{max:#.00}", textSize, Color4.White);
			RendererWrapper.Current.DrawTextLine(0, chartHeight - textSize, $"{min:#.00}", textSize, Color4.White);
		}

		private struct Pair
		{
			public float Helper;
			public int Turn;

			public Pair(int turn, float helper)
			{
				Turn = turn;
				Helper = helper;
			}
		}
	}
}
