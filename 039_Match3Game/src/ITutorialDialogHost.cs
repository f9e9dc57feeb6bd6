/*
 * Host of a tutorial dialog with closing, closed and hidden events, a closed flag, layering and
 * access to its controller.
 */
using System;

namespace Match3.Game
{
	public interface ITutorialDialogHost
	{
		event Action Closing;
		event Action Closed;
		event Action Hidden;

		bool IsClosed { get; }
		
		void Hide();
		void Close();
		TutorialDialogController GetController();
		void SetLayer(int layer);
	}
}
