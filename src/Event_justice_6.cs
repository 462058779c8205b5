/*
 * Runs a scripted scene from a per-language text resource, one step per line: talk lines are shown
 * and advanced by clicks, and "event:N" lines run case N of DoEvent. objList holds the scene's
 * "bird" object at index 0 and, from event 1 on, the spawned "justice" warrior at index 1, so the
 * events depend on that order. Sub-steps wait on camera travel, straight moves or timed Invokes,
 * and Update or Invoke calls DoEvent back when each finishes. The last event ends the FieldEvent
 * and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_justice_6 : MonoBehaviour {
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
	/// Index of the current line in eventList.
	/// </summary>
	private int eventStep;
	private List<GameObject> objList = new List<GameObject>();
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Step inside the current numbered event; DoEvent reads it, and each event resets it to 0
	/// before moving on.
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
	private bool helping;
	private GameObject cameraTarget;
	private bool volumeDown;
	private float pastDistance;
	private Player_play player;
	/// <summary>
	/// Scene object the player was riding when event 2 began, or null; event 4 destroys it and,
	/// when set, gives the player a new animal.
	/// </summary>
	private GameObject instAnimal;
	bool skipTalkChecking;
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		fileName = "event_justice_6_" + dataSet.language;

		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<UnityEngine.NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play> ();
		
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		
		// Empty and whitespace-only lines are skipped, so each entry is one step.
		string[] str = textAsset.ToString ().Split ('\n');
		for (int i=0; i<str.Length; i++) {
			if (str [i].Trim ().Length > 0) {
				eventList.Add (str [i]);
			}
		}
		
		SetEnvironment ();
		ShowEvent ();
	}
	
	void CheckSkipTalk_component(){
		if (!touchLock && GetComponent<FieldEvent> ()) {
			// Compares the FieldEvent's current step with fileName minus its first five and last
			// three characters; on a match it steps over up to 50 talk lines to the next "event"
			// line and runs it. skipTalkChecking keeps ShowEvent idle while scanning.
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
			// Talk lines unlock 0.5 seconds after showing; event lines stay locked, so clicks
			// cannot advance while DoEvent runs, and DoEvent moves eventStep itself.
			touchLock = true;
			string[] str = eventList[eventStep].Split(':');
			
			if (str [0] != "event") {
				playCenter.skipOK = true;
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
		
		// Clicks stop at the last line; only DoEvent can leave it.
		if (!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {
			
			eventStep++;
			ShowEvent();
		}
		
		if (cameraMoving) {
			// Each frame closes 4 × deltaTime of the remaining gap, about 6.7% at 60 fps, so the
			// camera is snapped to the target once within 0.01 and DoEvent resumes.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			
			if (Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;				
				cameraMoving = false;
				
				DoEvent();
			}
		}
		
		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			
			// Ends within 0.05 units or once the distance stops shrinking, so a frame that
			// overshoots still ends the move.
			if (distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		
		// agentMoving is set 0.1 seconds after AgentMove, so remainingDistance is not read before
		// the new path applies.
		if (agentMoving && agentMoveTarget.GetComponent<UnityEngine.NavMeshAgent>().remainingDistance == 0) {
			DoEvent();
			agentMoving = false;
		}
		
		if (volumeDown) {
			if (dataSet.audio.volume > 0.05f) {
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
		mainCamera = GameObject.Find ("mainCamera").gameObject;

		// Becomes objList[0]; the warrior added in event 1 becomes objList[1].
		objList.Add (GameObject.Find ("bird").gameObject);
	}
	
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// Disables any NavMeshAgent so the per-frame position change in Update is not overridden.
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
				CameraToTarget(GameObject.Find ("doorEyePoint").gameObject);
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
				// Teleports the player and sets its agent destination to the new spot so the agent
				// has no pending path to follow.
				playerObj.transform.position = GameObject.Find ("eventPoint_justiceHelp_0").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0f, 180f, 0);
				player.agent.destination = playerObj.transform.position;
				
				// Spawned warrior, named "justice"; the camera then moves to the player and
				// sub-step 1 runs once that travel ends.
				GameObject justice = Instantiate(Resources.Load("Play/Warrior/warrior_10") as GameObject
				                                 , GameObject.Find ("eventPoint_justiceHelp_1").transform.position, Quaternion.Euler(0f, 0f, 0f)) as GameObject;
				justice.name = "justice";
				objList.Add(justice);
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 1f);
				break;
			}
			break;
		case 2:
			switch(subStep){
			case 0:
				playCenter.ShowEmotionPop(objList[1], 1);
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				if(player.ridingMode){
					// Keeps the scene object with the ridden animal's name so event 4 can remove
					// it after dismounting.
					instAnimal = GameObject.Find(player.animal.name);
					player.SetOffAnimal();
				}
				objList[1].GetComponent<Animation>().Play("run");
				// Sub-step 2 runs when Update finishes this straight move; the pillar animation
				// plays alongside it.
				MoveToPoint(objList[1], GameObject.Find ("eventPoint_justiceHelp_4").transform.position, 3f);
				GameObject.Find ("castle_pillar_justiceHelp").GetComponent<Animator>().Play("pillarDown");
				subStep++;
				break;
			case 2:
				player.Animate("sitSleep", 0.2f);
				player.cameraDontMove = false;
				MoveToPoint(playerObj, GameObject.Find ("eventPoint_justiceHelp_2").transform.position, 3f);
				// Parenting the warrior to the player makes it travel with the player's move;
				// sub-step 3 runs when that move ends.
				objList[1].transform.SetParent(playerObj.transform);
				dataSet.PlaySound("cloth_1");
				subStep++;
				break;
			case 3:
				dataSet.PlaySound("explosion_2");
				objList[1].GetComponent<Animation>().Play("idle");
				objList[0].transform.rotation = Quaternion.Euler (0f, 180f, 0f);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 3:
			objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
			objList[1].transform.rotation = Quaternion.Euler (0f, 180f, 0f);
			subStep = 0;
			eventStep++;
			ShowEvent();
			break;
		case 4:
			switch(subStep){
			case 0:
				// Adds a NavMeshAgent at run time so the warrior can walk off by path; nothing
				// waits for arrival, as the next sub-step comes from a 2-second Invoke.
				objList[1].AddComponent("NavMeshAgent");
				objList[1].GetComponent<UnityEngine.NavMeshAgent>().speed = 1.4f;
				objList[1].GetComponent<UnityEngine.NavMeshAgent>().radius = 0.05f;
				objList[1].GetComponent<UnityEngine.NavMeshAgent>().destination = GameObject.Find ("eventPoint_justiceHelp_3").transform.position;
				objList[1].GetComponent<Animation>().Play("run");
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				GameObject.Find ("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f;
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 2:
				subStep++;
				Destroy(objList[1]);
				Destroy(objList[0]);
				// Destroy removes objects after the current frame's update, so the null check
				// below still sees an animal stored in event 2.
				Destroy(instAnimal);
				player.animalChangeNoInfoPop = true;
				if(instAnimal != null){
					player.SetNewAnimal(dataSet.nowAnimal);
				}
				Invoke("DoEvent", 0.1f);
				break;
			case 3:
				player.SetBird();
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 4:
				// Ends the FieldEvent and removes this object, and with it this component.
				GetComponent<FieldEvent>().EndEvent();
				Destroy(gameObject);
				break;
			}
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
	
	void CameraToTarget(GameObject target) {
		if (cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		
		// Projects the offset from the previous camera target to the new one onto the ground
		// plane, mixing height into x and z: a target 2 units higher with the same x and z moves
		// the camera by (-1, 0, 1).
		Vector3 distans = target.transform.position-cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(distans.x - distans.y * 0.5f, 0, distans.z + distans.y * 0.5f);
		
		cameraTarget = target;
	}
}
