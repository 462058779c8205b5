/*
 * Plays a scripted scene between the bird and the object attached to the current event point,
 * reading talk and "event:N" lines from a language-specific text resource. Talk lines wait for a
 * click. Event lines run DoEvent, whose stages are resumed by Update when a straight-line move or
 * camera pan completes, or by a delayed Invoke. Actions 0 and 1 send that object charging at the
 * player and then at the bird. Action 2 turns the bird. Action 3 removes the emotion icon, sets
 * dataSet.switchList[75] and calls DoNextEvent on this object's FieldEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_uglyBird_1 : MonoBehaviour {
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

	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;

	public string talkingListFile;

	GameObject targetObj;

	Vector3 iniPos;

	float pastDistance;

	bool skipTalkChecking;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_uglyBird_1_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] str = textAsset.ToString().Split('\n');
		for (int i = 0; i < str.Length; ++i) {
			if (str[i].Trim().Length > 0) {
				eventList.Add (str[i]);
			}
		}
		
		SetEnvironment ();
		ShowEvent ();
	}

	void CheckSkipTalk_component() {
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))) {
			skipTalkChecking = true;
			for (int i = 0; i < 50; ++i) {
				string[] str2 = eventList[eventStep].Split (':');
				if (str2[0] == "event") {
					skipTalkChecking = false;
					ShowEvent ();
					break;
				} else {
					++eventStep;
				}
			}
		}
	}

	void ShowEvent() {
		if (!skipTalkChecking) {
			touchLock = true;

			string[] str = eventList [eventStep].Split (':');
			if (str [0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (str [1], str [0]);
				talkOn = true;

				Invoke ("ReleaseTouchLock", 0.5f);
			} else {
				if (talkOn) {
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse (str [1]);
				DoEvent ();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (!touchLock && Input.GetMouseButtonUp (0) && eventStep < eventList.Count - 1) {
			++eventStep;
			ShowEvent ();
		}
		
		if (cameraMoving) {
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				
				DoEvent ();
			}
		}

		if (moving) {
			float betweenDistance = Vector3.Distance (targetObj.transform.position, destination);
			// A move ends within 0.05 of destination, or on the first frame the distance is larger
			// than the frame before (an overshoot). Either way speed is zeroed and DoEvent resumes
			// the current action.
			if (betweenDistance > 0.05f && pastDistance >= betweenDistance) {
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent ();
			}
		}
	}
	
	void ReleaseTouchLock() {
		touchLock = false;
	}
	
	void SetEnvironment() {
		objList.Add(GameObject.Find ("bird").gameObject);
		objList.Add(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The agent is turned off so it does not drive the transform during the move; action 3
		// turns it back on for objList[1].
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;

		pastDistance = Vector3.Distance (targetObj.transform.position, destination);
	}

	void DoEvent() {
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				// Charges at the player's position as it is at this call, at 2 units per second.
				MoveToPoint (objList [1], playerObj.transform.position, 2);
				subStep = 1;
				break;
			case 1:
				dataSet.PlaySound ("punch_1");
				playCenter.ShowEmotionPop(playerObj, 1);
				
				subStep = 2;
				// On impact it plays the punch sound and an emotion pop over the player, then
				// returns to the event point's position.
				MoveToPoint (objList [1], playCenter.nowEventPoint.transform.position, 2);
				break;
			case 2:
				subStep = 3;
				Invoke ("DoEvent", 1);
				break;
			case 3:
				// Pans to the player and turns both to face each other; when the pan ends, Update
				// runs subStep 4, which shows the next line.
				CameraToPlayer();
				objList[1].transform.LookAt (playerObj.transform.position);
				playerObj.transform.LookAt (objList[1].transform.position);
				subStep = 4;
				break;
			case 4:
				subStep = 0;
				++eventStep;
				ShowEvent ();
				break;
			}
			break;
		case 1:
			switch (subStep) {
			case 0:
				// The bird's start position is kept so subStep 3 can knock it back there after the
				// hit.
				iniPos = objList[0].transform.position;
				objList[0].transform.LookAt (objList[1].transform.position);

				// The bird walks to the scene object eventPoint_blp at 0.7 units per second.
				MoveToPoint (objList [0], GameObject.Find ("eventPoint_blp").transform.position, 0.7f);
				subStep = 1;
				break;
			case 1:
				objList[0].transform.LookAt (objList[1].transform.position);
				objList[1].transform.LookAt (objList[0].transform.position);
				
				// Both get entry 99 of fieldEventTalk_txt, and the next stage follows 3 s later.
				playCenter.ShowMiniTalkBox (objList[1], dataSet.fieldEventTalk_txt[99]);
				playCenter.ShowMiniTalkBox (objList[0], dataSet.fieldEventTalk_txt[99]);

				subStep = 2;

				Invoke ("DoEvent", 3);
				break;
			case 2:
				MoveToPoint (objList[1], objList[0].transform.position, 2);
				subStep = 3;
				break;
			case 3:
				// objList[1] has reached where the bird stood when subStep 2 began. The screen
				// shakes and the bird is knocked back to iniPos while facing the player.
				GetComponent<FieldEvent>().ShakeScreen(1, 0.02f);
				dataSet.PlaySound ("punch_1");
				playCenter.ShowEmotionPop(objList[0], 1);
				
				subStep = 4;
				objList[0].transform.LookAt (playerObj.transform.position);
				MoveToPoint (objList [0], iniPos, 2);

				GameObject emotionObj;
				// The sprite is parented to the bird so it travels with it, and named emotion_2 so
				// action 3 can find it.
				emotionObj = Instantiate (Resources.Load ("EmotionIcon/sprite_emotion_2") as GameObject, objList[0].transform.position + new Vector3(-0.1f, 0.2f, 0), Quaternion.identity) as GameObject;
				emotionObj.transform.parent = objList[0].transform;
				((GameObject)emotionObj).name = "emotion_2";
				break;
			case 4:
				objList[1].transform.LookAt (playerObj.transform.position);
				playerObj.transform.LookAt (objList[1].transform.position);

				subStep = 0;
				++eventStep;
				ShowEvent ();
				break;
			}
			break;
		case 2:
			objList[0].transform.LookAt (playerObj.transform.position);
			
			subStep = 0;
			++eventStep;
			ShowEvent ();
			break;
		case 3:
			Destroy (GameObject.Find ("emotion_2").gameObject);

			objList[0].transform.rotation = Quaternion.Euler (0, 270, 0);
			// Re-enables the agent that MoveToPoint turned off, then sets the switch and lets this
			// object's FieldEvent continue.
			objList[1].GetComponent<NavMeshAgent>().enabled = true;

			dataSet.switchList[75] = true;

			GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	void EndEvent() {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play> ().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer() {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target) {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;

		// The offset is measured from the player, and only x and z move the camera. With the
		// player at (0,0,0), the target at (2,1,4) and the camera at (0,8,-6), the destination is
		// (2,8,-2).
		Vector3 betVector3 = target.transform.position - playerObj.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(betVector3.x, 0, betVector3.z);
	}
}
