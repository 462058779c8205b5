/*
 * Plays a scripted scene from a per-language text resource in which each nonblank line is either a
 * "speaker:text" talk line or an "event:N" line. Talk lines go to the talk window, and a click
 * advances eventStep once the touch lock lifts. Event lines pick a step sequence in DoEvent, which
 * switches on nowSpecialEventNum and subStep. Each substep starts a camera pan, a straight move or
 * a NavMeshAgent walk, or schedules an Invoke, and Update calls DoEvent again when that action
 * finishes.
 */
using UnityEngine;

public class Event_westForest_golemTalk : MonoBehaviour {
	
	private string fileName;
	private DataSet dataSet;	
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow ;
	private bool touchLock;
	private bool talkOn;
	public System.Collections.Generic.List <string> eventList = new System.Collections.Generic.List <string> ();
	/// <summary>
	/// Index 0 is the "bird" object and index 1 is the current event point's FieldEvent.obj, in the
	/// order SetEnvironment adds them, and DoEvent relies on these indices.
	/// </summary>
	private System.Collections.Generic.List <GameObject> objList = new System.Collections.Generic.List <GameObject> ();
	public int nowSpecialEventNum;
	private int subStep;

	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	
	private GameObject targetObj;
	private Vector3 iniPos;//animal位置
	private Vector3 iniPos2;//player位置
	private GameObject magicTarget;
	private GameObject agentMoveTarget;
	private bool agentMoving;
	private GameObject cameraTarget;
	
	private float pastDistance;//目标点距离
	
