// Stand-in for Unity's native object registry and script lifecycle (engine not available here): scenes and
// their root objects, activation (Awake/OnEnable/OnDisable), Start/Update/LateUpdate, Destroy, Find and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal sealed class SceneData {
		static int s_nextHandle;
		internal readonly int handle = ++s_nextHandle;
		internal readonly List<GameObject> roots = new List<GameObject>();
		internal string name;
		internal int buildIndex = -1;
		internal bool isLoaded;
		internal bool building;
		internal bool unloaded;
		internal bool isTemplate;

		internal SceneData(string name) {
			this.name = name;
		}

		internal bool Live => !isTemplate && !building && !unloaded;

		internal void AddRoot(GameObject go) {
			go.m_scene = this;
			roots.Add(go);
		}
	}

	internal sealed class Messages {
		static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
		internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause;

		internal static Messages For(Type t) {
			if (!s_cache.TryGetValue(t, out Messages m)) {
				m = new Messages {
					Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"),
					Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"),
					OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit"),
					OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool))
				};
				s_cache[t] = m;
			}
			return m;
		}

		static MethodInfo Find(Type t, string name, params Type[] args) {
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, flags, null, args, null);
				if (m != null && !m.IsGenericMethodDefinition) {
					return m;
				}
			}
			return null;
		}
	}

	internal static partial class Engine {
		internal static readonly List<SceneData> s_scenes = new List<SceneData>();
		internal static readonly Dictionary<int, SceneData> s_allScenes = new Dictionary<int, SceneData>();
		internal static readonly Stack<SceneData> s_buildStack = new Stack<SceneData>();
		internal static SceneData s_active;
		internal static SceneData s_dontDestroy;
		internal static SceneData s_templates;
		static readonly List<Behaviour> s_updaters = new List<Behaviour>();
		static readonly List<Behaviour> s_pendingStart = new List<Behaviour>();
		static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, MethodInfo[]> s_namedMethods = new Dictionary<string, MethodInfo[]>();

		internal static SceneData NewScene(string name) {
			var s = new SceneData(name);
			s_allScenes[s.handle] = s;
			return s;
		}

		internal static SceneData DontDestroyScene {
			get {
				if (s_dontDestroy == null) {
					s_dontDestroy = NewScene("DontDestroyOnLoad");
					s_dontDestroy.isLoaded = true;
				}
				return s_dontDestroy;
			}
		}

		internal static SceneData TemplateScene {
			get {
				if (s_templates == null) {
					s_templates = NewScene("");
					s_templates.isTemplate = true;
				}
				return s_templates;
			}
		}

		internal static SceneData ActiveScene {
			get {
				if (s_active == null || s_active.unloaded) {
					s_active = s_scenes.Find(s => s.isLoaded);
					if (s_active == null) {
						s_active = NewScene("");
						s_active.isLoaded = true;
						s_scenes.Add(s_active);
					}
				}
				return s_active;
			}
		}

		internal static SceneData TargetScene() => s_buildStack.Count > 0 ? s_buildStack.Peek() : ActiveScene;

		internal static SceneData SceneOf(GameObject go) {
			Transform t = go.transform;
			while (t.m_parent != null) {
				t = t.m_parent;
			}
			return t.m_gameObject.m_scene;
		}

		internal static bool On(GameObject go) {
			if (go.m_destroyed || !go.activeInHierarchy) {
				return false;
			}
			SceneData s = SceneOf(go);
			return s != null && s.Live;
		}

		internal static void Attach(GameObject go, Component c) {
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is Behaviour b) {
				Messages m = Messages.For(c.GetType());
				if (m.Update != null || m.LateUpdate != null) {
					s_updaters.Add(b);
				}
			}
		}

		internal static void Detach(Transform t) {
			if (t.m_parent != null) {
				t.m_parent.m_children.Remove(t);
				t.m_parent = null;
			} else {
				GameObject go = t.m_gameObject;
				go.m_scene?.roots.Remove(go);
				go.m_scene = null;
			}
		}

		internal static List<GameObject> Subtree(GameObject go) {
			var list = new List<GameObject>();
			AddSubtree(go, list);
			return list;
		}

		static void AddSubtree(GameObject go, List<GameObject> list) {
			list.Add(go);
			foreach (Transform c in go.transform.m_children) {
				AddSubtree(c.m_gameObject, list);
			}
		}

		internal static object Call(Object c, MethodInfo m, params object[] args) {
			if (m == null) {
				return null;
			}
			try {
				return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
			} catch (Exception e) {
				Debug.LogException(e, c);
				return null;
			}
		}

		internal static Component AddComponent(GameObject go, Type type) {
			if (type == null) {
				throw new ArgumentNullException(nameof(type));
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + type.Name);
				return null;
			}
			// A destroyed GameObject gives null in this stub, unlike Unity, which throws a
			// MissingReferenceException.
			if (go.m_destroyed) {
				return null;
			}
			if (type == typeof(RectTransform)) {
				return MakeRect(go);
			}
			if (type == typeof(Transform)) {
				Debug.LogError("Can't add component 'Transform' to " + go.name + " because such a component is already added to the game object!");
				return null;
			}
			if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) {
				Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) {
					if (req == typeof(RectTransform)) {
						MakeRect(go);
					} else if (req != null && !req.IsAbstract && go.GetComponent(req) == null) {
						AddComponent(go, req);
					}
				}
			}
			Component c;
			try {
				c = (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			Attach(go, c);
			if (On(go)) {
				ApplyOn(c);
			}
			return c;
		}

		internal static RectTransform MakeRect(GameObject go) {
			Transform old = go.transform;
			if (old is RectTransform existing) {
				return existing;
			}
			var rt = new RectTransform { m_gameObject = go };
			rt.m_parent = old.m_parent;
			if (old.m_parent != null) {
				List<Transform> siblings = old.m_parent.m_children;
				siblings[siblings.IndexOf(old)] = rt;
			}
			rt.m_children.AddRange(old.m_children);
			foreach (Transform c in rt.m_children) {
				c.m_parent = rt;
			}
			old.m_children.Clear();
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.LocalPos = old.m_localPosition;
			go.m_components[0] = rt;
			old.m_destroyed = true;
			return rt;
		}

		internal static void Refresh(GameObject go) {
			foreach (GameObject g in Subtree(go)) {
				foreach (Component c in g.m_components.ToArray()) {
					if (On(g)) {
						ApplyOn(c);
					} else {
						ApplyOff(c, true);
					}
				}
			}
		}

		internal static void RefreshEnabled(Behaviour b) {
			if (b.m_destroyed || b.m_gameObject == null || !On(b.m_gameObject)) {
				return;
			}
			if (b.m_enabled) {
				ApplyOn(b);
			} else {
				ApplyOff(b, false);
			}
		}

		static void ApplyOn(Component c) {
			if (c.m_destroyed) {
				return;
			}
			if (!c.m_awoken) {
				c.m_awoken = true;
				Call(c, Messages.For(c.GetType()).Awake);
				if (c.m_destroyed || !On(c.m_gameObject)) {
					return;
				}
			}
			if (c is Behaviour b && b.m_enabled && !b.m_running) {
				b.m_running = true;
				Call(b, Messages.For(b.GetType()).OnEnable);
				if (b is MonoBehaviour && !b.m_started && !b.m_startQueued) {
					b.m_startQueued = true;
					s_pendingStart.Add(b);
				}
			}
		}

		static void ApplyOff(Component c, bool hierarchy) {
			if (c is Behaviour b && b.m_running) {
				b.m_running = false;
				Call(b, Messages.For(b.GetType()).OnDisable);
			}
			if (hierarchy && c is MonoBehaviour mb && mb.m_coroutines > 0) {
				Scheduler.StopAll(mb);
			}
		}

		internal static void RunStarts() {
			while (s_pendingStart.Count > 0) {
				Behaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (Behaviour b in batch) {
					b.m_startQueued = false;
					if (b.m_destroyed || !b.m_running || b.m_started) {
						continue;
					}
					b.m_started = true;
					if (Call(b, Messages.For(b.GetType()).Start) is IEnumerator routine && b is MonoBehaviour mb) {
						mb.StartCoroutine(routine);
					}
				}
			}
		}

		internal static void RunUpdates(bool late) {
			int n = s_updaters.Count;
			for (int i = 0; i < n; i++) {
				Behaviour b = s_updaters[i];
				if (!b.m_destroyed && b.m_running && b.m_started) {
					Messages m = Messages.For(b.GetType());
					Call(b, late ? m.LateUpdate : m.Update);
				}
			}
		}

		internal static void Destroy(Object obj, float t) {
			if (obj) {
				s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
			}
		}

		internal static void RunDestroys() {
			var keep = new List<KeyValuePair<Object, double>>();
			for (int i = 0; i < s_pendingDestroy.Count; i++) {
				KeyValuePair<Object, double> e = s_pendingDestroy[i];
				if (e.Value <= Time.s_time) {
					DestroyNow(e.Key);
				} else {
					keep.Add(e);
				}
			}
			s_pendingDestroy.Clear();
			s_pendingDestroy.AddRange(keep);
			s_updaters.RemoveAll(b => b.m_destroyed);
		}

		internal static void DestroyNow(Object obj) {
			if (!obj) {
				return;
			}
			switch (obj) {
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
					break;
				case Component c:
					ApplyOff(c, true);
					if (c is MonoBehaviour mb) {
						Scheduler.CancelInvoke(mb, null);
					}
					if (c.m_awoken) {
						Call(c, Messages.For(c.GetType()).OnDestroy);
					}
					c.m_gameObject.m_components.Remove(c);
					c.m_destroyed = true;
					break;
				case ScriptableObject so:
					Messages m = Messages.For(so.GetType());
					Call(so, m.OnDisable);
					Call(so, m.OnDestroy);
					so.m_destroyed = true;
					break;
				default:
					obj.m_destroyed = true;
					break;
			}
		}

		static void DestroyGameObject(GameObject go) {
			if (go.m_destroying) {
				return;
			}
			List<GameObject> all = Subtree(go);
			foreach (GameObject g in all) {
				g.m_destroying = true;
			}
			foreach (GameObject g in all) {
				foreach (Component c in g.m_components.ToArray()) {
					ApplyOff(c, true);
					if (c is MonoBehaviour mb) {
						Scheduler.CancelInvoke(mb, null);
					}
				}
			}
			foreach (GameObject g in all) {
				foreach (Component c in g.m_components.ToArray()) {
					if (c.m_awoken && !c.m_destroyed) {
						Call(c, Messages.For(c.GetType()).OnDestroy);
					}
				}
			}
			Detach(go.transform);
			foreach (GameObject g in all) {
				foreach (Component c in g.m_components) {
					c.m_destroyed = true;
				}
				g.m_destroyed = true;
			}
		}

		internal static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
			if (!go) {
				return;
			}
			if (go.transform.m_parent != null) {
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			if (go.m_scene == null || go.m_scene.isTemplate || go.m_scene == s_dontDestroy) {
				return;
			}
			go.m_scene.roots.Remove(go);
			DontDestroyScene.AddRoot(go);
		}

		static IEnumerable<SceneData> SearchedScenes() {
			foreach (SceneData s in s_scenes.ToArray()) {
				yield return s;
			}
			if (s_dontDestroy != null) {
				yield return s_dontDestroy;
			}
		}

		internal static void FindObjects(Type type, Action<Object> add, bool firstOnly) {
			bool wantGameObject = type.IsAssignableFrom(typeof(GameObject));
			foreach (SceneData s in SearchedScenes()) {
				foreach (GameObject root in s.roots.ToArray()) {
					if (FindIn(root, type, wantGameObject, add, firstOnly)) {
						return;
					}
				}
			}
		}

		static bool FindIn(GameObject go, Type type, bool wantGameObject, Action<Object> add, bool firstOnly) {
			if (!go.m_activeSelf || go.m_destroyed) {
				return false;
			}
			if (wantGameObject) {
				add(go);
				if (firstOnly) {
					return true;
				}
			}
			foreach (Component c in go.m_components) {
				if (type.IsInstanceOfType(c)) {
					add(c);
					if (firstOnly) {
						return true;
					}
				}
			}
			foreach (Transform child in go.transform.m_children) {
				if (FindIn(child.m_gameObject, type, wantGameObject, add, firstOnly)) {
					return true;
				}
			}
			return false;
		}

		internal static GameObject FindGameObject(string name) {
			if (name == null) {
				return null;
			}
			if (name.IndexOf('/') >= 0) {
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (SceneData s in SearchedScenes()) {
					foreach (GameObject root in s.roots) {
						if (root.name != first || !root.m_activeSelf) {
							continue;
						}
						Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
						if (t != null && t.m_gameObject.activeInHierarchy) {
							return t.m_gameObject;
						}
					}
				}
				return null;
			}
			GameObject found = null;
			FindObjects(typeof(GameObject), o => {
				if (found == null && o.name == name) {
					found = (GameObject)o;
				}
			}, false);
			return found;
		}

		internal static MethodInfo[] NamedMethods(Type t, string name) {
			string key = t.AssemblyQualifiedName + ":" + name;
			if (!s_namedMethods.TryGetValue(key, out MethodInfo[] methods)) {
				var list = new List<MethodInfo>();
				const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				for (Type k = t; k != null && k != typeof(Object); k = k.BaseType) {
					foreach (MethodInfo m in k.GetMethods(flags)) {
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
							&& !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) {
							list.Add(m);
						}
					}
				}
				methods = list.ToArray();
				s_namedMethods[key] = methods;
			}
			return methods;
		}

		internal static bool SendMessage(GameObject go, string methodName, object value) {
			if (go.m_destroyed || !go.activeInHierarchy) {
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray()) {
				if (!(c is MonoBehaviour) || c.m_destroyed) {
					continue;
				}
				foreach (MethodInfo m in NamedMethods(c.GetType(), methodName)) {
					ParameterInfo[] ps = m.GetParameters();
					object result;
					if (ps.Length == 0) {
						result = Call(c, m);
					} else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) {
						Type pt = ps[0].ParameterType;
						result = Call(c, m, value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null));
					} else {
						continue;
					}
					if (result is IEnumerator routine) {
						((MonoBehaviour)c).StartCoroutine(routine);
					}
					received = true;
					break;
				}
			}
			return received;
		}

		internal static void SendToAll(string message, params object[] args) {
			foreach (SceneData s in SearchedScenes()) {
				foreach (GameObject root in s.roots.ToArray()) {
					foreach (GameObject g in Subtree(root)) {
						if (!On(g)) {
							continue;
						}
						foreach (Component c in g.m_components.ToArray()) {
							if (c is MonoBehaviour && !c.m_destroyed) {
								Messages m = Messages.For(c.GetType());
								Call(c, message == "OnApplicationQuit" ? m.OnApplicationQuit : m.OnApplicationPause, args);
							}
						}
					}
				}
			}
		}

		internal static void ResetAll() {
			foreach (SceneData s in SearchedScenes()) {
				foreach (GameObject root in s.roots.ToArray()) {
					DestroyGameObject(root);
				}
				s.unloaded = true;
				s.isLoaded = false;
			}
			if (s_templates != null) {
				foreach (GameObject root in s_templates.roots.ToArray()) {
					DestroyGameObject(root);
				}
			}
			s_scenes.Clear();
			s_allScenes.Clear();
			s_buildStack.Clear();
			s_active = s_dontDestroy = s_templates = null;
			s_updaters.Clear();
			s_pendingStart.Clear();
			s_pendingDestroy.Clear();
			s_pendingLoads.Clear();
			Scheduler.Clear();
			Assets.Clear();
		}
	}
}
