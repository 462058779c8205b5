// Stand-in for the engine's MonoBehaviour: Invoke on scaled game time, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1);
	public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);
	public void CancelInvoke() => Engine.CancelInvoke(this, null);
	public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
	public bool IsInvoking() => Engine.IsInvoking(this, null);
	public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

	/// <summary>
	/// Starts even when the object is inactive, whereas Unity refuses with an error and returns
	/// null.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine) {
		Routine r = new Routine(this, routine);
		r.Step();
		if (!r.done) Engine.Routines.Add(r);
		return new Coroutine { routine = r };
	}
	public void StopAllCoroutines() { foreach (Routine r in Engine.Routines.Where(r => r.owner == this)) r.done = true; }

	public static void print(object message) => Debug.Log(message);
}

public class YieldInstruction {}
public sealed class Coroutine : YieldInstruction { internal Routine routine; }
public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

internal class Routine {
	internal readonly MonoBehaviour owner;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal bool done;
	object waitFor;
	float until;
	int frame;

	internal Routine(MonoBehaviour owner, IEnumerator e) { this.owner = owner; stack.Push(e); }

	internal bool Ready() {
		switch (waitFor) {
			case WaitForSeconds _: return Time.time + 1e-5f >= until;
			case WWW www: return www.isDone;
			case Coroutine c: return c.routine.done;
			default: return Time.frameCount > frame;
		}
	}

	internal void Step() {
		while (!done) {
			IEnumerator top = stack.Peek();
			bool more;
			try { more = top.MoveNext(); } catch (Exception ex) { Engine.Fail(ex); done = true; return; }
			if (!more) { stack.Pop(); if (stack.Count == 0) done = true; continue; }
			object current = top.Current;
			if (current is IEnumerator nested) { stack.Push(nested); continue; }
			waitFor = current; frame = Time.frameCount;
			if (current is WaitForSeconds w) until = Time.time + w.seconds;
			return;
		}
	}
}
}
