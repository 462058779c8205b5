/*
 * Runs a scripted encounter with three NPCs from a per-language text file: talk lines go to the
 * talk window and "event:N" lines run numbered actions in DoEvent, stepping through subStep
 * stages. Action 0 walks the player up to the NPCs through a chain of timed waits, camera pans and
 * a straight-line move. Action 1 opens a yes/no panel: yes calls CountHim and no calls SaveHim.
 * Each sets fameOK, shifts fame by one and jumps eventStep to a fixed line. Later actions send the
 * NPCs running to "out_1", show a popup chosen by fameOK, destroy the NPCs and hand control to
 * FieldEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Event_saveChildren_1 : MonoBehaviour {
	
	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	
	/// <summary>
	/// Holds npc_1, npc_2 and npc_3 in that order: objList[0] is the magic target and objList[1] is
	/// the one the player turns to in action 0.
	/// </summary>
	List<GameObject> objList = new List<GameObject>();
	
	public List<string> eventList = new List<string>();
	TextAsset textAsset;
	
	GameObject mainCamera;
	bool cameraMoving;
	Vector3 cameraDestination;
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	int subStep;
	
	// MoveToPoint
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	
	public string talkingListFile;
	
	GameObject targetObj;
	/// <summary>
	/// Set by the panel choice and read by actions 3 and 5: popup 59 when true, 60 when false.
	/// </summary>
	bool fameOK;
	float pastDistance;
	
	bool skipTalkChecking;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_saveChildren_1_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		// Halts the player's walk before the scene starts.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] splitedBook = textAsset.ToString().Split('\n');
		for(int i=0; i<splitedBook.Length; i++){
			if(splitedBook[i].Trim().Length > 0){
				// Because blank lines are dropped, eventStep and the fixed jumps to 3 and 17 count
				// only non-empty lines, so adding or removing text lines shifts those targets.
				eventList.Add(splitedBook[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component () {
		
		// Steps over talk lines, checking at most 50, to the next "event" line and runs it; if
		// none is found, ShowEvent stays blocked by skipTalkChecking.
		if(!touchLock && GetComponent<FieldEvent>()  &&  GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))){
			skipTalkChecking = true;
			for(int i=0; i<50; i++){
				string[] splitedLine = eventList[eventStep].Split(':');
				if(splitedLine[0] != "event"){
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
		
	}
	
	void ShowEvent () {
		
		if(!skipTalkChecking){
			touchLock = true;
			string[] splitedLine = eventList[eventStep].Split(':');
			if(splitedLine[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(splitedLine[1], splitedLine[0]);
				talkOn = true;
				// The event line for the panel leaves touchLock set, so clicks cannot advance past
				// the question.
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn) playCenter.CloseTalkWindow();
				nowSpecialEventNum = int.Parse(splitedLine[1]);
				DoEvent();
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			ShowEvent();
		}
		
		if(cameraMoving){
			// Eases the camera by 4 * deltaTime of the gap per frame, snaps within 0.01 and
			// continues DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(moving){
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// Ends within 0.05 of the point, or once the distance stops shrinking after an
			// overshoot, then runs the next stage.
			if(distance > 0.05f  &&  pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving= false;
				DoEvent();
			}
		}
	}
	
	void ReleaseTouchLock () {
		
		touchLock = false;
	}
	
	void SetEnvironment () {
		//EventObjがない場合は不要になる
		objList.Add(GameObject.Find("npc_1").gameObject);
		objList.Add(GameObject.Find("npc_2").gameObject);
		objList.Add(GameObject.Find("npc_3").gameObject);
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The player's agent, disabled here in action 0, is re-enabled at the end of actions 3 and
		// 5.
		if(targetObj.GetComponent<NavMeshAgent>())
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance  = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void CountHim () {
		dataSet.fame--;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 17;	// 数えたデータ取得
		fameOK = false;
		ShowEvent();
	}
	
	void SaveHim () {
		dataSet.fame++;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 3;	// 逃がすデータ取得
		fameOK = true;
		ShowEvent();
	}
	
	void DoEvent () {
		switch(nowSpecialEventNum){
			case 0:
				switch(subStep){
					case 0:
						Invoke("DoEvent", 2f);
						playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[191]);	// 声がする
						subStep++;
						break;
					case 1:
						CameraToTarget(GameObject.Find("npc_3"));
						subStep++;
						break;
					case 2:
						Invoke("DoEvent", 1.5f);
						subStep++;
						break;
					case 3:
						playerObj.GetComponent<Player_play>().Animate("walk", 0.2f);
						playerObj.transform.LookAt(GameObject.Find("eventPoint_1").transform.position);
						MoveToPoint(playerObj, GameObject.Find("eventPoint_1").transform.position, 0.6f);
						subStep++;
						break;
					case 4:
						playerObj.transform.LookAt(objList[1].transform.position);
						playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
						subStep++;
						Invoke("DoEvent", 1f);
						break;
					case 5:
						CameraToPlayer();
						subStep++;
						break;
					case 6:
						playCenter.ShowEmotionPop(playerObj, 1);
						subStep++;
						Invoke("DoEvent", 1f);
						break;
					case 7:
						for(int j=0; j<objList.Count; j++){
							objList[j].transform.LookAt(playerObj.transform.position);
						}
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 1:	// 警告
				// The panel call wires yes to CountHim; the no button is rewired here by name to
				// SaveHim on this object, and the labels get UI texts 118 and 119.
				playCenter.CreateQuestionPanel_vertical(gameObject, "CountHim", 64);
				GameObject.Find("button_yes/Text").GetComponent<Text>().text = dataSet.GetUIText(118);
				GameObject.Find("button_yes/Text").GetComponent<SimpleUIText>().enabled = false;
				GameObject.Find("button_no/Text").GetComponent<SimpleUIText>().enabled = false;
				GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
				GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "SaveHim";
				GameObject.Find("button_no/Text").GetComponent<Text>().text = dataSet.GetUIText(119);
				
				subStep = 0;
				// ShowEvent is not called: the scene waits for a panel button, and both handlers
				// overwrite eventStep.
				eventStep++;
				break;
				
				
				
			case 2:	// 逃がす
				switch(subStep){
					case 0:
						for(int i=0; i<objList.Count; i++){
							// The NPCs leave by NavMesh pathing rather than MoveToPoint; the next
							// line shows after 2 s whether or not they have arrived.
							objList[i].GetComponent<NavMeshAgent>().destination = GameObject.Find("out_1").transform.position;
							objList[i].GetComponent<Animator>().Play("run");
						}
						subStep++;
						Invoke("DoEvent", 2);
						break;
					case 1:
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 3:
				switch(subStep){
					case 0:
						// The popup text index depends on the panel choice; both pass "1" for
						// "#power".
						if(!fameOK){
							playCenter.ShowInfoPopWindow_r(60, "#power", "1");
						}else{
							playCenter.ShowInfoPopWindow_r(59, "#power", "1");
						}
						Invoke("DoEvent", 2);
						subStep++;
						break;
					case 1:
						for(int i=0; i<objList.Count; i++){
							// All three NPCs are destroyed, then the player's agent is turned back
							// on, the eventing flags are cleared and FieldEvent moves on.
							Destroy(objList[i]);
						}
						dataSet.switchList[45] = true;	// 村人２を動かす
						playerObj.GetComponent<NavMeshAgent>().enabled = true;
						playCenter.eventing = false;
						playerObj.GetComponent<Player_play>().eventing = false;
						GetComponent<FieldEvent>().DoNextEvent();
						break;
				}
				break;
			case 4: // 逃げる
				switch(subStep){
					case 0:
						for(int i=0; i<objList.Count; i++){
							// The NPCs flee at twice the player's agent speed.
							objList[i].GetComponent<NavMeshAgent>().speed = playerObj.GetComponent<NavMeshAgent>().speed * 2.0f;
							objList[i].GetComponent<NavMeshAgent>().destination = GameObject.Find("out_1").transform.position;
						}
						subStep++;
						Invoke("DoEvent", 2);
						break;
					case 1:
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 5:
				switch(subStep){
					case 0:
						if(!fameOK){
							// Same closing as action 3: popup by fameOK, then cleanup after 2 s.
							playCenter.ShowInfoPopWindow_r(60, "#power", "1");
						}else{
							playCenter.ShowInfoPopWindow_r(59, "#power", "1");
						}
						Invoke("DoEvent", 2);
						subStep++;
						break;
					case 1:
						for(int i=0; i<objList.Count; i++){
							Destroy(objList[i]);
						}
						dataSet.switchList[45] = true;	// 村人２を動かす
						playerObj.GetComponent<NavMeshAgent>().enabled = true;
						playCenter.eventing = false;
						playerObj.GetComponent<Player_play>().eventing = false;
						GetComponent<FieldEvent>().DoNextEvent();
						break;
				}
				break;
		}
	}
	
	/// <summary>
	/// Clears the eventing flags and advances FieldEvent like the end of actions 3 and 5, but
	/// leaves the NPCs and the player's agent as they are.
	/// </summary>
	void EndEvent () {
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().DoNextEvent();
	}
	
	void CameraToPlayer () {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget (GameObject target) {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Pans by the horizontal offset from the player to the target; height differences are
		// ignored.
		Vector3 diff = target.transform.position - playerObj.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(diff.x, 0, diff.z);
	}
	
	void FireMagic () {
		playerObj.GetComponent<Animator>().speed = 1.0f;
		playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[177]);
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, objList[0].transform.position, Quaternion.Euler(270f, 0, 0));
	}
	
	void MagicMotion () {
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		
		// The magic circle appears 0.1 above npc_1 with three textured child planes, and FireMagic
		// follows 1 s later.
		GameObject magicObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, objList[0].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
		magicObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke("FireMagic", 1);
	}
}
