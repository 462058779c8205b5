/*
 * Plays a scripted cutscene from a text resource, one line at a time. Start loads the lines;
 * ShowEvent puts each "speaker:text" line in the talk window and hands each "event:N" line to
 * DoEvent. A click advances eventStep once the touch lock lifts. DoEvent runs action N in stages
 * counted by subStep, and each stage either schedules the next with Invoke or sets a flag (camera
 * pan, scripted move, agent move, music fade) that Update polls before calling DoEvent again. An
 * action ends by resetting subStep, advancing eventStep and calling ShowEvent, so the script and
 * the action chain take turns driving the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Event_darkStoneCave_2 : MonoBehaviour {

	public List<string> eventList = new List<string>();//필수태그(대화명:내용 ex: 카엘: ㅇㄴㅇㄹㄴㅇㄹ)
	/// <summary>
	/// Objects spawned during the cutscene; action 1 stores the spawned warrior at index 0.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	private List<GameObject> magicTargetList = new List<GameObject>();

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	
	/// <summary>
	/// Index into eventList of the line now in play; it is advanced by clicks, by the skip routine
	/// and at the end of each action.
	/// </summary>
	private int eventStep;//다음 스텝으로 숫자하나 넘기고
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// Blocks click-advance while a line is handled; it is cleared half a second after a talk line
	/// but stays set through event actions, so clicks cannot cut an action short.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage within the current action, shared by every action, so each must reset it to 0 before
	/// returning to the script or the next action would start mid-way.
	/// </summary>
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;
	private Vector3 iniPos;
	private Vector3 iniPos2;
	private GameObject agentMoveTarget;
	private bool agentMoving;
	private GameObject cameraTarget;
	private bool volumeDown;
	private Player_play player;
	private Material color;
	private Material color2;
	private bool colorDown;
	/// <summary>
	/// Distance to the destination on the previous frame of a scripted move; a growing distance
	/// means the object overshot and ends the move.
	/// </summary>
	private float pastDistance;
	
	/// <summary>
	/// While set, ShowEvent does nothing, so the skip loop can advance eventStep without displaying
	/// each line.
	/// </summary>
	private bool skipTalkChecking;

	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_" + "darkStoneCave_2" + "_" + dataSet.language;	
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Halts the player's navigation by setting its destination to the spot it already stands
		// on.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		textAsset  = Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset)) as TextAsset;
		string[] split = textAsset.ToString().Split('\n');
		for(int i=0; i<split.Length; i++){if(split[i].Trim().Length>0){eventList.Add(split[i]);}}
		
		// The first script line is shown at once, so the cutscene begins without a click.
		SetEnvironment(); ShowEvent();
	}

	/// <summary>
	/// Fast-forwards past talk lines to the next event line when the FieldEvent's current entry
	/// names this cutscene; it examines at most 50 lines and does nothing while touch is locked.
	/// </summary>
	void CheckSkipTalk_component(){
		if(!touchLock && GetComponent<FieldEvent>()) {
			// The substring drops the leading "event" and the trailing language part; with a
			// two-letter language code, "event_darkStoneCave_2_xx" gives "_darkStoneCave_2".
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
				skipTalkChecking = true;
				for(int i=0; i<50; i++){
					string[] tmpSplit = eventList[eventStep].Split(':');
					if(tmpSplit[0] != "event"){ 
						eventStep++;
					}
						else{
							// The flag must be cleared before ShowEvent, because ShowEvent ignores
							// calls while it is set.
							skipTalkChecking = false;
							ShowEvent();
							break;
						}
				}
			}
		}
	}
	/// <summary>
	/// Text before the first colon picks the case: "event" runs the action numbered in the second
	/// field, and anything else is a speaker name with the second field as the spoken text.
	/// </summary>
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			string[] split = eventList[eventStep].Split(':');
			if(split[0] != "event"){	//다음 대화문인 경우
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(split[1], split[0]);
				talkOn = true;
				// Touch unlocks half a second after a talk line appears, so the click that opened
				// it cannot skip it at once.
				Invoke("ReleaseTouchLock", 0.5f);
			}
			else{										//이벤트인 경우
				// The window is closed only if a talk line was shown, so an event line at the very
				// start leaves alone a window that never opened.
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(split[1]);
				DoEvent();
			}
		}
	}
	void Update () {
		
		if(!touchLock && Input.GetMouseButtonUp(0)){	//클릭이벤트 처리
			// The last line is never passed, so clicks on the final line do nothing.
			if(eventStep < eventList.Count-1) {	//이벤트 처리
				eventStep++;
				ShowEvent();
			}
		}
		if(cameraMoving){
			// Eases the camera by covering 4×deltaTime of the remaining gap each frame (about 6.7%
			// at 60 fps), then snaps once within 0.01 and resumes the action.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving){
			float dis = Vector3.Distance (targetObj.transform.position, destination);
			// The move ends within 0.05 of the destination or when the distance stops shrinking;
			// at speed 10 and 60 fps each step is about 0.17, so a step can jump past the 0.05
			// window and only the growth check stops it.
			if(dis > 0.05f && pastDistance >= dis){
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		// Resumes the action once the navigation agent reports no distance left.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
			DoEvent();
			agentMoving = false;
		}
		if(volumeDown){
			// Fades the music by 5% a frame; from full volume it falls below 0.05 after 59 frames,
			// then the music stops, its name is cleared, volume returns to 1 for the next track
			// and the action resumes.
			if(dataSet.audio.volume > 0.05f){
				dataSet.audio.volume *= 0.95f;
			}
			else{
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1f;
				volumeDown = false;
				DoEvent();
			}
		}
		if(colorDown){
			// Darkens both materials together by 0.05 per channel per frame until red reaches 0,
			// about 20 frames from white; unlike the other flags this one does not call DoEvent.
			if(color.color.r > 0){
				color.color = new Color(color.color.r - 0.05f, color.color.g - 0.05f, color.color.b - 0.05f, 1);
				color2.color = color.color;
			}else{
				colorDown = false;
			}
		}
	}
	void ReleaseTouchLock(){touchLock = false;}

	void SetEnvironment(){
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	//이동명령
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		// Starts a straight-line move that Update polls; the navigation agent is disabled so it
		// does not act on the object during the direct position changes, and the direction is
		// fixed here.
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance (targetObj.transform.position, destination);
	}
	/************이벤트 소스들***********/
	void DoEvent(){
		// Runs one stage of action nowSpecialEventNum, chosen by subStep, and arranges for the
		// next call.
		switch(nowSpecialEventNum){
			case 0:
				switch(subStep){
					case 0:
						// Update calls DoEvent when the pan finishes, which runs stage 1.
						CameraToTarget(GameObject.Find("eventPoint_d2"));
						subStep++;
					break;
					case 1:
						subStep = 0;
						eventStep++;
						ShowEvent();
					break;
				}
			break;
			
			case 1:
				switch(subStep){
					case 0:
						// Stage 1 runs when Update finishes the music fade.
						volumeDown = true;
						subStep++;
					break;
					case 1:
						CameraToTarget(gameObject);
						subStep++;
					break;
					case 2:
						dataSet.PlaySound("explosion_3");
						// Clearing obj and setting the warrior fields before SetWarrior makes the
						// current event point spawn this warrior, which is then found by its
						// object name.
						playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = null;
						playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_63";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_63";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
						objList.Add(GameObject.Find("warrior_63"));
						// Places the warrior at this event object, turned 90° about Y, and turns
						// the player toward it.
						objList[0].transform.rotation = Quaternion.Euler(0, 90, 0);
						objList[0].transform.position = transform.position;
						playerObj.transform.LookAt(transform.position);
						subStep++;
						Invoke ("DoEvent", 0.5f);
					break;
					case 3:
						dataSet.PlayBGMSound("bg_battle_1");
						subStep++;
						Invoke ("DoEvent", 0.5f);
					break;
					case 4:
						dataSet.PlaySound("dragon_1");
						playCenter.ShowEmotionPop(playerObj, 1);
						subStep++;
						Invoke ("DoEvent", 2f);
					break;
					case 5:
						player.Animate("idle_battle", 0.2f);
						subStep++;
						
						player.SetMPHPBar();
						subStep=0;
						eventStep++;Invoke ("ShowEvent", 2f);
					break;
				}
			break;
			
			
			case 2:
				// Action 2 ends the cutscene by passing control to the FieldEvent on this object.
				GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	//카메라를 플레이어 위치 값으로 설정
	void CameraToPlayer(){
		// Aims the camera at the player plus its cameraPosR offset and makes the player the
		// reference point for a later CameraToTarget.
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){
		// Pans horizontally by the XZ offset between the previous and the new target and keeps the
		// camera height; from (0,0,0) to (3,2,4) the camera moves by (3,0,4). With no previous
		// target the player is used.
		if(cameraTarget == null){cameraTarget = playerObj;}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 interV =  target.transform.position- cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + 
						new Vector3(interV.x, 0f, interV.z);
		cameraTarget = target;
	}
	//매직액션
	//화염방사 이펙트
	void FireMagic(){
		// Runs 0.7 s after MagicMotion: targets play "lose", a fire effect spawns on each,
		// animator speed returns to 1, and the list is emptied so the next cast starts fresh.
		for(int i=0; i<magicTargetList.Count; i++){
			magicTargetList[i].GetComponent<Animation>().Play("lose");
		}
		dataSet.PlaySound("fire_1");
		playerObj.GetComponent<Animator>().speed = 1f;
		for(int i=0; i<magicTargetList.Count; i++){
			Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTargetList[i].transform.position, Quaternion.Euler(270, 0, 0));
		}
		magicTargetList.Clear();
	}
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The flag is set 0.1 s later so the agent can compute a path first, since
		// remainingDistance can read 0 before it has one and would resume the action at once.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	//마방진
	void MagicMotion(){
		// Plays the cast at 3.2× animator speed and lays a magic circle 0.1 above each target,
		// swapping textures on its three child planes; magicTargetList must be filled before this
		// call.
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 3.2f;		
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);	
		for(int i=0; i<magicTargetList.Count; i++){
			GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[i].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
			magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_m#innc3f") as Texture;
			magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_1") as Texture;
			magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_2") as Texture;
		}
		Invoke ("FireMagic", 0.7f);
	}
}
