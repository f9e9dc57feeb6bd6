// Stand-in for the Android host: reads where the game's server setting (ServerConfig.ServerUrl in Master/CloudSettings.json of the Data bundle) points, so the server stand-in is started there.
using System;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json.Nodes;

namespace AndroidHost
{
	public static class ServerSetting
	{
		/// <summary>The port of ServerConfig.ServerUrl in the Data bundle that the resource assembly carries.</summary>
		public static int Port()
		{
			using var pack = Assembly.Load("Assets.Android").GetManifestResourceStream("Assets.Android.Data.Android");
			using var bundle = new ZipArchive(pack);
			using var settings = bundle.GetEntry("Master/CloudSettings.json").Open();
			return new Uri((string)JsonNode.Parse(settings)["ServerConfig"]["ServerUrl"]).Port;
		}
	}
}
