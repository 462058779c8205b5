// The core jobs of the DataSet object, through the scripts as the start joins them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : Play {
	[Fact]
	public void ANewGameStartsWithItsItemsBookSlotsSwitchesAndEquipment() {
		DataSet dataSet = NewDataSet();
		// The junk item, part 3 and step 9 are set before ResetData, so the asserts below prove
		// that ResetData overwrites them rather than simply finding defaults.
		dataSet.itemList.Add("junk_1"); dataSet.worldEventPart = 3; dataSet.GetComponent<WorldEvent>().nowEventStep = 9;
		dataSet.ResetData();
		Assert.Equal(new[] { "rock-a", "fireDust-a", "tent-n" }, dataSet.itemList);
		Assert.Equal(new[] { "magicBook_1" }, dataSet.bookList);
		// Each magic slot starts as an empty three-field entry; its commas separate the shape,
		// colour and size parts that MergedMagicStat reads.
		Assert.Equal(new[] { ",,", ",,", ",," }, dataSet.magicSlot);
		Assert.Equal(300, dataSet.switchList.Count);
		// Of the 300 switches, only switch 0 is on after a reset; the load below shows it stays on
		// beside switch 42.
		Assert.Equal(new[] { 0 }, Enumerable.Range(0, 300).Where(i => dataSet.switchList[i]));
		Assert.Equal(Enumerable.Repeat("none", 5), dataSet.equipList);
		Assert.Equal(0, dataSet.myGold);
		Assert.Equal(3, dataSet.merchantTimeList.Count);
		// ResetData also rewinds the story script on the same object: step 0, 16 entries, and a
		// first step that waits for home.
		WorldEvent worldEvent = dataSet.GetComponent<WorldEvent>();
		Assert.Equal(0, worldEvent.nowEventStep);
		Assert.Equal("homeReady=nowHome", worldEvent.nowWorldEvent[0]);
		Assert.Equal(16, worldEvent.nowWorldEvent.Count);
	}

	/// <summary>
	/// Builds a game in the Room scene with a value in nearly every saved field, so the save header
	/// names Room. The slot text, switch 42, merchant timer 2 and equip slot 2 differ from their
	/// reset values, so a restored value can be told from a default.
	/// </summary>
	static DataSet PlayedGame() {
		DataSet dataSet = NewDataSet();
		Application.LoadLevel("Room"); Engine.Frame();
		dataSet.ResetData();
		// AddItem on top of the reset rock gives a numbered copy, which comes back from the save
		// as "rock-a_2".
		dataSet.AddItem("rock-a"); dataSet.fieldBag.Add("tent-n_1"); dataSet.checkingFieldBag.Add("tent-n_1");
		dataSet.magicPlanList.Add("m#innc3f_1"); dataSet.magicSlot[1] = "m#innc3f_1,m#innc3i_1,";
		dataSet.worldTime = 50; dataSet.nowHp = 31.5f; dataSet.nowMp = 12; dataSet.myGold = 77; dataSet.maxHP = 60; dataSet.maxMP = 45;
		dataSet.spellPoint = 11; dataSet.attackPoint = 12; dataSet.agility = 6; dataSet.luck = 1; dataSet.condition = 3; dataSet.def = 2;
		dataSet.birding = true; dataSet.maxBagCount = 7; dataSet.sportStep = 2; dataSet.worldEventPart = 2; dataSet.switchList[42] = true;
		dataSet.myAnimals.Add("warrior_9"); dataSet.nowAnimal = "warrior_9"; dataSet.warpAngle = 90; dataSet.tentingPos = new Vector3(1, 2.5f, -3);
		dataSet.GetComponent<WorldEvent>().nowEventStep = 5; dataSet.fame = -1; dataSet.merchantTimeList[2] = -70; dataSet.addtionalTime = 4;
		dataSet.battleTimesWithWarrior = 3; dataSet.touchedMapList.Add("Field_forest_2"); dataSet.equipList[2] = "rock-a";
		dataSet.historyList.Add("2,Room&5"); dataSet.battleCountNearHome = 8; dataSet.lockingTendAndGoHome = true;
		return dataSet;
	}

	[Fact]
	public void ASaveInADiarySlotIsReadBackIntoAFreshDataSet() {
		DataSet played = PlayedGame();
		// A custom name adds a fourth header field. The name itself is stored apart under
		// customSaveName_3 as Base64 of its UTF-8 bytes, and SaveNow clears it afterwards so it
		// does not carry into the next save.
		played.customSaveName = "before the woods";
		played.SaveNow(3);
		string[] header = PlayerPrefs.GetString("saveData_3").Split('|')[0].Split(',');
		Assert.Equal(new[] { "50", "02", "Room", "customName" }, header);
		Assert.Equal("", played.customSaveName);
		Assert.Equal("before the woods", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(PlayerPrefs.GetString("customSaveName_3"))));
		// Slot 4 is saved straight after, with no name, so its header keeps only its first three
		// fields.
		played.SaveNow(4);
		Assert.Equal(new[] { "50", "02", "Room" }, PlayerPrefs.GetString("saveData_4").Split('|')[0].Split(','));
		PlayerPrefs.Save();

		// The engine is reset and a fresh DataSet is built, so every value asserted below can only
		// come from the stored saveData_3 string.
		Engine.Reset();
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
		DataSet loaded = NewDataSet();
		loaded.LoadSavedData("saveData_3");
		Assert.Equal(new[] { "rock-a", "fireDust-a", "tent-n", "rock-a_2" }, loaded.itemList);
		Assert.Equal(new[] { "magicBook_1" }, loaded.bookList);
		Assert.Equal(new[] { ",,", "m#innc3f_1,m#innc3i_1,", ",," }, loaded.magicSlot);
		Assert.Equal(new[] { "m#innc3f_1" }, loaded.magicPlanList);
		Assert.Equal(new[] { "tent-n_1" }, loaded.fieldBag);
		Assert.Equal(new[] { "tent-n_1" }, loaded.checkingFieldBag);
		// The values are compared boxed, so each must also load with the same type: a float for
		// HP, MP and the stats, an int for time, gold, bag size, sport step and event part, and a
		// bool for birding. For example, 12 as an int would not equal 12f.
		Assert.Equal(new object[] { 50, 31.5f, 12f, 77, 60f, 45f, 11f, 12f, 6f, 1f, 3f, 2f, true, 7, 2, 2 },
			new object[] { loaded.worldTime, loaded.nowHp, loaded.nowMp, loaded.myGold, loaded.maxHP, loaded.maxMP, loaded.spellPoint, loaded.attackPoint,
				loaded.agility, loaded.luck, loaded.condition, loaded.def, loaded.birding, loaded.maxBagCount, loaded.sportStep, loaded.worldEventPart });
		// Switch 0, on since ResetData, and switch 42, set by PlayedGame, are the only ones
		// restored as on.
		Assert.Equal(new[] { 0, 42 }, Enumerable.Range(0, 300).Where(i => loaded.switchList[i]));
		Assert.Equal(new[] { "warrior_9" }, loaded.myAnimals);
		Assert.Equal("warrior_9", loaded.nowAnimal);
		Assert.Equal(90, loaded.warpAngle);
		Assert.Equal(new Vector3(1, 2.5f, -3), loaded.tentingPos);
		Assert.Equal(5, loaded.GetComponent<WorldEvent>().nowEventStep);
		Assert.Equal("homeReady=nowHome", loaded.GetComponent<WorldEvent>().nowWorldEvent[0]);
		// With worldEventPart 2 restored, the story script has 133 entries rather than the 16 of a
		// reset, while step index 5 carries over.
		Assert.Equal(133, loaded.GetComponent<WorldEvent>().nowWorldEvent.Count);
		Assert.Equal(-1, loaded.fame);
		// Merchant timers 0 and 1 keep their reset zeros; only timer 2 carries the -70 set before
		// saving.
		Assert.Equal(new[] { 0, 0, -70 }, loaded.merchantTimeList);
		Assert.Equal(new object[] { 4, 3, 8, true }, new object[] { loaded.addtionalTime, loaded.battleTimesWithWarrior, loaded.battleCountNearHome, loaded.lockingTendAndGoHome });
		Assert.Equal(new[] { "Field_forest_2" }, loaded.touchedMapList);
		Assert.Equal(new[] { "none", "none", "rock-a", "none", "none" }, loaded.equipList);
		Assert.Equal(new[] { "2,Room&5" }, loaded.historyList);
	}

	[Fact]
	public void ContinueOpensTheSceneOfTheContinueSlot() {
		DataSet played = PlayedGame();
		Application.LoadLevel("Field_forest_1"); Engine.Frame();
		// Saving to slot 657 while Field_forest_1 is loaded makes the header name that scene, not
		// the Room that PlayedGame opened.
		played.SaveNow(657);
		Prefab("UIPanel/blackPanel", typeof(BlackScreenPanel));
		Obj("Canvas");
		// RoomCenter and TitleScene are disabled so their own Start does not run. The title is
		// given its roomCenter and dataSet through SetField instead.
		RoomCenter roomCenter = Obj("RoomCenter").AddComponent<RoomCenter>();
		roomCenter.enabled = false;
		TitleScene title = Obj("TitleScene").AddComponent<TitleScene>();
		title.enabled = false;
		SetField(title, "roomCenter", roomCenter);
		SetField(title, "dataSet", played);
		Engine.Frame();
		// Continue takes slot 657, records its key in instSaveDataName, and hands the saved scene
		// name to the black screen panel it creates.
		title.SendMessage("Continue");
		Assert.Equal("saveData_657", played.instSaveDataName);
		Assert.Equal("Field_forest_1", GameObject.Find("Canvas/blackPanel(Clone)").GetComponent<BlackScreenPanel>().sceneName);
		NoErrors();
	}

	[Fact]
	public void ItemsInTheHouseAndTheBag() {
		DataSet dataSet = NewDataSet();
		dataSet.ResetData();
		// AddItem renumbers by how many of the base name are already held. The second rock becomes
		// "rock-a_2", and "rock-a_7" becomes "rock-a_3" whatever suffix it had; "_x" adds nothing.
		dataSet.AddItem("rock-a"); dataSet.AddItem("rock-a_7"); dataSet.AddItem("_x");
		Assert.Equal(new[] { "rock-a", "fireDust-a", "tent-n", "rock-a_2", "rock-a_3" }, dataSet.itemList);
		// CountItem looks only at the base name before the underscore, so asking for "rock-a_9"
		// counts all three rocks.
		Assert.Equal(3, dataSet.CountItem("rock-a_9"));
		// Removing two rocks drops both numbered copies and leaves the first "rock-a".
		dataSet.RemoveItem("rock-a", 2);
		Assert.Equal(new[] { "rock-a", "fireDust-a", "tent-n" }, dataSet.itemList);
		dataSet.AddItem("tent-n"); dataSet.AddItem("tent-n");
		// A count of 0 removes every copy: the reset tent and the two added ones are all gone.
		dataSet.RemoveItem("tent-n_1", 0);
		Assert.Equal(0, dataSet.CountItem("tent-n"));
		dataSet.itemList.Add("lostThing_1"); dataSet.itemList.Add("rock-a_2"); dataSet.itemList.Add("gone_1");
		// CheckErrorItemList drops lostThing_1 and gone_1 and keeps rock-a_2.
		dataSet.CheckErrorItemList();
		Assert.Equal(new[] { "rock-a", "fireDust-a", "rock-a_2" }, dataSet.itemList);
		dataSet.fieldBag.AddRange(new[] { "rock-a_1", "tent-n_1", "rock-a_2", "rock-a_3" });
		// RemoveBagItem also goes by base name and takes the first matches in bag order: with two
		// asked for, rock-a_1 and rock-a_2 go and rock-a_3 stays.
		dataSet.RemoveBagItem("rock-a_5", 2);
		Assert.Equal(new[] { "tent-n_1", "rock-a_3" }, dataSet.fieldBag);
		Assert.Equal(1, dataSet.CountBagItem("rock-a"));
	}

	[Fact]
	public void AComposedMagicHasItsStatsAndExplanation() {
		DataSet dataSet = NewDataSet();
		dataSet.ResetData();
		// The power figures depend on spellPoint and condition, so both are fixed before the
		// asserts.
		dataSet.spellPoint = 10; dataSet.condition = 10;
		// shape m#innc3f: power 10, needMp 5, spPower 0.5; colour m#innc3i: power 10, needMp 5; size m#innc6d: needMp 5.
		Assert.Equal("292,15,dmg,magic_1,magic_1,0.3,0.7,0.5,1", dataSet.MergedMagicStat("m#innc3f_1,m#innc3i_2,m#innc6d_1"));
		// needMp adds each part's cost: 5 + 5 + 5 = 15 for the full plan and 5 for the shape
		// alone. The trailing five fields come out the same in both.
		Assert.Equal("26,5,dmg,magic_1,magic_1,0.3,0.7,0.5,1", dataSet.MergedMagicStat("m#innc3f_1,,"));
		Assert.Equal(dataSet.GetUIText(19) + " 275+16\n" + dataSet.GetUIText(20) + "15", dataSet.MakeMergedMagicPlanExplain("m#innc3f_1,m#innc3i_2,m#innc6d_1"));
		dataSet.condition = 20;
		Assert.Equal(dataSet.GetUIText(19) + " 25\n" + dataSet.GetUIText(20) + "5", dataSet.MakeMergedMagicPlanExplain("m#innc3f,,"));
		// A plan whose shape field is empty gets no explanation at all.
		Assert.Equal("", dataSet.MakeMergedMagicPlanExplain(",m#innc3i,"));
		Assert.Equal("Deals 20 damage.", dataSet.MakeMagicPlanExplain("m#innc6d"));
	}

	[Fact]
	public void WorldTimeFieldTimeMapVisitsAndMerchantTimers() {
		DataSet dataSet = NewDataSet();
		dataSet.ResetData();
		// The three timers start positive, negative and zero, so each case of the update shows.
		dataSet.merchantTimeList = new List<int> { 5, -3, 0 };
		// After six are added, the positive timer becomes -72, the negative one rises to 0 and
		// stops there rather than passing it, and the zero stays 0.
		dataSet.AddWorldTime(6);
		Assert.Equal(21, dataSet.worldTime);
		Assert.Equal(new[] { -72, 0, 0 }, dataSet.merchantTimeList);
		Application.LoadLevel("Field_forest_2"); Engine.Frame();
		// Touching the same field twice records it once, and the touch in Field_forest_1 adds
		// nothing to the list.
		dataSet.TouchMap(); dataSet.TouchMap();
		Application.LoadLevel("Field_forest_1"); Engine.Frame();
		dataSet.TouchMap();
		Assert.Equal(new[] { "Field_forest_2" }, dataSet.touchedMapList);
		Assert.Equal(2, dataSet.addtionalTime);
		// AddFieldTime raises addtionalTime by 70 and lifts the negative merchant timer by the
		// same amount (-72 + 70 = -2), but leaves worldTime at 21.
		dataSet.AddFieldTime(70);
		Assert.Equal(72, dataSet.addtionalTime);
		Assert.Equal(21, dataSet.worldTime);
		Assert.Equal(new[] { -2, 0, 0 }, dataSet.merchantTimeList);
		dataSet.AddWorldTime(2400);
		Assert.Equal(2400, dataSet.worldTime);
		// With switch 180 on, the next six added take the clock from 2400 to 12 and clear the
		// first merchant timer from 9 to 0.
		dataSet.switchList[180] = true;
		dataSet.merchantTimeList[0] = 9;
		dataSet.AddWorldTime(6);
		Assert.Equal(12, dataSet.worldTime);
		Assert.Equal(0, dataSet.merchantTimeList[0]);
	}

	[Fact]
	public void HistoryRefusesARepeatAndPostsTheAchievementAndScore() {
		DataSet dataSet = NewDataSet();
		// Two frames run before Reports is cleared, so anything reported during start-up is left
		// out of the list checked below.
		Engine.Run(2);
		GooglePlayGames.PlayGamesPlatform.Instance.Reports.Clear();
		dataSet.ResetData();
		Application.LoadLevel("Room"); Engine.Frame();
		// The entries below carry "2,Room" before the number, written with worldTime 50 in the
		// Room scene.
		dataSet.worldTime = 50;
		Assert.True(dataSet.AddHistory("5"));
		Assert.True(dataSet.AddHistory("11"));
		// A number already in the history is refused with false and leaves the list unchanged.
		Assert.False(dataSet.AddHistory("5"));
		Assert.Equal(new[] { "2,Room&5", "2,Room&11" }, dataSet.historyList);
		// nowAchieveNum follows the last number accepted, 11.
		Assert.Equal(11, dataSet.nowAchieveNum);
		// The Play Games stand-in is not signed in: the achievement is not marked as given.
		Assert.Equal(0, PlayerPrefs.GetInt("achievement_5"));
		// PlayScoreSound posts the summed score of the history so far (10 points each), in hundredths.
		Assert.Equal(new[] { "progress achievement_5 100", "score LEADERBOARD_ID_PLACEHOLDER 1000", "progress achievement_11 100", "score LEADERBOARD_ID_PLACEHOLDER 2000" },
			GooglePlayGames.PlayGamesPlatform.Instance.Reports);
		NoErrors();
	}

	[Fact]
	public void TheEventScriptStepsThroughAPartAndMovesToTheNext() {
		DataSet dataSet = NewDataSet();
		dataSet.ResetData();
		// The buttons and the talk window exist because the event step switches the pause button
		// off and writes into talkWindow/talkText.
		Obj("Canvas"); Obj("button_history", typeof(Button)); Obj("button_pause", typeof(Button));
		TalkWindowPrefab();
		RoomCenter roomCenter = Obj("RoomCenter").AddComponent<RoomCenter>();
		roomCenter.enabled = false;
		SetField(roomCenter, "dataSet", dataSet);
		WorldEvent worldEvent = dataSet.GetComponent<WorldEvent>();

		// At step 0 the script waits for home; "room" meets that, and the script runs on to step
		// 2, where its talk starts.
		worldEvent.GetSceneType("room");
		Assert.Equal(2, worldEvent.nowEventStep);
		Assert.False(GameObject.Find("button_pause").GetComponent<Button>().interactable);
		Assert.Equal(dataSet.fieldEventTalk_txt[9], GameObject.Find("talkWindow/talkText").GetComponent<Text>().text);
		// Each tap waits 0.8 s, then presses and releases over two frames; two taps page the talk
		// from text 9 to text 10 and end the scene.
		for (int tap = 0; tap < 2; tap++) {
			Engine.RunFor(0.8f);
			Input.SetMouseButton(0, true); Engine.Frame();
			Input.SetMouseButton(0, false); Engine.Frame();
		}
		Assert.Equal(dataSet.fieldEventTalk_txt[10], GameObject.Find("talkWindow/talkText").GetComponent<Text>().text);
		// After the talk the script stops at a step that waits for the field, with switch 1 on and
		// the pause button usable again.
		Assert.Equal("fieldReady=nowField", worldEvent.nowWorldEvent[worldEvent.nowEventStep]);
		Assert.True(dataSet.switchList[1]);
		Assert.True(GameObject.Find("button_pause").GetComponent<Button>().interactable);

		// Setting step 13 directly and entering the room there moves on a part: switch 2 goes on,
		// worldEventPart becomes 2, and the script restarts at step 0 with 133 entries.
		worldEvent.nowEventStep = 13;
		worldEvent.GetSceneType("room");
		Assert.True(dataSet.switchList[2]);
		Assert.Equal(2, dataSet.worldEventPart);
		Assert.Equal(0, worldEvent.nowEventStep);
		Assert.Equal(133, worldEvent.nowWorldEvent.Count);
		NoErrors();
	}
}
