using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host {
	/// <summary>
	/// The player's hands: commands read from standard input, one a line, carried out between frames.
	/// `Type.Method [args]` calls that public method on the live object of that type (what a tap on the
	/// button wired to it does; `Type:Text.Method` picks the one showing Text or named so, `Type:N.Method` the Nth), `tap NAME|Type[:Selector][/Child]` taps a shown object (a button), `drag WHAT onto WHERE` drags one shown object onto another, `type [@field] TEXT` types into the input field shown, `key NAME` presses a key, `option NAME VALUE` sets a debug panel option, `show` prints the loaded scenes, the open popups and the text their text
	/// components show, `quit` ends. A handler that throws is logged, as in Unity, and the game goes on.
	/// </summary>
	public static class CommandConsole {
		static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

		public static void ListenToStandardInput() {
			new System.Threading.Thread(() => {
				string line;
				while ((line = Console.In.ReadLine()) != null) {
					lines.Enqueue(line);
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>Carries out the commands that have arrived.</summary>
		public static void RunPending() {
			string line;
			while (lines.TryDequeue(out line)) {
				Console.WriteLine(Run(line));
			}
		}

		/// <summary>Carries out one command and returns what it prints.</summary>
		public static string Run(string line) {
			line = line.Trim();
			if (line.Length == 0) {
				return "";
			}
			if (line == "quit") {
				Application.Quit();
				return "> quit";
			}
			if (line == "show") {
				return Show();
			}
			if (line.StartsWith("type ")) {
				return Type(line.Substring(5));
			}
			if (line.StartsWith("tap ")) {
				return Tap(line.Substring(4).Trim());
			}
			if (line.StartsWith("drag ")) {
				return Drag(line.Substring(5).Trim());
			}
			if (line.StartsWith("key ")) {
				return Key(line.Substring(4).Trim());
			}
			if (line.StartsWith("option ")) {
				return Option(line.Substring(7).Trim());
			}
			// Type[:Selector].Method [args]: the selector may hold spaces and dots.
			Match call = Regex.Match(line, @"^(?<target>\S.*?)\.(?<method>[A-Za-z_]\w*)(\s+(?<args>.*))?$");
			if (!call.Success) {
				return "> unknown command: " + line;
			}
			string[] args = call.Groups["args"].Success ? SplitArgs(call.Groups["args"].Value) : new string[0];
			return "> " + Call(call.Groups["target"].Value, call.Groups["method"].Value, args);
		}

		static string Call(string typeName, string methodName, string[] args) {
			string selector = null;
			int colon = typeName.IndexOf(':');
			if (colon > 0) {
				selector = typeName.Substring(colon + 1);
				typeName = typeName.Substring(0, colon);
			}
			Type type = FindType(typeName);
			if (type == null) {
				return "no type " + typeName;
			}
			Object target = Find(type, selector);
			if (target == null) {
				return "no live " + typeName + (selector != null ? ":" + selector : "");
			}
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				ParameterInfo[] ps = method.GetParameters();
				if (method.Name != methodName || ps.Length < args.Length || ps.Skip(args.Length).Any(p => !p.IsOptional)) {
					continue;
				}
				object[] values = new object[ps.Length];
				bool fits = true;
				for (int i = 0; i < ps.Length && fits; i++) {
					if (i < args.Length) {
						fits = TryConvert(args[i], ps[i].ParameterType, out values[i]);
					} else {
						values[i] = ps[i].DefaultValue;
					}
				}
				if (!fits) {
					continue;
				}
				object result;
				try {
					result = method.Invoke(target, values);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException, target);
					return typeName + "." + methodName + " threw " + e.InnerException.GetType().Name;
				}
				if (result is System.Collections.IEnumerator routine && target is MonoBehaviour behaviour) {
					behaviour.StartCoroutine(routine);
				}
				return typeName + "." + methodName + (result != null ? " = " + result : "");
			}
			return "no public " + typeName + "." + methodName + " taking " + args.Length + " argument(s)";
		}

		/// <summary>
		/// The live object of the type; with a selector, the one whose text shows it (e.g. a list row
		/// `MenuItemElement:Guide`) or whose name it is (`SynSlider:MinimumLevel`), or the Nth one (`Safe:2`, from 0).
		/// </summary>
		static Object Find(Type type, string selector) {
			if (selector == null) {
				return Object.FindObjectOfType(type);
			}
			Object[] live = Object.FindObjectsOfType(type);
			int index;
			if (int.TryParse(selector, out index)) {
				return index >= 0 && index < live.Length ? live[index] : null;
			}
			foreach (Object candidate in live) {
				Component component = candidate as Component;
				if (component != null && (component.name == selector || component.GetComponentsInChildren<TMP_Text>().Any(label => label.text != null && label.text.Contains(selector)))) {
					return candidate;
				}
			}
			return null;
		}

		static Type FindType(string name) {
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				foreach (Type type in SafeTypes(assembly)) {
					if ((type.FullName == name || type.Name == name) && typeof(Object).IsAssignableFrom(type)) {
						return type;
					}
				}
			}
			return null;
		}

		static IEnumerable<Type> SafeTypes(Assembly assembly) {
			try {
				return assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				return e.Types.Where(t => t != null);
			}
		}

		static bool TryConvert(string text, Type type, out object value) {
			value = null;
			try {
				if (type == typeof(string)) {
					value = text;
				} else if (type.IsEnum) {
					value = Enum.Parse(type, text, true);
				} else if (type == typeof(bool) || type.IsPrimitive || type == typeof(decimal)) {
					value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				} else {
					return false;
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		static string[] SplitArgs(string text) {
			List<string> args = new List<string>();
			StringBuilder current = new StringBuilder();
			bool quoted = false;
			foreach (char c in text) {
				if (c == '"') {
					quoted = !quoted;
				} else if (c == ' ' && !quoted) {
					if (current.Length > 0) {
						args.Add(current.ToString());
						current.Clear();
					}
				} else {
					current.Append(c);
				}
			}
			if (current.Length > 0) {
				args.Add(current.ToString());
			}
			return args.ToArray();
		}

		/// <summary>
		/// Taps a shown object as a player's finger does: `NAME` (the object of that name), `Type[:Selector]`
		/// (the live object of that type, picked as for a call), and `.../Child` (its child of that name: a
		/// button on a list row).
		/// </summary>
		static string Tap(string what) {
			GameObject target = Shown(what);
			if (target == null) {
				return "> no shown " + what;
			}
			ExecuteEvents.Execute(target, PointerOver(target), ExecuteEvents.pointerClickHandler);
			return "> tapped " + what;
		}

		/// <summary>
		/// Drags a shown object onto another as a player's finger does (`WHAT onto WHERE`, each picked as for a
		/// tap): the drag begins on WHAT, ends with a drop on WHERE.
		/// </summary>
		static string Drag(string text) {
			string[] parts = text.Split(" onto ", 2);
			GameObject what = Shown(parts[0]);
			GameObject where = parts.Length > 1 ? Shown(parts[1]) : null;
			if (what == null || where == null) {
				return "> no shown " + text;
			}
			PointerEventData pointer = PointerOver(where);
			pointer.pointerDrag = what;
			ExecuteEvents.Execute(what, pointer, ExecuteEvents.beginDragHandler);
			ExecuteEvents.Execute(where, pointer, ExecuteEvents.dropHandler);
			ExecuteEvents.Execute(what, pointer, ExecuteEvents.endDragHandler);
			return "> dragged " + parts[0] + " onto " + parts[1];
		}

		/// <summary>The shown object `NAME` or `Type[:Selector]`, or with `/Child` its child of that name.</summary>
		static GameObject Shown(string what) {
			string[] parts = what.Split('/', 2);
			GameObject target = GameObject.Find(parts[0]);
			if (target == null) {
				string[] typed = parts[0].Split(':', 2);
				Type type = FindType(typed[0]);
				Component found = type == null ? null : Find(type, typed.Length > 1 ? typed[1] : null) as Component;
				target = found != null ? found.gameObject : null;
			}
			if (target != null && parts.Length > 1) {
				Transform child = target.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == parts[1]);
				target = child != null ? child.gameObject : null;
			}
			return target;
		}

		/// <summary>
		/// A finger over the object as Unity's raycast reports it: seen through the camera of the object's scene
		/// (the main camera otherwise), at the screen point the object shows at.
		/// </summary>
		static PointerEventData PointerOver(GameObject target) {
			PointerEventData pointer = new PointerEventData(EventSystem.current);
			Camera camera = Camera.allCameras.FirstOrDefault(c => c.gameObject.scene == target.scene) ?? Camera.main;
			if (camera != null) {
				pointer.pointerPressRaycast = pointer.pointerCurrentRaycast = new RaycastResult { gameObject = target, module = camera.GetComponent<CameraRaycaster>() ?? camera.gameObject.AddComponent<CameraRaycaster>() };
				pointer.pressPosition = pointer.position = camera.WorldToScreenPoint(target.transform.position);
			}
			return pointer;
		}

		/// <summary>Presses the key (a KeyCode name) during the next frame, as a keyboard does.</summary>
		static string Key(string name) {
			KeyCode key;
			if (!Enum.TryParse(name, out key)) {
				return "> no key " + name;
			}
			Input.SetKeyState(key, false, true);
			return "> pressed " + key;
		}

		/// <summary>Sets an option on the debug panel's Options tab (SROptions), while the panel is shown.</summary>
		static string Option(string text) {
			string[] words = text.Split(' ', 2);
			PropertyInfo option = typeof(SROptions).GetProperty(words[0]);
			object value;
			if (!SRDebug.Instance.IsDebugPanelVisible) {
				return "> no debug panel shown";
			}
			if (option == null || words.Length < 2 || !TryConvert(words[1], option.PropertyType, out value)) {
				return "> no option " + text;
			}
			option.SetValue(SROptions.Current, value);
			return "> " + words[0] + " = " + option.GetValue(SROptions.Current);
		}

		/// <summary>
		/// Types the text into the input field shown, as a player's keyboard does: `@name TEXT` into the
		/// field of that name when several are shown.
		/// </summary>
		static string Type(string text) {
			TMP_InputField field = Object.FindObjectOfType<TMP_InputField>();
			if (text.StartsWith("@")) {
				string[] words = text.Split(' ', 2);
				field = Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == words[0].Substring(1));
				text = words.Length > 1 ? words[1] : "";
			}
			if (field == null) {
				return "> no input field";
			}
			field.text = text;
			return "> typed into " + field.name;
		}

		/// <summary>The loaded scenes, the open popups and the text their text components show.</summary>
		public static string Show() {
			StringBuilder text = new StringBuilder();
			text.Append("scenes:");
			for (int i = 0; i < SceneManager.sceneCount; i++) {
				text.Append(' ').Append(SceneManager.GetSceneAt(i).name);
			}
			text.AppendLine();
			if (AbstractManagers.Popup != null) {
				AbstractManagers.Popup.ForEachPopupInList(popup => {
					text.Append("popup ").AppendLine(popup.name);
					foreach (TMP_Text label in popup.GetComponentsInChildren<TMP_Text>()) {
						if (!string.IsNullOrEmpty(label.text)) {
							text.Append("  ").Append(label.name).Append(": ").AppendLine(label.text);
						}
					}
				});
			}
			return text.ToString().TrimEnd();
		}
	}

	/// <summary>The raycaster of a camera a console tap comes through (in Unity, the one on the camera that hit the object).</summary>
	public class CameraRaycaster : BaseRaycaster {
		public override Camera eventCamera => GetComponent<Camera>();

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
		}
	}
}
