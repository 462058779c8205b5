/*
 * Plays another scripted scene in the same way: language-specific text lines become dialogue or
 * numbered actions run by DoEvent, advanced by taps or by the end of an action. Movement here uses
 * NavMeshAgents: AgentMove sets a destination, and Update calls DoEvent when that agent's
 * remaining distance reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_alfredo_2 : MonoBehaviour {

	//공통적으로 사용할 변수
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	public List<string> eventList=new List<string>();
	/// <summary>
	/// objList[0] is the FieldEvent's obj, given a NavMeshAgent in SetEnvironment.
	/// </summary>
	public List<GameObject> objList=new List<GameObject>();
	GameObject mainCamera;
	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep=0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock=false;
	bool talkOn=false;
	int subStep;
	public int nowSpecialEventNum;
	GameObject agentMoveTarget;
	bool agentMoving;
	
	public string talkingListFile;
	Player_play player;
	bool skipTalkChecking;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		//파일명
		fileName ="event_alfredo_2_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj=GameObject.Find("player").gameObject;
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		player=playerObj.GetComponent<Player_play>();
		//파일 읽기
		textAsset = Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset))as TextAsset;
		//파일내용 변수에 저장
		string []tArr= textAsset.ToString().Split('\n');
		for(int i=0;i<tArr.Length;i++){
			if(tArr[i].Trim().Length>0){
				eventList.Add (tArr[i]);
			}
		}
		SetEnvironment ();
		ShowEvent();
	}
	void CheckSkipTalk_component(){
		if(touchLock==false && GetComponent<FieldEvent>()){
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				skipTalkChecking=true;
				
				for(int i=0; i<50; i++){
					string[]subArr=eventList[eventStep].Split(':');
					
					if(subArr[0]!="event"){
						eventStep++;
					}else{
						skipTalkChecking=false;
						ShowEvent();
						break;
					}
				}
			}
		}
	}
	void ShowEvent(){
		if(skipTalkChecking==false){
			touchLock=true;
			
			string []subArr=eventList[eventStep].Split(':');
			
			if(subArr[0]!="event"){
				playCenter.skipOK=true;
				playCenter.ShowTalkWindow(subArr[1],subArr[0]);
				talkOn=true;
				
				Invoke ("ReleaseTouchLock",0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				
				nowSpecialEventNum=int.Parse(subArr[1]);
				DoEvent ();
			}
		}
	}
	void Update () {
		if(touchLock==false && Input.GetMouseButtonUp(0)){
			if(eventStep<eventList.Count-1){
				eventStep+=1;
				ShowEvent ();
			}
		}

		// DoEvent runs before agentMoving is cleared. A new AgentMove started inside it sets
		// agentMoving only after 0.1 s, so clearing the flag here does not cancel that move.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0){
			DoEvent();
			agentMoving=false;
		}
	}

	void ReleaseTouchLock(){
		touchLock=false;
	}
	/// <summary>
	/// Removes afSword and makes the FieldEvent's obj walkable with a slow, narrow agent (speed
	/// 0.7, radius 0.01) for case 3.
	/// </summary>
	void SetEnvironment(){
		Destroy (GameObject.Find("afSword").gameObject);
		objList.Add (GetComponent<FieldEvent>().obj);
		objList[0].AddComponent("NavMeshAgent");
		objList[0].GetComponent<NavMeshAgent>().speed=0.7f;
		objList[0].GetComponent<NavMeshAgent>().radius=0.01f;
	}
	void DoEvent(){
		
		switch(nowSpecialEventNum){
		case 0:
			// Actions 0 and 2 have no sub-steps: they advance eventStep at once and show the next
			// line after a delay.
			playCenter.ShowEmotionPop(objList[0],1);
			eventStep+=1;
			Invoke ("ShowEvent",2f);
			break;
		case 1:
			switch(subStep){
			case 0:
				player.Animate("walk",0.2f);
				// The player walks to eventPoint_afsub, and its arrival, seen in Update, runs
				// sub-step 1.
				AgentMove(playerObj,GameObject.Find ("eventPoint_afsub").transform.position);
				subStep++;
				break;
			case 1:
				player.Animate("idle",0.2f);
				subStep=0;
				eventStep+=1;
				ShowEvent();
				break;
			}
			break;
		case 2:
			playerObj.transform.LookAt(objList[0].transform.position);
			objList[0].transform.LookAt(playerObj.transform.position);

			eventStep+=1;
			Invoke ("ShowEvent",1f);
			break;
		case 3:
			switch (subStep){
			case 0:
				objList[0].GetComponent<NavMeshAgent>().destination=GameObject.Find ("eventPoint_afsub2").transform.position;
				objList[0].GetComponent<Animation>().Play("walk");
				subStep++;

				// Sub-step 1 follows after a fixed 4 s, not on arrival at eventPoint_afsub2.
				Invoke ("DoEvent",4f);
				break;
			case 1:
				// Adds 5 fame, sets switch 169, removes the NPC and passes control to the
				// FieldEvent; subStep and eventStep are left as they are.
				dataSet.fame+=5f;
				dataSet.switchList[169]=true;
				playCenter.ShowInfoPopWindow_r(59,"#power","5");
				Destroy (objList[0]);

				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}
	
	
	/// <summary>
	/// Sets the destination but turns on the arrival check only 0.1 s later, so Update does not
	/// read remainingDistance before the new destination has taken effect.
	/// </summary>
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget=target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination=pos;
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	void AgentMovingSwitchOn(){
		agentMoving=true;
	}


}
