// Save backup through SaveServer, as its buttons call it, against the replacement server on this machine.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starts a separate SaveFilesServer process for each test and drives SaveServer only through the
/// messages its buttons send, reading results from the ConditionText status.
/// </summary>
public class SaveServerTests : Play {
	readonly Process server;
	readonly SaveServer saver;

	public SaveServerTests() {
		// Binding to port 0 lets the system pick a free port; the listener is stopped at once so
		// the server process can bind that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start(); int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
		server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SaveFilesServer.dll") + " " + port) { RedirectStandardOutput = true });
		// Blocks until the server writes its first line of output, so the test goes on only once
		// that process has begun running.
		server.StandardOutput.ReadLine();
		// The objects of "SaveTestScene".
		Obj("ConditionText", typeof(Text)); Obj("InputField_ID", typeof(InputField)); Obj("InputField_PASS", typeof(InputField));
		saver = Obj("SaveServer").AddComponent<SaveServer>();
		saver.serverURL = "http://127.0.0.1:" + port + "/saveFiles.php";
		Engine.Frame();
	}

	/// <summary>
	/// The server is killed before base disposal, so no process outlives its test.
	/// </summary>
	public override void Dispose() { server.Kill(); server.WaitForExit(); base.Dispose(); }

	/// <summary>
	/// Fills both input fields, then runs frames until the status no longer starts with "Now " or
	/// ten seconds pass; in the second case the last "Now ..." text is returned.
	/// </summary>
	string Press(string button, string id, string pass) {
		GameObject.Find("InputField_ID").GetComponent<InputField>().text = id;
		GameObject.Find("InputField_PASS").GetComponent<InputField>().text = pass;
		saver.SendMessage(button);
		Text status = GameObject.Find("ConditionText").GetComponent<Text>();
		for (Stopwatch w = Stopwatch.StartNew(); w.ElapsedMilliseconds < 10000; System.Threading.Thread.Sleep(5)) {
			Engine.Frame();
			if (!status.text.StartsWith("Now ")) break;
		}
		return status.text;
	}

	/// <summary>
	/// Fills slots 0 and 19 and the ending_2 flag, so an upload has data and a restore can be told
	/// apart from untouched slots such as slot 5.
	/// </summary>
	static void Slots() {
		PlayerPrefs.SetString("saveData_0", "50,02,Room|m#innc3f_1|rock-a_1|magicBook_1|,,~,,~,,");
		PlayerPrefs.SetString("saveData_19", "99,03,Field_forest_1|||magicBook_1|,,~,,~,,");
		PlayerPrefs.SetInt("ending_2", 1);
	}

	[Fact]
	public void UploadThenDownloadRestoresTheSlotsAndEndings() {
		Slots();
		Assert.Equal("Successed Upload! Please remember ID & PASS!", Press("UpLoadSaveData", "witch", "spring"));
		// Clearing every local key means the values checked next can only have come back from the
		// download.
		PlayerPrefs.DeleteAll();
		Assert.Equal("Download Successed!", Press("DownLoadSaveData", "witch", "spring"));
		Assert.Equal("50,02,Room|m#innc3f_1|rock-a_1|magicBook_1|,,~,,~,,", PlayerPrefs.GetString("saveData_0"));
		Assert.Equal("99,03,Field_forest_1|||magicBook_1|,,~,,~,,", PlayerPrefs.GetString("saveData_19"));
		Assert.Equal("", PlayerPrefs.GetString("saveData_5"));
		Assert.Equal(1, PlayerPrefs.GetInt("ending_2"));
		Assert.Equal("Password is incorrect!", Press("UpLoadSaveData", "witch", "autumn"));
		NoErrors();
	}

	[Fact]
	public void AWrongPasswordOnDownloadLeavesTheSavesAlone() {
		Slots();
		Press("UpLoadSaveData", "witch", "spring");
		// Changed after the upload, so a download that went through would overwrite it.
		PlayerPrefs.SetString("saveData_0", "kept");
		Assert.Equal("Please Check ID & Password.", Press("DownLoadSaveData", "witch", "winter"));
		Assert.Equal("kept", PlayerPrefs.GetString("saveData_0"));
	}

	[Fact]
	public void AShortIdOrPasswordAndEmptySlotsAreRefusedWithoutARequest() {
		// Runs before Slots, with no save data stored at all.
		Assert.Equal("There is no SaveData!", Press("UpLoadSaveData", "witch", "spring"));
		Slots();
		Assert.Equal("ID or PASS is too short! (from 3 characters)", Press("UpLoadSaveData", "wi", "spring"));
		Assert.Equal("ID or PASS is too short! (from 3 characters)", Press("UpLoadSaveData", "witch", "sp"));
		// Nothing reached the server: nothing is held under either name.
		Assert.Equal("Please Check ID & Password.", Press("DownLoadSaveData", "wi", "spring"));
		Assert.Equal("Please Check ID & Password.", Press("DownLoadSaveData", "witch", "sp"));
	}
}
