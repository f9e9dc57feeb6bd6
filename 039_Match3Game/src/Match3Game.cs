/*
 * Wires the game's static extension points before play: one call stores each supplied provider on
 * the global environment and on the power-up and tutorial types, then activates the mechanic types
 * from their settings.
 */
using Cyvinix.Core1.Common.SettingsProvider;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Tutorial;

namespace Match3.Game
{
  // A helper class that does game setup routine, so you just have to call the static Setup method.
  public class Match3Game
  {
    public static void Setup<Match3Context, PowerUpsContext>(
      Match3GlobalEnvironment.IExtensionProvider globalEnvironmentExtensionProvider,
      PowerUps.IExtensionProvider powerUpsExtensionProvider,
      PowerUps<PowerUpsContext>.IExtensionProvider powerUpsContextualExtensionProvider,
      TutorialTypeExtensions.IExtensionProvider tutorialExtensionProvider,
      TutorialTypeExtensions<Match3Context>.IExtensionProvider tutorialContextualExtensionProvider,
      SettingsProvider<MechanicTypesManager.Setting> mechanicTypesSettings)
    {
      Match3GlobalEnvironment.Instance.ExtensionProvider = globalEnvironmentExtensionProvider;
      PowerUps.ExtensionProvider = powerUpsExtensionProvider;
      // A generic type keeps a separate static field for each type argument, so this provider is
      // set only for PowerUps closed over the given PowerUpsContext; TutorialTypeExtensions with
      // Match3Context works the same way.
      PowerUps<PowerUpsContext>.ExtensionProvider = powerUpsContextualExtensionProvider; 
      TutorialTypeExtensions.ExtensionProvider = tutorialExtensionProvider;
      TutorialTypeExtensions<Match3Context>.ExtensionProvider = tutorialContextualExtensionProvider;
      MechanicTypesManager.Activate(mechanicTypesSettings);
    }
  }
}
