/*
 * Registers SocialManager.Initialize with the Quarenia initializer under the manager's tag, so the
 * singleton gets created during setup.
 */
namespace Quarenia.Social {
  
  public static class QuareniaInitializerExtensions {
    
    public static void Social(this Common.Initializer.QuareniaInitializer quareniaInitializer) {
      quareniaInitializer.RegisterModule(SocialManager.QuareniaInitializerTag, () => SocialManager.Initialize());
    }
    
  }
  
}
