/*
 * Sets up the magic pot panel. It moves the room camera unless it is already at its initial
 * position, points the close button at the room center, and, when the data set has no magic plans,
 * disables the make button and shows a talk line. MakePanel swaps the current window for the named
 * one through the room center.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagicPot : MonoBehaviour {

	GameObject roomCenter;

	void Start () {
		roomCenter=GameObject.Find("RoomCenter");
		if(!roomCenter.GetComponent<RoomCenter>().cameraToIniPos){roomCenter.SendMessage("CameraMove",3);}
		transform.Find("magicWorkSelectionPanel_sub/" + "button_closePot").GetComponent<ButtonBasic>().targetObj=roomCenter;
		DataSet dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		if(dataSet.GetComponent<DataSet>().magicPlanList.Count==0)
		{
			transform.Find("magicWorkSelectionPanel_sub/" + "button_makeMagic").GetComponent<Button>().interactable=false;
			roomCenter.GetComponent<RoomCenter>().ShowTalkWindow(GameObject.Find("DataSet").GetComponent<DataSet>().fieldEventTalk_txt[28],"heroin_normal");
		}
	}
	void MakePanel(string s)
	{
		roomCenter.SendMessage("CloseWindow");
		roomCenter.SendMessage("CreateWindow",s);
	}
}
