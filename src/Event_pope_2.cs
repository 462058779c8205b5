/*
 * Plays a scripted cutscene from a text resource chosen by the current language. Each non-blank
 * line is either a "speaker:text" talk line or an "event:N" line. A mouse click advances
 * eventStep, and ShowEvent either opens the talk window or runs DoEvent with that number. DoEvent
 * is a state machine keyed by nowSpecialEventNum and subStep, and it resumes through Invoke timers
 * or through the arrival checks in Update (camera, straight-line move, NavMesh agent). Later steps
 * rely on the order objects were added to objList, and the last event hands the Michaela warrior
 * to the FieldEvent and disables this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_pope_2 : MonoBehaviour {

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// Script lines in file order with blank lines dropped; eventStep indexes into this list.
	/// </summary>
	public  List<string> eventList = new List<string>();
	/// <summary>
	/// Actors looked up by index in DoEvent: 0 is the event point's object, 1-4 are warrior_0..3,
	/// 5-8 are the dark warriors from event 2, 9 is "justice" from event 3, and 10 and 11 both hold
	/// the warrior_30 from event 12.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	/// <summary>
	/// Index of the script line now shown; it only grows, through clicks or through the end of an
	/// event.
	/// </summary>
	private int eventStep;
	private GameObject nowTalkWindow; //NPC의 말을 담고 있는 창
	private GameObject talkWindow;
	/// <summary>
	/// Blocks click advancing while true; it is released 0.5s after a talk line is shown and stays
	/// set for the whole of an event.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Progress inside the current event, reset to 0 whenever an event finishes and advances
	/// eventStep.
	/// </summary>
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;	// 대화내용 파일이름
	private GameObject targetObj;
	private Vector3 iniPos;
	/// <summary>
	/// Shared position reused from step to step by the event code.
	/// </summary>
	private Vector3 iniPos2;		//단계별로 쓰는 공용 좌표
	private GameObject agentMoveTarget;
	private bool agentMoving;
	private GameObject cameraTarget;
	private bool volumeDown;
	private Player_play player;

	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_pope_2_"+dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		
		// Loads "SpecialEvent/event_pope_2_<language>" as text.
		textAsset = (TextAsset) Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		// Splits on the newline character; lines are kept untrimmed, and only whitespace-only
		// lines are skipped below.
		string[] str = textAsset.ToString().Split("\n"[0]);

		for (int i=0; i< str.Length; i++) {
			if(str[i].Trim().Length>0){
				eventList.Add (str[i]);
			}
		}
		
		// SetEnvironment must run before ShowEvent, because the first event may index objList.
		SetEnvironment();
		ShowEvent();
	}

	private void CheckSkipTalk_component(){
		if(!touchLock){
			// Runs only when a FieldEvent on this object has, at its current step, an entry
			// containing fileName without its first five and last three characters.
			if(GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				skipTalkChecking = true;
				// Skips forward over talk lines until the next "event" line and shows it, looking
				// ahead at most 50 lines.
				for(int i=0; i < 50; i++){
					string[] _str = eventList[eventStep].Split(":"[0]);
					
					if(_str[0] != "event"){
						eventStep++;
					}
					else{
						skipTalkChecking = false;
						ShowEvent();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// While true, ShowEvent does nothing, so talk lines are not displayed during a skip.
	/// </summary>
	private bool skipTalkChecking;

	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			// Part 0 is the speaker (or "event") and part 1 is the text (or the event number).
			string[] _str = eventList[eventStep].Split(":"[0]);
			
			if(_str[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(_str[1], _str[0]);
				talkOn = true;
				// The 0.5s delay keeps the click that opened this line from also skipping it.
				Invoke ("ReleaseTouchLock", 0.5f);
			} else{
				if(talkOn){
					// Closes any open talk window before the event's animation starts.
					playCenter.CloseTalkWindow ();
				}
				nowSpecialEventNum = int.Parse(_str [1]);
				DoEvent();
			}
		}
	}

	void Update () {
		if(!touchLock){
			if(Input.GetMouseButtonUp (0)){
				// Stops at the last line, so clicking after the end leaves eventStep in range.
				if(eventStep < eventList.Count-1){
					eventStep ++;
					ShowEvent();
				}
			}
		}
		if(cameraMoving){
			// Each frame the camera covers 4·deltaTime of the remaining gap, an easing curve; at
			// 60 fps that is about 6.7% per frame.
			mainCamera.transform.position += ( cameraDestination - mainCamera.transform.position ) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f ){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				// Camera arrival is one of the ways a paused event resumes, so every
				// CameraToTarget call in DoEvent is followed by its next subStep here.
				DoEvent ();
			}
		}
		if(moving){
			float dist = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 units of the target, or as soon as the distance stops
			// shrinking. An overshoot on a fast frame therefore ends the move instead of
			// oscillating.
			if(dist > 0.05f && pastDistance >= dist){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}

		// Fires once when the agent has no distance left. agentMoving is armed only 0.1s after
		// AgentMove sets the destination.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
			DoEvent ();
			agentMoving = false;
		}

		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// Fades 5% per frame; from 1.0 it takes 59 frames to fall under 0.05 (0.95^59 ≈
				// 0.048), then snaps to 0.
				dataSet.audio.volume *= 0.95f;
			} else {
				dataSet.audio.volume = 0f;
				volumeDown = false;
			}
		}

		if(colorDown){
			if(color.color.r > 0){
				// Darkens both materials by 0.05 per channel per frame at full alpha; from r = 1
				// it takes 20 frames. Green and blue follow red, and the loop stops once red
				// reaches 0.
				color.color = new Color(color.color.r-0.05f, color.color.g-0.05f, color.color.b-0.05f,1);
				color2.color = color.color;
			} else{
				colorDown = false;
			}
		}
	}

	private void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){
		
		// Index 0 must be the event point's object, since events 2, 4, 9, 10 and 13 address it as
		// objList[0].
		objList.Add (playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		
		for(int i =0; i<4; i++){
			// Indices 1-4 are warrior_0 to warrior_3, found by name in the scene.
			objList.Add (GameObject.Find ("warrior_"+i).gameObject);
		}
		
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	
	private List<GameObject> magicTargetList = new List<GameObject>();
	private float pastDistance;

	/// <summary>
	/// Straight-line move resolved in Update. The agent is disabled so it does not fight the manual
	/// position changes, and direction is fixed at call time, so a moving target is not followed.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		// Seeds the distance that Update compares against to detect overshoot.
		pastDistance = Vector3.Distance( targetObj.transform.position, destination);
	}

	/// <summary>
	/// Each case ends by resetting subStep, incrementing eventStep and calling ShowEvent, directly
	/// or by Invoke, so the script always moves on to its next line.
	/// </summary>
	void DoEvent(){
		switch (nowSpecialEventNum){
			case -1: //치유
				switch(subStep){
				case 0:
					GameObject baseEffectObj = Instantiate (Resources.Load ("Effect/recoverEffect") as GameObject, playerObj.transform.position, Quaternion.identity) as GameObject;
					baseEffectObj.name = "springEffect_3";
					subStep ++;
					dataSet.PlaySound("warp_1");
					Invoke("DoEvent",2f);
					break;
				case 1:
					// Adds 20% of the current spellPoint, rounded down.
					playCenter.ShowInfoPopWindow_r(55, "#power", Mathf.Floor(dataSet.spellPoint * 0.2f).ToString());
					// For example, spellPoint 47 gains Floor(9.4) = 9 and becomes 56.
					dataSet.spellPoint += Mathf.Floor(dataSet.spellPoint * 0.2f);
					dataSet.nowHp = dataSet.maxHP;
					dataSet.nowMp = dataSet.maxMP;
					subStep++;
					player.SetMPHPBar();
					// subStep goes back to 0 here, so the increment just before it has no lasting
					// effect.
					subStep = 0;
					eventStep ++;
					Invoke("ShowEvent", 2f);
					break;
				}
				
				break;
			
			case 0: //목장주인 소환
				switch(subStep){
				case 0:
					for(int i=1; i<5; i++){
						objList[i].GetComponent<Animation>().Play ("run");
						objList[i].GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
						objList[i].GetComponent<NavMeshAgent>().speed = 1.2f;
					}
					
					// Gives the four warriors 1s to run toward the player before they are stopped.
					Invoke ("DoEvent", 1f);
					subStep++;
					break;
				case 1:
					for(int i=1; i<5; i++){
						objList[i].GetComponent<Animation>().CrossFade ("idle", 0.2f);
						playCenter.ShowEmotionPop(objList[i],1);
						// Setting the destination to their own position halts the agents.
						objList[i].GetComponent<NavMeshAgent>().destination = objList[i].transform.position;
						magicTargetList.Add (objList[i]);
					}
					// MagicMotion uses magicTargetList, which is filled just above; FireMagic runs
					// 0.7s later and empties it.
					MagicMotion ();
					subStep++;
					Invoke ("DoEvent", 3f);
					break;
				case 2:
					magicTargetList.Clear ();
					subStep = 0;
					eventStep++;
					ShowEvent();
					break;
				}
				break;
			//목장주인에 대한 힌트
			case 1: //교황이 놀람
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 1f);
				break;
			//목장주인 습격 시작
			case 2: //교황 악한 기운
				switch(subStep){
				case 0:
					// Named "evilEffect" so that events 9, 11 and 12 can find it by name.
					GameObject ShadowLordObj = Instantiate (Resources.Load ("Effect/devilEffect") as GameObject, GameObject.Find ("eventPoint_devilEffect_0").transform.position, Quaternion.identity) as GameObject;
					ShadowLordObj.name = "evilEffect";
					dataSet.PlaySound("evil_1");
					subStep++;
					Invoke ("DoEvent", 2f);
					break;
				case 1:
					objList[0].GetComponent<Animation>().CrossFade ("idle", 0.2f);
					dataSet.PlaySound("defUp");
					for(int j=0; j<4; j++){
						Instantiate (Resources.Load ("Magic/darkBurst") as GameObject, GameObject.Find ("darkPoint_"+j).transform.position, Quaternion.Euler(0,0,0));
						GameObject EnemyObj = Instantiate (Resources.Load ("Play/warrior/warrior_18") as GameObject, GameObject.Find ("darkPoint_"+j).transform.position, Quaternion.Euler(0,180,0)) as GameObject;
						// The four dark warriors become objList 5-8 in spawn order, which events
						// 5, 6, 7 and 13 rely on.
						objList.Add (EnemyObj);
						EnemyObj.GetComponent<Animation>()["attack"].speed = 2f;
						EnemyObj.name = "darkWarrior_"+j;
						EnemyObj.GetComponent<Animation>().Play ("walk");
						EnemyObj.AddComponent("NavMeshAgent");
						EnemyObj.GetComponent<NavMeshAgent>().speed = 0.5f;
						EnemyObj.GetComponent<NavMeshAgent>().acceleration = 1000f;
						EnemyObj.GetComponent<NavMeshAgent>().radius = 0.05f;
						EnemyObj.GetComponent<Animation>().Play ("idle");
						EnemyObj.transform.LookAt(playerObj.transform.position);
					}
					subStep++;
					Invoke ("DoEvent", 1f);
					break;
				case 2:
					for(int i=1; i<5; i++){
						objList[i].GetComponent<Animation>().CrossFade ("idle", 0.5f);
						// Warrior i faces darkPoint_(i-1), which pairs each party member with one
						// spawn point.
						objList[i].transform.LookAt(GameObject.Find ("darkPoint_"+(i-1)).transform.position);
						playCenter.ShowEmotionPop(objList[i],1);
					}
					
					subStep = 0;
					eventStep++;
					Invoke ("ShowEvent", 2f);
					break;
				}
				break;
			case 3: //정의의 미카엘라 등장
				switch(subStep){
				case 0:
					GameObject itemObj = Instantiate (Resources.Load ("Play/warrior/warrior_10") as GameObject, GameObject.Find ("eventPoint_7").transform.position, Quaternion.Euler(0,0,0)) as GameObject;
					itemObj.name = "justice";
					itemObj.GetComponent<SetIniAnimation>().enabled = false;
					// Becomes objList[9], as nothing else has been added since event 2.
					objList.Add (itemObj);
					itemObj.GetComponent<Animation>().Play ("run");
					itemObj.AddComponent("NavMeshAgent");
					itemObj.GetComponent<NavMeshAgent>().speed = 1.2f;
					itemObj.GetComponent<NavMeshAgent>().acceleration = 1000f;
					itemObj.GetComponent<NavMeshAgent>().radius = 0.05f;
					// No Invoke follows; the next subStep runs when the camera arrives in Update.
					CameraToTarget(GameObject.Find ("eventPoint_6").gameObject);
					subStep++;
					break;
				case 1:
					// The next subStep runs from Update when the agent's remaining distance
					// reaches 0.
					AgentMove(objList[9], GameObject.Find ("eventPoint_6").transform.position);
					subStep++;
					break;
				case 2:
					subStep = 0;
					eventStep++;
					objList[9].GetComponent<Animation>().CrossFade ("idle", 0.3f);
					Invoke ("ShowEvent", 1f);
					break;
				}
				break;
			case 4: //어둠의 목장주인 공격 받음
				switch(subStep){
				case 0:
					subStep++;
					CameraToTarget(objList[0]);
					break;
				case 1:
					subStep = 0;
					eventStep++;
					ShowEvent();
					break;
				}
			
				break;
			case 5: //어둠의 목장주인이 미카엘라를 공격
				switch(subStep){
				case 0:
					objList[5].GetComponent<Animation>().Play ("attack");
					subStep++;
					Invoke ("DoEvent", 0.5f);
					break;
				case 1:
					dataSet.PlaySound("punch_1");
					objList[1].GetComponent<Animation>().Play ("die");
					objList[6].GetComponent<Animation>().Play ("attack");
					subStep++;
					Invoke ("DoEvent", 0.5f);
					// fieldEventTalk_txt[295] is the same line shown above each fallen warrior.
					playCenter.ShowMiniTalkBox(objList[1],dataSet.fieldEventTalk_txt[295]);
					break;
				case 2:
					dataSet.PlaySound("punch_1");
					playCenter.ShowMiniTalkBox(objList[2],dataSet.fieldEventTalk_txt[295]);
					objList[2].GetComponent<Animation>().Play ("die");
					subStep++;
					Invoke ("DoEvent", 1f);
					break;
				case 3:
					objList[9].GetComponent<Animation>().CrossFade ("run", 0.2f);
					AgentMove(objList[9], GameObject.Find ("eventPoint_8").transform.position);
					subStep++;
					break;
				case 4:
					objList[9].GetComponent<Animation>().CrossFade ("standing", 0.2f);
					objList[9].transform.LookAt(objList[0].transform.position);
					subStep = 0;
					eventStep++;
					Invoke ("ShowEvent", 1f);
					break;
				}
				break;
			case 6: //어둠의목장주인이 미카엘라를 데이튼다.
				switch(subStep){
				case 0:
					objList[5].GetComponent<Animation>().Play ("attack");
					// The target point is objList[9]'s position at this moment; arrival triggers
					// subStep 1 through Update.
					MoveToPoint(objList[5], objList[9].transform.position, 3f);
					subStep++;
					break;
				case 1:
					dataSet.PlaySound("punch_1");
					objList[9].GetComponent<Animation>().Play ("lose");
					objList[9].transform.LookAt(objList[5].transform.position);
					// The knocked-back character slides to eventPoint_9 at speed 2, and arrival
					// ends the event.
					MoveToPoint(objList[9], GameObject.Find ("eventPoint_9").transform.position, 2f);
					subStep++;
					break;
				case 2:
					subStep = 0;
					eventStep++;
					Invoke ("ShowEvent", 1f);
					break;
				}
				break;
				
			case 7: //미카엘라를 사용함!
				for(int j=5; j<9; j++){
					magicTargetList.Add (objList[j]);
				}
				MagicMotion ();
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 4f);
				break;
				
			case 8: //적을쳐
				playCenter.ShowMiniTalkBox(objList[9],dataSet.fieldEventTalk_txt[99]);
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 2f);
				break;
			case 9: // 교황님을 흡수하는 기운
				switch(subStep){
				case 0:
					dataSet.PlaySound("evil_1");
					// A slow 0.3 speed drift; the next subStep starts only when Update sees it
					// arrive or stop closing in.
					MoveToPoint(GameObject.Find ("evilEffect").gameObject, GameObject.Find ("eventPoint_devilEffect_1").transform.position, 0.3f);
					subStep++;
					break;
				case 1:
					dataSet.PlaySound("evil_1");
					objList[0].transform.Find("smog").GetComponent<ParticleSystem>().Play ();
					colorDown = true;
					// color and color2 must be assigned before the next Update reads them; this
					// happens in the same call that sets colorDown.
					color = objList[0].transform.Find("Box001").renderer.material;
					color2 = GameObject.Find("popeHead").renderer.material;
					objList[0].GetComponent<Animation>().CrossFade ("lose", 0.2f);
					subStep = 0;
					eventStep++;
					Invoke ("ShowEvent", 3f);
					break;
				}
				
				break;
			case 10: //미카엘라 무력화. 기운이 흡수됨
				switch(subStep){
				case 0:
					MoveToPoint(objList[0], GameObject.Find ("eventPoint_10").transform.position, 1f);
					// Rotation is set after MoveToPoint, which only changes position.
					objList[0].transform.rotation = Quaternion.Euler(0,0,0);
					subStep++;
					break;
				case 1:
					subStep = 0;
					eventStep ++;
					ShowEvent();
					break;
				}
				
				break;
			case 11: //마법진 돌아가기 시작
				GameObject magicPlanObj = Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject, GameObject.Find ("eventPoint_10").transform.position, Quaternion.identity) as GameObject;
				GameObject.Find ("evilEffect").GetComponent<ParticleSystem>().Stop ();
				GameObject.Find ("evilParticle_0").GetComponent<ParticleSystem>().Stop ();
				GameObject.Find ("evilParticle_1").GetComponent<ParticleSystem>().Stop ();
				GameObject.Find ("evilParticle_2").GetComponent<ParticleSystem>().Stop ();
				// The name "springEffect_1" lets event 13 destroy this object later.
				magicPlanObj.name = "springEffect_1";
				dataSet.PlaySound("warp_1");
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 2f);
				break;
				
			case 12: //미카엘라 등장, 돌아갈 준비
				switch(subStep){
				case 0:
					Destroy (GameObject.Find ("evilEffect").gameObject);
					GameObject _itemObj = Instantiate (Resources.Load ("Play/warrior/warrior_30") as GameObject, GameObject.Find ("eventPoint_11").transform.position, Quaternion.Euler(0,0,0)) as GameObject;
					// The same object is added twice, so it sits at both index 10 and 11; the
					// later steps use 10.
					objList.Add (_itemObj);
					_itemObj.name = "warrior_30";
					objList.Add (_itemObj);
					_itemObj.GetComponent<SetIniAnimation>().enabled = false;
					_itemObj.GetComponent<Animation>().Play ("standing");
					_itemObj.AddComponent("NavMeshAgent");
					_itemObj.GetComponent<NavMeshAgent>().speed = 0.7f;
					_itemObj.GetComponent<NavMeshAgent>().acceleration = 1000f;
					_itemObj.GetComponent<NavMeshAgent>().radius = 0.05f;
					CameraToTarget(GameObject.Find ("eventPoint_6").gameObject);
					subStep++;
					break;
				case 1:
					objList[10].GetComponent<Animation>().CrossFade ("walk", 0.2f);
					AgentMove(objList[10], GameObject.Find ("eventPoint_6").transform.position);
					subStep++;
					break;
				case 2:
					objList[10].GetComponent<Animation>().CrossFade ("standing", 0.2f);
					subStep = 0;
					eventStep++;
					objList[9].transform.LookAt (objList[10].transform.position);
					objList[9].GetComponent<Animation>().CrossFade ("standing", 0.2f);
					playerObj.transform.LookAt (objList[10].transform.position);
					Invoke ("ShowEvent", 1f);
					break;
				}
				
				break;
				
			case 13: //미카엘라가 교황님을 유혹함. 빠르게 돌아가기.
				switch(subStep){
				case 0:
					CameraToTarget(objList[0]);
					playerObj.transform.rotation = Quaternion.Euler(0,0,0);
					subStep++;
					break;
				case 1:
					// The fade in Update runs for 2s before the next subStep forces volume back to
					// 1.
					volumeDown = true;
					Invoke ("DoEvent", 2f);
					subStep++;
					break;
				case 2:
					volumeDown = false;
					dataSet.StopSound ();
					dataSet.audio.volume = 1f;
					subStep++;
					dataSet.PlaySound("warp_1");
					// The characters below are removed 2.5s later, while the white screen covers
					// the switch.
					playCenter.WhiteScreenEffect (0.01f, 0.04f, 2f);
					Invoke ("DoEvent", 2.5f);
					break;
				case 3:
					for(int j=5; j<9; j++){
						// Destroys the four dark warriors; their objList slots stay but refer to
						// destroyed objects.
						Destroy(objList[j]);
					}
					objList[9].transform.rotation = Quaternion.Euler(0,0,0);
					objList[3].GetComponent<Animation>().Play ("lose");
					objList[4].GetComponent<Animation>().Play ("lose");
					AgentMove(objList[10], GameObject.Find ("eventPoint_spring").transform.position);
					objList[10].GetComponent<Animation>().Play ("walk");
					player.Animate("idle",0.2f);
					Destroy(GameObject.Find ("springEffect_1").gameObject);
					Destroy (objList[0].gameObject);
					subStep++;
					break;
				case 4:
					objList[10].GetComponent<Animation>().Play ("standing");
					objList[10].transform.rotation = Quaternion.Euler(0,0,0);
					subStep = 0;
					eventStep++;
					ShowEvent();
					
					break;
				}
				
				break;
			case 14: //미카엘라와 전투.
				playerObj.transform.rotation = Quaternion.Euler(0,0,0);
				objList[9].transform.rotation = Quaternion.Euler(0,270,0);
				objList[10].transform.rotation = Quaternion.Euler(0,180,0);
				// subStep is already 0 here, since every earlier event reset it.
				dataSet.PlayBGMSound("bg_battle_1");
				eventStep ++;
				ShowEvent();
				break;
				
			case 15: //이곳에 미카엘라 NPC 부활시킴.
				// The NPC object is handed to the FieldEvent that started this cutscene, as a
				// warrior with the given resource and ID.
				playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = objList[10];
				playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_30";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_58";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				// Disabling the component stops Update, so clicks no longer advance the script.
				GetComponent<Event_pope_2>().enabled = false;
				break;
		}
	}

	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player and reloads the FieldEvent on this
	/// same object.
	/// </summary>
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}

	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Targets the player's position plus the player's cameraPosR offset.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	/// <summary>
	/// Shifts the camera by the horizontal offset between the previous and new targets and keeps
	/// its height. Example: previous target at (0,0,0) and new one at (3,1,4) move the camera by
	/// (3,0,4). Before the first call the player counts as the previous target.
	/// </summary>
	void CameraToTarget(GameObject target){
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 posOffset = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(posOffset.x, 0, posOffset.z);
		cameraTarget = target;
	}

	void FireMagic(){
		for(int i=0; i<magicTargetList.Count; i++){
			magicTargetList[i].GetComponent<Animation>().Play ("lose");
		}
		dataSet.PlaySound("fire_1");
		// Restores the normal speed after MagicMotion raised it to 3.2 for the casting animation.
		playerObj.GetComponent<Animator>().speed = 1f;

		for(int i=0; i<magicTargetList.Count; i++){
			Instantiate (Resources.Load ("Magic/magic_1") as GameObject, magicTargetList[i].transform.position, Quaternion.Euler (270, 0, 0));
		}

		// Emptying the list keeps the next MagicMotion from reusing the same targets.
		magicTargetList.Clear ();
	}

	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Arrival checks begin only 0.1s after the destination is set.
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}

	void AgentMovingSwitchOn(){
		agentMoving = true;
	}

	void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		// The faster animator speed lasts until FireMagic resets it to 1.
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade ("magic_1", 0.2f);

		for(int i=0; i<magicTargetList.Count; i++){
			// One magic circle per target, placed 0.1 units above it and rotated to lie flat.
			GameObject magicPlanObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[i].transform.position+ new Vector3(0,0.1f,0) ,Quaternion.Euler(270,0,0)) as GameObject;
			magicPlanObj.transform.Find ("magicPlan_0").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_m#innc3f") as Texture;
			magicPlanObj.transform.Find ("magicPlan_1").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_1") as Texture;
			magicPlanObj.transform.Find ("magicPlan_2").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_2") as Texture;
		}

		Invoke ("FireMagic", 0.7f);
	}

	private bool colorDown;

	private Material color;
	private Material color2;
}
