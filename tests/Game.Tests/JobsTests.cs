// One test for each job of the game (item making, merchant, field moves, pets, camp and
// going home, pause and sound, character info, credits), through the scripts as their scenes join them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job starts from StartedGame, builds with Obj and Prefab the named objects its scripts look
/// up, then acts through the same SendMessage calls, button actions or timed frames the game uses.
/// </summary>
public class JobsTests : Play {
	// The room scene after its start: what RoomCenter's Start and SetStart look up, and the points the scene sets on it.
	static RoomCenter Room(DataSet dataSet) {
		Obj("mainCamera", typeof(Camera)); Obj("Canvas/backUI"); Obj("button_pause", typeof(Button)); Obj("stick", typeof(MeshRenderer)); Obj("blackBird", typeof(Animation));
		foreach (string name in new[] { "hpBar", "mpBar" }) Obj(name, typeof(Slider));
		foreach (string name in new[] { "hpText", "mpText", "worldDayText", "clockpanelGoldText", "ClockPanel/timeText" }) Obj(name, typeof(Text));
		foreach (string name in new[] { "ClockPanel/clockArm", "LeftUpUI", "RightUpPanel/Panel", "cameraEyePoint", "startPoint", "outPoint", "sleepPoint", "spoon", "doorObj", "potPoint", "potPoint2", "patPoint_0", "patPoint_1" })
			Obj(name);
		RoomCenter room = new GameObject("RoomCenter").AddComponent<RoomCenter>();
		room.roomMapping = new Material(); room.outsideMapping = new Material();
		// The six camera points and the six eye points each repeat one object, so every index from
		// 0 to 5 finds a point.
		room.cameraPoints.AddRange(Enumerable.Repeat(Obj("cameraPoint"), 6)); room.cameraEyePoints.AddRange(Enumerable.Repeat(Obj("cameraEyePoint_0"), 6));
		// The story is set before the first frame, so RoomCenter's start finds a step waiting for
		// the field.
		Story(dataSet, "fieldReady=nowField");
		Engine.Frame();
		return room;
	}

	// A field scene whose story script waits for home.
	static PlayCenter Field(DataSet dataSet) {
		// This mirrors Room: the step waits for home, so FieldScene starts without a story event.
		Story(dataSet, "homeReady=nowHome");
		return FieldScene(dataSet);
	}

	// The story script at a step that waits for the other side (home or field), so no story scene runs here.
	static void Story(DataSet dataSet, string waiting) {
		WorldEvent worldEvent = dataSet.GetComponent<WorldEvent>();
		// The script is replaced by a one-step list, and its index is set to 0.
		worldEvent.nowWorldEvent = new List<string> { waiting }; worldEvent.nowEventStep = 0;
	}

	static void Press(string button) => GameObject.Find(button).GetComponent<ButtonBasic>().DoAction();
	/// <summary>
	/// Reads the popup text through the private nowInfoPopWindowObj field, so it works only after
	/// the center has opened a popup.
	/// </summary>
	static string PopText(MonoBehaviour center) => Field<GameObject>(center, "nowInfoPopWindowObj").transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text;

