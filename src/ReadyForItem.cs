/*
 * Lets a spot react to an item used while the player stands in it. The trigger stores this object
 * in readyItemEventObj while the player stays and clears it on exit. CheckItem scans the switches
 * from the end. For the first set switch whose waiting item is contained in the id, it closes the
 * bag, adds a small trigger FieldEvent with the matching event number and starts it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ReadyForItem : MonoBehaviour {
	PlayCenter playCenter;
	DataSet dataSet;
	public List<int> switchList=new List<int>();
	public List<int> eventList=new List<int>();
	public List<string> waitingItemList=new List<string>();
	// Use this for initialization
	void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
	}
	public bool CheckItem(string id)
	{
		bool itemCheck=false;
		for(int i=0;i<switchList.Count;i++)
		{
			int nowSwitch=switchList.Count-1-i;
			// Contains matches by substring, so an id with a suffix still matches its base id.
			if(dataSet.switchList[switchList[nowSwitch]] &&  id.Contains(waitingItemList[nowSwitch]))
			{
				playCenter.CloseBag();
				this.gameObject.AddComponent("FieldEvent");
				this.gameObject.AddComponent("SphereCollider");
				GetComponent<SphereCollider>().isTrigger=true;
				GetComponent<SphereCollider>().radius=0.1f;
				GetComponent<FieldEvent>().eventNum=eventList[nowSwitch];
				GetComponent<FieldEvent>().StartEvent();
				itemCheck=true;
				break;
				
			}
		}
		return itemCheck;
	}
	void OnTriggerStay(Collider hit)
	{
		if(hit.collider.gameObject.name == "player"){
			playCenter.readyItemEventObj=gameObject;
		}
	}
	void OnTriggerExit(Collider hit)
	{
		if(hit.collider.gameObject.name == "player" && playCenter.readyItemEventObj==gameObject){
			playCenter.readyItemEventObj=null;
		}
	}
}
