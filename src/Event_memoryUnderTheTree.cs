/*
 * Plays a memory scene under a tree with a bird, using the same line-by-line runner as the lion
 * scene: talk lines wait for a tap, and event:N lines run numbered scripts in DoEvent. Besides
 * timers, camera pans and straight moves, a script can wait for a NavMeshAgent to arrive through
 * AgentMove. It can also fade the music out through volumeDown; Update polls both. If the player
 * is riding an animal, the scene takes them off it and keeps the animal in pat. The last script
 * sets that animal to follow again and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_memoryUnderTheTree : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;

	[HideInInspector] public List<string> eventList = new List<string>();
	GameObject mainCamera;
	List<GameObject> objList = new List<GameObject>();

	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	[HideInInspector] public int nowSpecialEventNum;
	int subStep;
	bool moving;
	[HideInInspector] public Vector3 destination;
	Vector3 direction;
	float speed;
	[HideInInspector] public string talkingListFile;
	GameObject targetObj;

	Vector3 iniPos;
	GameObject agentMoveTarget;
	bool agentMoving;
	/// <summary>
	/// Object the camera is currently centred on; CameraToTarget measures each pan from it.
	/// </summary>
	GameObject cameraTarget;

	Player_play player;
	/// <summary>
	/// When set, Update fades DataSet's audio volume.
	/// </summary>
	bool volumeDown;

	float pastDistance;
	/// <summary>
	/// Animal the player was riding when script 1 dismounted them, or null.
	/// </summary>
	GameObject pat;

	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_memoryUnderTheTree_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset));
		string str = textAsset.ToString();
		string[] tempStr = str.Split('\n');
		
		for(int i=0; i<tempStr.Length; i++){
			if(tempStr[i].Trim().Length>0) eventList.Add(tempStr[i]);
		}

		SetEnvironment();

		ShowEvent();
	}

	bool skipTalkChecking;
	void CheckSkipTalk_component(){
		if(touchLock) return;
		if(!GetComponent<FieldEvent>()) return;
		// Same skip check as the other event scripts: it keys on fileName without its first five
		// and last three characters.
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

		if(tempStr[0]!="event"){
			playCenter.skipOK = true;
			playCenter.ShowTalkWindow(tempStr[1], tempStr[0]);
			talkOn = true;
			Invoke("ReleaseTouchLock", 0.5f);
		
		}else{
			//but 버튼이 붙어있는 이벤트 진행중엔 다른 코드 다음 부분 진행이 안되는 문제가 있어서 이렇게 해뒀음	
			if(talkOn){ 
				playCenter.CloseTalkWindow();
			}

			nowSpecialEventNum = int.Parse(tempStr[1]);
			DoEvent();
		}	
	}
	
	void Update () {

		if(!touchLock && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}

		if(cameraMoving){
			mainCamera.transform.position = mainCamera.transform.position + (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;

			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(moving){
			float tempDist = Vector3.Distance(targetObj.transform.position, destination);
			if(tempDist>0.05f && pastDistance>=tempDist){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction*Time.deltaTime*speed;
			}else{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}

		// Fires once, when the agent's remaining distance reaches 0, then clears the flag.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0){
			DoEvent();
			agentMoving=false;
		}

		if(volumeDown){
			// Multiplies the volume by 0.95 each frame and cuts it to 0 once it reaches 0.05. From
			// full volume this takes 59 frames.
			if(dataSet.audio.volume>0.05f){
				dataSet.audio.volume *= 0.95f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown=false;
			}
		}
	}

	void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){
		// objList[0] is the bird that scripts 1 and 3 use.
		objList.Add(GameObject.Find("bird").gameObject);

		player = playerObj.GetComponent<Player_play>();
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}

	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;

		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}

		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	void DoEvent(){

		switch(nowSpecialEventNum){

			case 0:
				// The music fades now. Two seconds later the next line shows, and SadBGM restores
				// full volume with the sad track.
				volumeDown = true;
				playCenter.ShowEmotionPop(playerObj, 1);

				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2);
				Invoke("SadBGM", 2);
			break;

			case 1:
				switch(subStep){
					case 0:
						subStep++;
						
						// Unparents the bird so it can travel to eventPoint_tree_2 on its own; its
						// arrival moves on to subStep 1.
						objList[0].transform.SetParent(null);
						MoveToPoint(objList[0], GameObject.Find("eventPoint_tree_2").transform.position, 0.7f);
						objList[0].transform.LookAt(GameObject.Find("eventPoint_tree_2").transform.position);

					break;

					case 1:
						// Pans to this event object; the end of the pan triggers subStep 2.
						CameraToTarget(this.gameObject);
						subStep++;
					break;

					case 2:
						// A riding player is dismounted first, and the animal is remembered.
						if(player.ridingMode){
							pat = player.animal;
							player.SetOffAnimal();	
						}

						player.Animate("walk", 0.1f);
						// Slows the walk to 40%. subStep 3 multiplies by 2.5, and 0.4 × 2.5 = 1
						// restores the old speed.
						player.agent.speed *= 0.4f;
						AgentMove(playerObj, GameObject.Find("eventPoint_tree_1").transform.position);
						subStep++;
					break;

					case 3:
						player.agent.speed *= 2.5f;
						playerObj.GetComponent<Player_play>().Animate("idle", 0.1f);

						playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
						Invoke("DoEvent", 2);
						subStep++;
					break;

					case 4:
						playerObj.GetComponent<Player_play>().Animate("sitSleep", 0.5f);
						// Closed-eye face texture; script 3 puts the normal face back.
						playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_eyeClose") as Texture;
						playerObj.transform.rotation = Quaternion.Euler(0,135,0);
						subStep=0;
						eventStep++;
						Invoke("ShowEvent", 2);
					break;
				}
			break;

			case 2:
				playCenter.ShowBlackImagePanel("wh_babyMemory");
				subStep=0;
				eventStep++;
				// The black image panel stays up for five seconds before the next line.
				Invoke("ShowEvent", 5);
			break;

			case 3:
				switch(subStep){

					case 0:
						player.SetBird();
						// The bird turns to match the player's facing after SetBird.
						objList[0].transform.rotation = playerObj.transform.rotation;
						playCenter.CloseBlackImagePanel();
						subStep++;
						Invoke("DoEvent", 3);
					break;

					case 1:
						volumeDown=true;
						playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_normal") as Texture;
						playCenter.ShowEmotionPop(playerObj, 1);
						subStep++;
						Invoke("DoEvent", 2);
						dataSet.addtionalTime += 5;
					break;

					case 2:
						dataSet.StopSound();
						eventStep++;
						subStep=0;

						// Volume goes back to 1 after the fade and the stopped sound, ready for
						// the next music.
						dataSet.audio.volume = 1;
						ShowEvent();
					break;
				}	
			break;

			case 4:
				// Only a player dismounted in script 1 has an animal to restore.
				if(pat != null){			
					player.SetAnimlFollow(pat);
				}
				Destroy (GameObject.Find ("eventPoint_castleEnt").gameObject);
				dataSet.PlayBGMSound("bg_field_1");
				GetComponent<FieldEvent>().DoNextEvent();
				// The scene ends by handing over to the next FieldEvent and destroying this
				// object, so no further lines run.
				Destroy(this.gameObject);
			break;
		}
	}

	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}

	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget(GameObject target){
		// The first pan is measured from the player.
		if(cameraTarget==null) cameraTarget = playerObj;

		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// The offset is measured from the last pan target, so successive pans chain from each
		// other.
		Vector3 moveDir = (target.transform.position - cameraTarget.transform.position);
		cameraDestination = mainCamera.transform.position + new Vector3(moveDir.x, 0, moveDir.z);
		cameraTarget = target;
	}

	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// agentMoving is set only 0.1 s later, so Update does not read remainingDistance in the
		// same frame the destination changes, while it can still be 0.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}


	void SadBGM(){
		dataSet.audio.volume = 1;
		dataSet.PlayBGMSound("bg_sad");
	}
}
