/*
 * Turns an Escape press into the game's back-button handling, checked on every root update once
 * Activate has been called.
 */
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Lime;

namespace Cyvinix.Core2.Common.Simulators
{
  public static class BackButtonSimulator
  {
    public static void Activate()
    {
      Game.Root.Updating += OnGameRootUpdating;
    }

    private static void OnGameRootUpdating(float delta)
    {
      if (Game.Input.DirectInput.WasKeyPressed(Key.Escape))
      {
        BackButtonEventArgs args = new BackButtonEventArgs();
        Game.Instance.OnBackButtonPressed(args);
        // Escape is consumed only when a handler marked the event handled; otherwise it stays
        // available to other input readers.
        if (!args.Handled)
          return;
        Game.Input.DirectInput.ConsumeKey(Key.Escape);
      }
    }
  }
}
