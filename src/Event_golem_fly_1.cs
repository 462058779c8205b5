/*
 * Plays a scripted scene: the player walks to this object, a bird is placed at the player's head,
 * and the player rises and is sent to another scene. Start loads a per-language dialogue file into
 * eventList, and ShowEvent either shows a talk line or, for an "event:N" line, runs stage N of
 * DoEvent. DoEvent steps through subStep values. A stage that starts a MoveToPoint move is resumed
 * when Update calls DoEvent on arrival.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_golem_fly_1 : MonoBehaviour {

	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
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

	private GameObject targetObj;
	private float pastDistance;
	
	private bool skipTalkChecking;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_golem_fly_1_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;

		// 플레이어 정지
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		// 이벤트 대사데이터 읽어오기
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Blank lines are dropped, so fixed jumps such as eventStep = 9 count only non-blank
		// entries of the file.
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
		// Substring(5, Length-8) drops "event" and the last three characters, so
		// "event_golem_fly_1_en" gives "_golem_fly_1". When FieldEvent's current entry contains
		// that key, up to 50 talk lines are skipped and the first "event" line is shown.
		// skipTalkChecking keeps ShowEvent from acting while eventStep moves.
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
			// Talk lines pass the text after ':' and the part before it to ShowTalkWindow.
			// touchLock is released 0.5 s after a talk line but stays set on event lines, so taps
			// cannot advance while a stage runs.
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

		if (moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// pastDistance is the previous frame's distance, so the move also ends on overshoot,
			// when the distance grows. The object is left where it stopped, not snapped to
			// destination. At speed 0.7 and 60 fps each step is about 0.012 units.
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

	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// With the NavMeshAgent off, the agent no longer steers the object, so the direct
		// transform moves in Update hold.
		if (targetObj.GetComponent<NavMeshAgent>()) {
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	void SetEnvironment () {
		objList.Add(GameObject.Find("bird").gameObject);
	}

	void RunMotion () {
		playerObj.GetComponent<Player_play>().Animate("run", 0f);
	}

	void DoEvent () 
	{
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				Invoke("RunMotion", 0.1f);
				subStep++;
				MoveToPoint(playerObj, transform.position, 0.7f);
				break;
			case 1:
				
				playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
				subStep = 0;
				// Once switch 73 or 89 is set, the scene jumps to eventList entry 9 rather than
				// the next one.
				if (!dataSet.switchList[73] && !dataSet.switchList[89]) {
					eventStep++;
					ShowEvent();
				} else {
					eventStep = 9; // 나는
					ShowEvent();
				}
				break;
			}
			break;
		case 1: // 이벤트1 : 새로 변신
			switch (subStep) {
			case 0:
				playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
				objList[0].transform.position = playerObj.transform.Find("headPoint").transform.position;
				objList[0].GetComponent<Animation>().Play("transport");
				GameObject.Find("smog").GetComponent<ParticleSystem>().enableEmission = false;
				playerObj.GetComponent<Player_play>().SetOffAnimal();
				playerObj.GetComponent<Animator>().CrossFade("ridingBird_2", 0.05f);
				playerObj.GetComponent<Animator>().speed = 0.35f;
				playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
				// Arrival of this 0.1-unit lift runs subStep 1, whose 2-unit rise at speed 0.7
				// takes about 2.9 s before subStep 2 runs.
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0,0.1f,0), 1f);
				subStep++;
				break;
			case 1:
				GameObject emo_icon = Instantiate(Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject, objList[0].transform.position + new Vector3(-0.1f, 0.2f, 0f), Quaternion.identity) as GameObject;
				emo_icon.transform.SetParent(objList[0].transform);
				emo_icon.name = "emotion_2";
				playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[43]);
				MoveToPoint(playerObj, playerObj.transform.position + new Vector3(0,2f,0), 0.7f);
				subStep++;
				break;
			case 2:
				dataSet.switchList[73] = true;
				// mapPoint is read as a comma-separated angle, warp point and scene name. subStep
				// becomes 3, which no case handles, so later DoEvent calls do nothing.
				dataSet.warpAngle = float.Parse(dataSet.mapPoint.Split(',')[0]);
				dataSet.warpPoint = dataSet.mapPoint.Split(',')[1];
				playCenter.MoveToScene(dataSet.mapPoint.Split(',')[2]);
				subStep++;
				break;
			}
			break;
		}
	}
}
