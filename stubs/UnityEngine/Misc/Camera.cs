// Stand-in for Unity's Camera, Screen and Resolution (engine not available here). Nothing is rendered. The
// projection helpers use the camera's transform (position and rotation, scale ignored): orthographic
// cameras map orthographicSize to half the view height, perspective ones use fieldOfView; screen points are
// viewport points times pixelWidth/pixelHeight (the target texture's size, else Screen's).
using System.Collections.Generic;

namespace UnityEngine {
	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() {
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public sealed class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		/// <summary>
		/// Fixed at 160 in this stub, whereas Unity reports the device's value, or 0 when it cannot
		/// tell.
		/// </summary>
		public static float dpi => 160f;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		/// <summary>
		/// Only the current resolution, at a fixed 60 Hz, is listed here; Unity lists every
		/// full-screen mode the monitor supports.
		/// </summary>
		public static Resolution[] resolutions => new[] { currentResolution };
		public static Rect safeArea => new Rect(0f, 0f, width, height);

		/// <summary>
		/// The new size takes effect at once here, while in Unity the switch happens when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum CameraClearFlags {
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f;

		/// <summary>
		/// Unity returns the first enabled camera tagged MainCamera, or null when there is none.
		/// Here a camera whose object is named Main Camera wins; otherwise the first active and
		/// enabled camera found is used, so a scene with any such camera never gives null.
		/// </summary>
		public static Camera main {
			get {
				Camera first = null;
				foreach (var c in Object.FindObjectsOfType<Camera>()) {
					if (c == null || !c.isActiveAndEnabled) continue;
					if (c.gameObject.name == "Main Camera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public static Camera[] allCameras {
			get {
				var list = new List<Camera>();
				foreach (var c in Object.FindObjectsOfType<Camera>()) {
					if (c != null && c.isActiveAndEnabled) list.Add(c);
				}
				return list.ToArray();
			}
		}

		float HalfHeight(float z) {
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return Mathf.Abs(h) < 1e-6f ? 1e-6f : h;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			float halfW = halfH * aspect;
			return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float halfH = HalfHeight(position.z);
			float halfW = halfH * aspect;
			var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) {
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) {
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position) {
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
