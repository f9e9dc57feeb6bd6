/*
 * Search criteria for finding saves, serialized as the FindSaves body; AuthManager also builds one
 * for resync requests. Setters are marked for Yuzu only, so code fills instances through the
 * constructors, which copy the device and id sequences into new lists.
 */
using Yuzu;
using Yuzu.Json;
using System;
using System.Collections.Generic;

namespace Quarenia.Solvelix.Server.Requests
{
	public class FindSavesInfo
	{
		/// <summary>
		/// One identity to search by: its type, its id and an optional auth token.
		/// </summary>
		public class IdInfo
		{
			private string idType;
			[YuzuRequired("idType")]
			public string IdType
			{
				get
				{
					return idType;
				}
				[Obsolete("Yuzu only")]
				set
				{
					idType = value;
				}
			}

			private string id;
			[YuzuRequired("id")]
			public string Id
			{
				get
				{
					return id;
				}
				[Obsolete("Yuzu only")]
				set
				{
					id = value;
				}
			}

			private string authToken;
			[YuzuMember("authToken")]
			public string AuthToken
			{
				get
				{
					return authToken;
				}
				[Obsolete("Yuzu only")]
				set
				{
					authToken = value;
				}
			}
			
			/// <summary>
			/// Parameterless constructor used by Yuzu before it sets the properties.
			/// </summary>
			[Obsolete("Yuzu only")]
			public IdInfo()
			{
			}

			public IdInfo(string idType, string id, string authToken)
			{
				IdType = idType;
				Id = id;
				AuthToken = authToken;
			}
		}

		private string saveId;
		[YuzuMember("saveId")]
		public string SaveId
		{
			get
			{
				return saveId;
			}
			[Obsolete("Yuzu only")]
			set
			{
				saveId = value;
			}
		}

		private List<string> deviceIds;
		[YuzuMember("deviceIds")]
		public List<string> DeviceIds
		{
			get
			{
				return deviceIds;
			}
			[Obsolete("Yuzu only")]
			set
			{
				deviceIds = value;
			}
		}

		private List<IdInfo> ids;
		[YuzuMember("ids")]
		public List<IdInfo> Ids 
		{
			get
			{
				return ids;
			}
			[Obsolete("Yuzu only")]
			set
			{
				ids = value;
			}
		}

		[Obsolete("Yuzu only")]
		public FindSavesInfo()
		{
			
		}

		/// <summary>
		/// The List constructor throws on a null sequence, so pass empty sequences, as the resync
		/// path does.
		/// </summary>
		public FindSavesInfo(string saveId, IEnumerable<string> deviceIds, IEnumerable<IdInfo> ids)
		{
			SaveId = saveId;
			DeviceIds = new List<string>(deviceIds);
			Ids = new List<IdInfo>(ids);
		}

	}
}
