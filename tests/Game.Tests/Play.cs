// Helpers shared by the tests: a fresh engine stand-in, and the objects a scene holds, made as the start makes them.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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

	// A prefab at a Resources path: types for the root, then "child/path" followed by its types (each a Type or a Type[]).
	protected static GameObject Prefab(string path, params object[] spec) {
		spec = spec.SelectMany(s => s as object[] ?? new[] { s }).ToArray();
		string root = path.Substring(path.LastIndexOf('/') + 1);
		GameObject g = Obj(root, spec.TakeWhile(s => s is Type).Cast<Type>().ToArray());
		for (int i = 0; i < spec.Length; i++)
			if (spec[i] is string child) Obj(root + "/" + child, spec.Skip(i + 1).TakeWhile(s => s is Type).Cast<Type>().ToArray());
		Engine.AddPrefab(path, g);
		return g;
	}

	// The talk window prefab (UIPanel/talkWindow_1), with what the talk windows fill.
	protected static GameObject TalkWindowPrefab() => Prefab("UIPanel/talkWindow_1", "Image", typeof(Image), typeof(Animator), "talkWindow", typeof(Animator),
		"talkWindow/nameText", typeof(Text), "talkWindow/talkText", typeof(Text), "talkWindow/nameText_2", typeof(Text), "talkWindow/talkText_2", typeof(Text),
		"talkWindow/button_skipTalk", typeof(ButtonBasic), typeof(Button), typeof(CanvasGroup));

	// A game started and moved to the level, with the prefabs every scene instantiates (fade panel, pop-up, the hero,
	// talk bubble, question panel).
	protected static DataSet StartedGame(string level) {
		DataSet dataSet = NewDataSet();
		Application.LoadLevel(level);
		Engine.Frame();
		dataSet.ResetData();
		Prefab("UIPanel/blackPanel", typeof(BlackScreenPanel), typeof(Image));
		Prefab("UIPanel/infoPopWindow", "infoPopWindow/infoPopText", typeof(Text));
		Prefab("Play/fieldPlayer", typeof(NavMeshAgent), typeof(Animator), "body", typeof(MeshRenderer), "head", typeof(MeshRenderer), "robe", typeof(MeshRenderer),
			"hat", typeof(MeshRenderer), "mainCamera", typeof(Camera), "smog", typeof(ParticleSystem), "headPoint", "Bip001");
		Prefab("UIPanel/miniTalkBox", "miniTalkBox/Text", typeof(Text), "miniTalkBox/box");
		GameObject question = Prefab("UIPanel/Room/questionPanel", typeof(QuestionPanel), "questionPanel_sub", typeof(Animator), "questionPanel_sub/questionText", typeof(Text),
			"questionPanel_sub/button_yes", typeof(ButtonBasic), typeof(Button), "questionPanel_sub/button_yes/Text", typeof(Text), typeof(SimpleUIText),
			"questionPanel_sub/button_no", typeof(ButtonBasic), typeof(Button), "questionPanel_sub/button_no/Text", typeof(Text), typeof(SimpleUIText));
		foreach (SimpleUIText label in question.GetComponentsInChildren<SimpleUIText>(true)) label.num = 2;   // a line of the UI text table
		return dataSet;
	}

	// A field scene of a started game: what PlayCenter's Awake and the hero's SetStart look up. The hero starts at iniPos.
	protected static PlayCenter FieldScene(DataSet dataSet) {
		dataSet.noMapName = true;
		foreach (string name in new[] { "MainPanel", "centerPos", "Canvas/SubPanel", "mapNameBack" }) Obj(name);
		Obj("iniPos").transform.position = new Vector3(1, 0, 1);
		foreach (string name in new[] { "mapName", "goldBar/goldCount", "battle_hpText", "battle_mpText" }) Obj(name, typeof(Text));
		Obj("hpBar", typeof(Slider)); Obj("mpBar", typeof(Slider));
		Prefab("UIPanel/Play_RightUpPanel", "button_pause", typeof(ButtonBasic), typeof(Button), typeof(Animator));
		Prefab("UIPanel/Play_BattleWindow", "button_cInfo", typeof(ButtonBasic), typeof(Button), "Panel", typeof(Animator));
		Prefab("UIPanel/Play_StatusWindow", new object[] { "Panel", typeof(Animator) }
			.Concat(new[] { "bag", "toHome", "tent", "history", "minimap" }.SelectMany(b => new object[] { "Panel/button_" + b, typeof(ButtonBasic), typeof(Button) })).ToArray());
		Prefab("Play/minimapCamera", typeof(Camera), "direction/plan_1x1");
		return Obj("PlayCenter", typeof(PlayCenter)).GetComponent<PlayCenter>();
	}

	protected static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
	protected static void SetField(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	protected static object CallPrivate(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
	protected static void NoErrors() => Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
}
