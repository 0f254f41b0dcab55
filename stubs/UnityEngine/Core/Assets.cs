// Stand-in for Unity's asset loading (engine not available here): ScriptableObject, Resources, AssetBundle and
// their requests. An asset is what the host declared with EngineLoop.DeclareAsset/DeclarePrefab; missing art
// (Sprite, Texture2D, AudioClip, Material...) is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class ScriptableObject : Object {
		public ScriptableObject() {
		}

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type) {
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
				return null;
			}
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Wake();
			return so;
		}

		internal void Wake() {
			Messages m = Messages.For(GetType());
			Engine.Call(this, m.Awake);
			Engine.Call(this, m.OnEnable);
		}
	}

	public class ResourceRequest : AsyncOperation {
		internal Object m_asset;

		public Object asset => m_asset;
	}

	public class AssetBundleRequest : ResourceRequest {
		public Object[] allAssets => m_asset != null ? new[] { m_asset } : new Object[0];
	}

	public class AssetBundleCreateRequest : AsyncOperation {
		public AssetBundle assetBundle { get; internal set; }
	}

	public sealed class Resources {
		public static Object Load(string path) => Assets.Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance) => Assets.Load(path, systemTypeInstance);

		public static T Load<T>(string path) where T : Object => (T)Assets.Load(path, typeof(T));

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

		public static ResourceRequest LoadAsync(string path, Type type) {
			// The asset is loaded before the request is returned. Unity instead loads it in the
			// background over later frames.
			var request = new ResourceRequest { m_asset = Assets.Load(path, type) };
			request.Complete();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			// This frees nothing, unlike Unity, which unloads assets that are no longer
			// referenced.
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public sealed class AssetBundle : Object {
		static readonly HashSet<string> s_loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		string m_key;

		AssetBundle() {
		}

		static AssetBundle Open(string key) {
			if (!s_loaded.Add(key)) {
				Debug.LogError("The AssetBundle '" + key + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			var bundle = new AssetBundle { m_key = key };
			bundle.name = Path.GetFileName(key);
			return bundle;
		}

		/// <summary>
		/// The file is never read, so a missing path still gives a bundle. Unity returns null and
		/// logs an error.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) => Open(path);

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Request(Open(path));

		/// <summary>
		/// The bytes are ignored and each call gets a fresh key, so equal data never hits Unity's
		/// duplicate-bundle error.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary) => Open("memory:" + (binary?.Length ?? 0) + ":" + Guid.NewGuid());

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => Request(LoadFromMemory(binary));

		static AssetBundleCreateRequest Request(AssetBundle bundle) {
			var request = new AssetBundleCreateRequest { assetBundle = bundle };
			request.Complete();
			return request;
		}

		/// <summary>
		/// This answers from every declared asset, not from what this bundle holds as in Unity. The
		/// same goes for the names and loads below.
		/// </summary>
		public bool Contains(string name) => Assets.Find(name) != null;

		public string[] GetAllAssetNames() => Assets.Names();

		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

		public Object LoadAsset(string name, Type type) {
			if (name == null) {
				throw new NullReferenceException("The input asset name cannot be null.");
			}
			return Assets.Load(Assets.Find(name) ?? name, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

		public AssetBundleRequest LoadAssetAsync(string name, Type type) {
			var request = new AssetBundleRequest { m_asset = LoadAsset(name, type) };
			request.Complete();
			return request;
		}

		/// <summary>
		/// The argument is ignored, so loaded assets stay alive. Unity destroys them when it is
		/// true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) {
			s_loaded.Remove(m_key);
			m_destroyed = true;
		}

		internal static void UnloadAll() => s_loaded.Clear();
	}

	internal static class Assets {
		sealed class Entry {
			internal Func<Object> build;
			internal Object asset;
		}

		static readonly Dictionary<string, Entry> s_declared = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim();

		static readonly Dictionary<string, Func<string, Object>> s_folders = new Dictionary<string, Func<string, Object>>(StringComparer.OrdinalIgnoreCase);

		internal static void Declare(string path, Func<Object> build) {
			s_declared[Normalize(path)] = new Entry { build = build };
		}

		internal static void DeclareFolder(string folder, Func<string, Object> build) {
			s_folders[Normalize(folder).TrimEnd('/') + "/"] = build;
		}

		internal static string[] Names() => new List<string>(s_declared.Keys).ToArray();

		internal static string Find(string name) {
			name = Normalize(name);
			if (s_declared.ContainsKey(name)) {
				return name;
			}
			string shortName = Path.GetFileNameWithoutExtension(name);
			foreach (string key in s_declared.Keys) {
				if (string.Equals(Path.GetFileNameWithoutExtension(key), shortName, StringComparison.OrdinalIgnoreCase)) {
					return key;
				}
			}
			return null;
		}

		static Object Get(string path) {
			if (!s_declared.TryGetValue(path, out Entry e)) {
				foreach (KeyValuePair<string, Func<string, Object>> folder in s_folders) {
					if (path.StartsWith(folder.Key, StringComparison.OrdinalIgnoreCase)) {
						string name = path.Substring(folder.Key.Length);
						Declare(path, () => folder.Value(name));
						return Get(path);
					}
				}
				return null;
			}
			if (!e.asset) {
				SceneData templates = Engine.TemplateScene;
				Engine.s_buildStack.Push(templates);
				try {
					e.asset = e.build();
				} catch (Exception ex) {
					Debug.LogException(ex);
				} finally {
					Engine.s_buildStack.Pop();
				}
				if (e.asset is GameObject go) {
					if (go.transform.m_parent == null && go.m_scene != templates) {
						Engine.Detach(go.transform);
						templates.AddRoot(go);
					}
					Cloner.BlankFill(go);
				}
			}
			return e.asset;
		}

		internal static Object Load(string path, Type type) {
			path = Normalize(path);
			Object asset = Get(path);
			if (asset == null) {
				// Unity gives null for an unknown path. Here engine art types get a placeholder
				// instead.
				return Placeholder(path, type);
			}
			if (type.IsInstanceOfType(asset)) {
				return asset;
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) {
				return go.GetComponent(type);
			}
			return null;
		}

		static Object Placeholder(string path, Type type) {
			if (type.Assembly != typeof(Object).Assembly || type.IsAbstract || type == typeof(Object) || type.Name == "TextAsset"
				|| typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || typeof(ScriptableObject).IsAssignableFrom(type)
				|| type == typeof(AssetBundle)) {
				return null;
			}
			string key = type.FullName + ":" + path;
			if (!s_placeholders.TryGetValue(key, out Object asset) || !asset) {
				try {
					asset = (Object)Activator.CreateInstance(type, true);
				} catch (Exception) {
					return null;
				}
				asset.name = Path.GetFileName(path);
				s_placeholders[key] = asset;
			}
			return asset;
		}

		internal static void Clear() {
			foreach (Entry e in s_declared.Values) {
				if (e.asset != null) {
					e.asset.m_destroyed = true;
				}
				e.asset = null;
			}
			foreach (Object o in s_placeholders.Values) {
				o.m_destroyed = true;
			}
			s_placeholders.Clear();
			AssetBundle.UnloadAll();
		}
	}
}
