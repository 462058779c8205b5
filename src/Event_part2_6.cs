/*
 * Runs a dialogue-only cutscene whose script name is set in talkingListFile. Start calls
 * SetAndStart once, and SetAndStart can be called again to load and play another file from the
 * beginning. Talk lines advance on click. Any event line, whatever its number, ends the cutscene
 * and continues the field event chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_part2_6 : MonoBehaviour 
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
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public List<string> eventList = new List<string>();

	public string talkingListFile;
	private bool skipTalkChecking = false;

	void Start () 
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		SetAndStart();
	}

	public void SetAndStart()
	{
		// fileName combines the configured list name with the language suffix.
		fileName = talkingListFile+"_"+dataSet.language;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		#region LOAD_SCRIPT
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset) );
		var textLines = ((string)textAsset.ToString()).Split('\n');
		
		// Resets the list, the step and the action number so a repeated call starts cleanly.
		eventList.Clear();
		nowSpecialEventNum = 0;
		eventStep = 0;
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
		// The match key is fileName without its first 5 and last 3 characters.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8)))
		{
			skipTalkChecking = true;
			
			// Scans up to 100 talk lines for the next event line.
			for(int i=0; i<100; i++)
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
		// One line per mouse release, and never past the final line.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1)
		{
			eventStep++;
			ShowEvent();
		}
	}

	void ReleaseTouchLock()
	{
		touchLock = false;
	}

	void DoEvent()
	{
		// Ignores nowSpecialEventNum: every event line clears the event flags and hands off to
		// FieldEvent.
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().DoNextEvent();
	}
}
