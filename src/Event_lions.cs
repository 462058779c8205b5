/*
 * Plays a scripted scene with four lions, driven line by line from a localized text resource that
 * Start loads. Each line is either a talk line or an "event:N" line. Talk lines are shown in
 * PlayCenter's talk window and advanced by a tap. Event lines pick a numbered script in DoEvent,
 * which runs in steps counted by subStep. Each step resumes on an Invoke timer, when a camera pan
 * ends, or when MoveToPoint arrives; Update checks the pan and the move. A script hands back
 * control by resetting subStep, incrementing eventStep and calling ShowEvent for the next line.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_lions : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;

	/// <summary>
	/// Non-blank lines of the event text; eventStep indexes into it.
	/// </summary>
	[HideInInspector] public List<string> eventList = new List<string>();
	GameObject mainCamera;
	List<GameObject> objList = new List<GameObject>();

	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// Set while a line or script runs, and Update ignores taps until ReleaseTouchLock clears it.
	/// It is cleared only 0.5 s after a talk line, so taps do nothing during an event script.
	/// </summary>
	bool touchLock;
	bool talkOn;
	[HideInInspector] public int nowSpecialEventNum;
	/// <summary>
	/// Position inside the current DoEvent script. Every script sets it back to 0 before moving on,
	/// or the next script would start part-way through.
	/// </summary>
	int subStep;
	bool moving;
	[HideInInspector] public Vector3 destination;
	Vector3 direction;
	float speed;
	[HideInInspector] public string talkingListFile;
	GameObject targetObj;

	// 최소화 벡터
	GameObject minimizingTarget;
	/// <summary>
	/// Scale animation state, set by Minimize and stepped each frame in Update.
	/// </summary>
	bool minimizing;
	float minimizingFloat;
	float iniMiniFloat;
	float mizingRate;

	/// <summary>
	/// Distance to the destination on the previous frame. If the current distance is larger, the
	/// object has overshot, and the move ends.
	/// </summary>
	float pastDistance;

	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_lions_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		// Stops the player where it stands by pointing its agent at its own position.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset));
		string str = textAsset.ToString();
		string[] tempStr = str.Split('\n');
		
		for(int i=0; i<tempStr.Length; i++){
			// Blank lines are dropped, but the lines that are kept are stored untrimmed.
			if(tempStr[i].Trim().Length>0) eventList.Add(tempStr[i]);
		}

		SetEnvironment();

		ShowEvent();
	}

	bool skipTalkChecking;
	/// <summary>
	/// Acts only when FieldEvent's current step contains fileName without its first five and last
	/// three characters. It then moves eventStep past talk lines, at most 50 of them, and shows the
	/// first event line it reaches. While the loop runs, skipTalkChecking makes ShowEvent return at
	/// once.
	/// </summary>
	void CheckSkipTalk_component(){
		if(touchLock) return;
		if(!GetComponent<FieldEvent>()) return;

		if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking=true;
			
			for(int i=0; i<50; i++){
				string[] tempStr = eventList[eventStep].Split(':');
				if(tempStr[0]!="event"){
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
		if(skipTalkChecking) return;

		touchLock = true;
		string[] tempStr = eventList[eventStep].Split(':');

		// A line of the form speaker:text; the text is passed first and the part before the colon
		// second.
		if(tempStr[0]!="event"){
			playCenter.skipOK = true;
			playCenter.ShowTalkWindow(tempStr[1], tempStr[0]);
			talkOn = true;
			// Taps are accepted again half a second after the talk line appears.
			Invoke("ReleaseTouchLock", 0.5f);
		
		}else{

			//but 버튼이 붙어있는 이벤트 진행중엔 다른 코드 다음 부분 진행이 안되는 문제가 있어서 이렇게 해뒀음	
			if(talkOn){ 
				playCenter.CloseTalkWindow();
			}

			// touchLock stays set here, so the script itself must call ShowEvent to continue.
			nowSpecialEventNum = int.Parse(tempStr[1]);
			DoEvent();
		}	
	}
	
	void Update () {

		// Releasing the mouse button advances one line, but never past the last line.
		if(!touchLock && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}

		if(cameraMoving){
			// Each frame closes a share of the remaining gap equal to 4 × deltaTime. At 60 fps
			// that is one fifteenth, so the pan slows as it nears the end.
			mainCamera.transform.position = mainCamera.transform.position + (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;

			// Snaps to the destination on arrival and resumes the current script at its next
			// subStep.
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(moving){
			float tempDist = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 units or as soon as the distance grows, then the script
			// resumes.
			if(tempDist>0.05f && pastDistance>=tempDist){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction*Time.deltaTime*speed;
			}else{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}

		if(minimizing){
			if(minimizingTarget){
				// A rate above 1 grows the target until its x scale reaches the start scale times
				// minimizingFloat. A rate below 1 shrinks it until it falls to that size. A
				// destroyed target ends the animation.
				if(mizingRate > 1){
					if(minimizingTarget.transform.localScale.x < iniMiniFloat*minimizingFloat){
						minimizingTarget.transform.localScale *= mizingRate;
					}else{
						minimizing=false;
					}
				
				}else{
					if(minimizingTarget.transform.localScale.x > iniMiniFloat*minimizingFloat){
						minimizingTarget.transform.localScale *= mizingRate;
					}else{
						minimizing=false;
					}
				}
			}else{
				minimizing=false;
			}
		}
	}

	void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){
		// DoEvent loops over indices 0 to 3, so all four lions must exist in the scene.
		for(int i=0; i<4; i++){
			objList.Add(GameObject.Find("lion_"+i).gameObject);
		}

		mainCamera = GameObject.Find("mainCamera").gameObject;
	}

	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;

		// The agent is disabled so it does not also move the object while Update sets its position
		// directly.
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}

		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	/// <summary>
	/// Runs script nowSpecialEventNum, one subStep per call.
	/// </summary>
	void DoEvent(){

		switch(nowSpecialEventNum){

			case 0:
				switch(subStep){
					case 0:
						// Case 0 continues when the pan ends, then again one second after the
						// emotion pop.
						CameraToTarget(GameObject.Find ("eventPoint_2"));
						subStep++;
					break;

					case 1:
						playCenter.ShowEmotionPop(playerObj, 1);
						Invoke("DoEvent", 1f);
						subStep++;
					break;

					case 2:
						playerObj.GetComponent<Player_play>().Animate("idle_battle", 0.2f);
						subStep=0;
						eventStep++;
						ShowEvent();
					break;
				}
			break;

			case 1:
				// The scene goes on only when the player is the warrior_3 animal. Otherwise the
				// player walks to eventPoint_3, and two seconds later EndEvent reloads the
				// FieldEvent, leaving the rest of the text unplayed.
				if(dataSet.nowAnimal=="warrior_3"){
					subStep=0;
					eventStep++;
					ShowEvent();
				}else{
					playerObj.GetComponent<NavMeshAgent>().enabled=true;
					playerObj.GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_3").transform.position;
					Invoke("EndEvent", 2f);
				}
			break;

			case 2:
				switch(subStep){

					case 0:
						playerObj.GetComponent<Player_play>().animal.GetComponent<Animation>().Play("run");
						playerObj.GetComponent<Player_play>().animal.transform.LookAt(GameObject.Find("eventPoint_2").transform.position);
						// Moves the ridden animal in a straight line to eventPoint_2 at 0.7 units
						// per second. Arrival, detected in Update, brings it to subStep 1.
						MoveToPoint(playerObj.GetComponent<Player_play>().animal, GameObject.Find("eventPoint_2").transform.position, 0.7f);
						subStep++;
					break;

					case 1:
						playerObj.GetComponent<Player_play>().animal.GetComponent<Animation>().CrossFade("idle", 0.2f);
						for(int i=0; i<4; i++){
							objList[i].transform.LookAt(playerObj.transform.position);
						}
						subStep++;
						Invoke("DoEvent", 2f);
					break;

					case 2:
						subStep=0;
						eventStep++;
						ShowEvent();
					break;	
				}

			break;

			case 3:
				switch(subStep){

					case 0:
						playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.5f);
						dataSet.PlaySound("warp_1");
						// Grows the animal by 2% a frame until it is twice its current size, which
						// takes about 35 frames.
						Minimize(playerObj.GetComponent<Player_play>().animal, 2f, 1.02f);
						Invoke("DoEvent", 1f);
						subStep++;
					break;

					case 1:
						for(int i=0; i<4; i++){
							playCenter.ShowEmotionPop(objList[i], 1);
							objList[i].transform.LookAt(playerObj.transform.position);
						}
						Invoke("DoEvent", 1f);
						subStep++;
					break;

					case 2:
						for(int i=0; i<4; i++){
							// Each lion walks 2 units along +z, and all four are destroyed two
							// seconds later.
							objList[i].GetComponent<NavMeshAgent>().destination = objList[i].transform.position + new Vector3(0,0,2);
							objList[i].GetComponent<Animation>().Play("run");
						}
						subStep++;
						Invoke("DoEvent", 2f);
					break;

					case 3:
						for(int i=0; i<4; i++){
							Destroy(objList[i].gameObject);
						}
						subStep=0;
						eventStep++;
						ShowEvent();
					break;

				}	
			break;

			case 4:
				playerObj.GetComponent<Player_play>().animal.GetComponent<NavMeshAgent>().enabled=true;
				dataSet.PlaySound("warp_1");
				// Shrinks by 2% a frame to 0.55 of the scale at this moment. If the growth from
				// case 3 reached 2×, the animal ends near 1.1× its original size.
				Minimize(playerObj.GetComponent<Player_play>().animal, 0.55f, 0.98f);
				playerObj.GetComponent<Player_play>().animal.transform.LookAt(playerObj.transform.position);
				subStep=0;
				eventStep++;
				ShowEvent();

			break;

			case 5:
				// Final script: sets a switch in DataSet, gives control back to the player, and
				// hands over to the FieldEvent's next event instead of showing another line.
				dataSet.switchList[38]=true;
				playerObj.GetComponent<NavMeshAgent>().enabled=true;			
				playCenter.eventing = false;
				playerObj.GetComponent<Player_play>().eventing = false;
				GetComponent<FieldEvent>().DoNextEvent();

			break;
		}
	}

	/// <summary>
	/// Ends the scene early without setting the switch, and reloads the FieldEvent.
	/// </summary>
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}

	void CameraToPlayer(){
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget(GameObject target){
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 moveDir = (target.transform.position - playerObj.transform.position);
		// Shifts the camera by the horizontal offset from the player to the target, keeping the
		// camera's height.
		cameraDestination = mainCamera.transform.position + new Vector3(moveDir.x, 0, moveDir.z);
	}

	void Minimize(GameObject target, float percent, float speedRate){
		mizingRate = speedRate;
		iniMiniFloat = target.transform.localScale.x;
		minimizingTarget = target;
		minimizingFloat = percent;
		minimizing = true;
	}
}
