/*
 * Plays a scripted scene from a per-language text file in Resources/SpecialEvent. Each non-blank
 * line is either "speaker:text", shown in PlayCenter's talk window, or "event:N", which runs block
 * N of DoEvent. Mouse clicks move eventStep forward once the half-second touch lock set by
 * ShowEvent has expired. Each DoEvent block steps through subStep and is resumed either by an
 * Invoke timer or by Update when a camera pan or object move finishes. When a block is done it
 * resets subStep and calls ShowEvent for the next line.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Event_bigBlackBird_1 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	public List <string> eventList = new List <string> ();
	private List <GameObject> objList = new List <GameObject> ();
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;
	private GameObject cameraTarget;
	private Player_play player;
	private float pastDistance;
	private bool skipTalkChecking;
	
	private void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent <DataSet> ();
		fileName = "event_bigBlackBird_1_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent <PlayCenter> ();
		// Setting the agent's destination to its own position stops the player before the scene
		// starts.
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent <NavMeshAgent> ().destination = playerObj.transform.position;
		player = playerObj.GetComponent <Player_play> ();
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/"+fileName, typeof (TextAsset));
		string[] file = textAsset.ToString ().Split (new char[]{'\n'});
		for (int i = 0; i < file.Length; ++ i) {
			if (file[i].Trim ().Length > 0) {
				eventList.Add (file[i]);
			}
		}
		// SetEnvironment must run before ShowEvent so that objList[0], the field event's object,
		// exists when event block 0 destroys it.
		SetEnvironment ();
		ShowEvent ();
	}

	private void CheckSkipTalk_component () {
		if (!touchLock) {
			if (GetComponent <FieldEvent>()) {
				// Substring(5, Length-8) drops the leading "event" and the last three characters,
				// so with a two-character language "event_bigBlackBird_1_xx" becomes
				// "_bigBlackBird_1", which is looked up in the FieldEvent's current step entry.
				if (GetComponent <FieldEvent> ().myEvent [GetComponent <FieldEvent> ().step].Contains (fileName.Substring (5, fileName.Length-8))) {
					skipTalkChecking = true;
					// Skips up to 50 talk lines to reach the next "event" line; skipTalkChecking
					// blocks ShowEvent meanwhile and stays true if no event line turns up in that
					// range.
					for (int i = 0; i < 50; ++ i) {
						string[] text = eventList [eventStep].Split (new char[]{':'});
						if (text [0] != "event") {
							++ eventStep;
						} 
						else {
							skipTalkChecking = false;
							ShowEvent ();
							break;
						}
					}
				}
			}
		}
	}

	private void ShowEvent () {
		if (!skipTalkChecking) {
			touchLock = true;
			string[] text = eventList [eventStep].Split (new char[]{':'});
			if (text [0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (text [1], text [0]);
				talkOn = true;
				Invoke ("ReleaseTouchLock", 0.5f);
			} 
			else {
				if (talkOn) {
					playCenter.CloseTalkWindow ();
				}
				nowSpecialEventNum = int.Parse (text [1]);
				DoEvent ();
			}
		}
	}

	private void Update () {
		if (!touchLock) {
			if (Input.GetMouseButtonUp (0)) {
				if (eventStep < eventList.Count - 1) {
					++ eventStep;
					ShowEvent ();
				}
			}
		}
		if (cameraMoving) {
			// Each frame closes a fixed share (4 × deltaTime) of the remaining gap, so the pan
			// slows near the end; at 60 fps that is about 6.7% per frame. Within 0.01 the camera
			// snaps into place and DoEvent resumes.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4.0f;
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent ();
			}
		}
		if (moving) {
			float tDis = Vector3.Distance (targetObj.transform.position, destination);
			
			// Stops when within 0.05 or when the distance starts growing, which catches an
			// overshoot; either way DoEvent resumes the current block.
			if (tDis > 0.05f && pastDistance >= tDis) {
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent ();
			}
		}
	}

	private void ReleaseTouchLock () {
		touchLock = false;
	}

	private void SetEnvironment () {
		mainCamera = GameObject.Find ("mainCamera").gameObject;
		objList.Add (playCenter.nowEventPoint.GetComponent <FieldEvent>().obj);
	}

	private void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The agent is disabled so it does not steer the transform while this code moves it
		// directly.
		if (targetObj.GetComponent <NavMeshAgent>()) {
			targetObj.GetComponent <NavMeshAgent> ().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance (targetObj.transform.position, destination);
	}

	private void DoEvent () {
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				dataSet.PlayBGMSound ("bg_field_1");
				playCenter.WhiteScreenEffect (0.01f, 0.04f, 2.0f);
				Invoke ("DoEvent", 2.5f);
				++ subStep;
				break;
			case 1:
				// Destroy leaves the list entry in place, so the new warrior is added at index 1,
				// the index that blocks 1 and 2 use.
				Destroy (objList [0]);
				GameObject bb = Instantiate (Resources.Load ("Play/Warrior/warrior_2") as GameObject, transform.position, Quaternion.Euler (0, 270,0)) as GameObject;
				objList.Add (bb);
				objList [1].GetComponent <Animation>().Play ("lose");
				subStep = 0; ++eventStep; ShowEvent (); 
				break;  
			}
			break;
		case 1:
			switch (subStep) {
			case 0:
				// subStep 1 runs only when Update sees the camera arrive.
				CameraToTarget (objList [1]);
				++ subStep;
				break;
			case 1:
				Invoke ("DoEvent", 2.0f);
				++ subStep;
				break;
			case 2:
				playCenter.ShowEmotionPop (objList[1], 1);
				++ subStep;
				Invoke ("DoEvent", 2.0f);
				break;
			case 3:
				objList[1].GetComponent <Animation>().CrossFade ("idle", 0.2f);
				subStep = 0;
				++ eventStep;
				ShowEvent ();
				break;
			}
			break;
		case 2:
			switch (subStep) {
			case 0:
				CameraToPlayer ();
				++ subStep;
				break;
			case 1:
				dataSet.PlayBGMSound ("ed4_pr");
				dataSet.birding = true;
				player.SetBird ();
				playCenter.ShowInfoPopWindow (25);
				Destroy (objList[1]);
				// Hands control back to the FieldEvent after the bird is granted and the warrior
				// is removed.
				playCenter.nowEventPoint.GetComponent <FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}

	private void EndEvent () {
		playCenter.eventing = false;
		playerObj.GetComponent <Player_play>().eventing = false;
		GetComponent <FieldEvent> ().Reload ();
	}

	private void CameraToPlayer () {
		cameraTarget = playerObj;
		playerObj.GetComponent <Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent <Player_play>().cameraPosR;
	}

	private void CameraToTarget (GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent <Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Shifts the camera by only the horizontal offset between the previous and the new target,
		// keeping its height. For example, with the player at (0,0,0) and the target at (3,5,4),
		// the camera moves by (3,0,4). The first call measures from the player.
		Vector3 distance = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3 (distance.x, 0, distance.z);
		cameraTarget = target;
	}
}
