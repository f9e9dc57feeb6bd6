/*
 * Builds a user record from a required identifier and email plus an optional name and auth token,
 * copying the Builder's fields into private fields that the getters return.
 */
namespace SeldaNo
{
	public class TelmeriaUser
	{
		string identifier;
		string email;
		string name;
		string authToken;

		public class Builder {

			/// <summary>
			/// These fields are public, so code can change them directly between construction and
			/// Build, as well as through the setters.
			/// </summary>
			public string identifier;
			public string email;
			public string name;
			public string authToken;

			public Builder(string identifier, string email)
			{
				this.identifier = identifier;
				this.email = email;
			}

			public Builder SetName(string name)
			{
				this.name = name;
				return this;
			}

			public Builder SetAuthToken(string authToken)
			{
				this.authToken = authToken;
				return this;
			}

			public TelmeriaUser Build()
			{
				return new TelmeriaUser(this);
			}
		}

		/// <summary>
		/// With no access modifier this constructor is private, so only the nested Builder can call
		/// it; name and authToken are null when they were not set.
		/// </summary>
		TelmeriaUser(Builder builder)
		{
			this.identifier = builder.identifier;
			this.email = builder.email;
			this.name = builder.name;
			this.authToken = builder.authToken;
		}

		public string GetIdentifier() {
			return identifier;
		}

		public string GetEmail() {
			return email;
		}

		public string GetName() {
			return name;
		}

		public string GetAuthToken() {
			return authToken;
		}

	}
}
