/*
 * Runs a scripted cutscene from a per-language SpecialEvent text resource. Start keeps its
 * non-blank lines in eventList, gathers the NPC and dog objects, and shows the first line. Each
 * line is split on ':'; lines whose first field is not "event" go to PlayCenter.ShowTalkWindow and
 * are advanced by clicking, while "event:N" lines run case N of DoEvent. Each case is a small
 * state machine on subStep, where a step starts a camera pan, a straight-line move or an Invoke
 * delay, and Update or the timer calls DoEvent again when it ends. A case's last step moves
 * eventStep on and returns to ShowEvent, and the yes/no question jumps eventStep to a fixed index
 * through CountHim or SaveHim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_eradicateDogs_1 : MonoBehaviour {
  public List<string> eventList = new List<string>();
	/// <summary>
	/// Filled by SetEnvironment: indices 0 to 4 hold npc_1 to npc_5 and 5 to 10 hold dog_0 to
	/// dog_5; DoEvent loops over these index ranges, so the order of the Add calls matters.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();

  private string fileName;
  private DataSet dataSet;
  private PlayCenter playCenter;
  private GameObject playerObj;

  private TextAsset textAsset;
	private GameObject mainCamera;
  /// <summary>
  /// While true, Update eases mainCamera toward cameraDestination and calls DoEvent once it
  /// arrives.
  /// </summary>
  private bool cameraMoving;
  private Vector3 cameraDestination;
	private int eventStep;

  private GameObject nowTalkWindow;
  private GameObject talkWindow;

	/// <summary>
	/// Set by every ShowEvent, and only a talk line clears it, half a second later, so clicks
	/// cannot advance past a running event.
	/// </summary>
	private bool touchLock;
	private bool talkOn;

  public int nowSpecialEventNum;
  /// <summary>
  /// Position within the current DoEvent case; each case's final step resets it to 0 so the next
  /// event starts at its first step.
  /// </summary>
  private int subStep;

  private bool moving;
  public Vector3 destination;
  private Vector3 direction;
	private float speed;

  public string talkingListFile;

	private GameObject targetObj;
	private bool fameOK;

	private GameObject magicTarget;
	/// <summary>
	/// Distance to destination on the previous frame; Update ends the move once the distance stops
	/// shrinking.
	/// </summary>
	private float pastDistance;
  /// <summary>
  /// While true, ShowEvent does nothing, so CheckSkipTalk_component can step over talk lines
  /// without showing them.
  /// </summary>
  private bool skipTalkChecking;

	// Use this for initialization
	void Start () {
    //初期化
    dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_eradicateDogs_1_" + dataSet.language;
    playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;

		// Halts the player before the scene by sending its NavMeshAgent to the spot where it
		// already stands.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] lines = textAsset.ToString().Split('\n');
    for(int i = 0; i < lines.Length; i++) {
		  if(lines[i].Trim().Length > 0) {
        eventList.Add(lines[i]);
			}
		}
    SetEnvironment();
    ShowEvent();
	}

  /// <summary>
  /// Skips ahead to the next event line, but only when no line is locked and the FieldEvent's
  /// current entry names this script.
  /// </summary>
  void CheckSkipTalk_component() {
    if(touchLock == false) {
        if(GetComponent<FieldEvent>() != null) {
      // fileName without its first five and last three characters: with a two-character language
      // code this gives "_eradicateDogs_1".
      if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))) {
        skipTalkChecking = true;
        // Looks at most 50 lines ahead; the first event line clears the flag and is shown, which
        // starts its DoEvent case.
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
        // talkOn is never cleared, so after the first talk line every event line closes the talk
        // window first.
        if(talkOn) {
          playCenter.CloseTalkWindow();
        }
        // The second field must parse as an integer; it selects the DoEvent case, which starts at
        // the current subStep.
        nowSpecialEventNum = int.Parse(param[1]);
        DoEvent();
      }
    }
  }

	void Update () {
    //次のイベントへの制御
    if(!touchLock && Input.GetMouseButtonUp(0)) {
		  // A click never moves past the last line.
		  if(eventStep < eventList.Count - 1) {
        eventStep++;
        ShowEvent();
		  }
    }

		if(cameraMoving) {
		  // Each frame covers 4 × deltaTime of the remaining gap, about 6.7 % at 60 frames per
		  // second, so the pan slows as it closes in and snaps once within 0.01.
		  mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
		  if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
		    mainCamera.transform.position = cameraDestination;
		    cameraMoving = false;

		    DoEvent();
		  }
		}

		if(moving) {
		  // At speed 0.6 and 60 frames per second each step is 0.01; once a step carries the
		  // object past the point, the next frame sees a larger distance and the move ends there
		  // without snapping to destination.
		  if(Vector3.Distance(targetObj.transform.position, destination) > 0.05f && pastDistance >= Vector3.Distance(targetObj.transform.position, destination)) {
        pastDistance = Vector3.Distance(targetObj.transform.position, destination);
        targetObj.transform.position += direction * Time.deltaTime * speed;
		  } else {
		    speed = 0;
		    moving = false;

		    DoEvent();
		  }
		}
	}

  void ReleaseTouchLock() {
    touchLock = false;
  }

  void SetEnvironment() {
    objList.Add(GameObject.Find("npc_1").gameObject);
    objList.Add(GameObject.Find("npc_2").gameObject);
    objList.Add(GameObject.Find("npc_3").gameObject);
    objList.Add(GameObject.Find("npc_4").gameObject);
    objList.Add(GameObject.Find("npc_5").gameObject);

    objList.Add(GameObject.Find("dog_0").gameObject);
    objList.Add(GameObject.Find("dog_1").gameObject);
    objList.Add(GameObject.Find("dog_2").gameObject);
    objList.Add(GameObject.Find("dog_3").gameObject);
    objList.Add(GameObject.Find("dog_4").gameObject);
    objList.Add(GameObject.Find("dog_5").gameObject);

		mainCamera = GameObject.Find("mainCamera").gameObject;
  }

	void MoveToPoint(GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The agent is turned off so it does not fight the direct transform changes; case 10
		// switches the player's back on.
		if(targetObj.GetComponent<NavMeshAgent>()) {
		  targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
	  direction = (destination - targetObj.transform.position).normalized;
	  pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	/// <summary>
	/// Named to CreateQuestionPanel_vertical in case 2: lowers fame by one and jumps to eventList
	/// index 50 with fameOK false.
	/// </summary>
	void CountHim() {
		dataSet.fame -= 1;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 50;
		fameOK = false;
		ShowEvent();
	}

	void SaveHim() {
		dataSet.fame += 1;
		playCenter.CloseWindow();
		subStep = 0;
		// Jump to index 13; both jumps depend on the layout of the text resource.
		eventStep = 13;
		fameOK = true;
		ShowEvent();
	}

  /// <summary>
  /// Runs step subStep of case nowSpecialEventNum; steps that start a pan or a move return, and
  /// Update calls back here when they finish.
  /// </summary>
  void DoEvent() {
    switch(nowSpecialEventNum) {
      case 0:
        switch(subStep) {
          case 0:
            playerObj.GetComponent<Player_play>().Animate("walk", 0.2f);
            MoveToPoint(playerObj, GameObject.Find("eventPoint_6").transform.position, 0.6f);
            subStep ++;
            break;
          case 1:
            playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
            Invoke("DoEvent", 1f);
            subStep ++;
            break;
          case 2:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 1:
        switch(subStep) {
          case 0:
            CameraToTarget(GameObject.Find("eventPoint_1").gameObject);
            subStep ++;
            break;
          case 1:
            Invoke("DoEvent", 1.5f);
            subStep ++;
            break;
          case 2:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 2:
        //イエスorノー
        playCenter.CreateQuestionPanel_vertical(gameObject, "CountHim", 65);
        GameObject.Find("button_yes/Text").GetComponent<Text>().text = dataSet.GetUIText(120);
				// Disabling SimpleUIText keeps its Start from overwriting these labels, as Unity
				// does not call Start on a disabled component.
				GameObject.Find("button_yes/Text").GetComponent<SimpleUIText>().enabled = false;
				GameObject.Find("button_no/Text").GetComponent<SimpleUIText>().enabled = false;
        GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
        GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "SaveHim";
        GameObject.Find("button_no/Text").GetComponent<Text>().text = dataSet.GetUIText(121);

        // ShowEvent is not called and touchLock stays set, so the scene waits for CountHim or
        // SaveHim, which overwrite eventStep.
        subStep = 0;
        eventStep ++;
        break;
      case 3:
        switch(subStep) {
          case 0:
            // Casts are 0.9 s apart, longer than the 0.7 s FireMagic delay, so each blast uses its
            // own magicTarget before the next cast replaces it.
            MagicMotion(GameObject.Find("eventPoint_1").gameObject);
            subStep ++;
            Invoke("DoEvent", 0.9f);
            break;
          case 1:
            //犬たちのポップを出す
            for(int i = 5; i < 11; i ++) {
              playCenter.ShowEmotionPop(objList[i], 1);
            }
            MagicMotion(GameObject.Find("eventPoint_2").gameObject);
            subStep ++;
            Invoke("DoEvent", 0.9f);
            break;
          case 2:
            //犬たちを逃がす
            for(int i = 5; i < 11; i ++) {
              // The dogs leave by their own NavMeshAgents, so no arrival callback is awaited for
              // them.
              objList[i].GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_4").transform.position;
            }
            MagicMotion(GameObject.Find("eventPoint_3").gameObject);
            subStep ++;
            Invoke("DoEvent", 1.5f);
            break;
          case 3:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 4:
        switch(subStep) {
          case 0:
            CameraToPlayer();
            subStep ++;
            break;
          case 1:
            //当直たちのポップを出す
            for(int i = 0; i < 5; i ++) {
              playCenter.ShowEmotionPop(objList[i], 1);
              objList[i].transform.LookAt(playerObj.transform.position);
            }
            subStep ++;
            Invoke("DoEvent", 1);
            break;
          case 2:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 5:
        switch(subStep) {
          case 0:
            for(int i = 0; i < 4; i ++) {
              objList[i].GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_7").transform.position;
              objList[i].GetComponent<Animator>().CrossFade("run", 0.2f);
            }
            // npc_5 stays and turns to the player while the other four run off.
            objList[4].transform.LookAt(playerObj.transform.position);
            subStep ++;
            Invoke("DoEvent", 2);
            break;
          case 1:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 6:
        playerObj.transform.LookAt(objList[4].transform.position);
        subStep = 0;
				eventStep ++;
				// eventStep moves first so the delayed ShowEvent shows the following line.
				Invoke("ShowEvent", 1);
        break;
      case 7:
        switch(subStep) {
          case 0:
						CameraToTarget(GameObject.Find("out_1"));
            subStep ++;
            break;
          case 1:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 8:
        switch(subStep) {
          case 0:
						CameraToPlayer();
            subStep ++;
            break;
          case 1:
            subStep = 0;
				    eventStep ++;
				    ShowEvent();
            break;
        }
        break;
      case 9:
        switch(subStep) {
          case 0:
						// The popup id passed depends on which answer set fameOK.
						if(fameOK == false) {
						  playCenter.ShowInfoPopWindow_r(60, "#power", "1");
						} else {
						  playCenter.ShowInfoPopWindow_r(59, "#power", "1");
						}

						Invoke("DoEvent", 1);
						playerObj.transform.rotation = Quaternion.Euler(0.0f, 180, 0.0f);
            subStep ++;
            break;
          case 1:
            subStep = 0;
						dataSet.switchList[50] = true;
						playCenter.GoHome();
            break;
        }
				
				break;
      case 10:
        switch(subStep) {
          case 0:
						CameraToPlayer();
            subStep ++;
            break;
          case 1:
								// subStep is not advanced here, so this step is the case's last.
								playerObj.GetComponent<NavMeshAgent>().enabled = true;
						playerObj.GetComponent<Player_play>().Animate("walk", 0.2f);
						playerObj.GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_7").transform.position;
            break;
        }
				
				break;
    }
  }

  void EndEvent() {
    playCenter.eventing = false;
    playerObj.GetComponent<Player_play>().eventing = false;
    GetComponent<FieldEvent>().DoNextEvent();
  }

	void CameraToPlayer() {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget(GameObject target) {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Shifts the camera by the horizontal offset from player to target and keeps its height:
		// player (0,0,0), target (3,5,4) and camera (1,10,-6) give (4,10,-2).
		Vector3 havingToPP = target.transform.position - playerObj.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(havingToPP.x, 0, havingToPP.z);
	}

	void FireMagic() {
		// Restores normal animator speed after MagicMotion's 2.5× cast.
		playerObj.GetComponent<Animator>().speed = 1;
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1")as GameObject, magicTarget.transform.position, Quaternion.Euler(270, 0, 0));
	}

	void MagicMotion(GameObject target) {
    magicTarget = target;
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan")as GameObject, magicTarget.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f")as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1")as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2")as Texture;
		// FireMagic reads magicTarget 0.7 s later, so another MagicMotion within that time would
		// redirect this blast.
		Invoke("FireMagic", 0.7f);
	}
}
