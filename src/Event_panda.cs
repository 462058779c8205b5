using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Event_panda : MonoBehaviour {
	public List<string> eventList = new List<string>();
	
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	
	private int eventStep = 0;
	
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	
	private bool touchLock;
	
	private bool talkOn;
	public int nowSpecialEventNum = 0;
	private int subStep = 0;
	private Vector3 direction;
	private float speed;
	
	public string talkingListFile;
	private GameObject targetObj;
	
	private bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_panda_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		// Turning off path checks and pointing the agent at its own position holds the player
		// still while the event plays.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		
		
		//Read File
		textAsset = Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset)) as TextAsset;
		// Blank lines are dropped, so the fixed step numbers in DoEvent and NoFight count only
		// non-blank lines.
		string[] line = textAsset.ToString().Split('\n');
		for(int i = 0; i < line.Length; i++){
			if(line[i].Trim().Length > 0){
				eventList.Add(line[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	void CheckSkipTalk_component(){
		// For "event_panda_en", Substring(5, 6) gives "_panda". If the field event's current step
		// names this event, talk lines are passed over, up to 50 of them, and the first "event"
		// line runs. The flag keeps ShowEvent from firing during the scan.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))){
			skipTalkChecking = true;
			for(int i = 0; i < 50; i++){
				string[] text = eventList[eventStep].Split(':');
				if(text[0] != "event"){
					eventStep++;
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
			
			// Only the first two colon-separated fields are read. "event:N" selects DoEvent branch
			// N. Any other line passes field 1 as the text and field 0 as the second argument, so
			// text after a further colon is lost.
			string[] text = eventList[eventStep].Split(':');
			
			if(text[0] != "event"){	//Talk Event
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(text[1], text[0]);
				talkOn = true;
				
				// Clicks are ignored for half a second after each talk line appears.
				Invoke("ReleaseTouchLock", 0.5f);
			}else{	//Nomal Event
				if(talkOn){
					playCenter.CloseTalkWindow();	
				}
				nowSpecialEventNum = int.Parse(text[1]);
				DoEvent();
			}
		}	
	}
	
	void Update(){
		if(!touchLock){
			if(Input.GetMouseButtonUp(0)){
				// The last line never advances, so clicks stop having any effect there.
				if(eventStep < eventList.Count - 1){
					eventStep++;
					ShowEvent();
				}
			}
		}
		
		if(cameraMoving){
				// Each frame closes 4 × deltaTime of the remaining gap, about 6.7% at 60 fps,
				// which eases out. Within 0.01 the camera snaps to the destination and DoEvent
				// resumes the pending subStep.
				mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4.0f;
				
				if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
					mainCamera.transform.position = cameraDestination;
					cameraMoving = false;
					DoEvent();
				}
			}
	}
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	
	
	/* Setting environment */
	void SetEnvironment(){
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	/* Event Main */
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				CameraToTarget(this.gameObject);
				subStep++;		
				break;
			case 1:
				if(dataSet.switchList[88]){
					eventStep = 14;	
				}else if(dataSet.nowHp <= 0.0f){
					eventStep = 20;
				}else{
					eventStep++;	
				}
				subStep = 0;
				ShowEvent();
				break;
			}
			break;
		case 1:
			playCenter.CreateQuestionPanel(this.gameObject, "Fight", 75);
			dataSet.switchList[88] = true;
			// The No button is rewired to NoFight after the panel is created, so "button_no" must
			// exist by then.
			GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "NoFight";
			break;
		case 2:
			eventStep = 0;
			subStep = 0;
			// Branch 2 checks for a missing event point; branch 3 uses it directly.
			if(playCenter.nowEventPoint){
				playCenter.nowEventPoint.GetComponent<FieldEvent>().EndEvent();
			}
			break;
		case 3:
			eventStep = 0;
			subStep = 0;
			playCenter.nowEventPoint.GetComponent<FieldEvent>().EndEvent();
			break;
		}
	}
	
	void Fight(){
		// Adds 7 to addtionalTime and resets both counters. The field event advances only while
		// its step is below 5.
		dataSet.addtionalTime += 7;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 0;
		if(playCenter.nowEventPoint.GetComponent<FieldEvent>().step < 5){
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
		}
	}
	
	void NoFight(){
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 17;
		ShowEvent();
	}
	
	
	void CameraToPlayer(){
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;	
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){	
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;	
		Vector3 direct = target.transform.position - playerObj.transform.position;
		// Only the horizontal player-to-target offset is added, so the camera keeps its height
		// while it pans.
		cameraDestination = mainCamera.transform.position + new Vector3(direct.x, 0.0f, direct.z);
	}
}
