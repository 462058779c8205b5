/*
 * Plays a short scripted scene from a per-language text resource in which a dragon prefab is
 * spawned and drifts along negative x. The camera follows the dragon and then returns to the
 * player. Talk lines wait for a tap, and "event:N" lines run DoEvent. Camera pans are polled in
 * Update, which also zooms the orthographic camera and calls DoEvent when a pan ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_lightning_1 : MonoBehaviour {
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	public List<string> eventList = new List<string>();
	List<GameObject> objList = new List<GameObject>();
	TextAsset textAsset;

	GameObject mainCamera;
	bool cameraMoving;	//cameramoving....
	Vector3 cameraDestination;
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	int subStep = 0;

	//no causality move
	public Vector3 destination;
	Vector3 direction;
	float speed;

	//talking list file
	public string talkingListFile;
	GameObject targetObj;

	/// <summary>
	/// When true, pans to a target other than the player also zoom out.
	/// </summary>
	bool outCamera;
	GameObject cameraTarget;

	bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_lightning_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;

		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent> ().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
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
		// Skips past up to 50 talk lines to the next "event" line, only when FieldEvent's current
		// entry contains the trimmed fileName.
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
				nowSpecialEventNum = int.Parse(div[1]);
				DoEvent();
			}
		}
	}
	
	void Update () {
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep ++;
			ShowEvent();
		}

		//camera to target
		if(cameraMoving){
			// Zoom steps are 0.05 per frame, not scaled by time. Toward the player the size falls
			// to 1; elsewhere, with outCamera, it grows to 2.2, about 24 frames from size 1.
			if(cameraTarget == playerObj){
				if(mainCamera.GetComponent<Camera>().orthographicSize > 1f){
					mainCamera.GetComponent<Camera>().orthographicSize -= 0.05f;
				}
			}else{
				if(outCamera == true && mainCamera.GetComponent<Camera>().orthographicSize < 2.2f){
					mainCamera.GetComponent<Camera>().orthographicSize += 0.05f;
				} 
			}

			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position)*Time.deltaTime*4f;
			if(Vector3.Distance (mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		// The dragon in objList[0] drifts 4 units per second along negative x while it exists,
		// during talk lines too.
		if(objList.Count > 0 && objList[0] != null)objList[0].transform.position += new Vector3(-4f*Time.deltaTime,0,0);

	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}

	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				// Spawns the dragon at dragonPoint_0 facing 270 degrees, sets its shadow projector
				// and pans toward dragonPoint_1 with zoom-out on. Arrival runs stage 1, which
				// plays "dragon_1", turns zoom-out off and shows the next line after 3.5 seconds.
				GameObject dragon = Instantiate(Resources.Load("Play/Warrior/warrior_53") as GameObject, GameObject.Find ("dragonPoint_0(noLayer)").transform.position, Quaternion.Euler(0,270,0)) as GameObject;
				outCamera = true;
				dragon.name = "dragon";
				dragon.GetComponent<Animation>().Play ("fly");
				dragon.transform.Find ("shadow").GetComponent<Projector>().farClipPlane = 10;
				dragon.transform.Find ("shadow").GetComponent<Projector>().fieldOfView = 70;
				objList.Add(dragon);
				CameraToTarget(GameObject.Find ("dragonPoint_1(noLayer)").gameObject);
				subStep ++;
				break;
			case 1:
				dataSet.PlaySound("dragon_1");
				outCamera = false;
				subStep = 0;
				eventStep++;
				Invoke ("ShowEvent", 3.5f);
				break;
			}
			break;
		case 1:
			switch(subStep){
			case 0:
				subStep ++;
				// Pans back to the player while zooming in; on arrival stage 1 destroys the dragon
				// and passes control to FieldEvent.
				CameraToPlayer();
				break;
			case 1:
				Destroy(objList[0]);
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}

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
	/// With cameraTarget still null, the first pan measures the offset from the player, so the
	/// camera keeps its framing relative to the new point.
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
}
