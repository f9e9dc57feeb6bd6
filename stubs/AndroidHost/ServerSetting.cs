// Stand-in for the Android host: points the game's server setting (ServerConfig.ServerUrl) at the server stand-in through the settings override the game layers on top.
using System.IO;
using System.Text.Json.Nodes;

namespace AndroidHost
{
	public static class ServerSetting
	{
		/// <summary>
		/// Writes Master/CloudSettings.Override.json beside Master/CloudSettings.json in the bundle
		/// folder: the same ServerConfig with the server's url. Returns the written file.
		/// </summary>
		public static string PointAt(string bundleFolder, string serverUrl)
		{
			var master = Path.Combine(bundleFolder, "Master");
			var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(master, "CloudSettings.json")));
			settings["ServerConfig"]["ServerUrl"] = serverUrl;
			var path = Path.Combine(master, "CloudSettings.Override.json");
			File.WriteAllText(path, new JsonObject { ["ServerConfig"] = settings["ServerConfig"].DeepClone() }.ToJsonString());
			return path;
		}
	}
}
