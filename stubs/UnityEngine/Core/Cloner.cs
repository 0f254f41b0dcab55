// Stand-in for Unity's serializer as used by Instantiate and by scene/prefab loading (engine not available
// here): deep clone of GameObject trees with references remapped, and the blank fill of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	internal static class Cloner {
		const int MaxDepth = 10;
		const int MaxFillDepth = 3;
		static readonly Assembly s_engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_copyFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_fillFields = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> s_coreTypes = new HashSet<Type> {
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
			typeof(Transform), typeof(RectTransform), typeof(GameObject)
		};

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

		static bool IsSerializableClass(Type t) =>
			!t.IsValueType && !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t)
			&& !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericTypeDefinition
			&& (t.Attributes & TypeAttributes.Serializable) != 0 && t.Namespace?.StartsWith("System") != true;

		static bool IsSerializable(Type t, bool element = false) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (!element && ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))) {
				return IsSerializable(ElementType(t), true);
			}
			if (t.IsValueType) {
				return t.Assembly == s_engine || (!t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0
					&& t.Namespace?.StartsWith("System") != true);
			}
			return IsSerializableClass(t);
		}

		static FieldInfo[] Fields(Type type, bool fill) {
			Dictionary<Type, FieldInfo[]> cache = fill ? s_fillFields : s_copyFields;
			if (cache.TryGetValue(type, out FieldInfo[] fields)) {
				return fields;
			}
			var list = new List<FieldInfo>();
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = type; t != null && t != typeof(object) && !s_coreTypes.Contains(t); t = t.BaseType) {
				bool engine = t.Assembly == s_engine;
				if (engine && fill) {
					continue;
				}
				foreach (FieldInfo f in t.GetFields(flags)) {
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !IsSerializable(f.FieldType)) {
						continue;
					}
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) {
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			cache[type] = fields;
			return fields;
		}

		static object NewInstance(Type t) {
			try {
				return Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in Fields(src.GetType(), false)) {
				f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null) {
				return null;
			}
			if (v is Object o) {
				return map.TryGetValue(o, out Object clone) ? clone : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) {
				return v;
			}
			if (t.IsValueType) {
				if (t.Assembly != s_engine) {
					CopyFields(v, v, map, depth + 1);
				}
				return v;
			}
			if (depth >= MaxDepth) {
				return null;
			}
			if (v is Array a) {
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (IsList(t)) {
				var src = (IList)v;
				var copy = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object e in src) {
					copy.Add(CloneValue(e, map, depth + 1));
				}
				return copy;
			}
			object inst = NewInstance(t);
			CopyFields(v, inst, map, depth + 1);
			return inst;
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot) {
			if (!original) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcRoot = original as GameObject ?? (original as Component)?.m_gameObject;
			if (srcRoot == null) {
				Object copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) {
					so.Wake();
				}
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(srcRoot, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component c && !(c is Transform)) {
					CopyFields(c, pair.Value, map, 0);
				}
			}
			clone.name = srcRoot.name + "(Clone)";
			Transform ct = clone.transform;
			Transform st = srcRoot.transform;
			if (parent != null) {
				ct.m_parent = parent;
				parent.m_children.Add(ct);
			} else {
				Engine.TargetScene().AddRoot(clone);
			}
			if (hasPose) {
				ct.rotation = rot;
				ct.position = pos;
			} else if (parent == null || worldStays) {
				ct.rotation = st.rotation;
				ct.position = st.position;
				if (parent != null) {
					Vector3 ls = st.lossyScale, ps = parent.lossyScale;
					ct.m_localScale = new Vector3(ps.x == 0 ? ls.x : ls.x / ps.x, ps.y == 0 ? ls.y : ls.y / ps.y, ps.z == 0 ? ls.z : ls.z / ps.z);
				}
			}
			Engine.Refresh(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			Transform st = src.transform;
			var go = new GameObject(src.name, st is RectTransform) {
				m_activeSelf = src.m_activeSelf, layer = src.layer, tag = src.tag
			};
			Transform t = go.transform;
			map[src] = go;
			map[st] = t;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if (t is RectTransform rt) {
				rt.CopyRect((RectTransform)st);
			}
			for (int i = 1; i < src.m_components.Count; i++) {
				Component sc = src.m_components[i];
				var c = (Component)NewInstance(sc.GetType());
				if (sc is Behaviour sb) {
					((Behaviour)c).m_enabled = sb.m_enabled;
				}
				Engine.Attach(go, c);
				map[sc] = c;
			}
			foreach (Transform child in st.m_children) {
				Transform ctr = CloneTree(child.m_gameObject, map).transform;
				ctr.m_parent = t;
				t.m_children.Add(ctr);
			}
			return go;
		}

		/// <summary>
		/// Strings, arrays, lists and serializable classes get the empty values that Unity's
		/// deserializer also gives them. An Object reference that nothing assigns stays null in
		/// Unity, but here it gets a blank object of the field's type: a new child GameObject or
		/// component named after the field, or an engine asset.
		/// </summary>
		internal static void BlankFill(GameObject root) {
			foreach (GameObject go in Engine.Subtree(root)) {
				foreach (Component c in go.m_components.ToArray()) {
					FillComponent(c, new HashSet<Type>(), 0);
				}
			}
		}

		static void FillComponent(Component c, HashSet<Type> chain, int depth) {
			chain = new HashSet<Type>(chain) { c.GetType() };
			FillObject(c, c.m_gameObject, chain, depth, 0);
		}

		static void FillObject(object target, GameObject owner, HashSet<Type> chain, int depth, int nesting) {
			foreach (FieldInfo f in Fields(target.GetType(), true)) {
				// A reference the inspector hides is one no scene data sets: it stays null.
				if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), false)) {
					continue;
				}
				try {
					object v = f.GetValue(target);
					object nv = FillValue(f.FieldType, v, f.Name, owner, chain, depth, nesting);
					Type ft = f.FieldType;
					if (!ReferenceEquals(nv, v) || (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly != s_engine)) {
						f.SetValue(target, nv);
					}
				} catch (Exception) {
				}
			}
		}

		static object FillValue(Type ft, object v, string name, GameObject owner, HashSet<Type> chain, int depth, int nesting) {
			if (ft == typeof(string)) {
				return v ?? "";
			}
			if (ft.IsArray) {
				return v ?? Array.CreateInstance(ft.GetElementType(), 0);
			}
			if (IsList(ft)) {
				return v ?? Activator.CreateInstance(ft);
			}
			if (typeof(Object).IsAssignableFrom(ft)) {
				return (object)v == null ? BlankObject(ft, name, owner, chain, depth) : v;
			}
			if (nesting >= MaxDepth) {
				return v;
			}
			if (ft.IsValueType) {
				if (v != null && ft.Assembly != s_engine && !ft.IsPrimitive && !ft.IsEnum) {
					FillObject(v, owner, chain, depth, nesting + 1);
				}
				return v;
			}
			if (IsSerializableClass(ft)) {
				v = v ?? NewInstance(ft);
				FillObject(v, owner, chain, depth, nesting + 1);
			}
			return v;
		}

		static Object BlankObject(Type ft, string name, GameObject owner, HashSet<Type> chain, int depth) {
			// Past this depth of nested blank children, a reference stays null, as every
			// unassigned one does in Unity.
			if (depth >= MaxFillDepth) {
				return null;
			}
			if (ft == typeof(GameObject)) {
				return NewChild(owner, name);
			}
			if (typeof(Component).IsAssignableFrom(ft)) {
				if (ft.IsAbstract || chain.Contains(ft) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) {
					return null;
				}
				GameObject child = NewChild(owner, name);
				// A game script on a blank child starts inactive: it wakes only when the game shows it. Engine
				// components, and the game's own kinds of them (a text label), are active.
				Type engineBase = ft;
				while (engineBase.Assembly != s_engine) {
					engineBase = engineBase.BaseType;
				}
				child.m_activeSelf = engineBase != typeof(MonoBehaviour);
				Component c = ft == typeof(Transform) ? child.transform
					: ft == typeof(RectTransform) ? Engine.MakeRect(child) : child.AddComponent(ft);
				var inner = new HashSet<Type>(chain) { ft };
				foreach (Component other in child.m_components.ToArray()) {
					FillComponent(other, inner, depth + 1);
				}
				return c;
			}
			// An engine asset type with a parameterless constructor, such as a material or sprite,
			// is built fresh and named after the field. Unity would leave the field null.
			if (ft.Assembly == s_engine && !ft.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(ft)
				&& ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
				var asset = (Object)Activator.CreateInstance(ft, true);
				asset.name = name;
				return asset;
			}
			return null;
		}

		static GameObject NewChild(GameObject owner, string name) {
			var go = new GameObject(name, owner.transform is RectTransform);
			Transform t = go.transform;
			t.m_parent = owner.transform;
			owner.transform.m_children.Add(t);
			return go;
		}
	}
}
