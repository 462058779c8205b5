/*
 * Adds key items when a layer 8 collider leaves this trigger: with switch 19 on it adds "key-1",
 * with switch 102 on it adds "key-2", each only if no held item name contains that text.
 */
using UnityEngine;

public class CheckKey_1 : MonoBehaviour {

	DataSet dataSet;
	public bool key2;
	void Awake () {
		dataSet= GameObject.Find("DataSet").GetComponent<DataSet>();
	}
	
	void OnTriggerExit(Collider hit){
		//열쇠1
		if(hit.gameObject.layer==8 && dataSet.switchList[19] == true)
		{
			int meetAnC=0;
			for (int i=0;i<dataSet.itemList.Count;i+=1){
				if(dataSet.itemList[i].Contains("key-1")){
					meetAnC++;
				}
			}
			
			if(meetAnC == 0){
				dataSet.AddItem("key-1");
			}
		}

		//열쇠2
		if(hit.gameObject.layer==8 && dataSet.switchList[102] == true)
		{
			int meetAnC=0;
			for (int i=0;i<dataSet.itemList.Count;i+=1){
				if(dataSet.itemList[i].Contains("key-2")){
					meetAnC++;
				}
			}
			
			if(meetAnC == 0){
				dataSet.AddItem("key-2");
			}
		}
	}


	
}
