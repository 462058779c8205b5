/*
 * Drives the shop window in buy or sell mode. Start checks whether a RoomCenter exists to decide
 * room or field mode, reads the merchant list or the bag, and lays out one button per entry.
 * ShowInfo opens the detail window with a count of one, CountDownUp moves that count within gold
 * or stock limits, and Buy settles gold and items. A field purchase goes on to SetItemPosition_bag
 * or SetItemPosition_home. ReadList must run before ShowList, which rebuilds nowCost in itemList
 * order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public class MercahntPanel : MonoBehaviour {

	DataSet dataSet;
	Vector2 iniPos;
	GameObject contentsPanel;
	Vector2 iniSizeDelta;
	List<GameObject> buttonList=new List<GameObject>();
	RoomCenter roomCenter;
	PlayCenter playCenter;
	/// <summary>
	/// A positive value selects shopItemList_&lt;n&gt;. Zero or less makes ReadList build a sell
	/// list from the bag instead.
	/// </summary>
	public int merchatNum;
	TextAsset textAsset;
	string[] itemList;
	/// <summary>
	/// Parsed cost for each itemList index, refilled by ShowList. The indexes match the intMessage
	/// values on the buttons.
	/// </summary>
	List<int> nowCost=new List<int>();
	bool roomMode;
	Text goldInfoText;
	public bool saleMode;
	int nowSaleCost;
	string nowSaleItemID;
	/// <summary>
	/// Units chosen in the detail window. ShowInfo resets it to 1.
	/// </summary>
	int buyCount;
	int nowBuyNum;
	Text countText;
	Text allCostText;
	/// <summary>
	/// Share of the listed cost paid when selling.
	/// </summary>
	float saleRate=0.3f;
	// Use this for initialization
	void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		contentsPanel=GameObject.Find("rectPanel").gameObject;
		iniPos=contentsPanel.transform.Find("iniShopPanelPos").GetComponent<RectTransform>().anchoredPosition;
		if(GameObject.Find("RoomCenter"))
		{
			roomMode=true;
			roomCenter=GameObject.Find("RoomCenter").GetComponent<RoomCenter>();
			GameObject.Find("button_closeShopPanel").GetComponent<ButtonBasic>().targetObj=GameObject.Find("RoomCenter").gameObject;
		}
		else
		{
			playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
			GameObject.Find("button_closeShopPanel").GetComponent<ButtonBasic>().targetObj=GameObject.Find("PlayCenter").gameObject;
		}
		iniSizeDelta=contentsPanel.GetComponent<RectTransform>().sizeDelta;
		goldInfoText=GameObject.Find("infoText_myGold").GetComponent<Text>();
		ReadList(merchatNum);
		ShowList();
	}
	void ShowInfo(int num)
	{
		
		buyCount=1;
		nowBuyNum=num;
		if(roomMode)
		{
			roomCenter.CreateWindow("itemBuyPanel");
		}
		else
		{
			playCenter.CreateWindow("itemBuyPanel");	
		}
		// Looks the item up by the part of its id before '_'. temp holds cost, localized name,
		// explanation and power in that order, as read below.
		List<string> temp= dataSet.readXML(dataSet.itemListXML,"id," + itemList[num].Split("_"[0])[0]+",cost,name_"+dataSet.language+",explain_"+dataSet.language+",power");
		nowSaleItemID=itemList[num];
		GameObject.Find("infoItemImage").GetComponent<Image>().sprite=Resources.Load("Item/itemSprite_" + itemList[num],typeof(Sprite)) as Sprite;
		
		GameObject confirmButt=GameObject.Find("button_itemResultConfirm");
		confirmButt.GetComponent<ButtonBasic>().targetObj=gameObject;
		// The confirm button carries the list index, which Buy receives as num.
		confirmButt.GetComponent<ButtonBasic>().intMessage=num;

		if(!saleMode)
		{
			GameObject.Find("nowTargetCost").GetComponent<Text>().text=temp[0];
			confirmButt.transform.Find("Text").GetComponent<SimpleUIText>().num=83;
			countText=GameObject.Find("countText").GetComponent<Text>();
			countText.text=dataSet.GetUIText(179)+buyCount;
			allCostText=GameObject.Find("nowTargetCost").GetComponent<Text>();
			allCostText.text=(buyCount*nowCost[nowBuyNum]).ToString();
		}
		else
		{
			// Sell price is floor(cost × 0.3), so a cost of 25 gives floor(7.5) = 7.
			nowSaleCost=int.Parse(Mathf.Floor(float.Parse(temp[0])*saleRate).ToString());
			GameObject.Find("nowTargetCost").GetComponent<Text>().text=nowSaleCost.ToString();
			confirmButt.transform.Find("Text").GetComponent<SimpleUIText>().num=116;
			countText=GameObject.Find("countText").GetComponent<Text>();
			countText.text=dataSet.GetUIText(180)+buyCount;
			allCostText=GameObject.Find("nowTargetCost").GetComponent<Text>();
			allCostText.text=(buyCount*nowSaleCost).ToString();
		}
			
		GameObject.Find("itemTargetNameText").GetComponent<Text>().text=temp[1];
		GameObject.Find("itemTargetExplainText").GetComponent<Text>().text=temp[2].Replace("#power",temp[3]);
		GameObject.Find("button_closeItemInfoWindow").GetComponent<ButtonBasic>().targetObj=gameObject;

		GameObject.Find("button_countDown").GetComponent<ButtonBasic>().targetObj=gameObject;
		GameObject.Find("button_countUp").GetComponent<ButtonBasic>().targetObj=gameObject;
	}
	void CloseWindow()
	{
		if(roomMode)
		{
			roomCenter.CloseWindow();	
		}
		else
		{
			playCenter.CloseWindow();	
		}
	}

	/// <summary>
	/// cnum is the step sent by the count buttons. A negative step lowers the count, which never
	/// goes below 1.
	/// </summary>
	void CountDownUp(int cnum)
	{
		if(!saleMode)
		{
			if(cnum<0)
			{
				if(buyCount>1)
				{
					buyCount+=cnum;
				}
				else
				{
					// In the room the pop-ups come from roomCenter (playCenter is null there), as in Buy.
					if(roomMode){roomCenter.ShowInfoPopWindow(105);}else{playCenter.ShowInfoPopWindow(105);}
				}
			}
			else
			{
				// The count rises only while gold covers one more unit. With 250 gold and a cost
				// of 100, a count of 2 stays put because 300 > 250.
				if(dataSet.myGold<nowCost[nowBuyNum]*(buyCount+1))
				{
					if(roomMode){roomCenter.ShowInfoPopWindow(106);}else{playCenter.ShowInfoPopWindow(106);}
				}
				else
				{
					buyCount+=1;
				}
			}
			allCostText.text=(buyCount*nowCost[nowBuyNum]).ToString();
			countText.text=dataSet.GetUIText(179)+buyCount;
		}
		else
		{
			if(cnum<0)
			{
				if(buyCount>1)
				{
					buyCount+=cnum;
				}
				else
				{
					playCenter.ShowInfoPopWindow(107);
				}
			}
			else
			{
				// Bag entries are counted by the id before '_', as RemoveBagItem removes them, so a
				// suffixed entry from the house counts with the plain ones.
				int saleItemCount=dataSet.CountBagItem(nowSaleItemID);
				
				// The count stops at the number owned. With 3 in the bag and a count of 3, pop-up
				// 108 is shown instead.
				if(buyCount==saleItemCount)
				{
					playCenter.ShowInfoPopWindow(108);
				}
				else
				{	
					buyCount+=1;
				}
			}
			countText.text=dataSet.GetUIText(180)+buyCount;
			allCostText.text=(buyCount*nowSaleCost).ToString();
		}
	}


	/// <summary>
	/// num is the list index. In the room, purchases go straight to AddItem. In the field, the
	/// player is asked where to store them. Selling pays nowSaleCost per unit, removes those units
	/// and rebuilds the list from the bag.
	/// </summary>
	void Buy(int num)
	{
		if(buyCount<1){buyCount=1;}
		if(roomMode)
		{
			roomCenter.CloseWindow();
			if(!saleMode)
			{
				if(dataSet.myGold>=nowCost[num])
				{
					roomCenter.ShowInfoPopWindow(41);
					dataSet.myGold-=buyCount*nowCost[num];
					dataSet.PlaySound("cash_1");
					for(int i=0;i<buyCount;i++){dataSet.AddItem(itemList[num]);}
					ShowList();
				}
				else
				{
					roomCenter.ShowInfoPopWindow(40);
				}
			}
		}
		else
		{	
			playCenter.CloseWindow();
			if(!saleMode)
			{
				if(dataSet.myGold>=buyCount*nowCost[num])
				{
					
					// The question panel is rewired so that yes calls SetItemPosition_bag and no
					// calls SetItemPosition_home, both with the list index. Their labels are set
					// directly after SimpleUIText is disabled.
					playCenter.CreateQuestionPanel(gameObject,"SetItemPostion",42);
					GameObject.Find("questionPanel").GetComponent<QuestionPanel>().enabled=false;
					GameObject.Find("button_yes").GetComponent<ButtonBasic>().targetObj=gameObject;
					GameObject.Find("button_yes").GetComponent<ButtonBasic>().intMessage=num;
					GameObject.Find("button_yes").GetComponent<ButtonBasic>().multiValues=true;
					GameObject.Find("button_yes").GetComponent<ButtonBasic>().functionName="SetItemPosition_bag";
					GameObject.Find("button_yes/Text").GetComponent<SimpleUIText>().enabled=false;
					GameObject.Find("button_yes/Text").GetComponent<Text>().text=dataSet.GetUIText(67);
					GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj=gameObject;
					GameObject.Find("button_no").GetComponent<ButtonBasic>().intMessage=num;
					GameObject.Find("button_no").GetComponent<ButtonBasic>().multiValues=true;
					GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName="SetItemPosition_home";
					GameObject.Find("button_no/Text").GetComponent<SimpleUIText>().enabled=false;
					GameObject.Find("button_no/Text").GetComponent<Text>().text=dataSet.GetUIText(66);
					// Gold is taken here, before the player chooses a destination.
					dataSet.myGold-=buyCount*nowCost[num];
					dataSet.PlaySound("cash_1");
					
				}
				else
				{
					playCenter.ShowInfoPopWindow(40);
				}
			}
			else
			{
				playCenter.ShowInfoPopWindow(62);
				dataSet.myGold+=nowSaleCost*buyCount;
				dataSet.RemoveBagItem(nowSaleItemID,buyCount);
				dataSet.PlaySound("cash_1");
				playCenter.CloseWindow();
				// Rebuilding from the bag drops the sold entries and shifts the indexes.
				ReadList(-1);
				ShowList();
			}
		}
		goldInfoText.text=dataSet.myGold.ToString();
		// playCenter is assigned only outside the room, so this refresh happens only in the field.
		if(playCenter!=null)
		{
			playCenter.SetGoldText();
		}
	}

	/// <summary>
	/// Fills free bag slots first and sends the rest to AddItem. For example, with a maximum of 10,
	/// a bag of 8 and 5 bought, 2 go into the bag and 3 go through AddItem. A full bag shows pop-up
	/// 93 and leaves the window open.
	/// </summary>
	void SetItemPosition_bag(int num)
	{
		if(dataSet.fieldBag.Count<dataSet.maxBagCount)
		{
			
			int tempInt=buyCount;
			int emptySlots=dataSet.maxBagCount-dataSet.fieldBag.Count;
			
			for(int j=0;j<emptySlots;j++)
			{
				if(tempInt>0)
				{
					dataSet.fieldBag.Add(itemList[num]);
					tempInt--;
				}
				else
				{
					break;
				}
			}
			for(int i=0;i<tempInt;i++)
			{
				dataSet.AddItem(itemList[num]);
			}
			playCenter.CloseWindow();
			dataSet.PlaySound("pop_0");
			playCenter.ShowInfoPopWindow(43);
			ShowList();
		}
		else
		{
			playCenter.ShowInfoPopWindow(93);
		}
	}
	/// <summary>
	/// Every purchased unit goes through AddItem.
	/// </summary>
	void SetItemPosition_home(int num)
	{
		for(int i=0;i<buyCount;i++)
		{
			dataSet.AddItem(itemList[num]);	
		}
		playCenter.CloseWindow();
		dataSet.PlaySound("pop_0");
		playCenter.ShowInfoPopWindow(44);
		ShowList();
	}

	/// <summary>
	/// Destroys the previous buttons and creates one per itemList entry. The owned count shown is
	/// CountItem plus CountBagItem.
	/// </summary>
	void ShowList()
	{
		goldInfoText.text=dataSet.myGold.ToString();
		nowCost.Clear();
		for(int i=0;i<buttonList.Count;i++){Destroy(buttonList[i]);}
		buttonList.Clear();
		for(int i=0;i<itemList.Length;i++)
		{
			
			GameObject tempBT=Instantiate (Resources.Load ("UIPanel/Buttons/shopItemButton") as GameObject, iniPos, Quaternion.identity) as GameObject;
			tempBT.GetComponent<ButtonBasic>().targetObj=gameObject;
			tempBT.GetComponent<ButtonBasic>().intMessage=i;
			tempBT.GetComponent<ButtonBasic>().multiValues=true;
			buttonList.Add(tempBT);
			tempBT.transform.SetParent(contentsPanel.transform);
			
			// Buttons sit 110 units apart, centred on the list. With 4 entries, i=0 sits at 55+110
			// = 165 and i=3 at 55-330+110 = -165.
			tempBT.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,55-110*i+55*(itemList.Length-2));
			tempBT.transform.Find("ItemImage").GetComponent<Image>().sprite=Resources.Load("Item/itemSprite_"+itemList[i],typeof(Sprite)) as Sprite;
			List<string> temp= dataSet.readXML(dataSet.itemListXML,"id," + itemList[i] +",cost,name_"+dataSet.language);
			tempBT.transform.Find("nameText").GetComponent<Text>().text=temp[1];
			tempBT.transform.Find("shopItem_nowCountText").GetComponent<Text>().text=dataSet.GetUIText(82)+(dataSet.CountItem(itemList[i]) + dataSet.CountBagItem(itemList[i]));
			if(!saleMode){tempBT.transform.Find("shopItem_costText").GetComponent<Text>().text=dataSet.GetUIText(136)+temp[0];}
			else
			{
				tempBT.transform.Find("shopItem_costText").GetComponent<Text>().text=dataSet.GetUIText(137)+Mathf.Floor(float.Parse(temp[0])*saleRate);
			}
			nowCost.Add(int.Parse(temp[0]));
			// Scales with screen height relative to 392, so a height of 784 doubles the button.
			tempBT.transform.localScale=tempBT.transform.localScale*Screen.height/392f;
		}
		// Only lists longer than two grow the content, by 110 per extra entry. The content is then
		// re-anchored at half its height.
		if(itemList.Length>2)
		{
			contentsPanel.GetComponent<RectTransform>().sizeDelta= iniSizeDelta+new Vector2(0,110*(itemList.Length-2));
			contentsPanel.GetComponent<RectTransform>().anchoredPosition=new Vector2(144.7f,-contentsPanel.GetComponent<RectTransform>().rect.height/2);
		}
	}
	/// <summary>
	/// A positive num loads the comma-separated shop list and removes the empty-sale text. Any
	/// other value copies the bag into itemList, shows that text only when the list is empty, and
	/// switches to sale mode.
	/// </summary>
	void ReadList(int num)
	{
		if(num>0)
		{
			textAsset = (TextAsset)Resources.Load("XML/shopItemList_"+num,typeof(TextAsset));
			itemList = textAsset.ToString().Split("," [0]);
			Destroy(GameObject.Find("saleNoneText").gameObject);
		}
		else
		{
			itemList=new string[dataSet.fieldBag.Count];
			for(int i=0;i<dataSet.fieldBag.Count;i++)
			{
				itemList[i]=dataSet.fieldBag[i];
			}
			if(itemList.Length>0)
			{
				GameObject.Find("saleNoneText").GetComponent<Text>().enabled=false;
			}
			else
			{
				GameObject.Find("saleNoneText").GetComponent<Text>().enabled=true;
			}
			saleMode=true;
		}
	}

}
