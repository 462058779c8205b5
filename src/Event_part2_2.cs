/*
 * Scripts a meeting with a warrior that ends with the player given a bird, driven by a
 * per-language text file. Talk lines advance on click, and "event:N" lines run branch N of
 * DoEvent. Its steps resume from Update when the camera pan arrives or from delayed Invoke calls.
 * Branches 1 to 3 each cast through MagicMotion, which schedules FireMagic one second later, so
 * the hit lands before the 2.5-second resume returns the warrior to idle. Branch 4 sets the bird
 * state, removes the warrior and this object, and hands on to the field event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Event_part2_2 : MonoBehaviour {
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
	/// <summary>
	/// Index 0 is warrior_2 from SetEnvironment; DoEvent, FireMagic and MagicMotion all use it.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	
	private int eventStep = 0;
	
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	
	private bool touchLock;
	
	private bool talkOn;
	public int nowSpecialEventNum = 0;
	private int subStep = 0;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private GameObject mainCamera;
	
	private bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_part2_2_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		
		//Read File
		textAsset = Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset)) as TextAsset;
		// Blank lines are dropped, so each list entry is one step.
		string[] line = textAsset.ToString().Split('\n');
		for(int i = 0; i < line.Length; i++){
			if(line[i].Trim().Length > 0){
				eventList.Add(line[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	void CheckSkipTalk_component(){
		// For "event_part2_2_en", Substring(5, 8) gives "_part2_2". If the field event's current
		// step names this event, talk lines are skipped and the first "event" line runs.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))){
			skipTalkChecking = true;
			for(int i = 0; i < 50; i++){
				string[] text = eventList[eventStep].Split(':');
				if(text[0] != "event"){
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
			
			string[] text = eventList[eventStep].Split(':');
			
			if(text[0] != "event"){	//Talk Event
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(text[1], text[0]);
				talkOn = true;
				
				Invoke("ReleaseTouchLock", 0.5f);
			}else{	//Nomal Event
				if(talkOn){
					playCenter.CloseTalkWindow();	
				}
				nowSpecialEventNum = int.Parse(text[1]);
				DoEvent();
			}
		}	
	}
	
	void Update(){
		if(!touchLock){
			if(Input.GetMouseButtonUp(0)){
				if(eventStep < eventList.Count - 1){
					eventStep++;
					ShowEvent();
				}
			}
		}
		
		if(cameraMoving){
				// Each frame closes 4 × deltaTime of the remaining gap. Within 0.01 the camera
				// snaps to the destination and DoEvent resumes the pending subStep.
				mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4.0f;
				
				if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
					mainCamera.transform.position = cameraDestination;
					cameraMoving = false;
					DoEvent();
				}
			}
	}
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	
	
	/* Setting environment */
	void SetEnvironment(){
		objList.Add(GameObject.Find("warrior_2").gameObject);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	/* Event Main */
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[68]);
				// The player turns to the warrior and the camera pans toward it. Arrival runs
				// subStep 1, which waits two more seconds before the next line.
				playerObj.transform.LookAt(objList[0].transform.position);
				CameraToTarget(objList[0]);
				subStep = 1;
				break;
			case 1:
				Invoke("DoEvent", 2.0f);
				subStep = 2;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			switch(subStep){
			case 0:
				// The cast starts now. FireMagic follows at 1.0 s, and this branch resumes at 2.5
				// s to set the warrior idle facing the player, with emotion pop 1 in this case
				// only.
				MagicMotion();
				subStep = 1;
				Invoke("DoEvent", 2.5f);
				break;
			case 1:
				playCenter.ShowEmotionPop(objList[0], 1);
				objList[0].GetComponent<Animation>().Play("idle");
				objList[0].transform.LookAt(playerObj.transform.position);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 2:
			switch(subStep){
			case 0:
				MagicMotion();
				subStep = 1;
				Invoke("DoEvent", 2.5f);
				break;
			case 1:
				objList[0].GetComponent<Animation>().Play("idle");
				objList[0].transform.LookAt(playerObj.transform.position);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 3:
			switch(subStep){
			case 0:
				MagicMotion();
				subStep = 1;
				Invoke("DoEvent", 2.5f);
				break;
			case 1:
				objList[0].GetComponent<Animation>().Play("idle");
				objList[0].transform.LookAt(playerObj.transform.position);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4:
			switch(subStep){
			case 0:
				playerObj.GetComponent<Animator>().CrossFade("idle", 0.5f);
				subStep = 1;
				CameraToPlayer();
				break;
			case 1:
				// Switch 22 and the bird state are set, and the event flags on PlayCenter and the
				// player are cleared, before this object goes.
				dataSet.switchList[22] = true;
				playCenter.ShowInfoPopWindow(25);
				playCenter.eventing = false;
				playerObj.GetComponent<Player_play>().eventing = false;
				dataSet.birding = true;
				playerObj.SendMessage("SetBird");
				Destroy(objList[0]);
				// Destroy takes effect at the end of the frame, so the FieldEvent lookup on the
				// next line still finds the component.
				Destroy(this.gameObject);
				GetComponent<FieldEvent>().DoNextEvent();
				playCenter.OpenUI();
				break;
			}
			break;
		}
	}
	void SplashEffect(){
		Instantiate(Resources.Load("Effect/waterEffect_1") as GameObject, playerObj.transform.position, Quaternion.Euler(270.0f, 0.0f, 0.0f));
		dataSet.PlaySound("splash_1");
		playerObj.GetComponent<Animator>().CrossFade("anim_eventPart_2_1_1", 0.2f);
	}
	
	void CameraToPlayer(){
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;	
		// The destination is the player position plus the cameraPosR offset read from Player_play.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){	
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;	
		Vector3 direct = target.transform.position - playerObj.transform.position;
		// Only the horizontal player-to-warrior offset is added, so the camera keeps its height.
		cameraDestination = mainCamera.transform.position + new Vector3(direct.x, 0.0f, direct.z);
	}
	
	void FireMagic(){
		objList[0].GetComponent<Animation>().Play("lose");
		// Animator speed returns to 1 after MagicMotion raised it to 2.5.
		playerObj.GetComponent<Animator>().speed = 1.0f;
		playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[69]);
		dataSet.PlaySound("fire_1");
		
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, objList[0].transform.position, Quaternion.Euler(270.0f, 0.0f, 0.0f));
	}
	void MagicMotion(){
		dataSet.PlaySound("magicCircle");
		// The cast animation runs at 2.5× speed until FireMagic resets it.
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		// The magic plane spawns 0.1 above the warrior, rotated 270° on x, and its three child
		// planes get their textures set.
		GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, objList[0].transform.position + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(270.0f, 0.0f, 0.0f)) as GameObject;
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke("FireMagic", 1.0f);
	}
}
