/*
 * Plays a longer scripted scene in the same line-by-line way, with numbered actions that run over
 * several frames. Within an action, subStep counts progress: DoEvent starts a camera glide, a walk
 * or a timed Invoke and returns, and Update or Invoke calls DoEvent again once that finishes,
 * advancing subStep. Each action resets subStep to 0 before moving eventStep on, so the next
 * action starts at its first step. Only one move and one camera glide run at a time, since each
 * uses a single set of fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Event_springEvent_1 : MonoBehaviour {
	
	string fileName;
	DataSet dataSet;
	
	PlayCenter playCenter;
	GameObject playerObj;
	
	TextAsset textAsset;
	public List<string> eventList=new List<string>();
	int eventStep=0;
	
	public List <string> magicPlanList=new List<string>();
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock=false;
	
	bool talkOn=false;
	
	List<GameObject> objList=new List<GameObject>();
	
	public int nowSpecialEventNum;
	
	/// <summary>
	/// Step within the current numbered action; must be 0 whenever a new event line starts.
	/// </summary>
	int subStep=0;
	
	/// <summary>
	/// MoveToPoint sets targetObj, destination, direction, speed and pastDistance together, and
	/// Update reads them while this is true.
	/// </summary>
	bool moving=false;
    public Vector3 destination;
    Vector3 direction;
    float speed;
	
	bool cameraMoving=false;
	Vector3 cameraDestination;
	GameObject mainCamera;
	GameObject targetObj;
	
	GameObject minimizingTarget;
	bool minimizing=false;
	float minimizingFloat;
	
	float iniMiniFloat;
	
	float pastDistance;
	
	bool skipTalkChecking=false;
	
	void Start()
	{
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_springEvent_1_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		playerObj=GameObject.Find("player").gameObject;
		
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		textAsset=Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset)) as TextAsset;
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
		// Drops the first five and last three characters of fileName and requires the rest in the
		// FieldEvent's current entry, then skips at most 50 talk lines to the next "event" line.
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
			// Fields past the second are ignored; "event" in field 0 marks an action whose number
			// is field 1.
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
				
				nowSpecialEventNum=int.Parse(tmpStr[1]);
				
				DoEvent();
			}
		}
	}
	
	void Update()
	{
		if (!touchLock && Input.GetMouseButtonUp(0) && eventStep<eventList.Count - 1)
		{
			eventStep++;
			ShowEvent();
		}
		if (moving)
		{
			float distance=Vector3.Distance(targetObj.transform.position,destination);
			// Stops when within 0.05 or once the distance starts to grow, which catches overshoot
			// when a large step jumps past the point; pastDistance starts at the full distance, so
			// the first frame always moves.
			if (distance>0.05f && pastDistance>=distance)
			{
				pastDistance=Vector3.Distance(targetObj.transform.position,destination);
				// Direction is fixed when the move starts and is not recomputed.
				targetObj.transform.position+=direction*Time.deltaTime*speed;
			}
			else
			{
				speed=0;
				moving=false;
				// Arrival re-enters DoEvent so the action's next subStep runs.
				DoEvent();
			}
		}
		if (cameraMoving)
		{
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
	
	void MoveToPoint(GameObject tObj,Vector3 pos,float sp)
	{
		targetObj=tObj;
		if (targetObj.GetComponent<NavMeshAgent>()){
			// Disabled so the agent does not override the direct position changes made in Update;
			// action 6 turns the player's agent back on.
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}
		speed=sp;
		moving=true;
		destination=pos;
        direction=(destination-targetObj.transform.position).normalized;
		pastDistance=Vector3.Distance(targetObj.transform.position,destination);
	}
	
	void SetEnvironment()
	{
		objList.Add(GameObject.Find("warrior_9").gameObject);
		// warrior_3 is optional, so objList[0] is always warrior_9 and objList[1] may be absent.
		if (GameObject.Find("warrior_3")){
			objList.Add(GameObject.Find("warrior_3").gameObject);
		}
		mainCamera=GameObject.Find("mainCamera").gameObject;
	}
	
	void DoEvent()
	{
		switch (nowSpecialEventNum)
		{
		case 0:
			switch (subStep)
			{
			case 0:
				objList[0].GetComponent<Animation>().Play("idle");
				// Completion of this glide calls DoEvent, which lands in subStep 1.
				CameraToTarget(objList[0]);
				subStep++;
				break;
			case 1:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
			
		case 1:
			switch (subStep)
			{
			case 0:
				GameObject tmpObj=(GameObject)Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject,GameObject.Find("eventPoint_1").transform.position,Quaternion.identity) as GameObject;
				tmpObj.name="springEffect";
				dataSet.PlaySound("warp_1");
				// Chain: glide here, then warrior_9 walks, then the player walks, then idle, a
				// one-second wait, and the next line.
				CameraToTarget(GameObject.Find("eventPoint_5").gameObject);
				subStep++;
				break;
			case 1:
				MoveToPoint(objList[0],GameObject.Find("eventPoint_2").transform.position,1f);
				subStep++;
				break;
			case 2:
				// Replaces targetObj, so the warrior_9 move must have ended, which it has since
				// its arrival triggered this step.
				MoveToPoint(playerObj,GameObject.Find("eventPoint_3").transform.position,0.5f);
				playerObj.GetComponent<Player_play>().Animate("walk",0.2f);
				playerObj.transform.LookAt(GameObject.Find("eventPoint_1").transform.position);
				if (dataSet.nowAnimal=="warrior_3"){
					// The companion walks by its own NavMeshAgent, so only the player's arrival
					// advances the action.
					playerObj.GetComponent<Player_play>().animal.GetComponent<NavMeshAgent>().destination=GameObject.Find("eventPoint_4").transform.position;
				    playerObj.GetComponent<Player_play>().animal.GetComponent<Animation>().Play("run");
				}
				subStep++;
				break;
			case 3:
				playerObj.GetComponent<Player_play>().Animate("idle",0.2f);
				if (dataSet.nowAnimal=="warrior_3"){
					playerObj.GetComponent<Player_play>().animal.GetComponent<Animation>().Play("idle");
				}
				subStep++;
				// Called directly, so step 4 runs in the same frame and schedules the one-second
				// pause.
				DoEvent();
				break;
			case 4:
				subStep++;
				Invoke("DoEvent",1f);
				break;
			case 5:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
			
		case 2:
			switch (subStep)
			{
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
			case 1:
				subStep=0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
			
		case 3:
			switch (subStep)
			{
			case 0:
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				if (dataSet.nowAnimal=="warrior_3")
				{
					subStep=0;
					eventStep++;
					ShowEvent();
				}
				else
				{
					subStep=0;
					// Without warrior_3 the script jumps to line index 27.
					eventStep=27;
					ShowEvent();
					break;
				}
				break;
			}
			break;
			
		case 4:
			subStep=0;
			// Jumps to line index 37 with no camera or wait step.
			eventStep=37;
			ShowEvent();
			break;
		
		case 5:
			switch (subStep)
			{
			case 0:
				GameObject tmpObj2=(GameObject)Instantiate(Resources.Load("Effect/recoverEffect") as GameObject,playerObj.transform.position,Quaternion.identity) as GameObject;
				tmpObj2.name="powerUpEffect";
				dataSet.PlaySound("warp_1");
				subStep++;
				Invoke("DoEvent",2f);
				break;
			case 1:
				// Defence rises by 5 after the two-second effect wait; the popup then shows "5".
				dataSet.def+=5;
				playerObj.GetComponent<Player_play>().cameraDontMove=false;
				playCenter.ShowInfoPopWindow_r(47,"#power","5");
				subStep=0;
				eventStep++;
				// Delayed so the popup stays up two seconds before the next line.
				Invoke("ShowEvent",2f);
				break;
			}
			break;
			
		case 6:
			
			switch (subStep)
			{
			case 0:
				dataSet.myAnimals.Add("warrior_9");
				dataSet.nowAnimal="warrior_9";
				// The new animal becomes current; the rest waits two seconds via Invoke.
				playerObj.GetComponent<Player_play>().SetNewAnimal("warrior_9");
				subStep++;
				Invoke("DoEvent",2f);
				break;
			case 1:
				// Re-enables the agent disabled when the player was moved in action 1, and clears
				// both eventing flags before FieldEvent takes over.
				playerObj.GetComponent<NavMeshAgent>().enabled=true;
				playCenter.eventing=false;
				playerObj.GetComponent<Player_play>().eventing=false;
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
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
