// Stand-in for Unity's Animator and AnimatorStateInfo (engine not available here). There is no state
// machine: parameters are stored (a trigger reads back through GetBool until reset), Play/CrossFade make the
// named state current at once, and no transition is ever in progress. A state lasts one second of
// normalized time per speed unit.
using System.Collections.Generic;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		readonly string stateName;

		internal AnimatorStateInfo(string stateName, float normalizedTime, float speed) {
			this.stateName = stateName ?? "";
			this.normalizedTime = normalizedTime;
			this.speed = speed;
		}

		public float normalizedTime { get; }
		public float speed { get; }
		/// <summary>
		/// This stub fixes the length at one second for every state, while Unity reports the
		/// current clip's length.
		/// </summary>
		public float length => 1f;
		public bool loop => false;

		public bool IsName(string name) {
			if (string.IsNullOrEmpty(stateName) || name == null) return false;
			if (name == stateName) return true;
			int dot = name.LastIndexOf('.');
			return dot >= 0 && name.Substring(dot + 1) == stateName;
		}

		public bool IsTag(string tag) {
			// This stub always returns false, unlike Unity, which compares the state's tag.
			return false;
		}
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		string state = "";
		RuntimeAnimatorController controller;
		int stateIndex;
		float stateTime;
		float stateStart;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }

		public void SetBool(string name, bool value) {
			bools[name] = value;
		}

		public bool GetBool(string name) {
			return bools.TryGetValue(name, out var v) && v;
		}

		/// <summary>Stand-in: a controller declared with a state list moves to the next state on each trigger.</summary>
		public RuntimeAnimatorController runtimeAnimatorController {
			get { return controller; }
			set {
				controller = value;
				stateIndex = 0;
				if (value != null && value.states.Length > 0) {
					Play(value.states[0]);
				}
			}
		}

		public void SetTrigger(string name) {
			bools[name] = true;
			if (controller != null && stateIndex + 1 < controller.states.Length) {
				Play(controller.states[++stateIndex]);
			}
		}

		public void ResetTrigger(string name) {
			bools[name] = false;
		}

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public float GetFloat(string name) {
			return floats.TryGetValue(name, out var v) ? v : 0f;
		}

		public void SetInteger(string name, int value) {
			ints[name] = value;
		}

		public int GetInteger(string name) {
			return ints.TryGetValue(name, out var v) ? v : 0;
		}

		public void Play(string stateName) {
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer) {
			Play(stateName, layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime) {
			state = stateName ?? "";
			stateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
			stateStart = Time.time;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) {
			Play(stateName, -1, 0f);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) {
			Play(stateName, layer, 0f);
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) {
			Play(stateName, layer, normalizedTimeOffset);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) {
			Play(stateName, -1, 0f);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) {
			Play(stateName, layer, 0f);
		}

		/// <summary>
		/// The layer index is ignored here: one state serves every layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo(state, stateTime + (Time.time - stateStart) * speed, speed);
		}

		public bool IsInTransition(int layerIndex) {
			return false;
		}

		/// <summary>
		/// The body is empty in this stub, whereas Unity's Animator.Update advances the animator by
		/// deltaTime. Here time moves only with Time.time.
		/// </summary>
		public void Update(float deltaTime) {
		}

		public void Rebind() {
		}

		public static int StringToHash(string name) {
			return name == null ? 0 : name.GetHashCode();
		}
	}

	/// <summary>Stand-in for Unity's animator controller asset: only its ordered list of states.</summary>
	public class RuntimeAnimatorController : Object {
		internal readonly string[] states;

		public RuntimeAnimatorController(params string[] states) {
			this.states = states ?? new string[0];
		}
	}
}
