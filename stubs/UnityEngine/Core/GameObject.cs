// Stand-in for Unity's UnityEngine.GameObject (engine not available here): components, activation, Find and
// SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal SceneData m_scene;
		internal bool m_destroying;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, Type.EmptyTypes) {
		}

		public GameObject(string name, params Type[] components) {
			base.SetName(name);
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Engine.Attach(this, rect ? new RectTransform() : new Transform());
			Engine.TargetScene().AddRoot(this);
			if (components != null) {
				foreach (Type t in components) {
					if (t != typeof(Transform) && t != typeof(RectTransform)) {
						AddComponent(t);
					}
				}
			}
		}

		internal GameObject(string name, bool rect) {
			base.SetName(name);
			Engine.Attach(this, rect ? new RectTransform() : new Transform());
		}

		public Transform transform => (Transform)m_components[0];

		public GameObject gameObject => this;

		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31 and reports an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted, and CompareTag only compares the text. Unity's tag setter throws
		/// when the tag is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool CompareTag(string tag) => this.tag == tag;

		public bool activeSelf => m_activeSelf;

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.m_parent) {
					if (!t.m_gameObject.m_activeSelf) {
						return false;
					}
				}
				return true;
			}
		}

		public Scene scene => new Scene(Engine.SceneOf(this));

		public void SetActive(bool value) {
			// On a destroyed object this stub silently does nothing. Unity throws a
			// MissingReferenceException when a destroyed GameObject is used.
			if (m_activeSelf == value || m_destroyed) {
				return;
			}
			m_activeSelf = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() {
			foreach (Component c in m_components) {
				if (c is T t) {
					return t;
				}
			}
			return default;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in m_components) {
				if (c is T t) {
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public Component[] GetComponents(Type type) {
			var list = new List<Component>();
			foreach (Component c in m_components) {
				if (type.IsInstanceOfType(c)) {
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			Collect(this, includeInactive, activeInHierarchy, list, true);
			return list.Count > 0 ? list[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			Collect(this, includeInactive, activeInHierarchy, list, false);
			return list.ToArray();
		}

		static bool Collect<T>(GameObject go, bool includeInactive, bool active, List<T> list, bool first) {
			if (!active && !includeInactive) {
				return false;
			}
			foreach (Component c in go.m_components) {
				if (c is T t) {
					list.Add(t);
					if (first) {
						return true;
					}
				}
			}
			foreach (Transform child in go.transform.m_children) {
				GameObject cg = child.m_gameObject;
				if (Collect(cg, includeInactive, active && cg.m_activeSelf, list, first)) {
					return true;
				}
			}
			return false;
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.m_parent) {
				if (t.m_gameObject.activeInHierarchy) {
					T found = t.m_gameObject.GetComponent<T>();
					if (found != null) {
						return found;
					}
				}
			}
			return default;
		}

		public static GameObject Find(string name) => Engine.FindGameObject(name);

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void BroadcastMessage(string methodName, object parameter) =>
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			bool received = false;
			foreach (GameObject go in Engine.Subtree(this)) {
				received |= Engine.SendMessage(go, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}
	}
}
