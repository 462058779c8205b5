/*
 * Plays a scripted scene from a per-language text file under Resources/SpecialEvent, with one
 * non-blank line per step. An "event:N" line runs numbered action N in DoEvent. Any other line is
 * shown in the talk window, with the part before the first colon as the speaker and the part after
 * it as the text. Update drives the scene: a click advances eventStep once the touch lock is
 * released, and a finished camera pan or NavMeshAgent walk calls DoEvent again to reach that
 * action's next subStep stage. Action 1 ends by handing control to the ridingRuna object's
 * FieldEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Event_runa_8 : MonoBehaviour {
	
	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	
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
	
	public string talkingListFile;
	
	GameObject targetObj;
	GameObject agentMoveTarget;
	bool agentMoving;
	GameObject cameraTarget;
	
	bool skipTalkChecking;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		// fileName carries the language suffix, so each language needs its own text asset;
		// CheckSkipTalk_component also uses it to match the current FieldEvent entry.
		fileName = "event_runa_8_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		// Clearing movingCheck and setting the agent's destination to its own position halts any
		// walk in progress before the scene starts.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] splitedBook = textAsset.ToString().Split('\n');
		for(int i=0; i<splitedBook.Length; i++){
			// Blank and whitespace-only lines are dropped, so eventStep counts only non-empty
			// lines.
			if(splitedBook[i].Trim().Length > 0){
				eventList.Add(splitedBook[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}

	void CheckSkipTalk_component () {
		
		// Substring(5, Length - 8) drops the first five and last three characters of fileName;
		// with a two-character language code that leaves "_runa_8". The loop then steps past talk
		// lines, checking at most 50, and runs the first "event" line it reaches; if none is
		// found, skipTalkChecking stays true and ShowEvent does nothing.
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
			// Only the first two parts of the split are used, so text after a second colon in a
			// talk line is not shown.
			string[] splitedLine = eventList[eventStep].Split(':');
			if(splitedLine[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(splitedLine[1], splitedLine[0]);
				talkOn = true;
				// Clicks are ignored for half a second after each talk line; event lines leave
				// touchLock set, so clicks cannot skip ahead while an action runs.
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
		// The Count-1 bound stops clicks at the last line, so this path never indexes past the
		// list.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			ShowEvent();
		}
		
		if(cameraMoving){
			// Each frame the camera covers 4 * deltaTime of the remaining gap (about 6.7% at 60
			// fps); once it is within 0.01 it snaps into place and DoEvent runs the next stage.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(agentMoving){
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0.0f){
				DoEvent();
				agentMoving = false;
			}
		}
	}
	
	void ReleaseTouchLock () {
		
		touchLock = false;
	}
	
	void SetEnvironment () {
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void DoEvent () {
		switch(nowSpecialEventNum){
			// Stage 0 freezes ridingRuna in idle at zero speed, turns the player to 180 degrees
			// and pans to runa; the end of the pan in Update runs stage 1, which shows the next
			// line.
			case 0:	// runaを追いかける
				switch(subStep){
					case 0:
						GameObject ridingRunaObj = GameObject.Find("ridingRuna").gameObject;
						ridingRunaObj.GetComponent<Animation>().Play("idle");
						ridingRunaObj.GetComponent<NavMeshAgent>().speed = 0;
						
						playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
						
						CameraToTarget(GameObject.Find("runa").gameObject);
						
						subStep++;
						break;
					case 1:
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 1:	// runa追加
				switch(subStep){
					case 0:
						CameraToPlayer();
						
						subStep++;
						break;
					case 1:
						// Reached when the pan back to the player from stage 0 finishes.
						playerObj.GetComponent<RunningCheck>().enabled = false;
						
						GameObject.Find("ridingRuna").GetComponent<FieldEvent>().DoNextEvent();
						break;
				}
				break;
		}
	}
	
	void CameraToPlayer () {
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget (GameObject target) {
		// The offset is measured from the previous focus (the player on the first call), and the
		// height difference is folded into x and z: a diff of (2, 1, 3) moves the camera by (1.5,
		// 0, 3.5).
		if(cameraTarget==null) cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 diff = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(diff.x - diff.y*0.5f, 0, diff.z + diff.y*0.5f);
		cameraTarget = target;
	}
	
	void AgentMove (GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Arrival is polled only after 0.1 s, since remainingDistance can still read 0 before the
		// agent has a path, which would end the wait at once.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn () {
		agentMoving = true;
	}
}
