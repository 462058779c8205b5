/*
 * Plays a long per-language cutscene: nonblank text lines are shown as talk, and each "event:N"
 * line runs case N of DoEvent, which advances through its own sub-steps. A sub-step moves on when
 * an Invoke delay ends, or when the camera glide, straight-line move or NavMeshAgent walk started
 * by the previous sub-step reports arrival from Update. Most cases finish by resetting subStep,
 * advancing eventStep and showing the next line; the last one fades the music and loads another
 * scene. SetEnvironment runs before the first line because the events rely on objList and
 * mainCamera.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_roomAramute_1 : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	GameObject mainCamera;
	
	bool cameraMoving;
	Vector3 cameraDestination;
	
	public List<string> eventList = new List<string>();
	/// <summary>
	/// objList[0] is the scene's "bird" object and objList[1] is "jude", which SetEnvironment finds
	/// or spawns.
	/// </summary>
	List<GameObject> objList = new List<GameObject>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	int subStep;
	
	//*******이동용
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
	
	Player_play player;
	
	int instInt;
	/// <summary>
	/// instInt counts released tiles in the falling-tile sub-steps; pastDistance holds the previous
	/// frame's distance to the straight-line destination.
	/// </summary>
	float pastDistance;

	bool skipTalkChecking;

	// Use this for initialization
	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_roomAramute_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;//초기 이동 취소.
		
		player = playerObj.GetComponent<Player_play>();
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] sArr = textAsset.ToString().Split ('\n');
		for(int i=0 ; i<sArr.Length ; i++){
			if(sArr[i].Trim().Length > 0)
				eventList.Add(sArr[i]);
		}
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){
		// When the FieldEvent's current entry contains part of this file name, talk lines are
		// skipped, at most 50, and the first event line is run; if none turns up, the mute flag
		// stays set.
		if(touchLock == false && GetComponent<FieldEvent>() != null && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			for(int i = 0 ; i < 50 ; i++){
				string[] instStr = eventList[eventStep].Split(':');
				if(instStr[0] != "event"){
					eventStep ++;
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
			// The lock lifts 0.5 s after a talk line appears; event lines leave it set, so taps
			// are ignored while an event plays.
			touchLock = true;
			string[] eventOrder = eventList[eventStep].Split(':');
			if(eventOrder[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(eventOrder[1], eventOrder[0]);
				talkOn = true;
				
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(eventOrder[1]);
				DoEvent ();
			}
		}
	}
	
	void Update(){
		if(touchLock == false && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}
		
		if(cameraMoving){
			// Each frame the camera covers a 4*deltaTime share of the remaining gap, slowing as it
			// closes in; at 60 fps that is about 6.7 % per frame. Within 0.01 it snaps to the goal
			// and calls DoEvent for the next sub-step.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}	
		
		if(moving){
			float instFloat = Vector3.Distance(targetObj.transform.position, destination);
			// The move stops within 0.05 of the goal or when the distance stops shrinking, which
			// catches a frame that overshoots. MoveToPoint seeds pastDistance with the full
			// distance, so the first frame passes. Example: 3 units at speed 2 take about 1.5 s.
			if(instFloat > 0.05f && pastDistance >= instFloat){//도착점과 아직 떨어져 있으면
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		
		// DoEvent runs before the flag is cleared; an AgentMove inside it re-arms the flag 0.1 s
		// later, so it is not cancelled here.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0f){
			DoEvent();
			agentMoving = false;
		}
		
		if(volumeDown){
			// Volume drops 2 % per frame, so the fade depends on frame rate: from 1 it takes about
			// 149 frames, roughly 2.5 s at 60 fps, to reach 0.05, and then it is set to 0.
			if(dataSet.audio.volume > 0.05f){
				dataSet.audio.volume *= 0.98f;
			}else{
				dataSet.audio.volume = 0f;
				volumeDown = false;
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){
		objList.Add(GameObject.Find("bird").gameObject);
		// An existing jude is reused; otherwise one is spawned at eventPoint_5, turned 180 degrees
		// and renamed so that later lookups by name find it.
		if(GameObject.Find("jude")){
			objList.Add(GameObject.Find("jude").gameObject);
		}else{
			GameObject instObj = Instantiate(Resources.Load("Play/Warrior/warrior_jude_mini") as GameObject, GameObject.Find("eventPoint_5").transform.position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
			instObj.name = "jude";
			objList.Add(instObj);
		}
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		// The agent is switched off so it does not override the direct transform moves that Update
		// makes; AgentMove switches it back on.
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0://다가와서 안녕.
			// Dismounts and walks to cPoint_0 with the camera following the player; on arrival the
			// player faces this object and the script resumes.
			switch(subStep){
			case 0:
				if(player.ridingMode){
					player.SetOffAnimal();
				}
				AgentMove(playerObj, GameObject.Find("cPoint_0").transform.position);
				player.cameraDontMove = false;
				player.Animate("run", 0.2f);
				subStep ++;
				break;
			case 1:
				playerObj.transform.LookAt(this.gameObject.transform.position);
				player.Animate("idle", 0.2f);
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			switch(subStep){
			case 0:
				player.cameraDontMove = true;
				CameraToTarget(this.gameObject);
				subStep ++;
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			// Chains a sound, a camera pan to jude, his flight 3 units upward, falling stones with
			// screen shake, the tile drop and a return to the player.
			switch(subStep){
			case 0:
				subStep ++;
				dataSet.PlaySound("dragon_1");
				Invoke("DoEvent", 1f);
				break;
			case 1:
				CameraToTarget(objList[1]);
				subStep ++;
				break;
			case 2:
				dataSet.PlaySound("cloth_1");
				objList[1].GetComponent<Animation>().CrossFade("fly", 0.2f);
				subStep ++;
				Invoke("DoEvent", 0.5f);
				break;
			case 3:
				MoveToPoint(objList[1], objList[1].transform.position + new Vector3(0f, 3f, 0f), 2f);
				subStep ++;
				break;
			case 4:
				dataSet.PlaySound("explosion_2");
				Instantiate(Resources.Load("Play/Etc/stones") as GameObject, objList[1].transform.position + new Vector3(0f, 3f, 0f), Quaternion.identity);
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(2.5f, 0.2f);
				Invoke("DoEvent", 1f);
				subStep ++;
				break;
			case 5:
				// Physics is switched on for gTile_0 to gTile_7, one tile every 0.1 s (eight
				// tiles); instInt returns to 0 for the next tile loop.
				GameObject.Find("gTile_" + instInt).GetComponent<Rigidbody>().useGravity = true;
				GameObject.Find("gTile_" + instInt).GetComponent<Rigidbody>().isKinematic = false;
				if(instInt < 7){
					instInt++;
					Invoke("DoEvent", 0.1f);
				}else{
					instInt = 0;
					subStep ++;
					Invoke("DoEvent", 1.5f);
				}
				break;
			case 6:
				CameraToPlayer();
				subStep ++;
				break;
			case 7:
				playCenter.shaking = true;
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 3://애들리 달려옴
			switch(subStep){
			case 0:
				objList[0].transform.SetParent(null);
				AgentMove(playerObj, GameObject.Find("cPoint_1").transform.position);
				player.Animate("run", 0.2f);
				subStep ++;
				break;
			case 1:
				player.Animate("idle", 0.2f);
				CameraToPlayer();
				subStep ++;
				break;
			case 2:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 4://바라먼서 잡아당아맘
			switch(subStep){
			case 0:
				dataSet.PlaySound("warp_1");
				subStep ++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
				subStep = 0;
				eventStep ++;
				// eventStep is raised before the 3-second wait, so the delayed ShowEvent shows the
				// line after the mini talk box.
				Invoke("ShowEvent", 3f);
				break;
			}
			break;
		case 5://폭발.
			switch(subStep){
			case 0:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(2f, 0.07f);
				dataSet.PlaySound("explosion_2");
				subStep ++;
				Invoke("DoEvent", 1f);
				break;
			case 1:
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep ++;
				Invoke("DoEvent", 1f);
				break;
			case 2:
				CameraToTarget(objList[0]);
				subStep ++;
				break;
			case 3:
				playerObj.transform.LookAt(objList[0].transform.position);
				// The bird gets a sphere collider of radius 0.4 before stones are spawned 3 units
				// above it.
				objList[0].AddComponent("SphereCollider");
				objList[0].GetComponent<SphereCollider>().radius = 0.4f;
				Instantiate(Resources.Load("Play/Etc/stones") as GameObject, objList[0].transform.position + new Vector3(0f, 3f, 0f), Quaternion.identity);
				subStep ++;
				Invoke("DoEvent", 1f);
				break;
			case 4:
				dataSet.PlaySound("explosion_3");
				objList[0].transform.position += new Vector3(0f, -0.6f, 0f);
				objList[0].GetComponent<Animation>().Play("lose");
				subStep ++;
				Invoke("DoEvent", 0.1f);
				break;
			case 5://box 밑의 타일들 떨어짐.
				// Releases ggTile_0 to ggTile_10, eleven tiles, one every 0.1 s.
				GameObject.Find("ggTile_" + instInt).GetComponent<Rigidbody>().useGravity = true;
				GameObject.Find("ggTile_" + instInt).GetComponent<Rigidbody>().isKinematic = false;
				if(instInt < 10){
					instInt++;
					Invoke("DoEvent", 0.1f);
				}else{
					instInt = 0;
					subStep ++;
					Invoke("DoEvent", 1f);
				}
				break;
			case 6:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 6://별이 부딪히는 설명
			switch(subStep){
			case 0:
				dataSet.PlaySound("explosion_2");
				subStep ++;
				Invoke("DoEvent", 1f);
				break;
			case 1:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[307]);
				subStep ++;
				Invoke("DoEvent", 2f);
				break;
			case 2://별 보러 감.
				player.SetOffAnimal();
				AgentMove(playerObj, objList[0].transform.position);
				player.Animate("run", 0.2f);
				Instantiate(Resources.Load("Play/Etc/stones") as GameObject, playerObj.transform.position + new Vector3(0f, 3f, 0f), Quaternion.identity);
				subStep ++;
				break;
			case 3://별 보는 포즈.
				subStep ++;
				player.Animate("sitSleep", 0.2f);
				Invoke("DoEvent", 0.1f);
				break;
			case 4://순간이동
				// Invoke runs on scaled time, so at timeScale 0.1 the 0.5 s delay lasts about 5
				// real seconds; sub-step 5 restores timeScale 1.
				Time.timeScale = 0.1f;
				dataSet.PlaySound("warp_1");
				playCenter.WhiteScreenEffect(0.04f, 0.04f, 2f);
				subStep ++;
				Invoke("DoEvent", 0.5f);
				break;
			case 5://데크기 만남.
				Time.timeScale = 1f;
				GameObject instObj = Instantiate(Resources.Load("Play/Etc/god_2") as GameObject, GameObject.Find("cPoint_2").transform.position, Quaternion.identity) as GameObject;
				instObj.transform.LookAt(playerObj.transform.position);
				Instantiate(Resources.Load("Effect/eliyShield") as GameObject, GameObject.Find("cPoint_3").transform.position, Quaternion.identity);
				GameObject instObj2 = GameObject.Find("cPoint_2");
				instObj2.AddComponent("SphereCollider");
				instObj2.GetComponent<SphereCollider>().radius = 0.1f;
				subStep ++;
				Invoke("DoEvent", 2f);
				// Starts the per-frame music fade in Update while the scene waits 2 s and then
				// glides the camera back to the player.
				volumeDown = true;
				break;
			case 6:
				CameraToPlayer();
				subStep ++;
				break;
			case 7:
				// The fade is stopped and the volume is restored to full before the next line.
				dataSet.StopSound();
				volumeDown = false;
				dataSet.audio.volume = 1f;
				subStep = 0;
				eventStep ++;
				Invoke("ShowEvent", 0.5f);
				break;
			}
			break;
		case 7://음악 교체. 슬픈 음악으로.
			dataSet.PlayBGMSound("bg_sad");
			subStep = 0;
			eventStep ++;
			ShowEvent();
			break;
		case 8://대화 창 끝나면 이동.
			switch(subStep){
			case 0://잠시 이동 기다렸다 소리 끄고 이동.
				// Fades the screen and the music; 4 s later the sound stops, the volume is reset
				// to 1 and the player, with no animal, is sent to Field_village at iniPos.
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 5f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f;
				volumeDown = true;
				Invoke("DoEvent", 4f);
				subStep ++;
				break;
			case 1:
				dataSet.StopSound();
				dataSet.audio.volume = 1f;
				dataSet.warpPoint = "iniPos";
				dataSet.nowAnimal = string.Empty;
				playCenter.MoveToScene("Field_village");
				break;
			}
			break;
		};
	}
		
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	
	void CameraToPlayer(){
		// Sets an absolute goal, the player's position plus its cameraPosR offset, and makes the
		// player the reference for the next CameraToTarget.
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){
		// Shifts the camera by the offset between the new target and the previous one, folding
		// height into x and z: a target 2 units higher, dist (0,2,0), moves the camera by
		// (-1,0,1). The player serves as the reference when none is set.
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 dist = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(dist.x - dist.y * 0.5f, 0f, dist.z + dist.y * 0.5f);
		cameraTarget = target;
	}
	
	void FireMagic(){
		playerObj.GetComponent<Animator>().speed = 1f;
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTarget.transform.position, Quaternion.Euler(270f, 0f, 0f));
	}
	
	void AgentMove(GameObject target, Vector3 pos){
		// Re-enables an agent that MoveToPoint switched off, so a destination can be set on it.
		if(target.GetComponent<NavMeshAgent>().enabled == false){
			target.GetComponent<NavMeshAgent>().enabled = true;
		}
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
	
	void MagicMotion(GameObject target){
		magicTarget = target;
		dataSet.PlaySound("magicCircle");
		// The cast animation runs at 3.2 times speed and a magic circle is placed 0.1 above the
		// target; FireMagic, 0.7 s later, restores speed 1 and spawns the spell at the same
		// target.
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		GameObject instObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTarget.transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(270f, 0f, 0f)) as GameObject;
		instObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		instObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		instObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke("FireMagic", 0.7f);
	}
}
