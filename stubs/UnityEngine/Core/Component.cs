// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (engine not available here):
// component lookups forwarded to the GameObject, enabled with OnEnable/OnDisable, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_gameObject;
		internal bool m_awoken;

		public GameObject gameObject => m_gameObject;

		public Transform transform => m_gameObject?.transform;

		public string tag {
			get => m_gameObject.tag;
			set => m_gameObject.tag = value;
		}

		internal override string GetName() => m_gameObject != null ? m_gameObject.name : base.GetName();

		internal override void SetName(string value) {
			if (m_gameObject != null) {
				m_gameObject.name = value;
			} else {
				base.SetName(value);
			}
		}

		public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();

		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);

		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

		public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);

		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);

		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);

		public void SendMessage(string methodName, object value, SendMessageOptions options) =>
			m_gameObject.SendMessage(methodName, value, options);

		public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);

		public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);

		public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) =>
			m_gameObject.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component {
		internal bool m_enabled = true;
		internal bool m_running;
		internal bool m_started;
		internal bool m_startQueued;

		public bool enabled {
			get => m_enabled;
			set {
				if (m_enabled == value) {
					return;
				}
				m_enabled = value;
				Engine.RefreshEnabled(this);
			}
		}

		public bool isActiveAndEnabled => m_running;
	}

	public class MonoBehaviour : Behaviour {
		internal int m_coroutines;

		public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);

		public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, routine);

		public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, routine);

		public void StopAllCoroutines() => Scheduler.StopAll(this);

		public void Invoke(string methodName, float time) => Scheduler.Invoke(this, methodName, time, -1f);

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			if (repeatRate <= 0.00001f && repeatRate != 0f) {
				throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
			}
			Scheduler.Invoke(this, methodName, time, repeatRate == 0f ? -1f : repeatRate);
		}

		public void CancelInvoke() => Scheduler.CancelInvoke(this, null);

		public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);

		public bool IsInvoking() => Scheduler.IsInvoking(this, null);

		public bool IsInvoking(string methodName) => Scheduler.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}

	/// <summary>
	/// Derives from Exception in this stub, while Unity's UnityException derives from
	/// SystemException and also has a constructor that takes an inner exception, so a catch on
	/// SystemException does not catch this one.
	/// </summary>
	public class UnityException : Exception {
		public UnityException() {
		}

		public UnityException(string message) : base(message) {
		}
	}
}
