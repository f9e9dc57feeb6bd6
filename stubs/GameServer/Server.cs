// Stand-in for the game's server that the Solvelix client (042) posts to: keeps saves, ids, devices and contests in a file, and serves the DLC bundles' files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Answers POST http://127.0.0.1:port/&lt;Action&gt; with {"result": ...}, or a non-2xx status with
	/// {"error": {"code": ...}}, and GET http://127.0.0.1:port/bundles/&lt;path&gt; with the file of the
	/// folder `bundles` beside the program. Purchases are never validated.
	/// </summary>
	public partial class Server : IDisposable
	{
		private class Save
		{
			public string Id;
			public int Ver;
			public int FVer;
			public string Data;
			public string CheatInfo;
			public long CreatedAt;
			public long UpdatedAt;
			public string Token = Guid.NewGuid().ToString("N");
			public Dictionary<string, string> Boxes = new Dictionary<string, string>();
			public HashSet<string> Devices = new HashSet<string>();
		}

		/// <summary>What the saves file holds; a login is (idType, id, save id).</summary>
		private class Stored
		{
			public List<Save> Saves;
			public List<string[]> Logins;
			public List<Contest> Contests;
		}

		private static readonly JsonSerializerOptions StoredForm = new JsonSerializerOptions { IncludeFields = true };

		private class ServerException : Exception
		{
			public readonly HttpStatusCode Status;
			public readonly JsonNode Payload;
			public ServerException(HttpStatusCode status, string code, JsonNode payload = null) : base(code) { Status = status; Payload = payload; }
		}

		private readonly HttpListener listener = new HttpListener();
		private readonly object sync = new object();
		private readonly Dictionary<string, Save> saves = new Dictionary<string, Save>();
		// (idType, id) -> save id.
		private readonly Dictionary<(string, string), string> logins = new Dictionary<(string, string), string>();

		private readonly string savesPath;

		public int Port { get; }
		public string Url => $"http://127.0.0.1:{Port}/";

		/// <summary>The saves file by default: in the user's data folder, so a new user starts with an empty server.</summary>
		public static string DefaultSavesPath =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "GameServer", "Saves.json");

		/// <summary>Starts listening on 127.0.0.1 with the saves of <paramref name="savesPath"/>; port 0 takes a free one.</summary>
		public Server(int port = 0, string savesPath = null)
		{
			this.savesPath = savesPath ?? DefaultSavesPath;
			if (File.Exists(this.savesPath)) {
				var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(this.savesPath), StoredForm);
				foreach (var save in stored.Saves)
					saves[save.Id] = save;
				foreach (var login in stored.Logins)
					logins[(login[0], login[1])] = login[2];
				foreach (var contest in stored.Contests ?? new List<Contest>())
					contests[contest.Id] = contest;
			}
			Port = port != 0 ? port : FreePort();
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Loop);
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose() => listener.Close();

		private async Task Loop()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var action = context.Request.Url.AbsolutePath.Trim('/');
			if (action.StartsWith("bundles/")) {
				AnswerFile(context, Path.Combine(AppContext.BaseDirectory, action));
				return;
			}
			var status = HttpStatusCode.OK;
			JsonNode reply;
			try {
				string text;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
					text = reader.ReadToEnd();
				}
				JsonObject body;
				try {
					body = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text).AsObject();
				} catch (Exception) {
					throw new ServerException(HttpStatusCode.BadRequest, "BadRequest");
				}
				lock (sync) {
					reply = action == "GeoIp"
						? new JsonObject { ["ip"] = context.Request.RemoteEndPoint.Address.ToString() }
						: new JsonObject { ["result"] = Handle(action, body) };
					Keep();
				}
			} catch (ServerException e) {
				status = e.Status;
				var error = new JsonObject { ["code"] = e.Message };
				if (e.Payload != null)
					error["payload"] = e.Payload;
				reply = new JsonObject { ["error"] = error };
			}
			var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
			context.Response.StatusCode = (int)status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>The raw bytes of a file (only its length for HEAD), or 404.</summary>
		private static void AnswerFile(HttpListenerContext context, string path)
		{
			if (File.Exists(path)) {
				var bytes = File.ReadAllBytes(path);
				context.Response.ContentType = "application/octet-stream";
				context.Response.ContentLength64 = bytes.Length;
				if (context.Request.HttpMethod != "HEAD")
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			} else {
				context.Response.StatusCode = (int)HttpStatusCode.NotFound;
			}
			context.Response.Close();
		}

		/// <summary>Writes the saves, logins and contests to the saves file (a new file moved over the old one).</summary>
		private void Keep()
		{
			var stored = new Stored { Saves = saves.Values.ToList(), Logins = logins.Select(l => new[] { l.Key.Item1, l.Key.Item2, l.Value }).ToList(), Contests = contests.Values.ToList() };
			Directory.CreateDirectory(Path.GetDirectoryName(savesPath));
			File.WriteAllText(savesPath + ".tmp", JsonSerializer.Serialize(stored, StoredForm));
			File.Move(savesPath + ".tmp", savesPath, true);
		}

		private JsonNode Handle(string action, JsonObject body)
		{
			switch (action) {
				case "SaveGame": {
					var id = (string)body["saveId"] ?? Guid.NewGuid().ToString("N");
					var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					if (!saves.TryGetValue(id, out var save)) {
						saves[id] = save = new Save { Id = id, CreatedAt = now };
					}
					save.Ver = (int?)body["ver"] ?? throw new ServerException(HttpStatusCode.BadRequest, "BadRequest");
					save.FVer = (int?)body["fver"] ?? throw new ServerException(HttpStatusCode.BadRequest, "BadRequest");
					save.Data = (string)body["data"];
					save.CheatInfo = (string)body["cinfo"];
					save.UpdatedAt = now;
					return new JsonObject { ["saveId"] = id, ["ver"] = save.Ver, ["token"] = save.Token, ["updAt"] = now };
				}
				case "FetchSave":
					Find((string)body["saveId"]);
					return new JsonObject { ["data"] = Find((string)body["fetchSaveId"]).Data };
				case "FindSaves": {
					var devices = Strings(body["deviceIds"]);
					var ids = (body["ids"] as JsonArray ?? new JsonArray()).Select(i => ((string)i["idType"], (string)i["id"])).ToList();
					var found = saves.Values.Where(s => s.Id == (string)body["saveId"] || s.Devices.Overlaps(devices)
						|| ids.Any(i => logins.TryGetValue(i, out var owner) && owner == s.Id));
					return new JsonArray(found.Select(s => (JsonNode)new JsonObject {
						["saveId"] = s.Id, ["ver"] = s.Ver, ["fver"] = s.FVer, ["token"] = s.Token,
						["updAt"] = s.UpdatedAt, ["crtAt"] = s.CreatedAt,
						["boxes"] = new JsonObject(s.Boxes.Select(b => KeyValuePair.Create(b.Key, (JsonNode)b.Value))),
					}).ToArray());
				}
				case "RegisterDevice": {
					var device = (string)body["deviceId"];
					Find((string)body["saveId"]).Devices.Add(device);
					return new JsonObject { ["deviceId"] = device };
				}
				case "RegisterAuth": {
					var save = Find((string)body["saveId"]);
					var login = ((string)body["idType"], (string)body["id"]);
					var item = new JsonObject { ["idType"] = login.Item1, ["id"] = login.Item2 };
					// An id held by another save is moved only when that save is named to be replaced.
					if (logins.TryGetValue(login, out var owner) && owner != save.Id && owner != (string)body["replaceSaveId"]) {
						return new JsonObject { ["conflict"] = item };
					}
					logins[login] = save.Id;
					return new JsonObject { ["registered"] = item };
				}
				case "FetchFriends": {
					var wanted = (body["ids"] as JsonArray ?? new JsonArray()).SelectMany(i => i.AsObject().Select(kv => (kv.Key, (string)kv.Value)));
					var friends = wanted.Where(logins.ContainsKey).GroupBy(i => logins[i]).Where(g => g.Key != (string)body["saveId"]);
					// No profile info is kept, so "info" is never sent.
					return new JsonArray(friends.Select(g => (JsonNode)new JsonObject {
						["saveId"] = g.Key,
						["ids"] = new JsonArray(g.Select(i => (JsonNode)new JsonObject { [i.Item1] = i.Item2 }).ToArray()),
					}).ToArray());
				}
				case "DeleteBoxes": {
					var save = Find((string)body["saveId"]);
					foreach (var box in Strings(body["boxesIds"])) {
						save.Boxes.Remove(box);
					}
					return new JsonObject();
				}
				case "ResetSave": {
					var save = Find((string)body["saveId"]);
					save.Data = null;
					save.Boxes.Clear();
					return new JsonObject();
				}
				case "EraseGameData": {
					var save = Find((string)body["saveId"]);
					saves.Remove(save.Id);
					foreach (var login in logins.Where(l => l.Value == save.Id).Select(l => l.Key).ToList()) {
						logins.Remove(login);
					}
					return new JsonObject();
				}
				case "ResyncToken":
					return new JsonObject { ["token"] = Find((string)body["saveId"]).Token };
				case "ValidateIap":
					return new JsonObject { ["valid"] = false, ["message"] = "Purchases are not validated by the stand-in server" };
				default:
					return HandleContest(action, body) ?? throw new ServerException(HttpStatusCode.NotFound, "UnknownAction");
			}
		}

		private Save Find(string saveId) =>
			saveId != null && saves.TryGetValue(saveId, out var save) ? save : throw new ServerException(HttpStatusCode.NotFound, "SaveNotFound");

		private static HashSet<string> Strings(JsonNode node) =>
			new HashSet<string>((node as JsonArray ?? new JsonArray()).Select(n => (string)n));
	}
}
