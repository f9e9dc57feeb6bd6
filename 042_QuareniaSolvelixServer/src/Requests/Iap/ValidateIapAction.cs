/*
 * Builds the "ValidateIap" server request, which sends a store purchase receipt to be checked. A
 * caller picks the store-specific info subclass. That subclass fills the shared fields through the
 * base constructor and adds its own device identifiers. ValidateIapAction serializes the info
 * object as the JSON body and extends the inherited UniversalId with the save and purchase ids.
 * Each subclass fixes the "service" value through its ServiceName override, so the body tells the
 * server which store the receipt came from. Deserialization goes through the parameterless
 * constructors and Yuzu-only setters, while ordinary code uses the full constructors.
 */
using System;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests.Iap
{
	public class ValidateIapAction : ServerRequestAction
	{
		private readonly string id;

		public override string UniversalId => id;

		/// <summary>
		/// The id starts from the base action's UniversalId and appends each non-null id after a
		/// semicolon: base id B with SaveId "s1" and IapId "p9" gives "B;s1;p9", and with IapId
		/// null gives "B;s1".
		/// </summary>
		public ValidateIapAction(BaseValidateIapInfo info)
			: base(Utils.JsonSerializer.ToString(info), "ValidateIap", PermissionLevel.Prod)
		{
			id = base.UniversalId;
			if (info.SaveId != null)
				id = id + ";" + info.SaveId;
			if (info.IapId != null)
				id = id + ";" + info.IapId;
		}

		/// <summary>
		/// A single static handler instance shared by every ValidateIap request.
		/// </summary>
		public static readonly ValidateIapResponseHandler DefaultHandler = new ValidateIapResponseHandler();
	}

	public abstract class BaseValidateIapInfo
	{
		/// <summary>
		/// Abstract, so each store subclass supplies its own fixed service name, which is written
		/// with the rest of the body.
		/// </summary>
		[YuzuOptional("service")]
		public abstract string ServiceName { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Setters marked Obsolete exist for the Yuzu deserializer; calling them from ordinary code
		/// raises a compiler warning, so values are set through the constructors.
		/// </summary>
		[YuzuOptional("saveId")]
		public string SaveId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuOptional("prodId")]
		public string ProductId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuOptional("iapId")]
		public string IapId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuOptional("receipt")]
		public object Receipt { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("jb")]
		public bool Jailbreak { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("evdemexId")]
		public string EvdemexId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("payload")]
		public string Payload { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("price")]
		public string Price { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("currency")]
		public string Currency { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Parameterless constructor for deserialization; each subclass chains to it from its own
		/// Yuzu-only constructor.
		/// </summary>
		[Obsolete("Yuzu Only")]
		protected BaseValidateIapInfo() { }

		/// <summary>
		/// Optional arguments default to null, and jailbreak to false, so callers without price,
		/// currency, payload or identifiers can leave them out.
		/// </summary>
		protected BaseValidateIapInfo(string saveId, string productId, string iapId, object receipt,
			string price = null, string currency = null, string payload = null, string evdemexId = null, bool jailbreak = false)
		{
			SaveId = saveId;
			ProductId = productId;
			IapId = iapId;
			Receipt = receipt;
			Jailbreak = jailbreak;
			EvdemexId = evdemexId;
			Payload = payload;
			Price = price;
			Currency = currency;
		}
	}

	public class AppStoreValidateIapInfo : BaseValidateIapInfo
	{
		/// <summary>
		/// The getter always returns "apple" and the setter discards its value, so a deserialized
		/// body cannot change the service name.
		/// </summary>
		[YuzuOptional("service")]
		public override string ServiceName { get => "apple"; [Obsolete("Yuzu Only")] set { } }

		[YuzuMember("idfv")]
		public string IDFV { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("idfa")]
		public string IDFA { get; [Obsolete("Yuzu Only")] set; }

		[Obsolete("Yuzu Only")]
		public AppStoreValidateIapInfo() { }

		public AppStoreValidateIapInfo(string saveId, string productId, string iapId, object receipt, string idfv = null, string idfa = null, string price = null, string currency = null,
			string payload = null, string evdemexId = null, bool jailbreak = false) : base(saveId, productId, iapId, receipt, price, currency, payload, evdemexId, jailbreak)
		{
			IDFV = idfv;
			IDFA = idfa;
		}
	}

	public class GooglePlayValidateIapInfo : BaseValidateIapInfo
	{
		/// <summary>
		/// Same fixed-name pattern as the other stores: always "google", and the setter ignores its
		/// value.
		/// </summary>
		[YuzuOptional("service")]
		public override string ServiceName { get => "google"; [Obsolete("Yuzu Only")] set { } }

		[YuzuMember("androidId")]
		public string AndroidId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("gaid")]
		public string GAID { get; [Obsolete("Yuzu Only")] set; }

		[Obsolete("Yuzu Only")]
		public GooglePlayValidateIapInfo() { }

		/// <summary>
		/// The raw receipt and its signature are wrapped into a GoogleReceipt with data and
		/// signature fields before reaching the base constructor, so Receipt serializes as a nested
		/// object; receipt.ToString() runs first, so a null receipt throws before any field is set.
		/// </summary>
		public GooglePlayValidateIapInfo(string saveId, string productId, string iapId, object receipt, string receiptSignature, string androidId = null, string gaid = null,
			string price = null, string currency = null, string payload = null, string evdemexId = null, bool jailbreak = false) :
			base(saveId, productId, iapId, new GoogleReceipt(receipt.ToString(), receiptSignature), price, currency, payload, evdemexId, jailbreak)
		{
			AndroidId = androidId;
			GAID = gaid;
		}

		/// <summary>
		/// Private nested type, used only as the Receipt object of Google Play requests; the
		/// serializer reads its Yuzu members.
		/// </summary>
		private class GoogleReceipt
		{
			[YuzuMember("data")]
			public string Data { get; [Obsolete("Yuzu Only")] set; }

			[YuzuMember("signature")]
			public string Signature { get; [Obsolete("Yuzu Only")] set; }

			[Obsolete("Yuzu Only")]
			public GoogleReceipt() { }

			public GoogleReceipt(string data, string signature)
			{
				Data = data;
				Signature = signature;
			}
		}
	}

	public class AmazonValidateIapInfo : BaseValidateIapInfo
	{
		[YuzuOptional("service")]
		public override string ServiceName { get => "amazon"; [Obsolete("Yuzu Only")] set { } }

		[YuzuMember("androidId")]
		public string AndroidId { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Amazon sends its advertising id under "aaid", where the Google Play and Samsung infos
		/// send "gaid".
		/// </summary>
		[YuzuMember("aaid")]
		public string AAID { get; [Obsolete("Yuzu Only")] set; }

		[Obsolete("Yuzu Only")]
		public AmazonValidateIapInfo() { }

		public AmazonValidateIapInfo(string saveId, string productId, string iapId, object receipt, string androidId = null, string aaid = null,
			string price = null, string currency = null, string payload = null, string evdemexId = null, bool jailbreak = false) :
			base(saveId, productId, iapId, receipt, price, currency, payload, evdemexId, jailbreak)
		{
			AndroidId = androidId;
			AAID = aaid;
		}
	}

	public class SamsungValidateIapInfo : BaseValidateIapInfo
	{
		[YuzuOptional("service")]
		public override string ServiceName { get => "samsung"; [Obsolete("Yuzu Only")] set { } }

		[YuzuMember("androidId")]
		public string AndroidId { get; [Obsolete("Yuzu Only")] set; }

		[YuzuMember("gaid")]
		public string GAID { get; [Obsolete("Yuzu Only")] set; }

		[Obsolete("Yuzu Only")]
		public SamsungValidateIapInfo() { }

		public SamsungValidateIapInfo(string saveId, string productId, string iapId, object receipt, string androidId = null, string gaid = null,
			string price = null, string currency = null, string payload = null, string evdemexId = null, bool jailbreak = false) :
			base(saveId, productId, iapId, receipt, price, currency, payload, evdemexId, jailbreak)
		{
			AndroidId = androidId;
			GAID = gaid;
		}
	}
}
