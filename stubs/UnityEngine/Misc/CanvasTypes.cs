// Stand-in for Unity's Canvas, CanvasGroup, RectTransformUtility, RectOffset, DrivenRectTransformTracker,
// DrivenTransformProperties and UISystemProfilerApi (engine not available here). Canvas and CanvasGroup
// store their settings; a root canvas drawn by a camera (ScreenSpaceCamera with a worldCamera) is placed
// planeDistance in front of that camera every frame and scaled to fill its view, as Unity drives it.
// RectTransformUtility does the plane math on the rect's transform: with no camera a screen point is a
// world point (an overlay canvas), with a camera it is a ray from that camera.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RenderMode {
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour {
		static readonly List<Canvas> s_cameraCanvases = new List<Canvas>();
		Camera m_worldCamera;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera {
			get { return m_worldCamera; }
			set {
				m_worldCamera = value;
				if (value != null && !s_cameraCanvases.Contains(this)) {
					s_cameraCanvases.Add(this);
				}
			}
		}
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public float planeDistance { get; set; } = 100f;
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;
		public bool pixelPerfect { get; set; }

		public bool isRootCanvas {
			get {
				var parent = transform.parent;
				return parent == null || parent.GetComponentInParent<Canvas>() == null;
			}
		}

		public Canvas rootCanvas {
			get {
				Canvas root = this;
				var t = transform.parent;
				while (t != null) {
					var c = t.GetComponent<Canvas>();
					if (c != null) root = c;
					t = t.parent;
				}
				return root;
			}
		}

		internal bool DrawnByCamera => renderMode == RenderMode.ScreenSpaceCamera && m_worldCamera != null;

		/// <summary>
		/// Empty in this stub, unlike Unity, where this forces every canvas to update its content
		/// at once.
		/// </summary>
		public static void ForceUpdateCanvases() {
		}

		/// <summary>Called by the frame loop after LateUpdate.</summary>
		internal static void PlaceCameraCanvases() {
			s_cameraCanvases.RemoveAll(c => c == null);
			foreach (Canvas canvas in s_cameraCanvases) {
				if (!canvas.DrawnByCamera || !canvas.isRootCanvas) {
					continue;
				}
				Camera camera = canvas.m_worldCamera;
				float viewHeight = camera.orthographic ? 2f * camera.orthographicSize
					: 2f * canvas.planeDistance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
				Transform eye = camera.transform;
				canvas.transform.SetPositionAndRotation(eye.position + eye.rotation * Vector3.forward * canvas.planeDistance, eye.rotation);
				// Only position, rotation and scale are set here. Unity also sizes the root
				// canvas's RectTransform to the screen divided by scaleFactor and folds
				// scaleFactor into this scale; this stub does neither.
				canvas.transform.localScale = Vector3.one * (viewHeight / camera.pixelHeight);
			}
		}
	}

	public sealed class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	[Serializable]
	public class RectOffset {
		public RectOffset() {
		}

		public RectOffset(int left, int right, int top, int bottom) {
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal => left + right;
		public int vertical => top + bottom;

		public override string ToString() {
			return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
		}
	}

	[Flags]
	public enum DrivenTransformProperties {
		None = 0,
		All = -1,
		AnchoredPositionX = 2,
		AnchoredPositionY = 4,
		AnchoredPositionZ = 8,
		Rotation = 16,
		ScaleX = 32,
		ScaleY = 64,
		ScaleZ = 128,
		AnchorMinX = 256,
		AnchorMinY = 512,
		AnchorMaxX = 1024,
		AnchorMaxY = 2048,
		SizeDeltaX = 4096,
		SizeDeltaY = 8192,
		PivotX = 16384,
		PivotY = 32768,
		AnchoredPosition = 6,
		AnchoredPosition3D = 14,
		Scale = 224,
		AnchorMin = 768,
		AnchorMax = 3072,
		Anchors = 3840,
		SizeDelta = 12288,
		Pivot = 49152
	}

	public struct DrivenRectTransformTracker {
		/// <summary>
		/// Empty here. Unity marks the given properties as driven, so the editor locks them and
		/// does not save them, and Clear releases them.
		/// </summary>
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) {
		}

		public void Clear() {
		}
	}

	public static class UISystemProfilerApi {
		/// <summary>
		/// Empty in this stub; Unity records a marker for the UI profiler.
		/// </summary>
		public static void AddMarker(string name, Object obj) {
		}
	}

	public sealed class RectTransformUtility {
		RectTransformUtility() {
		}

		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) {
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			if (t < 0f) return false;
			worldPoint = ray.origin + ray.direction * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) {
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) {
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
		}

		public static void FlipLayoutAxes(RectTransform rect, bool keepPositioning, bool recursive) {
			if (rect == null) return;
			if (recursive) {
				for (int i = 0; i < rect.childCount; i++) FlipLayoutAxes(rect.GetChild(i) as RectTransform, false, true);
			}
			rect.pivot = Swap(rect.pivot);
			rect.sizeDelta = Swap(rect.sizeDelta);
			if (keepPositioning) return;
			rect.anchoredPosition = Swap(rect.anchoredPosition);
			rect.anchorMin = Swap(rect.anchorMin);
			rect.anchorMax = Swap(rect.anchorMax);
		}

		public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive) {
			if (rect == null) return;
			if (recursive) {
				for (int i = 0; i < rect.childCount; i++) FlipLayoutOnAxis(rect.GetChild(i) as RectTransform, axis, false, true);
			}
			rect.pivot = Set(rect.pivot, axis, 1f - Get(rect.pivot, axis));
			if (keepPositioning) return;
			rect.anchoredPosition = Set(rect.anchoredPosition, axis, -Get(rect.anchoredPosition, axis));
			Vector2 min = rect.anchorMin;
			Vector2 max = rect.anchorMax;
			rect.anchorMin = Set(min, axis, 1f - Get(max, axis));
			rect.anchorMax = Set(max, axis, 1f - Get(min, axis));
		}

		static Vector2 Swap(Vector2 v) {
			return new Vector2(v.y, v.x);
		}

		static float Get(Vector2 v, int axis) {
			return axis == 0 ? v.x : v.y;
		}

		static Vector2 Set(Vector2 v, int axis, float value) {
			return axis == 0 ? new Vector2(value, v.y) : new Vector2(v.x, value);
		}
	}
}
