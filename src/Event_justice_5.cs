/*
 * Plays a scripted scene from a per-language text resource, one step per line. Lines whose first
 * colon-separated field is not "event" are shown as talk windows and advanced by mouse clicks,
 * while "event:N" lines run case N of DoEvent. Start loads the lines, fills objList, finds the
 * camera and shows the first step. DoEvent is a two-level state machine on nowSpecialEventNum and
 * subStep: a sub-step ends by starting camera travel, a straight move, a NavMeshAgent walk or a
 * timed Invoke, and Update or the Invoke calls DoEvent again when that finishes. Each event closes
 * by resetting subStep, advancing eventStep and calling ShowEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_justice_5 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;

	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	public List<string> eventList = new List<string>();
	/// <summary>
	/// Index into eventList of the line now shown; advanced by clicks and by each finished event.
	/// </summary>
	private int eventStep;
	private List<GameObject> objList = new List<GameObject>();
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Position inside the current numbered event; each DoEvent call runs the branch for it, so it
	/// must be back at 0 before the next event starts.
	/// </summary>
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;
	private GameObject agentMoveTarget;
	private bool agentMoving;
	private GameObject cameraTarget;
	private bool volumeDown;
	private Player_play player;
	private GameObject instAnimalObj;
	/// <summary>
	/// Distance to destination on the previous frame, used by Update to stop a straight move once
	/// the object stops getting closer.
	/// </summary>
	private float pastDistance;
	bool skipTalkChecking;
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		fileName = "event_justice_5_" + dataSet.language;

		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<UnityEngine.NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play> ();
		
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		
		// Blank and whitespace-only lines are dropped so every eventList entry is a step; kept
		// lines are stored untrimmed.
		string[] str = textAsset.ToString ().Split ('\n');
		for (int i=0; i<str.Length; i++) {
			if (str [i].Trim ().Length > 0) {
				eventList.Add (str [i]);
			}
		}
		
		SetEnvironment ();
		ShowEvent ();
	}

	/// <summary>
	/// When the FieldEvent's current step contains this scene's name, taken as fileName without its
	/// first five and last three characters, jumps eventStep past talk lines to the next "event"
	/// line and runs it, scanning at most 50 lines. skipTalkChecking keeps ShowEvent idle during
	/// the scan.
	/// </summary>
	void CheckSkipTalk_component(){
		if (!touchLock && GetComponent<FieldEvent> ()) {
			if (GetComponent<FieldEvent> ().myEvent [GetComponent<FieldEvent> ().step].Contains (fileName.Substring (5, fileName.Length - 8))) {
				skipTalkChecking = true;
				for (int i = 0; i < 50; i++) {
					string[] strr = eventList [eventStep].Split (':');
					if (strr [0] != "event") {
						eventStep++;
					} else {
						skipTalkChecking = false;
						ShowEvent ();
						break;
					}
				}
			}
		}
	}

	void ShowEvent () {
		if(!skipTalkChecking){
			// Stays locked until a talk line has been shown for 0.5 seconds; event lines leave it
			// locked, so clicks cannot skip scripted actions.
			touchLock = true;
			string[] str = eventList[eventStep].Split(':');
			
			if (str [0] != "event") {
				playCenter.skipOK = true;
				// Only the text up to a second colon reaches the window, since str[1] ends at the
				// next colon.
				playCenter.ShowTalkWindow (str [1], str [0]);
				talkOn = true;
				Invoke ("ReleaseTouchLock", 0.5f);
			} else {
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				
				// int.Parse throws if the field after "event:" is not a whole number.
				nowSpecialEventNum = int.Parse(str[1]);
				DoEvent();
			}
		}
	}

	void Update () {
	
		// Clicks never move past the last line; only DoEvent can leave it.
		if (!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {

			eventStep++;
			ShowEvent();
		}
		
		if (cameraMoving) {
			// Covers 4 × deltaTime of the remaining gap each frame, an eased approach: at 60 fps
			// about 6.7% per frame, so it never lands exactly and is snapped once within 0.01.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;				
				cameraMoving = false;
				
				DoEvent();
			}
		}
		
		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// Stops within 0.05 units, or as soon as the distance grows, which ends the move when
			// speed × deltaTime overshoots the gap.
			if (distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		
		// AgentMovingSwitchOn sets the flag 0.1 seconds after the destination is given, so this
		// zero check is not read before the agent starts on the new path.
		if (agentMoving && agentMoveTarget.GetComponent<UnityEngine.NavMeshAgent>().remainingDistance == 0) {
			DoEvent();
			agentMoving = false;
		}
		
		if (volumeDown) {
			if (dataSet.audio.volume > 0.05f) {
				// Scales volume by 0.98 per frame until it falls to 0.05, then mutes and clears
				// the flag.
				dataSet.audio.volume *= 0.98f;
			} else {
				dataSet.audio.volume = 0f;
				volumeDown = false;       
			}
		}
	}
	
	void ReleaseTouchLock () {
		touchLock = false;
	}
	
	void SetEnvironment() {
		objList.Add (GetComponent<FieldEvent> ().obj);
		
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	
	/// <summary>
	/// Moves tObj in a straight line at sp units per second; its NavMeshAgent, if any, is disabled
	/// so it does not override the per-frame position change. Update calls DoEvent on arrival.
	/// </summary>
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		if ( targetObj.GetComponent<UnityEngine.NavMeshAgent> () ) {
			targetObj.GetComponent<UnityEngine.NavMeshAgent> ().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void DoEvent() {
		switch (nowSpecialEventNum) {
		case 0:
			switch(subStep){
			case 0:
				Destroy(GameObject.Find("justiceSword").gameObject);
				objList[0].GetComponent<Animation>().Play("sit");
				// Sub-step 1 runs when Update finishes this camera travel.
				CameraToTarget(objList[0]);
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
				// A ridden animal is kept in instAnimalObj and the agent slowed to 0.55 for the
				// walk; event 8 restores both.
				if(player.ridingMode){
					instAnimalObj = player.animal;
					player.SetOffAnimal();
					player.agent.speed = 0.55f;
				}
				player.Animate("walk", 0.2f);
				subStep++;
				// subStep is advanced before AgentMove so the arrival callback from Update runs
				// branch 1.
				AgentMove(playerObj, GameObject.Find ("eventPoint_jsLove_2").transform.position);
				break;
			case 1:
				player.Animate("idle", 0.2f);
				playerObj.transform.rotation = Quaternion.Euler(0f, 200f, 0f);
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 2f);
				break;
			}
			break;
		case 2:
			playCenter.ShowEmotionPop(objList[0], 1);
			objList[0].transform.rotation = Quaternion.Euler(0f, 45f, 0f);
			objList[0].GetComponent<Animation>().Play("standing");
			subStep = 0;
			eventStep++;
			Invoke ("ShowEvent", 3f);
			break;
		case 3:
			switch(subStep){
			case 0:
				player.Animate("walk", 0.2f);
				subStep++;
				AgentMove(playerObj, GameObject.Find ("eventPoint_jsLove_1").transform.position);
				break;
			case 1:
				subStep = 0;
				eventStep++;
				playerObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
				objList[0].transform.LookAt(playerObj.transform.position);
				player.Animate("sitSleep", 0.2f);
				dataSet.PlaySound("cloth_1");
				Invoke ("ShowEvent", 1f);
				break;
			}
			break;
		case 4:
			switch(subStep){
			case 0:
				// Sub-step 1 runs from the Invoke two seconds later, not from player input.
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				objList[0].GetComponent<Animation>().Play("sit");
				objList[0].transform.rotation = Quaternion.Euler(0f, 180f, 0f);
				subStep = 0;
				eventStep++;
				dataSet.PlaySound("cloth_1");
				Invoke ("ShowEvent", 2f);
				break;
			}
			break;
		case 5:
			// Swaps the player's face texture to closed eyes; event 7 loads the normal one back.
			playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load ("Illust/mapping_heroinFace_eyeClose") as Texture;
			playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
			subStep = 0;
			eventStep++;
			Invoke ("ShowEvent", 2f);
			break;
		case 6:
			playCenter.ShowBlackImagePanel("wh_jsLove_2");
			subStep = 0;
			eventStep++;
			Invoke ("ShowEvent", 4f);
			break;
		case 7:
			switch(subStep){
			case 0:
				// objList[0] is destroyed here, so later events do not use it.
				Destroy(objList[0]);
				playCenter.CloseBlackImagePanel();
				player.Animate("sitAndDown", 0.2f);
				subStep++;
				Invoke("DoEvent", 5f);
				break;
			case 1:
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load ("Illust/mapping_heroinFace_normal") as Texture;
				playCenter.ShowEmotionPop(playerObj, 1);
				player.Animate("sitSleep", 0.2f);
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 2f);
				break;
			}
			break;
		case 8:
			if(instAnimalObj){
				playerObj.SendMessage ("SetAnimlFollow", instAnimalObj);
			}
			player.Animate("idle", 0.2f);
			player.agent.speed = player.iniRunSpeed;
			// Final event: hands control back to FieldEvent, leaving subStep and eventStep as they
			// are.
			GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		
		agentMoveTarget.GetComponent<UnityEngine.NavMeshAgent> ().destination = pos;
		
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
	
	void CameraToPlayer() {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Shifts the camera by the offset from the previous cameraTarget to the new target, folding
	/// the height difference into x and z: a target 2 units higher with equal x and z gives a move
	/// of (-1, 0, 1). Storing target afterwards lets the next call measure from it.
	/// </summary>
	void CameraToTarget(GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		
		Vector3 distans = target.transform.position-cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(distans.x - distans.y * 0.5f, 0, distans.z + distans.y * 0.5f);
		
		cameraTarget = target;
	}
}
