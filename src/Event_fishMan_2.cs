/*
 * Plays a second fish-man scene with the same line list, click advance and DoEvent sub-steps,
 * combining NavMeshAgent moves with camera pans. Event 0 waits a second, runs the player at its
 * run speed to eventPoint_fishman_0, sets fixed rotations on the player and fishMan, then pans to
 * eventPoint_fishman_1. The arrival of each move or pan triggers the next step. Event 1 shows an
 * info popup with a white screen effect and, after 3 s, destroys fishMan and hands control back to
 * FieldEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Event_fishMan_2 : MonoBehaviour {
  public List<string> eventList = new List<string>();

  private string fileName;
  private DataSet dataSet;
  private PlayCenter playCenter;
  private GameObject playerObj;

  private TextAsset textAsset;
	private GameObject mainCamera;
  private bool cameraMoving;
  private Vector3 cameraDestination;
	private int eventStep;

  private GameObject nowTalkWindow;
  private GameObject talkWindow;

	private bool touchLock;
	private bool talkOn;

  private int subStep;
  public int nowSpecialEventNum;

  public Vector3 destination;
  private Vector3 direction;

  public string talkingListFile;

  private GameObject agentMoveTarget;
  private bool agentMoving;

  private Player_play player;

  private GameObject cameraTarget;

  private bool skipTalkChecking;
	// Use this for initialization
	void Start () {

    //初期化
    dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_fishMan_2_" + dataSet.language;
    playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;

		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		// Cached for animations, its agent and runSpeed.
		player = playerObj.GetComponent<Player_play>();

		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] lines = textAsset.ToString().Split('\n');
    for(int i = 0; i < lines.Length; i++) {
		  if(lines[i].Trim().Length > 0) {
        eventList.Add(lines[i]);
			}
		}
		mainCamera = GameObject.Find("mainCamera").gameObject;
    ShowEvent();
	}

  void CheckSkipTalk_component() {
    if(touchLock == false) {
        if(GetComponent<FieldEvent>() != null) {
      if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))) {
        skipTalkChecking = true;
        for(int i = 0; i < 50; i ++) {
        string[] param = eventList[eventStep].Split(':');
        if(param[0] != "event") {
		      eventStep++;
        } else {
          skipTalkChecking = false;
          ShowEvent();
          break;
        }
        }
      }
    }
    }
  }

  void ShowEvent() {
    if(skipTalkChecking == false) {
      //イベントを表示の関数
      touchLock = true;
      string[] param = eventList[eventStep].Split(':');

      if(param[0] != "event") {
        playCenter.skipOK = true;
        playCenter.ShowTalkWindow(param[1], param[0]);
        talkOn = true;
        Invoke("ReleaseTouchLock", 0.5f);
      } else {
        if(talkOn) {
          playCenter.CloseTalkWindow();
        }
        nowSpecialEventNum = int.Parse(param[1]);
        DoEvent();
      }
    }
  }

	void Update () {
    //次のイベントへの制御
    if(!touchLock && Input.GetMouseButtonUp(0)) {
		  if(eventStep < eventList.Count - 1) {
        eventStep++;
        ShowEvent();
		  }
    }

    //移動制限中にスクリーンを操作したら
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {
		  DoEvent();
		  agentMoving = false;
		}

    //カメラ移動中
		if(cameraMoving) {
		  mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
		  // Same easing as the dog scene, a 4 × deltaTime share of the gap per frame, but it snaps
		  // within 0.05.
		  if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.05f) {
		    mainCamera.transform.position = cameraDestination;
		    cameraMoving = false;

		    DoEvent();
		  }
		}
		
	}

  void ReleaseTouchLock() {
    touchLock = false;
  }

	void DoEvent() {
	  switch(nowSpecialEventNum) {
	    case 0:
	      switch(subStep) {
	        case 0:
              // The first call only schedules a 1 s pause.
              subStep ++;
              Invoke("DoEvent", 1);
	          break;
	        case 1:
				player.Animate("run", 0.2f);
				// The agent keeps runSpeed after this move; nothing here resets it.
				player.agent.speed = player.runSpeed;
				AgentMove(playerObj, GameObject.Find("eventPoint_fishman_0").transform.position);
				subStep ++;
	          break;
	        case 2:
				player.Animate("idle", 0.2f);
              subStep ++;
				GameObject fishMan = GameObject.Find("fishMan").gameObject;
				playerObj.transform.rotation = Quaternion.Euler(0, 344, 0);
				fishMan.transform.rotation = Quaternion.Euler(0, 150, 0);
				// The pan's arrival calls DoEvent, which moves on to the next line.
				CameraToTarget(GameObject.Find("eventPoint_fishman_1"));
	          break;
	        case 3:
	          subStep = 0;
		      eventStep ++;
		      ShowEvent();
	          break;
 	      }
	      break;
	    case 1:
	      switch(subStep) {
		      case 0:
		        playCenter.ShowInfoPopWindow_r(59, "#power", "3");
		        playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
          GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
		        subStep ++;
		        Invoke("DoEvent", 3);
		        break;
          case 1:
            // fishMan is destroyed before FieldEvent moves on.
            Destroy(GameObject.Find("fishMan").gameObject);
            GetComponent<FieldEvent>().DoNextEvent();
            break;
	      }
	      break;
	  }
	}

	void CameraToPlayer() {
	  cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget(GameObject target) {
    // The offset is measured from the last target, starting at the player: after a pan to A at
    // (2,0,0), a pan to B at (2,0,5) shifts the camera by (0,0,5).
    if(cameraTarget == null) {
      cameraTarget = playerObj;
    }

		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 havingToPP = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(havingToPP.x, 0, havingToPP.z);
		// Remembered so the next pan starts from here; CameraToPlayer resets it to the player.
		cameraTarget = target;
	}

	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;

    agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}

  void AgentMovingSwitchOn() {
    agentMoving = true;
  }

	/// <summary>
	/// Adds 3 fame, closes the window and lets FieldEvent move on.
	/// </summary>
	void Yes() {
		dataSet.fame += 3;
		playCenter.CloseWindow();
		GetComponent<FieldEvent>().DoNextEvent();
	}

	/// <summary>
	/// Jumps to eventList index 3 from sub-step 0.
	/// </summary>
	void No() {
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 3;
		ShowEvent();
	}
}
