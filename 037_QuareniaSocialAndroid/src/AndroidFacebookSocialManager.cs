/*
 * Adapts a Facebook service singleton for Android to the ISocialNetworkManager interface. Each
 * event accessor adds or removes the caller's handler on the matching event of
 * AndroidFacebookServices.Instance, so that service raises the events itself. The properties read
 * the singleton's state on every access and map its profile objects into new SocialNetworkProfile
 * instances. The action methods pass their calls through unchanged.
 */
using System;
using System.Collections.Generic;
using Quarenia.FacebookServices.Android;

namespace Quarenia.Social.Android {
    public class AndroidFacebookSocialManager : ISocialNetworkManager {
        public event Action Logging {
            add { AndroidFacebookServices.Instance.Logging += value; }
            remove { AndroidFacebookServices.Instance.Logging -= value; }
        }

        public event Action LoggedIn {
            add { AndroidFacebookServices.Instance.LoggedIn += value; }
            remove { AndroidFacebookServices.Instance.LoggedIn -= value; }
        }

        public event Action LoggedOut {
            add { AndroidFacebookServices.Instance.LoggedOut += value; }
            remove { AndroidFacebookServices.Instance.LoggedOut -= value; }
        }

        public event Action<Exception> LoggingError {
            add { AndroidFacebookServices.Instance.LoggingError += value; }
            remove { AndroidFacebookServices.Instance.LoggingError -= value; }
        }

        public event Action LoggingCanceled {
            add { AndroidFacebookServices.Instance.LoggingCanceled += value; }
            remove { AndroidFacebookServices.Instance.LoggingCanceled -= value; }
        }

        public event Action FriendsListRequestReceived {
            add { AndroidFacebookServices.Instance.FriendsListRequestReceived += value; }
            remove { AndroidFacebookServices.Instance.FriendsListRequestReceived -= value; }
        }

        public event Action FriendsListRequestError {
            add { AndroidFacebookServices.Instance.FriendsListRequestError += value; }
            remove { AndroidFacebookServices.Instance.FriendsListRequestError -= value; }
        }

        /// <summary>
        /// Built fresh on every read, so changes to the returned profile never reach the service.
        /// It is null when the singleton, its login result or the current profile is null.
        /// </summary>
        public SocialNetworkProfile CurrentUser {
            get {
                var user = AndroidFacebookServices.Instance?.LoginResult?.CurrentProfile;
                if (user == null) {
                    return null;
                }

                return new SocialNetworkProfile() { Name = user.Name, Email = user.Email, ImageUrl = user.ImageUrl, Id = user.Id };
            }
        } 
        public List<SocialNetworkProfile> Friends {
            get {
                var friendsList = new List<SocialNetworkProfile>();
                var friends = AndroidFacebookServices.Instance?.Friends;
                // A null source list gives null here rather than the empty list created above. An
                // empty source list gives an empty list.
                if (friends == null) {
                    return null;
                }

                foreach (var friend in friends) {
                    // Only Name and Id are copied, so Email and ImageUrl stay unset for friends.
                    friendsList.Add(new SocialNetworkProfile() { Name = friend.Name, Id = friend.Id });
                }

                return friendsList;
            }
        }
        public bool IsUserLogged {
            get => AndroidFacebookServices.Instance.IsUserLoggedIn;
        }

        /// <summary>
        /// Each action method does nothing when the singleton is null.
        /// </summary>
        public void Login() {
            AndroidFacebookServices.Instance?.Login();
        }

        public void Logout() {
            AndroidFacebookServices.Instance?.Logout();
        }

        public void RequestFriendsList() {
            AndroidFacebookServices.Instance?.RequestFriendsList();
        }

        /// <summary>
        /// The service hands the picture URL to callback, and height and width are passed to it
        /// unchanged.
        /// </summary>
        public void RequestFriendPicture(string friendId, int height, int width, Action<string> callback) {
            AndroidFacebookServices.Instance?.RequestFriendPictureUrl(friendId, height, width, callback);
        }
    }
}
