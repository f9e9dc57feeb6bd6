/*
 * Serializable account record: a type id set only by constructors, plus account id, user id and
 * validation data whose setters exist for deserialization. Those three start as empty strings when
 * only the type id is given.
 */
using Yuzu;


namespace CyvaNex.Common.Authorization
{
	public class AuthAccount
	{
		public readonly string	TypeId;

		private string	accountId = string.Empty;
		[YuzuMember]
		public string	AccountId
		{
			get { return accountId; }
			[System.Obsolete("Yuzu Only")]
			set { accountId = value; }
		}

		private string	userId = string.Empty;
		[YuzuMember]
		public string	UserId
		{
			get { return userId; }
			[System.Obsolete("Yuzu Only")]
			set { userId = value; }
		}

		private string	validationData = string.Empty;
		[YuzuMember]
		public string	ValidationData
		{
			get { return validationData; }
			[System.Obsolete("Yuzu Only")]
			set { validationData = value; }
		}


		public AuthAccount(string typeId)
		{
			TypeId = typeId;
		}

		public AuthAccount(string typeId, string accountId, string userId, string validationData)
		{
			TypeId			= typeId;
			AccountId		= accountId;
			UserId			= userId;
			ValidationData	= validationData;
		}


		/// <summary>
		/// Packs only type id and user id, e.g. type "Apple" and user "u1" give "Apple;u1"; account
		/// id and validation data are left out.
		/// </summary>
		public virtual string GetStablePackedData()
		{
			return TypeId + ";" + UserId;
		}
	}
}
