/*
 * Plays a second scripted scene with the same line-by-line machinery as Event_justice_2: nonblank
 * lines from a per-language file, talk lines advanced by click, and event:N lines handed to
 * DoEvent, which steps through subStep stages. Stages resume on Invoke timers, on a MoveToPoint
 * move finishing, on the camera arriving, or on a NavMeshAgent reaching its destination after
 * AgentMove. The scene fades the background sound, spawns warriors that move the player, the bird
 * and any ridden animal to fixed event points, surrounds the player, and ends by restoring HP and
 * MP and loading another scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public class Event_justice_3 : MonoBehaviour {
	
	private string fileName;
	
	private DataSet dataSet;
	
	private PlayCenter playCenter;
	
	private GameObject playerObj;
	
	public List<string> eventList = new List<string>();
	
	private TextAsset textAsset;
	
	private GameObject mainCamera;
	
	private bool cameraMoving;
	private Vector3 cameraDestination;
	
	private int eventStep;
	
	private List<GameObject> objList = new List<GameObject>();
	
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
	
	public string talkingListFile;
	private GameObject targetObj;
	private bool fameOK;
	
	/// <summary>
	/// Object whose NavMeshAgent Update polls while agentMoving is set.
	/// </summary>
	private GameObject agentMoveTarget;
	private bool agentMoving;
	/// <summary>
	/// While true, Update fades dataSet.audio each frame.
	/// </summary>
	private bool volumeDown;
	
	private float pastDistance;
	
	private bool skipTalkChecking;

	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_justice_3_"+dataSet.language;
		
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset) );
		
		string[] lineChk = textAsset.ToString().Split('\n');
		for(int i=0; i < lineChk.Length;  i++)
		{
			if(lineChk[i].Trim().Length > 0)
			{
				eventList.Add(lineChk[i]);
			}
		}
		
		SetEnvironment();
		
		ShowEvent();
	}
	
	
	void CheckSkipTalk_component()
	{
		// As in Event_justice_2, the substring here is "_justice_3" for a two-letter language
		// code.
		if(touchLock==false && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(  5,fileName.Length-8)))
		{
			skipTalkChecking = true;
			for(int i=0; i < 50; i++)
			{
				string[] strChk = eventList[eventStep].Split(':');
				if(strChk[0]!="event")
				{
					eventStep++;
				}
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
		if(skipTalkChecking==false)
		{
			touchLock = true;
			string[] strChk = eventList[eventStep].Split(':');
			if(strChk[0]!="event")
			{
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(strChk[1],strChk[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock",0.5f);
			}
			else
			{
				if(talkOn==true)
				{
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(strChk[1]);
				DoEvent();
			}
		}
	}
	
	
	void Update () {
		
		if(touchLock==false)
		{
			if(Input.GetMouseButtonUp(0))
			{
				if(eventStep<eventList.Count-1)
				{
					eventStep++;
					ShowEvent();
				}
			}
		}
		
		if(cameraMoving)
		{
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position)*Time.deltaTime*4.0f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination)<0.01f)
			{
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		
		if(moving)
		{
			float nowDis = Vector3.Distance(targetObj.transform.position,destination);
			// Ends within 0.05 units or on overshoot, then resumes DoEvent.
			if(nowDis>0.05f && pastDistance>=nowDis)
			{
				pastDistance = Vector3.Distance(targetObj.transform.position,destination);
				targetObj.transform.position += direction*Time.deltaTime*speed;
			}
			else
			{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}
		
		// The agent counts as arrived when remainingDistance reads exactly 0; DoEvent runs once
		// and the flag is cleared.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0)
		{
			DoEvent();
			agentMoving = false;
		}
		
		if(volumeDown)
		{
			// Volume is multiplied by 0.95 per frame, so from 1.0 it passes 0.1 after about 45
			// frames whatever the frame time; then the sound stops and the volume is reset to 1
			// for later sounds.
			if(dataSet.audio.volume>0.1f)
			{
				dataSet.audio.volume*=0.95f;
			}
			else
			{
				dataSet.StopSound();
				dataSet.audio.volume=1.0f;
				volumeDown = false;
			}
		}
	}

	void ReleaseTouchLock()
	{
		touchLock = false;
	}
	
	void SetEnvironment()
	{
		mainCamera = GameObject.Find ("mainCamera").gameObject;
		// objList[0] is the bird; event 1 appends the spawned warrior as objList[1] and, only if
		// the player has an animal, that animal as objList[2].
		objList.Add(GameObject.Find ("bird").gameObject);
	}
	
	void MoveToPoint(GameObject tObj,Vector3 pos,float sp)
	{
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>())
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position,destination);
	}

	
	void DoEvent()
	{
		switch (nowSpecialEventNum)
		{
		case 0:
			// Shows an emotion pop on the bird, turns it round and starts the fade before the next
			// line one second later.
			playCenter.ShowEmotionPop(objList[0],1);
			objList[0].transform.rotation = Quaternion.Euler(0,180,0);
			subStep = 0;
			eventStep++;
			volumeDown = true;
			Invoke("ShowEvent",1.0f);
			break;
			
		case 1:
			switch (subStep)
			{
			case 0:
				// Stops the faded sound and restores full volume before the battle music starts.
				dataSet.StopSound();
				dataSet.audio.volume=1;
				dataSet.PlayBGMSound("bg_battle_1");
				GameObject yusa = Instantiate(Resources.Load("Play/warrior/warrior_42") as GameObject,GameObject.Find ("eventPoint_justice_1").transform.position,Quaternion.Euler(0,0,0)) as GameObject;
				objList.Add(yusa);
				yusa.name = "warrior_10";
				// SetIniAnimation is disabled before its first LateUpdate, so it cannot replace
				// "attack" with its start clip.
				yusa.GetComponent<SetIniAnimation>().enabled = false;
				yusa.GetComponent<Animation>().Play("attack");
				// MoveToPoint tracks one object at a time, so this event's three moves are
				// chained: each arrival calls DoEvent for the next stage.
				MoveToPoint(objList[1],playerObj.transform.position,3.0f);
				subStep++;
				break;
				
			case 1:
				dataSet.PlaySound("punch_1");
				MoveToPoint(playerObj,GameObject.Find ("eventPoint_justice_3").transform.position,4.0f);
				objList[1].GetComponent<Animation>().Play("attack");
				// The bird is detached from its parent before stage 2 moves it on its own.
				objList[0].transform.SetParent(null);
				if(playerObj.GetComponent<Player_play>().animal!=null)
				{
					objList.Add(playerObj.GetComponent<Player_play>().animal);
					// An agent with radius 0.01 is added if the animal lacks one; SetOffAnimal
					// runs whether or not an animal was found.
					if(objList[2].GetComponent<NavMeshAgent>()==null)
					{
						objList[2].AddComponent("NavMeshAgent");
						objList[2].GetComponent<NavMeshAgent>().radius=0.01f;
					}
					objList[2].GetComponent<NavMeshAgent>().speed=3;
					objList[2].GetComponent<NavMeshAgent>().destination = GameObject.Find ("eventPoint_justice_4").transform.position;
					objList[2].GetComponent<Animation>().Play("lose");
				}
				playerObj.GetComponent<Player_play>().SetOffAnimal();
				playerObj.GetComponent<Animator>().Play("sitSleep");
				playerObj.transform.LookAt(objList[1].transform.position);
				
				subStep++;
				break;
				
			case 2:
				dataSet.PlaySound("punch_1");
				objList[0].GetComponent<Animation>().Play("lose");
				objList[0].transform.LookAt(objList[1].transform.position);
				MoveToPoint(objList[0],GameObject.Find ("eventPoint_justice_2").transform.position,4.0f);
				subStep++;
				break;
				
			case 3:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent",2.0f);
				objList[1].GetComponent<Animation>().CrossFade("standing",0.5f);
				break;
			}
			break;
			
		case 2:
			switch (subStep)
			{
			case 0:
				// Warriors wr_0 to wr_2 run at speeds 1.4, 1.5 and 1.6 to eventPoint_justice_6, 7
				// and 8; the names let stage 1 find them again.
				for(int i=0; i < 3; i++)
				{
					GameObject yusa = Instantiate(Resources.Load("Play/warrior/warrior_42") as GameObject,GameObject.Find ("eventPoint_justice_1").transform.position,Quaternion.Euler(0,0,0)) as GameObject;
					yusa.AddComponent("NavMeshAgent");
					yusa.GetComponent<NavMeshAgent>().radius=0.01f;
					yusa.GetComponent<NavMeshAgent>().speed=1.4f+i*0.1f;
					yusa.GetComponent<SetIniAnimation>().enabled = false;
					yusa.GetComponent<Animation>().Play("run");
					yusa.GetComponent<NavMeshAgent>().destination = GameObject.Find ("eventPoint_justice_"+(6+i)).transform.position;
					yusa.name = "wr_"+i;
				}
				objList[1].AddComponent("NavMeshAgent");
				objList[1].GetComponent<NavMeshAgent>().radius=0.01f;
				objList[1].GetComponent<NavMeshAgent>().speed=0.7f;
				objList[1].GetComponent<Animation>().Play("walk");
				// Only objList[1] is watched through AgentMove; its arrival triggers stage 1,
				// which halts the other three wherever they are.
				AgentMove(objList[1],GameObject.Find ("eventPoint_justice_5").transform.position);
				
				subStep++;
				break;
				
			case 1:
				for(int i=0; i < 3; i++)
				{
					GameObject yusa = GameObject.Find ("wr_"+i).gameObject;
					yusa.GetComponent<Animation>().CrossFade("standing",0.2f);
					yusa.transform.LookAt(playerObj.transform.position);
					// A zero speed and a destination at the current position stop each warrior in
					// place.
					yusa.GetComponent<NavMeshAgent>().destination = yusa.transform.position;
					yusa.GetComponent<NavMeshAgent>().speed = 0;
				}
				objList[1].transform.LookAt(playerObj.transform.position);
				objList[1].GetComponent<Animation>().Play("standing");
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent",1.0f);
				
				break;
			}
			break;
			
		case 3:
			switch (subStep)
			{
			case 0:
				playerObj.GetComponent<Animator>().Play("sitAndDown");

				subStep++;
				Invoke("DoEvent",2.0f);
				
				volumeDown = true;
				
				// Clears the animal state while the music fades during the 2 s before the scene
				// change.
				dataSet.nowAnimal = string.Empty;
				dataSet.birding = false;
				break;
			case 1:
				// Restores HP and MP and sets the warp point and angle used on arrival in
				// Castle_5_2.
				dataSet.nowHp = dataSet.maxHP;
				dataSet.nowMp = dataSet.maxMP;
				dataSet.warpAngle = 180;
				dataSet.warpPoint = "eventPoint_0";
				playCenter.MoveToScene("Castle_5_2");
				break;
			}
			break;
		}
		
		
		
	}
	
	void AgentMove(GameObject target,Vector3 pos)
	{
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The 0.1 s delay gives the agent time to compute a path, since remainingDistance can read
		// 0 before one exists.
		Invoke("AgentMovingSwitchOn",0.1f);
	}
	
	void AgentMovingSwitchOn()
	{
		agentMoving=true;
	}
	
	void EndEvent()
	{
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().DoNextEvent();
	}
	
	void CameraToPlayer()
	{
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target)
	{
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Shifts the camera by the horizontal offset from player to target, keeping its height.
		Vector3 resultVec = target.transform.position - playerObj.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(resultVec.x,0,resultVec.z);
	}
	
}
