// Helpers shared by the tests: a fresh engine stand-in, and the objects a scene holds, made as the start makes them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable {
	protected Play() {
		Engine.Reset();
		Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");
		PlayerPrefs.DeleteAll();
		Screen.width = 800; Screen.height = 480;
	}
	public virtual void Dispose() { Engine.Reset(); }

	// The object every scene holds, as Host/Program.cs makes it.
	protected static DataSet NewDataSet() {
		GameObject holder = new GameObject("DataSet (scene)");
		DataSet dataSet = holder.AddComponent<DataSet>();
		holder.AddComponent<WorldEvent>();
		holder.AddComponent<GPGSManager>();
		holder.AddComponent<AudioSource>();
		return dataSet;
	}

	// An object with the named children ("a/b" paths), each holding the given component.
	protected static GameObject Obj(string name, params Type[] types) {
		string[] parts = name.Split('/');
		Transform parent = null;
		GameObject g = null;
		foreach (string part in parts) {
			Transform found = parent == null ? GameObject.Find("/" + part)?.transform : parent.Find(part);
			g = found != null ? found.gameObject : new GameObject(part, typeof(RectTransform));
			if (parent != null && found == null) g.transform.SetParent(parent, false);
			parent = g.transform;
		}
		foreach (Type t in types) g.AddComponent(t);
		return g;
	}

	protected static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
	protected static void SetField(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	protected static object CallPrivate(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
	protected static void NoErrors() => Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
}
