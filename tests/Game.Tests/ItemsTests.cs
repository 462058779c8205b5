// The bag, item, training and magic-pattern panels.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemsTests : Play {
	// The info pop-up prefab the centres instantiate (UIPanel/infoPopWindow).
	static GameObject InfoPopPrefab() {
		// The child path is relative to the root, so an instance holds its text at
		// infoPopWindow/infoPopText, the path the tests read pop-up messages from.
		return Prefab("UIPanel/infoPopWindow", "infoPopWindow/infoPopText", typeof(Text));
	}

	// The field scene's PlayCenter as its Awake leaves it, without the field it builds there.
	static PlayCenter FieldCenter(DataSet dataSet) {
		GameObject holder = new GameObject("PlayCenter");
		// The object is deactivated before PlayCenter is added, so its Awake never runs and only
		// the fields set below exist.
		holder.SetActive(false);
		PlayCenter center = holder.AddComponent<PlayCenter>();
		SetField(center, "dataSet", dataSet);
		SetField(center, "CanvasTransform", Obj("Canvas").transform);
		SetField(center, "infoPopWindow", InfoPopPrefab());
		center.cInfoButton = Obj("button_cInfo", typeof(Button)).GetComponent<Button>();
		return center;
	}

	// The room's bag panel (myBagPanel) after its Start, with the item button prefab.
	static MyBagPanel BagPanel(DataSet dataSet, RoomCenter roomCenter) {
		// This is the button ShowList instantiates once per shown item, with the Image and
		// CountText children it fills.
		Prefab("UIPanel/Buttons/itemListButton", typeof(ItemListButton), "Image", typeof(Image), "CountText", typeof(Text));
		MyBagPanel panel = Obj("myBagPanel", typeof(MyBagPanel)).GetComponent<MyBagPanel>();
		// This adds rectPanel/iniPos under the myBagPanel made above, and
		// GameObject.Find("rectPanel") below returns that same child as the contents panel.
		Obj("myBagPanel/rectPanel/iniPos");
		Obj("bagInfoText", typeof(Text)); Obj("bagInfoText2", typeof(Text)); Obj("bagInfoText4", typeof(Text));
		SetField(panel, "dataSet", dataSet);
		SetField(panel, "roomCenter", roomCenter);
		SetField(panel, "contentsPanel", GameObject.Find("rectPanel"));
		return panel;
	}

	[Fact]
	public void TheFirstPatternButtonOfTheMagicPanelTakesItsPlaceFromTheTable() {
		DataSet dataSet = NewDataSet();
		dataSet.magicPlanList = new List<string> { "m#outs1_1" };
		dataSet.magicSlot = new List<string> { ",,", ",,", ",," };
		Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>().enabled = false; // only its multiRatio is read: keep its room start from running
		Obj("button_set", typeof(Image), typeof(Button));
		foreach (string name in new[] { "slotName", "useInfoText", "mergedPlanInfoText", "patternInfoText_name", "patternInfoText_body" }) Obj(name, typeof(Text));
		Obj("button_closeMagicPanel", typeof(ButtonBasic));
		for (int i = 0; i < 3; i++) { Obj("magicPlan_" + i, typeof(Image)); Obj("slot_id_" + i + "/Image", typeof(Image)); }
		Obj("button_leftSlot", typeof(Button)); Obj("button_rightSlot", typeof(Button));
		Prefab("UIPanel/Buttons/magicPlanButton", typeof(Image), typeof(MagicPlanButton), "Image", typeof(Image));
		MagicPanel panel = Obj("magicPanel", typeof(MagicPanel)).GetComponent<MagicPanel>();
		Obj("magicPanel/magicPanel_sub/markListPanel/contents/iniPos");
		// Three empty ids, one for each of the three empty slots in magicSlot.
		panel.ids = new List<string> { "", "", "" };

		Engine.Run(2); // the panel's Start sends ShowInfo to its first button; that button starts a frame later

		// The place 2 and the name "Ring s1" are what the tables give for "m#outs1_1", the only
		// plan in magicPlanList.
		Assert.Equal(2, panel.buttonList[0].GetComponent<MagicPlanButton>().myPosNum);
		Assert.Equal("Ring s1", GameObject.Find("patternInfoText_name").GetComponent<Text>().text);
		NoErrors();
	}

	[Fact]
	public void TrainingRefusedForShortManaGivesTheHealthBack() {
		DataSet dataSet = NewDataSet();
		// The mana is short of the cost: 50% of 100 max MP is 50, and only 10 is held. The 20% HP
		// cost (20) would take HP from 50 to 30.
		dataSet.maxHP = 100; dataSet.nowHp = 50; dataSet.maxMP = 100; dataSet.nowMp = 10;
		RoomCenter roomCenter = Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>();
		SetField(roomCenter, "dataSet", dataSet);
		Obj("Canvas");
		TalkWindowPrefab();
		GameObject panel = Obj("sportsPanel", typeof(SportPanel));
		SportPanel sport = panel.GetComponent<SportPanel>();
		SetField(sport, "dataSet", dataSet);
		SetField(sport, "roomCenter", roomCenter);
		// The row DoSport caches: 20% of max HP and 50% of max MP.
		SetField(sport, "sportInfo", new List<string> { "0.2", "0.5", "-", "-", "-", "-", "-", "-", "-" });

		// DoIt is what the panel's button sends. The refusal must leave HP at 50, not 30.
		panel.SendMessage("DoIt");

		Assert.Equal(50f, dataSet.nowHp);
		Assert.Equal(10f, dataSet.nowMp);
		Assert.Equal(dataSet.fieldEventTalk_txt[30], GameObject.Find("talkText").GetComponent<Text>().text);
		NoErrors();
	}

	[Fact]
	public void EquippingFromTheFieldBagStoresTheItemAndSendsTheOldOneHome() {
		DataSet dataSet = NewDataSet();
		// Slot 2 holds the old piece, and the field bag holds only the new one.
		dataSet.equipList[2] = "equip-2-a";
		dataSet.fieldBag = new List<string> { "equip-2-b" };
		PlayCenter center = FieldCenter(dataSet);
		BagWindow bag = Obj("bagWindow", typeof(BagWindow)).GetComponent<BagWindow>();
		bag.nowItemID = "equip-2-b";
		GameObject window = Obj("itemInfoWindow", typeof(ItemInfoWindow));
		Obj("itemInfoWindow/itemInfoWindow_sub", typeof(Animator));
		ItemInfoWindow info = window.GetComponent<ItemInfoWindow>();
		SetField(info, "dataSet", dataSet); SetField(info, "playCenter", center); SetField(info, "bag", bag);

		window.SendMessage("CloseItemInfoWindow", "equip-2/0"); // what its use button sends: type/power

		Assert.Equal("equip-2-b", dataSet.equipList[2]);
		// The old piece goes to the room's itemList with a count suffix "_1", the same form the
		// bag entries use.
		Assert.Equal(new[] { "equip-2-a_1" }, dataSet.itemList);
		Assert.Empty(dataSet.fieldBag);
		NoErrors();
	}

	[Fact]
	public void UsingAnHpMpPotionFromTheRoomBagShowsTheNewManaOnTheBar() {
		DataSet dataSet = NewDataSet();
		dataSet.maxHP = 100; dataSet.nowHp = 50; dataSet.maxMP = 100; dataSet.nowMp = 10;
		dataSet.itemList = new List<string> { "potion-hm_1" };
		RoomCenter roomCenter = Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>();
		SetField(roomCenter, "startSetting", true); // the room's start has run: these are what it found
		SetField(roomCenter, "dataSet", dataSet);
		SetField(roomCenter, "mother", Obj("Canvas").transform);
		SetField(roomCenter, "infoPopWindow", InfoPopPrefab());
		foreach (string bar in new[] { "hpBar", "mpBar" }) SetField(roomCenter, bar, Obj(bar, typeof(Slider)).GetComponent<Slider>());
		foreach (string text in new[] { "hpText", "mpText" }) SetField(roomCenter, text, Obj(text, typeof(Text)).GetComponent<Text>());
		MyBagPanel panel = BagPanel(dataSet, roomCenter);
		// In this test, usingMode is set so that sending ShowInfo to an item button uses the item.
		panel.usingMode = true;
		panel.SendMessage("ShowList");
		// ShowList names its buttons itemListButton_<index> under rectPanel. Index 0 is the
		// potion, the only item.
		GameObject button = GameObject.Find("rectPanel/itemListButton_0");
		// The button's dataSet and roomCenter are set directly, before its ShowInfo is sent.
		SetField(button.GetComponent<ItemListButton>(), "dataSet", dataSet);
		SetField(button.GetComponent<ItemListButton>(), "roomCenter", roomCenter);
		roomCenter.ShowInfoPopWindow(19); // a pop-up still open: the new one replaces it at the end of the frame

		button.SendMessage("ShowInfo");

		// The potion's power of 20 is traced here: MP goes 10 + 20 = 30 and HP goes 50 + 20 = 70,
		// and the MP bar shows 30/100 = 0.3.
		Assert.Equal(30f, dataSet.nowMp);
		Assert.Equal("30/100", GameObject.Find("mpText").GetComponent<Text>().text);
		Assert.Equal(0.3f, GameObject.Find("mpBar").GetComponent<Slider>().value, 3);
		Assert.Equal("70/100", GameObject.Find("hpText").GetComponent<Text>().text);
		Assert.Equal("Info 73 20", Field<GameObject>(roomCenter, "nowInfoPopWindowObj").transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text);
		NoErrors();
	}

	[Fact]
	public void ARoomMerchantRefusesACountBelowOneWithItsPopUp() {
		DataSet dataSet = NewDataSet();
		RoomCenter roomCenter = Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>();
		SetField(roomCenter, "startSetting", true); // the room's start has run: these are what it found
		SetField(roomCenter, "dataSet", dataSet);
		SetField(roomCenter, "mother", Obj("Canvas").transform);
		SetField(roomCenter, "infoPopWindow", InfoPopPrefab());
		MercahntPanel shop = Obj("merchantPanel", typeof(MercahntPanel)).GetComponent<MercahntPanel>();
		// What its Start (in the room) and ShowInfo leave: one of the first item, at 10 gold.
		SetField(shop, "dataSet", dataSet); SetField(shop, "roomMode", true); SetField(shop, "roomCenter", roomCenter);
		SetField(shop, "buyCount", 1); SetField(shop, "nowCost", new List<int> { 10 });
		SetField(shop, "countText", Obj("countText", typeof(Text)).GetComponent<Text>());
		SetField(shop, "allCostText", Obj("nowTargetCost", typeof(Text)).GetComponent<Text>());

		shop.SendMessage("CountDownUp", -1); // the count-down button

		Assert.Equal("Info 105", Field<GameObject>(roomCenter, "nowInfoPopWindowObj").transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text);
		NoErrors();
	}

	[Fact]
	public void TheRoomBagMakesButtonsOnlyForItemsItShows() {
		DataSet dataSet = NewDataSet();
		// "m#innc3f_1" has the magic-plan prefix used in magicPlanList. The other two entries are
		// ordinary items.
		dataSet.itemList = new List<string> { "rock-a_1", "m#innc3f_1", "tent-n_1" };
		MyBagPanel panel = BagPanel(dataSet, Obj("RoomCenter", typeof(RoomCenter)).GetComponent<RoomCenter>());

		panel.SendMessage("ShowList");

		ItemListButton[] buttons = GameObject.Find("rectPanel").GetComponentsInChildren<ItemListButton>();
		// The ids carry no "_count" suffix. The m# entry gets no button.
		Assert.Equal(new[] { "rock-a", "tent-n" }, System.Array.ConvertAll(buttons, b => b.id));
		NoErrors();
	}
}