	[Fact]
	public void ARecipeWithoutItsIngredientIsRefusedAndOneWithItIsMadeAfterItsTime() {
		DataSet ds = StartedGame("Room");
		ds.itemList.Remove("fireDust-a");   // book 1: the circle needs fire dust, the tent a rock
		RoomCenter room = Room(ds);
		// Each child path is followed by the components it carries; the four ingredient rows,
		// igrImage_0 to igrImage_3 with their count texts, are generated.
		Prefab("UIPanel/Room/itemMakePanel", new object[] { typeof(ItemMakePanel), "itemMakePanel_sub", typeof(Animator), "itemMakePanel_sub/contentsPanel/rectPanel",
			"button_closeItemMakePanel", typeof(ButtonBasic), "infoText_magicBook", typeof(Text), "iniPos", "magicBookIniPos", "magicBookPanel/rectPanel",
			"targetNameText", typeof(Text), "targetExplainText", typeof(Text), "targetImage", typeof(Image) }
			.Concat(Enumerable.Range(0, 4).SelectMany(i => new object[] { "igrImage_" + i, typeof(Image), "needCountText_" + i, typeof(Text) })).ToArray());
		Prefab("UIPanel/Buttons/magicBookButton", typeof(ButtonBasic), typeof(Image), "Image", typeof(Image));
		Prefab("UIPanel/Buttons/itemListButton", typeof(ItemListButton), "Image", typeof(Image), "back", typeof(Image));
		Prefab("UIPanel/Room/itemResultPanel", typeof(ItemResultPanel), "itemResultPanel_sub", typeof(Animator), "itemResultPanel_sub/resultImage", typeof(Image),
			"itemResultPanel_sub/itemTargetNameText", typeof(Text), "itemResultPanel_sub/itemTargetExplainText", typeof(Text));
		room.CreateWindow("itemMakePanel");
		Engine.Run(2);   // the panel lists book 1; then its buttons start

		GameObject.Find("itemListButton_0").SendMessage("ShowInfo");   // the circle
		GameObject.Find("itemMakePanel").SendMessage("MakeItem");
		// Without fire dust, making the circle only shows info text 5 in a popup; no question
		// panel opens.
		Assert.Equal(ds.GetInfoText(5), PopText(room));
		Assert.Null(GameObject.Find("questionPanel"));

		GameObject.Find("itemListButton_1").SendMessage("ShowInfo");   // the tent
		GameObject.Find("itemMakePanel").SendMessage("MakeItem");
		// Making the tent asks first; GoOutside is the yes answer, and the rock is taken at once.
		GameObject.Find("questionPanel").SendMessage("GoOutside");
		Assert.Equal(0, ds.CountItem("rock-a"));
		// The tent is added only after its making time has run. Eight seconds is enough here,
		// giving two tents with the reset one.
		Engine.RunFor(8);
		Assert.Equal(2, ds.CountItem("tent-n"));
		Assert.Equal(16, ds.worldTime);   // cost 50: one hour
		NoErrors();
	}

