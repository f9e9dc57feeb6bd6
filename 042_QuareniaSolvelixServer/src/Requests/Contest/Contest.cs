/*
 * Request and response shapes for the server's contest calls, mapped by Yuzu to short lowercase
 * JSON keys. Each action serializes its info object with Utils.JsonSerializer as the request body,
 * names the server method and signs at the Prod permission level. Its constructor then extends the
 * base universal id with the save and contest ids, so requests for different saves or contests get
 * different ids. The action's static DefaultHandler reads the response as the matching result
 * type. Times go over the wire as Unix seconds and are converted whenever their DateTime or
 * DateTimeOffset members are read or set.
 */
using System;
using System.Collections.Generic;
using Yuzu;

namespace Quarenia.Solvelix.Server.Requests.Contest
{
	/// <summary>
	/// Times go over the wire as Unix seconds; the DateTime members convert on each access.
	/// </summary>
	public class ContestScoreRecord
	{
		[YuzuMember("begin")]
		public long UnixBeginTime { get; set; }

		[YuzuMember("end")]
		public long UnixEndTime { get; set; }

		[YuzuMember("count")]
		public int Count { get; set; }

		[YuzuMember("score")]
		public int Score { get; set; }

		[YuzuMember("moves")]
		public int Moves { get; set; }

		/// <summary>
		/// The getter returns a UTC DateTime. The setter goes through new DateTimeOffset(value),
		/// which reads a Local or Unspecified DateTime as local time, so pass UTC values.
		/// Sub-second parts are dropped: 12.9 seconds past a minute is stored as 12.
		/// </summary>
		public DateTime BeginTime { get => DateTimeOffset.FromUnixTimeSeconds(UnixBeginTime).UtcDateTime; set => UnixBeginTime = new DateTimeOffset(value).ToUnixTimeSeconds(); }

		public DateTime EndTime { get => DateTimeOffset.FromUnixTimeSeconds(UnixEndTime).UtcDateTime; set => UnixEndTime = new DateTimeOffset(value).ToUnixTimeSeconds(); }
	}

	public class ContestPlayerInfo
	{
		[YuzuMember("saveId")]
		public string SaveId { get; set; }

		[YuzuMember("score")]
		public int Score { get; set; }

		[YuzuMember("name")]
		public string PlayerName { get; set; }

		[YuzuMember("level")]
		public int PlayerLevel { get; set; }

		[YuzuMember("avatarId")]
		public string AvatarId { get; set; }
	}

	/// <summary>
	/// Fields every contest request carries: the player's save, the contest and the client's UTC
	/// time.
	/// </summary>
	public abstract class ContestRequestInfo
	{
		/// <summary>
		/// Marked required, unlike the optional members, so Yuzu expects both ids to be present.
		/// </summary>
		[YuzuRequired("saveId")]
		public string SaveId { get; set; }

		[YuzuRequired("contestId")]
		public string ContestId { get; set; }

		[YuzuMember("localTime")]
		public long UnixLocalTime { get; set; }

		/// <summary>
		/// Converts the same way as ContestScoreRecord's times: reads give UTC, writes drop
		/// fractions of a second.
		/// </summary>
		public DateTime LocalTime { get => DateTimeOffset.FromUnixTimeSeconds(UnixLocalTime).UtcDateTime; set => UnixLocalTime = new DateTimeOffset(value).ToUnixTimeSeconds(); }
	}

	public class RegisterContestPlayerInfo : ContestRequestInfo
	{
		[YuzuMember("score")]
		public int Score { get; set; }

		[YuzuMember("teamId")]
		public string TeamId { get; set; }

		[YuzuMember("avatarId")]
		public string AvatarId { get; set; }

		[YuzuMember("lang")]
		public string PlayerLanguage { get; set; }

		[YuzuMember("level")]
		public int PlayerLevel { get; set; }

		[YuzuMember("name")]
		public string PlayerName { get; set; }
	}

	public class RegisterContestPlayerResult
	{
		[YuzuMember("teamId")]
		public string TeamId { get; set; }

		[YuzuMember("score")]
		public int Score { get; set; }
	}

	/// <summary>
	/// A refused registration may name the team the player already belongs to.
	/// </summary>
	public class RegisterContestPlayerError : ServerErrorWithCustomPayload<RegisterContestPlayerResult>
	{
	}

	public class RegisterContestPlayerAction : ServerRequestActionWithCustomError<RegisterContestPlayerError>
	{
		public override string UniversalId { get; }

		public RegisterContestPlayerAction(RegisterContestPlayerInfo info) : base(Utils.JsonSerializer.ToString(info), "RegisterContestPlayer", PermissionLevel.Prod)
		{
			// The result is the base id followed by ":saveId,contestId". With SaveId "s1" and
			// ContestId "c7" it ends in ":s1,c7". A null id adds nothing, because C# concatenates
			// null as an empty string.
			UniversalId = base.UniversalId + ":" + info.SaveId + "," + info.ContestId;
		}

		public static ServerResponseHandler<RegisterContestPlayerResult> DefaultHandler { get; } = new ServerResponseHandler<RegisterContestPlayerResult>();
	}

