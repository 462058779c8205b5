// Stand-in for the engine's static services: Time, Input, Screen, Application, Debug, PlayerPrefs (kept
// in one file), Resources (text files from the shipped Resources folder, null for a text it does not hold,
// blank placeholders for art and prefabs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {

public static class Time {
	public static float time { get; private set; }
	public static float timeScale = 1;
	public static int frameCount { get; internal set; }
	public static float deltaTime => Engine.FrameTime * timeScale;
	internal static void Advance() { time += deltaTime; }
	internal static void Restart() { time = 0; frameCount = 0; timeScale = 1; }
}

public enum KeyCode { None, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

// Input state is set by the host or a test; Down and Up hold for the one frame after a change.
public static class Input {
	static readonly HashSet<int> buttons = new HashSet<int>(), lastButtons = new HashSet<int>();
	static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
	public static Vector3 mousePosition { get; set; }
	public static void SetMouseButton(int button, bool down) { if (down) buttons.Add(button); else buttons.Remove(button); }
	public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
	public static bool GetMouseButtonDown(int b) => buttons.Contains(b) && !lastButtons.Contains(b);
	public static bool GetMouseButtonUp(int b) => !buttons.Contains(b) && lastButtons.Contains(b);
	public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !lastKeys.Contains(k);
	internal static void EndFrame() { lastButtons.Clear(); lastButtons.UnionWith(buttons); lastKeys.Clear(); lastKeys.UnionWith(keys); }
	internal static void Clear() { buttons.Clear(); lastButtons.Clear(); keys.Clear(); lastKeys.Clear(); mousePosition = Vector3.zero; }
}

public static class Screen {
	/// <summary>
	/// These are fixed, writable fields; Unity's Screen.width and height are read-only and report
	/// the real window size.
	/// </summary>
	public static int width = 800;
	public static int height = 480;
}

public static class Application {
	public static string loadedLevelName { get; internal set; } = "";
	public static bool QuitRequested { get; internal set; }
	public static void LoadLevel(string name) { Engine.PendingLevel = name; }
	/// <summary>
	/// Only logs the address, while Unity opens it in the system browser.
	/// </summary>
	public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); Engine.Log.Add("OpenURL: " + url); }
	/// <summary>
	/// Only raises QuitRequested and logs, while Unity ends the player.
	/// </summary>
	public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
}

public static class Debug {
	public static void Log(object message) => Engine.Log.Add(message?.ToString() ?? "Null");
	/// <summary>
	/// Errors land in the same log as ordinary messages with no severity, unlike Unity's separate
	/// error level.
	/// </summary>
	public static void LogError(object message) => Log(message);
}

public static class PlayerPrefs {
	static string path = Path.Combine(Path.GetTempPath(), "playerprefs.json");
	static Dictionary<string, string[]> data;
	static bool dirty;
	public static string FilePath { get { return path; } set { Flush(); path = value; data = null; } }
	static Dictionary<string, string[]> Data {
		get {
			if (data == null) data = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) : new Dictionary<string, string[]>();
			return data;
		}
	}
	static string Get(string key, string type) => Data.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
	static void Set(string key, string type, string value) { Data[key] = new[] { type, value }; dirty = true; }
	public static int GetInt(string key) => GetInt(key, 0);
	public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
	public static string GetString(string key) => GetString(key, "");
	public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;
	public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
	public static void SetString(string key, string value) => Set(key, "string", value);
	public static bool HasKey(string key) => Data.ContainsKey(key);
	public static void DeleteAll() { Data.Clear(); dirty = true; }
	public static void Save() { dirty = true; Flush(); }
	internal static void Flush() {
		if (!dirty || data == null) return;
		File.WriteAllText(path, JsonSerializer.Serialize(data));
		dirty = false;
	}
}

public static class Resources {
	static readonly string[] textExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv" };
	public static Object Load(string path) => Load(path, null);
	public static Object Load(string path, Type type) {
		string file = textExtensions.Select(e => Path.Combine(Engine.ResourcesPath, path + e)).FirstOrDefault(File.Exists);
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (file != null && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
			return new TextAsset(File.ReadAllText(file)) { name = name };
		// A text the folder does not hold is null, as in Unity (a missing data file shows).
		if (type == typeof(TextAsset)) return null;
		// Art and prefabs are not shipped: a blank placeholder of the asked type; asked for no type, a blank prefab.
		type = type == null || type == typeof(Object) ? typeof(GameObject) : type;
		string key = path + "|" + type;
		if (!Engine.Assets.TryGetValue(key, out Object asset) || Object.IsNull(asset)) {
			asset = type == typeof(GameObject) ? new GameObject(name, true) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			Engine.Assets[key] = asset;
		}
		return asset;
	}
}

public class TextAsset : Object {
	public string text { get; }
	public TextAsset() : this("") {}
	public TextAsset(string text) { this.text = text; }
	/// <summary>
	/// Re-encodes the text as UTF-8, whereas Unity returns the file's raw bytes, so binary .bytes
	/// content does not round-trip here.
	/// </summary>
	public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
	public override string ToString() => text;
}
}
