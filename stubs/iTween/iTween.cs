// Stand-in for the iTween animation library (the global iTween class; this fork makes EasingFunction and
// GetEasingFunction public). Written from its callers and iTween's documented behaviour. Each tween is an
// iTween component on the target GameObject, run by Update on the frame loop (Time.deltaTime, or the
// unscaled delta with "ignoretimescale"). Starting values are read when the tween starts (after "delay").
// Callbacks ("onstart"/"onupdate"/"oncomplete") are method names sent with SendMessage to their
// "...target" (default: the tweened object) with "...params"; a ValueTo's onupdate gets the current value.
// A finished tween is destroyed after its oncomplete; looping ones run until stopped.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear,
		spring,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic,
		punch
	}

	public enum LoopType {
		none,
		loop,
		pingPong
	}

	public delegate float EasingFunction(float start, float end, float value);

	public static class Defaults {
		public static float time = 1f;
		public static float delay = 0f;
		public static EaseType easeType = EaseType.easeOutExpo;
		public static LoopType loopType = LoopType.none;
		public static bool isLocal = false;
	}

	enum ValueKind { Float, Vector2, Vector3, Color, Rect }

	public string id = "";
	public string type = "";
	public string method = "";
	public string _name = "";
	public float time;
	public float delay;
	public EaseType easeType;
	public LoopType loopType;
	public bool isRunning;
	public bool isPaused;

	Hashtable args;
	bool started;
	bool finished;
	bool reverse;
	bool isLocal;
	bool useRealTime;
	float delayLeft;
	float runningTime;
	float[] from;
	float[] to;
	float[] previous;
	ValueKind valueKind;
	EasingFunction ease;
	System.Random shakeRandom;

	public static Hashtable Hash(params object[] args) {
		var table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("iTween: Hash requires an even number of arguments.");
			return null;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>
	/// Unlike iTween, which also insists on an "onupdate" callback for ValueTo, this stub needs
	/// only "from" and "to".
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args) {
		args = CleanArgs(args);
		if (args == null) return;
		if (!args.Contains("from") || !args.Contains("to")) {
			Debug.LogError("iTween: ValueTo requires 'from' and 'to'.");
			return;
		}
		Launch(target, args, "value", KindOf(args["from"]).ToString().ToLowerInvariant());
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		MoveTo(target, Hash("position", position, "time", time));
	}

	/// <summary>
	/// Only "position" (or "x"/"y"/"z") is read as the target here; iTween's path-following keys
	/// such as "path", "orienttopath" and "looktarget" are ignored.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "move", "to");
	}

	public static void MoveFrom(GameObject target, Vector3 position, float time) {
		MoveFrom(target, Hash("position", position, "time", time));
	}

	public static void MoveFrom(GameObject target, Hashtable args) {
		args = CleanArgs(args);
		if (target == null || args == null) return;
		bool local = GetBool(args, "islocal", Defaults.isLocal);
		Transform t = target.transform;
		Vector3 original = local ? t.localPosition : t.position;
		Vector3 start = Target(args, "position", original, tr => local ? tr.localPosition : tr.position);
		if (local) t.localPosition = start;
		else t.position = start;
		args["position"] = original;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		Launch(target, args, "move", "to");
	}

	public static void MoveBy(GameObject target, Vector3 amount, float time) {
		MoveBy(target, Hash("amount", amount, "time", time));
	}

	public static void MoveBy(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "move", "by");
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "scale", "to");
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time) {
		RotateTo(target, Hash("rotation", rotation, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "rotate", "to");
	}

	public static void RotateBy(GameObject target, Vector3 amount, float time) {
		RotateBy(target, Hash("amount", amount, "time", time));
	}

	public static void RotateBy(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "rotate", "by");
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time) {
		PunchScale(target, Hash("amount", amount, "time", time));
	}

	public static void PunchScale(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "punch", "scale");
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time) {
		PunchPosition(target, Hash("amount", amount, "time", time));
	}

	public static void PunchPosition(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "punch", "position");
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	public static void ShakePosition(GameObject target, Hashtable args) {
		Launch(target, CleanArgs(args), "shake", "position");
	}

	public static void Stop() {
		foreach (var tween in FindObjectsOfType<iTween>()) tween.Dispose();
	}

	public static void Stop(string type) {
		foreach (var tween in FindObjectsOfType<iTween>()) {
			if (tween.IsOfType(type)) tween.Dispose();
		}
	}

	public static void Stop(GameObject target) {
		Stop(target, false);
	}

	public static void Stop(GameObject target, bool includechildren) {
		if (target == null) return;
		var tweens = includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
		foreach (var tween in tweens) tween.Dispose();
	}

	public static void Stop(GameObject target, string type) {
		if (target == null) return;
		foreach (var tween in target.GetComponents<iTween>()) {
			if (tween.IsOfType(type)) tween.Dispose();
		}
	}

	public static void StopByName(string name) {
		foreach (var tween in FindObjectsOfType<iTween>()) {
			if (tween._name == name) tween.Dispose();
		}
	}

	public static void StopByName(GameObject target, string name) {
		if (target == null) return;
		foreach (var tween in target.GetComponents<iTween>()) {
			if (tween._name == name) tween.Dispose();
		}
	}

	public static EasingFunction GetEasingFunction(EaseType easeType) {
		if (easeType == EaseType.punch) return (start, end, value) => start + (end - start) * Punch(1f, value);
		return (start, end, value) => start + (end - start) * Ease(easeType, value);
	}

	static void Launch(GameObject target, Hashtable args, string type, string method) {
		if (target == null || args == null) return;
		var tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.args = args;
		tween.id = Guid.NewGuid().ToString();
		tween._name = args["name"] as string ?? "";
		tween.time = GetFloat(args, "time", Defaults.time);
		tween.delay = GetFloat(args, "delay", Defaults.delay);
		tween.easeType = GetEnum(args, "easetype", Defaults.easeType);
		tween.loopType = GetEnum(args, "looptype", Defaults.loopType);
		tween.isLocal = GetBool(args, "islocal", Defaults.isLocal);
		tween.useRealTime = GetBool(args, "ignoretimescale", false);
		tween.delayLeft = tween.delay;
		tween.ease = GetEasingFunction(tween.easeType);
	}

	static Hashtable CleanArgs(Hashtable args) {
		if (args == null) return null;
		var clean = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args) {
			object v = e.Value;
			if (v is int || v is double || v is long || v is short || v is decimal) v = Convert.ToSingle(v);
			clean[e.Key.ToString().ToLowerInvariant()] = v;
		}
		return clean;
	}

	static float GetFloat(Hashtable args, string key, float fallback) {
		object v = args[key];
		return v is IConvertible ? Convert.ToSingle(v) : fallback;
	}

	static bool GetBool(Hashtable args, string key, bool fallback) {
		object v = args[key];
		if (v is bool b) return b;
		if (v is string s && bool.TryParse(s, out b)) return b;
		return fallback;
	}

	static T GetEnum<T>(Hashtable args, string key, T fallback) where T : struct {
		object v = args[key];
		if (v is T e) return e;
		if (v is string s && Enum.TryParse(s, true, out e)) return e;
		return fallback;
	}

	static Vector3 Target(Hashtable args, string key, Vector3 current, Func<Transform, Vector3> fromTransform) {
		Vector3 v = current;
		object o = args[key];
		if (o is Vector3 v3) v = v3;
		else if (o is Vector2 v2) v = new Vector3(v2.x, v2.y, current.z);
		else if (o is Transform t && t != null) v = fromTransform(t);
		if (args["x"] is float x) v.x = x;
		if (args["y"] is float y) v.y = y;
		if (args["z"] is float z) v.z = z;
		return v;
	}

	static Vector3 Amount(Hashtable args) {
		return Target(args, "amount", Vector3.zero, t => t.position);
	}

	static ValueKind KindOf(object o) {
		if (o is Vector2) return ValueKind.Vector2;
		if (o is Vector3) return ValueKind.Vector3;
		if (o is Color) return ValueKind.Color;
		if (o is Rect) return ValueKind.Rect;
		return ValueKind.Float;
	}

	static float[] Pack(object o) {
		switch (o) {
			case Vector2 v: return new[] { v.x, v.y };
			case Vector3 v: return new[] { v.x, v.y, v.z };
			case Color c: return new[] { c.r, c.g, c.b, c.a };
			case Rect r: return new[] { r.x, r.y, r.width, r.height };
			case IConvertible n: return new[] { Convert.ToSingle(n) };
			default: return new[] { 0f };
		}
	}

	static float At(float[] a, int i) {
		return i < a.Length ? a[i] : 0f;
	}

	object Unpack(float[] v) {
		switch (valueKind) {
			case ValueKind.Vector2: return new Vector2(At(v, 0), At(v, 1));
			case ValueKind.Vector3: return new Vector3(At(v, 0), At(v, 1), At(v, 2));
			case ValueKind.Color: return new Color(At(v, 0), At(v, 1), At(v, 2), At(v, 3));
			case ValueKind.Rect: return new Rect(At(v, 0), At(v, 1), At(v, 2), At(v, 3));
			default: return At(v, 0);
		}
	}

	static float[] V(Vector3 v) {
		return new[] { v.x, v.y, v.z };
	}

	static Vector3 V(float[] a) {
		return new Vector3(a[0], a[1], a[2]);
	}

	bool IsOfType(string name) {
		if (string.IsNullOrEmpty(name)) return false;
		return (type + method).StartsWith(name.ToLowerInvariant(), StringComparison.Ordinal);
	}

	void Start() {
		if (!finished && args != null && delayLeft <= 0f) Begin();
	}

	void Update() {
		if (finished) return;
		if (args == null) {
			Dispose();
			return;
		}
		float dt = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delayLeft > 0f) {
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			dt = -delayLeft;
			delayLeft = 0f;
		}
		if (!started) {
			if (!Begin()) return;
		}
		if (isPaused) return;
		runningTime += dt;
		if (time <= 0f || runningTime >= time - 1e-4f) {
			Complete();
			return;
		}
		float t = runningTime / time;
		Apply(reverse ? 1f - t : t, false);
		Callback("onupdate");
	}

	bool Begin() {
		started = true;
		isRunning = true;
		Transform tr = transform;
		switch (type + method) {
		case "valuefloat":
		case "valuevector2":
		case "valuevector3":
		case "valuecolor":
		case "valuerect":
			valueKind = KindOf(args["from"]);
			from = Pack(args["from"]);
			to = Pack(args["to"]);
			break;
		case "moveto":
			from = V(isLocal ? tr.localPosition : tr.position);
			to = V(Target(args, "position", V(from), t => isLocal ? t.localPosition : t.position));
			break;
		case "scaleto":
			from = V(tr.localScale);
			to = V(Target(args, "scale", tr.localScale, t => t.localScale));
			break;
		case "rotateto": {
			from = V(isLocal ? tr.localEulerAngles : tr.eulerAngles);
			to = V(Target(args, "rotation", V(from), t => isLocal ? t.localEulerAngles : t.eulerAngles));
			for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
			break;
		}
		case "moveby":
			from = new float[3];
			to = V(Amount(args));
			break;
		case "rotateby":
			from = new float[3];
			to = V(Amount(args) * 360f);
			break;
		case "punchscale":
			from = V(tr.localScale);
			to = V(Amount(args));
			break;
		case "punchposition":
			from = V(tr.localPosition);
			to = V(Amount(args));
			break;
		case "shakeposition":
			from = V(isLocal ? tr.localPosition : tr.position);
			to = V(Amount(args));
			break;
		default:
			Dispose();
			return false;
		}
		previous = (float[])from.Clone();
		if (type == "move" && method == "by" || type == "rotate" && method == "by") previous = new float[3];
		if (args["speed"] != null) {
			float speed = GetFloat(args, "speed", 0f);
			float distance = 0f;
			for (int i = 0; i < from.Length; i++) distance += (At(to, i) - from[i]) * (At(to, i) - from[i]);
			if (speed > 0f) time = Mathf.Sqrt(distance) / speed;
		}
		ConflictCheck();
		if (finished) return false;
		Callback("onstart");
		return true;
	}

	void ConflictCheck() {
		if (type == "value") return;
		foreach (var other in GetComponents<iTween>()) {
			if (other == this || other.finished || !other.isRunning || other.type != type || other.method != method) continue;
			if (SameArgs(other.args, args)) {
				Dispose();
				return;
			}
			other.Dispose();
		}
	}

	static bool SameArgs(Hashtable a, Hashtable b) {
		if (a == null || b == null || a.Count != b.Count) return false;
		foreach (DictionaryEntry e in a) {
			if (!b.Contains(e.Key) || !Equals(e.Value, b[e.Key])) return false;
		}
		return true;
	}

	void Apply(float t, bool end) {
		Transform tr = transform;
		float[] cur = new float[from.Length];
		if (type == "punch" || type == "shake") {
			shakeRandom = shakeRandom ?? new System.Random(id.GetHashCode());
			for (int i = 0; i < cur.Length; i++) {
				if (end) cur[i] = from[i];
				else if (type == "punch") cur[i] = from[i] + Punch(to[i], t);
				else cur[i] = from[i] + to[i] * (1f - t) * ((float)shakeRandom.NextDouble() * 2f - 1f);
			}
		} else {
			for (int i = 0; i < cur.Length; i++) cur[i] = end ? (t >= 1f ? At(to, i) : from[i]) : ease(from[i], At(to, i), t);
		}
		switch (type + method) {
		case "moveto":
			if (isLocal) tr.localPosition = V(cur);
			else tr.position = V(cur);
			break;
		case "scaleto":
		case "punchscale":
			tr.localScale = V(cur);
			break;
		case "rotateto":
			if (isLocal) tr.localRotation = Quaternion.Euler(V(cur));
			else tr.rotation = Quaternion.Euler(V(cur));
			break;
		case "moveby": {
			Vector3 delta = V(cur) - V(previous);
			tr.position += IsWorldSpace() ? delta : tr.rotation * delta;
			break;
		}
		case "rotateby": {
			Quaternion delta = Quaternion.Euler(V(cur) - V(previous));
			tr.rotation = IsWorldSpace() ? delta * tr.rotation : tr.rotation * delta;
			break;
		}
		case "punchposition":
			tr.localPosition = V(cur);
			break;
		case "shakeposition":
			if (isLocal) tr.localPosition = V(cur);
			else tr.position = V(cur);
			break;
		default:
			args["onupdateparams"] = Unpack(cur);
			break;
		}
		previous = cur;
	}

	bool IsWorldSpace() {
		object s = args["space"];
		return s != null && s.ToString() == "World";
	}

	void Complete() {
		float end = reverse ? 0f : 1f;
		Apply(end, true);
		if (type == "value") Callback("onupdate");
		if (loopType == LoopType.none) {
			Dispose();
		} else {
			if (loopType == LoopType.pingPong) reverse = !reverse;
			else if (type == "move" && method == "by" || type == "rotate" && method == "by") previous = new float[3];
			else Apply(0f, false);
			runningTime = 0f;
			delayLeft = delay;
		}
		Callback("oncomplete");
	}

	void Callback(string kind) {
		if (!(args[kind] is string methodName) || methodName.Length == 0) return;
		GameObject receiver = args[kind + "target"] as GameObject;
		if (receiver == null) receiver = args[kind + "target"] == null ? gameObject : null;
		if (receiver == null) return;
		receiver.SendMessage(methodName, args[kind + "params"], SendMessageOptions.DontRequireReceiver);
	}

	void Dispose() {
		if (finished) return;
		finished = true;
		isRunning = false;
		Destroy(this);
	}

	static float Punch(float amplitude, float t) {
		if (t <= 0f || t >= 1f) return 0f;
		return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
	}

	static float Ease(EaseType e, float t) {
		const float back = 1.70158f;
		switch (e) {
		case EaseType.linear: return t;
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
		case EaseType.easeInOutQuad: return InOut(t, 2f);
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
		case EaseType.easeInOutCubic: return InOut(t, 3f);
		case EaseType.easeInQuart: return Mathf.Pow(t, 4f);
		case EaseType.easeOutQuart: return 1f - Mathf.Pow(1f - t, 4f);
		case EaseType.easeInOutQuart: return InOut(t, 4f);
		case EaseType.easeInQuint: return Mathf.Pow(t, 5f);
		case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
		case EaseType.easeInOutQuint: return InOut(t, 5f);
		case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
		case EaseType.easeInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
		case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
		case EaseType.easeOutExpo: return t == 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInOutExpo:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
		case EaseType.easeInCirc: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
		case EaseType.easeOutCirc: return Mathf.Sqrt(Mathf.Max(0f, 1f - (t - 1f) * (t - 1f)));
		case EaseType.easeInOutCirc:
			return t < 0.5f
				? (1f - Mathf.Sqrt(Mathf.Max(0f, 1f - 4f * t * t))) / 2f
				: (Mathf.Sqrt(Mathf.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f) / 2f;
		case EaseType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
		case EaseType.easeOutBack: return 1f + (back + 1f) * Mathf.Pow(t - 1f, 3f) + back * Mathf.Pow(t - 1f, 2f);
		case EaseType.easeInOutBack: {
			const float c = back * 1.525f;
			return t < 0.5f
				? Mathf.Pow(2f * t, 2f) * ((c + 1f) * 2f * t - c) / 2f
				: (Mathf.Pow(2f * t - 2f, 2f) * ((c + 1f) * (t * 2f - 2f) + c) + 2f) / 2f;
		}
		case EaseType.easeInElastic:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * Mathf.PI / 3f));
		case EaseType.easeOutElastic:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
		case EaseType.easeInOutElastic:
			if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
			return t < 0.5f
				? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f))) / 2f
				: Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f)) / 2f + 1f;
		case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
		case EaseType.easeOutBounce: return BounceOut(t);
		case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
		case EaseType.spring: {
			float c = Mathf.Clamp01(t);
			return (Mathf.Sin(c * Mathf.PI * (0.2f + 2.5f * c * c * c)) * Mathf.Pow(1f - c, 2.2f) + c) * (1f + 1.2f * (1f - c));
		}
		default: return t;
		}
	}

	static float InOut(float t, float power) {
		return t < 0.5f ? Mathf.Pow(2f, power - 1f) * Mathf.Pow(t, power) : 1f - Mathf.Pow(-2f * t + 2f, power) / 2f;
	}

	static float BounceOut(float t) {
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) {
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d) {
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
