// Stand-in for Unity's device and immediate-mode APIs: QualitySettings, SystemInfo, BatteryStatus,
// RenderSettings, AndroidJavaObject/AndroidJavaClass, GUI, GUILayout, GUILayoutUtility, Gizmos (engine not
// available here). Settings are stored; Java calls, drawing and layout do nothing.
using System;

namespace UnityEngine {
	public sealed class QualitySettings {
		static int level = 3;

		/// <summary>
		/// A fixed list of six levels here; Unity's names come from the project's quality settings.
		/// </summary>
		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

		public static int GetQualityLevel() {
			return level;
		}

		public static void SetQualityLevel(int index) {
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}

		public static void IncreaseLevel(bool applyExpensiveChanges = false) {
			SetQualityLevel(level + 1);
		}

		public static void DecreaseLevel(bool applyExpensiveChanges = false) {
			SetQualityLevel(level - 1);
		}
	}

	public enum BatteryStatus {
		Unknown = 0,
		Charging = 1,
		Discharging = 2,
		NotCharging = 3,
		Full = 4,
		Unplugged = 5
	}

	public sealed class SystemInfo {
		/// <summary>
		/// Model, unique identifier and memory size are fixed values here, where Unity reports the
		/// actual device.
		/// </summary>
		public static string deviceModel => "Stand-in";
		public static string deviceName => Environment.MachineName;
		public static string deviceUniqueIdentifier => "stand-in-device";
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		public static int systemMemorySize => 4096;
		public static float batteryLevel => -1f;
		public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
	}

	public sealed class RenderSettings {
		public static bool fog { get; set; }
	}

	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject(string className, params object[] args) {
		}

		public void Call(string methodName, params object[] args) {
		}

		/// <summary>
		/// Nothing reaches Java here: the void calls do nothing and the typed calls and field reads
		/// give default(T), where Unity runs them through JNI on Android.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) {
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args) {
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			return default(T);
		}

		public T Get<T>(string fieldName) {
			return default(T);
		}

		public T GetStatic<T>(string fieldName) {
			return default(T);
		}

		public void Dispose() {
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}

	public class GUI {
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		public static void DrawTexture(Rect position, Texture image) {
		}

		public static void Label(Rect position, string text) {
		}
	}

	public sealed class GUILayoutOption {
	}

	public class GUILayout {
		public static void BeginHorizontal(params GUILayoutOption[] options) {
		}

		public static void EndHorizontal() {
		}

		public static void BeginVertical(params GUILayoutOption[] options) {
		}

		public static void EndVertical() {
		}

		public static void Space(float pixels) {
		}

		public static void Label(string text, params GUILayoutOption[] options) {
		}
	}

	public class GUILayoutUtility {
		/// <summary>
		/// Always the rect (0, 0, 1, 1) here, where Unity gives the rect of the last control laid
		/// out.
		/// </summary>
		public static Rect GetLastRect() {
			return new Rect(0f, 0f, 1f, 1f);
		}
	}

	public sealed class Gizmos {
		public static Color color { get; set; } = Color.white;

		public static void DrawWireCube(Vector3 center, Vector3 size) {
		}

		public static void DrawCube(Vector3 center, Vector3 size) {
		}

		public static void DrawLine(Vector3 from, Vector3 to) {
		}
	}
}
