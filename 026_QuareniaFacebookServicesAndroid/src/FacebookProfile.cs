/*
 * Holds a Facebook user's name, email, picture URL and user id.
 */
namespace Quarenia.FacebookServices.Android
{
	public class FacebookProfile
	{
		public string Name { get; set; }

		public string Email { get; set; }

		public string ImageUrl { get; set; }

		public string Id { get; set; }
	}
}
