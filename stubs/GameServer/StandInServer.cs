// Stand-in for the game's server (not available here): a plain HTTP server on this machine that answers
// each API call with the reply document its data files hold for that call name, {"result": true} when
// they hold none. The data files (data/*.json, one per area of the game, copied to server_data/ beside the
// program, apart from the game's own data/) each map call names to reply documents; the documents of one
// call name are merged. It keeps no game rules; it stamps each reply with its clock ("time", Unix seconds)
// and logs each call with its arguments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer {
	public sealed class StandInServer : IDisposable {
		public static readonly string DefaultDataFolder = Path.Combine(AppContext.BaseDirectory, "server_data");

		readonly HttpListener listener = new HttpListener();
		readonly JObject replies;
		readonly List<KeyValuePair<string, JObject>> calls = new List<KeyValuePair<string, JObject>>();

		/// <summary>The calls received so far, in order: the call name and its arguments.</summary>
		public List<KeyValuePair<string, JObject>> Calls {
			get { lock (calls) { return new List<KeyValuePair<string, JObject>>(calls); } }
		}

		public bool Quiet { get; set; }

		public string Url { get; }

		StandInServer(string url, string dataFolder) {
			Url = url;
			replies = new JObject();
			foreach (string file in Directory.GetFiles(dataFolder ?? DefaultDataFolder, "*.json")) {
				foreach (JProperty call in JObject.Parse(File.ReadAllText(file)).Properties()) {
					if (replies[call.Name] is JObject reply) {
						reply.Merge(call.Value);
					} else {
						replies[call.Name] = call.Value;
					}
				}
			}
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
		}

		/// <summary>Starts a server at the url ("http://127.0.0.1:PORT/"), or returns null when something already answers there.</summary>
		public static StandInServer StartUnlessRunning(string url, string dataFolder = null) {
			try {
				return new StandInServer(url, dataFolder);
			} catch (HttpListenerException) {
				return null;
			}
		}

		/// <summary>Starts a server on a free port of this machine.</summary>
		public static StandInServer StartOnFreePort(string dataFolder = null) {
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return new StandInServer("http://127.0.0.1:" + port + "/", dataFolder);
		}

		/// <summary>A copy of the reply document of a call name, or an empty document.</summary>
		public JObject Reply(string call) {
			lock (replies) {
				return replies[call] is JObject reply ? (JObject)reply.DeepClone() : new JObject();
			}
		}

		/// <summary>Replaces the reply document of a call name.</summary>
		public void SetReply(string call, JObject reply) {
			lock (replies) {
				replies[call] = reply;
			}
		}

		void Serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.Error.WriteLine("[server] " + e.Message);
				}
			}
		}

		void Answer(HttpListenerContext context) {
			string path = context.Request.Url.AbsolutePath;
			string call = path.StartsWith("/api/") ? path.Substring(5) : path.Trim('/');
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd();
			}
			JObject args = ParseArgs(body);
			lock (calls) {
				calls.Add(new KeyValuePair<string, JObject>(call, args));
			}
			if (!Quiet) {
				Console.WriteLine("[server] " + call + " " + args.ToString(Newtonsoft.Json.Formatting.None));
			}
			JObject reply;
			lock (replies) {
				reply = replies[call] is JObject found ? (JObject)found.DeepClone() : new JObject { ["result"] = true };
			}
			if (reply["time"] == null) {
				reply["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None));
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static JObject ParseArgs(string form) {
			var args = new JObject();
			foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				if (key == "args") {
					try {
						foreach (var p in JObject.Parse(value).Properties()) {
							args[p.Name] = p.Value;
						}
					} catch (Newtonsoft.Json.JsonException) {
						args[key] = value;
					}
				} else {
					args[key] = value;
				}
			}
			return args;
		}

		public void Dispose() {
			if (listener.IsListening) {
				listener.Stop();
			}
			listener.Close();
		}
	}
}
