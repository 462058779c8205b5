/*
 * Shows the details of the item picked in the bag window and carries out its use. Start reads
 * BagWindow.nowItemID, fills in name, description and image from the magic plan or item XML, and
 * puts "type/power" on the use button. CloseItemInfoWindow receives that string, "toHome" or
 * "none". The type is tested against keywords in turn, so several blocks can act on one item. Most
 * matching blocks apply an effect, take one copy from the bag and show a popup, and BattleCheck
 * then either passes the battle turn or rebuilds the bag list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemInfoWindow : MonoBehaviour {
	
	DataSet dataSet;
	PlayCenter playCenter;
	
	string id;
	
	BagWindow bag;
	
	/// <summary>
	/// Set by BagWindow.ShowInfo when opened from battle; decides which item effects are refused
	/// and whether use ends the turn.
	/// </summary>
	public bool battle;
	
	// Use this for initialization
	void Start () {
		
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		bag = GameObject.Find("bagWindow").GetComponent<BagWindow>();
		id = bag.nowItemID;
		
		transform.Find("itemInfoWindow_sub/button_close").GetComponent<ButtonBasic>().targetObj = gameObject;
		
		List<string> temp = new List<string>();
		// Magic plans (id containing m#) are read from the magic plan XML without an area field;
		// other items also request their area.
		if (id.Contains("m#")){
			temp = dataSet.readXML( dataSet.magicPlanListXML , "id,"+id+",type,power,name_"+dataSet.language+",explain_"+dataSet.language);
			transform.Find("itemInfoWindow_sub/itemImage").GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_"+id.Split('_')[0], typeof(Sprite)) as Sprite;
		}else{
			temp = dataSet.readXML( dataSet.itemListXML , "id,"+id+",type,power,name_"+dataSet.language+",explain_"+dataSet.language+",area");
			if(id.Contains("magicBook")){
				transform.Find("itemInfoWindow_sub/itemImage").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_"+id, typeof(Sprite)) as Sprite;
			}else{
				transform.Find("itemInfoWindow_sub/itemImage").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_"+id.Split('_')[0], typeof(Sprite)) as Sprite;
			}
		}
		// The result is read as type, power, name, description and, for items, area, at indices 0
		// to 4.
		string stEx = temp[3];
		
		// An area of "-" adds nothing; any other area appends text 138 with the area's name.
		if (temp.Count > 4) {
			if (temp[4] != "-") {
				
				stEx += "  " + dataSet.GetUIText(138).Replace("^area", dataSet.readCharacterName(temp[4]) );
				
			}
		}
		
		transform.Find("itemInfoWindow_sub/button_use").GetComponent<ButtonBasic>().targetObj = gameObject;
		transform.Find("itemInfoWindow_sub/button_toHome").GetComponent<ButtonBasic>().targetObj = gameObject;
		
		// The use button carries "type/power", which CloseItemInfoWindow splits on '/'.
		transform.Find("itemInfoWindow_sub/button_use").GetComponent<ButtonBasic>().stringMessage = temp[0]+"/"+temp[1];
		transform.Find("itemInfoWindow_sub/nameText").GetComponent<Text>().text = temp[2];
		transform.Find("itemInfoWindow_sub/infoText").GetComponent<Text>().text = stEx.Replace("#power",temp[1]);
		
		if(playCenter.battleMode == true){Destroy(transform.Find(gameObject.name+"_sub/button_toHome").gameObject);}
	}
	

	/// <summary>
	/// Named in the question panel created for "toHome". Magic books go to bookList and other items
	/// go to storage, then one copy leaves the bag and the bag list is rebuilt.
	/// </summary>
	void ToHome () {
		if (bag.nowItemID.Contains("magicBook")) {
			dataSet.bookList.Add(bag.nowItemID);			
		} else {
			dataSet.AddItem(bag.nowItemID);
		}
		dataSet.RemoveBagItem ( bag.nowItemID , 1);

		playCenter.ShowInfoPopWindow(24);
		playCenter.CloseWindow();
		transform.Find("itemInfoWindow_sub").GetComponent<Animator>().Play("getItemWindow_close");
		bag.SetItemList();
	}


	
	void CloseItemInfoWindow ( string s ) {

		if (s == "toHome") {

			playCenter.CreateQuestionPanel(gameObject, "ToHome" , 68);

		} else if (s == "none") {

			transform.Find("itemInfoWindow_sub").GetComponent<Animator>().Play("getItemWindow_close");

		} else {
			// aff records whether any keyword matched; if none did, popup 28 is shown at the end.
			bool aff = false;
			
			string[] ss = s.Split('/');
			
			// used1 marks that the HP block consumed the item, and used2 that a copy was already
			// removed. Together they make sure an item whose type has both portion_hp and
			// portion_mp is taken from the bag once.
			bool used1 = false;
			bool used2 = false;
			if ( ss[0].Contains("portion_hp") == true ) {
				aff = true;
				// Full HP refuses the item only when it gives no MP as well. Otherwise HP is
				// raised and capped at the maximum; for example, 90 of 100 plus 30 gives 100.
				if (dataSet.nowHp >= dataSet.maxHP && ss[0].Contains("portion_mp") == false ) {
					playCenter.ShowInfoPopWindow(19);
				} else {
					dataSet.nowHp += float.Parse(ss[1]);
					if (dataSet.nowHp > dataSet.maxHP) {
						dataSet.nowHp = dataSet.maxHP;
					}
					GameObject.Find("player").SendMessage("SetMPHPBar");
					if (ss[0].Contains("portion_mp")) { playCenter.ShowInfoPopWindow_r(73,"#power",ss[1]); }
					else { playCenter.ShowInfoPopWindow_r(21,"#power",ss[1]); }
					
					if (used2 == false) {
						dataSet.RemoveBagItem ( bag.nowItemID , 1);
						used2 = true;
					}
					used1 = true;

					BattleCheck();
				}
			}
			
			if ( ss[0].Contains("portion_mp") == true ) {
				aff = true;
				if (dataSet.nowMp >= dataSet.maxMP && ss[0].Contains("portion_hp") == false ) {
					playCenter.ShowInfoPopWindow(20);
				} else {
					dataSet.nowMp += float.Parse(ss[1]);
					if (dataSet.nowMp > dataSet.maxMP) {
						dataSet.nowMp = dataSet.maxMP;
					}
					GameObject.Find("player").SendMessage("SetMPHPBar");
					// If the HP block already consumed the item, this block only restores MP and
					// skips its popup, window close and removal.
					if (used1 == false) {
						dataSet.fieldBag.Remove(s);
						if( battle == false ) { playCenter.CloseBattleWindow(); }
						playCenter.ShowInfoPopWindow_r(22,"#power",ss[1]);
						
						if (used2 == false) {
							dataSet.RemoveBagItem ( bag.nowItemID , 1);
							used2 = true;
						}

						BattleCheck();
					}
					
				}
			}
			
			if ( ss[0].Contains("agilityDown") == true ) {
				
				aff = true;
				// The duration is the integer after '+' in the type; for example, agilityDown+5
				// gives 5.
				int timeV = int.Parse(ss[0].Split('+')[1]);
				
				if( battle == false ) {
					playCenter.ShowInfoPopWindow(28);
				} else {
					dataSet.PlaySound("defUp");
					dataSet.fieldBag.Remove(s);
					playCenter.ShowInfoPopWindow(29);
					// The current enemy's agility is multiplied by 0.4 (10 becomes 4), and its
					// slow-down timer restarts from zero.
					playCenter.nowEventPoint.GetComponent<FieldEvent>().agility = playCenter.nowEventPoint.GetComponent<FieldEvent>().agility * 0.4f;
					playCenter.nowEventPoint.GetComponent<FieldEvent>().agilityDownTime = timeV;
					playCenter.nowEventPoint.GetComponent<FieldEvent>().agilityDownCheckTime = 0;
					
					dataSet.RemoveBagItem ( bag.nowItemID , 1);

					BattleCheck();
				}
			}
			
			if ( ss[0].Contains("tent") == true ) {
				aff = true;

				if ( battle == false ) {
					// The player's facing is saved in warpAngle before the tent is set up.
					dataSet.warpAngle = GameObject.Find("player").transform.rotation.eulerAngles.y;
					
					playCenter.CloseBag();
					
					dataSet.RemoveBagItem ( bag.nowItemID , 1);
					
					playCenter.tenting = true;
					playCenter.SetTent();
					if (ss[0].Contains("tent-m") == true) { dataSet.tentMode_m = true; } else { dataSet.tentMode_m = false; }
				} else {
					playCenter.ShowInfoPopWindow(28);
				}
			}
			
			if ( ss[0].Contains("allStatUp") == true ) {
				aff = true;
				
				if ( battle == false ) {
					
					// Power is a percentage: each stat gains the floor of stat times power / 100.
					// For example, maxHP 95 at power 10 gains 9.
					float tempF = float.Parse(ss[1]);
					playCenter.ShowInfoPopWindow(88);
					GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#power",tempF.ToString());
					
					tempF *= 0.01f;
					dataSet.maxHP += Mathf.Floor(dataSet.maxHP * tempF);
					dataSet.maxMP += Mathf.Floor(dataSet.maxMP * tempF);
					dataSet.spellPoint += Mathf.Floor(dataSet.spellPoint * tempF);
					dataSet.attackPoint += Mathf.Floor(dataSet.attackPoint * tempF);
					dataSet.def += Mathf.Floor(dataSet.def * tempF);
					dataSet.agility += Mathf.Floor(dataSet.agility * tempF);
					
					dataSet.RemoveBagItem ( bag.nowItemID , 1);
					dataSet.switchList[153] = true;
					if ( battle == false ) { playCenter.CloseBattleWindow(); }
					
					GameObject.Find("player").SendMessage("SetMPHPBar");
					dataSet.PlaySound("warp_1");
					Instantiate(Resources.Load("Magic/warpMagicEffect") as GameObject, GameObject.Find("player").transform.position , Quaternion.identity);
					playCenter.SetPowerEffect_pearl();
					playCenter.CloseBag();
					
				} else {
					playCenter.ShowInfoPopWindow(28);
				}
			}
			
			if ( ss[0].Contains("statUp") == true ) {
				
				// The stat name is the part after the first '-'; for example, statUp-hp selects
				// hp. For hp and mp, the flat power raises both the maximum and the current value.
				string statV = ss[0].Split('-')[1];
				float tempF = float.Parse(ss[1]);
				
				aff = true;
				if ( battle == false ) {
					
					switch (statV) {
					case "mp":
						dataSet.maxMP += tempF;
						dataSet.nowMp += tempF;
						playCenter.ShowInfoPopWindow(54);
						break;
					case "hp":
						dataSet.maxHP += tempF;
						dataSet.nowHp += tempF;
						playCenter.ShowInfoPopWindow(53);
						break;
					case "spellPoint":
						dataSet.spellPoint += tempF;
						playCenter.ShowInfoPopWindow(55);
						break;
					case "power":
						dataSet.attackPoint += tempF;
						playCenter.ShowInfoPopWindow(56);
						break;
					case "def":
						dataSet.def += tempF;
						playCenter.ShowInfoPopWindow(47);
						break;
					case "agility":
						dataSet.agility += tempF;
						playCenter.ShowInfoPopWindow(74);
						break;
					}
					
					GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#power",tempF.ToString());
					
					dataSet.RemoveBagItem ( bag.nowItemID , 1 );
					if ( battle == false ) { playCenter.CloseBattleWindow(); }
					
					GameObject.Find("player").SendMessage("SetMPHPBar");
					BattleCheck();
				} else {
					playCenter.ShowInfoPopWindow(28);
				}
				
				
			}

			// Key items act only while PlayCenter holds a ready item event; that event's CheckItem
			// decides, and a false result shows popup 38.
			if ( ss[0].Contains("key") && playCenter.readyItemEventObj ) { // event use
				aff = true;
				
				if ( playCenter.readyItemEventObj.GetComponent<ReadyForItem>().CheckItem (ss[0]) == false ) {
					playCenter.ShowInfoPopWindow(38);
				}
				
			}

			if ( ss[0].Contains("bagPocket") == true ) {

				aff = true;

				if ( battle ) {
					playCenter.CloseBag();
					playCenter.ShowInfoPopWindow(28);
				} else {
					// Each bagPocket used outside battle raises the bag capacity by one.
					dataSet.maxBagCount++;
					dataSet.RemoveBagItem ( bag.nowItemID , 1);
					playCenter.ShowInfoPopWindow(48);
					playCenter.CloseBag();
				}
			}

			if ( ss[0].Contains("equip") ) {

				aff = true;
				playCenter.ShowInfoPopWindow(69);
				playCenter.CloseBag();
				// The part after '-' is the equipment slot index; for example, equip-1 uses slot
				// 1. A previous item other than "none" returns to storage before the new id takes
				// the slot.
				string[] equipType = ss[0].Split('-');
				if ( dataSet.equipList[ int.Parse(equipType[1]) ] != "none" ) { dataSet.AddItem( dataSet.equipList[ int.Parse(equipType[1]) ] ); }
				dataSet.equipList[ int.Parse(equipType[1]) ] = bag.nowItemID;
				dataSet.RemoveBagItem( bag.nowItemID , 1);
			}

			if ( aff == false ) {
				playCenter.ShowInfoPopWindow(28);
			}
			
			transform.Find("itemInfoWindow_sub").GetComponent<Animator>().Play("getItemWindow_close");
		}
	}

	/// <summary>
	/// In battle, the bag and attack windows close and the current enemy event gets
	/// TurnOperateBattle. Outside battle, the bag list is rebuilt.
	/// </summary>
	void BattleCheck () {
		if ( battle == true ) {
			playCenter.CloseBagInBattle();
			playCenter.CloseAttackWindow();
			playCenter.nowEventPoint.SendMessage("TurnOperateBattle");
		} else {
			GameObject.Find("bagWindow").SendMessage("SetItemList");
		}
	}
	
}
