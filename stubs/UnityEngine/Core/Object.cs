// Stand-in for Unity's UnityEngine.Object (engine not available here): identity, fake null after Destroy,
// Destroy/DestroyImmediate, Instantiate, FindObject(s)OfType and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int s_nextId;
		internal readonly int m_id;
		internal bool m_destroyed;
		string m_name;

		public Object() {
			m_id = -(++s_nextId);
		}

		public string name {
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => m_name ?? "";

		internal virtual void SetName(string value) {
			m_name = value;
		}

		public int GetInstanceID() => m_id;

		public override int GetHashCode() => m_id;

		public override bool Equals(object other) {
			if (other != null && !(other is Object)) {
				return false;
			}
			return this == (Object)other;
		}

		public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => (object)o == null || o.m_destroyed;

		public static bool operator ==(Object x, Object y) {
			if ((object)x == null || (object)y == null) {
				return IsNull(x) && IsNull(y);
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => !IsNull(exists);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);

		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		/// <summary>
		/// allowDestroyingAssets is ignored, so the object is destroyed either way. Unity refuses
		/// to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

		public static Object Instantiate(Object original) =>
			Cloner.Instantiate(original, null, false, false, default, default);

		public static Object Instantiate(Object original, Transform parent) =>
			Cloner.Instantiate(original, parent, false, false, default, default);

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
			Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, default, default);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Cloner.Instantiate(original, null, false, true, position, rotation);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
			Cloner.Instantiate(original, parent, false, true, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static T Instantiate<T>(T original, Transform parent) where T : Object =>
			(T)Instantiate((Object)original, parent);

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
			(T)Instantiate((Object)original, parent, worldPositionStays);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Instantiate((Object)original, position, rotation);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
			(T)Instantiate((Object)original, position, rotation, parent);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static T[] FindObjectsOfType<T>() where T : Object {
			var found = new List<T>();
			Engine.FindObjects(typeof(T), o => found.Add((T)o), false);
			return found.ToArray();
		}

		public static Object FindObjectOfType(Type type) {
			Object result = null;
			Engine.FindObjects(type, o => result = o, true);
			return result;
		}

		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			Engine.FindObjects(type, found.Add, false);
			return found.ToArray();
		}
	}

	public enum SendMessageOptions {
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class SerializeField : Attribute {
	}

	public sealed class HideInInspector : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent) {
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) {
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
			: this(requiredComponent, requiredComponent2) {
			m_Type2 = requiredComponent3;
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DisallowMultipleComponent : Attribute {
	}

	public sealed class ExecuteInEditMode : Attribute {
	}
}
