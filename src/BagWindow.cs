/*
 * Builds the bag window's two rows of item buttons from DataSet. One row has a button for each
 * field-bag entry. Outside battle, the other row has a button for each stored item whose XML type
 * contains "pocket". Each button's ButtonBasic targets this object with an "id,name" message,
 * which ShowInfo splits to remember the chosen item before opening itemInfoWindow. ItemInfoWindow
 * then reads nowItemID back from here and calls the public SetItemList again after an item leaves
 * the bag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BagWindow : MonoBehaviour {
	
	DataSet dataSet;
	PlayCenter playCenter;
	
	/// <summary>
	/// Id and button name of the last pressed button, set by ShowInfo and read by ItemInfoWindow.
	/// </summary>
	public string nowItemID;
	public string nowButtonName;
	
	/// <summary>
	/// When true, SetItemList deletes the pocket section instead of filling it, and ShowInfo marks
	/// the info window as a battle one.
	/// </summary>
	public bool battle;
	
	/// <summary>
	/// Holds bag-row buttons only, so the next SetItemList can destroy them; pocket-row buttons are
	/// not kept here.
	/// </summary>
	List<GameObject> bagButtonList = new List<GameObject>();
	public List<GameObject> buttons = new List<GameObject>();
	
	/// <summary>
	/// Layout anchors are read once in Start from iniPos5 and rectPanel5; iniSizeDelta is also the
	/// base width for the pocket panel.
	/// </summary>
	Vector2 iniPos;
	GameObject contentsPanel;
	Vector2 iniSizeDelta;
	
	// Use this for initialization
	void Start () {
		
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		iniPos = GameObject.Find("iniPos5").GetComponent<RectTransform>().anchoredPosition;
		contentsPanel = GameObject.Find("rectPanel5").gameObject;
		iniSizeDelta = contentsPanel.GetComponent<RectTransform>().sizeDelta;
		
		// The character info button stays disabled while this window is open.
		playCenter.cInfoButton.interactable = false;
		
		SetItemList();
		
	}
	
	public void SetItemList () {
		
		// Text 96 gets both placeholders replaced, showing the current bag fill against
		// maxBagCount.
		GameObject.Find("bagCountText").GetComponent<Text>().text = dataSet.GetUIText(96).Replace("^count",dataSet.maxBagCount.ToString()).Replace("^nowcount", dataSet.fieldBag.Count.ToString());
		
		// Old buttons are destroyed before rebuilding, so repeated calls do not stack duplicate
		// buttons.
		for ( int i=0 ; i < bagButtonList.Count ; i++ ){
			Destroy(bagButtonList[i]);
		}
		bagButtonList.Clear();
		
		
		for ( int i=0; i < dataSet.fieldBag.Count ; i++) {
			

			string id = dataSet.fieldBag[i];

			GameObject obj2 = Instantiate(Resources.Load("UIPanel/Buttons/bagItemListButton") as GameObject, transform.position, Quaternion.identity) as GameObject;
			obj2.GetComponent<ButtonBasic>().stringMessage = dataSet.fieldBag[i]+","+obj2.name;
			obj2.GetComponent<ButtonBasic>().targetObj = gameObject;
			// Sprite choice by id: magic plans (containing m#) use the magic circle named by the
			// part before the first underscore, magic books use the whole id, and other items use
			// the part before the first underscore.
			if (id.Contains("m#")){
				obj2.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Magic/magicCircle_"+id.Split('_')[0], typeof(Sprite)) as Sprite;
			}else if(id.Contains("magicBook")){
				obj2.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_"+id, typeof(Sprite)) as Sprite;
			}else{
				obj2.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_"+id.Split('_')[0], typeof(Sprite)) as Sprite;
			}
			bagButtonList.Add(obj2);

			obj2.transform.SetParent( contentsPanel.transform );

			if (dataSet.fieldBag.Count > 3) {
				// With more than three items the row shifts by -35 for each item beyond five. For
				// 7 items the offset is -70, so buttons sit at -70, 0 … 350 from iniPos. For 4
				// items the offset is +35.
				obj2.GetComponent<RectTransform>().anchoredPosition = iniPos + new Vector2(70 * i -35 * (dataSet.fieldBag.Count-5) , 0 );
			} else {
				obj2.GetComponent<RectTransform>().anchoredPosition = iniPos + new Vector2(70 * i , 0 );
			}
			obj2.name = "bagItemButton_"+i;
			obj2.transform.localScale = obj2.transform.localScale * playCenter.multiRatio * 0.9f;
		}
		// Each button past five widens the content by 70, matching the button spacing; for
		// example, 7 items add 140.
		if (bagButtonList.Count > 5) {
			contentsPanel.GetComponent<RectTransform>().sizeDelta = iniSizeDelta + new Vector2( 70 * (dataSet.fieldBag.Count-5) , 0  );
		}

		// On every rebuild the content is re-anchored at half its current width.
		contentsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(contentsPanel.GetComponent<RectTransform>().rect.width / 2 , contentsPanel.GetComponent<RectTransform>().anchoredPosition.y);

		// The empty-bag label is removed once any button exists; the Find check keeps later calls
		// from failing after it is gone.
		if ( bagButtonList.Count > 0 && GameObject.Find("nonetext_bag") ) { Destroy(GameObject.Find("nonetext_bag").gameObject); }
		
		if (battle == false) {
			
			Vector2 iniPos2 = GameObject.Find("iniPos6").GetComponent<RectTransform>().anchoredPosition;
			GameObject contentsPanel2 = GameObject.Find("rectPanel6").gameObject;
			
			// Only the part of each stored id before the first underscore is looked up and shown,
			// and index 0 of the readXML result is read as the item type.
			List<string> temp = new List<string>();
			for ( int i=0; i < dataSet.itemList.Count ; i++) {
				string id = dataSet.itemList[i].Split('_')[0];
				List<string> tempS = dataSet.readXML( dataSet.itemListXML , "id," + id + ",type");
				if ( tempS[0].Contains("pocket") == true ) {
					temp.Add(dataSet.itemList[i].Split('_')[0]);
				}
			}
			
			for ( int i=0; i < temp.Count ; i++) {
				
				GameObject obj2 = Instantiate(Resources.Load("UIPanel/Buttons/bagItemListButton") as GameObject, transform.position, Quaternion.identity) as GameObject;
				obj2.GetComponent<ButtonBasic>().stringMessage = temp[i]+","+obj2.name;
				obj2.GetComponent<ButtonBasic>().targetObj = gameObject;
				obj2.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load("Item/itemSprite_"+temp[i], typeof(Sprite)) as Sprite;
				
				obj2.transform.SetParent( contentsPanel2.transform );
				
				// Pocket buttons always use the shifted formula, with no three-item case, and are
				// scaled to 0.7 instead of 0.9.
				obj2.GetComponent<RectTransform>().anchoredPosition = iniPos2 + new Vector2(70 * i -35 * (temp.Count-5) , 0 );
				obj2.name = "pocketItemButton_"+i;
				obj2.transform.localScale = obj2.transform.localScale * playCenter.multiRatio * 0.7f;
			}
			if (temp.Count > 5) {
				contentsPanel2.GetComponent<RectTransform>().sizeDelta = iniSizeDelta + new Vector2( 70 * (temp.Count-5) , 0  );
			}
			contentsPanel2.GetComponent<RectTransform>().anchoredPosition = new Vector2(contentsPanel2.GetComponent<RectTransform>().rect.width / 2 , contentsPanel2.GetComponent<RectTransform>().anchoredPosition.y);
			
			if ( temp.Count > 0 && GameObject.Find("nonetext_pocket") ) { Destroy(GameObject.Find("nonetext_pocket").gameObject); }
			
		} else {
			
			// In battle, the pocket panel, its title, its empty label and its background image are
			// all deleted.
			Destroy(GameObject.Find("contentsPanel6").gameObject);
			Destroy(GameObject.Find("bagTitleText2").gameObject);
			Destroy(GameObject.Find("nonetext_pocket").gameObject);
			Destroy(GameObject.Find("backimage2").gameObject);
		}
	}
	
	void ShowInfo (string s) {
		// The message is the "id,name" string put on the button in SetItemList.
		nowItemID = s.Split(',')[0];
		nowButtonName = s.Split(',')[1];


		playCenter.ShowListWindow("itemInfoWindow");
		
		// Outside battle, the item's type is looked up so the send-home button can be hidden for
		// pocket items.
		if (battle == true) {
			GameObject.Find("itemInfoWindow").GetComponent<ItemInfoWindow>().battle = true;
		} else {
			List<string> idInfo = dataSet.readXML( dataSet.itemListXML,"id,"+nowItemID+",type");
			
			// Pocket items cannot be sent home, so their button is hidden.
			if ( idInfo[0].Contains("pocket") == true ) {
				GameObject.Find("itemInfoWindow/itemInfoWindow_sub/button_toHome").SetActive(false);
			}
			
		}
		
		
	}
	
	
}
