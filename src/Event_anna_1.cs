/*
 * Plays a scripted scene from a language-specific text resource: plain lines are shown as
 * dialogue, and "event:n" lines run action n in DoEvent. A second character, created from the
 * gloomy prefab, runs off; then the FieldEvent's obj plays an attack, slides to annaPoint_2 and
 * runs away. Update drives three waits, each of which calls DoEvent when it completes: the camera
 * pan, a NavMeshAgent reaching zero remaining distance, and MoveToPoint's straight-line slide.
 * Each action's last sub-step resets subStep, advances eventStep and shows the next line.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_anna_1 : MonoBehaviour {

	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	public List<string> eventList=new List<string>();
	List<GameObject> objList=new List<GameObject>();
	GameObject mainCamera;
	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep=0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock=false;
	bool talkOn=false;
	int subStep;
	public int nowSpecialEventNum;
	public string talkingListFile;
	GameObject agentMoveTarget;
	bool agentMoving;
	/// <summary>
	/// The object the camera last panned to; CameraToTarget measures the next pan from it, and
	/// CameraToPlayer resets it to the player.
	/// </summary>
	GameObject cameraTarget;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	bool moving;
	GameObject targetObj;
	float pastDistance;
	bool skipTalkChecking;

	// Use this for initialization
	void Start () {

		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName ="event_anna_1_"+dataSet.language;
		
		// The camera is looked up here rather than in SetEnvironment.
		mainCamera=GameObject.Find ("mainCamera").gameObject;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj=GameObject.Find("player").gameObject;
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		textAsset = Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset))as TextAsset;

		// Empty lines, including one after a trailing newline, are dropped so that each entry is a
		// real step.
		string []tArr= textAsset.ToString().Split('\n');
		for(int i=0;i<tArr.Length;i++){
			if(tArr[i].Trim().Length>0){
				eventList.Add (tArr[i]);
			}
		}
		
		SetEnvironment ();
		ShowEvent();

	}
	/// <summary>
	/// If the FieldEvent's current myEvent entry contains the scene name without its first five and
	/// last three characters, talk lines are skipped. eventStep moves over up to 50 of them while
	/// skipTalkChecking mutes ShowEvent, and the first event line reached is then run.
	/// </summary>
	void CheckSkipTalk_component(){
		if(touchLock==false && GetComponent<FieldEvent>()){
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				skipTalkChecking=true;
				
				for(int i=0; i<50; i++){
					string[]subArr=eventList[eventStep].Split(':');
					
					if(subArr[0]!="event"){
						eventStep++;
					}else{
						skipTalkChecking=false;
						ShowEvent();
						break;
					}
				}
			}
		}
	}
	void ShowEvent(){
		if(skipTalkChecking==false){
			touchLock=true;
			// A line such as "event:3" splits into the marker "event" and the action number 3.
			string []subArr=eventList[eventStep].Split(':');
			
			if(subArr[0]!="event"){
				playCenter.skipOK=true;
				playCenter.ShowTalkWindow(subArr[1],subArr[0]);
				talkOn=true;
				Invoke ("ReleaseTouchLock",0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum=int.Parse(subArr[1]);
				DoEvent ();
			}
		}
	}
	void Update () {
		if(touchLock==false && Input.GetMouseButtonUp(0)){
			if(eventStep<eventList.Count-1){
				eventStep+=1;
				ShowEvent ();
			}
		}
		if(cameraMoving){
			mainCamera.transform.position+=(cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
			// Within 0.05 units the camera snaps to the destination, and DoEvent continues with
			// the next sub-step.
			if(Vector3.Distance(mainCamera.transform.position,cameraDestination)<0.05f){
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}
		// Checked only after AgentMovingSwitchOn, 0.1 s after AgentMove. DoEvent runs before the
		// flag is cleared, which a newly started move tolerates because its switch-on is delayed.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0){
			DoEvent();
			agentMoving=false;
		}
		if(moving){
			float distance=Vector3.Distance(targetObj.transform.position,destination);
			// The slide continues while the object is farther than 0.05 units and not moving away;
			// a growing distance means it has passed the destination.
			if(distance>0.05f&&pastDistance>=distance){
				pastDistance=Vector3.Distance(targetObj.transform.position,destination);
				targetObj.transform.position+=direction*Time.deltaTime*speed;
			}else{
				speed=0;
				moving=false;
				DoEvent();
			}
		}
	}
	void ReleaseTouchLock(){
		touchLock=false;
	}

	
	void SetEnvironment(){
		objList.Add(GetComponent<FieldEvent>().obj);
		// objList[1] is a new gloomy instance at annaPoint_0 turned toward objList[0]; DoEvent
		// relies on this list order.
		GameObject tObj=Instantiate (Resources.Load("Play/Etc/gloomy") as GameObject, GameObject.Find("annaPoint_0").transform.position,Quaternion.identity) as GameObject;
		objList.Add(tObj);
		objList[1].transform.LookAt(objList[0].transform.position);
	}
	void DoEvent(){
		
		switch(nowSpecialEventNum){
		case 0:
			playCenter.ShowEmotionPop(objList[0],1);
			subStep=0;
			eventStep++;
			
			Invoke ("ShowEvent",2f);
			break;
		case 1:
			switch(subStep){
			case 0:
				CameraToTarget(objList[1]);
				subStep++;
				break;
			case 1:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			switch(subStep){
			case 0:
				objList[1].GetComponent<Animation>().Play("run");
				AgentMove(objList[1],GameObject.Find("annaPoint_1").transform.position);
				subStep++;
				break;
			// Runs when the gloomy instance reaches annaPoint_1; the pan back to the player then
			// runs sub-step 2.
			case 1:
				Destroy (objList[1]);
				subStep++;
				CameraToPlayer();
				break;
			case 2:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 3:
			switch (subStep){
			case 0:
				Vector3 agentTarget=GameObject.Find ("annaPoint_2").transform.position;
				playerObj.transform.LookAt(agentTarget);
				playerObj.GetComponent<Player_play>().Animate("sitSleep",0.2f);
				objList[0].GetComponent<Animation>().Play("attack");
				dataSet.PlaySound("punch_1");

				// Slides objList[0] to annaPoint_2 at 2 units per second with its agent disabled;
				// its arrival runs sub-step 1.
				MoveToPoint(objList[0],agentTarget,2f);
				subStep++;
				break;
			case 1:
				objList[0].GetComponent<Animation>().CrossFade("run",0.2f);
				// AgentMove re-enables the agent that MoveToPoint disabled, then sends it to
				// annaPoint_1.
				AgentMove(objList[0],GameObject.Find("annaPoint_1").transform.position);

				subStep++;
				break;
			case 2:
				Destroy (objList[0]);
				subStep=0;
				eventStep+=1;
				ShowEvent();
				break;	
			}
			break;
		case 4:
			playerObj.GetComponent<Player_play>().Animate ("idle",0.2f);
			eventStep+=1;
			subStep=0;
			// Ends the scene by passing control to the FieldEvent; unlike the other actions, it
			// shows no further line.
			GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	void CameraToPlayer(){
		cameraTarget=playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		cameraDestination=playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}
	/// <summary>
	/// Pans by the horizontal offset between the current camera target and the new one, then makes
	/// the new one current. Panning from the player at (0,0,0) to a target at (2,0,3) moves the
	/// camera by (2,0,3) at its current height.
	/// </summary>
	void CameraToTarget(GameObject target){
		
		if(cameraTarget==null){
			cameraTarget=playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		Vector3 dir=target.transform.position-cameraTarget.transform.position;
		cameraDestination=mainCamera.transform.position+new Vector3(dir.x,0,dir.z);
		cameraTarget=target;
	}
	/// <summary>
	/// Enables the target's agent first, since MoveToPoint may have disabled it; the arrival check
	/// starts 0.1 s later.
	/// </summary>
	void AgentMove(GameObject target, Vector3 pos){
		target.GetComponent<NavMeshAgent>().enabled=true;
		agentMoveTarget=target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination=pos;
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	void AgentMovingSwitchOn(){
		agentMoving=true;
	}
	/// <summary>
	/// Disables any agent so that only Update's slide moves the object; the direction and starting
	/// distance are fixed here.
	/// </summary>
	void MoveToPoint(GameObject tObj,Vector3 pos, float sp){
		targetObj=tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}
		speed=sp;
		moving=true;
		destination=pos;
		direction=(destination-targetObj.transform.position).normalized;
		pastDistance=Vector3.Distance(targetObj.transform.position,destination);
	}
}
