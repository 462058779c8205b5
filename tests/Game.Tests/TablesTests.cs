// The magic books the room gives, a warrior point of the field event table, and the
// first field visit of the event script, through the scripts as their scenes join them, on the shipped data.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TablesTests : Play {
	static readonly Type[] button = { typeof(ButtonBasic), typeof(Button), typeof(Image), typeof(Animator) };
	static readonly Type[] text = { typeof(Text) };
	static readonly Type[] anim = { typeof(Animator) };
	static readonly Type[] image = { typeof(Image) };

	[Fact]
	public void AMagicBookGivenByTheRoomListsItsRecipes() {
		DataSet dataSet = NewDataSet(); dataSet.ResetData();
		dataSet.switchList[59] = true;   // the book was given by a past event
		dataSet.bookList.AddRange(new[] { "magicBook_7", "magicBook_7" });   // the shared switch gave book 7 twice
		RoomCenter room = Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>();
		room.enabled = false;   // no room start: only its check of failed events runs, as the start calls it
		SetField(room, "dataSet", dataSet);
		room.SendMessage("CheckFailedEvent");
		Assert.Equal(new[] { "magicBook_1", "magicBook_7", "magicBook_5", "magicBook_2" }, dataSet.bookList);

		// The item-making panel of the room, with its book and item buttons.
		Prefab("UIPanel/Buttons/magicBookButton", typeof(ButtonBasic), typeof(Image), "Image", image);
		Prefab("UIPanel/Buttons/itemListButton", typeof(ItemListButton), "Image", image, "back", image);
		Obj("itemMakePanel/itemMakePanel_sub/contentsPanel/rectPanel"); Obj("magicBookPanel/rectPanel"); Obj("iniPos"); Obj("magicBookIniPos");
		Obj("button_closeItemMakePanel", typeof(ButtonBasic));
		foreach (string t in new[] { "infoText_magicBook", "targetNameText", "targetExplainText" }) Obj(t, text);
		Obj("targetImage", typeof(Image));
		for (int i = 0; i < 4; i++) { Obj("igrImage_" + i, typeof(Image)); Obj("needCountText_" + i, text); }
		GameObject panel = Obj("itemMakePanel", typeof(ItemMakePanel));
		Engine.Run(2);   // the panel's start shows book 1; its buttons start a frame later

		foreach (var (book, items) in new[] { (2, "m#innc3i,equip-0-a,equip-1-a"), (5, "m#innc6d,equip-2-a,equip-3-a"), (7, "m#outs1,equip-4-a") }) {
			panel.SendMessage("ShowList", book);   // as its book button sends
			Engine.Run(2);
			Assert.Equal("Magic book " + book, GameObject.Find("infoText_magicBook").GetComponent<Text>().text);
			Assert.Equal(items, string.Join(",", GameObject.Find("contentsPanel/rectPanel").GetComponentsInChildren<ItemListButton>().Select(b => b.id)));
		}
		GameObject.Find("contentsPanel/rectPanel/itemListButton_1").SendMessage("ShowInfo");   // book 7's ring
		Assert.Equal("Great ring", GameObject.Find("targetNameText").GetComponent<Text>().text);
		Assert.Equal(new[] { "fireDust-a", "tent-n", "", "" }, panel.GetComponent<ItemMakePanel>().igrList);
		Assert.Equal("1/1", GameObject.Find("needCountText_1").GetComponent<Text>().text);
		Assert.True(GameObject.Find("contentsPanel/rectPanel/itemListButton_1").GetComponent<ItemListButton>().makingPosibility);
		NoErrors();
	}

	// The field scene as it opens: its objects, the prefabs PlayCenter.Awake loads, then the PlayCenter itself.
	static PlayCenter OpenField(string level) {
		Application.LoadLevel(level); Engine.Frame();
		foreach (string o in new[] { "MainPanel", "centerPos", "iniPos", "Canvas/SubPanel" }) Obj(o);
		Prefab("UIPanel/Play_RightUpPanel", "button_pause", button);
		Prefab("UIPanel/Play_BattleWindow", "button_cInfo", button, "Panel", anim, "Panel/hpBar", typeof(Slider), "Panel/mpBar", typeof(Slider),
			"Panel/battle_hpText", text, "Panel/battle_mpText", text);
		Prefab("UIPanel/Play_StatusWindow", "Panel", anim, "Panel/button_bag", button, "Panel/button_toHome", button, "Panel/button_tent", button,
			"Panel/button_minimap", button, "Panel/button_history", button, "Panel/button_history/historyNewText", text, "Panel/goldBar", anim, "Panel/goldBar/goldCount", text);
		Prefab("UIPanel/blackPanel", typeof(Image), typeof(BlackScreenPanel));
		Prefab("UIPanel/MapNamePanel", "mapTitleText", text, "mapName", text, "mapNameBack");
		Prefab("Play/fieldPlayer", typeof(NavMeshAgent), typeof(Animator), "body", typeof(MeshRenderer), "mainCamera", typeof(Camera),
			"smog", typeof(ParticleSystem), "Bip001");
		Prefab("Play/minimapCamera", typeof(Camera), "direction/plan_1x1");
		TalkWindowPrefab();
		Prefab("UIPanel/miniTalkBox", "miniTalkBox/Text", text, "miniTalkBox/box");
		return new GameObject("PlayCenter").AddComponent<PlayCenter>();
	}

	[Fact]
	public void AWarriorPointSetUpFromTheShippedTableFightsAndRewardsOnTheFirstFieldVisit() {
		DataSet dataSet = NewDataSet(); dataSet.ResetData();
		WorldEvent worldEvent = dataSet.GetComponent<WorldEvent>();
		worldEvent.nowEventStep = worldEvent.nowWorldEvent.IndexOf("fieldReady=nowField");   // the home part of the script has run
		PlayCenter pc = OpenField("Field_forest_1");
		Engine.RunFor(1.5f);   // the script's wait, then its talk, which a tap closes after 0.7 s
		NoErrors();
		Assert.True(GameObject.Find("player").GetComponent<Player_play>());
		Assert.Equal("Forest", GameObject.Find("mapName").GetComponent<Text>().text);
		Assert.False(GameObject.Find("button_bag").GetComponent<Button>().interactable);   // the script stopped the UI for its talk
		Assert.Equal(dataSet.fieldEventTalk_txt[11], GameObject.Find("talkWindow/talkText").GetComponent<Text>().text);
		Input.SetMouseButton(0, true); Engine.Frame(); Input.SetMouseButton(0, false); Engine.Frame();
		Assert.Equal("homeReady=nowHome", worldEvent.nowWorldEvent[worldEvent.nowEventStep]);
		Assert.True(GameObject.Find("button_bag").GetComponent<Button>().interactable);

		// Point 5 of the table, with the battle windows it opens and the warrior's model.
		Prefab("Play/Warrior/warrior_1", typeof(Animation));
		Prefab("UIPanel/questionWindow_battle_warrior", "questionWindow_battle", anim, "questionWindow_battle/button_close", button, "questionWindow_battle/button_ok", button,
			"questionWindow_battle/warriorInfoText", text, "questionWindow_battle/warriorStatText", text, "questionWindow_battle/warriorImage", image);
		Prefab("UIPanel/miniHpBar", "Panel", image, "Panel/hpText", text, "Panel/hpBar", typeof(Slider));
		Prefab("UIPanel/damageText", "Panel/damageText", text);
		Prefab("UIPanel/attackWindow", "attackWindow", anim, "attackWindow/button_escape", button, "attackWindow/button_magic", button, "attackWindow/button_item", button,
			"attackWindow/button_pat", button, "attackWindow/button_attack", button);
		Prefab("UIPanel/magicListWindow", new object[] { typeof(MagicListWindow), "magicListWindow_sub", anim }.Concat(Enumerable.Range(0, 3).SelectMany(i => new object[] {
			"magicListWindow_sub/button_slot_" + i, typeof(Button), typeof(Image), "magicListWindow_sub/infoText_" + i, text,
			"magicListWindow_sub/button_slot_" + i + "/pos_0", image, "magicListWindow_sub/button_slot_" + i + "/pos_1", image, "magicListWindow_sub/button_slot_" + i + "/pos_2", image })).ToArray());
		Prefab("Magic/magicPlan", Enumerable.Range(0, 3).SelectMany(i => new object[] { "magicPlan_" + i, typeof(MeshRenderer) }).ToArray());
		Prefab("UIPanel/getItemWindow", "getItemWindow", anim, "getItemWindow/itemImage", image, "getItemWindow/button_toHome", button,
			"getItemWindow/button_close", button, "getItemWindow/button_close/Text", typeof(Text), typeof(SimpleUIText), "getItemWindow/nameText", text, "getItemWindow/infoText", text);
		GameObject point = new GameObject("eventPoint");
		point.transform.position = new Vector3(3, 0, 0);
		point.AddComponent<SphereCollider>().isTrigger = true;
		FieldEvent fieldEvent = point.AddComponent<FieldEvent>();
		fieldEvent.eventNum = 5;
		dataSet.spellPoint = 100; dataSet.magicSlot[0] = "m#innc3f_1,,";
		Engine.RunFor(0.5f);
		Warrior warrior = fieldEvent.warrior;
		Assert.Equal(new object[] { "warrior_1", 50f, 5f }, new object[] { warrior.name, warrior.maxHp, fieldEvent.needHp });

		GameObject.Find("player").transform.position = point.transform.position;   // the hero reaches the point
		Engine.Frame();
		Assert.Equal("Warrior 1\nWarrior 1 info.", GameObject.Find("warriorInfoText").GetComponent<Text>().text);
		pc.SendMessage("CloseQuestionWindow_battle", "ok");   // fight
		Engine.RunFor(1f);
		Assert.True(pc.attackWindow);   // the hero's turn
		point.SendMessage("UseMagic");
		Engine.Frame();
		int slot = 0;   // an int, not the literal 0, which would pick the SendMessageOptions overload
		GameObject.Find("magicListWindow").SendMessage("UseMagic", slot);   // as its first slot button sends
		Engine.RunFor(8f);
		Assert.Equal(0f, warrior.hp);
		Assert.Equal("30 gold", GameObject.Find("getItemWindow/nameText").GetComponent<Text>().text);
		int gold = dataSet.myGold;
		pc.SendMessage("CloseGetItemWindow");
		Engine.RunFor(2f);
		Assert.Equal(gold + 30, dataSet.myGold);
		Assert.Equal(45f, dataSet.nowHp);
		Assert.True(point == null);   // a warrior point is removed once its steps end
		NoErrors();
	}
}
