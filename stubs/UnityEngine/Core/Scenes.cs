// Stand-in for Unity's UnityEngine.SceneManagement (engine not available here): SceneManager, Scene and
// LoadSceneMode. A scene's content is what the host declared with EngineLoop.DeclareScene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode {
		Single = 0,
		Additive = 1
	}

	public struct Scene : IEquatable<Scene> {
		readonly int m_Handle;

		internal Scene(SceneData data) {
			m_Handle = data?.handle ?? 0;
		}

		internal SceneData Data => m_Handle != 0 && Engine.s_allScenes.TryGetValue(m_Handle, out SceneData d) ? d : null;

		public int handle => m_Handle;

		public string name => Data?.name;

		public int buildIndex => Data?.buildIndex ?? -1;

		public bool isLoaded => Data != null && Data.isLoaded && !Data.unloaded;

		public int rootCount => Data?.roots.Count ?? 0;

		public bool IsValid() => Data != null && !Data.unloaded;

		public GameObject[] GetRootGameObjects() {
			var list = new List<GameObject>();
			GetRootGameObjects(list);
			return list.ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects) {
			rootGameObjects.Clear();
			if (IsValid()) {
				rootGameObjects.AddRange(Data.roots);
			}
		}

		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;

		public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;

		public bool Equals(Scene other) => m_Handle == other.m_Handle;

		public override bool Equals(object other) => other is Scene s && Equals(s);

		public override int GetHashCode() => m_Handle;
	}

	public class SceneManager {
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		public static int sceneCount => Engine.s_scenes.Count;

		public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

		public static bool SetActiveScene(Scene scene) {
			SceneData d = scene.Data;
			if (d == null || !d.isLoaded || d.unloaded || !Engine.s_scenes.Contains(d)) {
				return false;
			}
			Engine.s_active = d;
			return true;
		}

		public static Scene GetSceneAt(int index) {
			if (index < 0 || index >= sceneCount) {
				throw new ArgumentException("Invalid scene index " + index);
			}
			return new Scene(Engine.s_scenes[index]);
		}

		public static Scene GetSceneByName(string name) => new Scene(Engine.s_scenes.Find(s => s.name == name));

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

		/// <summary>As in Unity, the scene is loaded at the start of the next frame.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) {
			LoadSceneAsync(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			SceneData s = Engine.BeginLoad(sceneName);
			if (s == null) {
				return null;
			}
			var op = new AsyncOperation();
			Engine.s_pendingLoads.Add(new Engine.PendingLoad { scene = s, mode = mode, op = op });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

		/// <summary>
		/// The scene's objects are destroyed and the operation is completed before this returns.
		/// Unity unloads over later frames and refuses to unload the last loaded scene, which this
		/// stub allows.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene) {
			SceneData d = scene.Data;
			if (d == null || d.unloaded || !Engine.s_scenes.Contains(d)) {
				Debug.LogError("Scene to unload is invalid");
				return null;
			}
			Engine.Unload(d);
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) {
			try {
				sceneLoaded?.Invoke(scene, mode);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		internal static void RaiseUnloaded(Scene scene) {
			try {
				sceneUnloaded?.Invoke(scene);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		internal static void ClearEvents() {
			sceneLoaded = null;
			sceneUnloaded = null;
		}
	}
}

namespace UnityEngine {
	internal static partial class Engine {
		internal sealed class PendingLoad {
			internal SceneData scene;
			internal LoadSceneMode mode;
			internal AsyncOperation op;
		}

		internal static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
		internal static readonly List<KeyValuePair<string, Action>> s_declaredScenes = new List<KeyValuePair<string, Action>>();

		internal static void DeclareScene(string name, Action build) {
			int i = s_declaredScenes.FindIndex(e => e.Key == name);
			var entry = new KeyValuePair<string, Action>(name, build);
			if (i >= 0) {
				s_declaredScenes[i] = entry;
			} else {
				s_declaredScenes.Add(entry);
			}
		}

		internal static SceneData BeginLoad(string name) {
			int index = s_declaredScenes.FindIndex(e => e.Key == name);
			if (index < 0) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			SceneData s = NewScene(name);
			// The build index is the scene's position in declaration order, and a redeclared name
			// keeps its slot. Unity takes it from the build settings.
			s.buildIndex = index;
			s_scenes.Add(s);
			return s;
		}

		internal static void LoadNow(SceneData s, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Single) {
				foreach (SceneData other in s_scenes.ToArray()) {
					if (other != s) {
						Unload(other);
					}
				}
			}
			s.building = true;
			s_buildStack.Push(s);
			try {
				s_declaredScenes[s.buildIndex].Value?.Invoke();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				s_buildStack.Pop();
			}
			foreach (GameObject root in s.roots.ToArray()) {
				Cloner.BlankFill(root);
			}
			s.building = false;
			s.isLoaded = true;
			if (mode == LoadSceneMode.Single) {
				s_active = s;
				Time.s_levelLoadTime = Time.s_time;
			}
			foreach (GameObject root in s.roots.ToArray()) {
				Refresh(root);
			}
			SceneManager.RaiseLoaded(new Scene(s), mode);
		}

		internal static void Unload(SceneData s) {
			foreach (GameObject root in s.roots.ToArray()) {
				DestroyNow(root);
			}
			s.unloaded = true;
			s.isLoaded = false;
			s_scenes.Remove(s);
			SceneManager.RaiseUnloaded(new Scene(s));
		}

		internal static void ProcessPendingLoads() {
			foreach (PendingLoad p in s_pendingLoads.ToArray()) {
				if (!p.op.allowSceneActivation) {
					p.op.progress = 0.9f;
					continue;
				}
				s_pendingLoads.Remove(p);
				if (!p.scene.unloaded) {
					LoadNow(p.scene, p.mode);
				}
				p.op.Complete();
			}
		}
	}
}
