/*
 * Runs a scene about the pope at the current event point from a per-language text resource.
 * Dialogue lines wait for a mouse release, and "event:N" lines run DoEvent, which uses subStep to
 * stage each event. Stages resume from Invoke timers or from Update, which watches four things:
 * the camera glide, a direct straight-line move, a NavMeshAgent walk and a voice fade-out. Events
 * move the camera, walk the player, spawn four warriors that surround the player, and finally call
 * DoNextEvent on the current event point's FieldEvent and disable this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_pope_1 : MonoBehaviour {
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
	private bool touchLock = false;
	private bool talkOn = false;
	public int nowSpecialEventNum = 0;
	private int subStep = 0;
	
	public List<string> eventList = new List<string>(); // Event 목록
	private List<GameObject> objList = new List<GameObject>(); // Obj 목록 (출현, 소멸 대상)
	
	public Vector3 destination; // 목표점
	private bool moving = false;
	private Vector3 direction; // 진행방향
	private float speed; // 속력
	public string talkingListFile;
	private GameObject targetObj;
	/// <summary>
	/// objList[0] is the current event point's object; event 3 appends the four warriors at indices
	/// 1 to 4.
	/// </summary>
	private Vector3 iniPos, iniPos2;
	private GameObject magicTarget;
	private GameObject agentMoveTarget;
	private bool agentMoving = false;
	
	private GameObject cameraTarget;
	private bool volumeDown = false;
	private Player_play player;
	/// <summary>
	/// Last measured distance in a straight-line move, used to notice overshoot.
	/// </summary>
	private float pastDistance;
	private bool skipTalkChecking = false;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_pope_1_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();

		// TextAsset 파일을 읽는다 (eventList)
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset));
		string[] textLineList = textAsset.ToString().Split('\n');
		for(int i=0; i<textLineList.Length; i++){
			if(textLineList[i].Trim().Length > 0) eventList.Add(textLineList[i]);
		}
		
		SetEnvironment();
		ShowEvent(); // 첫 대사 말풍선을 띄운다.
	}

	void CheckSkipTalk_component(){
		if((!touchLock) && (GetComponent<FieldEvent>())){
			// When FieldEvent's current entry contains part of fileName, moves eventStep past
			// dialogue lines to the next "event" line, scanning at most 50 lines, and runs it.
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
			// Only dialogue lines release this lock after 0.5 s, so clicks cannot cut into a
			// running event.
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
		// A click advances the script, but never past the last line.
		if((!touchLock)&&Input.GetMouseButtonUp(0)&&(eventStep<eventList.Count-1)){
			eventStep ++;
			ShowEvent();
		}
		if(cameraMoving){
			// Each frame the camera covers 4 times deltaTime of the remaining gap, then snaps and
			// resumes the event once within 0.01.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4.0f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination)<0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving){
			float currDis = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 of the goal or as soon as the distance grows, which means
			// the last step overshot; either way the event resumes.
			if((currDis > 0.05f)&&(pastDistance >= currDis)){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction*Time.deltaTime*speed;
			} else {
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		// The agent move counts as arrived when remainingDistance reads exactly zero.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0f){
			DoEvent();
			agentMoving = false;
		}
		// 목소리 소리가 점점 작아진다.
		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// Volume shrinks 5% per frame; from 1.0 it passes below 0.05 after 59 frames and
				// is then set to zero.
				dataSet.audio.volume = dataSet.audio.volume*0.95f;
			} else {
				dataSet.audio.volume = 0f;
				volumeDown = false;
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){ 
		// objList[0] must be set here before event 3 appends warriors, because event 3 reads
		// indices 1 to 4.
		objList.Add(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	/// <summary>
	/// Moves tObj in a straight line at sp units per second from Update; its agent is disabled
	/// first so it does not fight the manual movement.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()) targetObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		// 말씀을 중단해달라는 시민
		case 0:
			switch(subStep){
			case 0:
				// Removing this blocker lets the scene continue, and stage 1 runs when the camera
				// reaches objList[0].
				Destroy(GameObject.Find("blockingPoint_people").gameObject);
				subStep ++;
				CameraToTarget(objList[0]);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		// 교황 뒤돌아보며 놀람
		case 1:
			objList[0].transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			subStep = 0;
			eventStep ++;
			Invoke("ShowEvent", 1f);
			break;
		case 2:
			switch(subStep){
			case 0:
				// Stage 1 runs from Update when the agent reports zero remaining distance.
				AgentMove(playerObj, GameObject.Find("eventPoint_5").transform.position);
				player.walkSpeed = 0.5f;
				player.Animate("walk", 0.2f);
				subStep ++;
				break;
			case 1:
				player.Animate("idle", 0.2f);
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 3:
			switch(subStep){
			case 0:
				for(int i=0; i<4; i++){
					// Four warriors spawn at eventPoint_0 facing 180 degrees; warrior i walks to
					// eventPoint_(i+1), so eventPoint_1 to eventPoint_4 must exist.
					GameObject warriorObj = Instantiate(Resources.Load("Play/warrior/warrior_42") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.Euler(0f, 180f, 0f))as GameObject;
					objList.Add(warriorObj);
					warriorObj.name = "warrior_"+i;
					// SetIniAnimation is turned off so the walk animation set here is kept.
					warriorObj.GetComponent<SetIniAnimation>().enabled = false;
					warriorObj.animation.Play("walk");
					warriorObj.AddComponent("NavMeshAgent");
					warriorObj.GetComponent<NavMeshAgent>().speed = 1f;
					// High acceleration lets the agents reach full speed almost at once, and the
					// small radius keeps four agents from blocking each other.
					warriorObj.GetComponent<NavMeshAgent>().acceleration = 1000f;
					warriorObj.GetComponent<NavMeshAgent>().radius = 0.05f;
					warriorObj.GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_"+(i+1)).transform.position;
				}
				subStep ++;
				Invoke("DoEvent", 3f);
				break;
				
			case 1:
				for(int i=1; i<5; i++){
					// After 3 s each warrior is stopped wherever it is by making its own position
					// the destination, then turned to face the player.
					objList[i].GetComponent<NavMeshAgent>().destination = objList[i].transform.position;
					objList[i].transform.LookAt(playerObj.transform.position);
					objList[i].animation.CrossFade("standing", 0.4f);
				}
				subStep = 0;
				eventStep ++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 4:
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
			// Disabling this component stops its Update, so no further clicks or movement checks
			// run here.
			GetComponent<Event_pope_1>().enabled = false;
			break;
		}
	}
	
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove= true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target){
		if(cameraTarget == null) cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove= true;
		cameraMoving = true;
		Vector3 distanceDiff = target.transform.position-cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position+new Vector3(distanceDiff.x, 0f, distanceDiff.z);
		cameraTarget = target;
	}
	
	void FireMagic(){
		playerObj.GetComponent<Animator>().speed = 1f;
		dataSet.PlaySound("fire_1");
		Instantiate((Resources.Load("Magic/magic_1") as GameObject), magicTarget.transform.position, Quaternion.Euler(270f, 0f, 0f));
	}
	
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// agentMoving is switched on 0.1 s later because remainingDistance can still read zero
		// right after a new destination is set, which would end the move at once.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	
	/// <summary>
	/// Speeds the player's animator to 3.2, spawns the magic circle 0.1 above the target with three
	/// textures, and calls FireMagic 0.7 s later; FireMagic restores the animator speed to 1 and
	/// spawns the magic at the same target.
	/// </summary>
	void MagicMotion(GameObject target){
		magicTarget = target;
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		GameObject magicPlanObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTarget.transform.position+new Vector3(0f, 0.1f, 0f), Quaternion.Euler(270f, 0f, 0f))as GameObject;
		magicPlanObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicPlanObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlanObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke("FireMagic", 0.7f);
	}
}