	[Fact]
	public void AMerchantSellsTwoIntoTheBagRefusesShortGoldAndBuysBack() {
		DataSet ds = StartedGame("Field_village");
		PlayCenter pc = Field(ds);
		// Seventy gold covers two fire dust at 20 each but leaves too little for a tent at 50.
		ds.myGold = 70;
		Prefab("UIPanel/Room/merchantPopPanel", typeof(MerchantPopPanel), "merchantPopPanel_sub", typeof(Animator),
			"merchantPopPanel_sub/button_shop", typeof(ButtonBasic), "merchantPopPanel_sub/button_talk", typeof(ButtonBasic), "merchantPopPanel_sub/button_exit", typeof(ButtonBasic));
		Prefab("UIPanel/Room/merchantPanel", typeof(MercahntPanel), "merchantPanel_sub", typeof(Animator), "rectPanel/iniShopPanelPos",
			"button_closeShopPanel", typeof(ButtonBasic), "infoText_myGold", typeof(Text), "saleNoneText", typeof(Text));
		Prefab("UIPanel/Buttons/shopItemButton", typeof(ButtonBasic), "ItemImage", typeof(Image), "nameText", typeof(Text), "shopItem_nowCountText", typeof(Text), "shopItem_costText", typeof(Text));
		GameObject buy = Prefab("UIPanel/Room/itemBuyPanel", "itemBuyPanel_sub", typeof(Animator), "infoItemImage", typeof(Image), "button_itemResultConfirm", typeof(ButtonBasic),
			"button_itemResultConfirm/Text", typeof(Text), typeof(SimpleUIText), "nowTargetCost", typeof(Text), "countText", typeof(Text), "itemTargetNameText", typeof(Text),
			"itemTargetExplainText", typeof(Text), "button_closeItemInfoWindow", typeof(ButtonBasic), "button_countDown", typeof(ButtonBasic), "button_countUp", typeof(ButtonBasic));
		buy.transform.Find("button_itemResultConfirm/Text").GetComponent<SimpleUIText>().num = 83;   // its label line
		pc.CreateWindow("merchantPopPanel");   // as a merchant's createMerchantPopPanel step opens it
		GameObject pop = GameObject.Find("merchantPopPanel");
		pop.GetComponent<MerchantPopPanel>().merchantNum = 1;
		Engine.Frame();
		pop.SendMessage("ShowShop");
		Engine.RunFor(0.2f);   // shop list 1: rock-a, fireDust-a (20), tent-n (50)
		GameObject shop = GameObject.Find("merchantPanel");

		// Item 1 is the fire dust; CountDownUp with 1 raises the count to two before buying.
		shop.SendMessage("ShowInfo", 1);
		shop.SendMessage("CountDownUp", 1);
		shop.SendMessage("Buy", 1);
		Engine.RunFor(0.2f);
		Press("button_yes");   // into the bag
		// Choosing the bag puts both into fieldBag and charges 2 × 20 = 40, so 70 becomes 30.
		Assert.Equal(30, ds.myGold);
		Assert.Equal(new[] { "fireDust-a", "fireDust-a" }, ds.fieldBag);

		Engine.RunFor(0.2f);
		shop.SendMessage("ShowInfo", 2);
		shop.SendMessage("Buy", 2);
		// With 30 gold against the tent's 50, the buy is refused with info text 40. Gold stays at
		// 30, and the one tent is still the reset one.
		Assert.Equal(ds.GetInfoText(40), PopText(pc));
		Assert.Equal(30, ds.myGold);
		Assert.Equal(1, ds.CountItem("tent-n") + ds.CountBagItem("tent-n"));

		pc.CloseWindow(); UnityEngine.Object.Destroy(shop);   // closed; its close animation removes it
		Engine.RunFor(0.2f);
		pop.SendMessage("ShowSale");
		Engine.RunFor(0.2f);   // the sale lists the bag
		// The sale lists the bag, so index 0 is a fire dust; selling it goes through the same Buy
		// message.
		GameObject.Find("merchantPanel").SendMessage("ShowInfo", (object)0);
		GameObject.Find("merchantPanel").SendMessage("Buy", (object)0);
		Assert.Equal(36, ds.myGold);   // 30% of 20
		Assert.Equal(new[] { "fireDust-a" }, ds.fieldBag);
		NoErrors();
	}

	[Fact]
	public void AWarpPointTouchedByTheHeroOpensItsFieldAtTheNamedPointAndTheAutosaveKeepsIt() {
		DataSet ds = StartedGame("Field_forest_1");
		PlayCenter pc = Field(ds);
		// The gate is a trigger collider at (1, 0, 4) carrying WarpPoint, and MoveToPoint walks
		// the hero onto it.
		GameObject gate = new GameObject("warpPoint");
		gate.transform.position = new Vector3(1, 0, 4);
		gate.AddComponent<BoxCollider>().isTrigger = true;
		WarpPoint warp = gate.AddComponent<WarpPoint>();
		warp.enabled = false;   // no Start (its name label); triggers reach a disabled script, as in Unity
		warp.sceneName = "Field_forest_2"; warp.warpPointName = "fromForest1"; warp.warpAngle = 90;
		pc.player.MoveToPoint(gate.transform.position);
		// Three seconds covers both the walk and the warp's scene load.
		Engine.RunFor(3);
		Assert.Equal("Field_forest_2", Application.loadedLevelName);

		// The point named by warpPointName is made before the field is rebuilt, so the hero is
		// placed on it.
		Obj("fromForest1").transform.position = new Vector3(-2, 0, 3);
		Field(ds);
		Assert.Equal(new Vector3(-2, 0, 3), GameObject.Find("player").transform.position);
		Engine.RunFor(6);   // free roaming saves every five seconds
		// Slot 657 is the one Continue reads. Header field 2 holds the scene, and field 27 holds
		// the hero position as x,y,z.
		string[] save = PlayerPrefs.GetString("saveData_657").Split('|');
		Assert.Equal("Field_forest_2", save[0].Split(',')[2]);
		Assert.Equal("-2,0,3", save[27]);
		NoErrors();
	}

