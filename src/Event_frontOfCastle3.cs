/*
 * Runs a short scripted walk in front of the castle. Start loads per-language lines, ShowEvent
 * shows talk lines or sends "event:N" lines to DoEvent, and taps in Update move through the talk.
 * Movement goes through the NavMeshAgent. AgentMove sets a destination, AgentMovingSwitchOn starts
 * the polling 0.1 s later, and Update calls DoEvent once remainingDistance reaches zero. When the
 * walk finishes, control returns to the FieldEvent on PlayCenter's current event point.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_frontOfCastle3 : MonoBehaviour {

	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	
	GameObject playerObj;
	
	TextAsset textAsset;
	public List<string> eventList = new List<string>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	int subStep;
	
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;
	
	public string talkingListFile;
	GameObject targetObj;
	GameObject agentMoveTarget;
	bool agentMoving;
	
	GameObject cameraTarget;
	
	float pastDistance;
	
	
	/// <summary>
	/// While true, ShowEvent does nothing, so the skip scan can move eventStep freely.
	/// </summary>
	bool skipTalkChecking;
	
	void Start(){
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_frontOfCastle3_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		
		playerObj=GameObject.Find("player").transform.gameObject;
		// Clearing movingCheck and pointing the agent at its own position stops the player before
		// scripted movement.
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		textAsset=(TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset));
		
		
		// Empty lines are removed, so eventStep counts only non-empty script lines.
		var lines = textAsset.ToString().Split('\n');
		for (var i=0;i<lines.Length;i++){
			if(lines[i].Trim().Length>0){
				eventList.Add(lines[i]);
			}
		}
		
		
		ShowEvent();
	}
	
	
	void CheckSkipTalk_component(){
		if(!touchLock && GetComponent<FieldEvent>()){
			// Checks that the FieldEvent's current entry contains this script's name, which is
			// fileName without its first five and last three characters.
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				
				skipTalkChecking=true;
				
				// Moves eventStep past talk lines to the next "event" line, looking at no more
				// than 50 lines.
				for(int i=0; i < 50; i++){
					var typeAndContents = eventList[eventStep].Split(':');
					
					if(typeAndContents[0] != "event"){
						eventStep++;
					}else{
						skipTalkChecking=false;
						
						ShowEvent();
						break;
					}
				}
			}
		}
	}
	
	
	
	void ShowEvent(){

		if(!skipTalkChecking){
		touchLock=true;
		var typeAndContents = eventList[eventStep].Split(':');
		
		
		// Talk lines release touchLock after 0.5 s; event lines keep it set, so taps are ignored
		// while DoEvent runs.
		if(typeAndContents[0] != "event"){
			playCenter.skipOK=true;
			playCenter.ShowTalkWindow(typeAndContents[1],typeAndContents[0]);
			talkOn=true;
			Invoke("ReleaseTouchLock",0.5f);
		}else{
			if(talkOn){
				playCenter.CloseTalkWindow();
			}
			
			
			nowSpecialEventNum=int.Parse(typeAndContents[1]);
			
			DoEvent();
		}
		}
	}
	
	void Update(){
		// Taps move forward one line, stopping at the last line.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			
			ShowEvent();
		}
		
		
		
		if(moving){
			var distance =  Vector3.Distance(targetObj.transform.position, destination);
			
			// The move ends within 0.05 units, or when the distance grows again after an
			// overshoot; DoEvent then takes the next subStep.
			if(distance > 0.05f && pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving=false;
				DoEvent();
				
			}	
		}
		
		if(agentMoving){
			// This check starts only after the 0.1 s delay; DoEvent runs before agentMoving is
			// cleared.
			if(agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance==0){
				DoEvent();
				agentMoving=false;
			}
		}
		
	}
	
	
	void ReleaseTouchLock(){
		touchLock=false;	
	}
	/// <summary>
	/// Straight-line move at sp units per second; the agent is disabled so Update's transform
	/// changes take effect.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp){
		
		targetObj=tObj;
		if(targetObj.GetComponent<NavMeshAgent>()){
			targetObj.GetComponent<NavMeshAgent>().enabled=false;
		}
		speed=sp;
		moving=true;
		destination=pos;
		direction= (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
		
	}
	
	
	
	
	void DoEvent(){
		switch(nowSpecialEventNum) {
		
		case 0:
			if(dataSet.switchList[80]){
				eventStep=9;
				
				ShowEvent();	
			}else{
				eventStep+=1;
				ShowEvent();
			}
			break;


		case 1:
			switch(subStep){
			
			case 0:
				playerObj.GetComponent<Player_play>().Animate("run",0.1f);
				// The run ends in Update when the agent reports zero remaining distance, and that
				// call to DoEvent takes subStep 1.
				AgentMove(playerObj,GameObject.Find("castleEnt_sub").transform.position);
				subStep+=1;
				break;
			case 1:
				playerObj.GetComponent<Player_play>().Animate("idle",0.1f);
				eventStep=0;
				subStep=0;
				// Both counters are reset before the current event point's FieldEvent takes over.
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;


		// Case 2 repeats case 1, so either number runs the player to castleEnt_sub and hands
		// control back.
		case 2:
			switch(subStep){
				
			case 0:
				playerObj.GetComponent<Player_play>().Animate("run",0.1f);
				AgentMove(playerObj,GameObject.Find("castleEnt_sub").transform.position);
				subStep+=1;
				break;
			case 1:
				playerObj.GetComponent<Player_play>().Animate("idle",0.1f);
				eventStep=0;
				subStep=0;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;


			
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player, then reloads this object's
	/// FieldEvent.
	/// </summary>
	void EndEvent(){
		playCenter.eventing=false;
		playerObj.GetComponent<Player_play>().eventing=false;
		
		GetComponent<FieldEvent>().Reload();
	}
	
	


	void AgentMove(GameObject target,Vector3 pos){
		agentMoveTarget=target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination=pos;

		// The delay lets the agent take up the new path before remainingDistance is polled, so an
		// old zero does not end the move at once.
		Invoke("AgentMovingSwitchOn",0.1f);
	}

	void AgentMovingSwitchOn(){
		agentMoving=true;
	}
}