	private bool skipTalkChecking;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_westForest_golemTalk_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination= playerObj.transform.position;
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+ fileName,typeof(TextAsset));		
		// Blank lines are dropped, so eventStep counts only nonblank lines, and the jump targets
		// 15 and 17 in DoEvent index this filtered list.
		string[] eventStrings = textAsset.ToString().Split('\n');
		for(int i = 0;i<eventStrings.Length;i++){
			if(eventStrings[i].Trim().Length>0){
				eventList.Add(eventStrings[i]);
			}
		}
		SetEnvironment();
		//EventStart
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){//跳过剧情
		// Runs only when the touch lock is off and the current FieldEvent entry contains fileName
		// without its first five and last three characters; with a two-letter language code such
		// as "en", that is "_westForest_golemTalk".
		if(!touchLock && GetComponent<FieldEvent> () && GetComponent<FieldEvent> ().myEvent[GetComponent<FieldEvent> ().step].Contains(fileName.Substring(5,fileName.Length-8))){
			skipTalkChecking = true;
			// Skips at most 50 talk lines until an event line is reached; skipTalkChecking blocks
			// ShowEvent meanwhile and is cleared just before that event is shown.
			for(int i =0 ;i<50;i++){
				string[] parse = eventList[eventStep].Split(':');
				if(parse[0]!="event"){
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			// Every line needs a colon: the part before it is the speaker or "event", and the part
			// after it is the text or the event number.
			string[] parse = eventList[eventStep].Split(':');
			if (parse[0]!="event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(parse[1],parse[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock",0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(parse[1]);
				DoEvent();
			}
		}	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!touchLock&&Input.GetMouseButtonUp(0)&&eventStep < eventList.Count-1){
			eventStep ++ ;
			ShowEvent();			
		}
		if(cameraMoving){
			// Each frame closes 4*deltaTime of the remaining gap, so the pan slows near the goal;
			// within 0.01 it snaps into place and resumes DoEvent.
			mainCamera.transform.position += ( cameraDestination - mainCamera.transform.position ) * Time.deltaTime * 4;
			//移動完了
			if(Vector3.Distance(mainCamera.transform.position , cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}//カメラ移動番
		
		if(moving){//移動
			float distanceCheck = Vector3.Distance(targetObj.transform.position , destination);
			// Continues while more than 0.05 away and no farther than last frame; for example 3.0
			// then 2.9 keeps moving, while a step past the destination makes the distance grow and
			// ends the move.
			if(distanceCheck > 0.05f && pastDistance >= distanceCheck){//目標点に到達していない場合
				pastDistance = Vector3.Distance(targetObj.transform.position , destination);
				targetObj.transform.position += direction * Time.deltaTime * speed ;//移動
			}else{
				//移動完了
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		if(agentMoving){
			// DoEvent runs before the flag is cleared; a new AgentMove started there sets the flag
			// again only after its 0.1 s delay, so this clear does not cancel it.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
				DoEvent();
				agentMoving = false;
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){
		objList.Add(GameObject.Find("bird").gameObject);
		objList.Add(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void MoveToPoint(GameObject tObj , Vector3 pos , float sp){//targetを目標位置まで進ませる
		targetObj = tObj;
		// The agent is disabled so that it does not also steer the object while the transform is
		// moved directly.
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true ;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position , destination);
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0://farstGolemEvent
			if(dataSet.switchList[78]){
				iniPos2 = playerObj.transform.position;
				iniPos = objList[0].transform.position;
				eventStep = 17;
				ShowEvent();
			}else if(!dataSet.switchList[74] ){
				eventStep++;
				ShowEvent();
			}else{
				eventStep = 15;
				ShowEvent();
			}
			dataSet.switchList[74] = true;
			break;
			
		case 1:
			switch(subStep){
			case 0:
				playerObj.GetComponent<Player_play>().Animate("run",0.1f);
				AgentMove(playerObj,GameObject.Find("eventPoint_golem_sub_5").transform.position);
				subStep++;
				break;
			case 1:
				Invoke("DoEvent",0.2f);
				subStep++;
				break;
			case 2:
				playerObj.GetComponent<Player_play>().Animate("idle_3",0.1f);
				subStep = 0;
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		case 2://golemTalk
			// Substeps that start a pan, MoveToPoint or AgentMove wait for Update to call DoEvent;
			// the others use Invoke or call DoEvent directly, as substep 2 does to start the next
			// pan in the same frame.
			switch(subStep){
			case 0:
				CameraToTarget(objList[1]);//　カメラ移動
				subStep++;
				break;
			case 1:
				AgentMove(playerObj,GameObject.Find("eventPoint_golem_sub").transform.position);
				objList[0].transform.SetParent(null);
				playerObj.GetComponent<Player_play>().Animate("run",0.1f);
				subStep++;
				break;
			case 2:
				playerObj.GetComponent<Player_play>().Animate("idle_battle",0.1f);
				playerObj.transform.LookAt(objList[1].transform.position);
				objList[0].transform.LookAt(playerObj.transform.position);
				subStep++;
				DoEvent();
				break;
			case 3://　カメラ移動
				CameraToPlayer();
				subStep++;
				break;
			case 4:
				subStep++;
				playCenter.ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[260]);
				Invoke("DoEvent",2f);
				break;
			case 5://　カメラ移動
				CameraToTarget(objList[1]);				
				subStep++;
				break;
			case 6:
				playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[261]);
				subStep++;
				Invoke("DoEvent",0.5f);
				break;
			case 7:
				MoveToPoint(objList[0] , GameObject.Find("eventPoint_golem_sub_4").transform.position,0.4f);
				objList[0].transform.LookAt(GameObject.Find("eventPoint_golem_sub_4").transform.position);
				subStep++;
				break;
			case 8:
				objList[0].transform.LookAt(objList[1].transform.position);
				playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[99]);
				subStep++;
				Invoke("DoEvent",3f);
				break;
			case 9:
				playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[258]);
				dataSet.PlaySound("pop_3");
				subStep++;
				Invoke("DoEvent",2f);
				break;
			case 10:
				dataSet.PlaySound("powerUp");
				objList[1].GetComponent<Animation>().Play("idle");
				// The icon is named emotion_2 because the goldBird sequence finds and destroys it
				// by that name.
				GameObject emotion2 = Instantiate(Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject , objList[0].transform.position + new Vector3(-0.1f,0.2f,0) , Quaternion.identity) as GameObject;
				emotion2.transform.SetParent(objList[0].transform);
				emotion2.name = "emotion_2";

				playCenter.ShowEmotionPop(objList[0],1);
				playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[259]);
				subStep++;
				Invoke("DoEvent",2f);
				break;
			case 11:
				CameraToTarget(GameObject.Find("eventPoint_golem_sub_3"));
				subStep++;
				break;
			case 12:
				// The bird's straight move decides when substep 13 runs, while the golem gets a
				// NavMeshAgent added at runtime and walks to sub_3 without being waited on.
				MoveToPoint(objList[0],GameObject.Find("eventPoint_golem_sub_2").transform.position,2f);
				objList[0].transform.LookAt(GameObject.Find("eventPoint_golem_sub_2").transform.position);
				objList[1].AddComponent("NavMeshAgent");
				objList[1].GetComponent<NavMeshAgent>().speed = 6f;
				objList[1].GetComponent<NavMeshAgent>().radius = 0.1f;
				objList[1].GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_golem_sub_3").transform.position;
				subStep++;
				break;
			case 13:
				MagicMotion(GameObject.Find("eventPoint_golem_sub_3").gameObject);//　魔法モーション
				subStep++;
				Invoke("DoEvent",0.7f);
				break;
			case 14:
				GetComponent<FieldEvent>().ShakeScreen(2f,0.1f);
				objList[1].GetComponent<Animation>().Play("lose");
				subStep++;
				Invoke("DoEvent",2f);
				objList[0].transform.rotation = Quaternion.Euler(0,0,0);
				break;
			case 15:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 3://goldBird
			switch(subStep){
			case 0:
				playerObj.GetComponent<Player_play>().Animate("run",0.1f);
				AgentMove(playerObj,GameObject.Find("eventPoint_golem_sub_6").transform.position);
				subStep++;
				break;
			case 1:
				playerObj.GetComponent<Player_play>().Animate("idle",0.1f);
				CameraToPlayer();
				subStep++;
				break;
			case 2:
				playCenter.ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[262]);
				Destroy(GameObject.Find("emotion_2").gameObject);
				// The bird flies to the player's birdPoint child; on arrival, substep 3 parents it
				// to the player, sets switch 77, ends the event and destroys this component.
				MoveToPoint(objList[0],playerObj.transform.Find("birdPoint").transform.position,1f);
				subStep++;
				break;
			case 3:
				playerObj.GetComponent<Player_play>().cameraDontMove = false;
				objList[0].transform.SetParent(playerObj.transform);
				objList[0].transform.rotation = playerObj.transform.rotation;
				dataSet.switchList[77] = true;
				playCenter.EventEnd();
				Destroy(gameObject);
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player and reloads the FieldEvent on this
	/// object.
	/// </summary>
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Absolute destination: the player position plus the Player_play.cameraPosR offset.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target){
		if(cameraTarget == null)cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Pans relative to the previous camera target using only the horizontal offset, so height
		// is kept; for example, from the player at (0,0,0) to a target at (2,1,3), the camera
		// shifts by (2,0,3).
		Vector3 targetDistance = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(targetDistance.x , 0 , targetDistance.z);
		cameraTarget = target;
	}
	
	void FireMagic(){
		playerObj.GetComponent<Animator>().speed = 1f;
		dataSet.PlaySound("explosion_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject , magicTarget.transform.position , Quaternion.Euler(270,0,0)) ;		
	}
	
	void AgentMove(GameObject target , Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The 0.1 s delay keeps Update from checking remainingDistance before the agent has
		// started toward its new destination.
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	void MagicMotion(GameObject target){
		magicTarget = target;
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 2.5f;
		// Plays the cast animation at 2.5x speed and places a textured magic circle 0.1 above the
		// target; FireMagic runs 0.7 s later, restores normal speed and spawns the blast.
		playerObj.GetComponent<Animator>().CrossFade("magic_1",0.2f);
		GameObject magicCircle = Instantiate(Resources.Load("Magic/magicPlan") as GameObject , magicTarget.transform.position + new Vector3(0, 0.1f , 0) , Quaternion.Euler(270,0,0)) as GameObject;
		
		magicCircle.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicCircle.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicCircle.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke("FireMagic",0.7f);
	}
}
