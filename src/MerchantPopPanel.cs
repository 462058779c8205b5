/*
 * Merchant menu whose shop, talk and exit buttons are wired to this object. ShowShop and ShowSale
 * replace the menu with the merchant panel, passing the merchant's list number or -1 to sell from
 * the bag. Talk closes the menu and queues the event chosen by the mother's MerchantTalkList,
 * unless afterEnding is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchantPopPanel : MonoBehaviour
{
	PlayCenter playCenter;
	public int merchantNum;
	public GameObject mother;
	public bool afterEnding;
	// Use this for initialization

	void Start () {
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		transform.Find(gameObject.name +"_sub/" + "button_shop").GetComponent<ButtonBasic>().targetObj=gameObject;
		transform.Find(gameObject.name +"_sub/" + "button_talk").GetComponent<ButtonBasic>().targetObj=gameObject;
		transform.Find(gameObject.name +"_sub/" + "button_exit").GetComponent<ButtonBasic>().targetObj=gameObject;
	}

	void ShowShop()
	{
		playCenter.CloseWindow();
		playCenter.CreateWindow("merchantPanel");
		// Set right after the panel is created, because MercahntPanel reads it in Start.
		GameObject.Find("merchantPanel").GetComponent<MercahntPanel>().merchatNum=merchantNum;
	}
	void ShowSale()
	{
		playCenter.CloseWindow();
		playCenter.CreateWindow("merchantPanel");
		GameObject.Find("merchantPanel").GetComponent<MercahntPanel>().merchatNum =-1;
	}
	void Talk()
	{
		if(!afterEnding)
		{
			mother.GetComponent<FieldEvent>().waitingPanelClosing=false;
			
			playCenter.CloseWindow();
			
			mother.GetComponent<FieldEvent>().AddEvent(mother.GetComponent<MerchantTalkList>().ReadTalkNum());
		}
		else{
			playCenter.ShowInfoPopWindow(111);

		}
	}
	void Exit()
	{
		playCenter.CloseWindow();
	}
}
