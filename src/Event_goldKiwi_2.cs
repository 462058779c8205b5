/*
 * Plays the scene in which a bird flies off and the player gains a new animal. Start loads
 * per-language lines and finds the bird and the camera; ShowEvent shows talk lines or sends
 * "event:N" lines to DoEvent, and taps in Update move through the talk. Update also drives a
 * straight MoveToPoint and an eased camera move. Each of these calls DoEvent again when it
 * finishes so the subStep sequence can go on. Event 0 sends the bird to a point and destroys it.
 * Event 1 waits one second, grants "warrior_61", sets locks and passes control to FieldEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_goldKiwi_2 : MonoBehaviour {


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
	/// Index 0 is the bird; the magic helpers also place their effects at it.
	/// </summary>
	List<GameObject> objList = new List<GameObject>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	int subStep;
	
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	
	public string talkingListFile;
	GameObject targetObj;
	
	float pastDistance;
	
	
	/// <summary>
	/// While true, ShowEvent returns without acting, which lets the skip scan move eventStep.
	/// </summary>
	bool skipTalkChecking;
	
	void Start(){
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_goldKiwi_2_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		playerObj=GameObject.Find("player").gameObject;
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		
		
		textAsset=(TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset));
		
		
		var lines = textAsset.ToString().Split('\n');
		for (var i=0;i<lines.Length;i++){
			if(lines[i].Trim().Length>0){
				eventList.Add(lines[i]);
			}
		}
		
		// Must run before ShowEvent, since DoEvent and the camera code use objList[0] and
		// mainCamera.
		SetEnvironment();
		
		ShowEvent();
	}
	
	
	
	void CheckSkipTalk_component(){
		if(!touchLock && GetComponent<FieldEvent>()){
			// Matches the FieldEvent's current entry against fileName without its first five and
			// last three characters, then skips at most 50 talk lines to the next event line.
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				
				skipTalkChecking=true;
				
				for(int i=0; i < 50; i++){
					var typeAndContents = eventList[eventStep].Split(':');
					
					if(typeAndContents[0] != "event"){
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
		if(!skipTalkChecking){
		touchLock=true;
		var typeAndContents = eventList[eventStep].Split(':');
		
		
		// Talk lines reopen taps 0.5 s later; event lines keep touchLock set.
		if(typeAndContents[0] != "event"){
			playCenter.skipOK=true;
			playCenter.ShowTalkWindow(typeAndContents[1],typeAndContents[0]);
			talkOn=true;
			Invoke("ReleaseTouchLock",0.5f);
		}else{
			if(talkOn){
				playCenter.CloseTalkWindow();
			}
			
			
			nowSpecialEventNum=int.Parse(typeAndContents[1]);
			
			
			DoEvent();
		}
		}
	}
	
	void Update(){
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			
			ShowEvent();
		}
		
		
		if(cameraMoving){
			// Each frame covers deltaTime*4 of the remaining gap, so the camera eases in; at 60
			// fps that is about 6.7% of the gap per frame.
			mainCamera.transform.position+=(cameraDestination - mainCamera.transform.position)*Time.deltaTime*4;
			
			// The camera snaps onto the target once within 0.01 units, then DoEvent continues.
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}
		
		if(moving){
			var distance =  Vector3.Distance(targetObj.transform.position, destination);
			
			// The move stops within 0.05 units or when the distance grows after an overshoot,
			// without snapping to the destination.
			if(distance > 0.05f && pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving=false;
				DoEvent();
				
			}	
		}
		
	}
	
	
	void ReleaseTouchLock(){
		touchLock=false;	
	}
	
	
	
	void SetEnvironment(){
		

		
		objList.Add(GameObject.Find("bird").gameObject);

		mainCamera=GameObject.Find("mainCamera").gameObject;
		
	}
	
	
	
	
	/// <summary>
	/// The direction is fixed when the move starts; the agent is disabled so Update's position
	/// writes apply.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		
		targetObj=tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}
		speed=sp;
		moving=true;
		destination=pos;
		direction= (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
		
	}
	
	
	
	
	void DoEvent(){
		switch(nowSpecialEventNum) {
		
		case 0:
			switch(subStep){
				
			case 0:
				
				
				// Detaching the bird lets it move in world space without following its parent.
				objList[0].transform.SetParent(null);
				MoveToPoint(objList[0],GameObject.Find("eventPoint_blackBird").transform.position,1);
				playerObj.transform.rotation = Quaternion.Euler(0,152,0);
				playCenter.ShowEmotionPop(playerObj,1);
				objList[0].transform.LookAt(GameObject.Find("eventPoint_blackBird").transform.position);
				
				subStep+=1;
				break;
				
			// Runs when the bird's move ends in Update.
			case 1:
				dataSet.birding=false;

				Destroy(objList[0]);
				
				playCenter.ShowInfoPopWindow(112);
				// touchLock stays set from the event line, so taps do nothing during the 2 s wait;
				// eventStep is raised before the delayed ShowEvent reads it.
				Invoke ("ShowEvent",2);
				subStep=0;
				eventStep+=1;
				
				break;
			}
			break;
			
			
			
		case 1:
			switch(subStep){
				
			case 0:
				subStep+=1;
				// Calling DoEvent again through Invoke makes a one-second pause; subStep is raised
				// first so the second call takes the next case.
				Invoke ("DoEvent",1);
				break;
			case 1:
				// The new animal is added to the list, set on the player and recorded as
				// DataSet.nowAnimal.
				dataSet.myAnimals.Add("warrior_61");
				playerObj.GetComponent<Player_play>().SetNewAnimal("warrior_61");
				dataSet.nowAnimal="warrior_61";
				playerObj.GetComponent<Animator>().Play("idle");


				subStep=0;
				eventStep=eventStep;



				dataSet.switchList[182]=true;

				

				// Going home and the tent are locked in PlayCenter, and the lock is mirrored in
				// DataSet before FieldEvent takes over.
				playCenter.lockToHome=true;
				playCenter.lockTent=true;
				playCenter.SetLocking();
				dataSet.lockingTendAndGoHome=true;

				GetComponent<FieldEvent>().DoNextEvent();

				break;
			}
			break;
			
			
		}
	}



	/// <summary>
	/// Aims the camera at the player's position plus Player_play.cameraPosR; Update eases the
	/// camera there and then calls DoEvent.
	/// </summary>
	void CameraToPlayer(){
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		
		cameraDestination=playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target){
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		// Only the horizontal offset from the player to the target is added, so the camera pans at
		// its current height. A target 2 units east of the player shifts the camera 2 units east.
		var pos=target.transform.position-playerObj.transform.position;
		cameraDestination=mainCamera.transform.position + new Vector3(pos.x,0,pos.z);
	}



	/// <summary>
	/// Resets the animation speed to 1, plays a sound and spawns the magic effect at objList[0].
	/// </summary>
	void FireMagic(){
		playerObj.GetComponent<Animator>().speed=1;
		dataSet.PlaySound("fire_1");
		
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, objList[0].transform.position,Quaternion.Euler(270,0,0));
	}
	
	
	/// <summary>
	/// Plays the casting motion at 2.5 speed and spawns a magic circle 0.1 units above objList[0],
	/// with a texture on each of its three children. FireMagic runs 1 s later. objList[0] must
	/// still exist, and event 0 destroys it.
	/// </summary>
	void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed=2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1",0.2f);
		
		GameObject magicPlan=Instantiate(Resources.Load("Magic/magicPlan") as GameObject, objList[0].transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(270,0,0)) as GameObject;
		
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture=Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture=Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture=Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke ("FireMagic",1);
		
	}
	
}
