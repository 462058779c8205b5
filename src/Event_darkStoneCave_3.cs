/*
 * Runs a scripted cutscene from a text resource: "speaker:text" lines open the talk window and
 * "event:N" lines start action N in DoEvent. Clicks advance eventStep once the touch lock lifts.
 * Each action runs in stages counted by subStep and moves on through timed Invokes or through
 * flags such as the music fade, which Update polls before calling DoEvent again. Here the actions
 * fade out the music, play two effects, strengthen the Warrior held by this object's FieldEvent
 * while popups report each gain, and finally hand over to FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Event_darkStoneCave_3 : MonoBehaviour {

	public List<string> eventList = new List<string>();//필수태그(대화명:내용 ex: 카엘: ㅇㄴㅇㄹㄴㅇㄹ)
	/// <summary>
	/// Holds objects spawned during a cutscene.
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
	/// Position in eventList; clicks, the skip loop and finished actions each move it forward.
	/// </summary>
	private int eventStep;//다음 스텝으로 숫자하나 넘기고
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// Set whenever a line is handled; only a talk line clears it, after 0.5 s, so clicks cannot
	/// advance during an action.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage counter shared by all actions; every action resets it to 0 before control returns to
	/// the script.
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
	/// Last frame's distance to the destination, used to detect an overshoot during a scripted
	/// move.
	/// </summary>
	private float pastDistance;
	
	/// <summary>
	/// Makes ShowEvent a no-op while the skip loop walks past talk lines.
	/// </summary>
	private bool skipTalkChecking;

	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_" + "darkStoneCave_3" + "_" + dataSet.language;	
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Cancels any pending player navigation by targeting its current position.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		// Loads the script for the current language; blank lines are dropped so every entry is a
		// talk or event line.
		textAsset  = Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset)) as TextAsset;
		string[] split = textAsset.ToString().Split('\n');
		for(int i=0; i<split.Length; i++){if(split[i].Trim().Length>0){eventList.Add(split[i]);}}
		
		SetEnvironment(); ShowEvent();
	}

	/// <summary>
	/// Jumps to the next event line when the FieldEvent's current entry contains this cutscene's
	/// name taken from fileName, checking at most 50 lines and only while touch is unlocked.
	/// </summary>
	void CheckSkipTalk_component(){
		if(!touchLock && GetComponent<FieldEvent>()) {
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
				skipTalkChecking = true;
				for(int i=0; i<50; i++){
					string[] tmpSplit = eventList[eventStep].Split(':');
					if(tmpSplit[0] != "event"){ 
						eventStep++;
					}
						else{
							// ShowEvent is blocked while the flag is set, so the flag is cleared
							// before it is called.
							skipTalkChecking = false;
							ShowEvent();
							break;
						}
				}
			}
		}
	}
	/// <summary>
	/// Splits the current line on ':'; "event" as the first field runs the numbered action,
	/// otherwise the line is spoken text with its speaker.
	/// </summary>
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			string[] split = eventList[eventStep].Split(':');
			if(split[0] != "event"){	//다음 대화문인 경우
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(split[1], split[0]);
				talkOn = true;
				// Touch unlocks 0.5 s after the line appears, so one click cannot open and skip it
				// together.
				Invoke("ReleaseTouchLock", 0.5f);
			}
			else{										//이벤트인 경우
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
			// Clicks stop at the final line, so eventStep never runs past the end of the list.
			if(eventStep < eventList.Count-1) {	//이벤트 처리
				eventStep++;
				ShowEvent();
			}
		}
		if(cameraMoving){
			// Closes 4×deltaTime of the camera's remaining gap per frame, then snaps within 0.01
			// and continues the action.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving){
			float dis = Vector3.Distance (targetObj.transform.position, destination);
			// Stops within 0.05 of the target or as soon as a step moves away from it, which ends
			// a move that overshoots.
			if(dis > 0.05f && pastDistance >= dis){
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		// Continues the action when the navigation agent has no distance left.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
			DoEvent();
			agentMoving = false;
		}
		if(volumeDown){
			// Scales volume by 0.95 per frame, 59 frames from 1 to below 0.05, then stops the
			// music, resets volume to 1 and continues the action.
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
			// Dims both materials by 0.05 per channel each frame until red hits 0; it ends without
			// calling DoEvent.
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
		// Direct-position move for Update to poll; the agent is switched off so it leaves the
		// object alone while it moves.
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
		switch(nowSpecialEventNum){
			// Action 0: fade out the music, then return to the script.
			case 0:
				switch(subStep){
					case 0:
						volumeDown = true;
						subStep++;
					break;
					case 1:
						// Runs when the fade finishes in Update.
						subStep = 0;
						eventStep++;
						ShowEvent();
					break;
				}
			break;
			
			
			
			case 1:
				switch(subStep){
					case 0:
						// An effect named "evil_1" at the player, then 1 s later "evil_2" at the
						// current event point, each with a sound.
						GameObject circle =(GameObject)Instantiate(Resources.Load("Effect/recoverEffect2") as GameObject, playerObj.transform.position, Quaternion.identity);
						circle.name = "evil_1";
						subStep++;
						dataSet.PlaySound("evil_1");
						Invoke ("DoEvent", 1f);
					break;
					case 1:
						GameObject circle2 =(GameObject)Instantiate(Resources.Load("Effect/recoverEffect2") as GameObject, playCenter.nowEventPoint.transform.position, Quaternion.identity);
						circle2.name = "evil_2";
						subStep++;
						dataSet.PlaySound("evil_1");
						Invoke ("DoEvent", 2f);
					break;
					case 2:
						player.Animate("idle_battle", 0.2f);
						// Each popup reports one gain, in order def, power, maxHp, two seconds
						// apart.
						playCenter.ShowInfoPopWindow_r(113, "#power", Mathf.Floor(dataSet.spellPoint).ToString());
						// Needs the FieldEvent's obj to hold a Warrior; with spellPoint 12.7 and
						// maxHP 155, def rises by 12, power by 31 and maxHp by 76.
						GetComponent<FieldEvent>().obj.GetComponent<Warrior>().def += Mathf.Floor(dataSet.spellPoint);
						GetComponent<FieldEvent>().obj.GetComponent<Warrior>().power += Mathf.Floor(dataSet.maxHP*0.2f);
						GetComponent<FieldEvent>().obj.GetComponent<Warrior>().maxHp += Mathf.Floor(dataSet.spellPoint*6f);
						// hp is set after maxHp grows, so the warrior starts at its raised full
						// health.
						GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hp = GetComponent<FieldEvent>().obj.GetComponent<Warrior>().maxHp;
						subStep++;
						Invoke ("DoEvent", 2f);
						dataSet.PlayBGMSound("bg_battle_1");
					break;
					case 3:
						playCenter.ShowInfoPopWindow_r(114, "#power", Mathf.Floor(dataSet.maxHP*0.2f).ToString());
						subStep++;
						Invoke ("DoEvent", 2f);
					break;
					case 4:
						playCenter.ShowInfoPopWindow_r(115, "#power", Mathf.Floor(dataSet.spellPoint*6f).ToString());
						// Resets the stage counter and shows the next line after 2 s, returning
						// control to the script.
						subStep=0;
						eventStep++;Invoke ("ShowEvent", 2f);
					break;
				}
			break;
			case 2:
				// Action 2 passes control to the FieldEvent on this object, ending the cutscene.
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
		// Moves the camera to the player plus cameraPosR and makes the player the reference for
		// later pans.
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){
		// Shifts the camera by the horizontal offset between the old and new target, keeping its
		// height; a missing old target defaults to the player.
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
		// Second half of MagicMotion: targets play "lose", a fire effect spawns on each, animator
		// speed returns to 1 and the target list is cleared.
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
		// Arms the arrival check 0.1 s later, after the agent has had time to compute a path,
		// since remainingDistance can read 0 before then.
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	//마방진
	void MagicMotion(){
		// Fast cast animation with a magic circle under each listed target, followed by FireMagic
		// after 0.7 s.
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
