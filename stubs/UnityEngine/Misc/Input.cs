// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (engine not available here). There is no
// device: Input reports a fake state that stays as set until changed. Stand-in-only setters for tests and
// the host: mousePosition/mouseScrollDelta setters, SetTouches, SetKeyState, SetMouseButtonState, SetAxis,
// ResetState. "Down"/"Up" flags last one frame: the frame loop clears them.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase {
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode {
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		BackQuote = 96,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public class Input {
		struct ButtonState {
			public bool held;
			public bool down;
			public bool up;
		}

		static readonly Dictionary<KeyCode, ButtonState> keys = new Dictionary<KeyCode, ButtonState>();
		static readonly Dictionary<int, ButtonState> mouseButtons = new Dictionary<int, ButtonState>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] currentTouches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// Always true here, whereas Unity reports whether the device has a touch screen.
		/// </summary>
		public static bool touchSupported => true;

		public static Touch[] touches => (Touch[])currentTouches.Clone();
		public static int touchCount => currentTouches.Length;

		public static Touch GetTouch(int index) {
			return currentTouches[index];
		}

		public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var s) && s.held;
		public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var s) && s.down;
		public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var s) && s.up;

		public static bool GetMouseButton(int button) => mouseButtons.TryGetValue(button, out var s) && s.held;
		public static bool GetMouseButtonDown(int button) => mouseButtons.TryGetValue(button, out var s) && s.down;
		public static bool GetMouseButtonUp(int button) => mouseButtons.TryGetValue(button, out var s) && s.up;

		/// <summary>
		/// An axis that was never set gives 0 here, while Unity throws an ArgumentException for a
		/// name not set up in the input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		/// <summary>
		/// Returns the same stored value as GetAxis. In Unity, GetAxis smooths keyboard and
		/// joystick input and GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);

		public static bool anyKey {
			get {
				foreach (var s in keys.Values) if (s.held) return true;
				foreach (var s in mouseButtons.Values) if (s.held) return true;
				return false;
			}
		}

		public static bool anyKeyDown {
			get {
				foreach (var s in keys.Values) if (s.down) return true;
				foreach (var s in mouseButtons.Values) if (s.down) return true;
				return false;
			}
		}

		public static void SetTouches(params Touch[] touches) {
			currentTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		/// <summary>A key or button goes down or up for one frame: the frame loop clears those after each frame.</summary>
		internal static void EndFrame() {
			foreach (KeyCode key in new List<KeyCode>(keys.Keys)) {
				keys[key] = new ButtonState { held = keys[key].held };
			}
			foreach (int button in new List<int>(mouseButtons.Keys)) {
				mouseButtons[button] = new ButtonState { held = mouseButtons[button].held };
			}
		}

		public static void SetKeyState(KeyCode key, bool held, bool down = false, bool up = false) {
			keys[key] = new ButtonState { held = held, down = down, up = up };
		}

		public static void SetMouseButtonState(int button, bool held, bool down = false, bool up = false) {
			mouseButtons[button] = new ButtonState { held = held, down = down, up = up };
		}

		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		public static void ResetState() {
			keys.Clear();
			mouseButtons.Clear();
			axes.Clear();
			currentTouches = new Touch[0];
			mousePosition = Vector3.zero;
			mouseScrollDelta = Vector2.zero;
		}
	}
}
