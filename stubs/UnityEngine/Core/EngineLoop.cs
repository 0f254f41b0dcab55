// Stand-in only (no Unity counterpart): the control API with which the host and the tests play the engine's
// part: the frame loop, scene and asset declarations, field setting and the data folder.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		static string s_persistentDataPath;
		static bool s_inFrame;
		internal static bool s_inEndOfFrame;

		public static float FrameStep { get; set; } = 1f / 30f;

		public static bool QuitRequested { get; set; }

		public static string PersistentDataPath {
			get {
				if (s_persistentDataPath == null) {
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					s_persistentDataPath = !string.IsNullOrEmpty(env) ? env
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
				}
				return s_persistentDataPath;
			}
			set {
				if (s_persistentDataPath == value) {
					return;
				}
				PlayerPrefs.Save();
				s_persistentDataPath = value;
				PlayerPrefs.Drop();
			}
		}

		public static void Frame() {
			if (s_inFrame) {
				throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
			}
			s_inFrame = true;
			try {
				// What the player's input asked between frames happened in Unity within the frame before:
				// its destroys are done before this frame loads the scenes it asked for.
				Engine.RunDestroys();
				Time.Advance(FrameStep);
				Engine.ProcessPendingLoads();
				Engine.RunStarts();
				Engine.RunUpdates(false);
				Scheduler.RunInvokes();
				Scheduler.RunCoroutines(false);
				Engine.RunUpdates(true);
				Canvas.PlaceCameraCanvases();
				s_inEndOfFrame = true;
				Scheduler.RunCoroutines(true);
				s_inEndOfFrame = false;
				Engine.RunDestroys();
				Scheduler.Compact();
				Input.EndFrame();
			} finally {
				s_inFrame = false;
				s_inEndOfFrame = false;
			}
		}

		public static void RunFrames(int n) {
			for (int i = 0; i < n; i++) {
				Frame();
			}
		}

		public static bool RunUntil(Func<bool> done, int maxFrames) {
			for (int i = 0; ; i++) {
				if (done()) {
					return true;
				}
				if (i >= maxFrames) {
					return false;
				}
				Frame();
			}
		}

		public static void Reset() {
			Engine.ResetAll();
			Time.Reset();
			QuitRequested = false;
			SceneManagement.SceneManager.ClearEvents();
			Application.ClearEvents();
		}

		public static void DeclareScene(string name, Action build) => Engine.DeclareScene(name, build);

		public static void DeclareAsset(string path, Func<Object> build) => Assets.Declare(path, build);

		/// <summary>Every asset under the folder: build gets the rest of the path.</summary>
		public static void DeclareAssetFolder(string folder, Func<string, Object> build) => Assets.DeclareFolder(folder, build);

		public static void DeclarePrefab(string path, params Type[] components) {
			string name = path.Replace('\\', '/');
			name = name.Substring(name.LastIndexOf('/') + 1);
			Assets.Declare(path, () => {
				bool rect = Array.Exists(components, NeedsRect);
				var go = new GameObject(name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
				foreach (Type t in components) {
					go.AddComponent(t);
				}
				return go;
			});
		}

		static bool NeedsRect(Type t) {
			if (t == typeof(RectTransform)) {
				return true;
			}
			for (Type k = t; k != null; k = k.BaseType) {
				if (k.Name == "UIBehaviour" && k.Namespace == "UnityEngine.EventSystems") {
					return true;
				}
			}
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform) || rc.m_Type2 == typeof(RectTransform)) {
					return true;
				}
			}
			return false;
		}

		public static void SetField(Object target, string field, object value) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(field, flags);
				if (f != null) {
					f.SetValue(target, Convert(value, f.FieldType));
					return;
				}
				PropertyInfo p = t.GetProperty(field, flags);
				if (p != null && p.CanWrite) {
					p.SetValue(target, Convert(value, p.PropertyType));
					return;
				}
			}
			throw new ArgumentException("No field or property '" + field + "' on " + target.GetType().FullName);
		}

		static object Convert(object value, Type type) {
			if (value == null || type.IsInstanceOfType(value)) {
				return value;
			}
			if (type.IsEnum) {
				return Enum.ToObject(type, value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) {
				return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}

		public static void SendApplicationPause(bool paused) => Engine.SendToAll("OnApplicationPause", paused);

		public static void SendLowMemory() => Application.RaiseLowMemory();
	}
}
