/*
 * Plays a scripted cave cutscene from a per-language text resource, showing plain lines in the
 * talk window and running an event:N line as case N of DoEvent. Talk lines advance on mouse
 * release once the 0.5 s touch lock lifts. Event cases chain their phases through subStep: each
 * phase starts a camera pan, a walk, a music fade or an Invoke, and Update or Invoke calls DoEvent
 * again when it finishes. eventStep indexes the script, nowSpecialEventNum picks the case, and a
 * case that hands over to the next line resets subStep to 0 first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_darkStoneCave_5 : MonoBehaviour
{
	/// <summary>
	/// Prefix plus dataSet.language; names the resource to load and is also cut down to match
	/// FieldEvent entries.
	/// </summary>
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	/// <summary>
	/// Non-blank script lines, split on ':' into at least two fields: a talk line, or event:N.
	/// </summary>
	public List<string> eventList = new List<string>();
	/// <summary>
	/// Index of the current line; some event cases move it forward by themselves, once by nine.
	/// </summary>
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Set whenever a line is shown; only a talk line releases it 0.5 s later, so taps are ignored
	/// while an event runs.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	private int subStep;
	/// <summary>
	/// Index 0 is the FieldEvent object added by event 1, index 1 the warrior spawned by event 2.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	private List<GameObject> magicTargetList = new List<GameObject>();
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
	/// Distance on the previous frame, so a straight-line move also ends if a step carries it past
	/// the point.
	/// </summary>
	private float pastDistance;
	private bool skipTalkChecking;
	
	// Initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();						//Load DataSet
		fileName = "event_darkStoneCave_5_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();				//Load PlayCenter
		playerObj = GameObject.Find("player").gameObject;									//Load playerObj
		playCenter.movingCheck = false;
		// Stops any walk in progress by aiming the player's agent at where it already stands.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		char[] delimiters = new char[]{'\n'};
		string[] lines = textAsset.ToString().Split(delimiters);
		for (int i=0; i<lines.Length; i++) {
			// Lines with only whitespace are dropped and the others kept untrimmed, so a trailing
			// newline adds no step.
			if (lines[i].Trim().Length > 0) {
				eventList.Add(lines[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	
	
	void CheckSkipTalk_component () {
		// Substring(5, Length-8) drops the first five and last three characters, so with a
		// two-character language suffix it gives _darkStoneCave_5.
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			// Skips talk lines up to the next event line, at most 50; ShowEvent stays blocked by
			// skipTalkChecking until one is found.
			for (int i=0; i<50; i++) {
				char[] delimiters = new char[]{':'};
				string[] tmp = eventList[eventStep].Split(delimiters);
				if (tmp[0] == "event") {
					skipTalkChecking = false;
					ShowEvent();
					break;
				} else {
					eventStep++;
				}
			}
		}
	}
	
	
	
	//Show Event
	void ShowEvent () {
		if (!skipTalkChecking) {
			touchLock = true;
			char[] delimiters = new char[]{':'};
			string[] tmp = eventList[eventStep].Split(delimiters);
			if (tmp[0] != "event") {
				playCenter.skipOK = true;
				// The second field is passed first, then the first.
				playCenter.ShowTalkWindow(tmp[1], tmp[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			} else {
				// A window opened by an earlier talk line is closed before the event case runs.
				if (talkOn) {
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(tmp[1]);
				DoEvent();
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		// To Next Step
		if (!touchLock) {
			if (Input.GetMouseButtonUp(0)) {
				// Taps stop at the last line; reaching it does not end the scene.
				if (eventStep < eventList.Count-1) {
					eventStep++;
					ShowEvent();
				}
			}
		}
		
		
		// Camera Moving
		if (cameraMoving) {
			// Each frame covers 4×deltaTime of the remaining gap, about 6.7% at 60 fps, then snaps
			// within 0.01 and resumes DoEvent.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position) * Time.deltaTime * 4;
			if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		
		// 이동중이면
		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// Moves at constant speed; when a step passes the point, the object stays where that
			// step put it rather than snapping.
			if (distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		
		
		
		if (agentMoving) {
			if (agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {
				DoEvent();
				agentMoving = false;
			}
		}
		
		
		// Volume Down
		if (volumeDown) {
			// The fade runs per frame, not per second: from 1 it takes 59 frames to reach about
			// 0.0485. The next frame stops the music and puts the volume back to 1 for later
			// tracks.
			if (dataSet.audio.volume > 0.05f) {
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			} else {
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1;
				volumeDown = false;
				DoEvent();
			}
		}
		
		
		
		// Color Down
		if (colorDown) {
			// Darkens both materials by 0.05 per channel each frame until red reaches 0; alpha is
			// held at 1 and DoEvent is not resumed.
			if (color.color.r > 0) {
				color.color = new Color(color.color.r-0.05f, color.color.g-0.05f, color.color.b-0.05f, 1);
				color2.color = color.color;
			} else {
				colorDown = false;
			}
		}
		
		
	}
	
	
	
	void ReleaseTouchLock () {
		touchLock = false;
	}
	
	
	
	
	//Set Environment
	void SetEnvironment () {
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	
	
	
	/// <summary>
	/// The agent is disabled so that moving the transform directly takes over; direction is set
	/// once, so the path is a straight line.
	/// </summary>
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	
	//Do Event
	void DoEvent () {
		switch (nowSpecialEventNum)
		{
		case 0:
			switch (subStep)
			{
			case 0:
				// Fades the music first; the fade's end calls back here for a pan, and the
				// camera's arrival moves on to the next line.
				volumeDown = true;
				subStep++;
				break;
			case 1:
				CameraToTarget(GameObject.Find("justicePoint_5"));
				subStep++;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			// Must run before event 2 so that the indexes of objList match what the later cases
			// use.
			objList.Add(GetComponent<FieldEvent>().obj);
			Destroy(GameObject.Find("weapon").gameObject);
			objList[0].GetComponent<Animation>().CrossFade("battle_stance", 0.2f);
			eventStep++;
			dataSet.PlaySound("candleFire");
			ShowEvent();
			break;
		case 2:
			switch (subStep)
			{
			case 0:
				GameObject obj = Instantiate(Resources.Load("Play/Warrior/warrior_10") as GameObject, GameObject.Find("justicePoint_1").transform.position, Quaternion.Euler(0, 270, 0)) as GameObject;
				objList.Add(obj);
				obj.AddComponent("NavMeshAgent");
				obj.GetComponent<NavMeshAgent>().radius = 0.01f;
				// The high acceleration lets the agent reach its 0.7 speed almost at once.
				obj.GetComponent<NavMeshAgent>().acceleration = 500;
				obj.GetComponent<NavMeshAgent>().speed = 0.7f;
				CameraToTarget(GameObject.Find("justicePoint_1"));
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2);
				break;
			}
			break;
		case 3:
			switch (subStep)
			{
			case 0:
				// The camera follows the warrior's walk as its child until the agent arrives in
				// subStep 1.
				mainCamera.transform.SetParent(objList[1].transform);
				AgentMove(objList[1], GameObject.Find("justicePoint_2").transform.position);
				objList[1].GetComponent<Animation>().Play("walk");
				subStep++;
				break;
			case 1:
				mainCamera.transform.SetParent(null);
				objList[1].GetComponent<Animation>().Play("standing");
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4:
			// Cases 4 and 5 turn the warrior one way and then back.
			objList[1].transform.rotation = Quaternion.Euler(0, 90, 0);
			eventStep++;
			Invoke("ShowEvent", 0.5f);
			break;
		case 5:
			objList[1].transform.rotation = Quaternion.Euler(0, 270, 0);
			eventStep++;
			Invoke("ShowEvent", 0.5f);
			break;
		case 6:
			objList[0].GetComponent<Animation>().Play("lose");
			dataSet.PlayBGMSound("bg_sad");
			eventStep++;
			Invoke("ShowEvent", 3);
			break;
		case 7:
			switch (subStep)
			{
			// Cases 7 and 8 wait 2 s by calling DoEvent again, then act.
			case 0:
				subStep++;
				Invoke("DoEvent", 2);
				break;
			case 1:
				dataSet.PlaySound("sword_1");
				objList[1].GetComponent<Animation>().Play("swordOn");
				subStep = 0;
				eventStep++;
				playCenter.ShowEmotionPop(objList[0], 1);
				Invoke("ShowEvent", 3);
				break;
			}
			break;
		case 8:
			switch (subStep)
			{
			case 0:
				subStep++;
				Invoke("DoEvent", 2);
				break;
			case 1:
				dataSet.PlaySound("sword_1");
				objList[1].GetComponent<Animation>().Play("idle");
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2);
				break;
			}
			break;
		case 9:
			playCenter.ShowEmotionPop(objList[1], 1);
			eventStep++;
			Invoke("ShowEvent", 2);
			break;
		case 10:
			objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
			eventStep++;
			Invoke("ShowEvent", 3);
			break;
		case 11:
			switch (subStep)
			{
			case 0:
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				player.cameraDontMove = false;
				// The raised runSpeed stays on the player after this walk.
				if (player.runSpeed < 1) {
					player.runSpeed = 1;
				}
				player.agent.speed = player.runSpeed;
				player.Animate("walk", 0.2f);
				AgentMove(playerObj, GameObject.Find("justicePoint_3").transform.position);
				subStep++;
				break;
			case 2:
				// On arrival a fade starts, and DoEvent comes back after 3.5 s to fade the music;
				// the end of that fade triggers subStep 4.
				player.cameraDontMove = true;
				player.Animate("idle", 0.2f);
				mainCamera.transform.SetParent(null);
				Invoke("DoEvent", 3.5f);
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				// WhiteScreenEffect applies mainColor to the panel's RGB, so 0 makes this fade
				// black.
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
				subStep++;
				break;
			case 3:
				subStep++;
				volumeDown = true;
				break;
			case 4:
				eventStep++;
				subStep = 0;
				Invoke("ShowEvent", 2);
				break;
			}
			break;
		case 12:
			switch (subStep)
			{
			case 0:
				objList[1].transform.position = GameObject.Find("justicePoint_1").transform.position;
				objList[1].GetComponent<Animation>().Play("walk");
				objList[1].transform.rotation = Quaternion.Euler(0, 90, 0);
				AgentMove(objList[1], GameObject.Find("justicePoint_4").transform.position);
				objList[1].GetComponent<NavMeshAgent>().speed = 0.5f;
				subStep++;
				break;
			case 1:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
				playerObj.transform.rotation = Quaternion.Euler(0, 270, 0);
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep = 0;
				// With switchList[114] set, step k goes to k+9, skipping the next eight lines.
				if (!dataSet.switchList[114]) {
					eventStep++;
				} else {
					eventStep += 9;
				}
				Invoke("ShowEvent", 2);
				break;
			}
			break;
		// Cases 13 and 14 are the same: a dark fade, then after 2 s a new BGM, the warrior
		// destroyed and control handed back to FieldEvent.
		case 13:
			switch (subStep)
			{
			case 0:
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
				subStep++;
				Invoke("DoEvent", 2);
				break;
			case 1:
				dataSet.PlayBGMSound("ed4_pr");
				Destroy(objList[1].gameObject);
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		case 14:
			switch (subStep)
			{
			case 0:
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
				subStep++;
				Invoke("DoEvent", 2);
				break;
			case 1:
				dataSet.PlayBGMSound("ed4_pr");
				Destroy(objList[1].gameObject);
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}
	
	
	
	
	//End of event
	void EndEvent () {
		// Clears the eventing flags on PlayCenter and the player, then reloads the FieldEvent.
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	
	
	void CameraToPlayer () {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Absolute target: the player's position plus its cameraPosR offset.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	
	
	void CameraToTarget (GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Pans by the horizontal offset between targets and keeps the height: from (0,0,0) to
		// (3,1,4) moves the camera by (3,0,4).
		Vector3 targetPos= target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(targetPos.x, 0, targetPos.z);
		cameraTarget = target;
	}
	
	
	
	//FireMagic
	void FireMagic () {
		for (int i=0; i<magicTargetList.Count; i++) {
			magicTargetList[i].GetComponent<Animation>().Play("lose");
		}
		dataSet.PlaySound("fire_1");
		// Undoes the 3.2 speed set by MagicMotion.
		playerObj.GetComponent<Animator>().speed = 1.0f;
		for (int j=0; j<magicTargetList.Count; j++) {
			Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTargetList[j].transform.position, Quaternion.Euler(270, 0, 0));
		}
		magicTargetList.Clear();
	}
	
	
	
	void AgentMove (GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Gives the agent 0.1 s with its new destination before Update starts testing
		// remainingDistance for 0.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
	
	
	
	//MagicMotion
	void MagicMotion () {
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		for (int j=0; j<magicTargetList.Count; j++) {
			GameObject obj =  Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[j].transform.position+new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
			obj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
			obj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
			obj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		}
		// Effects are placed on each target, then FireMagic runs 0.7 s later on the same list.
		Invoke("FireMagic", 0.7f);
	}
}
