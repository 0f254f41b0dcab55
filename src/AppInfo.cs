using System;

/// <summary>
/// Build facts and settings: the client version sent to and compared with the server, the last
/// server revision seen, the asset bundle name prefix, and the game server's address (environment
/// variable GAME_SERVER_URL, else the local server).
/// </summary>
public static class AppInfo {
	public const int ClientVersion = 1;
	public const string DefaultServerUrl = "http://127.0.0.1:8085/";

	private static string synapseServerUrl;

	public static string ServerRevision { get; set; }

	public static string AssetBundlePrefix { get; set; } = string.Empty;

	public static string SynapseServerUrl {
		get {
			if (string.IsNullOrEmpty(synapseServerUrl)) {
				string fromEnvironment = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				return string.IsNullOrEmpty(fromEnvironment) ? DefaultServerUrl : fromEnvironment;
			}
			return synapseServerUrl;
		}
		set { synapseServerUrl = value; }
	}
}
