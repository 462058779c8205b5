/*
 * Plays a per-language cutscene in which a bird carries the player up and away and the scene
 * changes. It uses the same talk and event-line flow as the other event scripts. Action 0 is a
 * chain of moves, each started by DoEvent. When a move finishes, Update calls DoEvent again to run
 * the next subStep. The destination scene is chosen by switchList[180].
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_part2_5 : MonoBehaviour 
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
	private List<GameObject> objList = new List<GameObject>();
	private GameObject targetObj;
	private float pastDistance;
	private bool skipTalkChecking = false;

	void Start () 
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_part2_5_"+dataSet.language;

		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		#region LOAD_SCRIPT

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset) );
		var textLines = ((string)textAsset.ToString()).Split('\n');
		
		for (var i = 0; i < textLines.Length; i++)
		{
			// Only non-blank lines count, so eventStep maps directly to script entries.
			if(textLines[i].Trim().Length > 0)
			{
				eventList.Add(textLines[i]);
			}
		}
		#endregion

		// Fills objList[0] with the bird before any action reads it.
		SetEnvironment();
		ShowEvent();
	}

	void CheckSkipTalk_component()
	{
		// Keys on fileName with 5 characters removed from the front and 3 from the back. For
		// example, "event_part2_5_en" becomes "_part2_5".
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8)))
		{
			skipTalkChecking = true;
			
			// Advances past up to 50 talk lines to reach and run the next event line.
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
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1)
		{
			eventStep++;
			ShowEvent();
		}
		
		if(moving)
		{
			float distance = Vector3.Distance(targetObj.transform.position , destination);
			// Moving ends within 0.05 units or once the distance grows after an overshoot, and
			// then calls DoEvent.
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
	}

	void ReleaseTouchLock()
	{
		touchLock = false;
	}

	void MoveToPoint(GameObject tObj , Vector3 pos , float sp)
	{
		targetObj = tObj;
		// The agent is disabled only if the object has one, since the bird path passes the player,
		// which does.
		if(targetObj.GetComponent<NavMeshAgent>()){targetObj.GetComponent<NavMeshAgent>().enabled = false;}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination-targetObj.transform.position).normalized;
		// Seeds the overshoot check so the first frame always moves.
		pastDistance = Vector3.Distance(targetObj.transform.position , destination);
	}

	void SetEnvironment()
	{
		objList.Add(GameObject.Find("bird").gameObject);
	}

	void DoEvent()
	{
		switch(nowSpecialEventNum)
		{
		case 0:
			switch(subStep)
			{
			case 0:
				dataSet.switchList[208] = true;
				playerObj.transform.rotation = Quaternion.Euler(0f , 180f , 0f);
				// The bird is placed at the player's headPoint as the first stage begins.
				objList[0].transform.position = playerObj.transform.Find("headPoint").transform.position;
				objList[0].GetComponent<Animation>().Play("transport");
				GameObject.Find("smog").GetComponent<ParticleSystem>().enableEmission = false;
				dataSet.nowAnimal = string.Empty;
				playerObj.GetComponent<Player_play>().SetOffAnimal();
				playerObj.GetComponent<Animator>().CrossFade("ridingBird_2" , 0.1f);
				// The riding animation is slowed to 35% speed.
				playerObj.GetComponent<Animator>().speed = 0.35f;
				playerObj.transform.rotation = Quaternion.Euler(0f , 180f , 0f);
				// Rises 0.1 units. Arrival runs subStep 1.
				MoveToPoint(playerObj , playerObj.transform.position + new Vector3(0f , 0.1f , 0f) , 1f);

				subStep = 1;
				break;
			case 1:
				GameObject emotion = Instantiate(Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject , objList[0].transform.position + new Vector3(-0.1f,0.2f,0), Quaternion.identity) as GameObject;
				emotion.transform.SetParent(objList[0].transform);
				emotion.name = "emotion_2";

				// Each stage moves the player relative to where it is now: up 1, then back 1 along
				// -z.
				MoveToPoint(playerObj , playerObj.transform.position + new Vector3(0f,1f,0f) , 0.7f);
				subStep = 2;
				break;
			case 2:
				playCenter.ShowMiniTalkBox(objList[0] , dataSet.fieldEventTalk_txt[43]);
				MoveToPoint(playerObj , playerObj.transform.position + new Vector3(0f,0f,-1f) , 0.7f);
				subStep = 3;
				break;
			case 3:
				dataSet.warpAngle = 180f;
				dataSet.warpPoint = "iniPos";
				// switchList[180] chooses between the two island scenes. The warp point and angle
				// are set first so the new scene can read them.
				if(!dataSet.switchList[180])
				{
					playCenter.MoveToScene("Field_island_1");
				}
				else
				{
					playCenter.MoveToScene("Field_islandNew_1");
				}

				subStep = 4;
				// Calls straight into subStep 4 so movement continues while the scene loads.
				DoEvent();
				break;
			case 4:
				// subStep stays 4, so each arrival starts another 3-unit move along -z for as long
				// as this object exists.
				MoveToPoint(playerObj , playerObj.transform.position + new Vector3(0f,0f,-3f) , 0.7f);
				break;
			}
			break;
		}
	}
}
