// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, Transform.
// A destroyed object compares equal to null and is false as a bool, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Object {
	static int nextId;
	int id = ++nextId;
	internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
	internal bool destroyed;
	string objName = "";
	public virtual string name { get { return objName; } set { objName = value; } }

	internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
	public static implicit operator bool(Object o) => !IsNull(o);
	public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
	public override int GetHashCode() => id;
	/// <summary>
	/// Uses the short type name, so a GameObject called Cube prints as "Cube (GameObject)", where
	/// Unity prints the namespace-qualified type name.
	/// </summary>
	public override string ToString() => name + " (" + GetType().Name + ")";

	public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
	public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
	public static void DontDestroyOnLoad(Object obj) { GameObject go = obj as GameObject ?? (obj as Component)?.gameObject; if (go) go.transform.root.gameObject.keep = true; }
	public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
	public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, null);
	public static Object FindObjectOfType(Type type) => Engine.Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c));
	public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool selfActive = true, keep, asset;
	public string tag = "Untagged";
	public int layer;

	public GameObject() : this("New Game Object") {}
	public GameObject(string name) : this(name, false) {}
	public GameObject(string name, params Type[] types) : this(name, false) { foreach (Type t in types) AddComponent(t); }
	internal GameObject(string name, bool asset) {
		this.name = name; this.asset = asset;
		Attach(new Transform());
		if (!asset) Engine.Scene.Add(this);
	}
	internal void Attach(Component c) { c.go = this; components.Add(c); }

	public GameObject gameObject => this;
	public Transform transform => (Transform)components[0];
	public bool activeSelf => selfActive;
	public bool activeInHierarchy => selfActive && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public void SetActive(bool value) {
		if (selfActive == value) return;
		bool was = activeInHierarchy; selfActive = value;
		if (was != activeInHierarchy) Engine.ActiveChanged(this, activeInHierarchy);
	}

	public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
	public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
	public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
	public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
	public T[] GetComponentsInChildren<T>(bool includeInactive) {
		List<T> list = new List<T>();
		if (includeInactive || activeInHierarchy) list.AddRange(components.OfType<T>());
		foreach (Transform child in transform.children) list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
		return list.ToArray();
	}
	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(string className) => AddComponent(Engine.FindType(className));
	public Component AddComponent(Type type) {
		if (type == null) { Debug.LogError("AddComponent: no script of that name"); return null; }
		if (type == typeof(RectTransform)) return transform as RectTransform ?? SwapTransform();
		Component c = (Component)Activator.CreateInstance(type, true);
		Engine.SerializedDefaults(c);
		Attach(c);
		if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
		return c;
	}

	RectTransform SwapTransform() {
		Transform old = transform; RectTransform rt = new RectTransform { go = this, parentT = old.parentT, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
		rt.children.AddRange(old.children); foreach (Transform c in rt.children) c.parentT = rt;
		if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
		components[0] = rt; return rt;
	}

	public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
	public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
	public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
	// As in Unity, an inactive object receives no messages.
	public void SendMessage(string method, object value, SendMessageOptions options) {
		// A missing receiver is written with Debug.Log, where Unity reports it as an error.
		if (activeInHierarchy && !Engine.Send(this, method, value, value != null) && options == SendMessageOptions.RequireReceiver)
			Debug.Log("SendMessage " + method + " has no receiver! (" + name + ")");
	}

	public static GameObject Find(string name) => Engine.Find(name);
	/// <summary>
	/// A tag that no object carries simply gives null here; Unity throws when the tag is not
	/// defined in the project's tag list.
	/// </summary>
	public static GameObject FindWithTag(string tag) => Engine.Scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

	public AudioSource audio => GetComponent<AudioSource>();
	public Renderer renderer => GetComponent<Renderer>();
	public Camera camera => GetComponent<Camera>();
	public Animation animation => GetComponent<Animation>();
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Collider collider => GetComponent<Collider>();
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public override string name { get { return go.name; } set { go.name = value; } }
	public string tag { get { return go.tag; } set { go.tag = value; } }
	public T GetComponent<T>() => go.GetComponent<T>();
	public Component GetComponent(Type type) => go.GetComponent(type);
	public Component GetComponent(string type) => go.GetComponent(type);
	public T[] GetComponents<T>() => go.GetComponents<T>();
	public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
	public void SendMessage(string method) => go.SendMessage(method);
	public void SendMessage(string method, object value) => go.SendMessage(method, value);
	public void SendMessage(string method, object value, SendMessageOptions options) => go.SendMessage(method, value, options);
	public void SendMessage(string method, SendMessageOptions options) => go.SendMessage(method, options);
	public AudioSource audio => go.audio;
	public Renderer renderer => go.renderer;
	public Camera camera => go.camera;
	public Animation animation => go.animation;
	public Rigidbody rigidbody => go.rigidbody;
	public Collider collider => go.collider;
}

public class Behaviour : Component {
	bool on = true;
	public bool enabled {
		get { return on; }
		set { if (on == value) return; on = value; if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken) Engine.Call(mb, value ? "OnEnable" : "OnDisable"); }
	}
	internal void SetEnabledQuietly(bool value) { on = value; }
}

public class Transform : Component, IEnumerable {
	internal Transform parentT;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	public Transform parent { get { return parentT; } set { SetParent(value, true); } }
	public Transform root => parentT == null ? this : parentT.root;
	public Transform GetChild(int i) => children[i];
	/// <summary>
	/// Walks a copy of the child list taken when enumeration starts, so reparenting or adding
	/// children inside a foreach does not change which ones are visited; Unity's enumerator reads
	/// the live child list by index.
	/// </summary>
	public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	public void SetParent(Transform p) => SetParent(p, true);
	public void SetParent(Transform p, bool worldPositionStays) {
		Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
		bool was = go.activeInHierarchy;
		parentT?.children.Remove(this);
		parentT = p;
		p?.children.Add(this);
		if (worldPositionStays) {
			position = pos; rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
		}
		if (was != go.activeInHierarchy) Engine.ActiveChanged(go, go.activeInHierarchy);
	}

	public Transform Find(string path) {
		Transform t = this;
		foreach (string part in path.Split('/')) { t = t.children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
		return t;
	}

	public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
	public Vector3 position {
		get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
		set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
		set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
	}
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;

	public Vector3 TransformPoint(Vector3 p) { Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p); return parentT == null ? v : parentT.TransformPoint(v); }
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 v = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
		return new Vector3(localScale.x == 0 ? 0 : v.x / localScale.x, localScale.y == 0 ? 0 : v.y / localScale.y, localScale.z == 0 ? 0 : v.z / localScale.z);
	}
	public Vector3 TransformDirection(Vector3 d) => rotation * d;
	public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
	public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
	public void LookAt(Transform target) => LookAt(target.position);
	public void LookAt(Vector3 target) { if (target != position) rotation = Quaternion.LookRotation(target - position); }
	public void LookAt(Vector3 target, Vector3 up) { if (target != position) rotation = Quaternion.LookRotation(target - position, up); }
}

// UI objects hold a RectTransform in place of the Transform.
public class RectTransform : Transform {
	public Vector2 sizeDelta = new Vector2(100, 100);
	/// <summary>
	/// This is the plain local x and y, since this stub has no anchors, whereas Unity measures
	/// anchoredPosition from the anchor reference point.
	/// </summary>
	public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// The size is always sizeDelta; in Unity sizeDelta is added to the span between the anchors,
	/// so the two agree only when the anchors meet.
	/// </summary>
	public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
}
}
