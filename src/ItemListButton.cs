/*
 * Handles clicks on an item or magic-plan entry in a list. It loads that entry's row by id from
 * the shared DataSet XML lists, then acts according to the panel state. In direct-put mode the
 * item moves from storage into the field bag, and in using mode UseItem applies its effect.
 * Otherwise the item maker shows the entry's picture, text and ingredient counts, or, for bag
 * entries, an info window is created and its buttons are pointed back at this object. Start must
 * run first, because it caches DataSet and, depending on bagMode, either the item maker panel or
 * RoomCenter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemListButton : MonoBehaviour {
	/// <summary>
	/// Starts empty. The using-mode path in ShowInfo reads the XML only while this is empty, so the
	/// first use caches cost, type, power and name for later uses.
	/// </summary>
	string type = string.Empty;
	public string id,kinds;
	ItemMakePanel itemMakePanel;
	DataSet dataSet;
	public int cost;
	float power;
	/// <summary>
	/// Each entry has the form "itemId+count", taken from the needItem column. Only the first four
	/// entries are shown by the maker.
	/// </summary>
	string[] needItemList;
	/// <summary>
	/// Set true on each maker selection and cleared if any ingredient count falls short of its
	/// need.
	/// </summary>
	public bool makingPosibility;
	public string itemName,itemExplain;
	/// <summary>
	/// bagMode decides in Start which panel is looked up. baggingMode, when true, makes UseItem
	/// skip every effect.
	/// </summary>
	public bool bagMode,baggingMode;

	public int myButtonNum;
	RoomCenter roomCenter;
	public GameObject roomItemPanel;
	/// <summary>
	/// Recomputed on each ShowInfo from the MyBagPanel on roomItemPanel. When true, UseItem leaves
	/// the window open and does not touch the camera flag.
	/// </summary>
	bool usingMode;
	GameObject myBagPanel;

	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		if (!bagMode) {
			itemMakePanel = GameObject.Find ("itemMakePanel").GetComponent<ItemMakePanel> ();
		} else {
			roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
		}
	}

	/// <summary>
	/// Both flags are read from the same MyBagPanel and checked in order, so direct put takes
	/// precedence over using mode when both are set.
	/// </summary>
	void ShowInfo () {
		bool putDirectOption = false;
		usingMode = false;
		if (roomItemPanel != null) {
			if (roomItemPanel.GetComponent<MyBagPanel> ().putDirectMode) {
				putDirectOption = true;
			}
			if (roomItemPanel.GetComponent<MyBagPanel> ().usingMode) {
				usingMode = true;
			}
		}
		if (putDirectOption) {
			// The bag accepts an item only while its count is below maxBagCount. For example, with
			// a maximum of 5 and 5 entries, popup 31 is shown and nothing moves.
			if (dataSet.fieldBag.Count < dataSet.maxBagCount) {
				roomItemPanel.SendMessage ("SetPastPos");
				dataSet.PlaySound ("getSomething_2");
				dataSet.RemoveItem (id, 1);
				dataSet.fieldBag.Add (id);
				roomItemPanel.SendMessage ("ShowList");
				roomItemPanel.SendMessage ("ShowBagList");
			} else {
				roomCenter.ShowInfoPopWindow (31);
			}
		} else {
			if (usingMode) {
				var tempNameList = new System.Collections.Generic.List<string> ();
				if (myBagPanel == null) {
					myBagPanel = GameObject.Find("myBagPanel");
				}
				if (type.Length == 0) {
					// Results are indexed in the requested column order after the id pair: 0 cost,
					// 1 type, 2 needItem, 3 power, 4 name, 5 explain, 6 area.
					tempNameList = dataSet.readXML(dataSet.itemListXML,"id,"+id+",cost,type,needItem,power,name_"+dataSet.language+",explain_"+dataSet.language+",area");
					needItemList = tempNameList[2].Split (',');
					cost = int.Parse (tempNameList [0]);
					type = tempNameList [1];
					power = float.Parse (tempNameList [3]);
					itemName = tempNameList [4];
				}
				UseItem ();
			} else {
				if (!bagMode) {
					//show info on item maker
					makingPosibility = true;
					// The previous selection's back image is reset to white before this button
					// takes over nowItemButton and is tinted cyan, so only one entry stays
					// highlighted.
					if (itemMakePanel.nowItemButton) {
						itemMakePanel.nowItemButton.transform.Find ("back").GetComponent<Image> ().color = new Color (1, 1, 1, 1);
					}
					itemMakePanel.nowItemButton = this.gameObject;
					transform.Find ("back").GetComponent<Image> ().color = new Color (0.5f, 1, 1, 1);
					if (kinds == "item") {
						var tempNameList = dataSet.readXML (dataSet.itemListXML, "id," + id + ",cost,type,needItem,power,name_" + dataSet.language + ",explain_" + dataSet.language + ",area");
						needItemList = tempNameList [2].Split (',');
						cost = int.Parse (tempNameList [0]);
						type = tempNameList [1];
						power = float.Parse (tempNameList [3]);
						itemName = tempNameList [4];
						itemExplain = tempNameList [5];
						// An area of "-" means no area note. Otherwise UI text 138 is appended,
						// with ^area replaced by what readCharacterName returns for the area.
						if (tempNameList [6] != "-") {
							itemExplain = tempNameList [5] + "  " + dataSet.GetUIText (138).Replace ("^area", dataSet.readCharacterName (tempNameList [6]));
						} else {
							itemExplain = tempNameList [5];
						}
						// Ids containing "pat" take their picture from Illust, and all others from
						// the Item sprites.
						if (id.Contains ("pat")) {
							itemMakePanel.targetImage.sprite = (Sprite)Resources.Load ("Illust/" + id, typeof(Sprite));
						} else {
							itemMakePanel.targetImage.sprite = (Sprite)Resources.Load ("Item/itemSprite_" + id, typeof(Sprite));
						}
						itemMakePanel.nameText.text = itemName;
						// #power is replaced with the raw power text from the XML, not with the
						// parsed float.
						itemMakePanel.explainText.text = itemExplain.Replace ("#power", tempNameList [3]);
					} else if (kinds == "magicPlan") {
						// Here the columns are needCost, type, needItem, power, needMp, pos, name,
						// so the name is index 6. The explanation comes from MakeMagicPlanExplain
						// instead of the XML.
						var tempNameList = dataSet.readXML (dataSet.magicPlanListXML, "id," + id + ",needCost,type,needItem,power,needMp,pos,name_" + dataSet.language);
						needItemList = tempNameList [2].Split (',');
						cost = int.Parse (tempNameList [0]);
						type = tempNameList [1];
						power = float.Parse (tempNameList [3]);
						itemName = tempNameList [6];
						itemExplain = dataSet.MakeMagicPlanExplain (id);
						itemMakePanel.targetImage.sprite = (Sprite)Resources.Load ("Magic/magicCircle_" + id, typeof(Sprite));
						itemMakePanel.nameText.text = itemName;
						itemMakePanel.explainText.text = itemExplain;
					}
					// The list is rebuilt to exactly four entries, with empty strings for unused
					// slots, so its indexes line up with igrImages and needCounts.
					itemMakePanel.igrList.Clear ();
					for (int i = 0; i < 4; i++) {
						if (i < needItemList.Length) {
							string[] tempNeedStr = needItemList [i].Split ('+');
							itemMakePanel.igrImages [i].sprite = (Sprite)Resources.Load ("Item/itemSprite_" + tempNeedStr [0], typeof(Sprite));
							itemMakePanel.igrList.Add (tempNeedStr [0]);
							// Stored and bagged copies are added together. For example, 2 stored
							// and 1 bagged against "x+4" shows 3/4 in red and clears
							// makingPosibility.
							int itemCount = dataSet.CountItem (tempNeedStr [0]) + dataSet.CountBagItem (tempNeedStr [0]);
							itemMakePanel.needCounts [i].text = itemCount + "/" + tempNeedStr [1];
							if (itemCount < int.Parse (tempNeedStr [1])) {
								makingPosibility = false;
								itemMakePanel.needCounts [i].color = new Color (1, 0.6f, 0.5f, 1);
							} else {
								itemMakePanel.needCounts [i].color = new Color (0.5f, 1, 0f, 1);
							}
						} else {
							//if no needItem
							itemMakePanel.igrImages [i].sprite = (Sprite)Resources.Load ("Item/itemSprite_none", typeof(Sprite));
							itemMakePanel.igrList.Add (string.Empty);
							itemMakePanel.needCounts [i].text = string.Empty;
						}
					}
				} else {
					//bagItemList chosen
					GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ().CreateWindow ("itemInfoPanel");
					// Same query as the maker path; the window must already exist, since the named
					// objects below are looked up inside it.
					var tempNameList = dataSet.readXML (dataSet.itemListXML, "id," + id + ",cost,type,needItem,power,name_" + dataSet.language + ",explain_" + dataSet.language + ",area");
					needItemList = tempNameList [2].Split (',');
					cost = int.Parse (tempNameList [0]);
					type = tempNameList [1];
					power = float.Parse (tempNameList [3]);
					itemName = tempNameList [4];
					if (tempNameList [6] != "-") {
						itemExplain = tempNameList [5] + "  " + dataSet.GetUIText (138).Replace ("^area", dataSet.readCharacterName (tempNameList [6]));
					} else {
						itemExplain = tempNameList [5];
					}
					GameObject.Find ("itemTargetNameText").GetComponent<Text> ().text = itemName;
					GameObject.Find ("resultImage").GetComponent<Image> ().sprite = (Sprite)Resources.Load ("Item/itemSprite_" + id, typeof(Sprite));
					// All three window buttons get this object as targetObj.
					GameObject.Find ("button_itemResultConfirm").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
					GameObject.Find ("button_toBag").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
					GameObject.Find ("button_closeInfoPop").GetComponent<ButtonBasic> ().targetObj = this.gameObject;
					// Types containing "pocket" get UI text 132 appended and lose the confirm and
					// to-bag buttons.
					if (type.Contains ("pocket")) {
						GameObject.Find ("itemTargetExplainText").GetComponent<Text> ().text = itemExplain.Replace ("#power", tempNameList [3]) + "\n" + dataSet.GetUIText (132);
						Destroy (GameObject.Find ("button_itemResultConfirm").gameObject);
						Destroy (GameObject.Find ("button_toBag").gameObject);
					} else {
						GameObject.Find ("itemTargetExplainText").GetComponent<Text> ().text = itemExplain.Replace ("#power", tempNameList [3]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Follows the same capacity rule as direct put; the window is closed only when the move
	/// succeeds.
	/// </summary>
	void ToBag () {
		if (dataSet.fieldBag.Count < dataSet.maxBagCount) {
			dataSet.RemoveItem (id, 1);
			dataSet.fieldBag.Add (id);
			roomItemPanel.SendMessage ("ShowList");
			roomItemPanel.SendMessage ("ShowBagList");
			CloseWindow ();
		} else {
			roomCenter.ShowInfoPopWindow (31);
		}
	}

	/// <summary>
	/// cameraToIniPos is false during RoomCenter.CloseWindow and set back to true right after.
	/// </summary>
	void CloseWindow () {
		roomCenter.cameraToIniPos = false;
		roomCenter.CloseWindow ();
		roomCenter.cameraToIniPos = true;
	}

	/// <summary>
	/// The first matching substring of type picks the effect, so a type containing both portion_hp
	/// and portion_mp goes to the hp branch, which also restores MP.
	/// </summary>
	void UseItem () {
		if (!baggingMode) {
			if (myBagPanel == null) {
				myBagPanel = GameObject.Find("myBagPanel");
			}
			myBagPanel.SendMessage("SetPastPos");
			// Outside using mode the current window is closed with the camera flag off; the flag
			// is restored at the end.
			if(!usingMode){
				roomCenter.cameraToIniPos = false;
				roomCenter.CloseWindow ();
			}
			if (type.Contains ("portion_hp")) {
				// A combined HP and MP potion is used even at full HP. A pure HP potion at full HP
				// shows popup 19 and is not consumed.
				if (dataSet.nowHp >= dataSet.maxHP && !type.Contains ("portion_mp")) {
					roomCenter.ShowInfoPopWindow (19);
				} else {
					// Healing is clamped. For example, nowHp 80 plus power 50 with maxHP 100 gives
					// 100.
					dataSet.nowHp += power;
					if (dataSet.nowHp > dataSet.maxHP) {
						dataSet.nowHp = dataSet.maxHP;
					}
					dataSet.RemoveItem (id, 1);
					if (type.Contains ("portion_mp")) {
						dataSet.nowMp += power;
						if (dataSet.nowMp > dataSet.maxMP) {
							dataSet.nowMp = dataSet.maxMP;
						}
						roomCenter.ShowInfoPopWindow(73);
					} else {
						roomCenter.ShowInfoPopWindow(21);
					}
					roomCenter.SetHPMPBar ();
					// The replacement depends on infoPopText already holding the popup text shown
					// just above.
					GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#power", power.ToString ());
					GameObject.Find ("myBagPanel").SendMessage ("ShowList");
				}
			} else if (type.Contains ("portion_mp")) {
				// At full MP, popup 20 is shown and the item is kept.
				if (dataSet.nowMp >= dataSet.maxMP) {
					roomCenter.ShowInfoPopWindow (20);
				} else {
					dataSet.nowMp += power;
					if (dataSet.nowMp > dataSet.maxMP) {
						dataSet.nowMp = dataSet.maxMP;
					}
					roomCenter.SetHPMPBar ();
					dataSet.RemoveItem (id, 1);
					roomCenter.ShowInfoPopWindow (22);
					GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#power", power.ToString ());
					GameObject.Find ("myBagPanel").SendMessage ("ShowList");
				}
			} else if (type.Contains ("bagPocket")) {
				// Raises bag capacity by one per item used.
				dataSet.maxBagCount++;
				dataSet.RemoveItem (id, 1);
				roomCenter.ShowInfoPopWindow (48);
				GameObject.Find ("myBagPanel").SendMessage ("ShowList");
			} else if (type.Contains ("allStatUp")) {
				roomCenter.ShowInfoPopWindow (88);
				GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#power", power.ToString ());
				// allStatUp power is a percentage. The message uses the raw value, and the stats use
				// it as a fraction. For example, 10 with maxHP 250 adds floor(25) = 25.
				float rate = power * 0.01f;
				dataSet.maxHP += Mathf.Floor(dataSet.maxHP * rate);
				dataSet.maxMP += Mathf.Floor(dataSet.maxMP * rate);
				dataSet.spellPoint += Mathf.Floor(dataSet.spellPoint * rate);
				dataSet.attackPoint += Mathf.Floor(dataSet.attackPoint * rate);
				dataSet.def += Mathf.Floor(dataSet.def * rate);
				dataSet.agility += Mathf.Floor(dataSet.agility * rate);
				dataSet.switchList [153] = true;
				dataSet.PlaySound ("warp_1");
				Instantiate (Resources.Load ("Magic/warpMagicEffect") as GameObject, GameObject.Find ("player").transform.position,Quaternion.identity);
				roomCenter.SetPowerEffect_pearl ();
				dataSet.RemoveItem (id, 1);
				roomCenter.SetHPMPBar ();
				GameObject.Find ("myBagPanel").SendMessage ("ShowList");
			} else if (type.Contains ("statUp")) {
				// The part after '-' names the stat. For example, "statUp-def" adds power to def
				// and shows popup 47. hp and mp raise both the maximum and the current value. Any
				// other suffix changes no stat, but the item is still removed.
				string tempStr = type.Split ('-') [1];
				switch (tempStr) {
				case "mp":
					dataSet.maxMP += power;
					dataSet.nowMp += power;
					roomCenter.ShowInfoPopWindow (54);
					break;
				case "hp":
					dataSet.maxHP += power;
					dataSet.nowHp += power;
					roomCenter.ShowInfoPopWindow (53);
					break;
				case "spellPoint":
					dataSet.spellPoint += power;
					roomCenter.ShowInfoPopWindow (55);
					break;
				case "def":
					dataSet.def += power;
					roomCenter.ShowInfoPopWindow (47);
					break;
				case "agility":
					dataSet.agility += power;
					roomCenter.ShowInfoPopWindow (74);
					break;
				case "power":
					dataSet.attackPoint += power;
					roomCenter.ShowInfoPopWindow (56);
					break;
				}
				GameObject.Find ("infoPopText").GetComponent<Text> ().text = GameObject.Find ("infoPopText").GetComponent<Text> ().text.Replace ("#power", power.ToString ());
				dataSet.RemoveItem (id, 1);
				roomCenter.SetHPMPBar ();
				GameObject.Find ("myBagPanel").SendMessage ("ShowList");
			} else if (type.Contains ("equip")) {
				// The slot index is the number after the first '-' in the id, so "x-2" uses
				// equipList[2]. An item already held there, unless it is "none", goes back into
				// storage first.
				string[] tempStr = id.Split ('-');
				if (dataSet.equipList [int.Parse (tempStr [1])] != "none") {
					dataSet.AddItem (dataSet.equipList [int.Parse (tempStr [1])]);
				}
				dataSet.equipList [int.Parse (tempStr [1])] = id;
				dataSet.RemoveItem (id, 1);
				GameObject.Find ("myBagPanel").SendMessage ("ShowList");
				roomCenter.ShowInfoPopWindow (69);
			} else {
				// Unrecognised types only show popup 28 and consume nothing.
				roomCenter.ShowInfoPopWindow (28);
			}
		}
		if (!usingMode) {
			roomCenter.cameraToIniPos = true;
		}

	}
}
