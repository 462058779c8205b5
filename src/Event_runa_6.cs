/*
 * Plays another scripted scene from its own per-language text, with the same line stepping: talk
 * lines wait for a click, and each "event:N" line runs a staged DoEvent case that resumes from
 * Invoke delays, camera arrivals or agent arrivals in Update. The cases spawn a riding figure kept
 * in objList[0] and offer a question whose buttons call HelpHim or NoHelpHim. They also pan the
 * camera along a row of route points and finally send the figure toward goalPoint_0, with
 * RunningCheck components on the player and the figure watching for the goal. objList[0] must
 * exist before cases 2, 3 and 5 run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Event_runa_6 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	/// <summary>
	/// eventStep indexes these non-blank lines; the jump to 15 in HelpHim counts in this list.
	/// </summary>
	public List<string> eventList = new List<string>();
	private GameObject mainCamera;
	private List<GameObject> objList = new List<GameObject>();

	private bool cameraMoving;
	private Vector3 cameraDestination;

	private int eventStep;
	private GameObject nowTalkWindow, talkWindow;
	private bool touchLock, talkOn;
	public int nowSpecialEventNum;
	
	private int subStep;

	
	public string talkingListFile;

	private GameObject targetObj;

	private GameObject magicTarget;
	
	private GameObject agentMoveTarget;
	private bool agentMoving;

	private GameObject cameraTarget;

	/// <summary>
	/// When set, Update fades dataSet.audio each frame.
	/// </summary>
	private bool volumeDown;

	private Vector3 pos2;

	private bool skipTalkChecking;
    
    void Start () {
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_runa_6_"+dataSet.language;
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
    	// When the FieldEvent's current entry contains the part of fileName from index 5 to three
    	// characters before its end, talk lines up to the next event line are skipped, at most 50
    	// of them.
    	if (touchLock==false && GetComponent<FieldEvent>()) {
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
			// The flag is cleared after DoEvent, so a stage that starts a new AgentMove has it set
			// again only 0.1 s later through AgentMovingSwitchOn.
			if (agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0) {
				DoEvent();
				agentMoving=false;
			}
		}
		if (volumeDown==true) {
			// Multiplies volume by 0.95 per frame; starting from 1.0 it drops below 0.05 after 59
			// frames and is set to exactly 0 on the next.
			if (dataSet.audio.volume>0.05f) {
				dataSet.audio.volume=dataSet.audio.volume*0.95f;
			} else {
				dataSet.audio.volume=0.0f;
				volumeDown=false;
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
						// Spawned at runStart_0 and named "ridingRuna", the name Event_runa_7 uses
						// to find and destroy it.
						GameObject newObj=Instantiate(Resources.Load("Play/Etc/ridingRuna") as GameObject,GameObject.Find("runaPoint_runStart_0").transform.position,Quaternion.Euler(0,0,0)) as GameObject;
						// The added NavMeshAgent lets AgentMove drive the figure in case 2 and
						// lets case 5 set its speed and destination.
						newObj.AddComponent("NavMeshAgent");
						newObj.GetComponent<NavMeshAgent>().radius=0.1f;
						newObj.GetComponent<NavMeshAgent>().acceleration=15;
						newObj.GetComponent<NavMeshAgent>().angularSpeed=1200;
						newObj.GetComponent<NavMeshAgent>().height=0.3f;
						newObj.name="ridingRuna";
						objList.Add(newObj);
						CameraToTarget(newObj);
			    		subStep++;
			    		break;
			    	case 1:
			    		playerObj.transform.LookAt(objList[0].transform.position);
			    		subStep++;
			    		// After a 2 s pause the player runs to runStart_1; the agent's arrival in
			    		// Update runs stage 3.
			    		Invoke("DoEvent",2);
			    		break;
			    	case 2:
			    		playerObj.GetComponent<Player_play>().Animate("run",0.2f);
						subStep++;
						AgentMove(playerObj,GameObject.Find("runaPoint_runStart_1").transform.position);
						break;
			    	case 3:
						playCenter.ShowEmotionPop(playerObj,1);
						playerObj.GetComponent<Player_play>().Animate("idle",0.2f);
						subStep=0;
						eventStep++;
						// The next line appears 2 s later, with touchLock still set from the event
						// line.
						Invoke("ShowEvent",2);
			    		break;
			    }
			    break;
		    case 1 :
		    	// Question panel whose yes answer calls HelpHim on this object; the no button is
		    	// rewired to NoHelpHim, so both answers continue this scene.
		    	playCenter.CreateQuestionPanel(this.gameObject,"HelpHim",82);
		    	GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		    	GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName="NoHelpHim";
		    	subStep=0;
				break;
	    	case 2:
				switch (subStep) {
			    	case 0:
			    		objList[0].GetComponent<Animation>().Play("run");
						AgentMove(objList[0],GameObject.Find("runaPoint_runStart_2").transform.position);
						subStep++;
						break;
			    	case 1:
						// Runs when the figure reaches runStart_2; the switch is set before the
						// figure is destroyed and control goes to the FieldEvent.
						dataSet.switchList[118]=true;
						Destroy(objList[0]);
						GetComponent<FieldEvent>().DoNextEvent();
						break;
			    }
			    break;
	    	case 3:
				switch (subStep) {
			    	case 0:
						objList[0].transform.rotation=Quaternion.Euler(0,180,0);
						// Removes eventPoint_1 to eventPoint_6 where present, together with any
						// object their FieldEvent holds.
						for (int i=1; i<7; i++) {
							if (GameObject.Find("eventPoint_"+i)) {
								GameObject eObj=GameObject.Find("eventPoint_"+i).gameObject;
								if (eObj.GetComponent<FieldEvent>().obj) {
									Destroy(eObj.GetComponent<FieldEvent>().obj);
								}
								Destroy(eObj);
							}
						}
						// Each camera arrival runs the next stage, so the view pans from
						// runStart_2 through runStart_6 in turn, every leg measured from the
						// previous target.
						CameraToTarget(GameObject.Find("runaPoint_runStart_2").gameObject);
			    		subStep++;
			    		break;
			    	case 1:
						CameraToTarget(GameObject.Find("runaPoint_runStart_3").gameObject);
			    		subStep++;
			    		break;
			    	case 2:
						CameraToTarget(GameObject.Find("runaPoint_runStart_4").gameObject);
			    		subStep++;
			    		break;
			    	case 3:
						CameraToTarget(GameObject.Find("runaPoint_runStart_5").gameObject);
			    		subStep++;
			    		break;
			    	case 4:
						CameraToTarget(GameObject.Find("runaPoint_runStart_6").gameObject);
			    		subStep++;
			    		break;
			    	case 5:
						subStep=0;
						eventStep++;
						Invoke("ShowEvent",2);
						break;
			    }
			    break;
	    	case 4:
				switch (subStep) {
			    	case 0:
						CameraToPlayer();
			    		subStep++;
			    		break;
			    	case 1:
						subStep=0;
						eventStep++;
						ShowEvent();
						break;
			    }
			    break;
	    	case 5:
	    		dataSet.switchList[156]=true;
	    		// The player's RunningCheck gets event 159 and a reference to the figure, and the
	    		// figure's gets 158; whichever reaches the goal first starts the matching
	    		// FieldEvent through RunningCheck.
	    		playerObj.AddComponent("RunningCheck");
	    		playerObj.GetComponent<RunningCheck>().eventNum=159;
	    		playerObj.GetComponent<RunningCheck>().targetObj=objList[0];
	    		objList[0].AddComponent("RunningCheck");
	    		objList[0].GetComponent<RunningCheck>().eventNum=158;
				objList[0].GetComponent<Animation>().Play("run");
				objList[0].GetComponent<NavMeshAgent>().speed=1.85f;
				objList[0].GetComponent<NavMeshAgent>().destination=GameObject.Find("goalPoint_0").transform.position;
				GetComponent<FieldEvent>().DoNextEvent();
	    		break;
    	}
    }
    
    void HelpHim () {
    	playCenter.CloseWindow();
    	subStep=0;
    	eventStep=15;
    	ShowEvent();
    }
    
    void NoHelpHim () {
    	playCenter.CloseWindow();
    	subStep=0;
    	eventStep++;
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
    	cameraDestination=mainCamera.transform.position+new Vector3(diff.x-diff.y*0.5f,0,diff.z+diff.y*0.5f);
    	cameraTarget=target;
    }
    void FireMagic () {
    	dataSet.PlaySound("ice_1");
    	Instantiate(Resources.Load("Magic/magic_ice_1") as GameObject,magicTarget.transform.position,Quaternion.Euler(270,0,0));
    }

	void AgentMove (GameObject target,Vector3 pos) {
		agentMoveTarget=target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination=pos;
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	
	void AgentMovingSwitchOn () {
		agentMoving=true;
	}

	/// <summary>
	/// Places a magic circle 0.1 above the target with three textures; FireMagic spawns the ice
	/// effect at the same target 1 s later, so magicTarget must stay set until then.
	/// </summary>
	void MagicMotion (GameObject target) {
		magicTarget=target;

    	dataSet.PlaySound("magicCircle");
		GameObject magicCircle=Instantiate(Resources.Load("Magic/magicPlan") as GameObject,magicTarget.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(270,0,0)) as GameObject;
		magicCircle.transform.Find("magicPlan_0").renderer.material.mainTexture=Resources.Load("Magic/magicCircle_m#innc3i") as Texture;
		magicCircle.transform.Find("magicPlan_1").renderer.material.mainTexture=Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicCircle.transform.Find("magicPlan_2").renderer.material.mainTexture=Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke("FireMagic",1);
	}
}
