/*
 * Scripts a bird-riding departure from a per-language text file. Talk lines advance on click, and
 * "event:N" lines run branch N of DoEvent. Each step starts a straight-line move through
 * MoveToPoint or a delayed Invoke. Update calls DoEvent again when the move ends, and subStep then
 * picks the next action. The last branch records history, sets warp data and loads the island
 * field scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Event_part2_1 : MonoBehaviour {
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
	/// <summary>
	/// Index 0 is the bird found in SetEnvironment, and every DoEvent branch relies on it.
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
	private GameObject targetObj;
	
	private float pastDistance;
	
	private bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_part2_1_" + dataSet.language;
		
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
		// For "event_part2_1_en", Substring(5, 8) gives "_part2_1". If the field event's current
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
		
		if(moving){
			// The move stops within 0.05 of the destination or on the first frame the distance
			// grows, which catches an overshoot. Position is not snapped, so the object may end
			// one frame's step past the point.
			if(Vector3.Distance(targetObj.transform.position, destination) > 0.05f && pastDistance >= Vector3.Distance(targetObj.transform.position, destination)){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0.0f;
				moving = false;
				
				// Arrival re-enters DoEvent, which relies on subStep having been advanced when the
				// move was started.
				DoEvent();
			}
		}
	}
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	/* Event Function */
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			// The agent is switched off so it does not reposition the object while the transform
			// is moved by hand.
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		
		speed = sp;
		moving = true;
		destination = pos;
		// The direction is fixed at the start. A 0.1 rise at speed 1 takes about 0.1 seconds.
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	
	
	/* Setting environment */
	void SetEnvironment(){
		objList.Add(GameObject.Find("bird").gameObject);
	}
	
	/* Event Main */
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				playerObj.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				// The bird is placed at the player's headPoint. Smog stops, the current animal is
				// cleared and the riding animation plays at 0.35 speed.
				objList[0].transform.position = playerObj.transform.Find("headPoint").transform.position;
				objList[0].GetComponent<Animation>().Play("transport");
				
				GameObject.Find("smog").GetComponent<ParticleSystem>().enableEmission = false;
				dataSet.nowAnimal = string.Empty;
				playerObj.GetComponent<Player_play>().SetOffAnimal();
				playerObj.GetComponent<Animator>().CrossFade("ridingBird_2", 0.1f);
				
				playerObj.GetComponent<Animator>().speed = 0.35f;
				playerObj.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0.0f, 0.1f, 0.0f), 1.0f);
				subStep = 1;
				break;
			case 1:
				GameObject obj = Instantiate(Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject, objList[0].transform.position + new Vector3(-0.1f, 0.2f, 0.0f), Quaternion.identity) as GameObject;
				obj.transform.SetParent(objList[0].transform);
				// The name lets branch 1 find and destroy this icon with GameObject.Find.
				obj.name = "emotion_2";
				
				// A rise of 1.0 at speed 0.5 lasts about two seconds before subStep 2 moves to the
				// next line.
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0.0f, 1.0f, 0.0f), 0.5f);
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
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[43]);
				// The player flies 5 units along -z at speed 0.5, roughly ten seconds, while the
				// bird's mini talk box shows.
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0.0f, 0.0f, -5.0f), 0.5f);
				subStep = 1;
				break;
			case 1:
				Destroy(GameObject.Find("emotion_2").gameObject);
				subStep = 2;
				// This waits two seconds through Invoke instead of a move. subStep is already 2
				// when DoEvent runs again.
				Invoke("DoEvent", 2.0f);
				break;
			case 2:
				eventStep++;
				subStep = 0;
				ShowEvent();
				break;
			}
			break;
		case 2:
			switch(subStep){
			case 0:
				dataSet.AddHistory("5");
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[49]);
				// Detaching the bird leaves it in place while the player drops.
				objList[0].transform.SetParent(null);
				// A 2-unit drop at speed 3 takes about 0.67 seconds, so the splash at 0.4 seconds
				// comes before landing.
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0.0f, -2.0f, 0.0f), 3.0f);
				Invoke("SplashEffect", 0.4f);
				subStep = 1;
				break;
			case 1:
				// On landing, the warp data and switch 6 are set before the scene change.
				dataSet.birding = false;
				dataSet.warpAngle = 180.0f;
				dataSet.warpPoint = "iniPos";
				dataSet.switchList[6] = true;
				playCenter.MoveToScene("Field_island_1");
				break;
			}
			break;
		}
	}
	
	void SplashEffect(){
		// Spawns the water effect at the player's position, rotated 270° on x, then plays the
		// splash sound and switches to the fall animation.
		Instantiate(Resources.Load("Effect/waterEffect_1") as GameObject, playerObj.transform.position, Quaternion.Euler(270.0f, 0.0f, 0.0f));
		dataSet.PlaySound("splash_1");
		playerObj.GetComponent<Animator>().CrossFade("anim_eventPart_2_1_1", 0.2f);
	}
}
