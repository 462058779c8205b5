/*
 * Runs a per-language scripted dialogue that ends by asking the player whether to fight; text
 * lines and "event:N" lines are loaded and stepped as in the other scripted scenes. Yes adds 5
 * fame and passes control to the FieldEvent on the same object, while No takes 3 fame and jumps
 * the script to line index 6. Event 1 runs in sub-steps: the player runs to a marker, Update
 * detects arrival through the NavMeshAgent and calls DoEvent again, and after a 2-second delay the
 * event object and this object are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_rarakDarkWarrior_1 : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	GameObject mainCamera;
	
	bool cameraMoving;
	Vector3 cameraDestination;
	
	public List<string> eventList = new List<string>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock;
	bool talkOn;
	int subStep;
	
	public int nowSpecialEventNum;
	
	//*******이동용
	public Vector3 destination;
	Vector3 direction;
	public string talkingListFile;
	
	GameObject agentMoveTarget;
	bool agentMoving;

	bool skipTalkChecking;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_rarakDarkWarrior_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;//초기 이동 취소.
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] sArr = textAsset.ToString().Split ('\n');
		for(int i=0 ; i<sArr.Length ; i++){
			if(sArr[i].Trim().Length > 0)
				eventList.Add(sArr[i]);
		}
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){
		if(touchLock == false && GetComponent<FieldEvent>() != null && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			for(int i = 0 ; i < 50 ; i++){
				string[] instStr = eventList[eventStep].Split(':');
				if(instStr[0] != "event"){
					eventStep ++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			string[] eventOrder = eventList[eventStep].Split(':');
			if(eventOrder[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(eventOrder[1], eventOrder[0]);
				talkOn = true;
				
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(eventOrder[1]);
				DoEvent ();
			}
		}
	}
	
	void Update(){
		if(touchLock == false && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}
		
		
		// DoEvent runs before the flag is cleared; a new AgentMove inside it re-arms the flag only
		// 0.1 s later, so clearing it here does not cancel that move.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0f){
			DoEvent();
			agentMoving = false;
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0://싸울지 물어보기.
			playCenter.CreateQuestionPanel(this.gameObject, "Yes", 86);
			GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "No";
			break;
		case 1://대화 끝나고 싸움.
			// Sub-step 0 starts the run, 1 runs on arrival and schedules 2 after 2 s; each case
			// raises subStep before control comes back to DoEvent.
			switch(subStep){
			case 0:
				playCenter.ShowInfoPopWindow_r(60, "#power", "3");
				playerObj.GetComponent<Player_play>().cameraDontMove = false;
				playerObj.GetComponent<Player_play>().Animate("run", 0.2f);
				AgentMove(playerObj, GameObject.Find("eventPoint_darkWarrior_0").transform.position);
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f;
				subStep ++;
				break;
			case 1:
				subStep ++;
				Invoke("DoEvent", 2f);
				break;
			case 2:
				playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
				Destroy(GetComponent<FieldEvent>().obj);
				GetComponent<FieldEvent>().EndEvent();
				Destroy(this.gameObject);
				break;
			}
			break;
		};
	}
	
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The arrival check is armed 0.1 s after the destination is set, so it does not run in the
		// same frame the new path is requested.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	
	void Yes(){
		dataSet.fame += 5f;
		playCenter.CloseWindow();
		GetComponent<FieldEvent>().DoNextEvent();
	}
	
	void No(){
		playCenter.CloseWindow();
		dataSet.fame -= 3f;
		subStep = 0;
		// Jumps to the seventh nonblank line (index 6) with subStep reset, so the next event
		// starts at its first sub-step.
		eventStep = 6;
		ShowEvent();
	}
}
