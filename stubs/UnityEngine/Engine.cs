// Stand-in for the engine's player loop: fixed-step frames, the script life cycle, Invoke, coroutines,
// SendMessage, Destroy at the end of the frame, LoadLevel, triggers and Instantiate. The host or a test
// drives it with Engine.Frame / Run / RunFor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	internal static readonly List<GameObject> Scene = new List<GameObject>();
	public static float FrameTime = 0.02f;
	public static string ResourcesPath = "Resources";
	public static readonly List<string> Log = new List<string>();
	public static readonly List<Exception> Errors = new List<Exception>();

	static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
	static readonly List<Invocation> invokes = new List<Invocation>();
	internal static readonly List<Routine> Routines = new List<Routine>();
	static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
	internal static string PendingLevel;
	internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

	// Empties the scene and the queues, and starts time again; PlayerPrefs are left as they are.
	public static void Reset() {
		foreach (GameObject g in Scene.ToList()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
		Scene.Clear(); destroyQueue.Clear(); invokes.Clear(); Routines.Clear(); touching.Clear(); Assets.Clear();
		Log.Clear(); Errors.Clear(); PendingLevel = null; Application.loadedLevelName = ""; Application.QuitRequested = false;
		Time.Restart(); Input.Clear(); Social.Active = null;
	}

	// Puts a prefab where Resources.Load finds it, as the project's assets would hold it.
	public static void AddPrefab(string path, GameObject prefab) { foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) Scene.Remove(t.gameObject); prefab.asset = true; Assets[path + "|" + typeof(GameObject)] = prefab; }

	public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }
	public static void RunFor(float seconds) { float end = Time.time + seconds; while (Time.time < end) Frame(); }

	public static void Frame() {
		Time.frameCount++;
		List<MonoBehaviour> scripts = Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		foreach (MonoBehaviour mb in scripts)
			if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
		StepPhysics();
		// FixedUpdate runs exactly once each frame, and the trigger test just above runs before
		// it. Unity instead runs FixedUpdate zero or more times a frame on its own fixed step, and
		// sends trigger messages after FixedUpdate.
		foreach (MonoBehaviour mb in scripts) if (mb.started && Runs(mb)) Call(mb, "FixedUpdate");
		foreach (MonoBehaviour mb in scripts) if (mb.started && Runs(mb)) Call(mb, "Update");
		foreach (Invocation inv in invokes.ToList()) {
			if (Time.time + 1e-5f < inv.due || !invokes.Contains(inv)) continue;
			if (inv.rate < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.rate, FrameTime);
			if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
			if (!Call(inv.owner, inv.method)) Debug.Log("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
		}
		foreach (Routine r in Routines.ToList()) {
			if (r.done || Object.IsNull(r.owner) || !r.owner.gameObject.activeInHierarchy) { r.done = true; Routines.Remove(r); continue; }
			if (r.Ready()) r.Step();
			if (r.done) Routines.Remove(r);
		}
		foreach (MonoBehaviour mb in scripts) if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
		Input.EndFrame();
		foreach (var d in destroyQueue.ToList()) if (d.due <= Time.time + 1e-5f) { destroyQueue.Remove(d); DestroyNow(d.obj); }
		// Loading a level only destroys the root objects not marked keep, with their children, and
		// changes the level name. No objects of the new level are created, unlike Unity, which
		// loads the scene's contents.
		if (PendingLevel != null) {
			string level = PendingLevel; PendingLevel = null;
			foreach (GameObject g in Scene.ToList()) if (g.transform.parent == null && !g.keep) DestroyNow(g);
			Application.loadedLevelName = level;
		}
		PlayerPrefs.Flush();
		Time.Advance();
	}

	static bool Runs(MonoBehaviour mb) => mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy;

	// --- messages -------------------------------------------------------------------------------
	static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
	static MethodInfo[] Methods(Type t, string name) {
		if (!methods.TryGetValue((t, name), out MethodInfo[] found)) {
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				list.AddRange(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1));
			methods[(t, name)] = found = list.ToArray();
		}
		return found;
	}

	internal static bool Call(MonoBehaviour mb, string name) => Call(mb, name, null, false);
	internal static bool Call(MonoBehaviour mb, string name, object value, bool hasArg) {
		MethodInfo[] ms = Methods(mb.GetType(), name);
		MethodInfo m = hasArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Fits(x.GetParameters()[0].ParameterType, value)) : null;
		m = m ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
		if (m == null) return false;
		object[] args = m.GetParameters().Length == 0 ? null : new[] { Convert(m.GetParameters()[0].ParameterType, value) };
		try {
			object result = m.Invoke(mb, args);
			if (result is IEnumerator e) mb.StartCoroutine(e);
		} catch (TargetInvocationException ex) { Fail(ex.InnerException); }
		return true;
	}
	static bool Fits(Type t, object v) => v == null ? !t.IsValueType : t.IsInstanceOfType(v) || (v is IConvertible && t.IsPrimitive);
	static object Convert(Type t, object v) => v == null || t.IsInstanceOfType(v) ? v : System.Convert.ChangeType(v, t);
	internal static void Fail(Exception ex) { Errors.Add(ex); Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }

	internal static bool Send(GameObject go, string name, object value, bool hasArg) {
		bool any = false;
		foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) any |= Call(mb, name, value, hasArg);
		return any;
	}

	// --- life cycle -----------------------------------------------------------------------------
	internal static void Wake(MonoBehaviour mb) {
		if (mb.awoken) return;
		mb.awoken = true;
		Call(mb, "Awake");
		if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
	}

	internal static void ActiveChanged(GameObject go, bool active) {
		foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) {
			if (active) { if (!mb.awoken) Wake(mb); else if (mb.enabled) Call(mb, "OnEnable"); }
			else if (mb.awoken && mb.enabled) { Call(mb, "OnDisable"); mb.StopAllCoroutines(); }
		}
		foreach (Transform c in go.transform.children.ToList()) if (c.gameObject.selfActive) ActiveChanged(c.gameObject, active);
	}

	internal static void Destroy(Object obj, float t) { if (!Object.IsNull(obj)) destroyQueue.Add((obj, Time.time + t)); }

	internal static void DestroyNow(Object obj) {
		if (Object.IsNull(obj)) return;
		if (obj is GameObject g) {
			foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
			foreach (Component c in g.components.ToList()) if (!(c is Transform)) DestroyNow(c);
			g.transform.parentT?.children.Remove(g.transform);
			g.transform.destroyed = true; g.destroyed = true; Scene.Remove(g);
		} else if (obj is Component c) {
			if (c is Transform) { DestroyNow(c.gameObject); return; }
			if (c is MonoBehaviour mb && mb.awoken) {
				if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.gameObject.components.Remove(c); c.destroyed = true;
		} else obj.destroyed = true;
	}

	// --- invoke ---------------------------------------------------------------------------------
	class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }
	internal static void Invoke(MonoBehaviour mb, string method, float delay, float rate) => invokes.Add(new Invocation { owner = mb, method = method, due = Time.time + delay, rate = rate });
	internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
	internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.owner == mb && (method == null || i.method == method));

	// --- types and serialization ----------------------------------------------------------------
	static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
	internal static Type FindType(string name) {
		if (!types.TryGetValue(name, out Type t)) {
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			types[name] = t;
		}
		return t;
	}

	static bool EngineType(Type t) => t.Assembly == typeof(Engine).Assembly;
	static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || EngineType(f.DeclaringType));
	static IEnumerable<FieldInfo> Fields(Type t) {
		for (Type b = t; b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Transform) && b != typeof(Object) && b != null; b = b.BaseType)
			foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (Serialized(f)) yield return f;
	}

	// A script's serialized fields that are null start as the serializer leaves them: "", empty arrays and lists.
	internal static void SerializedDefaults(Component c) {
		if (EngineType(c.GetType())) return;
		foreach (FieldInfo f in Fields(c.GetType())) {
			if (f.GetValue(c) != null) continue;
			if (f.FieldType == typeof(string)) f.SetValue(c, "");
			else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
		}
	}

	// --- instantiate ----------------------------------------------------------------------------
	internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
		if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
		if (original is Component comp) {
			GameObject g = (GameObject)Instantiate(comp.gameObject, position, rotation);
			return g.components[comp.gameObject.components.IndexOf(comp)];
		}
		if (!(original is GameObject src)) { Object copy = original.ShallowCopy(); copy.name = original.name + "(Clone)"; return copy; }
		Dictionary<Object, Object> map = new Dictionary<Object, Object>();
		GameObject clone = CloneTree(src, map, null);
		clone.name = src.name + "(Clone)";
		if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
		foreach (var pair in map.ToList()) if (pair.Key is Component a) CopyFields(a, (Component)pair.Value, map);
		WakeTree(clone);
		return clone;
	}

	static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent) {
		GameObject dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
		if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
		map[src] = dst; map[src.transform] = dst.transform;
		Transform st = src.transform, dt = dst.transform;
		dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
		if (parent != null) { dt.parentT = parent; parent.children.Add(dt); }
		foreach (Component c in src.components.Skip(1)) {
			Component n = (Component)Activator.CreateInstance(c.GetType(), true);
			dst.Attach(n); map[c] = n;
			if (c is Behaviour b) ((Behaviour)n).SetEnabledQuietly(b.enabled);
		}
		foreach (Transform child in st.children) CloneTree(child.gameObject, map, dt);
		return dst;
	}

	static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
		foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
	}
	static object Remap(object v, Dictionary<Object, Object> map) {
		if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
		if (v is Array arr) { Array copy = (Array)arr.Clone(); for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i); return copy; }
		if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
			IList copy = (IList)Activator.CreateInstance(v.GetType());
			foreach (object x in list) copy.Add(Remap(x, map));
			return copy;
		}
		return v;
	}
	static void WakeTree(GameObject g) {
		if (!g.activeInHierarchy) return;
		foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
		foreach (Transform c in g.transform.children.ToList()) WakeTree(c.gameObject);
	}

	// --- find -----------------------------------------------------------------------------------
	// Where several active objects share the name, the newest is found: the scripts rely on it (a pop-up
	// shown while the old one waits for the end of the frame to go is filled in through Find).
	internal static GameObject Find(string path) {
		bool rooted = path.StartsWith("/");
		string[] parts = path.TrimStart('/').Split('/');
		foreach (GameObject g in Enumerable.Reverse(Scene)) {
			if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
			Transform t = g.transform.parent; bool ok = true;
			for (int i = parts.Length - 2; i >= 0 && ok; i--) { ok = t != null && t.name == parts[i]; t = t?.parent; }
			if (ok && (!rooted || t == null)) return g;
		}
		return null;
	}

	// --- triggers (a plain distance test) and agents ----------------------------------------------
	internal static void StepPhysics() {
		List<Collider> cols = Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
		HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < cols.Count; i++)
			for (int j = i + 1; j < cols.Count; j++) {
				Collider a = cols[i], b = cols[j];
				// A pair counts when either collider is a trigger, with no Rigidbody needed. Unity
				// sends trigger messages only when one of the two has a Rigidbody.
				if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
				// Each collider is taken as a sphere of radius Reach around its world center. A
				// box counts as a sphere of half its largest side and a capsule as one of its
				// radius, rather than by its true shape as in Unity.
				if (Vector3.Distance(a.WorldCenter, b.WorldCenter) <= a.Reach + b.Reach) now.Add((a, b));
			}
		foreach (var p in now) Contact(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
		foreach (var p in touching.ToList()) if (!now.Contains(p) && !Object.IsNull(p.Item1) && !Object.IsNull(p.Item2)) Contact(p, "OnTriggerExit");
		touching.Clear(); touching.UnionWith(now);
		foreach (NavMeshAgent agent in Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<NavMeshAgent>()).Where(a => a.enabled).ToList()) agent.Move(Time.deltaTime);
	}
	static void Contact((Collider a, Collider b) p, string message) {
		if (!Object.IsNull(p.a) && !Object.IsNull(p.b)) Send(p.a.gameObject, message, p.b, true);
		if (!Object.IsNull(p.a) && !Object.IsNull(p.b)) Send(p.b.gameObject, message, p.a, true);
	}
}
}
