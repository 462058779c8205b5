/*
 * Plays a script from Resources/SpecialEvent chosen by dataSet.language. It shows "speaker:text"
 * lines in PlayCenter's talk window and runs DoEvent blocks for "event:N" lines. Block 0 plays a
 * sound, removes the "springDoor" object with a two-stage screen shake timed by Invoke, and then
 * resumes the script. Block 1 ends the eventing state and calls FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Event_castleDoor_3 : MonoBehaviour {
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	public List <string> eventList = new List <string> ();
	public List <string> magicPlanList = new List <string> ();
	private GameObject playerObj;
	private TextAsset textAsset;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	private int subStep;
	private bool skipTalkChecking;
	
	private void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent <DataSet> ();
		fileName = "event_castleDoor_3_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent <PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent <NavMeshAgent> ().destination = playerObj.transform.position;
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/"+fileName, typeof (TextAsset));
		// Only non-blank lines are kept, so eventStep counts script entries rather than file
		// lines.
		string[] file = textAsset.ToString ().Split (new char[]{'\n'});
		for (int i = 0; i < file.Length; ++ i) {
			if (file[i].Trim ().Length > 0) {
				eventList.Add (file[i]);
			}
		}
		ShowEvent ();
	}

	private void CheckSkipTalk_component () {
		if (!touchLock) {
			if (GetComponent <FieldEvent>()) {
				// On a match between the trimmed fileName and the FieldEvent's current step, this
				// moves past up to 50 talk lines to the next event line and runs it.
				if (GetComponent <FieldEvent> ().myEvent [GetComponent <FieldEvent> ().step].Contains (fileName.Substring (5, fileName.Length-8))) {
					skipTalkChecking = true;
					for (int i = 0; i < 50; ++ i) {
						string[] text = eventList [eventStep].Split (new char[]{':'});
						if (text [0] != "event") {
							++ eventStep;
						} 
						else {
							skipTalkChecking = false;
							ShowEvent ();
							break;
						}
					}
				}
			}
		}
	}

	private void ShowEvent () {
		if (!skipTalkChecking) {
			touchLock = true;
			string[] text = eventList [eventStep].Split (new char[]{':'});
			if (text [0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (text [1], text [0]);
				talkOn = true;
				Invoke ("ReleaseTouchLock", 0.5f);
			} 
			else {
				if (talkOn) {
					playCenter.CloseTalkWindow ();
				}
				nowSpecialEventNum = int.Parse (text [1]);
				DoEvent ();
			}
		}
	}

	private void Update () {
		if (!touchLock) {
			if (Input.GetMouseButtonUp (0)) {
				// Clicks on the last line are ignored, so here the scene ends only through DoEvent
				// block 1.
				if (eventStep < eventList.Count - 1) {
					++ eventStep;
					ShowEvent ();
				}
			}
		}
	}

	private void ReleaseTouchLock () {
		touchLock = false;
	}

	private void DoEvent () {
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				dataSet.PlaySound ("warp_1");
				subStep = 1;
				Invoke ("DoEvent", 1.5f);
				break;
			case 1:
				Destroy (GameObject.Find ("springDoor").gameObject);
				dataSet.PlaySound ("rockRoaring_1");
				GetComponent <FieldEvent> ().ShakeScreen (3.0f, 0.02f);
				subStep = 2;
				// Both timers start together: RockEndSound fires at 3 s and the script resumes at
				// 5 s.
				Invoke ("DoEvent", 5.0f);
				Invoke ("RockEndSound", 3.0f);
				break;
			case 2:
				subStep = 0;
				++ eventStep;
				ShowEvent ();
				break;
			}
			break;
		case 1:
			// Both eventing flags are cleared before control passes to the FieldEvent.
			playCenter.eventing = false;
			playerObj.GetComponent <Player_play>().eventing = false;
			GetComponent <FieldEvent> ().DoNextEvent ();
			break;
		}
	}

	private void RockEndSound () {
		GetComponent <FieldEvent> ().ShakeScreen (0.5f, 0.02f);
		dataSet.PlaySound ("rockRoaring_2");
	}
}
