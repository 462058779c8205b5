/*
 * Plays a scripted scene from the text resource SpecialEvent/event_temar_1_ plus the DataSet
 * language: each non-blank line is either a talk line shown through PlayCenter or an "event:N"
 * line that runs action N in DoEvent. Clicks move eventStep forward once the touch lock lapses.
 * DoEvent works in stages picked by subStep, and when a camera pan finishes, Update calls it again
 * to reach the next stage. The one action here plays the player's idle_battle animation, pans the
 * camera to the player, then hands control to the FieldEvent at PlayCenter's current event point.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_temar_1 : MonoBehaviour {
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

	/// <summary>
	/// Set by every ShowEvent call and cleared only by ReleaseTouchLock; while set, Update ignores
	/// clicks and CheckSkipTalk_component does nothing.
	/// </summary>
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

	bool volumeDown;

	Player_play player;

	bool skipTalkChecking;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_temar_1_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		player = playerObj.GetComponent<Player_play>();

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
		// Runs only when the FieldEvent's current entry contains this scene's tag. For a
		// 16-character fileName, meaning a two-character language, Substring(5, 8) keeps the
		// "_temar_1" part.
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))) {
			skipTalkChecking = true;
			// Skips talk lines until an "event" line is found, checking at most 50 lines, then
			// shows that line directly so its action starts.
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

			// Lines have the form "a:b". Any first field other than "event" makes a talk line,
			// which passes its second field as ShowTalkWindow's first argument and its first field
			// as the second. "event:0" sets nowSpecialEventNum to 0 and runs DoEvent.
			string[] str = eventList [eventStep].Split (':');
			if (str [0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (str [1], str [0]);
				talkOn = true;

				// Only talk lines release the lock, after 0.5 s. An event line leaves clicks
				// blocked while its action runs.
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
			// Each frame the camera covers 4 × deltaTime of the remaining gap, about 6.7% at 60
			// fps, so it eases in. Within 0.01 it snaps to the destination, and DoEvent resumes
			// the current action.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				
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
		objList.Add(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	void DoEvent() {
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				player.Animate("idle_battle", 0.2f);
				// subStep is set before the pan starts, so the DoEvent call made on arrival runs
				// case 1.
				subStep = 1;

				CameraToPlayer();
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
	/// <summary>
	/// Pans by the horizontal offset from the previous camera target, with null counting as the
	/// player, and keeps the camera's height. With the previous target at (0,0,0), the new target
	/// at (3,5,2) and the camera at (1,10,-5), the destination is (4,10,-3).
	/// </summary>
	void CameraToTarget(GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;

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

	/// <summary>
	/// Plays magic_1 at 3.2× speed and places the magicPlan prefab 0.1 above the target with its
	/// three child textures set. FireMagic then restores speed 1 and spawns the effect 0.7 s later.
	/// </summary>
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
