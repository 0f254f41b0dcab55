// Stand-in for Unity's Time, Application, Debug and PlayerPrefs (engine not available here): a simulated clock
// advanced by EngineLoop.Frame, console logging, and PlayerPrefs kept in a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public sealed class Time {
		internal static double s_time, s_unscaledTime, s_realtime, s_levelLoadTime;
		internal static float s_deltaTime, s_unscaledDeltaTime;
		internal static int s_frameCount;

		public static float time => (float)s_time;

		public static float deltaTime => s_deltaTime;

		public static float unscaledTime => (float)s_unscaledTime;

		public static float unscaledDeltaTime => s_unscaledDeltaTime;

		public static float realtimeSinceStartup => (float)s_realtime;

		public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);

		public static int frameCount => s_frameCount;

		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step) {
			s_frameCount++;
			s_unscaledDeltaTime = step;
			s_deltaTime = step * timeScale;
			s_unscaledTime += step;
			// Real time is advanced by the simulated step, not measured from a wall clock. Unity's
			// realtimeSinceStartup reports actual elapsed time, so slow or fast frames show up
			// there but not here.
			s_realtime += step;
			s_time += s_deltaTime;
		}

		internal static void Reset() {
			s_time = s_unscaledTime = s_realtime = s_levelLoadTime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0f;
			s_frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum LogType {
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Application {
		public delegate void LowMemoryCallback();

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LowMemoryCallback lowMemory;

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath {
			get {
				string path = EngineLoop.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// This is the directory of the running assembly. Unity gives the game's own data folder
		/// (the Assets folder in the editor).
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		/// <summary>
		/// This is always true here. In Unity it is false in edit mode.
		/// </summary>
		public static bool isPlaying => true;

		/// <summary>
		/// Only the value is stored here. The simulated frame length always comes from
		/// EngineLoop.FrameStep, whereas Unity uses this setting to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Quitting here only sets QuitRequested, sends OnApplicationQuit and saves PlayerPrefs.
		/// The process keeps running and any later call returns at once, while Unity ends the
		/// player.
		/// </summary>
		public static void Quit() {
			if (EngineLoop.QuitRequested) {
				return;
			}
			EngineLoop.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) {
			LogCallback handlers = logMessageReceived;
			if (handlers == null) {
				return;
			}
			try {
				handlers(condition, stackTrace, type);
			} catch (Exception e) {
				Console.Error.WriteLine("[Exception] in logMessageReceived: " + e);
			}
		}

		internal static void RaiseLowMemory() => lowMemory?.Invoke();

		internal static void ClearEvents() {
			lowMemory = null;
		}
	}

	public sealed class Debug {
		static void Write(LogType type, string message, string stackTrace, Object context) {
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			string line = prefix + message + (context != null ? " (" + context.name + ")" : "")
				+ (type == LogType.Exception && stackTrace != "" ? "\n" + stackTrace : "");
			if (type == LogType.Log || type == LogType.Warning) {
				Console.Out.WriteLine(line);
			} else {
				Console.Error.WriteLine(line);
			}
			Application.RaiseLog(message, stackTrace, type);
		}

		static string Text(object message) => message?.ToString() ?? "Null";

		public static void Log(object message) => Write(LogType.Log, Text(message), "", null);

		public static void Log(object message, Object context) => Write(LogType.Log, Text(message), "", context);

		public static void LogFormat(string format, params object[] args) =>
			Write(LogType.Log, string.Format(CultureInfo.InvariantCulture, format, args), "", null);

		public static void LogWarning(object message) => Write(LogType.Warning, Text(message), "", null);

		public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message), "", context);

		public static void LogError(object message) => Write(LogType.Error, Text(message), "", null);

		public static void LogError(object message, Object context) => Write(LogType.Error, Text(message), "", context);

		public static void LogException(Exception exception) => LogException(exception, null);

		public static void LogException(Exception exception, Object context) =>
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", context);
	}

	public sealed class PlayerPrefs {
		static readonly object s_lock = new object();
		static Dictionary<string, object> s_values;
		static string s_loadedFrom;
		static bool s_dirty;
		static bool s_hooked;

		/// <summary>
		/// Values live in one JSON file under EngineLoop.PersistentDataPath, split into int, float
		/// and string sections, not in the platform store Unity uses (such as the registry on
		/// Windows). Setting a new data path saves and drops the cache, so the next access reads
		/// the file in the new folder.
		/// </summary>
		static string FilePath => Path.Combine(EngineLoop.PersistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values {
			get {
				if (s_values == null) {
					s_values = new Dictionary<string, object>();
					s_loadedFrom = FilePath;
					s_dirty = false;
					if (!s_hooked) {
						s_hooked = true;
						AppDomain.CurrentDomain.ProcessExit += (sender, args) => Save();
					}
					try {
						if (File.Exists(s_loadedFrom)) {
							Read(File.ReadAllText(s_loadedFrom));
						}
					} catch (Exception e) {
						Debug.LogWarning("PlayerPrefs: could not read " + s_loadedFrom + ": " + e.Message);
					}
				}
				return s_values;
			}
		}

		static void Read(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				foreach (JsonProperty section in doc.RootElement.EnumerateObject()) {
					foreach (JsonProperty p in section.Value.EnumerateObject()) {
						switch (section.Name) {
							case "int":
								s_values[p.Name] = p.Value.GetInt32();
								break;
							case "float":
								s_values[p.Name] = p.Value.GetSingle();
								break;
							case "string":
								s_values[p.Name] = p.Value.GetString();
								break;
						}
					}
				}
			}
		}

		internal static void Drop() {
			lock (s_lock) {
				s_values = null;
			}
		}

		static void Set(string key, object value) {
			lock (s_lock) {
				Values[key] = value;
				s_dirty = true;
			}
		}

		static T Get<T>(string key, T defaultValue) {
			lock (s_lock) {
				return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
			}
		}

		public static void SetInt(string key, int value) => Set(key, value);

		public static int GetInt(string key) => Get(key, 0);

		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);

		public static void SetFloat(string key, float value) => Set(key, value);

		public static float GetFloat(string key) => Get(key, 0f);

		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);

		public static void SetString(string key, string value) => Set(key, value ?? "");

		public static string GetString(string key) => Get(key, "");

		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

		public static bool HasKey(string key) {
			lock (s_lock) {
				return Values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key) {
			lock (s_lock) {
				s_dirty |= Values.Remove(key);
			}
		}

		public static void DeleteAll() {
			lock (s_lock) {
				Values.Clear();
				s_dirty = true;
			}
		}

		public static void Save() {
			lock (s_lock) {
				if (s_values == null || !s_dirty) {
					return;
				}
				var doc = new Dictionary<string, Dictionary<string, object>> {
					["int"] = new Dictionary<string, object>(),
					["float"] = new Dictionary<string, object>(),
					["string"] = new Dictionary<string, object>()
				};
				foreach (KeyValuePair<string, object> e in s_values) {
					doc[e.Value is int ? "int" : e.Value is float ? "float" : "string"][e.Key] = e.Value;
				}
				try {
					Directory.CreateDirectory(Path.GetDirectoryName(s_loadedFrom));
					File.WriteAllText(s_loadedFrom, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
					s_dirty = false;
				} catch (Exception e) {
					Console.Error.WriteLine("PlayerPrefs: could not write " + s_loadedFrom + ": " + e.Message);
				}
			}
		}
	}
}
