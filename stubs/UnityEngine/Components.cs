// Stand-in for the engine's built-in components: data holders that keep what is set on them. Colliders
// take part in the trigger test (a plain distance test); a NavMeshAgent walks straight to its destination;
// an Animator is in transition for a short blend after a state is played (its clips are blank).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Collider : Component {
	public bool enabled = true;
	public bool isTrigger;
	public Vector3 center;
	internal Vector3 WorldCenter => transform.TransformPoint(center);
	internal virtual float Size => 0.5f;
	internal float Reach { get { Vector3 s = transform.lossyScale; return Size * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
}
public class SphereCollider : Collider { public float radius = 0.5f; internal override float Size => radius; }
public class CapsuleCollider : Collider { public float radius = 0.5f; public float height = 2; internal override float Size => radius; }
public class BoxCollider : Collider { public Vector3 size = Vector3.one; internal override float Size => Math.Max(size.x, Math.Max(size.y, size.z)) / 2; }

public static class Physics {
	// There is no scene geometry: a ray hits nothing.
	public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) { hit = default(RaycastHit); return false; }
}
public struct RaycastHit {
	public Collider collider;
	public Transform transform => collider?.transform;
	public Vector3 point;
}

public class Rigidbody : Component {
	public Vector3 velocity;
	public bool isKinematic, useGravity = true, freezeRotation;
}

public class Texture : Object {}
public class Sprite : Object {}
public class Material : Object {
	public Color color = Color.white;
	public Texture mainTexture;
	public Material() {}
	public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
	public void SetTexture(string property, Texture value) { if (property == "_MainTex") mainTexture = value; }
}

public class Renderer : Component {
	public bool enabled = true;
	[NonSerialized] bool own;
	public Material sharedMaterial = new Material();
	// The first use of material gives this renderer its own copy, as in Unity.
	public Material material {
		get { if (!own) { sharedMaterial = new Material(sharedMaterial); own = true; } return sharedMaterial; }
		set { sharedMaterial = value; own = true; }
	}
	public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
}
public class MeshRenderer : Renderer {}

public class Projector : Behaviour { public Material material; public float orthographicSize = 1, fieldOfView = 60, farClipPlane = 100; }

public class Light : Behaviour {
	public float intensity = 1;
}

public class Camera : Behaviour {
	public Color backgroundColor = Color.black;
	public Rect rect = new Rect(0, 0, 1, 1);
	public float orthographicSize = 5;
	public float fieldOfView = 60;
	public bool orthographic;
	public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g ? g.GetComponent<Camera>() : null; } }
	// A plain projection: the camera's view of the point, scaled to the screen.
	public Vector3 WorldToScreenPoint(Vector3 p) {
		Vector3 v = transform.InverseTransformPoint(p);
		float scale = orthographic ? Screen.height / (2 * orthographicSize) : Screen.height / (2 * Math.Max(v.z, 0.01f) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2));
		return new Vector3(Screen.width / 2f + v.x * scale, Screen.height / 2f + v.y * scale, v.z);
	}
	public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
}

public class AudioClip : Object { public float length; }
public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1;
	public bool loop;
	public bool isPlaying { get; private set; }
	public AudioClip lastOneShot;
	public void Play() { isPlaying = true; }
	public void Stop() { isPlaying = false; }
	public void PlayOneShot(AudioClip c) { lastOneShot = c; }
}

public class AnimationClip : Object {}
public class AnimationState {
	public float speed = 1;
	public string name;
	public static implicit operator bool(AnimationState s) => s != null;
}
public class Animation : Behaviour {
	readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
	public string playing;
	public AnimationState this[string name] { get { if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name }; return s; } }
	public bool Play() => true;
	public AnimationClip GetClip(string name) => null;
	public bool Play(string name) { playing = name; return true; }
	public void CrossFade(string name) { playing = name; }
	public void CrossFade(string name, float fadeLength) { playing = name; }
	public void Stop() { playing = null; }
}

// Clips are blank placeholders: a played state ends at once, so from the next frame the animator is in
// the transition out of it for a short blend, 0.5 s of game time (the hero's dash attack waits for the
// transition to start its dash, about 0.45 s long, and again to land its hit); a CrossFade is in
// transition for its duration.
public class Animator : Behaviour {
	const float Blend = 0.5f;
	public float speed = 1;
	public string state;
	[NonSerialized] int playFrame = -1;
	[NonSerialized] float blendEnd;
	public void Play(string name) => CrossFade(name, Blend);
	public void Play(string name, int layer) => CrossFade(name, Blend);
	public void Play(string name, int layer, float normalizedTime) => CrossFade(name, Blend);
	public void CrossFade(string name, float duration) { state = name; playFrame = Time.frameCount; blendEnd = Time.time + duration; }
	public void CrossFade(string name, float duration, int layer) => CrossFade(name, duration);
	public bool IsInTransition(int layer) => Time.frameCount > playFrame && Time.time < blendEnd;
}

public class ParticleSystem : Component {
	public float startSize = 1, startLifetime = 5, startDelay, time;
	public bool enableEmission = true;
	public bool isPlaying { get; private set; }
	public void Play() { isPlaying = true; }
	public void Stop() { isPlaying = false; }
}
public class ParticleEmitter : Component {
	public Vector3 worldVelocity;
}

// No nav mesh: the agent walks straight to its destination at its speed.
public class NavMeshAgent : Behaviour {
	public float speed = 3.5f, angularSpeed = 120, acceleration = 8, stoppingDistance, radius = 0.5f, height = 2;
	[NonSerialized] bool hasPath, stopped;
	Vector3 target;
	public Vector3 destination { get { return hasPath ? target : transform.position; } set { target = value; hasPath = true; stopped = false; } }
	public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0;
	public Vector3 velocity { get; set; }
	public Vector3 desiredVelocity => velocity;
	public void Stop() { stopped = true; }
	internal void Move(float dt) {
		if (!hasPath || stopped || remainingDistance <= stoppingDistance) { velocity = Vector3.zero; return; }
		Vector3 from = transform.position, to = Vector3.MoveTowards(from, target, speed * dt);
		if (Vector3.Distance(to, target) < stoppingDistance) to = target + (from - target).normalized * stoppingDistance;
		velocity = (to - from) / dt;
		transform.position = to;
		Vector3 flat = new Vector3(to.x - from.x, 0, to.z - from.z);
		if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
	}
}

public class CanvasGroup : Component {
	// Kept within 0..1, as in Unity: a fade that adds past 1 stays at 1.
	float value = 1;
	public float alpha { get => value; set => this.value = Mathf.Clamp(value, 0, 1); }
	public bool interactable = true;
}
}
