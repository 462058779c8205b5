/*
 * Holds a merchant's talk events keyed by story switches. Start sets this merchant's timer to 48
 * when it is 0 and destroys the merchant when it is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchantTalkList : MonoBehaviour {
	public int merchantNum;
	public int[] switchList;
	public int[] talkEventList;
	public int[] intervalList;
	DataSet dataSet;
	bool setting;
	void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		if(dataSet.merchantTimeList[merchantNum]==0)
		{
			dataSet.merchantTimeList[merchantNum]=48;
		}
		else if(dataSet.merchantTimeList[merchantNum]<0)
		{
			Destroy(gameObject);
		}
	}
	void LateUpdate()
	{
		if(!setting)
		{
			// Enlarges the trigger sphere fourfold, once.
			GetComponent<SphereCollider>().radius=GetComponent<SphereCollider>().radius*4;
			setting=true;
		}
	}
	/// <summary>
	/// Picks the event for the last set switch in switchList. If that switch is also in
	/// intervalList and is not the last entry, it moves one entry on and sets the next switch.
	/// </summary>
	public int ReadTalkNum()
	{
		int result=0;
		int searchNum=0;
		for(int i=0;i<switchList.Length;i++)
		{
			if(dataSet.switchList[switchList[switchList.Length-i-1]]){
				searchNum=switchList.Length-i-1;
				result=talkEventList[searchNum];
				break;}
		}
		for(int j=0;j<intervalList.Length;j++)
		{
			if(intervalList[j]==switchList[searchNum] &&searchNum != switchList.Length-1)
			{
				searchNum+=1;
				result=talkEventList[searchNum];
				dataSet.switchList[switchList[searchNum]]=true;
				break;
			}
		}
		return result;
	}
}
