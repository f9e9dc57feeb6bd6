/*
 * Keeps one process-wide SocialManager that maps each SocialNetwork to at most one
 * ISocialNetworkManager. Initialize must run once before Instance is non-null; callers then
 * register managers with SetSocialNetworkManager and later fetch them with
 * GetSocialNetworkManager.
 */
using System;
using System.Collections.Generic;

namespace Quarenia.Social {
  
  public class SocialManager {
    
    /// <summary>
    /// The type object itself is the registration key, so every read returns the same value.
    /// </summary>
    public static object QuareniaInitializerTag => typeof(SocialManager);
    
    public static SocialManager Instance { get; private set; }
    
    private readonly Dictionary<SocialNetwork, ISocialNetworkManager> socialNetworkManagers = new Dictionary<SocialNetwork, ISocialNetworkManager>();
    
    public void SetSocialNetworkManager(SocialNetwork socialNetwork, ISocialNetworkManager manager) {
      // Registering a network twice throws instead of replacing the existing manager; a null
      // manager throws too.
      if (socialNetworkManagers.ContainsKey(socialNetwork)) {
        throw new ArgumentException($"{socialNetwork} manager already initialized");
      }
      socialNetworkManagers[socialNetwork] = manager ?? throw new ArgumentException("Social network manager is null");
    }
    
    public ISocialNetworkManager GetSocialNetworkManager(SocialNetwork socialNetwork) {
      if (!socialNetworkManagers.ContainsKey(socialNetwork)) {
        // An unregistered network yields null rather than an exception, so callers must check the
        // result.
        return null;
      }
      return socialNetworkManagers[socialNetwork];
    }
    
    public static void Initialize() {
      if (Instance != null) {
        throw new InvalidOperationException("SocialManager already initialized");
      }
      Instance = new SocialManager();
    }
    
  }
  
}
