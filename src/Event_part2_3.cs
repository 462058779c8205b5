/*
 * Plays a scripted cutscene from a per-language text file in which warrior_3 joins the player and
 * becomes their animal. Start loads the non-blank lines into eventList. ShowEvent then either
 * shows a talk line or runs a numbered action in DoEvent. Clicks in Update step through the talk
 * lines. Multi-stage actions track their progress in subStep: each stage starts a move, a camera
 * pan or an Invoke, and when that finishes it calls DoEvent again. The final action hands control
 * back and calls FieldEvent.DoNextEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Event_part2_3 : MonoBehaviour 
{
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private int eventStep;
	private GameObject nowTalkWindow, talkWindow;
	/// <summary>
	/// touchLock blocks click advancing. It is set by every ShowEvent and cleared only 0.5 s after
	/// a talk line, so clicks do nothing while an action runs.
	/// </summary>
	private bool touchLock, talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Stage within the current multi-stage action. An action resets it to 0 before advancing
	/// eventStep.
	/// </summary>
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
	private List<GameObject> objList = new List<GameObject>();
	private GameObject mainCamera;
	private GameObject targetObj;

	/// <summary>
	/// State for the shrink animation that Update runs and Minimize starts.
	/// </summary>
	private GameObject minimizingTarget;
	private bool minimizing;
	private float minimizingFloat;
	private float iniMiniFloat;
	private float pastDistance;
	/// <summary>
	/// While true, ShowEvent does nothing. This lets the skip loop move eventStep without showing
	/// each line.
	/// </summary>
	private bool skipTalkChecking = false;

	void Start () 
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_part2_3_"+dataSet.language;

		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		#region LOAD_SCRIPT

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset) );
		// Lines are stored untrimmed. Only lines that are entirely whitespace are dropped.
		var textLines = ((string)textAsset.ToString()).Split('\n');
		
		for (var i = 0; i < textLines.Length; i++)
		{
			if(textLines[i].Trim().Length > 0)
			{
				eventList.Add(textLines[i]);
			}
		}
		#endregion

		// Must run before ShowEvent, because the first action reads objList[0] and mainCamera.
		SetEnvironment();
		ShowEvent();
	}

	void CheckSkipTalk_component()
	{
		// Substring drops the first 5 and the last 3 characters of fileName. For the two-character
		// language "en", "event_part2_3_en" becomes "_part2_3", which is matched against
		// FieldEvent's current event entry.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8)))
		{
			skipTalkChecking = true;

			// Skips up to 50 talk lines and runs the first event line it finds. If no event line
			// is found in that range, the flag stays set and later ShowEvent calls do nothing.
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
			touchLock = true;
			// A line is "speaker:text" style, split on ':'. Field 0 equal to "event" marks an
			// action, and field 1 is then its integer number.
			var splitEvent = eventList[eventStep].Split(':');
			
			if(splitEvent[0] != "event")
			{
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(splitEvent[1] , splitEvent[0]);
				// Replaces "^rDays" with 100 minus whole days elapsed. For example, worldTime 50
				// gives floor(50/24) = 2, so the text shows "98". Both text fields are patched.
				playCenter.nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = playCenter.nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text.Replace("^rDays" , (100-Mathf.Floor(dataSet.worldTime/24)).ToString());
				playCenter.nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text = playCenter.nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text.Replace("^rDays" , (100-Mathf.Floor(dataSet.worldTime/24)).ToString());
				talkOn = true;
				// Clicks are ignored for half a second so the click that opened this line does not
				// skip it.
				Invoke("ReleaseTouchLock" , 0.5f);
			}
			else
			{
				// talkOn is never cleared, so this closes the window on every later event line
				// too.
				if(talkOn){playCenter.CloseTalkWindow();}
				nowSpecialEventNum = int.Parse(splitEvent[1]);
				DoEvent();
			}
		}
	}
	
	void Update () 
	{
		// Stops at the last line: eventStep never passes eventList.Count-1 through clicks.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1)
		{
			eventStep++;
			ShowEvent();
		}

		if(moving)
		{
			float distance = Vector3.Distance(targetObj.transform.position , destination);
			// Moving stops when within 0.05 units or when the distance starts growing, meaning the
			// last frame overshot. Either way DoEvent is called to run the next stage.
			if(distance > 0.05f && pastDistance >= distance)
			{
				pastDistance = Vector3.Distance(targetObj.transform.position , destination);
				targetObj.transform.position += direction*Time.deltaTime*this.speed ;
			}
			else
			{
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}

		if(cameraMoving)
		{
			// Covers 4*deltaTime of the remaining gap each frame, which eases in. It snaps to the
			// target once closer than 0.01 and then resumes DoEvent.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4f;
			if(Vector3.Distance(mainCamera.transform.position , cameraDestination) < 0.01f)
			{
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}

		if(minimizing)
		{
			// Scale shrinks by 2% per frame until x is at most the starting x times the percent.
			// From 1.0 at 0.4 that takes 46 frames, since 0.98^46 ≈ 0.395.
			if(minimizingTarget.transform.localScale.x > iniMiniFloat*minimizingFloat)
			{
				minimizingTarget.transform.localScale = minimizingTarget.transform.localScale*0.98f;
			}
			else{minimizing = false;}
		}
	}

	void ReleaseTouchLock()
	{
		touchLock = false;
	}

	void MoveToPoint(GameObject tObj , Vector3 pos , float sp)
	{
		targetObj = tObj;
		// The agent is disabled so it does not also drive the transform while it is moved by hand.
		if(targetObj.GetComponent<NavMeshAgent>()){targetObj.GetComponent<NavMeshAgent>().enabled = false;}
		speed = sp;
		moving = true;
		destination = pos;
		// The direction is fixed at the start. The object travels in a straight line and is not
		// re-aimed each frame.
		direction = (destination-targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position , destination);
	}

	void SetEnvironment()
	{
		objList.Add(GameObject.Find("warrior_3").gameObject);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}

	/// <summary>
	/// Each case is keyed by the number from an "event:N" line. Stages end either by setting
	/// subStep and waiting for Update or Invoke to call back, or by advancing eventStep and calling
	/// ShowEvent.
	/// </summary>
	void DoEvent()
	{
		switch(nowSpecialEventNum)
		{
		case 0:
			switch(subStep)
			{
			case 0:
				playerObj.GetComponent<Animator>().CrossFade("idle_battle" , 0.2f);
				playCenter.ShowMiniTalkBox(objList[0] , dataSet.fieldEventTalk_txt[75]);
				playerObj.transform.LookAt(objList[0].transform.position);
				objList[0].GetComponent<Animation>().CrossFade("idle" , 0.5f);
				// The camera's arrival calls DoEvent with subStep 1, which then waits 2 s before
				// advancing.
				CameraToTarget(objList[0]);
				subStep = 1;
				break;
			case 1:
				Invoke("DoEvent" , 2f);
				subStep = 2;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 1:
			playCenter.ShowEmotionPop(objList[0] , 1);
			subStep = 0;
			eventStep++;
			ShowEvent();
			break;
		case 2:
			switch(subStep)
			{
			case 0:
				objList[0].GetComponent<Animation>().CrossFade("run" , 0.5f);
				objList[0].transform.LookAt(GameObject.Find("eventPoint_1").transform.position);
				// Arrival at eventPoint_1 calls back into subStep 1.
				MoveToPoint(objList[0] , GameObject.Find("eventPoint_1").transform.position , 1.5f);
				subStep = 1;
				break;
			case 1:
				objList[0].GetComponent<Animation>().CrossFade("idle" , 0.5f);
				objList[0].transform.LookAt(playerObj.transform.position);
				CameraToTarget(GameObject.Find("eventPoint_0").gameObject);
				dataSet.PlaySound("warp_1");
				// The spawned plan becomes objList[1]. objList[0] remains warrior_3.
				GameObject magicPlan = Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject , GameObject.Find("eventPoint_4").transform.position,Quaternion.identity) as GameObject;
				objList.Add(magicPlan);
				subStep = 2;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 3:
			switch(subStep)
			{
			case 0:
				playerObj.GetComponent<Animator>().CrossFade("walk" , 0.2f);
				MoveToPoint(playerObj , GameObject.Find("eventPoint_2").transform.position , 0.7f);
				subStep = 1;
				break;
			case 1:
				playerObj.GetComponent<Animator>().CrossFade("idle" , 0.2f);
				CameraToPlayer();
				subStep = 2;
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4:
			switch(subStep)
			{
			case 0:
				dataSet.PlaySound("warp_1");
				GameObject recoverEffect = Instantiate(Resources.Load("Effect/recoverEffect") as GameObject , playerObj.transform.position,Quaternion.identity) as GameObject;
				recoverEffect.name = "powerUpEffect";
				// After 3 s the effect stage finishes: +10 spell points, then advance.
				Invoke("DoEvent" , 3f);
				subStep = 1;
				break;
			case 1:
				playCenter.ShowInfoPopWindow_r(55 , "#power" , "10");
				dataSet.spellPoint += 10f;
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 5:
			playerObj.GetComponent<Animator>().CrossFade("idle_2" , 0.5f);
			playerObj.transform.LookAt(objList[0].transform.position);
			subStep = 0;
			eventStep++;
			ShowEvent();
			break;
		case 6:
			dataSet.PlaySound("warp_1");
			playerObj.GetComponent<Animator>().CrossFade("magic_1" , 0.5f);
			// eventStep is advanced now, but the next line is shown only after 4 s, giving the
			// shrink time to play.
			Minimize(objList[0] , 0.4f);
			subStep = 0;
			eventStep++;
			Invoke("ShowEvent" , 4f );
			break;
		case 7:
			switch(subStep)
			{
			case 0:
				// Returns control to the player and adds warrior_3 to the owned animals as the
				// current one. Two seconds later the field event chain continues.
				playerObj.GetComponent<NavMeshAgent>().enabled = true;
				playCenter.eventing = false;
				playerObj.GetComponent<Player_play>().eventing = false;
				dataSet.myAnimals.Add("warrior_3");
				dataSet.nowAnimal = "warrior_3";
				playerObj.GetComponent<Player_play>().SetNewAnimal("warrior_3");
				subStep++;
				Invoke("DoEvent" , 2f);
				break;
			case 1:
				GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}

	void CameraToPlayer()
	{
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// The destination is the player's position plus the player's camera offset, matching where
		// Player_play places the camera.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget(GameObject target)
	{
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 dir = target.transform.position - playerObj.transform.position;
		// Only the horizontal offset from player to target is applied, so the camera keeps its
		// height and angle.
		cameraDestination = mainCamera.transform.position + new Vector3(dir.x , 0f , dir.z);
	}

	void Minimize(GameObject target , float percent)
	{
		iniMiniFloat = target.transform.localScale.x;
		minimizingTarget = target;
		minimizingFloat = percent;
		minimizing = true;
	}
}
