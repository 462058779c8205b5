/*
 * Runs a scripted cutscene from a per-language text resource with one line per step. Each line is
 * either a talk line shown in the talk window or an "event:N" line that starts numbered action N.
 * ShowEvent reads the line at eventStep, and a mouse release moves to the next line once touchLock
 * is cleared. Action lines run DoEvent, which uses subStep to split one action into stages. Stages
 * that wait for motion set a flag (camera, light, volume fade, straight move, agent) that Update
 * polls each frame, calling DoEvent again when the motion ends; timed stages use Invoke by name
 * instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_kate_3 : MonoBehaviour {
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	public List<string> eventList = new List<string>();
	List<GameObject> objList = new List<GameObject>();
	TextAsset textAsset;
	List<GameObject> magicTargetList = new List<GameObject>();

	GameObject mainCamera;
	bool cameraMoving;	//cameramoving....
	Vector3 cameraDestination;
	/// <summary>
	/// Index into eventList of the line now in play; it only moves forward.
	/// </summary>
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	/// <summary>
	/// While true, taps are ignored. ShowEvent sets it on every line and only talk lines clear it,
	/// 0.5 seconds later, so taps cannot cut into an action.
	/// </summary>
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage counter inside the current action; most finishing stages reset it to 0 so the next
	/// multi-stage action starts at its first stage.
	/// </summary>
	int subStep = 0;

	//no causality move
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	
	//talking list file
	public string talkingListFile;
	GameObject targetObj;
	Vector3 iniPos;

	Vector3 iniPos2;

	//agentMove
	GameObject agentMoveTarget;
	bool agentMoving;
	GameObject cameraTarget;

	bool volumeDown;

	Player_play player;

	Material color;
	Material color2;
	bool colorDown;

	/// <summary>
	/// Last measured distance to destination; Update ends the move as soon as the distance stops
	/// shrinking, which also catches an overshoot past the target.
	/// </summary>
	float pastDistance;

	Light kateLight;
	bool lightOn;

	/// <summary>
	/// While true, ShowEvent does nothing, so ShowEvent calls queued by Invoke are ignored during a
	/// skip.
	/// </summary>
	bool skipTalkChecking;


	void Start(){
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_kate_3_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;

		playCenter.movingCheck = false;
		// Setting the agent's destination to its own position halts any walk in progress before
		// the scene starts.
		playerObj.GetComponent<NavMeshAgent> ().destination = playerObj.transform.position;

		player = playerObj.GetComponent<Player_play>();

		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		// Blank or whitespace-only lines are dropped so eventList indices count only real script
		// lines; kept lines are stored untrimmed.
		string[] line = textAsset.ToString ().Split ('\n');
		for(int i = 0; i < line.Length; i ++){
			if(line[i].Trim().Length > 0){
				eventList.Add(line[i]);
			}
		}

		SetEnvironment ();
		ShowEvent ();
	}

	void CheckSkipTalk_component(){
		// Runs only when touch is free and the FieldEvent's current entry contains fileName
		// without its first five and last three characters. It then steps eventStep past talk
		// lines, at most 50, and shows the first "event" line it reaches.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			for(int i = 0; i < 50; i++){
				string[] div = eventList[eventStep].Split(':');
				if(div[0] != "event"){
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
			touchLock = true;
			// Lines split on ':'. Any first field other than "event" makes a talk line, and
			// ShowTalkWindow gets the second field, then the first. Text after a further ':' is
			// not shown, since only div[1] is used.
			string[] div = eventList[eventStep].Split(':');
			if(div[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(div[1], div[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				// For "event:4", nowSpecialEventNum becomes 4 and DoEvent runs case 4 at the
				// current subStep.
				nowSpecialEventNum = int.Parse(div[1]);
				DoEvent();
			}
		}
	}

	void Update () {
		// The eventList.Count-1 bound keeps the last line in play instead of indexing past the
		// list.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep ++;
			ShowEvent();
		}

		//camera to target
		if(cameraMoving){
			// Closes 4*deltaTime of the remaining gap each frame, an ease-out: at 60 frames per
			// second about 6.7% per frame, snapping to the destination once within 0.01.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position)*Time.deltaTime*4f;
			if(Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		if(moving){
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 of destination or when the distance grows, then DoEvent
			// continues the action.
			if(distance > 0.05f && pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction*Time.deltaTime*speed;
			}else{
				speed = 0.0f;
				moving = false;
				DoEvent();
			}
		}

		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0.0f){
			DoEvent();
			agentMoving = false;
		}

		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// Multiplies volume by 0.95 per frame; from 1.0 it drops below 0.05 after 59
				// frames. The BGM is then stopped, its name cleared and volume restored to 1 for
				// the next track before DoEvent continues.
				dataSet.audio.volume *= 0.95f;
			}else{
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1f;
				volumeDown = false;
				DoEvent();
			}
		}

		if(colorDown){
			if(color.color.r > 0){
				color.color = new Color(color.color.r-0.05f, color.color.g-0.05f, color.color.b-0.05f, 1);
				color2.color = color.color;
			}else{
				colorDown = false;
			}
		}
		if(lightOn){
			if(kateLight.intensity < 1.7f){
				// Intensity rises by 1 per second until 1.7; then DoEvent moves case 4 to its last
				// stage.
				kateLight.intensity += 1*Time.deltaTime;
			}else{
				lightOn = false;
				DoEvent();
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){
		mainCamera = GameObject.Find ("mainCamera").gameObject;

		objList.Add (GetComponent<FieldEvent>().obj);

		// objList[0] is the FieldEvent's obj, and its child "kateLight" supplies the Light; cases
		// 4 to 6 index objList on this layout.
		kateLight = objList[0].transform.Find("kateLight").GetComponent<Light>();
	}

	/// <summary>
	/// Moves tObj in a straight line at sp units per second, stepped in Update; its NavMeshAgent is
	/// disabled before the transform is moved directly.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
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
		case 0:
			switch(subStep){
			// Stage 0 starts the volume fade; Update calls DoEvent when it ends, which reaches
			// stage 1.
			case 0:
				volumeDown = true;
				subStep ++;
				break;
			case 1:
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			dataSet.PlayBGMSound("bg_sad");
			eventStep ++;
			ShowEvent ();
			break;
		case 2:
			// The effect spawns at the player; the sleep animation plays only when not riding, and
			// the next line appears 2 seconds later through Invoke.
			GameObject effectObj = Instantiate(Resources.Load("Effect/recoverEffect2")  as GameObject, playerObj.transform.position, Quaternion.identity) as GameObject;
			effectObj.name = "evil_1";
			subStep = 0;
			eventStep ++;
			if(player.ridingMode == false){
				player.Animate("sitSleep", 0.2f);
			}
			dataSet.PlaySound("evil_1");
			Invoke ("ShowEvent", 2.0f);
			break;
		case 3:
			if(player.ridingMode == false){
				player.Animate("idle", 0.2f);
				dataSet.PlaySound("cloth_1");
			}
			eventStep ++;
			Invoke ("ShowEvent", 1.0f);
			break;
		case 4:
			//kate light
			switch(subStep){
			// Stage 0 pans the camera; arrival in Update runs stage 1, which starts the light
			// rise, whose end in Update runs stage 2.
			case 0:
				CameraToTarget(objList[0]);
				subStep ++;
				break;
			case 1:
				Destroy(objList[0].transform.Find ("smog").gameObject);
				lightOn = true;
				GameObject.Find ("kateLight").GetComponent<ParticleSystem> ().Play ();
				dataSet.PlaySound("warp_1");
				subStep ++;
				break;
			case 2:
				subStep = 0;
				eventStep ++;
				Invoke ("ShowEvent", 2f);
				break;
			}
			break;
		case 5:
			// The spawned circle becomes objList[1], which case 6 destroys, so case 5 has to run
			// before case 6.
			GameObject obj = Instantiate (Resources.Load ("Magic/homeMagicPlan")as GameObject, objList[0].transform.position, Quaternion.Euler (0, 0, 0))as GameObject;
			objList.Add(obj);
			dataSet.PlaySound("warp_1");
			subStep = 0;
			eventStep ++;
			Invoke ("ShowEvent", 2f);
			break;
		case 6:
			switch(subStep){
			// Stage 0 flashes white and removes the circle. 2 seconds later the kate object goes
			// and switch 191 is set, then 3 seconds later the music fades. The fade end pans the
			// camera back to the player, and arrival shows the next line after 1 second.
			case 0:
				Invoke("DoEvent",2f);
				Destroy(objList[1]);
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				dataSet.PlaySound("warp_1");
				subStep ++;
				break;
			case 1:
				Destroy (objList[0]);
				dataSet.switchList[191] = true;
				subStep ++;
				Invoke("DoEvent",3f);
				break;
			case 2:
				volumeDown = true;
				subStep ++;
				break;
			case 3:
				CameraToPlayer();
				subStep ++;
				break;
			case 4:
				subStep = 0;
				eventStep ++;
				Invoke ("ShowEvent",1f);
				break;
			}
			break;
		case 7:
			// Restores field BGM and passes control to FieldEvent; eventStep is not advanced here.
			dataSet.PlayBGMSound("bg_field_1");
			GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}

	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player, then has FieldEvent reload.
	/// </summary>
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play> ().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}

	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Shifts the camera by the horizontal offset from the previous target to the new one, keeping
	/// its height, with the player as the first reference. Example: previous (0,0,0), new (3,1,4),
	/// camera (0,5,-5) gives (3,5,-1).
	/// </summary>
	void CameraToTarget(GameObject target){
		if(cameraTarget == null)
			cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 dest = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(dest.x, 0, dest.z);
		cameraTarget = target;
	}

	void FireMagic() {
		dataSet.PlaySound ("fire_1");
		playerObj.GetComponent<Animator>().speed = 1;
		for(int i = 0; i < magicTargetList.Count; i++){
			Instantiate (Resources.Load("Magic/magic_1")as GameObject, magicTargetList[i].transform.position, Quaternion.Euler (270f, 0, 0));
		}
		magicTargetList.Clear ();
		DoEvent ();
	}

	/// <summary>
	/// agentMoving is armed 0.1 seconds later so Update does not read remainingDistance in the
	/// frame the destination is set.
	/// </summary>
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}

	void AgentMovingSwitchOn(){
		agentMoving = true;
	}

	/// <summary>
	/// Spawns a circle at each entry of magicTargetList with the player's animator at speed 3.2.
	/// 0.7 seconds later FireMagic spawns magic at the same targets, resets the speed to 1, clears
	/// the list and calls DoEvent.
	/// </summary>
	void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade ("magic_1", 0.2f);
		for(int i = 0; i < magicTargetList.Count; i ++){
			GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTargetList[i].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
			magicPlan.transform.Find ("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
			magicPlan.transform.Find ("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
			magicPlan.transform.Find ("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		}
		Invoke ("FireMagic", 0.7f);
	}
}
