/*
 * Plays a short scene in which two figures, spawned in SetEnvironment, run off, using the same
 * text-driven line runner as the other special events. Talk lines wait for a tap. event:0 waits
 * 1.5 s and moves to the next line. event:1 sends both figures to pPoint_2; two seconds later it
 * destroys them and hands over to the FieldEvent's next event.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_nightmare_2 : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;

	[HideInInspector] public List<string> eventList = new List<string>();
	GameObject mainCamera;
	/// <summary>
	/// SetEnvironment appends the two spawned figures here; script 1 reads indices 0 and 1.
	/// </summary>
	public List<GameObject> objList = new List<GameObject>();

	bool cameraMoving;
	Vector3 cameraDestination;
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	int subStep;
	[HideInInspector] public int nowSpecialEventNum;

	GameObject agentMoveTarget;
	bool agentMoving;
	[HideInInspector] public string talkingListFile;


	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_nightmare_2_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset));
		string str = textAsset.ToString();
		string[] tempStr = str.Split('\n');
		
		for(int i=0; i<tempStr.Length; i++){
			if(tempStr[i].Trim().Length>0) eventList.Add(tempStr[i]);
		}

		SetEnvironment();

		ShowEvent();
	}

	bool skipTalkChecking;
	void CheckSkipTalk_component(){
		if(touchLock) return;
		if(!GetComponent<FieldEvent>()) return;
		// Skips talk lines up to the next event line when FieldEvent's current step contains
		// fileName without its first five and last three characters.
		if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking=true;
			
			for(int i=0; i<50; i++){
				string[] tempStr = eventList[eventStep].Split(':');
				if(tempStr[0]!="event"){
					eventStep++;
				
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
	}

	void ShowEvent(){
		if(skipTalkChecking) return;

		touchLock = true;
		string[] tempStr = eventList[eventStep].Split(':');

		if(tempStr[0]!="event"){
			playCenter.skipOK = true;
			playCenter.ShowTalkWindow(tempStr[1], tempStr[0]);
			talkOn = true;
			Invoke("ReleaseTouchLock", 0.5f);
		
		}else{
			//but 버튼이 붙어있는 이벤트 진행중엔 다른 코드 다음 부분 진행이 안되는 문제가 있어서 이렇게 해뒀음	
			if(talkOn){ 
				playCenter.CloseTalkWindow();
			}

			nowSpecialEventNum = int.Parse(tempStr[1]);
			DoEvent();
		}	
	}
	
	void Update () {

		// A tap advances one line once touchLock is released, never past the last line.
		if(!touchLock && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}
		
		// Once AgentMove has armed it, this is checked each frame, and DoEvent is called on
		// arrival.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0){
			DoEvent();
			agentMoving=false;
		}
	}

	void ReleaseTouchLock(){
		touchLock = false;
	}

	void SetEnvironment(){

		// Both figures come from the same person_1 prefab, placed at pPoint_0 and pPoint_1 and
		// turned to face the player.
		GameObject slime1 = (GameObject)Instantiate(Resources.Load("Play/Etc/person_1") as GameObject, GameObject.Find("pPoint_0").transform.position, Quaternion.Euler(0,0,0));
		GameObject pop1 = (GameObject)Instantiate(Resources.Load("Play/Etc/person_1") as GameObject, GameObject.Find("pPoint_1").transform.position, Quaternion.Euler(0,0,0));

		slime1.transform.LookAt(playerObj.transform.position);
		pop1.transform.LookAt(playerObj.transform.position);

		objList.Add(slime1);
		objList.Add(pop1);
	}

	void DoEvent(){

		switch(nowSpecialEventNum){

			case 0:
				// Script 0 only waits: the next line appears 1.5 s later.
				eventStep++;
				Invoke("ShowEvent", 1.5f);
			break;

			case 1:
				switch(subStep){
					case 0:
						for(int i=0; i<2; i++){
							// A small radius and very high acceleration let both reach their 1.6
							// speed almost at once on the way to the shared point.
							objList[i].GetComponent<NavMeshAgent>().speed = 1.6f;
							objList[i].GetComponent<NavMeshAgent>().radius = 0.01f;
							objList[i].GetComponent<NavMeshAgent>().destination = GameObject.Find("pPoint_2").transform.position;
							objList[i].GetComponent<NavMeshAgent>().acceleration = 3000;
							objList[i].GetComponent<Animator>().Play("run");
						}
						subStep++;
						Invoke("DoEvent", 2);
					break;

					case 1:
						// The figures are removed two seconds after they start running, whether or
						// not they reached pPoint_2. This script does not advance eventStep; the
						// FieldEvent takes over.
						Destroy(objList[0]);
						Destroy(objList[1]);

						
						GetComponent<FieldEvent>().DoNextEvent();
					break;

				}	
			break;
		}

	}

	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The 0.1 s delay keeps Update from reading remainingDistance in the frame the destination
		// is set.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}

	void AgentMovingSwitchOn(){
		agentMoving = true;
	}
}
