// Stand-in for the Unity engine (UnityEngine): the stand-in's own scene registry, lifecycle, messages, coroutines,
// Invoke timers and destruction. Internal; the host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static partial class Engine
	{
		internal static List<GameObject> Objects = new List<GameObject>();         // every live GameObject, creation order
		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>(); // every live MonoBehaviour, creation order
		internal static int Building;                                               // > 0 while a level builder runs
		internal static List<Component> Deferred = new List<Component>();           // added while building
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static List<KeyValuePair<Object, double>> s_ToDestroy = new List<KeyValuePair<Object, double>>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
		}

		internal static void Reset()
		{
			Building = 0;
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
			Objects.Clear();
			Behaviours.Clear();
			Deferred.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_ToDestroy.Clear();
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in Objects.ToArray())
				if (!go.m_Destroyed && !go.IsPrefab) yield return go;
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && !mb.m_GameObject.m_Destroyed; }

		// ---- components ----

		internal static Component Attach(GameObject go, Type type, bool lifecycle)
		{
			if (go.m_Destroyed) return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + type.Name);
				return null;
			}
			bool prefab = go.IsPrefab;
			if (lifecycle && (prefab || Building == 0)) AddRequired(go, type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) Behaviours.Add(mb);
			if (!lifecycle || prefab) return c;
			// While a level builder runs, Awake and OnEnable wait in Deferred until FlushDeferred,
			// whereas Unity's AddComponent runs them at once on an active object.
			if (Building > 0) { Deferred.Add(c); return c; }
			if ((object)mb != null) Refresh(mb);
			return c;
		}

		// Adds the [RequireComponent] types of type (and of its base types) that go lacks.
		internal static void AddRequired(GameObject go, Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (go.GetComponent(rc.m_Type0) == null) go.AddComponent(rc.m_Type0);
			}
		}

		// Runs the Awake/OnEnable deferred by a level builder, after adding the missing required components.
		internal static void FlushDeferred()
		{
			List<Component> list = new List<Component>(Deferred);
			Deferred.Clear();
			foreach (Component c in list)
				if (!c.m_Destroyed && !c.m_GameObject.IsPrefab) AddRequired(c.m_GameObject, c.GetType());
			foreach (Component c in list) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_Destroyed && !mb.m_GameObject.IsPrefab) Refresh(mb);
			}
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable up to date with its enabled flag and its object's activity.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (!Live(mb) || mb.m_GameObject.IsPrefab) return;
			if (Building > 0 && Deferred.Contains(mb)) return;
			bool active = mb.m_GameObject.activeInHierarchy;
			if (active && !mb.m_Awoken) {
				mb.m_Awoken = true;
				Call(mb, "Awake");
				if (!Live(mb)) return;
				active = mb.m_GameObject.activeInHierarchy;
			}
			bool on = active && mb.m_Enabled && mb.m_Awoken;
			if (on && !mb.m_On) {
				mb.m_On = true;
				Call(mb, "OnEnable");
			} else if (!on && mb.m_On) {
				mb.m_On = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			CollectBehaviours(go, list);
			foreach (MonoBehaviour mb in list) Refresh(mb);
		}

		internal static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) list.Add((MonoBehaviour)c);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectBehaviours(t.m_GameObject, list);
		}

		internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectInChildren(t.m_GameObject, type, includeInactive, list);
		}

		// ---- methods by name ----

		static Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

		// Every instance method of that name, public or not, declared by type or a base type below MonoBehaviour.
		internal static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			s_Methods[key] = found;
			return found;
		}

		internal static MethodInfo Method0(Type type, string name)
		{
			foreach (MethodInfo m in Methods(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		// The method a message with that value reaches on that component: one taking the value, else one taking none.
		static MethodInfo Receiver(Type type, string name, object value, out bool withArg)
		{
			MethodInfo none = null;
			withArg = false;
			foreach (MethodInfo m in Methods(type, name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; continue; }
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) { withArg = true; return m; }
			}
			return none;
		}

		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}

		// Calls a lifecycle method taking no argument, if the behaviour declares one; a Start returning IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method0(mb.GetType(), name);
			if (m == null) return;
			object r = Invoke(mb, m, null);
			IEnumerator e = r as IEnumerator;
			if (e != null && Live(mb)) StartCoroutine(mb, e, name);
		}

		internal static bool Declares(MonoBehaviour mb, string name) { return Method0(mb.GetType(), name) != null; }

		// mode 0: the object, 1: it and its children (BroadcastMessage), 2: it and its parents (SendMessageUpwards).
		internal static void Message(GameObject go, string name, object value, SendMessageOptions options, int mode)
		{
			if (go.m_Destroyed || go.IsPrefab) return;
			List<GameObject> targets = new List<GameObject>();
			if (mode == 1) CollectActive(go, targets);
			else if (mode == 2) {
				for (Transform t = go.m_Transform; (object)t != null; t = t.m_Parent)
					if (t.m_GameObject.activeInHierarchy) targets.Add(t.m_GameObject);
			} else if (go.activeInHierarchy) targets.Add(go);
			bool received = false;
			foreach (GameObject target in targets) {
				foreach (Component c in target.m_Components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || !Live(mb)) continue;
					bool withArg;
					MethodInfo m = Receiver(mb.GetType(), name, value, out withArg);
					if (m == null) continue;
					received = true;
					object r = Invoke(mb, m, withArg ? new object[] { value } : null);
					IEnumerator e = r as IEnumerator;
					if (e != null && Live(mb)) StartCoroutine(mb, e, name);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void CollectActive(GameObject go, List<GameObject> list)
		{
			if (!go.activeInHierarchy) return;
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectActive(t.m_GameObject, list);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!Live(mb) || !mb.m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = mb;
			co.m_Name = name;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value)
		{
			bool withArg;
			MethodInfo m = Receiver(mb.GetType(), methodName, value, out withArg);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e = Invoke(mb, m, withArg ? new object[] { value } : null) as IEnumerator;
			return StartCoroutine(mb, e, methodName);
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, mb) && (name == null || co.m_Name == name)) co.m_Done = true;
		}

		static void Advance(Coroutine co)
		{
			co.m_WaitFor = null;
			co.m_ReadyTime = -1;
			while (!co.m_Done) {
				if (co.m_Stack.Count == 0 || !Live(co.m_Owner)) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!moved) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				co.m_ReadyFrame = Time.s_FrameCount + 1;
				if (y is WaitForSeconds) co.m_ReadyTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				else if (y is Coroutine) co.m_WaitFor = (Coroutine)y;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.m_WaitFor != null) return co.m_WaitFor.m_Done;
			if (co.m_ReadyTime >= 0) return Time.s_Time + 1e-6 >= co.m_ReadyTime && Time.s_FrameCount >= co.m_ReadyFrame;
			return Time.s_FrameCount >= co.m_ReadyFrame;
		}

		internal static void RunCoroutines()
		{
			HashSet<Coroutine> advanced = new HashSet<Coroutine>();
			bool again = true;
			while (again) {
				// a second pass resumes, in the same frame, those waiting on a coroutine that just finished
				again = false;
				foreach (Coroutine co in s_Coroutines.ToArray()) {
					if (co.m_Done || advanced.Contains(co)) continue;
					if (!Live(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
					if (!Ready(co)) continue;
					advanced.Add(co);
					Advance(co);
					again |= co.m_Done;
				}
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		// ---- Invoke timers ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			s_Invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.s_Time + time });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, mb) && e.method == method);
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray()) {
				if (!Live(e.owner)) { s_Invokes.Remove(e); continue; }
				if (Time.s_Time + 1e-6 < e.due || !e.owner.m_GameObject.activeInHierarchy) continue;
				s_Invokes.Remove(e);
				MethodInfo m = Method0(e.owner.GetType(), e.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else Invoke(e.owner, m, null);
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_ToDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
		}

		internal static void RunDestroys()
		{
			foreach (KeyValuePair<Object, double> e in s_ToDestroy.ToArray()) {
				if (e.Value > Time.s_Time + 1e-6) continue;
				s_ToDestroy.Remove(e);
				if (!e.Key.m_Destroyed) DestroyNow(e.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if ((object)go != null) DestroyGameObject(go);
			else if (comp is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if ((object)comp != null) {
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null) {
					if (mb.m_On) { mb.m_On = false; Call(mb, "OnDisable"); }
					if (mb.m_Awoken) Call(mb, "OnDestroy");
					Behaviours.Remove(mb);
				}
				comp.m_Destroyed = true;
				comp.m_GameObject.m_Components.Remove(comp);
			} else obj.m_Destroyed = true;
		}

		static HashSet<GameObject> s_Destroying = new HashSet<GameObject>();

		static void DestroyGameObject(GameObject go)
		{
			if (!s_Destroying.Add(go)) return;
			List<GameObject> all = new List<GameObject>();
			CollectAll(go, all);
			List<MonoBehaviour> mbs = new List<MonoBehaviour>();
			CollectBehaviours(go, mbs);
			foreach (MonoBehaviour mb in mbs)
				if (mb.m_On && !mb.m_Destroyed) { mb.m_On = false; Call(mb, "OnDisable"); }
			foreach (MonoBehaviour mb in mbs)
				if (mb.m_Awoken && !mb.m_Destroyed) { mb.m_Awoken = false; Call(mb, "OnDestroy"); }
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
			CollectAll(go, all);
			foreach (GameObject g in all) {
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) {
					c.m_Destroyed = true;
					if (c is MonoBehaviour) Behaviours.Remove((MonoBehaviour)c);
				}
				Objects.Remove(g);
			}
			s_Destroying.Remove(go);
		}

		static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) CollectAll(t.m_GameObject, list);
		}
	}
}
