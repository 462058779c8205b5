/*
 * Runs a shorter scene built the same way. Per-language script lines loaded in Start are shown as
 * talk, or, when the first field is "event", passed by number to DoEvent. DoEvent steps through
 * subStep, waiting on Invoke timers or on the camera's arrival in Update, then moves eventStep on
 * and calls ShowEvent. Event 1 raises maxHP by 30% and attackPoint by 50%. Event 3 sets
 * switchList[95] and hands control back to FieldEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_springEvent_4 : MonoBehaviour {

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Every ShowEvent call sets it, and it clears only half a second after a talk line, so clicks
	/// are ignored while an event runs.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	
	public int nowSpecialEventNum;
	private int subStep;
	
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private GameObject mainCamera;
	
	private GameObject targetObj;
	private Player_play player;

	private Vector3 iniPos;
	
	public List <string> eventList = new List<string>();
	public List <string> magicPlanList = new List<string>();
	
	private GameObject agentMoveTarget;
	private bool agentMoving;
	
	private GameObject cameraTarget;
	private bool volumeDown = false;

	private bool skipTalkChecking = false;
	
	void Start () 
	{
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		fileName = "event_springEvent_4_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		player = playerObj.GetComponent<Player_play> ();
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName,typeof(TextAsset));
		// Blank lines are dropped, so eventStep counts only non-blank lines.
		string[] st = textAsset.ToString().Split ('\n');
		
		for (int i = 0; i < st.Length; i++)
		{
			if (st[i].Trim().Length > 0)
			{
				eventList.Add(st[i]);
			}
		}
		
		
		
		SetEnvironment ();
		ShowEvent ();
	}
	//if player have tried this step. skip event and do next event.
	void CheckSkipTalk_component(){
		// Compares fileName minus its first five and last three characters with the current
		// FieldEvent entry. On a match it skips up to 50 talk lines to the next "event" line.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length - 8))){
			skipTalkChecking = true;
			for(int k = 0; k < 50; k++){
				string[] tempArr = eventList[eventStep].Split(':');
				if(tempArr[0] == "event"){
					skipTalkChecking = false;
					ShowEvent();
					break;
				}else{
					eventStep++;
				}
			}
		}
	}
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			string[] eventSplit = eventList[eventStep].Split(':');
			// A talk line sends its second field first to the talk window. An "event" line's
			// second field must parse as an int.
			if(eventSplit[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(eventSplit[1], eventSplit[0]);
				talkOn = true;
				Invoke ("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(eventSplit[1]);
				DoEvent();
			}
		}
	}
	
	void Update () 
	{
		// The bound keeps a click on the last line from reading past eventList.
		if (touchLock == false && Input.GetMouseButtonUp (0) && eventStep < eventList.Count - 1) {
			eventStep ++;
			ShowEvent ();
		}
		
		if(cameraMoving){
			// Each frame covers 4·deltaTime of the remaining gap, then snaps within 0.01 and
			// resumes DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position , cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		
		if(agentMoving){
			// Exactly 0 remaining distance counts as arrival.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
				DoEvent();
				agentMoving = false;
			}
		}
		if(volumeDown){
			// A 5% per-frame fade; from volume 1 it reaches 0 after 59 frames.
			if(dataSet.audio.volume > 0.05f){
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				// The camera's arrival in Update runs sub-step 1.
				CameraToTarget(GameObject.Find("eventPoint_spring").gameObject);
				subStep ++;
				break; 
			case 1:
				subStep ++;
				GameObject mP_sub = Instantiate (Resources.Load ("Magic/homeMagicPlan")as GameObject, GameObject.Find("eventPoint_spring").transform.position, Quaternion.identity)as GameObject;
				mP_sub.name = "springEffect_1";
				dataSet.PlaySound("warp_1");
				Invoke ("DoEvent" , 1f);
				break;
			case 2:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;

		case 1:
			switch(subStep){
			case 0:
				GameObject recoverEffect = Instantiate (Resources.Load ("Effect/recoverEffect")as GameObject, playerObj.transform.position, Quaternion.identity)as GameObject;
				recoverEffect.name = "springEffect_3";
				
				dataSet.PlaySound("warp_1");
				
				subStep ++;
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 2);
				// Sub-step 1 runs 2.5 s later, after the white screen effect has been started.
				Invoke ("DoEvent", 2.5f);
				break;
			case 1:
				// The HP bonus is 30% rounded down.
				playCenter.ShowInfoPopWindow_r(53,"#power" , Mathf.Floor(dataSet.maxHP* 0.3f).ToString());
				// Gain computed before the add, so it matches the popup: maxHP 45 gains 13 (floor
				// of 13.5) and becomes 58.
				dataSet.maxHP +=  Mathf.Floor(dataSet.maxHP* 0.3f);
				
				subStep ++;
				Invoke ("DoEvent", 2f);
				// Called after maxHP has been raised.
				player.SetMPHPBar();
				break;
			case 2:
				
				// Attack rises by 50% rounded down.
				playCenter.ShowInfoPopWindow_r(56,"#power" , Mathf.Floor(dataSet.attackPoint* 0.5f).ToString());
				// Attack 15 shows 7 (floor of 7.5) and becomes 22.
				dataSet.attackPoint +=  Mathf.Floor(dataSet.attackPoint* 0.5f);

				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 3:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
			subStep = 0;
			eventStep ++;
			// eventStep is advanced now, but the line appears only after 4 s, with clicks still
			// locked.
			Invoke ("ShowEvent", 4f);
			break;
		case 3:
			dataSet.switchList[95] = true;
			// Last event: eventStep stays put, and the FieldEvent's next event takes over.
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Moves the camera by the x/z offset between the previous and new targets, keeping its
		// height; a target 3 and 4 units away on x and z shifts it by (3,0,4).
		cameraDestination = mainCamera.transform.position + new Vector3((target.transform.position - cameraTarget.transform.position).x, 0 ,(target.transform.position - cameraTarget.transform.position).z);
		cameraTarget = target;
	}
	
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Update's arrival check starts 0.1 s after the destination is set.
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
}
