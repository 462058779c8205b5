/*
 * Plays a short per-language scene in which talk lines advance on mouse release, and only an
 * event:0 line has an effect. Its three phases, chained through subStep and Invoke, start a black
 * fade, destroy the FieldEvent's object 2 s later, and 1 s after that end the FieldEvent's event
 * and destroy this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_darkWarrior_1 : MonoBehaviour
{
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
	private int subStep;
	public int nowSpecialEventNum;
	public string talkingListFile;
	private bool skipTalkChecking;
	
	// Initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();						//Load DataSet
		fileName = "event_darkWarrior_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();				//Load PlayCenter
		playerObj = GameObject.Find("player").gameObject;									//Load playerObj
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		char[] delimiters = new char[]{'\n'};
		string[] lines = textAsset.ToString().Split(delimiters);
		for (int i=0; i<lines.Length; i++) {
			if (lines[i].Trim().Length > 0) {
				eventList.Add(lines[i]);
			}
		}
		
		ShowEvent();
	}
	
	
	void CheckSkipTalk_component () {
		// The same script-name match as in the cave scene: "event" and the last three characters
		// are cut off.
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			for (int i=0; i<50; i++) {
				char[] delimiters = new char[]{':'};
				string[] tmp = eventList[eventStep].Split(delimiters);
				if (tmp[0] == "event") {
					skipTalkChecking = false;
					ShowEvent();
					break;
				} else {
					eventStep++;
				}
			}
		}
	}
	
	
	
	//Show Event
	void ShowEvent () {
		if (!skipTalkChecking) {
			// Stays set through event lines, so taps cannot advance past a running event.
			touchLock = true;
			char[] delimiters = new char[]{':'};
			string[] tmp = eventList[eventStep].Split(delimiters);
			if (tmp[0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tmp[1], tmp[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			} else {
				if (talkOn) {
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(tmp[1]);
				DoEvent();
			}
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		// To Next Step
		if (!touchLock) {
			if (Input.GetMouseButtonUp(0)) {
				if (eventStep < eventList.Count-1) {
					eventStep++;
					ShowEvent();
				}
			}
		}
	}
	
	
	void ReleaseTouchLock () {
		touchLock = false;
	}
	
	
	
	
	
	//Do Event
	void DoEvent () {
		switch (nowSpecialEventNum)
		{
		case 0:
			switch (subStep)
			{
			case 0:
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
				subStep++;
				Invoke("DoEvent", 2);
				break;
			case 1:
				subStep++;
				Destroy(GetComponent<FieldEvent>().obj);
				Invoke("DoEvent", 1);
				break;
			case 2:
				// Destroy is deferred to the end of the frame, so EndEvent finishes first.
				GetComponent<FieldEvent>().EndEvent();
				Destroy(gameObject);
			break;
			}
			break;
		}
	}
	
	
	
	
	
}
