/*
 * Plays a scripted cutscene from a per-language text file in Resources/SpecialEvent, where each
 * non-blank line is either a "speaker:text" talk line or an "event:N" command. Talk lines go to
 * PlayCenter's talk window and advance on mouse release; event lines run DoEvent, a state machine
 * keyed by nowSpecialEventNum and subStep. Each step either ends at once or starts a camera pan, a
 * straight-line move or an Invoke delay, and the Update loop or the delay calls DoEvent again when
 * that finishes. The last step of an event advances eventStep and calls ShowEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_uglyBird_king_after : MonoBehaviour {

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// Non-blank script lines in file order, stored untrimmed; eventStep indexes into it.
	/// </summary>
	public List<string> eventList = new List<string>();

	/// <summary>
	/// Index 0 is the scene object named "bird", index 1 is the current event point's FieldEvent
	/// obj, both set by SetEnvironment.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();

	private List<GameObject> birdList = new List<GameObject>();

	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Set on every ShowEvent and cleared only half a second after a talk line, so clicks cannot
	/// advance the script while an event is running.
	/// </summary>
	private bool touchLock;
	private bool talkOn;

	public int nowSpecialEventNum; // 현재 스페셜 이벤트 번호

	private int subStep; // 스페셜 이벤트 내 스텝
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;

	/// <summary>
	/// Bird position saved by event 1 and reused by event 5 as its return point, so event 1 must
	/// run first.
	/// </summary>
	private Vector3 iniPos;

	/// <summary>
	/// Distance on the previous move frame, used to notice overshoot.
	/// </summary>
	private float pastDistance;

	private bool skipTalkChecking;

	// Use this for initialization
	void Start () {

		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		fileName = "event_uglyBird_king_after_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		// Pointing the agent at its own position stops any walk in progress before the cutscene
		// starts.
		playerObj.GetComponent<NavMeshAgent> ().destination = playerObj.transform.position;

		// 이벤트의 리스트를 읽어옴
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] llist = textAsset.ToString ().Split ('\n');

		for (int i = 0; i < llist.Length; i++) {
			if (llist [i].Trim ().Length > 0) {
				eventList.Add (llist [i]);
			}
		}

		SetEnvironment ();

		ShowEvent ();
	}

	void CheckSkipTalk_component(){
		
		// Runs only when unlocked and the FieldEvent's current myEvent entry contains a slice of
		// fileName.
		if (!touchLock && GetComponent<FieldEvent> () && GetComponent<FieldEvent> ().myEvent [GetComponent<FieldEvent> ().step].Contains (fileName.Substring (5, fileName.Length - 8))) {
			skipTalkChecking = true;
			// Skips past at most 50 talk lines and shows the first event line it reaches.
			for (int i = 0; i < 50; i++) {
				string[] llist = eventList [eventStep].Split (':');
				
				if (llist [0] != "event") {
					eventStep++;			
				} else {
					skipTalkChecking = false;
					ShowEvent ();
					break;
				}
			}
		}
	}
	
	void ShowEvent () {
		if (!skipTalkChecking) {
			touchLock = true;
			string[] llist = eventList [eventStep].Split (':');

			// Any first field other than "event" is treated as a talk line, and both fields are
			// passed to ShowTalkWindow.
			if (llist [0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (llist [1], llist [0]);			
				talkOn = true;
				Invoke ("ReleaseTouchLock", 0.5f);

			} else {
				if (talkOn) {
					playCenter.CloseTalkWindow ();
				}

				nowSpecialEventNum = int.Parse (llist [1]);
				DoEvent ();
			}
		}
	}


	// Update is called once per frame
	void Update () {
		// The Count-1 bound means a click never moves past the last line.
		if (!touchLock && Input.GetMouseButtonUp (0) && eventStep < eventList.Count-1) {
			eventStep++;
			ShowEvent ();
		}

		// 카메라 이동
		if (cameraMoving) {
			// Moves 4*deltaTime of the remaining gap each frame; at 50 fps that is 8% per frame,
			// so the pan eases out.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;	

			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent ();
			}
		}

		// 오브젝트 이동
		if (moving) {
			float currentDistance = Vector3.Distance (targetObj.transform.position, destination);
			// Stops within 0.05 units or as soon as distance grows, which catches overshoot. The
			// first frame passes because pastDistance starts equal to currentDistance.
			if (currentDistance > 0.05f && pastDistance >= currentDistance) {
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

	void SetEnvironment (){

		objList.Add (GameObject.Find ("bird").gameObject);	
		objList.Add (playCenter.nowEventPoint.GetComponent<FieldEvent> ().obj);
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The agent is disabled so it does not fight the manual position changes.
		if (targetObj.GetComponent<NavMeshAgent> ())
			targetObj.GetComponent<NavMeshAgent> ().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance (targetObj.transform.position, destination);
	}

	void DoEvent () {
		// Each subStep is raised before waiting, so the next callback resumes at the following
		// stage.
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				objList [1].GetComponent<Animation> ().Play ("idle");
				// Spawns 18 warriors at bPoint_0 to bPoint_17, facing the player, with agents they
				// use in event 4.
				for (int i = 0; i < 18; i++) {
					GameObject obj = Instantiate (Resources.Load("Play/Warrior/warrior_27") as GameObject, GameObject.Find ("bPoint_" + i).transform.position, Quaternion.identity) as GameObject;
					obj.transform.LookAt (playerObj.transform.position);
					obj.AddComponent<NavMeshAgent> ();
					obj.GetComponent<NavMeshAgent> ().speed = 2;
					obj.name = "bird_" + i;
					birdList.Add (obj);
				}
				CameraToTarget (GameObject.Find ("eventPoint_birdKingOut"));
				subStep++;
				break;
			case 1:
				subStep++;
				playerObj.transform.LookAt (GameObject.Find ("eventPoint_birdKingOut").transform.position);
				// Two-second pause while the emotion pop shows, then subStep 2 moves to the next
				// line.
				Invoke ("DoEvent", 2f);
				playCenter.ShowEmotionPop (playerObj, 1);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent ();
				break;
			}
			break;

		case 1:
			switch (subStep) {
			case 0:
				CameraToPlayer ();
				subStep++;
				break;
			case 1:
				// Unparents the bird so it can move on its own.
				iniPos = objList [0].transform.position;
				objList [0].transform.SetParent (null);
				playerObj.transform.LookAt (GameObject.Find ("eventPoint_bPoint_sub").transform.position);
				objList [0].transform.LookAt (GameObject.Find ("eventPoint_bPoint_sub").transform.position);
				MoveToPoint (objList [0],GameObject.Find ("eventPoint_bPoint_sub").transform.position, 0.7f);
				subStep++;
				break;
			case 2:
				objList [0].transform.rotation = Quaternion.Euler (0, 270, 0);
				subStep = 0;
				eventStep++;
				ShowEvent ();
				break;
			}
			break;

		case 2:
			switch (subStep) {
			case 0:
				// Both talk events show entry 99 and close after three seconds.
				playCenter.ShowMiniTalkBox (objList[0], dataSet.fieldEventTalk_txt[99]);
				Invoke ("DoEvent", 3f);
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep++;
				ShowEvent ();
				break;
			}
			break;

		case 3:
			switch (subStep) {
			case 0:
				playCenter.ShowMiniTalkBox (objList[1], dataSet.fieldEventTalk_txt[99]);
				Invoke ("DoEvent", 3f);
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep++;
				ShowEvent ();
				break;
			}
			break;

		case 4:
			switch (subStep) {
			case 0:
				playCenter.ShowEmotionPop (objList [1], 1);
				subStep++;
				Invoke ("DoEvent", 2f);
				// Emotion icon is parented under objList[1], so it rises with it in the next step.
				GameObject emotion = Instantiate (Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject, objList[1].transform.position + new Vector3 (-0.2f, 0.4f, 0), Quaternion.identity) as GameObject;
				emotion.transform.SetParent (objList [1].transform);
				emotion.name = "emotion_2";
				break;
			case 1:
				// Lifts objList[1] four units up while every warrior walks to bPoint_sub_2; the
				// lift's arrival finishes the event.
				MoveToPoint (objList [1], objList [1].transform.position + new Vector3 (0, 4, 0), 1.2f);
				for (int i = 0; i < birdList.Count; i++) {
					birdList [i].GetComponent<NavMeshAgent> ().destination = GameObject.Find ("eventPoint_bPoint_sub_2").transform.position;
				}
				subStep++;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent ();
				break;
			}
			break;

		case 5:
			switch (subStep) {
			case 0:				
				// Returns the bird to the position saved in event 1.
				MoveToPoint (objList[0], iniPos , 1f);
				objList [0].transform.LookAt (iniPos);
				subStep++;
				break;
			case 1:
				objList [0].transform.rotation = playerObj.transform.rotation;
				playerObj.GetComponent<Player_play> ().SetBird ();
				subStep++;
				// Leaves subStep at 2, so the next DoEvent call while the event number is still 5
				// runs the cleanup below.
				eventStep++;
				ShowEvent ();
				break;
			case 2: 				
				// Removes the lifted object and every spawned warrior, then restores the bird's
				// agent and sets switch 76 before handing control to FieldEvent.
				Destroy (objList[1]);
				for (int i = 0; i < birdList.Count; i++) {
					Destroy (birdList [i]);
				}
				objList [0].transform.rotation = playerObj.transform.rotation;
				objList[0].GetComponent<NavMeshAgent> ().enabled = true;
				dataSet.switchList [76] = true;
				GetComponent<FieldEvent> ().DoNextEvent ();
				break;
			}	
			break;
		}
	}

	/// <summary>
	/// Clears both eventing flags and reloads the FieldEvent.
	/// </summary>
	void EndEvent () {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play> ().eventing = false;
		GetComponent<FieldEvent> ().Reload ();
	}

	void CameraToPlayer (){
		// cameraDontMove is set before the pan so the player's own camera logic does not fight it.
		playerObj.GetComponent<Player_play> ().cameraDontMove = true;		
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play> ().cameraPosR;
	}
	void CameraToTarget (GameObject target) {
		playerObj.GetComponent<Player_play> ().cameraDontMove = true;		
		cameraMoving = true;
		Vector3 dir = target.transform.position - playerObj.transform.position;
		// Shifts the camera only on the horizontal plane. With the player at (0,0,0), the target
		// at (3,1,4) and the camera at (0,10,-5), the destination is (3,10,-1).
		cameraDestination = mainCamera.transform.position + new Vector3 (dir.x, 0, dir.z);
	}
}
