/*
 * Lists the supported social networks and the contract each network manager fulfils: login,
 * logout, friends-list requests and friend pictures, with outcomes reported through events and,
 * for pictures, a string callback.
 */
using System;
using System.Collections.Generic;

namespace Quarenia.Social {
  
  public enum SocialNetwork {
    
    Facebook,
    
  }
  
  public interface ISocialNetworkManager {
    
    event Action Logging;
    
    event Action LoggedIn;
    
    event Action LoggedOut;
    
    event Action<Exception> LoggingError;
    
    event Action LoggingCanceled;
    
    event Action FriendsListRequestReceived;
    
    event Action FriendsListRequestError;
    
    SocialNetworkProfile CurrentUser { get; }
    
    List<SocialNetworkProfile> Friends { get; }
    
    bool IsUserLogged { get; }
    
    void Login();
    
    void Logout();
    
    void RequestFriendsList();
    
    void RequestFriendPicture(string friendId, int height, int width, Action<string> callback);
    
  }
  
}