	[Fact]
	public void ACaughtAnimalFollowsTheHeroAMountCarriesItAndAnotherOwnedPetIsChosenAtHome() {
		DataSet ds = StartedGame("Field_forest_1");
		PlayCenter pc = Field(ds);
		Prefab("Play/Warrior/warrior_7", typeof(Animation));
		FieldEvent point = new GameObject("eventPoint").AddComponent<FieldEvent>();
		point.setting = true; point.playCenter = pc; point.player = pc.player; SetField(point, "dataSet", ds);   // as SetStart leaves it
		// The script runs checkAnimal; with catchAnimal set, it asks whether to take warrior_7.
		point.myEvent = new[] { "s", "checkAnimal", "end" }; point.catchAnimal = true; point.warriorID = "warrior_7";
		Engine.Frame();
		point.DoNextEvent();
		GameObject.Find("questionPanel").SendMessage("GoOutside");   // yes
		Engine.RunFor(0.2f);   // the hero's new companion comes a moment later
		// Walking to z 5 checks that the companion follows: it must end between z 3.5 and z 5.
		pc.player.MoveToPoint(new Vector3(1, 0, 5));
		Engine.RunFor(3);
		Assert.Equal(new[] { "warrior_7" }, ds.myAnimals);
		Assert.Equal("warrior_7", ds.nowAnimal);
		Assert.InRange(pc.player.animal.transform.position.z, 3.5f, 5f);

		Prefab("Play/Warrior/warrior_51", typeof(Animation));   // a pet with defence and attack bonuses, changed without getting off
		pc.player.SetNewAnimal("warrior_51");
		Prefab("Play/Warrior/warrior_49", typeof(Animation), "ridingPoint");   // the table's mount carries the hero
		pc.player.SetNewAnimal("warrior_49");
		Engine.Frame();
		// After the change to the mount, the bonuses from warrior_51 no longer add up to anything.
		// The mount is parented to the player, and the animator is in its riding state.
		Assert.Equal(0f, pc.player.animalUpDef + pc.player.animalAttackEffect);
		Assert.True(pc.player.ridingMode);
		Assert.Same(pc.player.transform, pc.player.animal.transform.parent);
		Assert.Equal("riding", pc.player.GetComponent<Animator>().state);
		// Getting off ends riding mode, clears the mount's agility bonus and leaves the animal
		// object, named myAnimal, without a parent.
		pc.player.SetOffAnimal();
		Assert.False(pc.player.ridingMode);
		Assert.Equal(0f, pc.player.patAgilityEffect2);   // the mount's agility bonus goes with it
		Assert.Null(GameObject.Find("myAnimal").transform.parent);

		// warrior_3 becomes owned only here, just before the room's pet list is built.
		ds.myAnimals.Add("warrior_3");
		Application.LoadLevel("Room"); Engine.Frame();
		RoomCenter room = Room(ds);
		Prefab("UIPanel/Room/patListPanel", typeof(PatPanel), "patListPanel_sub", typeof(Animator), "patListPanel_sub/listPanel", typeof(ScrollRect),
			"patListPanel_sub/listPanel/contents/iniPos", "patListPanel_sub/infoText");
		ButtonBasic petButton = Prefab("UIPanel/Buttons/patListButton", typeof(ButtonBasic), typeof(Button), "Image", typeof(Image)).GetComponent<ButtonBasic>();
		petButton.functionName = "ShowInfo"; petButton.multiValues = true;
		Prefab("UIPanel/Room/patInfoPanel", "patInfoPanel_sub", typeof(Animator), "patInfoPanel_sub/nameText", typeof(Text), "patInfoPanel_sub/infoText", typeof(Text),
			"patInfoPanel_sub/button_yes", typeof(ButtonBasic), "patInfoPanel_sub/button_no", typeof(ButtonBasic), "patInfoPanel_sub/patImage", typeof(Image));
		room.CreateWindow("patListPanel");
		Engine.Run(2);   // one button per pet of the table: warrior_0, warrior_3, ...
		// The second button is warrior_3 in table order. Its action opens the info panel, and
		// SetPat confirms the choice.
		GameObject.Find("contents").GetComponentsInChildren<ButtonBasic>()[1].DoAction();
		GameObject.Find("patListPanel").SendMessage("SetPat");   // its info's yes
		Assert.Equal("warrior_3", ds.nowAnimal);
		// nowPatNum is that button's index, 1.
		Assert.Equal(1, room.nowPatNum);
		NoErrors();
	}

