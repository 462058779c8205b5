/*
 * Plays a short per-language cutscene that removes springDoor with sound and screen shake and then
 * returns control. It shares the loading, talk-line and click-advance flow of the other event
 * scripts. Action 0 is timed by Invoke calls through subStep, and action 1 hands off to
 * FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_part2_4 : MonoBehaviour 
{
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private int eventStep;
	private GameObject nowTalkWindow, talkWindow;
	private bool touchLock, talkOn;
	public int nowSpecialEventNum;
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
	private bool skipTalkChecking = false;

	void Start () 
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_part2_4_"+dataSet.language;

		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		#region LOAD_SCRIPT

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset) );
		var textLines = ((string)textAsset.ToString()).Split('\n');
		
		// Blank lines are dropped so that eventStep indexes only meaningful entries.
		for (var i = 0; i < textLines.Length; i++)
		{
			if(textLines[i].Trim().Length > 0)
			{
				eventList.Add(textLines[i]);
			}
		}
		#endregion

		ShowEvent();
	}

	void CheckSkipTalk_component()
	{
		// Drops the first 5 and last 3 characters of fileName to get the key searched for in the
		// current FieldEvent entry. For "event_part2_4_en" that key is "_part2_4".
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8)))
		{
			skipTalkChecking = true;
			
			// Jumps over at most 50 talk lines to the next event line and runs it.
			for(int i=0; i<50; i++)
			{
				var s = eventList[eventStep].Split(':');
				if(s[0] != "event"){eventStep++;}
				else
				{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}

	void ShowEvent()
	{
		if(!skipTalkChecking)
		{
			// Locks clicks. Only a talk line schedules the unlock, so clicks stay blocked while an
			// action runs.
			touchLock = true;
			var splitEvent = eventList[eventStep].Split(':');

			if(splitEvent[0] != "event")
			{
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(splitEvent[1] , splitEvent[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock" , 0.5f);
			}
			else
			{
				if(talkOn){playCenter.CloseTalkWindow();}
				nowSpecialEventNum = int.Parse(splitEvent[1]);
				DoEvent();
			}
		}
	}

	void Update () 
	{
		// Advances one line per mouse release, and never past the last line.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1)
		{
			eventStep++;
			ShowEvent();
		}

		if(moving)
		{
			// Unlike the other scripts, this only checks the 0.05 threshold, so the player moves
			// until it is within that distance.
			if(Vector3.Distance(playerObj.transform.position , destination) > 0.05f)
			{
				playerObj.transform.position += direction*Time.deltaTime*this.speed ;
			}
			else
			{
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
	}

	void ReleaseTouchLock()
	{
		touchLock = false;
	}

	void MoveToPoint(Vector3 pos , float sp)
	{
		// The player's agent is turned off so manual movement is not overridden.
		playerObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-playerObj.transform.position).normalized;
	}

	void DoEvent()
	{
		switch(nowSpecialEventNum)
		{
		case 0:
			switch(subStep)
			{
			case 0:
				dataSet.PlaySound("warp_1");
				subStep = 1;
				// The stages chain by time: the door is removed 1.5 s after the first sound.
				Invoke("DoEvent" , 1.5f);
				break;
			case 1:
				Destroy(GameObject.Find("springDoor").gameObject);
				dataSet.PlaySound("rockRoaring_1");
				GetComponent<FieldEvent>().ShakeScreen(3f , 0.02f);
				subStep = 2;
				// After 3 s the quieter rumble and short shake play, and after 5 s the dialogue
				// continues.
				Invoke("DoEvent" , 5f);
				Invoke("RockEndSound" , 3f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			// Clears the event flags on both PlayCenter and the player before the next field event
			// runs.
			playCenter.eventing = false;
			playerObj.GetComponent<Player_play>().eventing = false;
			GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}

	void RockEndSound()
	{
		GetComponent<FieldEvent>().ShakeScreen(0.5f , 0.02f);
		dataSet.PlaySound("rockRoaring_2");
	}
}
