/*
 * Plays a scripted scene from a language-specific text resource: talk lines go to PlayCenter's
 * talk window, and "event:N" lines run action N of DoEvent in stages. Update resumes an action
 * whenever a camera pan or a straight-line move finishes. Actions 0 to 3 pan to warrior_41, raise
 * and lower the bird, then lift warrior_41 five units and destroy it. Action 4 pans back to the
 * player and hands control to the event point's FieldEvent. Each finished action moves eventStep
 * forward itself and shows the next line, so consecutive actions chain without clicks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_temar_2 : MonoBehaviour {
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
	Vector3 iniPos2;
	
	GameObject magicTarget;

	GameObject agentMoveTarget;
	bool agentMoving;

	GameObject cameraTarget;

	bool volumeDown;

	float pastDistance;

	bool skipTalkChecking;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_temar_2_" + dataSet.language;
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
			if (cameraTarget == playerObj) {
				// While panning, orthographicSize steps 0.05 per frame, toward 1 when the target
				// is the player and toward 2 otherwise, until it reaches that bound. Going from 2
				// to 1 takes about 20 frames.
				if (mainCamera.camera.orthographicSize > 1) {
					mainCamera.camera.orthographicSize -= 0.05f;
				}
			} else {
				if (mainCamera.camera.orthographicSize < 2) {
					mainCamera.camera.orthographicSize += 0.05f;
				}
			}
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				
				DoEvent ();
			}
		}

		if (moving) {
			// This is the straight-line move set up by MoveToPoint. The object steps along a fixed
			// direction at speed units per second until it is within 0.05 of destination, or until
			// the last step made the distance grow (an overshoot). Then movement stops and DoEvent
			// resumes the action. pastDistance is stored before each step so the next frame can
			// compare against it.
			float betweenDistance = Vector3.Distance (targetObj.transform.position, destination);
			if (betweenDistance > 0.05f && pastDistance >= betweenDistance) {
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent ();
			}
		}

		if (agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {
			DoEvent();
			agentMoving = false;
		}

		if (volumeDown) {
			if (dataSet.audio.volume > 0.05f) {
				dataSet.audio.volume *= 0.95f;
			} else {
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}

	void ReleaseTouchLock() {
		touchLock = false;
	}

	void SetEnvironment() {
		objList.Add(GameObject.Find ("bird").gameObject);
		objList.Add(GameObject.Find ("warrior_41").gameObject);
		
		mainCamera = GameObject.Find("mainCamera").gameObject;

	}

	/// <summary>
	/// Disables the object's NavMeshAgent, if it has one, so the agent does not drive the transform
	/// during the move. The direction is fixed at the call, and pastDistance starts at the full
	/// distance.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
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
				objList[1].animation.CrossFade("idle", 0.5f);

				GetComponent<FieldEvent> ().cameraZoomIn = false;

				// subStep becomes 1 while the pan is still running, so the arrival call from
				// Update takes case 1.
				CameraToTarget(objList [1]);
				subStep = 1;
				break;
			case 1:
				subStep = 0;
				// Each action resets subStep to 0 and moves eventStep past its own event line
				// before showing the next, so the next action starts at its first stage.
				++eventStep;

				ShowEvent();
				break;
			}
			break;
		case 1:
			switch (subStep) {
			case 0:
				// Lifts the bird 1.3 units at 1.2 units per second, which takes about 1.08 s;
				// arrival calls DoEvent with subStep 1.
				MoveToPoint (objList [0], objList [0].transform.position + new Vector3(0, 1.3f, 0), 1.2f);
				subStep = 1;
				break;
			case 1:
				subStep = 0;
				++eventStep;
				// The next line appears 2 s after the bird stops. touchLock is still set from the
				// event line, so clicks are ignored meanwhile.
				Invoke ("ShowEvent", 2);
				break;
			}
			break;
		case 2:
			switch (subStep) {
			case 0:
				// Lowers the bird by the same 1.3 units, to near its height before action 1.
				MoveToPoint (objList [0], objList [0].transform.position + new Vector3(0, -1.3f, 0), 1.2f);
				subStep = 1;
				break;
			case 1:
				subStep = 0;
				++eventStep;
				ShowEvent ();
				break;
				
			}
			break;
		case 3:
			switch (subStep) {
			case 0:
				objList[1].animation.Play("magic");

				dataSet.PlaySound("cloth_1");
				
				subStep = 1;
				// Raises warrior_41 five units at speed 2, about 2.5 s, while its magic animation
				// plays.
				MoveToPoint (objList [1], objList[1].transform.position + new Vector3(0, 5, 0), 2);
				break;
			case 1:
				// warrior_41 is removed once the rise ends.
				Destroy (objList [1]);
				
				subStep = 0;
				++eventStep;
				
				ShowEvent ();
				break;
			case 2:
				subStep = 3;
				Invoke ("DoEvent", 1);
				break;
			}
			break;
		case 4:
			switch (subStep) {
			case 0:
				// Returns the camera to the player; on arrival, subStep 1 passes control to the
				// FieldEvent at PlayCenter's current event point.
				CameraToPlayer();
				subStep = 1;
				break;
			case 1:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}
	
	void EndEvent() {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play> ().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer() {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		
		// Only x and z of the offset from the last target shift the camera, so its height stays
		// fixed. The new target becomes the reference for the next pan.
		Vector3 betVector3 = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(betVector3.x, 0, betVector3.z);
		
		cameraTarget = target;
	}
	
	void FireMagic() {
		Animator anim = playerObj.GetComponent<Animator>();
		anim.speed = 1;
		
		dataSet.PlaySound("fire_1");
		Instantiate (Resources.Load ("Magic/magic_1") as GameObject, magicTarget.transform.position, Quaternion.Euler (270, 0, 0));
	}
	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		
		// Arrival checks begin 0.1 s later, so Update does not test remainingDistance in the frame
		// the destination is set.
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
	
	void MagicMotion(GameObject target) {
		magicTarget = target;
		
		dataSet.PlaySound("magicCircle");
		
		Animator anim = playerObj.GetComponent<Animator>();
		anim.speed = 3.2f;
		anim.CrossFade("magic_1", 0.2f);
		
		GameObject magicP;
		magicP = Instantiate (Resources.Load ("Magic/magicPlan") as GameObject, magicTarget.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler (270, 0, 0)) as GameObject;
		magicP.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_m#innc3f") as Texture;
		magicP.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_1") as Texture;
		magicP.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_2") as Texture;
		
		Invoke ("FireMagic", 0.7f);
	}
}
