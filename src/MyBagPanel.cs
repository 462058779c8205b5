/*
 * Moves items between the stored item list (dataSet.itemList) and the field bag (dataSet.fieldBag)
 * and shows both as button grids. Start wires the panel's buttons to this object, restores saved
 * toggles from PlayerPrefs and builds both grids. ShowBagList draws the bag row and ShowList the
 * grouped inventory, and every change to the bag calls both so the grids and counters stay in
 * step. Put-direct mode and using mode exclude each other: switching one on switches the other
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MyBagPanel : MonoBehaviour {
	DataSet dataSet;
	Vector2 iniPos;
	GameObject contentsPanel;
	/// <summary>
	/// Parallel lists: showingList holds each distinct id prefix (text before '_') and showingCount
	/// holds how many itemList entries share it.
	/// </summary>
	public List<string> showingList = new List<string>();
	public List<int> showingCount = new List<int>();
	List<GameObject> buttons = new List<GameObject>();
	RoomCenter roomCenter;
	Vector2 iniPos2;
	GameObject contentsPanel2;
	List<GameObject> bagButtonList = new List<GameObject>();
	Vector2 iniSizeDelta1;
	Vector2 iniSizeDelta2;
	public bool putDirectMode;
	GameObject directButton;
	GameObject autoClearButton;
	public bool usingMode;
	GameObject useModeButton;
	/// <summary>
	/// Scroll position saved by SetPastPos and restored once by ShowList; (0,0) means nothing is
	/// saved.
	/// </summary>
	public Vector2 pastPos;
	void Start () 
	{
		usingMode = false;
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        dataSet.CheckErrorItemList();
		GameObject.Find ("button_closeMyBagPanel").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
		GameObject.Find ("button_closeMyBagPanel").GetComponent<ButtonBasic> ().functionName = "CloseBagPanel";

		GameObject.Find ("button_clearBag").GetComponent<ButtonBasic> ().targetObj = this.gameObject;

		directButton = GameObject.Find("button_putDirectly").gameObject;
		directButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;

		useModeButton = GameObject.Find("button_usingMode").gameObject;
		useModeButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;

		autoClearButton = GameObject.Find("button_autoClear").gameObject;
		autoClearButton.GetComponent<ButtonBasic> ().targetObj = this.gameObject;

		iniPos = GameObject.Find("rectPanel/iniPos").GetComponent<RectTransform>().anchoredPosition ;
		iniPos2 = GameObject.Find("iniPos2").GetComponent<RectTransform>().anchoredPosition ;
		contentsPanel = GameObject.Find ("rectPanel").gameObject;
		contentsPanel2 = GameObject.Find ("rectPanel2").gameObject;

		roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
		// Camera move 6 is requested only when cameraMovingNum is not already 5; cameraToIniPos is
		// set in either case.
		if (roomCenter.cameraMovingNum != 5) {
			roomCenter.CameraMove (6);
		}
		roomCenter.cameraToIniPos = true;
		// The original sizes are captured before any list is built, so later layouts grow from
		// them instead of from an already enlarged size.
		iniSizeDelta1 = contentsPanel.GetComponent<RectTransform> ().sizeDelta;
		iniSizeDelta2 = contentsPanel2.GetComponent<RectTransform> ().sizeDelta;

		// A stored 1 turns the mode on and tints the button cyan; any other value leaves
		// putDirectMode false.
		if (PlayerPrefs.GetInt ("putDirectMode") == 1) {
			putDirectMode = true;
			directButton.GetComponent<Image> ().color = new Color (0, 1, 1, 1);
			directButton.transform.Find ("Text").GetComponent<SimpleUIText> ().enabled = false;
			directButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (176);
		}
		// Here the flag only changes the button's look; the value itself stays in PlayerPrefs.
		if (PlayerPrefs.GetInt ("NoAutoBagClear") == 1) {
			autoClearButton.GetComponent<Image> ().color = new Color (0 , 1, 1, 1);
			autoClearButton.transform.Find ("Text").GetComponent<SimpleUIText> ().enabled = false;
			autoClearButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (178);
		}
		ShowBagList ();
		ShowList ();
	}

	/// <summary>
	/// Flips NoAutoBagClear between 1 and 0, showing info pop 103 when it becomes 1 and 104 when it
	/// becomes 0, with matching tint and label.
	/// </summary>
	void SetAutoClear()
	{
		if (PlayerPrefs.GetInt ("NoAutoBagClear") == 1) {
			roomCenter.ShowInfoPopWindow (104);
			PlayerPrefs.SetInt ("NoAutoBagClear", 0);
			autoClearButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			autoClearButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (177);
		} else {
			PlayerPrefs.SetInt ("NoAutoBagClear", 1);
			roomCenter.ShowInfoPopWindow (103);
			autoClearButton.GetComponent<Image> ().color = new Color (0, 1, 1, 1);
			autoClearButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (178);
		}
	}
	/// <summary>
	/// A linear scan that keeps the last match, or -1 if none; ShowList adds each prefix once, so
	/// at most one entry matches.
	/// </summary>
	int FindShowingListIndexByID(string s)
	{
		int i = -1;

		for (int j = 0; j < showingList.Count; j++) 
		{
			if (showingList [j] == s) {
				i = j;
			}
		}
		return i;
	}
	/// <summary>
	/// Turning the mode on also turns using mode off. The explanation pop 101 appears only the
	/// first time, while the putDirectly flag is still 0; after that only a sound plays.
	/// </summary>
	void PutDirectly()
	{
		if (putDirectMode) {
			putDirectMode = false;
			PlayerPrefs.SetInt ("putDirectMode", 0);
			directButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			directButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (175);
		} else {
			PlayerPrefs.SetInt ("putDirectMode", 1);
			putDirectMode = true;
			if (PlayerPrefs.GetInt ("putDirectly") == 0) {
				roomCenter.ShowInfoPopWindow (101);
				PlayerPrefs.SetInt ("putDirectly", 1);
			} else {
				dataSet.PlaySound ("pop_0");
			}
			directButton.GetComponent<Image> ().color = new Color (0, 1, 1, 1);
			directButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (176);
			useModeButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			usingMode = false;
		}
	}
	/// <summary>
	/// The PlayerPrefs key "usingMode" only records that explanation pop 117 has been shown; the
	/// usingMode field itself is not saved.
	/// </summary>
	void UseMode()
	{
		if (usingMode == false) {
			if (PlayerPrefs.GetInt ("usingMode") == 0) {
				roomCenter.ShowInfoPopWindow (117);
				PlayerPrefs.SetInt ("usingMode", 1);
			} else {
				dataSet.PlaySound ("pop_0");
			}
			usingMode = true;
			useModeButton.GetComponent<Image> ().color = new Color (0, 1, 1, 1);
			useModeButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (184);
			directButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			putDirectMode = false;
		} else {
			PlayerPrefs.SetInt ("usingMode", 1);
			usingMode = false;
			useModeButton.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
			useModeButton.transform.Find ("Text").GetComponent<Text> ().text = dataSet.GetUIText (183);
		}
	}
	/// <summary>
	/// Returns every bag entry to the item list, taking the last entry each time; with an empty bag
	/// it only shows pop 66.
	/// </summary>
	void ClearBag()
	{
		if (dataSet.fieldBag.Count > 0) {
			// The count is read once because fieldBag shrinks on every pass.
			int n =dataSet.fieldBag.Count;
			for (int i = 0; i < n; i++) {
				string id = dataSet.fieldBag [dataSet.fieldBag.Count-1];
				dataSet.fieldBag.Remove (id);
				dataSet.AddItem (id);
				// Both grids are rebuilt after every single item, not once at the end.
				ShowBagList ();
				ShowList ();
			}
		}
		else {roomCenter.ShowInfoPopWindow (66);}
	}
	/// <summary>
	/// Destroys the previous bag buttons and creates one per fieldBag entry, so it can be called
	/// any number of times.
	/// </summary>
	void ShowBagList()
	{
		for (int i = 0; i < bagButtonList.Count; i++) {Object.Destroy (bagButtonList [i]);}
		bagButtonList.Clear ();
		for (int i = 0; i < dataSet.fieldBag.Count; i++) 
		{
			string id = dataSet.fieldBag [i];
			GameObject button1 = Object.Instantiate (Resources.Load ("UIPanel/Buttons/itemListButton")as GameObject, transform.position, Quaternion.identity)as GameObject;
			button1.GetComponent<ButtonBasic> ().targetObj = this.gameObject;
			button1.GetComponent<ButtonBasic> ().functionName = "ShowBagItemInfo";
			button1.GetComponent<ButtonBasic> ().stringMessage = id;
			button1.GetComponent<ButtonBasic> ().multiValues = true;
			button1.transform.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("Item/itemSprite_" + id, typeof(Sprite))as Sprite;
			button1.GetComponent<ItemListButton> ().bagMode = true;
			button1.GetComponent<ItemListButton> ().baggingMode = true;
			button1.GetComponent<ItemListButton> ().id = dataSet.fieldBag [i];
			bagButtonList.Add (button1);
			button1.transform.SetParent (contentsPanel2.transform);

			// Buttons sit 80 apart, and with more than two they shift left by 40 per extra entry;
			// with 4 entries x = 80i - 80, giving -80, 0, 80, 160 from iniPos2.
			if (dataSet.fieldBag.Count > 2) {
				button1.GetComponent<RectTransform> ().anchoredPosition = iniPos2 + new Vector2 (80 * i - 40*(dataSet.fieldBag.Count-2), 0);
			} else {
				button1.GetComponent<RectTransform> ().anchoredPosition = iniPos2 + new Vector2 (80 * i, 0);
			}
			button1.name = "bagButton_" + i;
			button1.transform.localScale = button1.transform.localScale * roomCenter.multiRatio * 0.9f;
		}

		// The panel widens by 80 per entry beyond two, which matches the spread above.
		if (bagButtonList.Count > 2) {contentsPanel2.GetComponent<RectTransform> ().sizeDelta = iniSizeDelta2 + new Vector2 (80 * (bagButtonList.Count-2), 0);}
		if (bagButtonList.Count > 0) {
			GameObject.Find ("bagInfoText3").GetComponent<Text>().enabled = false;
		} else {GameObject.Find ("bagInfoText3").GetComponent<Text>().enabled = true;}
	}
	/// <summary>
	/// Normally opens an info window for the tapped bag item; in put-direct mode the item goes
	/// straight back to the item list instead.
	/// </summary>
	void ShowBagItemInfo(string id)//バッグ内アイテムの性能表示
	{
		if (!putDirectMode) {
			string s = id.Split ('_') [0];
			// The fields come back in the order requested: [0] power, [1] localized name, [2]
			// localized explanation, looked up by the id's prefix before '_'.
			List<string> itemInfo = dataSet.readXML (dataSet.itemListXML, "id," + s + ",power,name_" + dataSet.language + ",explain_" + dataSet.language);
			GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ().CreateWindow ("itemBagInfoPanel");
			GameObject.Find ("itemTargetNameText").GetComponent<Text> ().text = itemInfo [1];
			GameObject.Find ("itemTargetExplainText").GetComponent<Text> ().text = itemInfo [2].Replace ("#power", itemInfo [0]);
			GameObject.Find ("resultImage").GetComponent<Image> ().sprite = Resources.Load ("Item/itemSprite_" + id, typeof(Sprite))as Sprite;
			GameObject.Find ("button_itemResultConfirm").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
			// The full id, not just its prefix, is handed to the confirm button.
			GameObject.Find ("button_itemResultConfirm").GetComponent<ButtonBasic> ().stringMessage = id;
			GameObject.Find ("button_itemResultConfirm").GetComponent<ButtonBasic> ().multiValues = true;
			GameObject.Find ("button_closeInfoPop").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
		} else {
			dataSet.PlaySound ("getSomething_2");
			dataSet.fieldBag.Remove (id);
			dataSet.AddItem (id);
			ShowBagList ();
			ShowList ();
		}
	}

	void ToBagDirectly()
	{
		dataSet.PlaySound ("getSomething_2");
	}

	/// <summary>
	/// Does the same return as put-direct mode, then closes the info window.
	/// </summary>
	void ExeptFromBag(string id) //バッグから削除
	{
		dataSet.fieldBag.Remove (id);
		dataSet.AddItem (id);
		ShowBagList ();
		ShowList ();
		CloseWindow ();
	}
	void CloseWindow()
	{
		// cameraToIniPos is held false only while RoomCenter.CloseWindow runs, then set back to
		// true, the value Start set.
		roomCenter.cameraToIniPos = false;
		roomCenter.CloseWindow ();
		roomCenter.cameraToIniPos = true;
	}
	void CloseBagPanel()
	{
		// When cameraMovingNum is 5, the same guard is applied and doorPanel is told to redraw its
		// own bag list.
		if (roomCenter.cameraMovingNum == 5) {
			roomCenter.cameraToIniPos = false;
		}
		roomCenter.CloseWindow();

		if (roomCenter.cameraMovingNum == 5) {
			GameObject.Find ("doorPanel").SendMessage ("ShowBagList");
			roomCenter.cameraToIniPos = true;
		}
	}
	void ShowList()
	{
		GameObject.Find ("bagInfoText").GetComponent<Text> ().text = dataSet.GetUIText (71).Replace ("^count", dataSet.maxBagCount.ToString ());
		GameObject.Find ("bagInfoText2").GetComponent<Text> ().text = dataSet.GetUIText (96).Replace ("^count", dataSet.maxBagCount.ToString ()).Replace ("^nowcount", dataSet.fieldBag.Count.ToString ());
		for (int k = 0; k < buttons.Count; k++) {Object.Destroy (buttons [k]);}
		buttons.Clear ();
		showingList.Clear ();
		showingCount.Clear ();
		// Groups itemList by prefix; for example ["a_1","a_2","b_1"] gives showingList ["a","b"]
		// and showingCount [2,1].
		for (int j = 0; j < dataSet.itemList.Count; j++) { 
			bool sameItem = false;
			string s = dataSet.itemList [j].Split ('_') [0];
			for (int k =0;k <showingList.Count;k++)
			{
				if (showingList [k] == s) { 
					sameItem = true;
				}
			}
			if (sameItem == false) {
				showingList.Add (s);
				showingCount.Add (1);
			}
			else {
				showingCount[FindShowingListIndexByID(s)]++;
			}

		}
		int section = 0;
		float y = 0;
		float t = 0;
		// Count/3 uses integer division, so this branch runs from 9 entries upward. With 10
		// entries the height becomes 100 + 90*3 = 370, y = ceil(10/3.0) - 2 = 2 and t = 25.
		if (showingList.Count/3 > 2) {
			contentsPanel.GetComponent<RectTransform> ().sizeDelta= new Vector2 (iniSizeDelta1.x, 100 + 90.0f * Mathf.Ceil(showingList.Count/3));
			y = Mathf.Ceil (showingList.Count / 3.0f) - 2.0f;
			t = 25;
		}
		for (int j = 0; j < showingList.Count; j++) 
		{ 
			string s = showingList [j].Split ('_') [0];
			// Prefixes containing "m#" get no button and do not advance section, so the grid stays
			// packed, though they still count toward the sizing above.
			if (s.Contains("m#")==false) {
				GameObject button1 = Object.Instantiate (Resources.Load ("UIPanel/Buttons/itemListButton")as GameObject, iniPos, Quaternion.identity)as GameObject;
				button1.transform.SetParent (contentsPanel.transform);
				float row = Mathf.Floor (section / 3.0f);
				// Three columns 90 apart; row = floor(section/3). In the 10-entry case the first
				// row sits at 45*2 - 25 = 65 above iniPos.
				button1.GetComponent<RectTransform> ().anchoredPosition = iniPos + new Vector2 (90.0f * (section % 3), (-90.0f * row + 45.0f * y - t));
				button1.transform.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("Item/itemSprite_" + s.ToString (), typeof(Sprite))as Sprite;
				button1.GetComponent<ItemListButton> ().id = s.ToString ();
				button1.GetComponent<ItemListButton> ().kinds = "item";
				button1.name = "itemListButton_" + section;
				button1.GetComponent<ItemListButton> ().bagMode = true;
				// myButtonNum is the index into showingList, while the name uses section, the
				// visible position; the two differ once an "m#" prefix is skipped.
				button1.GetComponent<ItemListButton> ().myButtonNum = j;
				button1.transform.Find ("CountText").GetComponent<Text> ().color = new Color (1, 1, 1, 1);
				button1.transform.Find ("CountText").GetComponent<Text> ().text = showingCount [j].ToString ();
				button1.transform.localScale = button1.transform.localScale * roomCenter.multiRatio * 0.9f;
				button1.GetComponent<ItemListButton> ().roomItemPanel = this.gameObject;
				buttons.Add (button1);
				section += 1;
			}
		}

		// A saved position wins and is cleared after one use; otherwise an enlarged panel is
		// shifted down by its own height.
		if (pastPos != new Vector2 (0, 0)) {
			contentsPanel.GetComponent<RectTransform> ().anchoredPosition = pastPos;
			pastPos = new Vector2 (0, 0);
		}
		else{
		if (t > 0) {
			contentsPanel.GetComponent<RectTransform> ().anchoredPosition -= new Vector2 (0, 100 + 90.0f * Mathf.Ceil(showingList.Count/3));}
		}

		// The empty-list text shows only when no button was created.
		if (section > 0) {GameObject.Find ("bagInfoText4").GetComponent<Text> ().enabled = false;} else {GameObject.Find ("bagInfoText4").GetComponent<Text> ().enabled = true;}
	}
	/// <summary>
	/// Saves the scroll position so the next ShowList puts the panel back there.
	/// </summary>
	void SetPastPos()
	{
		pastPos = contentsPanel.GetComponent<RectTransform> ().anchoredPosition;
	}
}
