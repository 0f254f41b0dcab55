// Stand-in for Unity's coroutine scheduler, Invoke and yield instructions (engine not available here):
// Coroutine, YieldInstruction, WaitForSeconds(Realtime), WaitForEndOfFrame, WaitUntil, WaitWhile,
// CustomYieldInstruction and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) {
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }

		public object Current => null;

		public bool MoveNext() => keepWaiting;

		public virtual void Reset() {
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		double m_until = -1;

		public WaitForSecondsRealtime(float time) {
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting {
			get {
				if (m_until < 0) {
					m_until = Time.s_realtime + waitTime;
				}
				if (Time.s_realtime < m_until) {
					return true;
				}
				m_until = -1;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate) {
			m_predicate = predicate;
		}

		public override bool keepWaiting => !m_predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate) {
			m_predicate = predicate;
		}

		public override bool keepWaiting => m_predicate();
	}

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal List<Coroutine> m_waiters;
		internal object m_wait;
		internal int m_waitFrame;
		internal double m_waitUntil;
		internal bool m_beforeEndOfFrame;
		internal bool m_done;
		internal bool m_stepping;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}
	}

	public class AsyncOperation : YieldInstruction {
		Action<AsyncOperation> m_completed;
		bool m_isDone;

		public bool isDone => m_isDone;

		public float progress { get; internal set; }

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed {
			add {
				if (m_isDone) {
					value?.Invoke(this);
				} else {
					m_completed += value;
				}
			}
			remove => m_completed -= value;
		}

		internal void Complete() {
			if (m_isDone) {
				return;
			}
			m_isDone = true;
			progress = 1f;
			Action<AsyncOperation> handlers = m_completed;
			m_completed = null;
			try {
				handlers?.Invoke(this);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	internal static class Scheduler {
		sealed class InvokeEntry {
			internal MonoBehaviour target;
			internal string name;
			internal MethodInfo method;
			internal double due;
			internal float rate;
			internal int frame;
			internal bool cancelled;
		}

		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) {
				throw new NullReferenceException("routine is null");
			}
			if (!owner || !Engine.On(owner.m_gameObject)) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			owner.m_coroutines++;
			Step(co);
			return co;
		}

		static void Step(Coroutine co) {
			if (co.m_stepping) {
				return;
			}
			co.m_stepping = true;
			co.m_wait = null;
			try {
				while (!co.m_done) {
					IEnumerator top = co.m_stack.Peek();
					bool moved;
					try {
						moved = top.MoveNext();
					} catch (Exception e) {
						Debug.LogException(e, co.m_owner);
						Finish(co);
						return;
					}
					if (co.m_done) {
						return;
					}
					if (!moved) {
						co.m_stack.Pop();
						if (co.m_stack.Count == 0) {
							Finish(co);
							return;
						}
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator nested) {
						co.m_stack.Push(nested);
						continue;
					}
					if (y is Coroutine other) {
						if (other.m_done) {
							continue;
						}
						(other.m_waiters ?? (other.m_waiters = new List<Coroutine>())).Add(co);
					}
					co.m_wait = y;
					co.m_waitFrame = Time.frameCount;
					co.m_beforeEndOfFrame = !EngineLoop.s_inEndOfFrame;
					if (y is WaitForSeconds w) {
						co.m_waitUntil = Time.s_time + w.m_Seconds;
					}
					return;
				}
			} finally {
				co.m_stepping = false;
			}
		}

		static void Finish(Coroutine co) {
			if (co.m_done) {
				return;
			}
			co.m_done = true;
			co.m_owner.m_coroutines--;
			List<Coroutine> waiters = co.m_waiters;
			co.m_waiters = null;
			if (waiters != null) {
				foreach (Coroutine w in waiters) {
					if (!w.m_done && w.m_wait == co) {
						Step(w);
					}
				}
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame) {
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) {
				return endOfFrame && (co.m_beforeEndOfFrame || Time.frameCount > co.m_waitFrame);
			}
			if (endOfFrame || Time.frameCount <= co.m_waitFrame) {
				return false;
			}
			switch (w) {
				case WaitForSeconds _:
					return Time.s_time >= co.m_waitUntil;
				case Coroutine other:
					return other.m_done;
				case AsyncOperation op:
					return op.isDone;
				default:
					return true;
			}
		}

		internal static void RunCoroutines(bool endOfFrame) {
			int n = s_coroutines.Count;
			for (int i = 0; i < n; i++) {
				Coroutine co = s_coroutines[i];
				if (!co.m_done && !co.m_stepping && Ready(co, endOfFrame)) {
					Step(co);
				}
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine) {
			foreach (Coroutine co in s_coroutines.ToArray()) {
				if (co.m_owner == (object)owner && co.m_routine == routine) {
					Finish(co);
				}
			}
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co) {
			if (co != null && co.m_owner == (object)owner) {
				Finish(co);
			}
		}

		internal static void StopAll(MonoBehaviour owner) {
			if (owner.m_coroutines == 0) {
				return;
			}
			foreach (Coroutine co in s_coroutines.ToArray()) {
				if (co.m_owner == (object)owner) {
					Finish(co);
				}
			}
		}

		internal static void Invoke(MonoBehaviour target, string methodName, float time, float rate) {
			MethodInfo method = Array.Find(Engine.NamedMethods(target.GetType(), methodName), m => m.GetParameters().Length == 0);
			if (method == null) {
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			s_invokes.Add(new InvokeEntry {
				target = target, name = methodName, method = method, due = Time.s_time + time, rate = rate, frame = Time.frameCount
			});
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName) {
			foreach (InvokeEntry e in s_invokes) {
				if (e.target == (object)target && (methodName == null || e.name == methodName)) {
					e.cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour target, string methodName) =>
			s_invokes.Exists(e => !e.cancelled && e.target == (object)target && (methodName == null || e.name == methodName));

		internal static void RunInvokes() {
			int n = s_invokes.Count;
			for (int i = 0; i < n; i++) {
				InvokeEntry e = s_invokes[i];
				if (e.cancelled) {
					continue;
				}
				if (e.target.m_destroyed) {
					e.cancelled = true;
					continue;
				}
				if (Time.frameCount <= e.frame || Time.s_time < e.due) {
					continue;
				}
				if (e.rate > 0f) {
					e.due += e.rate;
				} else {
					e.cancelled = true;
				}
				Engine.Call(e.target, e.method);
			}
		}

		internal static void Compact() {
			s_coroutines.RemoveAll(c => c.m_done);
			s_invokes.RemoveAll(e => e.cancelled);
		}

		internal static void Clear() {
			s_coroutines.Clear();
			s_invokes.Clear();
		}
	}
}