	[Fact]
	public void ARaceWonByTheOtherRacerStartsOnlyItsEventWhenTheHeroArrivesLater() {
		DataSet ds = StartedGame("Field_forest_1");
		TalkWindowPrefab();
		PlayCenter pc = Field(ds);
		Engine.Frame();
		GameObject goal = new GameObject("goal"); goal.AddComponent<BoxCollider>(); goal.transform.position = new Vector3(20, 0, 20);
		GameObject runa = new GameObject("ridingRuna", typeof(Animation), typeof(NavMeshAgent));
		// As the race scene sets the two racers off.
		RunningCheck heroCheck = pc.player.gameObject.AddComponent<RunningCheck>(); heroCheck.eventNum = 159; heroCheck.targetObj = runa;
		runa.AddComponent<RunningCheck>().eventNum = 158;
		Engine.Frame();
		// Runa reaches the goal one frame before the hero does.
		runa.transform.position = goal.transform.position;
		Engine.Frame();
		pc.player.transform.position = goal.transform.position;
		Engine.Frame();
		// Only runa's event 158 is added as a FieldEvent; the hero's later arrival adds none.
		Assert.Equal(new[] { 158 }, runa.GetComponents<FieldEvent>().Select(e => e.eventNum));
		NoErrors();
	}

	[Fact]
	public void ATentFromTheBagRestsTheNightAndGoingHomeEndsInTheRoomWithTheDayNotice() {
		DataSet ds = StartedGame("Field_forest_1");
		// The tent moves from the house list into the bag, so it is used from the bag window.
		ds.itemList.Remove("tent-n"); ds.fieldBag.Add("tent-n");
		ds.nowHp = 10; ds.nowMp = 4;   // of 50 and 40
		Prefab("UIPanel/bagWindow", typeof(BagWindow), "bagWindow_sub", typeof(Animator), "bagWindow_sub/button_close", typeof(ButtonBasic),
			"iniPos5", "rectPanel5", "bagCountText", typeof(Text), "iniPos6", "rectPanel6");
		ButtonBasic itemButton = Prefab("UIPanel/Buttons/bagItemListButton", typeof(ButtonBasic), typeof(Button), "Image", typeof(Image)).GetComponent<ButtonBasic>();
		itemButton.functionName = "ShowInfo"; itemButton.multiValues = true;
		ButtonBasic use = Prefab("UIPanel/itemInfoWindow", typeof(ItemInfoWindow), "itemInfoWindow_sub", typeof(Animator), "itemInfoWindow_sub/button_close", typeof(ButtonBasic),
			"itemInfoWindow_sub/itemImage", typeof(Image), "itemInfoWindow_sub/button_use", typeof(ButtonBasic), typeof(Button), "itemInfoWindow_sub/button_toHome", typeof(ButtonBasic),
			"itemInfoWindow_sub/nameText", typeof(Text), "itemInfoWindow_sub/infoText", typeof(Text)).transform.Find("itemInfoWindow_sub/button_use").GetComponent<ButtonBasic>();
		// The use button is given CloseItemInfoWindow with several values as its action.
		use.functionName = "CloseItemInfoWindow"; use.multiValues = true;
		Prefab("UIPanel/Room/diaryPanel", "diaryPanel_sub", typeof(Animator));   // only its frame: the diary is its own job
		PlayCenter pc = Field(ds);
		Engine.Frame();
		pc.SendMessage("OpenBag");
		Engine.Run(2);   // the bag lists its items; then their buttons start
		// bagItemButton_0 is the tent, the only item in the bag.
		Press("bagItemButton_0");
		Engine.Frame();
		Press("button_use");
		Engine.RunFor(4);   // the tent goes up, the night passes, the diary opens to save
		pc.CloseWindow();   // the diary, closed without saving
		Engine.RunFor(1.5f);
		Assert.Null(GameObject.Find("PlayCenter"));   // the field was opened again
		// Resting gives 35 HP and 24 MP, that is 10 + 25 and 4 + 20, half of each maximum added.
		// worldTime is 30, and the tent is used up from both lists.
		Assert.Equal(new object[] { 35f, 24f, 30, 0 }, new object[] { ds.nowHp, ds.nowMp, ds.worldTime, ds.CountItem("tent-n") + ds.CountBagItem("tent-n") });

		pc = Field(ds);
		Engine.Frame();
		// GoHomeQuestion asks first; after the yes answer and five seconds, the Room scene is
		// loaded with dayAlram set.
		pc.SendMessage("GoHomeQuestion");
		GameObject.Find("questionPanel").SendMessage("GoOutside");   // yes
		Engine.RunFor(5);
		Assert.Equal("Room", Application.loadedLevelName);
		Assert.True(ds.dayAlram);
		NoErrors();
	}

