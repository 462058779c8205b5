/*
 * Runs a scripted scene from a text resource picked by the current language, one line at a time:
 * each line is either a talk line shown through PlayCenter or an "event" line that runs a numbered
 * action in DoEvent. Start loads the non-blank lines, sets up scene objects and shows the first
 * line. Update moves forward on a mouse release once the touch lock clears, and also drives camera
 * easing and shrinking. The eventStep field is shared by every method as the position in the
 * script.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Event_springEvent_0 : MonoBehaviour {
	
	/// <summary>
	/// Built in Start as "event_springEvent_0_" plus the language setting; it names the resource
	/// and is matched against FieldEvent entries.
	/// </summary>
	string fileName;
	DataSet dataSet;
	
	PlayCenter playCenter;
	GameObject playerObj;
	
	TextAsset textAsset;
	public List<string> eventList=new List<string>();
	/// <summary>
	/// Index into eventList of the line now shown; DoEvent may jump it to a fixed index instead of
	/// stepping.
	/// </summary>
	int eventStep=0;
	
	public List <string> magicPlanList=new List<string>();
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	/// <summary>
	/// Set by ShowEvent and cleared 0.5 s after a talk line, so one tap cannot skip a line the
	/// moment it appears; event lines leave it set, blocking taps until the next talk line.
	/// </summary>
	bool touchLock=false;
	
	bool talkOn=false;
	
	List<GameObject> objList=new List<GameObject>();
	
	public int nowSpecialEventNum;
	
	bool cameraMoving=false;
	Vector3 cameraDestination;
	GameObject mainCamera;
	GameObject targetObj;
	
	GameObject minimizingTarget;
	bool minimizing=false;
	float minimizingFloat;
	
	float iniMiniFloat;
	
	float pastDistance;
	
	/// <summary>
	/// While true, ShowEvent does nothing; if no "event" line is found within 50 steps it stays
	/// true.
	/// </summary>
	bool skipTalkChecking=false;
	
	void Start()
	{
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_springEvent_0_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		playerObj=GameObject.Find("player").gameObject;
		
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		textAsset=Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset)) as TextAsset;
		// Lines are split on '\n' only; lines holding only whitespace are dropped.
		string[] tmp=textAsset.ToString().Split('\n');
		
		foreach (string tmpWord in tmp)
		{
			if (tmpWord.Trim().Length>0)
			{
				eventList.Add(tmpWord);
			}
		}
		
		SetEnvironment();
		
		ShowEvent();
	}
	
	void CheckSkipTalk_component()
	{
		// Substring drops the first five and last three characters of fileName, and the rest must
		// appear in the FieldEvent's current entry; then talk lines are skipped up to the next
		// "event" line, checking at most 50 lines.
		if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8)))
		{
			skipTalkChecking=true;
			for (int i=0;i<50;i++)
			{
				string[] tmpStr=eventList[eventStep].Split(':');
				if (tmpStr[0]!="event")
				{
					eventStep++;
				}
				else
				{
					skipTalkChecking=false;
					ShowEvent();
					break;
				}
			}
		}
	}
	
	void ShowEvent()
	{
		if (!skipTalkChecking)
		{
			touchLock=true;
			// Only the first two ':' fields are read, so a colon inside the text cuts it short;
			// field 0 is passed as ShowTalkWindow's second argument.
			string[] tmpStr=eventList[eventStep].Split(':');
			if (tmpStr[0]!="event")
			{
				playCenter.skipOK=true;
				playCenter.ShowTalkWindow(tmpStr[1],tmpStr[0]);
				talkOn=true;
				Invoke("ReleaseTouchLock",0.5f);
			}
			else
			{
				if (talkOn){
					playCenter.CloseTalkWindow();
				}
				
				// Throws if the second field is not an integer.
				nowSpecialEventNum=int.Parse(tmpStr[1]);
				
				DoEvent();
			}
		}
	}
	
	void Update()
	{
		// The last line is never passed by tapping; only DoEvent can leave it.
		if (!touchLock && Input.GetMouseButtonUp(0) && eventStep<eventList.Count - 1)
		{
			eventStep++;
			ShowEvent();
		}
		if (cameraMoving)
		{
			// Moves a fixed share of the remaining gap each frame (4 × deltaTime, about 6.7 % at
			// 60 fps), then snaps once within 0.01 and calls DoEvent to continue the current
			// action.
			mainCamera.transform.position+=(cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
			if (Vector3.Distance(mainCamera.transform.position,cameraDestination)<0.01f){
				mainCamera.transform.position=cameraDestination;
				cameraMoving=false;
				DoEvent();
			}
		}
		if (minimizing)
		{
			if (minimizingTarget.transform.localScale.x>iniMiniFloat*minimizingFloat)
			{
				// Shrinks by 2 % per frame, so a percent of 0.5 takes 35 frames (0.98^35 ≈ 0.49).
				minimizingTarget.transform.localScale=minimizingTarget.transform.localScale*0.98f;
			}else{
				minimizing=false;
			}
		}
	}
	void ReleaseTouchLock()
	{
		touchLock=false;
	}
	
	void SetEnvironment()
	{
		objList.Add(GameObject.Find("warrior_9").gameObject);
		
		mainCamera=GameObject.Find("mainCamera").gameObject;
	}
	
	void DoEvent()
	{
		switch (nowSpecialEventNum)
		{
			// The branch follows the current animal: next line, or a jump to line index 16.
			case 0:
				if (dataSet.nowAnimal=="warrior_3")
				{
					eventStep++;
					ShowEvent();
				}
				else
				{
					eventStep=16;
					ShowEvent();
				}
				break;
			case 1:
				// Both cases hand control back to FieldEvent and turn this component off; they
				// differ only in order.
				GetComponent<Event_springEvent_0>().enabled=false;
				GetComponent<FieldEvent>().DoNextEvent();
			break;
			case 2:
					GetComponent<FieldEvent>().DoNextEvent();
					GetComponent<Event_springEvent_0>().enabled=false;
			break;
		}
	}
	
	void CameraToPlayer()
	{
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		cameraDestination=playerObj.transform.position+playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target)
	{
		playerObj.GetComponent<Player_play>().cameraDontMove=true;
		cameraMoving=true;
		Vector3 tmpV=target.transform.position-playerObj.transform.position;
		// Only the horizontal offset from player to target is added, so the camera keeps its
		// height and its current offset from the player.
		cameraDestination=mainCamera.transform.position+new Vector3(tmpV.x,0,tmpV.z);
	}
	
	void Minimize(GameObject target,float percent)
	{
		iniMiniFloat=target.transform.localScale.x;
		minimizingTarget=target;
		minimizingFloat=percent;
		minimizing=true;
	}
}
