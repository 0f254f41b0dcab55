// Stand-in for Unity's UnityEngine.Events.UnityEventBase and UnityEvent<...> (engine not available here).
// Runtime listeners live in a list that is not serialized (a clone starts with none, as in Unity);
// persistent calls (the ones wired in the inspector) are serialized and run first, by method name.
// Invoke works on a snapshot: a listener added or removed during an Invoke takes effect at the next one.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
	public enum PersistentListenerMode {
		EventDefined,
		Void,
		Object,
		Int,
		Float,
		String,
		Bool
	}

	[Serializable]
	public class PersistentCall {
		/// <summary>
		/// Unity's persistent call also has a call state whose Off value disables it; there is none
		/// here, so every stored call with a target and a method name runs.
		/// </summary>
		[SerializeField] internal Object m_Target;
		[SerializeField] internal string m_MethodName;
		[SerializeField] internal PersistentListenerMode m_Mode;
		[SerializeField] internal Object m_ObjectArgument;
		[SerializeField] internal int m_IntArgument;
		[SerializeField] internal float m_FloatArgument;
		[SerializeField] internal string m_StringArgument;
		[SerializeField] internal bool m_BoolArgument;

		public Object target => m_Target;
		public string methodName => m_MethodName;
		public PersistentListenerMode mode => m_Mode;

		internal void Invoke(object[] eventArgs) {
			if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) {
				return;
			}
			object[] args;
			switch (m_Mode) {
				case PersistentListenerMode.EventDefined: args = eventArgs; break;
				case PersistentListenerMode.Void: args = new object[0]; break;
				case PersistentListenerMode.Object: args = new object[] { m_ObjectArgument }; break;
				case PersistentListenerMode.Int: args = new object[] { m_IntArgument }; break;
				case PersistentListenerMode.Float: args = new object[] { m_FloatArgument }; break;
				case PersistentListenerMode.String: args = new object[] { m_StringArgument }; break;
				default: args = new object[] { m_BoolArgument }; break;
			}
			for (Type t = m_Target.GetType(); t != null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != m_MethodName) {
						continue;
					}
					// Unity resolves a persistent call to a method whose parameter types match the
					// mode's argument, or the event's types, exactly. This stub searches on every
					// Invoke and takes the first same-named method up the type chain whose
					// parameters accept the values, filling trailing parameters from their
					// defaults.
					object[] callArgs = Bind(m.GetParameters(), args);
					if (callArgs != null) {
						m.Invoke(m_Target, callArgs);
						return;
					}
				}
			}
			Debug.LogWarning("UnityEvent: no method " + m_MethodName + " on " + m_Target.GetType().Name);
		}

		static object[] Bind(ParameterInfo[] ps, object[] args) {
			if (ps.Length < args.Length) {
				return null;
			}
			object[] result = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) {
				if (i < args.Length) {
					Type pt = ps[i].ParameterType;
					if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) {
						return null;
					}
					result[i] = args[i];
				} else if (ps[i].HasDefaultValue) {
					result[i] = ps[i].DefaultValue;
				} else {
					return null;
				}
			}
			return result;
		}
	}

	[Serializable]
	public abstract class UnityEventBase {
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> m_RuntimeCalls;

		List<Delegate> RuntimeCalls => m_RuntimeCalls ??= new List<Delegate>();
		List<PersistentCall> PersistentCalls => m_PersistentCalls ??= new List<PersistentCall>();

		protected void AddCall(Delegate call) {
			if (call != null) {
				RuntimeCalls.Add(call);
			}
		}

		protected void RemoveCall(Delegate call) {
			if (call != null) {
				RuntimeCalls.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
			}
		}

		protected void InvokeAll(object[] args, Action<Delegate> runtimeCall) {
			foreach (PersistentCall p in PersistentCalls.ToArray()) {
				p.Invoke(args);
			}
			if (m_RuntimeCalls == null) {
				return;
			}
			// Unity skips a runtime listener whose target is a destroyed UnityEngine.Object; this
			// stub calls every listener in the snapshot.
			foreach (Delegate d in m_RuntimeCalls.ToArray()) {
				runtimeCall(d);
			}
		}

		public void RemoveAllListeners() {
			m_RuntimeCalls?.Clear();
		}

		public int GetPersistentEventCount() {
			return PersistentCalls.Count;
		}

		public Object GetPersistentTarget(int index) {
			return index >= 0 && index < PersistentCalls.Count ? PersistentCalls[index].m_Target : null;
		}

		public string GetPersistentMethodName(int index) {
			return index >= 0 && index < PersistentCalls.Count ? PersistentCalls[index].m_MethodName : string.Empty;
		}

		// Stand-in only: what the inspector would wire (Unity's editor-side UnityEventTools.AddPersistentListener).
		public void AddPersistentListener(Object target, string methodName, PersistentListenerMode mode = PersistentListenerMode.EventDefined, object argument = null) {
			var call = new PersistentCall { m_Target = target, m_MethodName = methodName, m_Mode = mode };
			switch (mode) {
				case PersistentListenerMode.Object: call.m_ObjectArgument = argument as Object; break;
				case PersistentListenerMode.Int: call.m_IntArgument = Convert.ToInt32(argument); break;
				case PersistentListenerMode.Float: call.m_FloatArgument = Convert.ToSingle(argument); break;
				case PersistentListenerMode.String: call.m_StringArgument = argument as string; break;
				case PersistentListenerMode.Bool: call.m_BoolArgument = Convert.ToBoolean(argument); break;
			}
			PersistentCalls.Add(call);
		}

		public override string ToString() {
			return base.ToString() + " " + GetType().FullName;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) {
			AddCall(call);
		}

		public void RemoveListener(UnityAction call) {
			RemoveCall(call);
		}

		public void Invoke() {
			InvokeAll(new object[0], d => ((UnityAction)d)());
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) {
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call) {
			RemoveCall(call);
		}

		public void Invoke(T0 arg0) {
			InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1> call) {
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call) {
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1) {
			InvokeAll(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1, T2> call) {
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call) {
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2) {
			InvokeAll(new object[] { arg0, arg1, arg2 }, d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
		}
	}
}
