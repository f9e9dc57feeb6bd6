/*
 * Exercises request actions directly against a local GameServer.Server that keeps its saves in a
 * temp file named with a new Guid for each process. Send performs an action with a Context that
 * ignores progress and sizes, requires no error, and parses the raw bytes with the given handler.
 * The tests take a save through device and auth registration, lookup, fetch and a refused
 * purchase, and share a contest team between two saves. They also turn an error body into
 * StandartServerError, reject malformed responses with YuzuException, and check how AuthManager
 * signs requests and checks response tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quarenia.Network;
using Quarenia.Solvelix.Server;
using Quarenia.Solvelix.Server.Requests;
using Quarenia.Solvelix.Server.Requests.Contest;
using Quarenia.Solvelix.Server.Requests.Iap;
using Xunit;
using Yuzu;

public class SolvelixServerTests
{
	/// <summary>
	/// Gives each request a fresh cancellation source and drops its progress and size reports.
	/// </summary>
	private class Context : IRequestActionContext
	{
		public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
		public float Progress { set { } }
		public long AvailableSize { set { } }
		public long TotalSize { set { } }
	}

	private static readonly GameServer.Server Server = new GameServer.Server(0, Path.Combine(Path.GetTempPath(), $"game-server-{Guid.NewGuid():N}.json"));
	/// <summary>
	/// A single active HMAC config using sha256 and hex tokens, shared by the client setup and the
	/// AuthManager test.
	/// </summary>
	private static readonly Dictionary<int, AuthConfig> Configs = new Dictionary<int, AuthConfig> {
		[10] = new AuthConfig { Active = true, PermissionLevel = PermissionLevel.Prod, Type = AlgorithmType.HMAC, Algorithm = "sha256", Encoding = TokenEncoding.Hex, Secret = "secret" },
	};

	static SolvelixServerTests()
	{
		// The setting that points the client at the stand-in server.
		SolvelixServer.Initialize(new ServerConfig { ServerUrl = Server.Url, AuthHeaderName = "X-Auth", GameTokenHeaderName = "X-Game-Token", AuthConfigs = Configs });
	}

	/// <summary>
	/// Fails the test on any request error, so callers only ever see parsed values.
	/// </summary>
	private static async Task<T> Send<T>(IRequestAction action, IResponseHandler<T> handler)
	{
		var (raw, error) = await action.PerformRequest(new Context());
		Assert.Null(error);
		return handler.HandleResponse(raw).value;
	}

	[Fact]
	public async Task SavedGameIsRegisteredFoundAndFetchedBack()
	{
		// A null save id asks the server for a new save, and the new id is expected in the result.
		var saved = await Send(new SaveGameAction<SaveInfo>(new SaveInfo(null, 1, 7, "", "state")), SaveGameAction<SaveInfo>.DefaultHandler);
		Assert.NotNull(saved.SaveId);
		Assert.Equal("d1", (await Send(new RegisterDeviceAction(saved.SaveId, "d1"), RegisterDeviceAction.DefaultHandler)).DeviceId);
		var auth = await Send(new RegisterAuthAction(new AuthRegistrationInfo { SaveId = saved.SaveId, IdType = "fb", Id = "u1" }), RegisterAuthAction.DefaultHandler);
		Assert.Equal("u1", auth.Registered.Id);
		Assert.Null(auth.Conflict);
		// The save is found by the device id registered above, and it carries revision 7, the
		// revision it was saved with.
		var found = await Send(new FindSavesAction(new FindSavesInfo(null, new[] { "d1" }, new FindSavesInfo.IdInfo[0])), FindSavesAction.DefaultHandler);
		Assert.Equal(7, Assert.Single(found).Revision);
		// Fetching returns the saved "state" string unchanged.
		Assert.Equal("state", (await Send(new FetchSaveAction(saved.SaveId, saved.SaveId), FetchSaveAction.DefaultHandler)).Data);
		var iap = await Send(new ValidateIapAction(new GooglePlayValidateIapInfo(saved.SaveId, "prod", "iap", "receipt", "signature")), ValidateIapAction.DefaultHandler);
		// The request succeeds, but the server judges this receipt invalid.
		Assert.False(iap.IsValid);
	}

	[Fact]
	public async Task ContestPlayersShareATeamAndKeepTheirOwnScores()
	{
		async Task<string> NewSave() => (await Send(new SaveGameAction<SaveInfo>(new SaveInfo(null, 1, 1, "", "state")), SaveGameAction<SaveInfo>.DefaultHandler)).SaveId;
		// Two saves are needed so that one team can hold two players.
		var (ann, bob) = (await NewSave(), await NewSave());
		// The server is expected to offer exactly one Weekly contest, and its key serves as the
		// contest id.
		var contest = Assert.Single((await Send(new GetContestsConfigAction(ann, "Weekly"), GetContestsConfigAction.DefaultHandler)).Contests).Key;
		Task<RegisterContestPlayerResult> Register(string saveId, string name, int score) =>
			Send(new RegisterContestPlayerAction(new RegisterContestPlayerInfo { SaveId = saveId, ContestId = contest, PlayerName = name, Score = score }), RegisterContestPlayerAction.DefaultHandler);
		var team = (await Register(ann, "Ann", 0)).TeamId;
		// The second player registers with score 5 and lands on the first player's team.
		Assert.Equal(team, (await Register(bob, "Bob", 5)).TeamId);
		// Raises Ann's score by 10, from 0 to 10.
		await Send(new SendContestScoreAction(new SendContestScoreInfo { SaveId = ann, ContestId = contest, Delta = 10, PlayerName = "Ann" }), SendContestScoreAction.DefaultHandler);
		// Ann registering again (a new install) finds her team and score.
		var again = await Register(ann, "Ann", 0);
		// Registering again keeps the team and the score of 10 reached through the delta, not the
		// 0 passed in now.
		Assert.Equal((team, 10), (again.TeamId, again.Score));
		var fetched = await Send(new FetchContestTeamAction(new FetchContestTeamInfo { SaveId = bob, ContestId = contest, TeamId = team }), FetchContestTeamAction.DefaultHandler);
		// Bob's own score, 5, comes back as the team's score, and Ann is his only opponent, with
		// 10.
		Assert.Equal(5, fetched.Score);
		Assert.Equal(("Ann", 10), (Assert.Single(fetched.Opponents).PlayerName, fetched.Opponents[0].Score));
		// A save that is in no team of the contest is told so, which makes the game register it again.
		var (_, error) = await new SendContestScoreAction(new SendContestScoreInfo { SaveId = await NewSave(), ContestId = contest, Delta = 1 }).PerformRequest(new Context());
		// The error carries a typed payload whose status is NoPlayer.
		Assert.Equal(SendContestScoreError.Status.NoPlayer, Assert.IsType<StandartServerError<SendContestScoreError>>(error).Error.Payload.Status);
	}

	[Fact]
	public async Task ServerErrorBodyBecomesStandartServerError()
	{
		// An unknown save id gives no raw body and an error whose code is SaveNotFound.
		var (raw, error) = await new FetchSaveAction("nobody", "nobody").PerformRequest(new Context());
		Assert.Null(raw);
		Assert.Equal("SaveNotFound", Assert.IsType<StandartServerError<ServerError>>(error).Error.Code);
	}

	[Fact]
	public void BadResponsesFailToParse()
	{
		// A result missing its required member, and a body that is no JSON.
		Assert.Throws<YuzuException>(() => RegisterDeviceAction.DefaultHandler.HandleResponse(Encoding.UTF8.GetBytes("{\"result\":{}}")));
		Assert.Throws<YuzuException>(() => FetchSaveAction.DefaultHandler.HandleResponse(Encoding.UTF8.GetBytes("<html>")));
	}

	[Fact]
	public async Task RequestsAreSignedOnlyWithAnActiveConfigAndResponseTokensAreChecked()
	{
		// Built from the same configs and header names that the client uses.
		var auth = new AuthManager(Configs, "X-Auth", "X-Game-Token");
		var content = new StringContent("{}");
		// ProcessRequest signs the content and writes the token into the X-Auth header.
		Assert.True(await auth.ProcessRequest(content, PermissionLevel.Prod));
		var token = content.Headers.GetValues("X-Auth").Single();
		Assert.StartsWith("00A", token);
		var response = new HttpResponseMessage { Content = new StringContent("{}") };
		// Echoing the request's token over the same body passes the check. After the body is
		// changed, the same token fails, so the token depends on the content.
		response.Headers.Add("X-Auth", token);
		Assert.True(await auth.ProcessResponse(response));
		response.Content = new StringContent("{\"changed\":1}");
		Assert.False(await auth.ProcessResponse(response));
		// A config not marked active cannot sign, so ProcessRequest returns false.
		var inactive = new AuthManager(new Dictionary<int, AuthConfig> { [1] = new AuthConfig { PermissionLevel = PermissionLevel.Prod } }, "X-Auth", "X-Game-Token");
		Assert.False(await inactive.ProcessRequest(new StringContent("{}"), PermissionLevel.Prod));
	}
}
