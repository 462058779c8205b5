/*
 * Plays a scripted scene from a per-language text resource: talk lines are shown and advanced by
 * clicks, and "event:N" lines run action N in DoEvent. Timed stages either Invoke DoEvent after a
 * delay or set a flag that Update polls (camera pan, straight-line move, navmesh walk, music
 * fade). Update calls DoEvent when the polled work finishes, with subStep choosing the next stage.
 * Partway through, the current event point's FieldEvent is rebuilt as a warrior, which becomes
 * objList[0] and is moved, panned to and targeted by a spell. The last action fades the music,
 * starts battle music, passes control to FieldEvent and disables this component.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Event_kate_2 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	public List<string> eventList = new List<string>();
	/// <summary>
	/// Empty until action 1 stage 3 adds the warrior; actions 4 to 6 index objList[0] and need it
	/// there.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	/// <summary>
	/// Targets for MagicMotion; FireMagic empties it after spawning the effects.
	/// </summary>
	private List<GameObject> magicTargetList = new List<GameObject>();
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Set by ShowEvent for every line; only a talk line clears it, 0.5 s later, so clicks do
	/// nothing while an action plays.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage within the current action; it is set before a timed step starts so the callback runs
	/// the next stage.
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
	/// Last frame's distance to the destination; a move ends when this stops shrinking.
	/// </summary>
	private float pastDistance;
	private bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_kate_2_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Pointing the agent at its own position stops any walk in progress.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Split on '\n' only; whitespace-only lines are dropped so they never need a click.
		string[] tempStringArray = textAsset.ToString().Split("\n"[0]);
		for(int i=0;i<tempStringArray.Length;i++){
			if(tempStringArray[i].Trim().Length >0){
				eventList.Add(tempStringArray[i]);
			}
		}
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){
		// Runs only when unlocked and the FieldEvent's current entry contains fileName from index
		// 5 with length minus 8. For "event_kate_2_xx" (15 characters), that is "_kate_2".
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			// Steps past up to 50 talk lines without showing them, then plays the first event line
			// found.
			for(int i=0;i<50;i++){
				string[] tempDialogueArray = eventList[eventStep].Split(":"[0]);
				if(tempDialogueArray[0] != "event"){
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	void ShowEvent() {
		if(!skipTalkChecking){
			touchLock = true;
			// Talk lines pass the field after the first colon as the first argument and the field
			// before it as the second; event lines give the action number.
			string[] tempDialogueArray = eventList[eventStep].Split(":"[0]);
			if(tempDialogueArray[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tempDialogueArray[1], tempDialogueArray[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(tempDialogueArray[1]);
				DoEvent();
			}
		}
	}
	
	void Update () {
		// One line per click, and never past the last line.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			ShowEvent();
		}
		if(cameraMoving){
			// Closes 4 × deltaTime of the gap per frame, then snaps within 0.01 and calls DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving){
			float tempDistance = Vector3.Distance(targetObj.transform.position, destination);
			// Stops within 0.05 of the destination or as soon as the distance grows, which catches
			// an overshoot.
			if(tempDistance > 0.05f && pastDistance >= tempDistance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		if(agentMoving){
			// Exact-zero test on remainingDistance; AgentMove turns this on only after a 0.1 s
			// delay.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
				DoEvent();
				agentMoving = false;
			}
		}
		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// 0.95 per frame takes 59 frames from 1.0 to 0.05; volume returns to 1.0 once the
				// sound is stopped.
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			}else{
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1.0f;
				volumeDown = false;
				DoEvent();
			}
		}
		if(colorDown){
			if(color.color.r > 0.0f){
				color.color = new Color(color.color.r - 0.05f, color.color.g - 0.05f, color.color.b - 0.05f, 1);
				color2.color = color.color;
			}else{
				colorDown = false;
			}
		}
	}
	
	private void ReleaseTouchLock(){
		touchLock = false;
	}
	
	private void SetEnvironment(){
		// objList stays empty here; the warrior is added later by action 1.
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	private void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			// Disabled so the agent does not override Update's position writes; action 6 turns it
			// back on for the warrior.
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	private void DoEvent(){
		switch(nowSpecialEventNum){
			case 0:
				// Action 0 has no stages: it turns the player and shows the next line after 3 s.
				playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
                eventStep++;
				Invoke("ShowEvent", 3f);
				break;
			case 1:
				switch(subStep){
					case 0:
						playCenter.ShowEmotionPop(playerObj, 1);
						playerObj.transform.rotation = Quaternion.Euler(0, 0, 0);
						// Stage 1 comes from this Invoke, stage 2 from the pan finishing in
						// Update, and stage 3 from the Invoke after the effect.
						Invoke("DoEvent", 1.2f);
						subStep++;
						break;
					case 1:
						CameraToTarget(GameObject.Find("katePoint"));
						subStep++;
						break;
					case 2:
						GameObject tempObj1 = Instantiate(Resources.Load("Effect/recoverEffect2") as GameObject, GameObject.Find("katePoint").transform.position, Quaternion.identity) as GameObject;
						tempObj1.name = "evil_1";
						subStep++;
						dataSet.PlaySound("evil_1");
						Invoke("DoEvent", 0.5f);
						break;
					case 3:
						// Rewrites the current event point's FieldEvent as a warrior and calls
						// SetWarrior. "warrior_65" is then looked up by name straight away and
						// used by actions 4 to 6 as objList[0].
						playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = null;
						playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_65";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_65";
						playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
						objList.Add(GameObject.Find("warrior_65"));
						objList[0].transform.rotation = Quaternion.Euler(0, 180, 0);
						objList[0].transform.position = GameObject.Find("katePoint").transform.position;
                        subStep = 0;
                        eventStep++;
						// subStep is reset before the delay so the next event line starts its
						// action at stage 0.
						Invoke("ShowEvent", 2f);
						break;
				}
				break;
			case 2:
				switch(subStep){
					case 0:
						CameraToPlayer();
						subStep++;
						break;
					case 1:
						// Runs when the pan to the player ends. The name "evilEffect" lets action
						// 3 find and stop it.
						GameObject tempObj1 = Instantiate(Resources.Load("Effect/devilEffect") as GameObject, GameObject.Find("magicPoint_1").transform.position, Quaternion.identity) as GameObject;
						tempObj1.name = "evilEffect";
                        dataSet.PlaySound("evil_1");
                        subStep = 0;
                        eventStep++;
						Invoke("ShowEvent", 1f);
						break;
				}
				break;
			case 3:
				switch(subStep){
					case 0:
						subStep++;
						// Shows entry 50 of fieldEventTalk_txt above the player; the Invoke runs
						// stage 1 two seconds later.
						playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[50]);
						Invoke("DoEvent", 2f);
						break;
					case 1:
						// The main effect and three particle objects are found by name and
						// stopped.
						GameObject.Find("evilEffect").GetComponent<ParticleSystem>().Stop();
						GameObject.Find("evilParticle_0").GetComponent<ParticleSystem>().Stop();
						GameObject.Find("evilParticle_1").GetComponent<ParticleSystem>().Stop();
						GameObject.Find("evilParticle_2").GetComponent<ParticleSystem>().Stop();
						
						GameObject tempObj1 = Instantiate(Resources.Load("Effect/recoverEffect") as GameObject, playerObj.transform.position, Quaternion.identity) as GameObject;
						tempObj1.name = "springEffect_3";
						dataSet.PlaySound("warp_1");
						subStep++;
						Invoke("DoEvent", 1f);
						break;
					case 2:
						subStep = 0;
						eventStep++;
						// The next line waits 2.5 s so the recover effect can play.
						Invoke("ShowEvent", 2.5f);
						break;
				}
				break;
			case 4:
				switch(subStep){
					case 0:
						// Half a unit per second; arrival runs stage 1 (a pan), whose arrival runs
						// stage 2.
						MoveToPoint(objList[0], GameObject.Find("katePoint_2").transform.position, 0.5f);
						subStep++;
						break;
					case 1:
						CameraToTarget(objList[0]);
						subStep++;
						break;
					case 2:
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 5:
				switch(subStep){
					case 0:
						// MagicMotion schedules FireMagic 0.7 s later, and FireMagic calls
						// DoEvent, which runs stage 1.
						magicTargetList.Add(objList[0]);
						MagicMotion();
						subStep++;
						break;
					case 1:
						CameraToPlayer();
						subStep++;
						break;
					case 2:
						dataSet.PlaySound("evil_1");
						GameObject tempObj1 = Instantiate(Resources.Load("Effect/recoverEffect2") as GameObject, playerObj.transform.position, Quaternion.identity) as GameObject;
						tempObj1.name = "evil_1";
						subStep = 0;
						eventStep++;
						Invoke("ShowEvent", 1f);
						break;
				}
				break;
			case 6:
				switch(subStep){
					case 0:
						// Update fades the music and calls stage 1 once it has stopped.
						volumeDown = true;
						subStep++;
						break;
					case 1:
						dataSet.PlayBGMSound("bg_battle_1");
						// The agent was disabled by MoveToPoint in action 4.
						objList[0].GetComponent<NavMeshAgent>().enabled = true;
						GetComponent<FieldEvent>().DoNextEvent();
						// Disabling the component stops Update, so clicks and polled moves no
						// longer reach this script.
						GetComponent<Event_kate_2>().enabled = false;
						break;
				}
				break;
		}
	}
	
	private void EndEvent() {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	private void CameraToPlayer() {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	private void CameraToTarget(GameObject target) {
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 direction = target.transform.position - cameraTarget.transform.position;
		// Shifts the camera by the horizontal offset between the old and new targets; height stays
		// unchanged.
		cameraDestination = mainCamera.transform.position + new Vector3(direction.x, 0, direction.z);
		cameraTarget = target;
	}
	
	private void FireMagic(){
		dataSet.PlaySound("fire_1");
		playerObj.GetComponent<Animator>().speed = 1;
		for(int i=0;i<magicTargetList.Count;i++){
			Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTargetList[i].transform.position, Quaternion.Euler(270, 0, 0));
		}
		magicTargetList.Clear();
		// Continues the current action, so the cast advances action 5 to stage 1.
		DoEvent();
	}
	
	private void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Delays the flag so the zero-distance check does not run until 0.1 s after the
		// destination is set.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	private void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	
	private void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		// The animator runs at 3.2 during the cast; FireMagic restores 1.
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		for(int i=0;i<magicTargetList.Count;i++){
			// Spawns a circle 0.1 above each target and fills its three parts with textures.
			GameObject tempObj1 = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[i].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
			tempObj1.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
			tempObj1.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
			tempObj1.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		}
		Invoke("FireMagic", 0.7f);
	}
}
