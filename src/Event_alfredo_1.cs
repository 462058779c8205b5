/*
 * Plays a scripted scene from a language-specific text resource. Plain lines are shown as
 * dialogue, and each "event" line runs a numbered action in DoEvent. Start loads the non-blank
 * lines and calls ShowEvent; after that, a tap advances eventStep once the touch lock is released.
 * Each sub-step of an action either schedules the next one with Invoke or starts a camera pan or a
 * slide, and Update calls DoEvent again when that pan or slide finishes. An action's last sub-step
 * resets subStep, advances eventStep and calls ShowEvent, so eventStep, subStep and
 * nowSpecialEventNum together mark where the scene is.
 */
using UnityEngine;
using System.Collections.Generic;


public class Event_alfredo_1 : MonoBehaviour {

	//공통적으로 사용할 변수
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	/// <summary>
	/// Holds the non-blank resource lines in order; eventStep indexes into it.
	/// </summary>
	public List<string> eventList=new List<string>();
	/// <summary>
	/// Index 0 is the object named "alfredo", added in SetEnvironment; every action addresses it as
	/// objList[0].
	/// </summary>
	List<GameObject> objList=new List<GameObject>();
	GameObject mainCamera;
	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep=0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// ShowEvent sets this and only talk lines clear it, 0.5 s later, so taps are ignored for the
	/// whole of an action.
	/// </summary>
	bool touchLock=false;
	bool talkOn=false;
	public int nowSpecialEventNum;
	/// <summary>
	/// Position inside the current action's switch in DoEvent; it must be back at 0 before the next
	/// action starts.
	/// </summary>
	int subStep;
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	GameObject targetObj;
	/// <summary>
	/// Distance to the destination on the previous frame; Update ends the slide once the distance
	/// grows.
	/// </summary>
	float pastDistance;
	public string talkingListFile;
	/// <summary>
	/// While true, ShowEvent does nothing, so eventStep can be moved past talk lines without
	/// showing them.
	/// </summary>
	bool skipTalkChecking;

	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		//파일명
		fileName ="event_alfredo_1_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj=GameObject.Find("player").gameObject;
		playCenter.movingCheck=false;
		// Stops the player where it stands by giving its agent its own position as the
		// destination.
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		//파일 읽기
		textAsset = Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset))as TextAsset;
		//파일내용 변수에 저장
		string []tArr= textAsset.ToString().Split('\n');
		// Split leaves empty entries, such as one after a trailing newline; lines that are empty
		// after Trim are dropped so they never count as a step.
		for(int i=0;i<tArr.Length;i++){
			if(tArr[i].Trim().Length>0){
				eventList.Add (tArr[i]);
			}
		}
		// SetEnvironment runs before ShowEvent because the first action may already use objList[0]
		// or mainCamera.
		SetEnvironment ();
		ShowEvent();
	}

	/// <summary>
	/// Acts only when taps are allowed and the FieldEvent's current myEvent entry contains the name
	/// cut by Substring(5, Length-8). A name of length 18 keeps characters 5 to 14, dropping
	/// "event" and the last three characters. It then moves eventStep over up to 50 talk lines and
	/// shows the first event line it reaches, so the actions still run.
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

	//특별 퀘스트 이벤트 진행
	void ShowEvent(){
		if(skipTalkChecking==false){
			touchLock=true;
			
			// If the first field is "event", the second is the action number: "event:2" runs case
			// 2 of DoEvent. Any other line passes its second and first fields to ShowTalkWindow.
			string []subArr=eventList[eventStep].Split(':');
			
			if(subArr[0]!="event"){
				playCenter.skipOK=true;
				playCenter.ShowTalkWindow(subArr[1],subArr[0]);
				talkOn=true;
				
				// Taps count again only 0.5 s after a talk line appears; an event line leaves the
				// lock set until a later talk line.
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
	
	// Update is called once per frame
	void Update () {
	
		if(touchLock==false && Input.GetMouseButtonUp(0)){
			// Never advances past the last entry, so eventStep stays a valid index.
			if(eventStep<eventList.Count-1){
				eventStep+=1;
				ShowEvent ();
			}
		}

		if(cameraMoving){
			// Each frame the camera covers 4*deltaTime of the remaining gap, an easing that slows
			// near the end: at 60 fps that is about 6.7% per frame.
			mainCamera.transform.position+=(cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
			// Below 0.01 units it snaps to the destination and hands control back to DoEvent for
			// the next sub-step.
			if(Vector3.Distance(mainCamera.transform.position,cameraDestination)<0.01f){
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}

		if(moving){

			float distance=Vector3.Distance(targetObj.transform.position,destination);
			// The slide ends within 0.05 units or as soon as the distance grows, which catches an
			// overshoot past the destination.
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
		objList.Add(GameObject.Find ("alfredo").gameObject);
		mainCamera=GameObject.Find("mainCamera").gameObject;
	}

	/// <summary>
	/// Starts a straight-line slide done in Update at sp units per second; the NavMeshAgent is
	/// disabled first so it does not also move the object.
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

	/// <summary>
	/// Each case is one action number; subStep picks what to do on this call. A sub-step that
	/// starts a camera pan or a slide schedules nothing itself, because Update calls DoEvent on
	/// arrival.
	/// </summary>
	void DoEvent(){

		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
			case 1:
				subStep=0;
				eventStep+=1;
				ShowEvent();
				break;
			}
			break;
		case 1:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0],"...");
				subStep++;
				Invoke ("DoEvent",2f);
				break;
			case 1:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			switch (subStep){
			case 0:
				subStep++;
				CameraToTarget(GameObject.Find("eventPoint_1"));
				break;
			case 1:
				// Runs after the camera reaches eventPoint_1: alfredo slides to eventPoint_0 while
				// the player's agent walks to eventPoint_1, and the end of the slide runs sub-step
				// 2.
				MoveToPoint(objList[0],GameObject.Find("eventPoint_0").transform.position,1.6f);
				objList[0].GetComponent<Animation>().Play("run");

				playerObj.GetComponent<NavMeshAgent>().destination=GameObject.Find("eventPoint_1").transform.position;
				playerObj.GetComponent<Player_play>().Animate("run",0.2f);
				subStep++;
				break;
			case 2:
				// The effect is named so that case 4 can find and destroy it.
				GameObject magic=Instantiate(Resources.Load ("Magic/warpMagicEffect") as GameObject,objList[0].transform.position,Quaternion.identity) as GameObject;
				magic.name="wPlan";
				objList[0].GetComponent<Animation>().Play("lose");
				dataSet.PlaySound("warp_1");
				subStep++;
				Invoke("DoEvent",1f);
				break;
			case 3:
				playerObj.GetComponent<Player_play>().Animate("idle",0.2f);
				subStep=0;
				eventStep+=1;
				ShowEvent();
				break;		
			}
			break;
		case 3:
			switch (subStep){
			case 0:
				subStep++;
				objList[0].GetComponent<Animation>().Play("idle");
				playCenter.ShowEmotionPop(objList[0],1);
				Invoke ("DoEvent",1f);
				break;
			case 1:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4:
			switch (subStep){
			case 0:
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				// Removes the effect from case 2, then warps alfredo to eventPoint_2 and turns
				// both characters toward each other.
				Destroy(GameObject.Find("wPlan").gameObject);
				dataSet.PlaySound("warp_1");
				objList[0].transform.position=GameObject.Find("eventPoint_2").transform.position;
				GameObject magic2=Instantiate(Resources.Load ("Magic/warpMagicEffect") as GameObject,objList[0].transform.position,Quaternion.identity) as GameObject;
				magic2.name="wPlan2";
				objList[0].transform.LookAt(playerObj.transform.position);
				objList[0].GetComponent<Animation>().Play("lose");
				playerObj.transform.LookAt(objList[0].transform.position);
				subStep++;
				Invoke("DoEvent",2f);
				break;
			case 2:
				Destroy(GameObject.Find("wPlan2").gameObject);

				subStep++;
				Invoke ("DoEvent",1f);
				break;
            case 3:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 5:
			switch (subStep){
			case 0:
				// MagicMotion schedules FireMagic after 1 s; the next sub-step follows 2 s after
				// the cast starts.
				MagicMotion();
				subStep++;
				Invoke ("DoEvent",2f);
				break;
			case 1:
                dataSet.PlaySound("wrShout_1");
                playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[69]);
				subStep=0;
				eventStep+=1;
				// eventStep advances now, but the next line appears only after 1 s.
				Invoke ("ShowEvent",1f);
				break;	
			}
			break;
		case 6:
			switch (subStep){
			case 0:
				// Adds 3 fame; the pop window is given the same 3 as text.
				dataSet.fame+=3;
                playCenter.ShowInfoPopWindow_r(59,"#power","3");
				subStep++;
				
				Invoke ("DoEvent",2f);
				break;
			case 1:
				// Ends the scene by clearing switch 37, giving the player back its agent and
				// eventing flags, and passing control to the FieldEvent.
				dataSet.switchList[37]=false;
				playerObj.GetComponent<NavMeshAgent>().enabled = true;
				playCenter.eventing=false;
				playerObj.GetComponent<Player_play>().eventing=false;
				GetComponent<FieldEvent>().DoNextEvent();
				eventStep++;
				break;
			}
			break;
		}
	}

	/// <summary>
	/// The pan ends at the player's position plus its cameraPosR offset.
	/// </summary>
	void CameraToPlayer(){
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		cameraDestination=playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}

	/// <summary>
	/// Shifts the camera by the horizontal offset from the player to the target and keeps its
	/// height: with the player at (0,0,0), the target at (3,1,4) and the camera at (0,5,-5), the
	/// destination is (3,5,-1).
	/// </summary>
	void CameraToTarget(GameObject target){
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		Vector3 dir=target.transform.position-playerObj.transform.position;
		cameraDestination=mainCamera.transform.position+new Vector3(dir.x,0,dir.z);
	}

	void FireMagic(){
		// Restores the Animator speed that MagicMotion raised to 2.5, then spawns magic_1 at
		// alfredo.
		playerObj.GetComponent<Animator>().speed=1;
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load ("Magic/magic_1") as GameObject,objList[0].transform.position,Quaternion.Euler(270,0,0));
	}

	void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		// At speed 2.5 the cast animation plays faster until FireMagic sets the speed back to 1
		// one second later.
		playerObj.GetComponent<Animator>().speed=2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1",0.2f);

		// The circle is placed 0.1 above alfredo, and each of its three child planes takes its
		// texture from a resource.
		GameObject magic=Instantiate (Resources.Load ("Magic/magicPlan") as GameObject,objList[0].transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(270,0,0)) as GameObject;
		magic.transform.Find("magicPlan_0").renderer.material.mainTexture=Resources.Load ("Magic/magicCircle_m#innc3f")as Texture;
		magic.transform.Find("magicPlan_1").renderer.material.mainTexture=Resources.Load ("Magic/magicPlan_basic_1")as Texture;
		magic.transform.Find("magicPlan_2").renderer.material.mainTexture=Resources.Load ("Magic/magicPlan_basic_2")as Texture;

		Invoke("FireMagic",1.0f);
	}




}
