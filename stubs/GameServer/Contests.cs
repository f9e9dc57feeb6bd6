// Stand-in for the game's server: the contests (the game's tournaments) that the Solvelix client (042, Requests/Contest) takes part in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>
		/// A contest type the server runs, from Contests.json beside the program: one contest each
		/// period of Days from First on; registration closes Close seconds before its end, the last
		/// Blind seconds are its summing up; a team holds up to TeamSize players.
		/// </summary>
		private class ContestType
		{
			public DateTimeOffset First;
			public int Days;
			public long Blind;
			public long Close;
			public int TeamSize;
		}

		private class ContestPlayer
		{
			public string SaveId;
			public string TeamId;
			public int Score;
			public string Name;
			public int Level;
			public string AvatarId;
			public string Lang;
		}

		/// <summary>A contest that players have joined, kept in the saves file.</summary>
		private class Contest
		{
			public string Id;
			public long Start;
			public long End;
			public List<ContestPlayer> Players = new List<ContestPlayer>();
		}

		private static readonly Dictionary<string, ContestType> ContestTypes =
			JsonSerializer.Deserialize<Dictionary<string, ContestType>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Contests.json")), new JsonSerializerOptions { IncludeFields = true });

		private readonly Dictionary<string, Contest> contests = new Dictionary<string, Contest>();

		/// <summary>The contest of a type that runs now, or null before its first one; its id names the type and its start day.</summary>
		private static Contest Running(string type, ContestType config)
		{
			var now = DateTimeOffset.UtcNow;
			if (now < config.First)
				return null;
			var period = TimeSpan.FromDays(config.Days);
			var start = config.First + period * Math.Floor((now - config.First) / period);
			return new Contest { Id = $"{type}-{start:yyyyMMdd}", Start = start.ToUnixTimeSeconds(), End = (start + period).ToUnixTimeSeconds() };
		}

		private static ServerException NoPlayer() =>
			new ServerException(HttpStatusCode.NotFound, "NoPlayer", new JsonObject { ["status"] = "NoPlayer" });

		/// <summary>The answer to a contest action, or null when the action is none of them.</summary>
		private JsonNode HandleContest(string action, JsonObject body)
		{
			switch (action) {
				case "GetContestsConfig": {
					Find((string)body["saveId"]);
					var type = (string)body["contestType"] ?? "";
					var running = new JsonObject();
					if (ContestTypes.TryGetValue(type, out var config) && Running(type, config) is Contest contest) {
						running[contest.Id] = new JsonObject { ["start"] = contest.Start, ["end"] = contest.End, ["blind"] = config.Blind, ["close"] = config.Close };
					}
					return new JsonObject { ["contests"] = running };
				}
				case "RegisterContestPlayer": {
					var saveId = Find((string)body["saveId"]).Id;
					var id = (string)body["contestId"];
					var (type, config) = ContestTypes.FirstOrDefault(t => Running(t.Key, t.Value)?.Id == id);
					if (type == null)
						throw new ServerException(HttpStatusCode.NotFound, "ContestNotFound");
					if (!contests.TryGetValue(id, out var contest))
						contests[id] = contest = Running(type, config);
					var player = contest.Players.FirstOrDefault(p => p.SaveId == saveId);
					if (player == null) {
						if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() > contest.End - config.Close)
							throw new ServerException(HttpStatusCode.Forbidden, "RegistrationClosed");
						// The team asked for if it has room, else the first team with room, else a new one.
						var teams = contest.Players.GroupBy(p => p.TeamId).ToList();
						var open = teams.Where(t => t.Count() < config.TeamSize).Select(t => t.Key).ToList();
						var team = open.Contains((string)body["teamId"]) ? (string)body["teamId"] : open.FirstOrDefault() ?? $"{id}-{teams.Count + 1}";
						contest.Players.Add(player = new ContestPlayer { SaveId = saveId, TeamId = team, Score = (int?)body["score"] ?? 0 });
					}
					player.Name = (string)body["name"];
					player.Level = (int?)body["level"] ?? 0;
					player.AvatarId = (string)body["avatarId"];
					player.Lang = (string)body["lang"];
					return new JsonObject { ["teamId"] = player.TeamId, ["score"] = player.Score };
				}
				case "SendContestScore": {
					var player = Player(body) ?? throw NoPlayer();
					// The client leaves out members at their defaults, a delta of 0 among them.
					player.Score += (int?)body["delta"] ?? 0;
					player.Name = (string)body["name"];
					player.Level = (int?)body["level"] ?? 0;
					player.AvatarId = (string)body["avatarId"];
					return new JsonObject();
				}
				case "FetchContestTeam": {
					var player = Player(body) ?? throw NoPlayer();
					var opponents = contests[(string)body["contestId"]].Players.Where(p => p.TeamId == player.TeamId && p != player);
					return new JsonObject {
						["score"] = player.Score,
						["opponents"] = new JsonArray(opponents.Select(p => (JsonNode)new JsonObject {
							["saveId"] = p.SaveId, ["score"] = p.Score, ["name"] = p.Name, ["level"] = p.Level, ["avatarId"] = p.AvatarId,
						}).ToArray()),
					};
				}
				default:
					return null;
			}
		}

		/// <summary>The player of the request's save in the request's contest, or null when not registered in it.</summary>
		private ContestPlayer Player(JsonObject body)
		{
			var saveId = Find((string)body["saveId"]).Id;
			return contests.TryGetValue((string)body["contestId"] ?? "", out var contest) ? contest.Players.FirstOrDefault(p => p.SaveId == saveId) : null;
		}
	}
}
