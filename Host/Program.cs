// The start: does Unity's part and no more. Points the engine stand-in at the shipped Resources and a
// PlayerPrefs file, creates the object every scene holds (DataSet, with its scripts), loads the first
// level and runs the frame loop for the seconds given (default 5), or until the game quits.
using System;
using System.IO;
using UnityEngine;

static class Program {
	static int Main(string[] args) {
		float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5;
		Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program", "playerprefs.json");
		Directory.CreateDirectory(Path.GetDirectoryName(PlayerPrefs.FilePath));
		Console.WriteLine("Resources: " + Engine.ResourcesPath);
		Console.WriteLine("PlayerPrefs: " + PlayerPrefs.FilePath);

		// The scene's copy is not yet named "DataSet": the first one renames itself and is kept across levels.
		GameObject holder = new GameObject("DataSet (scene)");
		DataSet dataSet = holder.AddComponent<DataSet>();
		dataSet.titleMode = true;   // on, as the Title scene holds it: RoomCenter there takes its title branch
		WorldEvent worldEvent = holder.AddComponent<WorldEvent>();
		holder.AddComponent<GPGSManager>();
		holder.AddComponent<AudioSource>();
		Console.WriteLine("Object: " + holder.name + " (DataSet, WorldEvent, GPGSManager, AudioSource)");
		Console.WriteLine("Tables: fieldEventList, magicPlanList, itemList, sportsList, warriorList; texts: "
			+ dataSet.uiText_txt.Length + " ui, " + dataSet.infoText_txt.Length + " info, " + dataSet.fieldEventTalk_txt.Length + " event talk lines");
		Console.WriteLine("Event script: part " + dataSet.worldEventPart + ", " + worldEvent.nowWorldEvent.Count + " commands");

		Application.LoadLevel("Title");
		Engine.Frame();
		Console.WriteLine("Level: " + Application.loadedLevelName);
		while (Time.time < seconds && !Application.QuitRequested) Engine.Frame();

		Console.WriteLine("Version check: vChecking = " + PlayerPrefs.GetInt("vChecking"));
		Console.WriteLine("Sign-in: " + (Social.localUser.authenticated ? "signed in" : "not signed in") + " (" + Social.Active.GetType().Name + ")");
		Console.WriteLine("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time; " + Engine.Errors.Count + " script errors");
		foreach (Exception e in Engine.Errors) Console.WriteLine("  " + e.GetType().Name + ": " + e.Message);
		PlayerPrefs.Save();
		return Engine.Errors.Count == 0 ? 0 : 1;
	}
}
