/*
 * Sends a save to the server as a "SaveGame" request; SaveInfo is the ready-made body, carrying
 * save id, version, revision, cheat info and data.
 */
using System;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests
{
	public class SaveGameAction<T> : ServerRequestAction
		where T : ISaveInfo
	{
		public override string UniversalId { get; }

		public SaveGameAction(T saveInfo)
			: base(Utils.JsonSerializer.ToString(saveInfo), "SaveGame", PermissionLevel.Prod)
		{
			// Computed once: the base id plus ":" and the save id, so "s1" gives "B:s1".
			UniversalId = base.UniversalId + ":" + saveInfo.SaveId;
		}

		/// <summary>
		/// Being static inside a generic class, one handler instance exists per closed type T.
		/// </summary>
		public static readonly ServerResponseHandler<SaveGameResult> DefaultHandler = new ServerResponseHandler<SaveGameResult>();
	}

	public class SaveInfo : ISaveInfo
	{
		[YuzuMember("saveId")]
		public string SaveId { get; [Obsolete("Yuzu only")] set; }

		[YuzuRequired("ver")]
		public int Version { get; [Obsolete("Yuzu only")] set; }

		[YuzuRequired("fver")]
		public int Revision { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("cinfo")]
		public string CheatInfo { get; [Obsolete("Yuzu only")] set; }

		[YuzuMember("data")]
		public string Data { get; [Obsolete("Yuzu only")] set; }

		[Obsolete("Yuzu only")]
		public SaveInfo() { }

		public SaveInfo(string saveId, int version, int revision, string cheatInfo, string data)
		{
			SaveId = saveId;
			Version = version;
			Revision = revision;
			CheatInfo = cheatInfo;
			Data = data;
		}
	}
}
