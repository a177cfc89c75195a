// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, copying an object with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static partial class Engine
	{
		static readonly Assembly s_Stubs = typeof(Engine).Assembly;

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original) {
				throw new ArgumentException("The thing you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if ((object)srcComp != null) srcGo = srcComp.m_GameObject;
			if ((object)srcGo == null) {
				// An object that is neither a GameObject nor a component is copied shallowly,
				// field by field, in this stub, so arrays, lists and plain class instances it
				// holds stay shared with the original. Unity's Instantiate copies such an object's
				// serialized data into new instances.
				Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
				copy.m_InstanceId = ++Object.s_NextId;
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyHierarchy(srcGo, map, pairs);
			root.m_Name = srcGo.m_Name + "(Clone)";
			Transform rt = root.m_Transform;
			rt.m_LocalPosition = placed ? position : srcGo.m_Transform.position;
			rt.m_LocalRotation = placed ? rotation : srcGo.m_Transform.rotation;
			rt.m_LocalScale = srcGo.m_Transform.m_LocalScale;
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs) p.Value.HostCopied(p.Key);

			// While a level builder runs, the Awake and OnEnable of the copied behaviours wait in
			// Deferred until FlushDeferred, whereas Unity runs them for an active clone before
			// Instantiate returns.
			if (Building > 0) {
				foreach (KeyValuePair<Component, Component> p in pairs) Deferred.Add(p.Value);
			} else {
				List<GameObject> all = new List<GameObject>();
				CollectAll(root, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray()) AddRequired(g, c.GetType());
				RefreshHierarchy(root);
			}
			return (object)srcComp != null ? map[srcComp] : root;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.m_Name, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			go.m_Transform.m_LocalPosition = src.m_Transform.m_LocalPosition;
			go.m_Transform.m_LocalRotation = src.m_Transform.m_LocalRotation;
			go.m_Transform.m_LocalScale = src.m_Transform.m_LocalScale;
			foreach (Component c in src.m_Components) {
				if (c.m_Destroyed || c is Transform) continue;
				Component copy = Attach(go, c.GetType(), false);
				Behaviour b = c as Behaviour;
				if ((object)b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children) {
				if (child.m_Destroyed) continue;
				GameObject cc = CopyHierarchy(child.m_GameObject, map, pairs);
				cc.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
		}

		// Stand-in types: every instance field. Game types: public or [SerializeField] fields, not [NonSerialized]/readonly, of a type Unity serializes.
		static IEnumerable<FieldInfo> CopiedFields(Type type)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (t.Assembly == s_Stubs) { yield return f; continue; }
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!Serializable(f.FieldType)) continue;
					yield return f;
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == s_Stubs) return !typeof(Delegate).IsAssignableFrom(t);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (IsFramework(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsFramework(Type t)
		{
			return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		// Engine objects inside the copied hierarchy become their copies; arrays, lists and [Serializable] plain
		// classes/structs of the game are copied deeply; everything else is shared.
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) {
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
			if (t.IsArray) {
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t, src.Count);
				foreach (object e in src) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (IsFramework(t) || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == s_Stubs) return v;
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
			object n;
			if (t.IsValueType) n = v;
			else {
				try { n = Activator.CreateInstance(t, true); } catch { n = RuntimeHelpers.GetUninitializedObject(t); }
			}
			foreach (FieldInfo f in CopiedFields(t))
				f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
			return n;
		}
	}
}
