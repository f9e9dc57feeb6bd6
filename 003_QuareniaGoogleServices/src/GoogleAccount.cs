/*
 * Immutable account record whose user id, name and email are set once by the constructor, without
 * null or empty checks.
 */
namespace Quarenia.GoogleServices
{
    public class GoogleAccount
    {
        public string UserId { get; }
        public string Name { get; }
        public string Email { get; }

        public GoogleAccount(string userId, string name, string email)
        {
            UserId = userId;
            Name = name;
            Email = email;
        }
    }
}
