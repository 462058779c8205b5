using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public class Event_justice_2 : MonoBehaviour {
	
	/// <summary>
	/// Resource name "event_justice_2_" plus the language; CheckSkipTalk_component also matches
	/// part of it against FieldEvent's current entry.
	/// </summary>
	private string fileName;
	
	private DataSet dataSet;
	
	private PlayCenter playCenter;
	
	private GameObject playerObj;
	
	public List<string> eventList = new List<string>();
	
	private TextAsset textAsset;
	
	private GameObject mainCamera;
	
	/// <summary>
	/// While true, Update eases mainCamera toward cameraDestination and calls DoEvent on arrival.
	/// </summary>
	private bool cameraMoving;
	private Vector3 cameraDestination;
	
	/// <summary>
	/// Index into eventList of the line being shown; advanced by clicks and by DoEvent stages, and
	/// overwritten by CountHim and SaveHim.
	/// </summary>
	private int eventStep;
	
	private List<GameObject> objList = new List<GameObject>();
	
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Blocks click advancing; every ShowEvent call sets it and only ReleaseTouchLock clears it, so
	/// clicks do nothing while an event line is running.
	/// </summary>
	private bool touchLock;
	
	private bool talkOn;
	
	public int nowSpecialEventNum;
	
	/// <summary>
	/// Stage within the current numbered event; each DoEvent call runs one stage and usually
	/// increments it.
	/// </summary>
	private int subStep;
	private bool moving;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	
	public string talkingListFile;
	private GameObject targetObj;
	/// <summary>
	/// Records the answer to event 0 so events 2 and 5 pick the matching info popup.
	/// </summary>
	private bool fameOK;
	
	/// <summary>
	/// Last measured distance to the destination; movement stops as soon as the distance grows,
	/// which catches an overshoot.
	/// </summary>
	private float pastDistance;
	
	private bool skipTalkChecking;
	

	void Start () {
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_justice_2_"+dataSet.language;
		
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		// Setting the agent's destination to its own position halts any walk in progress before
		// the scene starts.
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset) );
		
		// Lines holding only whitespace are dropped too, so eventStep counts nonblank lines only,
		// and the jumps to 13 and 25 use that numbering.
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
		// Substring(5, Length-8) drops the first five and last three characters, so with a
		// two-letter language code "event_justice_2_xx" gives "_justice_2". On a match, talk lines
		// are skipped up to the next event line, checking at most 50 lines.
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
		// Lines are split on ':'; a talk line passes its second and first fields to
		// ShowTalkWindow, and an event line parses its second field as the event number.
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
				// Clicks stop at the last line; any later progress must come from DoEvent.
				if(eventStep<eventList.Count-1)
				{
					eventStep++;
					ShowEvent();
				}
			}
		}
		
		if(cameraMoving)
		{
			// Each frame the camera covers 4 × deltaTime of the remaining gap, an ease-out of
			// about 6.7% per frame at 60 fps; within 0.01 it snaps to the target.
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
			// Moves at constant speed along the direction fixed in MoveToPoint; stops within 0.05
			// units or once the distance stops shrinking, then resumes DoEvent.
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
		
	}

	
	void ReleaseTouchLock()
	{
		touchLock = false;
	}
	
	void SetEnvironment()
	{
		objList.Add(GameObject.Find ("warrior_16").gameObject);
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}
	
	void MoveToPoint(GameObject tObj,Vector3 pos,float sp)
	{
		targetObj = tObj;
		// The agent is disabled so it does not drive the transform while Update moves the object
		// directly.
		if(targetObj.GetComponent<NavMeshAgent>())
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position,destination);
	}
	
	void CountHim()
	{
		dataSet.switchList[162] = true;
		dataSet.fame-=1;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 25;
		fameOK = false;
		ShowEvent();
	}
	
	void SaveHim()
	{
		dataSet.fame+=1;
		playCenter.CloseWindow();
		subStep = 0;
		eventStep = 13;
		fameOK = true;
		ShowEvent();
	}
	
	void DoEvent()
	{
		switch (nowSpecialEventNum)
		{
		case 0:
			// The panel is given this object and "CountHim"; the no button is then pointed at
			// SaveHim, and both labels get UI texts 113 and 114 after their SimpleUIText
			// components are disabled.
			playCenter.CreateQuestionPanel_vertical(gameObject,"CountHim",61);
			GameObject.Find ("button_yes/Text").GetComponent<Text>().text = dataSet.GetUIText(113);
			GameObject.Find ("button_yes/Text").GetComponent<SimpleUIText>().enabled = false;
			GameObject.Find ("button_no/Text").GetComponent<SimpleUIText>().enabled = false;
			GameObject.Find ("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
			GameObject.Find ("button_no").GetComponent<ButtonBasic>().functionName = "SaveHim";
			GameObject.Find ("button_no/Text").GetComponent<Text>().text = dataSet.GetUIText(114);
			subStep = 0;
			// This increment is replaced by the handler's jump once the player answers.
			eventStep++;
			break;
			
		// Events 1 and 3 are identical: pan to warrior_16, start the spell when the camera
		// arrives, then 3.5 s later play "die" and continue the script a second after.
		case 1:
			switch (subStep)
			{
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
				
			case 1:
				MagicMotion();
				subStep++;
				Invoke("DoEvent",3.5f);
				break;
				
			case 2:
				subStep = 0;
				eventStep++;
				objList[0].GetComponent<Animation>().Play("die");
				Invoke("ShowEvent",1.0f);
				break;
			}
			break;
			
		case 2:
			switch (subStep)
			{
			case 0:
				// The popup id depends on the answer to event 0; switches 47 and 51 are set on
				// either branch.
				if(fameOK == false)
				{
					playCenter.ShowInfoPopWindow_r(60,"#power","1");
				}
				else
				{
					playCenter.ShowInfoPopWindow_r(59,"#power","1");
				}
				dataSet.switchList[47] = true;
				dataSet.switchList[51] = true;
				subStep++;
				Invoke("DoEvent",2.0f);
				break;
				
			// Pans back to the player; stage 2 runs when the camera arrives and calls GoHome.
			case 1:
				CameraToPlayer();
				subStep++;
				break;
				
			case 2:
				playCenter.GoHome();
				break;
			}
			break;
			
		case 3:
			switch (subStep)
			{
			case 0:
				CameraToTarget(objList[0]);
				subStep++;
				break;
				
			case 1:
				MagicMotion();
				subStep++;
				Invoke("DoEvent",3.5f);
				break;
				
			case 2:
				subStep = 0;
				eventStep++;
				objList[0].GetComponent<Animation>().Play("die");
				Invoke("ShowEvent",1.0f);
				break;
			}
			break;
			
		// Returns the camera to the player and, on arrival, shows the next line instead of leaving
		// the scene.
		case 4:
			switch (subStep)
			{
			case 0:
				subStep++;
				CameraToPlayer();
				break;
				
			case 1:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
			
		// Event 2 without the camera pan: popup and switches, then GoHome after 2 s.
		case 5:
			switch (subStep)
			{
			case 0:
				
				if(fameOK == false)
				{
					playCenter.ShowInfoPopWindow_r(60,"#power","1");
				}
				else
				{
					playCenter.ShowInfoPopWindow_r(59,"#power","1");
				}
				
				dataSet.switchList[47] = true;
				dataSet.switchList[51] = true;
				
				Invoke("DoEvent",2.0f);
				subStep++;
				break;
				
			case 1:
				subStep = 0;
				playCenter.GoHome();
				break;
			}
			break;
		}
		
		
		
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
		// The target is the player's position plus Player_play.cameraPosR.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget(GameObject target)
	{
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 resultVec = target.transform.position - playerObj.transform.position;
		// Shifts the camera by the horizontal offset from player to target and keeps its height:
		// player (0,0,0), target (3,1,4), camera (0,10,-5) gives (3,10,-1).
		cameraDestination = mainCamera.transform.position + new Vector3(resultVec.x,0,resultVec.z);
	}
	
	void FireMagic()
	{
		// Runs one second after MagicMotion and sets the animator speed back from 2.5 to 1.
		playerObj.GetComponent<Animator>().speed = 1.0f;
		playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[177]);
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject,objList[0].transform.position,Quaternion.Euler( 270,0,0));
	}
	
	void MagicMotion()
	{
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1",0.2f);
		// The circle is spawned 0.1 above the warrior, rotated to lie flat, and its three child
		// planes get their textures.
		GameObject magicPlan = Instantiate(Resources.Load("Magic/magicPlan") as GameObject,objList[0].transform.position+new Vector3(0,0.1f,0),Quaternion.Euler( 270,0,0)) as GameObject;
		magicPlan.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicPlan.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicPlan.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		Invoke ("FireMagic",1.0f);
	}
	
}
