// The failed-event check in the room; the diary load, its delete prompt and the sign-in prompt in a field scene;
// the prologue and ending panels on a narrow screen; the quiz opened from the ending list.
// On the shipped data, the prologue's lines, the text of an ending picked from the game, the ending quiz.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomDiaryTests : Play {
	// A started game in a field scene, with the question panels of the diary.
	static PlayCenter Field(DataSet dataSet) {
		foreach (string panel in new[] { "questionPanel", "questionPanel_diary" })
			Prefab("UIPanel/Room/" + panel, typeof(QuestionPanel), "questionPanel_sub", typeof(Animator), "questionPanel_sub/questionText", typeof(Text), "diaryTitleText/Text", typeof(Text));
		return FieldScene(dataSet);
	}

	// The diary window as the diaryPanel prefab holds it, with its slot button prefab.
	static GameObject Diary() {
		Prefab("UIPanel/Buttons/button_diary", typeof(ButtonBasic), "Text", typeof(Text), "button_delete", typeof(ButtonBasic), typeof(Button));
		GameObject diary = Obj("diaryPanel", typeof(DiaryPanel));
		Obj("diaryPanel/rectPanel"); Obj("diaryPanel/diaryBackImage", typeof(Image)); Obj("diaryPanel/infoText_diary", typeof(Text));
		Obj("diaryPanel/button_closeDiaryPanel", typeof(ButtonBasic)); Obj("diaryPanel/Image_diaryPaper", typeof(ButtonBasic));
		return diary;
	}

	// A scene of the title side (Title, Prologue, Ending: titleMode on) with what RoomCenter's Start looks up there.
	static DataSet TitleSide(string level) {
		DataSet dataSet = StartedGame(level);
		dataSet.titleMode = true;
		Prefab("UIPanel/rogoPanel");
		Obj("mainCamera", typeof(Camera)); Obj("Canvas"); Obj("RoomCenter", typeof(RoomCenter));
		foreach (string name in new[] { "TextPanel", "RightUpPanel/Panel", "button_start" }) Obj(name);
		Obj("CenterPanel", typeof(CanvasGroup)); Obj("mainText", typeof(Text));
		return dataSet;
	}

	[Fact]
	public void AFailedWarriorEventMovesTheRoomToThePartTwoScript() {
		DataSet dataSet = StartedGame("Room");
		RoomCenter room = Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>();
		SetField(room, "dataSet", dataSet);
		dataSet.myAnimals.Add("warrior_9");
		room.SendMessage("CheckFailedEvent");
		WorldEvent worldEvent = dataSet.GetComponent<WorldEvent>();
		Assert.Equal(2, dataSet.worldEventPart);
		Assert.Equal(127, worldEvent.nowEventStep);
		Assert.Equal("homeReady=nowHome", worldEvent.nowWorldEvent.ElementAtOrDefault(127));
		NoErrors();
	}

	[Fact]
	public void LoadingADiarySlotInAFieldOpensTheSavedScene() {
		DataSet dataSet = StartedGame("Field_forest_2");
		dataSet.SaveNow(1);
		Application.LoadLevel("Field_village");
		Engine.Frame();
		Field(dataSet);
		GameObject diary = Diary();
		diary.GetComponent<DiaryPanel>().loading = true;
		Engine.Frame();
		diary.SendMessage("SaveNow", 1);
		GameObject.Find("questionPanel").SendMessage("GoOutside");
		Assert.Equal("saveData_1", dataSet.instSaveDataName);
		Engine.RunFor(3);
		Assert.Equal("Field_forest_2", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void AnsweringNoToADeleteInAFieldClosesThePromptThroughPlayCenter() {
		DataSet dataSet = StartedGame("Field_village");
		dataSet.SaveNow(1);
		PlayCenter playCenter = Field(dataSet);
		GameObject diary = Diary();
		Engine.Frame();
		diary.SendMessage("DeleteSave", 1);
		GameObject.Find("questionPanel").SendMessage("CloseWindow");
		Assert.Empty(playCenter.panelList);
		NoErrors();
	}

	[Fact]
	public void TheLeaderboardWithoutSignInAsksToSignInFromAField() {
		DataSet dataSet = StartedGame("Field_village");
		Field(dataSet);
		Engine.Frame();
		dataSet.gameObject.SendMessage("ShowLeaderBoard");
		NoErrors();
		Assert.Equal("LoginGPGS", GameObject.Find("questionPanel").GetComponent<QuestionPanel>().functionName);
	}

	// The text of each line of a shipped "seconds^text" script.
	static string[] ShippedLines(string path) {
		string[] lines = File.ReadAllLines(Path.Combine(Engine.ResourcesPath, path)).Select(l => l.Split('^')[1]).ToArray();
		Assert.NotEmpty(lines);
		return lines;
	}

	// Runs the scene until done, noting each text the main text shows.
	static List<string> ShownTexts(Func<bool> done) {
		List<string> shown = new List<string>();
		for (int i = 0; i < 3000 && !done(); i++) {
			Engine.Frame();
			string text = GameObject.Find("mainText").GetComponent<Text>().text;
			if (text.Length > 0 && shown.LastOrDefault() != text) shown.Add(text);
		}
		return shown;
	}

	[Fact]
	public void ThePrologueOfANewGameOnANarrowScreenPlaysItsLinesAndGoesOnToTheRoom() {
		DataSet dataSet = TitleSide("Prologue");
		Obj("button_skip"); Obj("eventImagePlan");
		GameObject plan = Obj("prologuePlan", typeof(ProloguePlan));
		ButtonBasic start = Obj("button_start", typeof(ButtonBasic), typeof(Button)).GetComponent<ButtonBasic>();
		start.targetObj = plan; start.functionName = "ToRoom";
		Screen.width = 300;
		Engine.Frame();
		Assert.Equal(300 / 394f, GameObject.Find("RightUpPanel/Panel").transform.localScale.x, 4);
		// Each line shows letter by letter; after the last line the skip button goes and the start button comes back on screen.
		Assert.Equal(ShippedLines("SpecialEvent/prologue_kr.txt").SelectMany(l => Enumerable.Range(1, l.Length).Select(n => l.Substring(0, n))), ShownTexts(() => GameObject.Find("button_skip") == null));
		Assert.Equal(Vector3.zero, start.transform.position);
		start.DoAction();
		Engine.RunFor(2);
		Assert.Equal("Room", Application.loadedLevelName);
		Assert.False(dataSet.titleMode);
		NoErrors();
	}

	[Fact]
	public void TheEndingPickedFromTheGameOnANarrowScreenShowsItsText() {
		DataSet dataSet = TitleSide("Ending");
		// Past switches 83, 138 and 98, without 114 and with fame up to 12: ending 8, and with switch 156 its second form.
		foreach (int i in new[] { 83, 138, 98, 156 }) dataSet.switchList[i] = true;
		Obj("CenterPanel2"); Obj("RogoPlan"); Obj("rogo", typeof(CanvasGroup)); Obj("endingPlan_sub_runa", typeof(MeshRenderer));
		Button start = Obj("button_start", typeof(CanvasGroup), typeof(Button)).GetComponent<Button>(); Obj("button_continue", typeof(CanvasGroup), typeof(Button));
		EndingPlan plan = Obj("endingPlan", typeof(MeshRenderer), typeof(EndingPlan)).GetComponent<EndingPlan>();
		Screen.width = 300;
		Engine.Frame();
		Assert.Equal(300 / 394f, GameObject.Find("RightUpPanel/Panel").transform.localScale.x, 4);
		Assert.Equal("end_8_2", plan.endingName);
		Assert.Equal(ShippedLines("SpecialEvent/end_8_2_kr.txt"), ShownTexts(() => start.interactable));
		Assert.True(start.interactable);
		Assert.Equal(1, PlayerPrefs.GetInt("ending_8"));
		NoErrors();
	}

	[Fact]
	public void TappingTheEndingListTenTimesOpensTheQuizForANewPlayer() {
		TitleSide("Title");
		Prefab("UIPanel/Buttons/button_ending", typeof(ButtonBasic), typeof(Button), "Text", typeof(Text), "button_quest", typeof(ButtonBasic));
		GameObject panel = Diary();
		panel.GetComponent<DiaryPanel>().enabled = false;
		panel.AddComponent<EndingPanel>();
		Engine.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("newStarter"));
		for (int i = 0; i < 10; i++) panel.SendMessage("CountPlus");
		Assert.Equal(1, PlayerPrefs.GetInt("openQuiz"));
		Assert.Equal(0, PlayerPrefs.GetInt("newStarter"));
		NoErrors();
	}

	[Fact]
	public void TheEndingQuizAnsweredRightOpensItsEnding() {
		DataSet dataSet = TitleSide("Title");
		dataSet.SaveNow(1); // a player with a diary save is offered the quiz of each ending not reached
		Prefab("UIPanel/Buttons/button_ending", typeof(ButtonBasic), typeof(Button), "Text", typeof(Text), "button_quest", typeof(ButtonBasic), typeof(Button));
		ButtonBasic quest = ((GameObject)Resources.Load("UIPanel/Buttons/button_ending")).transform.Find("button_quest").GetComponent<ButtonBasic>();
		quest.functionName = "ShowQuestion"; quest.multiValues = true;
		TalkWindowPrefab();
		Prefab("UIPanel/Room/questionPanel_multi", "button_closeQuestionListPanel", typeof(ButtonBasic), "questionText", typeof(Text), "iniQListPoint", "questionPanel_multi_sub/Image");
		Prefab("UIPanel/Buttons/button_question_multi", typeof(ButtonBasic), typeof(Button), "Text", typeof(Text));
		((GameObject)Resources.Load("UIPanel/Buttons/button_question_multi")).GetComponent<ButtonBasic>().multiValues = true;
		GameObject panel = Diary();
		panel.GetComponent<DiaryPanel>().enabled = false;
		panel.AddComponent<EndingPanel>();
		RoomCenter roomCenter = GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
		Func<string> talkText = () => Field<GameObject>(roomCenter, "nowTalkWindow").transform.Find("talkWindow/talkText").GetComponent<Text>().text;
		Engine.Run(2);
		GameObject.Find("endingButton_3/button_quest").GetComponent<ButtonBasic>().DoAction();
		string[] talk = File.ReadAllLines(Path.Combine(Engine.ResourcesPath, "XML/event_endingPanel.txt"));
		string[] quiz = File.ReadAllLines(Path.Combine(Engine.ResourcesPath, "XML/question_ending_3.txt"));
		// The talk before the first quiz, a tap a line; the tap after its last line opens the quiz.
		foreach (string line in talk) {
			Assert.Equal(line, talkText());
			Input.SetMouseButton(0, true); Engine.Frame();
			Input.SetMouseButton(0, false); Engine.Frame();
		}
		for (int q = 0; q < 3; q++) {
			Assert.Equal(quiz[2 * q], GameObject.Find("questionText").GetComponent<Text>().text);
			GameObject.Find("questionButton_" + quiz[6].Split(',')[q]).GetComponent<ButtonBasic>().DoAction();
			Engine.RunFor(0.2f);
		}
		Assert.Equal(quiz[8], talkText());
		Assert.Equal(1, PlayerPrefs.GetInt("ending_3"));
		Assert.True(GameObject.Find("endingButton_3").GetComponent<Button>().interactable);
		GameObject.Find("endingButton_3").GetComponent<ButtonBasic>().DoAction();
		Engine.RunFor(3);
		Assert.Equal("Ending", Application.loadedLevelName);
		Assert.Equal("end_3", PlayerPrefs.GetString("fastEnding"));
		NoErrors();
	}
}
