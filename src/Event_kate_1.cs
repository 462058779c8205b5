/*
 * Plays a scripted scene from a per-language text resource. Each non-blank line is either a talk
 * line, shown in the talk window and advanced by a mouse click, or an "event:N" line that runs
 * numbered action N in DoEvent. Timed steps (camera pan, straight-line move, navmesh walk, music
 * fade) set a flag that Update polls each frame, and Update calls DoEvent again when the step
 * finishes; subStep picks the stage to run. eventStep indexes the current line. Finished actions
 * reset subStep and do one of four things: advance to the next line, wait for the yes/no
 * callbacks, change scene, or pass control to the FieldEvent on this object. Saved switch 190
 * decides whether action 0 plays the scene or warps the player straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Event_kate_1 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// Non-blank lines of the script, in file order. eventStep is the index of the line being
	/// played.
	/// </summary>
	public List<string> eventList = new List<string>();
	private List<GameObject> objList = new List<GameObject>();
	private List<GameObject> magicTargetList = new List<GameObject>();
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// True while clicks must not advance the script. ShowEvent sets it, and only a talk line
	/// releases it, so clicks are ignored while an action runs.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage within the current action. DoEvent sets it before starting a timed step, so the next
	/// call (from Update or an Invoke) runs the following stage.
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
	/// <summary>
	/// Object the camera was last centred on. CameraToTarget pans by the offset from it to the new
	/// target.
	/// </summary>
	private GameObject cameraTarget;
	private bool volumeDown;
	private Player_play player;
	private Material color;
	private Material color2;
	private bool colorDown;
	/// <summary>
	/// Distance to the destination on the previous frame. A move ends when the distance stops
	/// shrinking, which catches a step that overshoots.
	/// </summary>
	private float pastDistance;
	/// <summary>
	/// While true, ShowEvent does nothing, so CheckSkipTalk_component can step eventStep over talk
	/// lines without displaying them.
	/// </summary>
	private bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_kate_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Setting the agent's destination to where it stands halts any walk in progress before the
		// scene takes over.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Splits on '\n' only, so lines from a file with Windows line endings keep a trailing
		// '\r'. Whitespace-only lines are dropped so they never cost a click.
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
		// Runs only when unlocked and the FieldEvent's current entry contains a slice of fileName.
		// With a two-letter language, "event_kate_1_xx" has length 15, so Substring(5, 7) gives
		// "_kate_1".
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			// Scans at most 50 lines forward from eventStep, skipping talk lines, and plays the
			// first event line it reaches.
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
			// For a talk line, the field after the first colon is passed as the first argument and
			// the field before it as the second; any further colon-separated fields are not
			// passed. For "event:3", nowSpecialEventNum becomes 3.
			string[] tempDialogueArray = eventList[eventStep].Split(":"[0]);
			if(tempDialogueArray[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tempDialogueArray[1], tempDialogueArray[0]);
				talkOn = true;
				// The lock lifts 0.5 s after a talk line appears, so the click that showed it
				// cannot also skip it.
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
		// Each click moves one line. The Count-1 bound keeps a click from stepping past the last
		// line.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			ShowEvent();
		}
		if(cameraMoving){
			// Moves 4 × deltaTime of the remaining gap each frame (about 6.7% at 60 fps), so the
			// pan slows as it closes and snaps once within 0.01.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving){
			float tempDistance = Vector3.Distance(targetObj.transform.position, destination);
			if(tempDistance > 0.05f && pastDistance >= tempDistance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				// Reached either within 0.05 of the destination or when the distance grew since
				// last frame.
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		if(agentMoving){
			// Tests remainingDistance for exactly zero; AgentMove sets this flag only after a
			// delay.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
				DoEvent();
				agentMoving = false;
			}
		}
		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// At 0.95 per frame, the volume falls from 1.0 to 0.05 or below in 59 frames. It
				// is reset to 1.0 after the sound stops, so the next track starts at full level.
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
				// Darkens both materials by 0.05 per channel per frame, with alpha held at 1. From
				// a red of 1, this takes about twenty frames.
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
		mainCamera = GameObject.Find("mainCamera").gameObject;
		
		// objList[0] is the object held by this FieldEvent; action 0 pans to it and action 2 runs
		// it to eventPoint_kate_2.
		objList.Add(GetComponent<FieldEvent>().obj);
	}
	
	private void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		// The agent is disabled so that it does not fight the direct position writes made in
		// Update.
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		// Direction is fixed here, so the object travels in a straight line at sp units per
		// second.
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	private void HelpHim(){
		playCenter.CloseWindow();
		subStep = 0;
		eventStep++;
		ShowEvent();
	}
	
	private void NoHelpHim(){
		playCenter.CloseWindow();
		subStep = 0;
		// The yes answer continues at the next line; the no answer passes over the six lines after
		// it and resumes seven lines on.
		eventStep += 7;
		ShowEvent();
	}
	
	private void DoEvent(){
		switch(nowSpecialEventNum){
			case 0:
				switch(subStep){
					case 0:
						// Action 2 sets switch 190, so on a later run this branch skips the pan.
						// It runs the player to eventPoint_kate_1 and sets subStep to 2, so
						// arrival runs the warp stage.
						if(dataSet.switchList[190] == false){
							CameraToTarget(objList[0]);
							subStep++;
						}else{
							MoveToPoint(playerObj, GameObject.Find("eventPoint_kate_1").transform.position, 1);
							subStep = 2;
							player.Animate("run", 0.2f);
						}
						break;
					case 1:
						// Reached when the pan from stage 0 finishes and Update calls DoEvent.
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
					case 2:
						player.Animate("idle", 0.2f);
						// ToKateCave changes scene 2 s later while the flash and warp effect play.
						// subStep moves to 3, which has no case here.
						Invoke("ToKateCave", 2);
						playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
						Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject, playerObj.transform.position, Quaternion.Euler(0, 0, 0));
						dataSet.PlaySound("warp_1");
						subStep++;
						break;
				}
				break;
			case 1:
				switch(subStep){
					case 0:
						CameraToPlayer();
						subStep++;
						break;
					case 1:
						// The panel calls HelpHim for yes, and the no button, found by name, is
						// rewired to NoHelpHim. Both are referenced by method-name string, so
						// renaming either method breaks the answer.
						playCenter.CreateQuestionPanel(this.gameObject, "HelpHim", 116);
						GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
						GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "NoHelpHim";
						break;
				}
				break;
			case 2:
				switch(subStep){
					case 0:
						dataSet.switchList[190] = true;
						playCenter.ShowEmotionPop(playerObj, 1);
						// The move's arrival runs stage 1 (a pan), the pan's arrival runs stage 2
						// (a walk), and the walk's arrival runs stage 3.
						MoveToPoint(objList[0], GameObject.Find("eventPoint_kate_2").transform.position, 1);
						objList[0].transform.rotation = Quaternion.Euler(0, 150, 0);
						objList[0].animation.Play("run");
						subStep++;
						break;
					case 1:
						CameraToTarget(objList[0]);
						subStep++;
						break;
					case 2:
						AgentMove(playerObj, GameObject.Find("eventPoint_kate_3").transform.position);
						player.Animate("run", 0.2f);
						subStep++;
						break;
					case 3:
						player.Animate("idle", 0.2f);
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 3:
				GameObject tempObj1 = Instantiate(Resources.Load("Effect/warpCircle_kate") as GameObject, playerObj.transform.position, Quaternion.identity) as GameObject;
				tempObj1.name = "dEffect";
				dataSet.PlaySound("magicCircle");
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2);
				break;
			case 4:
				switch(subStep){
					case 0:
						// This Invoke re-enters the action at stage 1, which changes scene the
						// same way ToKateCave does.
						Invoke("DoEvent", 2f);
						playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
						Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject, playerObj.transform.position, Quaternion.Euler(0, 0, 0));
						dataSet.PlaySound("warp_1");
						subStep++;
						break;
					case 1:
						dataSet.warpAngle = 180;
						dataSet.warpPoint = "centerPoint";
						playCenter.MoveToScene("Cave_kate_1");
						break;
				}
				break;
			case 5:
				switch(subStep){
					case 0:
						// Returns camera control to the player before the walk.
						player.cameraDontMove = false;
						AgentMove(playerObj, GameObject.Find("eventPoint_kate_4").transform.position);
						player.Animate("run", 0.2f);
						subStep++;
						break;
					case 1:
						player.Animate("idle", 0.2f);
						subStep = 0;
						// Both counters return to zero before FieldEvent takes over.
						eventStep = 0;
						GetComponent<FieldEvent>().DoNextEvent();
						break;
				}
				break;
		}
	}
	
	private void ToKateCave(){
		dataSet.warpAngle = 180;
		dataSet.warpPoint = "centerPoint";
		playCenter.MoveToScene("Cave_kate_1");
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
		// The player position plus cameraPosR gives the camera spot. cameraTarget resets to the
		// player so a later pan starts from there.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	private void CameraToTarget(GameObject target) {
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Only the horizontal offset is applied, so the camera keeps its height. For example, from
		// (0,0,0) to a target at (3,1,4), the camera moves by (3,0,4).
		Vector3 direction = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(direction.x, 0, direction.z);
		cameraTarget = target;
	}
	
	private void FireMagic(){
		for(int i=0;i<magicTargetList.Count;i++){
			magicTargetList[i].animation.Play("lose");
		}
		dataSet.PlaySound("fire_1");
		playerObj.GetComponent<Animator>().speed = 1;
		for(int i=0;i<magicTargetList.Count;i++){
			Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTargetList[i].transform.position, Quaternion.Euler(270, 0, 0));
		}
		magicTargetList.Clear();
	}
	
	private void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The delay keeps Update's zero-distance check from running until 0.2 s after the new
		// destination is set.
		Invoke("AgentMovingSwitchOn", 0.2f);
	}
	
	private void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	
	private void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		// Speeds the animator to 3.2 for the cast; FireMagic sets it back to 1 when it runs 0.7 s
		// later.
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		for(int i=0;i<magicTargetList.Count;i++){
			GameObject tempObj1 = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[i].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
			tempObj1.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
			tempObj1.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
			tempObj1.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		}
		Invoke("FireMagic", 0.7f);
	}
}
