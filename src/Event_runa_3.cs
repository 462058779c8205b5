/*
 * Plays a scripted scene from a per-language text resource, one line at a time. Start loads the
 * non-blank lines into eventList. ShowEvent then either shows a talk line or, for a line whose
 * first ':'-field is "event", stores the number after it in nowSpecialEventNum and calls DoEvent.
 * Clicks in Update step through talk lines, while DoEvent walks through subStep stages. Each stage
 * either schedules DoEvent again with Invoke or starts a camera pan, straight walk or agent walk
 * whose completion in Update calls DoEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Event_runa_3 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// Non-blank lines of the resource in file order; eventStep indexes into it, so the fixed jumps
	/// in HelpHim and NoHelpHim count lines after blank ones are dropped.
	/// </summary>
	public List<string> eventList = new List<string>();
	private GameObject mainCamera;
	private List<GameObject> objList = new List<GameObject>();

	private bool cameraMoving;
	private Vector3 cameraDestination;

	private int eventStep;
	private GameObject nowTalkWindow, talkWindow;
	/// <summary>
	/// touchLock stops clicks from advancing; ShowEvent sets it and only talk lines release it, 0.5
	/// s later, so clicks are ignored while an event stage runs.
	/// </summary>
	private bool touchLock, talkOn;
	public int nowSpecialEventNum;
	
	private int subStep;

	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	
	public string talkingListFile;

	private GameObject targetObj;
	private Vector3 iniPos, iniPos2;

	private GameObject magicTarget;
	
	private GameObject agentMoveTarget;
	private bool agentMoving;

	private GameObject cameraTarget;

	private Player_play player;

	/// <summary>
	/// Distance measured on the previous frame; the walk in Update stops when the distance no
	/// longer shrinks, which also ends it after an overshoot.
	/// </summary>
	private float pastDistance;

	private bool skipTalkChecking;
    
    void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_runa_3_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj=GameObject.Find("player").gameObject;
		
		playCenter.movingCheck=false;
		// Setting the agent's destination to its own position halts any walk the player was making
		// when the scene starts.
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		player=playerObj.GetComponent<Player_play>();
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
			// Takes fileName from index 5 up to its last three characters; with a two-character
			// language, the 15-character fileName gives "_runa_3", which is looked for in the
			// FieldEvent's current entry.
			if (GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))) {
				skipTalkChecking=true;
				// Skips at most 50 talk lines to reach the next event line; if none is reached,
				// skipTalkChecking stays true and ShowEvent does nothing afterwards.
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
			if (eventStep<eventList.Count-1) {
				eventStep++;
				ShowEvent();
			}
		}
		if (cameraMoving==true) {
			// Moves a fixed share of the remaining gap each frame, 4×deltaTime; at 60 frames per
			// second that is about 6.7 %, so the pan slows near the end and snaps once within
			// 0.05.
			mainCamera.transform.position+=(cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
			if (Vector3.Distance(mainCamera.transform.position,cameraDestination)<0.05f) {
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}
		if(moving==true){
			float distance=Vector3.Distance(targetObj.transform.position,destination);
			if (distance>0.05f && pastDistance>=distance) {
				pastDistance=Vector3.Distance(targetObj.transform.position,destination);
				targetObj.transform.position+=direction*Time.deltaTime*speed;
			} else {
				speed=0;
				moving=false;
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
    	objList.Add(GameObject.Find("warrior_38"));
    	mainCamera=GameObject.Find("mainCamera").gameObject;
    }

	void MoveToPoint(GameObject tObj,Vector3 pos,float sp) {
		targetObj=tObj;
		// The agent is turned off so it does not steer the object while its transform is moved
		// directly.
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}
		speed=sp;
		moving=true;
		destination=pos;
		direction=(destination-targetObj.transform.position).normalized;
		pastDistance=Vector3.Distance(targetObj.transform.position,destination);
	}
    
    void DoEvent () {
    	switch (nowSpecialEventNum) {
    		case 0 :
				switch (subStep) {
			    	case 0:
			    		objList[0].GetComponent<Animation>().Play("standing");
			    		subStep++;
			    		Invoke("DoEvent",0.2f);
			    		break;
			    	case 1:
						CameraToPlayer();
			    		subStep++;
			    		break;
			    	case 2:
						player.Animate("idle",0.2f);
						subStep=0;
						eventStep++;
						ShowEvent();
			    		break;
			    }
			    break;
		    case 1 :
		    	playerObj.transform.rotation=Quaternion.Euler(0,0,0);
				player.Animate("idle",0.2f);
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
		    case 2 :
				switch (subStep) {
			    	case 0:
						MoveToPoint(objList[0],GameObject.Find("runaHousePoint_in").transform.position,1f);
						objList[0].transform.rotation=Quaternion.Euler(0,0,0);
						objList[0].GetComponent<Animation>().Play("walk");
			    		subStep++;
			    		break;
			    	case 1:
						Destroy(objList[0]);
						dataSet.PlaySound("door");
			    		subStep++;
			    		Invoke("DoEvent",1);
			    		break;
			    	case 2:
						playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
						break;
			    }
			    break;
    	}
    }
    
    void HelpHim () {
    	playCenter.CloseWindow();
    	subStep=0;
    	eventStep=31;
    	ShowEvent();
    }
    
    void NoHelpHim () {
    	playCenter.CloseWindow();
    	subStep=0;
    	eventStep=40;
    	ShowEvent();
    }

	
	void EndEvent () {
    	playCenter.eventing=false;
    	playerObj.GetComponent<Player_play>().eventing=false;
    	GetComponent<FieldEvent>().Reload();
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
    	// Moves the camera by the target's offset from the previous camera target, folding the
    	// height difference into x and z at half weight and keeping the camera's height; a
    	// difference of (2, 1, 0) gives a move of (1.5, 0, 0.5).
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
