// Stand-in for Unity's UnityEngine.Transform (engine not available here): the parent/child tree with sibling
// order and local<->world position, rotation and scale (TRS composed through the parents).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		protected internal Transform() {
		}

		internal virtual Vector3 LocalPos {
			get => m_localPosition;
			set => m_localPosition = value;
		}

		public Vector3 localPosition {
			get => LocalPos;
			set => LocalPos = value;
		}

		public Vector3 position {
			get => m_parent == null ? LocalPos : m_parent.TransformPoint(LocalPos);
			set => LocalPos = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}

		public Quaternion localRotation {
			get => m_localRotation;
			set => m_localRotation = value;
		}

		public Quaternion rotation {
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles {
			get => m_localRotation.eulerAngles;
			set => m_localRotation = Quaternion.Euler(value);
		}

		public Vector3 localScale {
			get => m_localScale;
			set => m_localScale = value;
		}

		/// <summary>
		/// Multiplies the scales axis by axis up the parent chain and ignores rotation, whereas
		/// Unity derives lossyScale from the full world matrix, so the two differ under a rotated
		/// parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Transform parent {
			get => m_parent;
			set => SetParent(value, true);
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.m_parent != null) {
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount => m_children.Count;

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, m_parent) || m_destroyed) {
				return;
			}
			if (parent != null && parent.IsChildOf(this)) {
				Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children.");
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			SceneData scene = Engine.SceneOf(m_gameObject);
			Engine.Detach(this);
			if (parent == null) {
				scene.AddRoot(m_gameObject);
			} else {
				m_parent = parent;
				parent.m_children.Add(this);
			}
			if (worldPositionStays) {
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				position = pos;
			}
			Engine.Refresh(m_gameObject);
		}

		static float Div(float a, float b) => b == 0f ? a : a / b;

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) {
			this.rotation = rotation;
			this.position = position;
		}

		public Vector3 TransformPoint(Vector3 position) {
			Vector3 p = LocalPos + m_localRotation * Vector3.Scale(m_localScale, position);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_localRotation) * (p - LocalPos);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void Translate(Vector3 translation) => position += TransformDirection(translation);

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		public void Rotate(Vector3 axis, float angle) => m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 forward = worldPosition - position;
			if (forward.sqrMagnitude > 1e-10f) {
				rotation = Quaternion.LookRotation(forward, worldUp);
			}
		}

		public Transform GetChild(int index) {
			if (index < 0 || index >= m_children.Count) {
				throw new UnityException("Transform child out of bounds");
			}
			return m_children[index];
		}

		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_children) {
					if (c.m_gameObject.name == part) {
						next = c;
						break;
					}
				}
				if (next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform parent) {
			for (Transform t = this; t != null; t = t.m_parent) {
				if (ReferenceEquals(t, parent)) {
					return true;
				}
			}
			return false;
		}

		public void DetachChildren() {
			foreach (Transform c in m_children.ToArray()) {
				c.SetParent(null, true);
			}
		}


		public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : Engine.SceneOf(m_gameObject).roots.IndexOf(m_gameObject);

		public void SetSiblingIndex(int index) {
			if (m_parent != null) {
				Move(m_parent.m_children, this, index);
			} else {
				Move(Engine.SceneOf(m_gameObject).roots, m_gameObject, index);
			}
		}

		static void Move<T>(List<T> list, T item, int index) {
			list.Remove(item);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public IEnumerator GetEnumerator() => new Enumerator(this);

		sealed class Enumerator : IEnumerator {
			readonly Transform m_outer;
			int m_index = -1;

			internal Enumerator(Transform outer) {
				m_outer = outer;
			}

			public object Current => m_outer.GetChild(m_index);

			public bool MoveNext() => ++m_index < m_outer.childCount;

			public void Reset() {
				m_index = -1;
			}
		}
	}
}