	public class SendContestScoreInfo : ContestRequestInfo
	{
		[YuzuMember("delta")]
		public int Delta { get; set; }

		[YuzuMember("scores")]
		public List<ContestScoreRecord> Scores { get; set; }

		[YuzuMember("teamId")]
		public string TeamId { get; set; }

		[YuzuMember("avatarId")]
		public string AvatarId { get; set; }

		[YuzuMember("level")]
		public int PlayerLevel { get; set; }

		[YuzuMember("name")]
		public string PlayerName { get; set; }
	}

	/// <summary>
	/// The payload tells why a score was refused and, when it was sent too often, the score the
	/// server holds.
	/// </summary>
	public class SendContestScoreError : ServerErrorWithCustomPayload<SendContestScoreError.Info>
	{
		public enum Status
		{
			NoPlayer,
			UpdatedTooManyTimes,
		}

		public class Info
		{
			[YuzuMember("status")]
			public Status Status { get; set; }

			[YuzuMember("score")]
			public int Score { get; set; }
		}
	}

	public class SendContestScoreAction : ServerRequestActionWithCustomError<SendContestScoreError>
	{
		public override string UniversalId { get; }

		public SendContestScoreAction(SendContestScoreInfo info) : base(Utils.JsonSerializer.ToString(info), "SendContestScore", PermissionLevel.Prod)
		{
			// Built the same way as the register id, so sending a score and registering for the
			// same save and contest differ only in the base part.
			UniversalId = base.UniversalId + ":" + info.SaveId + "," + info.ContestId;
		}

		/// <summary>
		/// Reads the response as a plain object, since no typed result is declared for a successful
		/// send.
		/// </summary>
		public static ServerResponseHandler<object> DefaultHandler { get; } = new ServerResponseHandler<object>();
	}

	public class FetchContestTeamInfo : ContestRequestInfo
	{
		[YuzuMember("teamId")]
		public string TeamId { get; set; }
	}

	public class FetchContestTeamResult
	{
		[YuzuMember("score")]
		public int Score { get; set; }

		/// <summary>
		/// If a response has no "opponents" key, this empty list stays in place, so callers can
		/// enumerate without a null check.
		/// </summary>
		[YuzuMember("opponents")]
		public List<ContestPlayerInfo> Opponents { get; set; } = new List<ContestPlayerInfo>();
	}

	public class FetchContestTeamAction : ServerRequestAction
	{
		public override string UniversalId { get; }

		public FetchContestTeamAction(FetchContestTeamInfo info) : base(Utils.JsonSerializer.ToString(info), "FetchContestTeam", PermissionLevel.Prod)
		{
			// The team id comes last, so fetches for different teams under the same save and
			// contest get different ids.
			UniversalId = base.UniversalId + ":" + info.SaveId + "," + info.ContestId + "," + info.TeamId;
		}

		public static ServerResponseHandler<FetchContestTeamResult> DefaultHandler { get; } = new ServerResponseHandler<FetchContestTeamResult>();
	}

	/// <summary>
	/// Start and end are Unix seconds; the blind and close spans are seconds.
	/// </summary>
	public class ContestConfig
	{
		[YuzuMember("start")]
		public long UnixStartTime { get; set; }

		[YuzuMember("end")]
		public long UnixEndTime { get; set; }

		[YuzuMember("blind")]
		public long BlindSeconds { get; set; }

		[YuzuMember("close")]
		public long CloseSeconds { get; set; }

		/// <summary>
		/// These getters convert on each read and give offsets of zero.
		/// </summary>
		public DateTimeOffset StartTime => DateTimeOffset.FromUnixTimeSeconds(UnixStartTime);
		public DateTimeOffset EndTime => DateTimeOffset.FromUnixTimeSeconds(UnixEndTime);
		/// <summary>
		/// A value of 3600 gives a one-hour TimeSpan.
		/// </summary>
		public TimeSpan BlindTimespan => TimeSpan.FromSeconds(BlindSeconds);
		public TimeSpan CloseTimespan => TimeSpan.FromSeconds(CloseSeconds);
	}

	public class GetContestsConfigResult
	{
		[YuzuMember("contests")]
		public Dictionary<string, ContestConfig> Contests { get; set; } = new Dictionary<string, ContestConfig>();
	}

	public class GetContestsConfigAction : ServerRequestAction
	{
		public override string UniversalId { get; }

		/// <summary>
		/// The body is a two-key dictionary built inline, serialized as {"saveId": ...,
		/// "contestType": ...}, instead of an info class.
		/// </summary>
		public GetContestsConfigAction(string saveId, string contestType) : base(Utils.JsonSerializer.ToString(new Dictionary<string, string> { ["saveId"] = saveId, ["contestType"] = contestType }), "GetContestsConfig", PermissionLevel.Prod)
		{
			// The contest type takes the place of the contest id used by the other actions.
			UniversalId = base.UniversalId + ":" + saveId + "," + contestType;
		}

		public static ServerResponseHandler<GetContestsConfigResult> DefaultHandler { get; } = new ServerResponseHandler<GetContestsConfigResult>();
	}
}
