/*
 * Runs a door-opening scene driven by a per-language script in Resources/SpecialEvent.
 * "speaker:text" lines appear in the talk window and advance on mouse clicks after a 0.5 s lock,
 * while "event:N" lines run block N of DoEvent. Block 0 chains timed Invoke calls through subStep
 * and then continues the script. Block 1 clears the eventing flags on PlayCenter and Player_play
 * and passes control to FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Event_castleDoor_1 : MonoBehaviour {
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
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	private bool skipTalkChecking;
	
	private void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent <DataSet> ();
		fileName = "event_castleDoor_1_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent <PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		// Setting the destination to the player's own position halts any path in progress.
		playerObj.GetComponent <NavMeshAgent> ().destination = playerObj.transform.position;
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/"+fileName, typeof (TextAsset));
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
				// If the FieldEvent's current step names this event (fileName without "event" and
				// its last three characters), talk lines up to 50 ahead are skipped to reach the
				// next event line.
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
				// Clicks are ignored for half a second after each talk line appears.
				Invoke ("ReleaseTouchLock", 0.5f);
			} 
			else {
				if (talkOn) {
					playCenter.CloseTalkWindow ();
				}
				// int.Parse throws if the text after the colon is not a whole number.
				nowSpecialEventNum = int.Parse (text [1]);
				DoEvent ();
			}
		}
	}

	private void Update () {
		if (!touchLock) {
			if (Input.GetMouseButtonUp (0)) {
				if (eventStep < eventList.Count - 1) {
					++ eventStep;
					ShowEvent ();
				}
			}
		}
		if (moving) {
			// The player moves at speed only while farther than 0.05 from the destination; on
			// arrival DoEvent resumes the current block.
			if (Vector3.Distance (playerObj.transform.position, destination) > 0.05f) {
				playerObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0;
				moving = false;
				DoEvent ();
			}
		}
	}

	private void ReleaseTouchLock () {
		touchLock = false;
	}

	private void MoveToPoint (Vector3 pos, float sp) {
		// The agent is disabled so it does not override the direct position changes made in
		// Update.
		playerObj.GetComponent <NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - playerObj.transform.position).normalized;
	}

	private void DoEvent () {
		switch (nowSpecialEventNum) {
		case 0:
			switch (subStep) {
			case 0:
				dataSet.PlaySound ("warp_1");
				subStep = 1;
				// Timeline: the door is removed at 1.5 s, the closing shake and sound follow 3 s
				// later, and the script resumes 5 s after the removal.
				Invoke ("DoEvent", 1.5f);
				break;
			case 1:
				Destroy (GameObject.Find ("springDoor").gameObject);
				dataSet.PlaySound ("rockRoaring_1");
				GetComponent <FieldEvent> ().ShakeScreen (3.0f, 0.02f);
				subStep = 2;
				Invoke ("DoEvent", 5.0f);
				Invoke ("RockEndSound", 3.0f);
				break;
			case 2:
				// Resetting subStep makes the next event block start at its first sub-step.
				subStep = 0;
				++ eventStep;
				ShowEvent ();
				break;
			}
			break;
		case 1:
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
