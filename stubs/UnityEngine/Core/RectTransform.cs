// Stand-in for Unity's UnityEngine.RectTransform (engine not available here): anchors, pivot, sizeDelta and
// anchoredPosition, with rect, offsets and corners derived from the parent's rect (a root canvas spans the
// screen). No layout engine.
namespace UnityEngine {
	public sealed class RectTransform : Transform {
		public enum Edge {
			Left = 0,
			Right = 1,
			Top = 2,
			Bottom = 3
		}

		public enum Axis {
			Horizontal = 0,
			Vertical = 1
		}

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition;
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() {
		}

		public Vector2 anchorMin {
			get => m_anchorMin;
			set => m_anchorMin = value;
		}

		public Vector2 anchorMax {
			get => m_anchorMax;
			set => m_anchorMax = value;
		}

		public Vector2 anchoredPosition {
			get => m_anchoredPosition;
			set => m_anchoredPosition = value;
		}

		public Vector3 anchoredPosition3D {
			get => new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z);
			set {
				m_anchoredPosition = new Vector2(value.x, value.y);
				m_localPosition.z = value.z;
			}
		}

		public Vector2 sizeDelta {
			get => m_sizeDelta;
			set => m_sizeDelta = value;
		}

		public Vector2 pivot {
			get => m_pivot;
			set => m_pivot = value;
		}

		internal Rect ParentRect {
			get {
				if (m_parent is RectTransform p) {
					return p.rect;
				}
				return Rect.zero;
			}
		}

		bool IsRootCanvas {
			get {
				if (m_parent is RectTransform || m_gameObject == null) {
					return false;
				}
				Canvas canvas = m_gameObject.GetComponent<Canvas>();
				return canvas != null && canvas.renderMode != RenderMode.WorldSpace;
			}
		}

		Vector2 Size {
			get {
				if (IsRootCanvas) {
					return new Vector2(Screen.width, Screen.height);
				}
				Vector2 ps = ParentRect.size;
				return new Vector2(ps.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x,
					ps.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
			}
		}

		Vector2 AnchorReference {
			get {
				Rect pr = ParentRect;
				return new Vector2(pr.x + pr.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
					pr.y + pr.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
			}
		}

		internal override Vector3 LocalPos {
			get {
				if (IsRootCanvas && !m_gameObject.GetComponent<Canvas>().DrawnByCamera) {
					return new Vector3(Screen.width * m_pivot.x, Screen.height * m_pivot.y, m_localPosition.z);
				}
				Vector2 a = AnchorReference;
				return new Vector3(a.x + m_anchoredPosition.x, a.y + m_anchoredPosition.y, m_localPosition.z);
			}
			set {
				Vector2 a = AnchorReference;
				m_anchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
				m_localPosition.z = value.z;
			}
		}

		public Rect rect {
			get {
				Vector2 size = Size;
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin {
			get => m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
			set {
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				m_anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax {
			get => m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
			set {
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				m_anchoredPosition += Vector2.Scale(offset, m_pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray) {
			if (fourCornersArray == null || fourCornersArray.Length < 4) {
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray) {
			if (fourCornersArray == null || fourCornersArray.Length < 4) {
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) {
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) {
			bool vertical = edge == Edge.Top || edge == Edge.Bottom;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			float pivotValue = vertical ? m_pivot.y : m_pivot.x;
			float pos = end ? -inset - size * (1f - pivotValue) : inset + size * pivotValue;
			if (vertical) {
				m_anchorMin.y = anchor;
				m_anchorMax.y = anchor;
				m_sizeDelta.y = size;
				m_anchoredPosition.y = pos;
			} else {
				m_anchorMin.x = anchor;
				m_anchorMax.x = anchor;
				m_sizeDelta.x = size;
				m_anchoredPosition.x = pos;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			Vector2 ps = ParentRect.size;
			if (axis == Axis.Vertical) {
				m_sizeDelta.y = size - ps.y * (m_anchorMax.y - m_anchorMin.y);
			} else {
				m_sizeDelta.x = size - ps.x * (m_anchorMax.x - m_anchorMin.x);
			}
		}

		/// <summary>
		/// The body is empty here because rect, offsets and positions are recomputed from the
		/// stored anchors, pivot and sizeDelta on every read. In Unity this call forces cached rect
		/// data to be recalculated.
		/// </summary>
		public void ForceUpdateRectTransforms() {
		}

		internal void CopyRect(RectTransform src) {
			m_anchorMin = src.m_anchorMin;
			m_anchorMax = src.m_anchorMax;
			m_anchoredPosition = src.m_anchoredPosition;
			m_sizeDelta = src.m_sizeDelta;
			m_pivot = src.m_pivot;
		}
	}
}
