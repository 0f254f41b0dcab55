// Stand-in for Unity's UnityEngine.AnimationCurve (engine not available here): Hermite evaluation over the keys' tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve> {
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) {
			if (keys != null) SetKeys(keys);
		}

		public AnimationCurve() {
		}

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys {
			get => m_Keys.ToArray();
			set => SetKeys(value);
		}

		public Keyframe this[int index] => m_Keys[index];

		public int length => m_Keys.Count;

		void SetKeys(Keyframe[] keys) {
			m_Keys.Clear();
			m_Keys.AddRange(keys);
			m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) {
			return Linear(timeStart, value, timeEnd, value);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public int AddKey(Keyframe key) {
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time) index++;
			if (index < m_Keys.Count && m_Keys[index].time == key.time) return -1;
			m_Keys.Insert(index, key);
			return index;
		}

		public int AddKey(float time, float value) {
			int index = AddKey(new Keyframe(time, value));
			if (index >= 0) SmoothKey(index);
			return index;
		}

		void SmoothKey(int index) {
			if (m_Keys.Count < 2) return;
			Keyframe key = m_Keys[index];
			float slope;
			if (index == 0) {
				slope = Slope(key, m_Keys[1]);
			} else if (index == m_Keys.Count - 1) {
				slope = Slope(m_Keys[index - 1], key);
			} else {
				slope = 0.5f * Slope(m_Keys[index - 1], key) + 0.5f * Slope(key, m_Keys[index + 1]);
			}
			key.inTangent = slope;
			key.outTangent = slope;
			m_Keys[index] = key;
		}

		static float Slope(Keyframe a, Keyframe b) {
			float dx = b.time - a.time;
			return dx != 0f ? (b.value - a.value) / dx : 0f;
		}

		public void RemoveKey(int index) {
			m_Keys.RemoveAt(index);
		}

		public int MoveKey(int index, Keyframe key) {
			m_Keys.RemoveAt(index);
			return AddKey(key);
		}

		public float Evaluate(float time) {
			int count = m_Keys.Count;
			if (count == 0) return 0f;
			if (count == 1) return m_Keys[0].value;
			float begin = m_Keys[0].time;
			float end = m_Keys[count - 1].time;
			float range = end - begin;
			if (time < begin) {
				if (range <= 0f || !Wraps(preWrapMode)) return m_Keys[0].value;
				time = WrapTime(time, begin, range, preWrapMode);
			} else if (time > end) {
				if (range <= 0f || !Wraps(postWrapMode)) return m_Keys[count - 1].value;
				time = WrapTime(time, begin, range, postWrapMode);
			}
			if (time <= begin) return m_Keys[0].value;
			if (time >= end) return m_Keys[count - 1].value;
			int i = 0;
			while (i < count - 2 && time >= m_Keys[i + 1].time) i++;
			return Interpolate(m_Keys[i], m_Keys[i + 1], time);
		}

		static bool Wraps(WrapMode mode) => mode == WrapMode.Loop || mode == WrapMode.PingPong;

		static float WrapTime(float time, float begin, float range, WrapMode mode) {
			if (mode == WrapMode.Loop) return begin + Mathf.Repeat(time - begin, range);
			return begin + Mathf.PingPong(time - begin, range);
		}

		/// <summary>
		/// Plain cubic Hermite on the two tangents scaled by the key gap, whereas Unity also
		/// applies key weights in weighted mode, for which this stub has no fields.
		/// </summary>
		static float Interpolate(Keyframe lhs, Keyframe rhs, float time) {
			float dx = rhs.time - lhs.time;
			float t, m0, m1;
			if (dx != 0f) {
				t = (time - lhs.time) / dx;
				m0 = lhs.outTangent * dx;
				m1 = rhs.inTangent * dx;
			} else {
				t = 0f;
				m0 = 0f;
				m1 = 0f;
			}
			if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1)) return lhs.value;
			float t2 = t * t;
			float t3 = t2 * t;
			float a = 2f * t3 - 3f * t2 + 1f;
			float b = t3 - 2f * t2 + t;
			float c = t3 - t2;
			float d = -2f * t3 + 3f * t2;
			return a * lhs.value + b * m0 + c * m1 + d * rhs.value;
		}

		public bool Equals(AnimationCurve other) {
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (m_Keys.Count != other.m_Keys.Count || preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode) return false;
			for (int i = 0; i < m_Keys.Count; i++) {
				Keyframe a = m_Keys[i], b = other.m_Keys[i];
				if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent) return false;
			}
			return true;
		}

		public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
		public override int GetHashCode() => m_Keys.Count.GetHashCode();
	}
}
