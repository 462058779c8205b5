/*
 * Plays a scene with an NPC set to a "hang" animation: the camera pans to it, the player walks
 * over, and a two-button question branches into outcomes that raise or lower fame. Start loads a
 * per-language dialogue file into eventList, and ShowEvent shows talk lines or runs stage N of
 * DoEvent for "event:N" lines. Stages advance through subStep. They are resumed by Update when a
 * camera pan or MoveToPoint move ends, by Invoke delays, or by the HelpHim and NoHelpHim button
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_hangMan : MonoBehaviour {
	
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;

	public List<string> eventList = new List<string>();
	private int eventStep;

	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	private bool touchLock;
	private bool talkOn;

	public int nowSpecialEventNum;
	private int subStep;

	private List<GameObject> objList = new List<GameObject>();

	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;

	public string talkingListFile;

	private GameObject targetObj;
	private float pastDistance;
	
	private bool skipTalkChecking;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_hangMan_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;

		// 플레이어 정지
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		// 이벤트 대사데이터 읽어오기
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Blank lines are dropped, so the fixed jump to entry 18 in HelpHim counts only non-blank
		// lines.
		string[] linesFromFileText = textAsset.ToString().Split('\n');
		for (int i=0; i<linesFromFileText.Length; i++) {
			if (linesFromFileText[i].Trim().Length > 0) {
				eventList.Add(linesFromFileText[i]);
			}
		}

		SetEnvironment();
		ShowEvent();
	}
	
	// 터치 잠금, 대화가 없을 시 스킵할지 판단하는 내용
	void CheckSkipTalk_component () {
		// Acts only when FieldEvent's current entry contains this event's key, which is fileName
		// minus "event" and its last three characters. It then skips up to 50 talk lines to reach
		// the next "event" line.
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			for (int i=0; i<50; i++) {
				string[] tstr = eventList[eventStep].Split(':');
				if (tstr[0] != "event") {
					eventStep++;
				} else {
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	void ShowEvent ()
	{
		if (!skipTalkChecking) {
			touchLock = true;
			// touchLock is released 0.5 s after a talk line but not after an event line, so taps
			// cannot advance while a stage, or the question panel of stage 1, is active.
			string[] tstr = eventList[eventStep].Split(':');
			if (tstr[0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tstr[1], tstr[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			} else {
				if (talkOn) {
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(tstr[1]);
				DoEvent();
			}
		}
	}

	void Update () 
	{
		if (!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {
			eventStep++;
			ShowEvent();
		}
		if (cameraMoving) {
			// Each frame the camera closes a Time.deltaTime*4 share of the remaining gap, about
			// 6.7 % at 60 fps, so it slows as it nears the target. Within 0.01 it snaps to the
			// destination and DoEvent resumes the stage.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// The move ends within 0.05 or when the distance grows past the previous frame's
			// pastDistance, which is an overshoot. Arrival calls DoEvent, which shares subStep
			// with the camera and Invoke paths.
			if ( distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
	}

	void ReleaseTouchLock () {
		touchLock = false;
	}

	void SetEnvironment () {
		objList.Add(GameObject.Find("npc_1").gameObject);
		// SetEnvironment runs before the first ShowEvent in Start, since DoEvent needs objList[0]
		// and mainCamera.
		objList[0].GetComponent<Animator>().Play("hang");
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}

	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The NavMeshAgent is disabled so the direct transform moves in Update hold. Stages 3 and
		// 7 turn the player's agent back on.
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	void DoEvent () 
	{

		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
			case 1:
				playerObj.GetComponent<Player_play>().Animate("walk", 0.2f);
				MoveToPoint(playerObj, GameObject.Find("eventPoint_1").transform.position, 0.7f);
				subStep++;
				break;
			case 2:
				playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			// The panel is given HelpHim, and button_no is rewired to NoHelpHim. eventStep
			// advances here without ShowEvent and touchLock stays set, so the scene waits for a
			// button. If event:1 is entry k, NoHelpHim then shows entry k+2.
			playCenter.CreateQuestionPanel(this.gameObject, "HelpHim", 58);
			GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "NoHelpHim";
			subStep = 0;
			eventStep++;
			break;
		case 2:
			switch (subStep) {
			case 0:
				// Invoke delays re-enter DoEvent with the next subStep; here that is a 1 s pause.
				Invoke("DoEvent", 1f);
				subStep++;
				break;
			case 1:
				dataSet.PlaySound("wrShout_1");
				// The 4-unit drop at speed 3 lasts about 1.3 s before subStep 2 runs.
				MoveToPoint(objList[0], objList[0].transform.position + new Vector3(0, -4f, 0), 3f);
				subStep++;
				break;
			case 2:
				dataSet.PlaySound("punch_1");
				GetComponent<FieldEvent>().ShakeScreen(0.5f, 0.02f);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 3:
			// Ends this branch. The player's NavMeshAgent, disabled by the walk in stage 0, is
			// turned back on, and FieldEvent moves to its next event.
			playerObj.GetComponent<NavMeshAgent>().enabled = true;
			playCenter.ShowInfoPopWindow_r(60, "#power", "1");
			playCenter.eventing = false;
			playerObj.GetComponent<Player_play>().eventing = false;
			GetComponent<FieldEvent>().DoNextEvent();
			break;
        case 4:
            switch (subStep) {
                case 0:
                    CameraToPlayer();
                    subStep++;
                    break;
                case 1: // 마법 보여주는 거
                    playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.5f);
                    dataSet.PlaySound("warp_1");
                    // Effects are appended to objList, so the first lands at index 1 and the
                    // second at index 2. The Destroy calls below depend on that order.
                    GameObject mecic = Instantiate(Resources.Load("Magic/warpMagicEffect") as GameObject, objList[0].transform.position, Quaternion.identity) as GameObject;
                    objList.Add(mecic);
                    subStep++;
                    Invoke("DoEvent", 3f);
                    break;
                case 2: // 워프 연출
                    GameObject magic = Instantiate(Resources.Load("Magic/warpMagicEffect") as GameObject, GameObject.Find("eventPoint_2").transform.position, Quaternion.identity) as GameObject;
                    objList.Add(magic);
                    dataSet.PlaySound("warp_1");
                    // The NPC is moved to eventPoint_2, under the second effect.
                    objList[0].transform.position = GameObject.Find("eventPoint_2").transform.position;
                    playerObj.GetComponent<Animator>().CrossFade("riding", 0.5f);
                    objList[0].transform.LookAt(playerObj.transform.position);
                    objList[0].GetComponent<Animator>().CrossFade("tired", 1f);
                    Destroy(objList[1]);
                    playerObj.transform.LookAt(objList[0].transform.position);
                    subStep++;
                    Invoke("DoEvent", 2f);
                    break;
                case 3:
                    objList[0].GetComponent<Animator>().CrossFade("idle", 0.5f);
                    subStep++;
                    Invoke("DoEvent", 1f);
                    break;
                case 4:
                    Destroy(objList[2]);
                    subStep = 0;
                    eventStep++;
                    ShowEvent();
                    break;
            }
            break;
        case 5:
            objList[0].GetComponent<Animator>().CrossFade("run", 0.2f);
            subStep = 0;
            eventStep++;
            ShowEvent();
            break;
        case 6:
            switch (subStep) {
                case 0: // 도망 모션
                    objList[0].GetComponent<Animator>().CrossFade("run", 0.2f);
                    // A 2-unit run along +x at speed 2 takes about 1 s.
                    MoveToPoint(objList[0], objList[0].transform.position + new Vector3(2f, 0f, 0f), 2f);
                    subStep++;
                    break;
                case 1:
                    subStep = 0;
                    eventStep++;
                    ShowEvent();
                    break;
            }
            break;
		case 7:
			playCenter.ShowInfoPopWindow_r(59, "#power", "1");
			playerObj.GetComponent<NavMeshAgent>().enabled = true;
			playCenter.eventing = false;
			playerObj.GetComponent<Player_play>().eventing = false;
			GetComponent<FieldEvent>().DoNextEvent();
			eventStep++;
			break;
		case 8:
			break;
		}
    }

	/// <summary>
	/// HelpHim jumps to entry 18. NoHelpHim takes the entry after the one stage 1 left eventStep
	/// at.
	/// </summary>
	void HelpHim () {
		dataSet.fame++;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 18;
		ShowEvent();
	}
	void NoHelpHim () {
		playCenter.CloseWindow();
		dataSet.fame--;
		subStep = 0;
		eventStep++;
		ShowEvent();
	}
	void CameraToPlayer () {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// cameraPosR is added to the player's position to get the camera spot, and cameraDontMove
		// is set on Player_play first.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget (GameObject target) {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 distance = target.transform.position - playerObj.transform.position;
		// The camera shifts by the horizontal offset from player to target and keeps its height.
		// For example, a target 3 units along +x of the player moves the camera 3 units along +x.
		cameraDestination = mainCamera.transform.position + new Vector3(distance.x, 0f, distance.z);
	}
}
