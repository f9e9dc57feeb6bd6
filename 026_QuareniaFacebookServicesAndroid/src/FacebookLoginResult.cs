/*
 * Holds the outcome of one login attempt: its state, token, error text and signed-in profile.
 */
namespace Quarenia.FacebookServices.Android
{
	public enum LoginState
	{
		Failed,
		Canceled,
		Success
	}

	public class FacebookLoginResult
	{
		public string Token { get; set; }

		public LoginState LoginState { get; set; }

		public string ErrorString { get; set; }

		public FacebookProfile CurrentProfile { get; set; }
	}
}
