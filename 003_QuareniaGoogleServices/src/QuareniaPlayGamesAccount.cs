/*
 * Immutable holder for a user id, email and auth code, set once without checks; it carries an auth
 * code where GoogleAccount carries a name.
 */
namespace Quarenia.GoogleServices
{
    public class QuareniaPlayGamesAccount
    {
        public string UserId { get; }
        public string Email { get; }
        public string AuthCode { get; }

        public QuareniaPlayGamesAccount(string userId, string email, string authCode)
        {
            UserId = userId;
            Email = email;
            AuthCode = authCode;
        }
    }
}
