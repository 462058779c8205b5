/*
 * Plays a short scene on the object carrying this component, which needs Animation, NavMeshAgent
 * and FieldEvent components of its own. It reads its per-language text like the other scenes,
 * stepping through talk lines on clicks and "event:N" lines through DoEvent. Event 0 halts the
 * object, turns it to 180 degrees and pans the camera to "runa". Event 1 sends it to runStart_7
 * and returns the camera to the player, then removes "ridingRuna" before passing control to the
 * FieldEvent. There is no objList; everything is found by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Event_runa_7 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	public List<string> eventList = new List<string>();
	private GameObject mainCamera;

	private bool cameraMoving;
	private Vector3 cameraDestination;

	private int eventStep;
	private GameObject nowTalkWindow, talkWindow;
	private bool touchLock, talkOn;
	public int nowSpecialEventNum;
	
	private int subStep;

	
	public string talkingListFile;

	private GameObject targetObj;

	private GameObject agentMoveTarget;
	private bool agentMoving;

	private GameObject cameraTarget;

	private bool skipTalkChecking;
    
    void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_runa_7_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj=GameObject.Find("player").gameObject;
		
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		textAsset=(TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset));
		string[] sArray= textAsset.ToString().Split('\n');
		for (int i=0; i<sArray.Length; i++) {
			if (sArray[i].Trim().Length>0) {
				eventList.Add(sArray[i]);
			}
		}
		SetEnvironment();
		ShowEvent();
    }
    
    void CheckSkipTalk_component () {
    	if (touchLock==false && GetComponent<FieldEvent>()) {
			// Matches the FieldEvent's current entry against fileName without its first five and
			// last three characters; on a match, up to 50 talk lines are skipped to the next event
			// line.
			if (GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))) {
				skipTalkChecking=true;
				for (int j=0; j<50; j++) {
					string[] k=eventList[eventStep].Split(':');
					if (k[0]!="event") {
						eventStep++;
					} else {
						skipTalkChecking=false;
						ShowEvent();
						break;
					}
				}
			}
		}
    }
    
    void ShowEvent () {
    	if (skipTalkChecking==false) {
	    	touchLock=true;
	    	string[] line=eventList[eventStep].Split(':');
	    	if (line[0]!="event") {
	    		playCenter.skipOK=true;
				playCenter.ShowTalkWindow(line[1],line[0]);
				talkOn=true;
				Invoke("ReleaseTouchLock",0.5f);
	    	} else {
	    		if (talkOn) {
		    		playCenter.CloseTalkWindow();
	    		}
	    		nowSpecialEventNum=int.Parse(line[1]);
	    		DoEvent();
	    	}
    	}
    }
    
    void Update () {
		if (touchLock==false && Input.GetMouseButtonUp(0)) {
			// Clicks advance only while a later line exists, so the index never leaves the list.
			if (eventStep<eventList.Count-1) {
				eventStep++;
				ShowEvent();
			}
		}
		if (cameraMoving==true) {
			mainCamera.transform.position+=(cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
			if (Vector3.Distance(mainCamera.transform.position,cameraDestination)<0.01f) {
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}
		if (agentMoving==true) {
			if (agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0) {
				DoEvent();
				agentMoving=false;
			}
		}
    }
    
    void ReleaseTouchLock () {
    	touchLock=false;
    }
    
    void SetEnvironment () {
    	mainCamera=GameObject.Find("mainCamera").gameObject;
    }

    void DoEvent () {
    	switch (nowSpecialEventNum) {
    		case 0 :
				switch (subStep) {
			    	case 0:
			    		GetComponent<Animation>().Play("idle");
			    		transform.rotation=Quaternion.Euler(0,180,0);
			    		// Speed 0 keeps the agent still while the camera pans to "runa"; the
			    		// camera's arrival runs stage 1.
			    		GetComponent<NavMeshAgent>().speed=0;
						CameraToTarget(GameObject.Find("runa").gameObject);
			    		subStep++;
			    		break;
			    	case 1:
			    		subStep=0;
			    		eventStep++;
			    		ShowEvent();
			    		break;
			    }
			    break;
		    case 1 :
				switch (subStep) {
			    	case 0:
						GetComponent<NavMeshAgent>().destination=GameObject.Find("runaPoint_runStart_7").transform.position;
						GetComponent<NavMeshAgent>().speed=2;
			    		subStep++;
			    		// Continues after 1 s whether or not the walk has finished; the pan to the
			    		// player then runs stage 2 on arrival.
			    		Invoke("DoEvent",1);
			    		break;
			    	case 1:
						CameraToPlayer();
			    		subStep++;
			    		break;
			    	case 2:
						// Destroy takes effect at the end of the frame, after DoNextEvent has been
						// called.
						Destroy(GameObject.Find("ridingRuna").gameObject);
						GetComponent<FieldEvent>().DoNextEvent();
						break;
			    }
			    break;
    	}
    }
    
    void CameraToPlayer () {
    	cameraTarget=playerObj;
    	playerObj.GetComponent<Player_play>().cameraDontMove=true;
    	cameraMoving=true;
    	cameraDestination=playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
    }

    void CameraToTarget (GameObject target) {
    	if (cameraTarget==null) {
    		cameraTarget=playerObj;
    	}
    	playerObj.GetComponent<Player_play>().cameraDontMove=true;
    	cameraMoving=true;
    	Vector3 diff=target.transform.position-cameraTarget.transform.position;
    	// Same half-weight folding of height into x and z as in the other scenes; the first call
    	// measures from the player.
    	cameraDestination=mainCamera.transform.position+new Vector3(diff.x-diff.y*0.5f,0,diff.z+diff.y*0.5f);
    	cameraTarget=target;
    }

	void AgentMove (GameObject target,Vector3 pos) {
		agentMoveTarget=target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination=pos;
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	
	void AgentMovingSwitchOn () {
		agentMoving=true;
	}
}
