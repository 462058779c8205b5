/*
 * Two Unity components each play a scripted cutscene. At start each loads a text script from
 * Resources and keeps one entry per non-blank line. A line split on ':' is either a speaker and
 * text pair shown in the talk window, or "event:N", which runs case N of DoEvent. Once the touch
 * lock is released, a mouse click moves eventStep to the next line. DoEvent is a state machine
 * keyed on nowSpecialEventNum and subStep: a sub-step starts a camera pan, a move or a timed
 * Invoke, and Update or the Invoke calls DoEvent again when it finishes. The last sub-step of most
 * events resets subStep and resumes the script, and the final event hands control to the
 * FieldEvent on playCenter.nowEventPoint through DoNextEvent.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the first script. It spawns warrior_38 into the scene and shows a magic circle, and the
/// player character runs between the named runaPoint markers.
/// </summary>
public class Event_runa_1 : MonoBehaviour {
	
	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	/// <summary>
	/// Non-blank script lines in file order. eventStep is the index of the current line.
	/// </summary>
	public List<string> eventList = new List<string>();
	List<GameObject> objList = new List<GameObject>();
	TextAsset textAsset;
	GameObject mainCamera;
	
	bool cameraMoving;
	Vector3 cameraDestination;
	
	/// <summary>
	/// eventStep picks the script line and subStep picks the step inside the running event. Every
	/// event that finishes must put subStep back to 0, or the next event starts partway through its
	/// sequence.
	/// </summary>
	int eventStep;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// Blocks click advance in Update and the skip in CheckSkipTalk_component. ShowEvent sets it,
	/// and only a talk line clears it, 0.5 s later, so clicks are ignored for the whole length of
	/// an event.
	/// </summary>
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	int subStep;
	
	// moving
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	public string talkingListFile;
	GameObject targetObj;
	Vector3 iniPos;
	Vector3 iniPos2;
	
	GameObject magicTarget;
	
	GameObject agentMoveTarget;
	bool agentMoving;
	GameObject cameraTarget;
	
	bool volumeDown;
	Player_play player;
	Vector3 pos2;
	/// <summary>
	/// Distance to destination measured on the previous frame. Update stops the straight-line move
	/// as soon as this distance stops shrinking, which catches an overshoot.
	/// </summary>
	float pastDistance;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_runa_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Setting the agent's destination to its own position halts any NavMesh movement that was
		// under way when the cutscene began.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		
		
		// load Event
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string evt = textAsset.ToString();
		// Splits on '\n' only. Lines holding only whitespace are dropped, but the lines kept are
		// stored untrimmed.
		string[] eventListTemp = evt.Split(new char[]{'\n'});
		for(int i=0; i<eventListTemp.Length; i++) {
			if(eventListTemp[i].Trim().Length > 0) {
				eventList.Add(eventListTemp[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component() {
		// Substring(5, Length-8) drops the first five and last three characters. For a two-letter
		// language, "event_runa_1_xx" becomes "_runa_1". If the current FieldEvent entry names
		// this script, up to 50 talk lines are skipped and the first event line reached is run.
		// skipTalkChecking keeps ShowEvent silent while the loop runs.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			for(int i=0; i<50; i++) {
				string[] temp = eventList[eventStep].Split(new char[]{':'});
				if(temp[0] != "event") {
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	bool skipTalkChecking;
	void ShowEvent() {
		if(!skipTalkChecking) {
			touchLock = true;
			// For a talk line, temp[0] is the speaker and temp[1] the text, passed to
			// ShowTalkWindow as (text, speaker). Any text after a second colon is not shown.
			string[] temp = eventList[eventStep].Split(new char[]{':'});
			if(temp[0] != "event") {
				// Show talk
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(temp[1], temp[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				// The open talk window is closed before the event's camera or movement begins.
				if(talkOn) playCenter.CloseTalkWindow();
				//Show Event
				nowSpecialEventNum = int.Parse(temp[1]);
				DoEvent();
			}
		}
	}
	
	void Update() {
		// The Count-1 bound means a click on the last line does nothing. A script must end by
		// reaching its final event.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {
			eventStep++;
			ShowEvent();
		}
		if(cameraMoving) {
			// Eased pan: each frame covers 4·deltaTime of the remaining gap, about 6.7% at 60 fps.
			// Within 0.01 the camera snaps to the destination and DoEvent continues the current
			// event.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position)*Time.deltaTime*4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 of the destination or when the distance grows. The object
			// is not snapped onto the destination, and DoEvent runs the next sub-step.
			if(distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		// agentMoving turns on 0.1 s after AgentMove sets the destination, so arrival is not
		// tested on the frame the destination was assigned.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {
			DoEvent();
			agentMoving = false;
		}
		// Fade-out: the volume is multiplied by 0.95 each frame. From 1.0 it takes 59 frames to
		// drop below 0.05, since 0.95^59 ≈ 0.048, and then it is set to 0.
		if(volumeDown) {
			if(dataSet.audio.volume > 0.05f) {
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}
	
	void ReleaseTouchLock() {
		touchLock = false;
	}
	
	void SetEnvironment() {
		mainCamera = GameObject.Find("mainCamera").gameObject;
		
		// Cached so event 1 can turn the player back toward runaPoint_2 after running to
		// runaPoint_3.
		pos2 = GameObject.Find("runaPoint_2").transform.position;
	}
	
	/// <summary>
	/// Straight-line move driven by Update. The NavMeshAgent is disabled so it cannot fight the
	/// manual transform changes. The direction is fixed here and is not recomputed per frame.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void DoEvent() {
		switch(nowSpecialEventNum) {
		// Event 0: pans to runaHousePoint, runs the player by NavMesh to runaPoint_2, then idles
		// and resumes the script. Each arrival calls DoEvent for the next sub-step.
		case 0:
			switch(subStep) {
			case 0:
				CameraToTarget(GameObject.Find("runaHousePoint"));
				subStep++;
				break;
			case 1:
				AgentMove(playerObj, GameObject.Find("runaPoint_2").transform.position);
				player.Animate("run", 0.2f);
				subStep++;
				break;
			case 2:
				player.Animate("idle", 0.2f);
				subStep =0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		// Event 1: camera back to the player, a magic circle at runaPoint_2, an emotion pop, then
		// a dash to runaPoint_3 in battle stance facing runaPoint_2.
		case 1:
			switch(subStep) {
			case 0:
				subStep++;
				CameraToPlayer();
				break;
			case 1:
				MagicMotion(GameObject.Find("runaPoint_2"));
				subStep++;
				Invoke("DoEvent", 0.2f);
				break;
			case 2:
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 3:
				Vector3 pos = GameObject.Find("runaPoint_3").transform.position;
				player.Animate("run", 0);
				MoveToPoint(playerObj, pos, 2);
				playerObj.transform.LookAt(pos);
				// The animator runs at double speed to match the faster manual move. Sub-step 4
				// sets it back to 1.
				playerObj.GetComponent<Animator>().speed = 2;
				player.Animate("run", 0.1f);
				
				subStep++;
				break;
			case 4:
				player.Animate("idle_battle", 0);
				playerObj.transform.LookAt(pos2);
				playerObj.GetComponent<Animator>().speed = 1;
				
				subStep =0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		// Event 2: the FieldEvent at the current event point spawns warrior_38 through SetWarrior.
		// The warrior is found by name and stored as objList[0], which events 2 and 3 use.
		case 2:
			switch(subStep) {
			case 0:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_38";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_38";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
				GameObject npc = GameObject.Find("warrior_38");
				
				// Its agent is disabled so the teleport to runaPoint_0 is not overridden. It is
				// re-enabled 0.1 s later in sub-step 1.
				npc.GetComponent<NavMeshAgent>().enabled = false;
				npc.transform.position = GameObject.Find("runaPoint_0").transform.position;
				npc.transform.LookAt(GameObject.Find("runaPoint_1").transform.position);
				objList.Add(npc);
				Invoke("DoEvent", 0.1f);
				subStep++;
				break;
			case 1:
				objList[0].GetComponent<NavMeshAgent>().enabled = true;
				objList[0].GetComponent<NavMeshAgent>().speed = 0.5f;
				objList[0].GetComponent<NavMeshAgent>().destination = GameObject.Find("runaPoint_1").transform.position;
				objList[0].GetComponent<Animation>().Play("run");
				// Setting cameraTarget first makes CameraToTarget measure the pan from runaPoint_2
				// instead of from the last target.
				cameraTarget = GameObject.Find("runaPoint_2");
				CameraToTarget(GameObject.Find("runaPoint_1"));
				subStep++;
				break;
			case 2:
				AgentMove(objList[0], GameObject.Find("runaPoint_1").transform.position);
				subStep++;
				break;
			case 3:
				objList[0].GetComponent<Animation>().Play("standing");
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 4:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		// Event 3: warrior_38 moves to runaPoint_4 at speed 1.5 and then back to runaPoint_2 at
		// speed 2. Each arrival in Update advances the sub-step.
		case 3:
			switch(subStep) {
			case 0:
				CameraToTarget(GameObject.Find("runaPoint_2"));
				subStep++;
				break;
			case 1:
				objList[0].GetComponent<Animation>().Play("magic");
				Invoke("ClothSound", 0.1f);
				MoveToPoint(objList[0], GameObject.Find("runaPoint_4").transform.position, 1.5f);
				subStep++;
				break;
			case 2:
				MoveToPoint(objList[0], GameObject.Find("runaPoint_2").transform.position, 2f);
				subStep++;
				break;
			case 3:
				// Agents are turned back on because MoveToPoint disabled them. The player's was
				// disabled by the dash in event 1.
				objList[0].GetComponent<NavMeshAgent>().enabled = true;
				playerObj.GetComponent<NavMeshAgent>().enabled = true;
				objList[0].GetComponent<Animation>().Play("idle");
				dataSet.PlaySound("step_1");
				
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 4:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		// Event 4: returns the camera to the player, then resets eventStep and lets the FieldEvent
		// run its next entry.
		case 4:
			switch(subStep) {
			case 0:
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep = 0;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}
	
	void ClothSound() {
		dataSet.PlaySound("cloth_1");
	}
	
	/// <summary>
	/// Clears both eventing flags and reloads this object's FieldEvent.
	/// </summary>
	void EndEvent() {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer() {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Shifts the camera by the offset between the previous target and the new one, not to a fixed
	/// point. The height difference becomes a half-size x and z shift, and the camera height never
	/// changes. For example, dist (2, 1, 3) moves the camera by (1.5, 0, 3.5).
	/// </summary>
	void CameraToTarget(GameObject target) {
		if(cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 dist = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(dist.x - (dist.y*0.5f), 0, dist.z + (dist.y*0.5f));
		cameraTarget = target;
	}
	
	/// <summary>
	/// Runs 1 s after MagicMotion and spawns the ice effect at the stored magicTarget.
	/// </summary>
	void FireMagic() {
		dataSet.PlaySound("ice_1");
		Instantiate(Resources.Load("Magic/magic_ice_1") as GameObject, magicTarget.transform.position, Quaternion.Euler(270, 0, 0));
	}
	
	/// <summary>
	/// The next sub-step starts from Update once the agent's remainingDistance reaches 0.
	/// </summary>
	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
	
	void MagicMotion(GameObject target) {
		magicTarget = target;
		dataSet.PlaySound("magicCircle");
		// The circle is raised 0.1 above the target, and its three child renderers get their
		// textures swapped.
		GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTarget.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3i") as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke("FireMagic", 1);
	}
}

/// <summary>
/// Plays the second script, which continues from Event_runa_1. It has no straight-line moves,
/// spawns warrior_39 and fades the music out.
/// </summary>
public class Event_runa_2 : MonoBehaviour {
	
	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	public List<string> eventList = new List<string>();
	List<GameObject> objList = new List<GameObject>();
	TextAsset textAsset;
	GameObject mainCamera;
	
	bool cameraMoving;
	Vector3 cameraDestination;
	
	int eventStep;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	int subStep;
	
	public string talkingListFile;
	GameObject targetObj;
	Vector3 iniPos;
	Vector3 iniPos2;
	
	GameObject magicTarget;
	GameObject agentMoveTarget;
	
	bool agentMoving;
	GameObject cameraTarget;
	
	Player_play player;
	bool volumeDown;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_runa_2_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		
		
		// load Event
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string evt = textAsset.ToString();
		string[] eventListTemp = evt.Split(new char[]{'\n'});
		for(int i=0; i<eventListTemp.Length; i++) {
			if(eventListTemp[i].Trim().Length > 0) {
				eventList.Add(eventListTemp[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component() {
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			for(int i=0; i<50; i++) {
				string[] temp = eventList[eventStep].Split(new char[]{':'});
				if(temp[0] != "event") {
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	bool skipTalkChecking;
	void ShowEvent() {
		if(!skipTalkChecking) {
			touchLock = true;
			string[] temp = eventList[eventStep].Split(new char[]{':'});
			if(temp[0] != "event") {
				// Show talk
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(temp[1], temp[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn) playCenter.CloseTalkWindow();
				//Show Event
				nowSpecialEventNum = int.Parse(temp[1]);
				DoEvent();
			}
		}
	}
	
	void Update() {
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {
			eventStep++;
			ShowEvent();
		}
		if(cameraMoving) {
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position)*Time.deltaTime*4;
			// The snap tolerance is 0.05 here, looser than the 0.01 in Event_runa_1.
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.05f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {
			DoEvent();
			agentMoving = false;
		}
		if(volumeDown) {
			if(dataSet.audio.volume > 0.05f) {
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}
	
	void ReleaseTouchLock() {
		touchLock = false;
	}
	
	void SetEnvironment() {
		mainCamera = GameObject.Find("mainCamera").gameObject;
		// Expects warrior_38 to still be in the scene, so it becomes objList[0]. Event 3 adds
		// warrior_39 as objList[1].
		objList.Add(GameObject.Find("warrior_38").gameObject);
	}
	
	void DoEvent() {
		switch(nowSpecialEventNum) {
		// Event 0: the player idles, the camera pans to runaPoint_6, and the script resumes.
		case 0:
			switch(subStep) {
			case 0:
				player.Animate("idle", 0.2f);
				subStep++;
				Invoke("DoEvent", 0.2f);
				break;
			case 1:
				CameraToTarget(GameObject.Find("runaPoint_6"));
				subStep++;
				break;
			case 2:
				subStep =0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		// Event 1: the player walks at walk speed by NavMesh to runaPoint_5, then warrior_38 turns
		// to face the player.
		case 1:
			switch(subStep) {
			case 0:
				CameraToTarget(GameObject.Find("runaPoint_5"));
				subStep++;
				break;
			case 1:
				player.agent.speed = player.walkSpeed;
				AgentMove(playerObj, GameObject.Find("runaPoint_5").transform.position);
				player.Animate("walk", 0.2f);
				subStep++;
				break;
			case 2:
				objList[0].transform.LookAt(playerObj.transform.position);
				player.Animate("idle", 0.2f);
				subStep =0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			player.agent.speed = player.runSpeed;
			subStep = 0;
			eventStep++;
			playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
			Invoke("ShowEvent", 2);
			break;
		case 3:
			switch(subStep) {
			case 0:
				// Event 3: the music fades while warrior_39 spawns at runaPoint_7 and the player
				// is turned to yaw 180. The camera pans there. On arrival the sound stops, and
				// after 1 s the volume goes back to 1 and an emotion pop shows.
				volumeDown = true;
				subStep++;
				
				playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = null;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_39";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_39";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
				
				objList.Add(GameObject.Find("warrior_39"));
				objList[1].transform.rotation = Quaternion.Euler(0, 0, 0);
				objList[1].transform.position = GameObject.Find("runaPoint_7").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
				CameraToTarget(GameObject.Find("runaPoint_7"));
				
				break;
			case 1:
				subStep++;
				dataSet.StopSound();
				// Stops the Update fade before it can scale the volume again. The volume is
				// restored in sub-step 2.
				volumeDown = false;
				Invoke("DoEvent", 1);
				break;
			case 2:
				dataSet.audio.volume = 1;
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep =0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4:
			subStep = 0;
			eventStep = 0;
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
			break;
			
		}
	}
	
	void HelpHim() {
		playCenter.CloseWindow();
		subStep = 0;
		// A jump into the script by index. 31 and 40 refer to positions in eventList after blank
		// lines are removed, so editing the script file shifts them.
		eventStep = 31;
		ShowEvent();
	}
	
	void NoHelpHim() {
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 40;
		ShowEvent();
	}
	
	void EndEvent() {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer() {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Same relative pan as in Event_runa_1. The first call measures from the player, because
	/// cameraTarget starts null.
	/// </summary>
	void CameraToTarget(GameObject target) {
		if(cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 dist = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(dist.x - (dist.y*0.5f), 0, dist.z + (dist.y*0.5f));
		cameraTarget = target;
	}
	
	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
	
}