	[Fact]
	public void PauseTurnsTheMusicOffAndOnKeepsTheSoundSettingAndGoesToTheTitle() {
		DataSet ds = StartedGame("Room");
		RoomCenter room = Room(ds);
		Prefab("UIPanel/Room/pausePanel", typeof(PausePanel), "pausePanel_sub", typeof(Animator), "pausePanel_sub/button_bgm", typeof(ButtonBasic), "pausePanel_sub/button_bgm/Text", typeof(Text),
			"pausePanel_sub/button_soundEffect", typeof(ButtonBasic), "pausePanel_sub/button_soundEffect/Text", typeof(Text), "pausePanel_sub/button_scoreboard", typeof(ButtonBasic),
			"pausePanel_sub/button_toTitle", typeof(ButtonBasic), "pausePanel_sub/button_resume", typeof(ButtonBasic));
		room.SendMessage("CreatePausePanel");
		Engine.Frame();
		GameObject pause = GameObject.Find("pausePanel");
		AudioSource music = ds.GetComponent<AudioSource>();
		// The bgm pref is 1 while the music is off and 0 while it plays, and each SetBGM toggles
		// both.
		pause.SendMessage("SetBGM");
		Assert.False(music.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("bgm"));
		pause.SendMessage("SetBGM");
		Assert.True(music.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("bgm"));
		// SetSoundEffect stores 1 under soundEffect in the same way.
		pause.SendMessage("SetSoundEffect");
		Assert.Equal(1, PlayerPrefs.GetInt("soundEffect"));

		// ToTitle also asks first; the yes answer loads Title and sets titleMode.
		room.SendMessage("ToTitle");
		GameObject.Find("questionPanel").SendMessage("GoOutside");   // yes
		Engine.RunFor(2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(ds.titleMode);
		NoErrors();
	}

	[Fact]
	public void TheCharacterSheetShowsTheStatsAndTheEquippedItemsName() {
		DataSet ds = StartedGame("Room");
		// These values are chosen to be read back in stat_0 and stat_2, and equip slot 2 holds
		// equip-2-a.
		ds.spellPoint = 30; ds.maxHP = 120; ds.condition = 20; ds.equipList[2] = "equip-2-a";
		RoomCenter room = Room(ds);
		Prefab("UIPanel/Room/characterInfoPanel", new object[] { typeof(CharacterInfoPanel), "characterInfoPanel_sub", typeof(Animator), "characterInfoPanel_sub/button_closeCharacterInfoPanel", typeof(ButtonBasic),
			"characterInfoPanel_sub/nameText", typeof(Text) }
			.Concat(Enumerable.Range(0, 9).SelectMany(i => new object[] { "characterInfoPanel_sub/stat_" + i, typeof(Text), "characterInfoPanel_sub/statBar_" + i, typeof(Slider),
				"characterInfoPanel_sub/qButton_" + i, typeof(ButtonBasic) }))
			.Concat(Enumerable.Range(0, 5).SelectMany(i => new object[] { "characterInfoPanel_sub/equip_" + i, typeof(ButtonBasic), "characterInfoPanel_sub/equip_" + i + "/Image", typeof(Image) }))
			.ToArray());
		Prefab("UIPanel/Room/paperPanel", "paperPanel_sub", typeof(Animator), "paperPanel_sub/paperText", typeof(Text), "paperPanel_sub/button_closePaperWindow", typeof(ButtonBasic));
		room.CreateWindow("characterInfoPanel");
		Engine.Frame();
		// stat_0 shows spellPoint and stat_2 shows maxHP, each after its UI text label and " : ".
		Assert.Equal(ds.GetUIText(36) + " : 30", GameObject.Find("stat_0").GetComponent<Text>().text);
		Assert.Equal(ds.GetUIText(38) + " : 120", GameObject.Find("stat_2").GetComponent<Text>().text);
		GameObject.Find("characterInfoPanel").SendMessage("ShowEquipInfo", 2);   // its equip_2 button
		// The paper text's first line is the item's name_kr value, read from the item XML by id.
		Assert.StartsWith(ds.readXML(ds.itemListXML, "id,equip-2-a,name_kr")[0] + "\n", GameObject.Find("paperText").GetComponent<Text>().text);
		NoErrors();
	}

	[Fact]
	public void TheCreditsSignInButtonAsksTheSignInServiceAndTheSaverButtonOpensTheSaveScene() {
		DataSet ds = StartedGame("Title");
		ds.titleMode = true;
		// Only the credit panel's buttons and their text labels are built, each under
		// creditPanel_sub where the panel finds them.
		GameObject credits = Obj("creditPanel", typeof(CreditPanel));
		foreach (string button in new[] { "button_bgm", "button_soundEffect", "button_gpgs" }) Obj("creditPanel/creditPanel_sub/" + button + "/Text", typeof(Text));
		foreach (string button in new[] { "button_bgm", "button_soundEffect", "button_saver", "button_gpgs" }) Obj("creditPanel/creditPanel_sub/" + button, typeof(ButtonBasic));
		Engine.Frame();   // the panel starts; the sign-in service, started with the game, has not signed in
		credits.SendMessage("GoogleLogin");
		Assert.False(ds.GetComponent<GPGSManager>().bLogin);
		Assert.Equal("Logout", GameObject.Find("button_gpgs/Text").GetComponent<Text>().text);
		// ToSaver loads SaveTestScene by the next frame.
		credits.SendMessage("ToSaver");
		Engine.Frame();
		Assert.Equal("SaveTestScene", Application.loadedLevelName);
		NoErrors();
	}
}
