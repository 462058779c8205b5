/*
 * Plays a scripted scene from a per-language text resource whose non-blank lines are either
 * dialogue or "event:N" commands. ShowEvent reads the line at eventStep and either opens a talk
 * window, after which a mouse release in Update advances eventStep, or runs DoEvent with N.
 * DoEvent uses subStep to split an event into stages, and later stages resume from Invoke timers
 * or from Update when a camera glide ends. Events 0 to 3 seat the player at a staged spot, play
 * effects around the pope object, then restore the player and call FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_popeRoom_1 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	/// <summary>
	/// Index into eventList of the line being shown or run; subStep is the stage within the current
	/// event.
	/// </summary>
	private int eventStep = 0;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// True while an event runs or for 0.5 s after a dialogue line appears, so clicks in Update
	/// cannot advance the script.
	/// </summary>
	private bool touchLock = false;
	private bool talkOn = false;
	public int nowSpecialEventNum = 0;
	private int subStep = 0;
	
	public List<string> eventList = new List<string>(); // Event 목록
	private List<GameObject> objList = new List<GameObject>(); // Obj 목록 (출현, 소멸 대상)
	
	public Vector3 destination; // 목표점
	private float speed; // 속력
	public string talkingListFile;
	private GameObject targetObj;
	
	private GameObject cameraTarget;
	private Vector3 iniPos, iniAnimalPos;
	private bool skipTalkChecking = false;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_popeRoom_1_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Setting the agent's destination to its own position stops the player where they stand
		// when the scene starts.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		// TextAsset 파일을 읽는다 (eventList)
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset));
		// Only blank lines are dropped; kept lines are not trimmed.
		string[] textLineList = textAsset.ToString().Split('\n');
		for(int i=0; i<textLineList.Length; i++){
			if(textLineList[i].Trim().Length > 0) eventList.Add(textLineList[i]);
		}
		
		SetEnvironment();
		ShowEvent(); // 첫 대사 말풍선을 띄운다.
	}

	/// <summary>
	/// When FieldEvent's current entry contains part of fileName, moves eventStep past dialogue
	/// lines to the next "event" line, scanning at most 50 lines, and runs it.
	/// </summary>
	void CheckSkipTalk_component(){
		if((!touchLock) && (GetComponent<FieldEvent>())){
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				skipTalkChecking = true;
				for(int i=0; i<50; i++){ 
					string[] tempEvent = eventList[eventStep].Split(':');
					if(tempEvent[0] == "event") { 
						skipTalkChecking = false;
						ShowEvent();
						break;
					} else {
						eventStep ++;
					}
				}
			}
		}
	}
	
	void ShowEvent(){ // 대화창을 불러오거나, 설정된 이벤트를 수행한다.
		if(!skipTalkChecking){
			// Only dialogue lines release this lock, so it stays on through a whole event until
			// the next line is shown.
			touchLock = true;
			string[] tempEvent = eventList[eventStep].Split(':');
			if(tempEvent[0] != "event"){ // 말풍선
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tempEvent[1], tempEvent[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			} else { // 이벤트 수행
				int eNum = int.Parse(tempEvent[1]);
				if(talkOn) playCenter.CloseTalkWindow();
				nowSpecialEventNum = eNum;
				DoEvent();
			}
		}
	}
	
	void Update(){
		// Clicks never move past the last line, so the final line stays on screen.
		if((!touchLock)&&Input.GetMouseButtonUp(0)&&(eventStep<eventList.Count-1)){
			eventStep ++;
			ShowEvent();
		}
		if(cameraMoving){
			// Each frame the camera covers a fraction of the remaining gap equal to 4 times
			// deltaTime; at 60 fps that is about 6.7%, which slows it as it nears the destination.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4.0f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination)<0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				// Reaching the destination resumes the current event at its next subStep.
				DoEvent();
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){ 
		objList.Add(GameObject.Find("pope").gameObject);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				// Subsequent stage 1 runs when this camera glide ends.
				CameraToTarget(objList[0]);
				playerObj.GetComponent<Player_play>().Animate("sitSleep", 0f);
				iniPos = playerObj.transform.position;
				// The agent is disabled so the direct position writes below are not overridden,
				// and the player's spot is saved for event 3.
				playerObj.GetComponent<NavMeshAgent>().enabled = false;
				if(playerObj.GetComponent<Player_play>().animal){
					iniAnimalPos = playerObj.GetComponent<Player_play>().animal.transform.position;
					playerObj.GetComponent<Player_play>().animal.transform.position = GameObject.Find("animalPos").transform.position;
				}
				playerObj.transform.position = GameObject.Find("eventPoint_under_0").transform.position;
				subStep ++;
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				// Stage 1 shows the following line after 4 s.
				Invoke("ShowEvent", 4f);
				break;
			}
			break;
		// 악마 출현
		case 1:
			switch(subStep){
			case 0:
				GameObject evilEffObj = Instantiate(Resources.Load("Effect/devilEffect") as GameObject, GameObject.Find("eventPoint_popeRoom_dEffect").transform.position, Quaternion.identity)as GameObject;
				evilEffObj.name = "evilEffect";
				dataSet.PlaySound("evil_1");
				subStep ++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				// The spawned effect is found by the name set in stage 0.
				GameObject.Find("evilEffect").GetComponent<ParticleSystem>().Stop();
				GameObject.Find("evilParticle_0").GetComponent<ParticleSystem>().Stop();
				GameObject.Find("evilParticle_1").GetComponent<ParticleSystem>().Stop();
				GameObject.Find("evilParticle_2").GetComponent<ParticleSystem>().Stop();
				subStep = 0;
				eventStep ++;
				Invoke("ShowEvent", 3f);
				break;
			}
			break;
		// 교황 뒤돌아보며 놀람
		case 2:
			playCenter.ShowEmotionPop(objList[0], 1);
			// Turns the pope to a fixed yaw of 238 degrees before the next line.
			objList[0].transform.rotation = Quaternion.Euler(0f, 238f, 0f);
			subStep = 0;
			eventStep ++;
			Invoke("ShowEvent", 2f);
			break;
		case 3:
			switch(subStep){
			case 0:
				// Stage 1 follows 2 s after the white screen starts.
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 3f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f;
				subStep ++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				playerObj.transform.position = iniPos;
				// Stage 2 runs when this camera glide reaches the player.
				CameraToPlayer();
				subStep ++;
				break;
			case 2:
				playerObj.GetComponent<Player_play>().Animate("idle", 0f);
				Destroy(objList[0]);
				playerObj.transform.position = iniPos;
				if(playerObj.GetComponent<Player_play>().animal){
					playerObj.GetComponent<Player_play>().animal.transform.position = iniAnimalPos;
				}
				playerObj.GetComponent<NavMeshAgent>().enabled = true;
				// Control passes back to FieldEvent instead of showing another line.
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}
	
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	/// <summary>
	/// Sends the camera to the player's position plus the player's cameraPosR offset and sets
	/// cameraDontMove while this script moves the camera.
	/// </summary>
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove= true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Shifts the camera by the horizontal offset from the previous target to the new one, keeping
	/// its height; the first call measures from the player. Example: player at (0,0,0), pope at
	/// (3,1,4), camera at (0,10,-5) gives a destination of (3,10,-1).
	/// </summary>
	void CameraToTarget(GameObject target){
		if(cameraTarget == null) cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove= true;
		cameraMoving = true;
		Vector3 distanceDiff = target.transform.position-cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position+new Vector3(distanceDiff.x, 0f, distanceDiff.z);
		cameraTarget = target;
	}
}
