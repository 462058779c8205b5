/*
 * Plays a short fish-man scene from a per-language SpecialEvent text, with the same talk-line,
 * event-line and click handling as the dog scene. Event 0 asks a yes/no question: Yes adds 3 fame
 * and hands over to FieldEvent, while No jumps back into the script. Event 1 runs the player to
 * iniPos by NavMeshAgent under a white screen effect, then removes the FieldEvent object and this
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Event_fishMan_1 : MonoBehaviour {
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

  private bool skipTalkChecking;

	// Use this for initialization
	void Start () {

    //初期化
    dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_fishMan_1_" + dataSet.language;
    playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;

		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] lines = textAsset.ToString().Split('\n');
    for(int i = 0; i < lines.Length; i++) {
		  if(lines[i].Trim().Length > 0) {
        eventList.Add(lines[i]);
			}
		}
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
	}

  void ReleaseTouchLock() {
    touchLock = false;
  }

	void DoEvent() {
	  switch(nowSpecialEventNum) {
	    case 0:
	      //お礼を受け取るか
	      playCenter.CreateQuestionPanel(gameObject, "Yes", 85);
	      GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
	      GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "No";
	      break;
	    case 1:
	      switch(subStep) {
	        case 0:
						playerObj.GetComponent<Player_play>().cameraDontMove = false;
						playerObj.GetComponent<Player_play>().Animate("run", 0.2f);
						AgentMove(playerObj, GameObject.Find("iniPos").transform.position);
						playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
            GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
	          subStep ++;
	          break;
	        case 1:
	          subStep ++;
	          // Reached on arrival at iniPos; waits 2 s before the clean-up step.
	          Invoke("DoEvent", 2);
	          break;
	        case 2:
						playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
						// Destroys FieldEvent.obj, ends the FieldEvent, then destroys this
						// GameObject, so nothing in this script runs after this step.
						Destroy(GetComponent<FieldEvent>().obj);
						GetComponent<FieldEvent>().EndEvent();
						Destroy(gameObject);
	          break;
	      }
	      break;
	  }
	}

	void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;

    agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// Arming 0.1 s later keeps a stale remainingDistance of 0, read before the agent has a
		// path to the new destination, from counting as arrival.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}

  void AgentMovingSwitchOn() {
    agentMoving = true;
  }

	void Yes() {
		dataSet.fame += 3;
		playCenter.CloseWindow();
		GetComponent<FieldEvent>().DoNextEvent();
	}

	void No() {
		playCenter.CloseWindow();
		subStep = 0;
		// Jumps to eventList index 3 with subStep reset, so the lines from there play next.
		eventStep = 3;
		ShowEvent();
	}
}
