/*
 * Plays a scripted scene from a per-language text resource, one line at a time. Lines whose first
 * colon-separated field is not "event" are shown as talk, and "event" lines pick a numbered step
 * in DoEvent. DoEvent is a two-level state machine over nowSpecialEventNum and subStep: each
 * sub-step starts something timed or moving and returns, and the next sub-step runs when an Invoke
 * fires or when Update sees the camera, a sliding object or a navmesh agent arrive. A finished
 * event resets subStep, moves eventStep on and calls ShowEvent, so eventStep, subStep and
 * touchLock are the state these methods share. Event 15 hands control back to FieldEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_springEvent_3 : MonoBehaviour {

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// Index into eventList of the line now shown. Clicks in Update advance it, and so does each
	/// finished event in DoEvent.
	/// </summary>
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Blocks clicks from advancing the script. Every ShowEvent call sets it, and only
	/// ReleaseTouchLock clears it, half a second after a talk line, so it stays set through an
	/// event until the next talk line.
	/// </summary>
	private bool touchLock;
	private bool talkOn;

	public int nowSpecialEventNum;
	/// <summary>
	/// Position inside the current numbered event. Each event that uses it sets it back to 0 before
	/// moving eventStep on; otherwise the next event would start part way through.
	/// </summary>
	private int subStep;

	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;

	private bool cameraMoving;
	private Vector3 cameraDestination;
	private GameObject mainCamera;

	private GameObject targetObj;
	private Player_play player;

	private Vector3 iniPos;

	public List <string> eventList = new List<string>();
	public List <string> magicPlanList = new List<string>();

	/// <summary>
	/// Index 0 is the character spawned in event 2, and events 4 to 13 use it, so those need event
	/// 2 to have run first.
	/// </summary>
	private List <GameObject> objList = new List <GameObject>();
	private GameObject agentMoveTarget;
	private bool agentMoving;

	private GameObject cameraTarget;
	private bool volumeDown = false;
	
	/// <summary>
	/// Distance left on the previous frame of a MoveToPoint slide, used to notice an overshoot.
	/// </summary>
	private float pastDistance;

	/// <summary>
	/// Animal the player was riding when event 0 began; event 15 gives it back to the player.
	/// </summary>
	public GameObject pat;
	
	/// <summary>
	/// While true, ShowEvent does nothing, so the skip loop can step eventStep without showing
	/// lines.
	/// </summary>
	private bool skipTalkChecking = false;
	
	void Start () 
	{
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		fileName = "event_springEvent_3_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		player = playerObj.GetComponent<Player_play> ();
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName,typeof(TextAsset));
		// Lines are split on '\n' only and blank ones are dropped, so eventStep counts only
		// non-blank lines.
		string[] st = textAsset.ToString().Split ('\n');
		
		for (int i = 0; i < st.Length; i++)
		{
			if (st[i].Trim().Length > 0)
			{
				eventList.Add(st[i]);
			}
		}
		


		SetEnvironment ();
		ShowEvent ();
	}
	//if player have tried this step. skip event and do next event.
	void CheckSkipTalk_component(){
		// The text compared is fileName without its first five and last three characters. With a
		// two-letter language such as "en", "event_springEvent_3_en" becomes "_springEvent_3". The
		// loop runs only if clicks are unlocked and the current FieldEvent entry contains that
		// text.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length - 8))){
			skipTalkChecking = true;
			// Steps past up to 50 talk lines to the next "event" line and runs it, clearing
			// skipTalkChecking just before so that ShowEvent is not blocked.
			for(int k = 0; k < 50; k++){
				string[] tempArr = eventList[eventStep].Split(':');
				if(tempArr[0] == "event"){
					skipTalkChecking = false;
					ShowEvent();
					break;
				}else{
					eventStep++;
				}
			}
		}
	}
	void ShowEvent(){
		if(!skipTalkChecking){
			touchLock = true;
			// A talk line sends both fields to the talk window, second field first. An "event"
			// line's second field must parse as an int, or int.Parse throws.
			string[] eventSplit = eventList[eventStep].Split(':');
			if(eventSplit[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(eventSplit[1], eventSplit[0]);
				talkOn = true;
				// Half a second of locked input keeps the click that opened this line from also
				// skipping it.
				Invoke ("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(eventSplit[1]);
				DoEvent();
			}
		}
	}
	
	void Update () 
	{
		// The bound stops a click on the last line from reading past eventList, so the last line
		// moves on only through DoEvent.
		if (touchLock == false && Input.GetMouseButtonUp (0) && eventStep < eventList.Count - 1) {
			eventStep ++;
			ShowEvent ();
		}
		
		if(cameraMoving){
			// Each frame covers 4·deltaTime of the remaining gap, about 6.7% at 60 fps, so the
			// camera slows as it nears. The snap within 0.01 ends the move and resumes DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position , cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		if(moving){
			float dis = Vector3.Distance(targetObj.transform.position , destination);
			
			// Stops within 0.05 units or as soon as the distance grows, which catches the frame
			// where the object steps past its goal. Either way DoEvent is called once.
			if(dis > 0.05f && pastDistance >= dis){
				pastDistance = Vector3.Distance(targetObj.transform.position , destination);
				
				targetObj.transform.position += direction * Time.deltaTime * speed;
				
			}else{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		
		if(agentMoving){
			// A remainingDistance of exactly 0 counts as arrival. AgentMove switches this check on
			// only 0.1 s after setting the destination.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0){
				DoEvent();
				agentMoving = false;
			}
		}
		if(volumeDown){
			// Fades by 5% per frame, not per second. From volume 1 it passes the 0.05 floor after
			// 59 frames and is then set to 0.
			if(dataSet.audio.volume > 0.05f){
				dataSet.audio.volume = dataSet.audio.volume * 0.95f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}

	void ReleaseTouchLock(){
		touchLock = false;
	}



	/// <summary>
	/// Slides tObj in a straight line at sp units per second; Update calls DoEvent on arrival.
	/// Turning off the NavMeshAgent keeps the agent from also driving the transform.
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
		pastDistance = Vector3.Distance(targetObj.transform.position , destination);
		
	}

	void SetEnvironment(){
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	void DoEvent(){
		// Each outer case is one numbered event, and nested subStep cases run one per call. The
		// call for the next sub-step comes from an Invoke or from an arrival seen in Update.
		switch(nowSpecialEventNum){
			//a.player find an animal and fly to mother spring by magicPlan
		case 0:
			switch(subStep){
			case 0:
				
				if(player.ridingMode){
					
					// Kept so event 13 can carry the ridden animal across the player rebuild and
					// event 15 can hand it back.
					pat = player.animal;
					
					player.SetOffAnimal();
				}
				GameObject.Find("bird").transform.SetParent(null);
				// Starts the per-frame fade in Update. Sub-step 2 later stops the sound and sets
				// volume back to 1.
				volumeDown = true;
				playCenter.ShowEmotionPop(playerObj , 1);
				Invoke ("DoEvent", 1f);
				subStep ++;
				break;
			case 1:
				CameraToTarget(GameObject.Find("eventPoint_spring").gameObject);
				subStep ++;
				break;
			case 2:
				dataSet.StopSound();
				dataSet.audio.volume = 1f;
				player.Animate("walk" , 0.2f);
				// Walk speed is lowered to 80% for this approach, and sub-step 3 restores runSpeed
				// after the agent arrives.
				player.agent.speed = player.walkSpeed * 0.8f;
				AgentMove(playerObj, GameObject.Find("eventPoint_motherPoint_sub_2").transform.position);
				subStep ++;
				break;
			case 3:
				player.Animate("idle" , 0.2f);
				player.agent.speed = player.runSpeed;
				MoveToPoint(GameObject.Find("bird").gameObject, GameObject.Find("eventPoint_motherPoint_sub_3").transform.position, 1.5f);
				subStep ++;
				break;
			case 4:
				GameObject mP_sub = Instantiate (Resources.Load ("Magic/homeMagicPlan")as GameObject, GameObject.Find("eventPoint_spring").transform.position, Quaternion.identity)as GameObject;
				mP_sub.name = "springEffect_1";
				
				dataSet.PlaySound("warp_1");
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//b.bgm change
		case 1:
			dataSet.audio.volume = 1;
			dataSet.PlayBGMSound("bg_sad");
			eventStep ++;
			ShowEvent();
			break;
			
			//c.special Eliy appeared.
		case 2:
			switch (subStep) {
			case 0:
				CameraToPlayer();
				subStep ++;
				break;
			case 1:
				GameObject mP_sub_1 = Instantiate (Resources.Load ("Magic/homeMagicPlan")as GameObject, GameObject.Find("eventPoint_motherPoint_sub_1").transform.position, Quaternion.identity)as GameObject;
				// Named so event 3 can find and destroy it.
				mP_sub_1.name = "springEffect_2";
				dataSet.PlaySound("warp_1");
				
				GameObject eliyObj = Instantiate (Resources.Load ("Play/eliy")as GameObject, GameObject.Find("eventPoint_motherPoint_sub_1").transform.position, Quaternion.Euler (0, 180, 0))as GameObject;
				eliyObj.name = "eliy";
				GameObject.Find("bird").transform.LookAt(eliyObj.transform.position);
				objList.Add(eliyObj);
				eventStep ++;
				subStep = 0;
				// eventStep is advanced now and the line appears after 2 s. Clicks stay locked
				// meanwhile because touchLock was set when this event line was shown.
				Invoke ("ShowEvent", 2f);
				break;
			}
			break;
			//d emotion pop
		case 3:
			Destroy(GameObject.Find("springEffect_2").gameObject);
			playCenter.ShowEmotionPop(playerObj , 1);
			eventStep ++;
			Invoke ("ShowEvent", 3);
			break;
			//e eliy to player
		case 4:
			switch(subStep){
			case 0:
				Invoke ("DoEvent", 1);
				subStep ++;
				break;
			case 1:
				objList[0].GetComponent<Animation>().Play("hug");
				subStep ++;

				// Moves the character 0.3 units along -z at 0.4 units per second, about 0.75 s,
				// while "hug" plays. Its arrival triggers sub-step 2.
				MoveToPoint(objList[0], objList[0].transform.position + new Vector3(0, 0, -0.3f), 0.4f);
				break;
			case 2:
				subStep = 0;
				eventStep ++;
				Invoke ("ShowEvent", 2);
				break;
			}
			break;
			//f finding my child?
		case 5:
			switch(subStep){
			case 0:
				// Events 5, 6 and 8 to 11 each show a mini talk box from
				// dataSet.fieldEventTalk_txt by index, then wait before the next line.
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//g i cannot find him everywhere.
		case 6:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 7:
			switch(subStep){
			case 0:
				playCenter.ShowEmotionPop(playerObj , 1);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//h there is a little bit smell of scent.
		case 8:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//i time is passing...
		case 9:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//J. We do not have much time.
		case 10:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 1:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[272]);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
			case 2:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//K:We move now. Mom said to do so.
		case 11:
			switch(subStep){
			case 0:
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
				subStep ++;
				Invoke ("DoEvent", 4f);
				break; 
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			//l.mother spring start
		case 12:
			GameObject mP_sub_2 = Instantiate (Resources.Load ("Magic/homeMagicPlan")as GameObject, GameObject.Find("eventPoint_motherPoint_sub_1").transform.position, Quaternion.identity)as GameObject;
			mP_sub_2.name = "springEffect_3";
			dataSet.PlaySound("warp_1");
			eventStep ++;
			Invoke ("ShowEvent", 2f);
			break;
			//m.player's stat up and power up.
		case 13:
			switch(subStep){
			case 0:
				subStep ++;
				dataSet.PlaySound("warp_1");
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 2);
				Invoke ("DoEvent", 2.5f);
				break;
			case 1:
				subStep ++;
				Destroy(GameObject.Find("bird").gameObject);
				if(player.animal != null){
					Destroy(player.animal);
				}
				dataSet.switchList[83] = true;
				// Position saved before the player object is destroyed, so SetPlayer places the
				// new player there. If an animal was ridden, dataSet.nowAnimal is empty while
				// SetPlayer runs and is put back after.
				Vector3 randP = playerObj.transform.position;
				string nAni = string.Empty;
				if(pat){
					nAni = dataSet.nowAnimal;
					dataSet.nowAnimal = string.Empty;
				}
				
				Destroy(playerObj);
				if(GameObject.Find("mainCamera")){
					Destroy(GameObject.Find("mainCamera").gameObject);
				}
				playCenter.SetPlayer(0f , randP);
				if(nAni.Length > 0){
					dataSet.nowAnimal = nAni;
				}
				Invoke ("DoEvent", 1.5f);
				break;
			case 2:
				// The earlier playerObj was destroyed in sub-step 1, so the new one is looked up
				// by name and handed to the current FieldEvent.
				playerObj = GameObject.Find("player");
				playCenter.nowEventPoint.GetComponent<FieldEvent>().player = playerObj.GetComponent<Player_play>();
				

				
				Destroy(objList[0]);
				Destroy(GameObject.Find("springEffect_3").gameObject);
				
				
				subStep ++;
				GameObject recoverEffect = Instantiate (Resources.Load ("Effect/recoverEffect")as GameObject, playerObj.transform.position, Quaternion.identity)as GameObject;
				recoverEffect.name = "powerUpEffect";

				
				Invoke ("DoEvent", 2f);
				break;
			case 3:
				playCenter.ShowInfoPopWindow(77);

				dataSet.equipList[2] = "equip-2-a";
				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 4:
				
				// The spell point rises by 20% rounded down.
				playCenter.ShowInfoPopWindow_r(55,"#power" , Mathf.Floor(dataSet.spellPoint* 0.2f).ToString());
				// The popup and the increase use the same pre-increase value, so the stat grows by
				// exactly what was shown: 37 shows 7 and becomes 44.
				dataSet.spellPoint +=  Mathf.Floor(dataSet.spellPoint* 0.2f);
				
				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 5:
				
				// Same as for spell point: 50 becomes 60 and the popup shows 10.
				playCenter.ShowInfoPopWindow_r(54,"#power" , Mathf.Floor(dataSet.maxMP* 0.2f).ToString());
				dataSet.maxMP +=  Mathf.Floor(dataSet.maxMP* 0.2f);
				
				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 6:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
		case 14:
			GameObject.Find("bird").transform.SetParent(null);
			// Turns the bird to 270° and the player to 90° about y, opposite headings.
			GameObject.Find("bird").transform.rotation = Quaternion.Euler (0, 270, 0);
			playerObj.transform.rotation = Quaternion.Euler (0, 90, 0);
			subStep = 0;
			eventStep ++;
			ShowEvent();
			break;
		case 15:
			
			
			if(pat != null){
				GameObject.Find("player").SendMessage("SetAnimlFollow", pat);
			}
			
			dataSet.switchList[146] = true;
			GameObject bird;
			bird = GameObject.Find("bird");
			// Places the bird at birdPoint and parents it to the player, setting its rotation to
			// the player's both before and after parenting.
			bird.transform.position = GameObject.Find("birdPoint").transform.position;
			bird.transform.rotation = playerObj.transform.rotation;
			bird.transform.SetParent(playerObj.transform);
			dataSet.PlayBGMSound("bg_field_1");
			GameObject.Find("bird").transform.rotation = playerObj.transform.rotation;
			// Last event: eventStep is not advanced, and the FieldEvent's next event takes over.
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	
	
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Aims at the player position plus cameraPosR and sets cameraDontMove while this script
		// moves the camera; arrival resumes DoEvent.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	void CameraToTarget(GameObject target){
		if(cameraTarget == null){
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Shifts the camera by the x/z offset from the previous target to the new one and keeps
		// its height. From the player at (0,0,0) to a target at (3,1,4), the camera moves by
		// (3,0,4). The first call measures from the player.
		cameraDestination = mainCamera.transform.position + new Vector3((target.transform.position - cameraTarget.transform.position).x, 0 ,(target.transform.position - cameraTarget.transform.position).z);
		cameraTarget = target;
	}
	
	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
}
