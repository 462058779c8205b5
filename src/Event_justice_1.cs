/*
 * Plays a scene built around a two-button choice about warrior_10, with fame and switch changes
 * for each choice. Start loads a per-language dialogue file into eventList, and ShowEvent shows
 * talk lines or, for "event:N" lines, runs stage N of DoEvent. Stages advance through subStep.
 * They are resumed when a camera pan ends in Update, by Invoke delays, or by the CountHim and
 * SaveHim button callbacks, which also set fameOK for the closing popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_justice_1 : MonoBehaviour {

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
	private bool fameOK;

	private float pastDistance;
	
	private bool skipTalkChecking;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_justice_1_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;

		// 플레이어 정지
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		// 이벤트 대사데이터 읽어오기
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Only non-blank lines are kept, so the jumps to entries 11, 15 and 24 count non-blank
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
		// Acts only when FieldEvent's current entry contains fileName minus "event" and its last
		// three characters. It then skips up to 50 talk lines to reach the next "event" line.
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
			// Event lines leave touchLock set, so taps cannot advance during a stage or while the
			// choice panel of stage 0 waits for a button.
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
			// The camera closes a Time.deltaTime*4 share of the gap each frame, about 6.7 % at 60
			// fps. Within 0.01 it snaps to the destination and calls DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
			if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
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
		objList.Add(GameObject.Find("warrior_10").gameObject);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}

	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	void CountHim () {
		dataSet.switchList[162] = true;
		dataSet.fame--;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 11;
		// fameOK records the choice for stage 5: CountHim sets it false, which leads to popup 60,
		// and SaveHim sets it true, which leads to popup 59.
		fameOK = false;
		ShowEvent();
	}

	void SaveHim () {
		dataSet.fame++;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 15;
		fameOK = true;
		ShowEvent();
	}
	
	void DoEvent () 
	{

		switch (nowSpecialEventNum) {
        case 0: 
			// The panel is given CountHim, and button_no is rewired to SaveHim. Both labels get UI
			// texts 113 and 114 with their SimpleUIText turned off. eventStep advances without
			// ShowEvent, so the scene waits for a button.
			playCenter.CreateQuestionPanel_vertical(this.gameObject, "CountHim", 61);
			GameObject.Find("button_yes/Text").GetComponent<Text>().text = dataSet.GetUIText(113);
			GameObject.Find("button_yes/Text").GetComponent<SimpleUIText>().enabled = false;
			GameObject.Find("button_no/Text").GetComponent<SimpleUIText>().enabled = false;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "SaveHim";
			GameObject.Find("button_no/Text").GetComponent<Text>().text = dataSet.GetUIText(114);
			subStep = 0;
            eventStep++;
			break;
		case 1:
			switch (subStep) {
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
			case 1:
				MagicMotion();
				subStep = 0;
				eventStep++;
				// MagicMotion calls FireMagic after 1 s, so the next line appears 2.5 s after the
				// spell fires.
				Invoke("ShowEvent", 3.5f);
				break;
			}
			break;
		case 2: // 곡괭이로 찍은 경우
			switch (subStep) {
				case 0:
					// Stages 2 and 3 play the same sequence: the die animation, a 2 s wait, a
					// camera pan back to the player, then a jump to entry 24 when the pan ends.
					objList[0].GetComponent<Animation>().Play("die");
					subStep++;
					Invoke("DoEvent", 2f);
					break;
				case 1:
					// subStep can be raised before or after CameraToPlayer, since the pan only
					// calls DoEvent from Update on a later frame.
					subStep++;
					CameraToPlayer();
					break;
				case 2:
				subStep = 0;
				eventStep = 24;
				ShowEvent();
				break;
			}
			break;
		case 3: // 총으로 쏜 경우
			switch (subStep) {
			case 0:
				objList[0].GetComponent<Animation>().Play("die");
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				CameraToPlayer();
				subStep++;
				break;
			case 2:
				subStep = 0;
				eventStep = 24;
				ShowEvent();
				break;
			}
			break;
		case 4:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 3f);
				break;
		case 5:
			switch (subStep) {
				case 0:
					if (!fameOK) {
						playCenter.ShowInfoPopWindow_r(60, "#power", "1");
					} else {
						playCenter.ShowInfoPopWindow_r(59, "#power", "1");
					}
					subStep++;
					Invoke("DoEvent", 2f);
					break;
				case 1:
					dataSet.switchList[39] = true;
					playCenter.eventing = false;
					playerObj.GetComponent<Player_play>().eventing = false;
					GetComponent<FieldEvent>().DoNextEvent();
					break;
			}
			break;
		}
	}


	/// <summary>
	/// Clears the same flags and calls DoNextEvent as the last step of stage 5, but without setting
	/// switch 39.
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
		Vector3 distance = target.transform.position - playerObj.transform.position;
		// The horizontal player-to-target offset is added to the camera's current position,
		// keeping its height. For example, a target 2 units along +z of the player moves the
		// camera 2 units along +z.
		cameraDestination = mainCamera.transform.position + new Vector3(distance.x, 0f, distance.z);
	}

	void FireMagic () {
		playerObj.GetComponent<Animator>().speed = 1f;
		playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[177]);
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, objList[0].transform.position, Quaternion.Euler(270f, 0f, 0f));
	}

	void MagicMotion () {
		dataSet.PlaySound("magicCircle");
		// The animator runs at 2.5 speed for the casting motion, and FireMagic sets it back to 1
		// one second later.
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		// The circle prefab sits 0.1 above the warrior, rotated 270 degrees about X, and its three
		// child renderers get their textures here.
		GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, objList[0].transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(270f, 0f, 0f)) as GameObject;
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke("FireMagic", 1f);
	}
}
