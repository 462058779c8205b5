/*
 * Handles the entrance to a golem cave. Start loads per-language lines, ShowEvent shows talk lines
 * or sends "event:N" lines to DoEvent, and taps in Update move through the talk. DoEvent can let
 * the talk continue, warp into the cave scene, or walk the player back out and return control to
 * FieldEvent. Event 2 sets switch 52. Once that switch is set, event 0 skips the talk and warps at
 * once. In event 1, only the animal "warrior_9" lets the talk continue.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_golem2Ent : MonoBehaviour {
	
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
	GameObject minimizingTarget;
	
	float pastDistance;
	
	
	/// <summary>
	/// While true, ShowEvent does nothing, so the skip scan can move eventStep.
	/// </summary>
	bool skipTalkChecking;
	
	void Start(){
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_golem2Ent_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		
		playerObj=GameObject.Find("player").gameObject;
		playCenter.movingCheck=false;
		// Stops the player's navigation by giving the agent its own position as destination.
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;

		textAsset=(TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset));
		
		
		// Blank lines are skipped, so eventStep counts only non-empty lines.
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
			// Matches the FieldEvent's current entry against fileName without its first five and
			// last three characters, then skips up to 50 talk lines.
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				
				skipTalkChecking=true;
				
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
		
		
		// Talk lines free taps after 0.5 s; event lines leave touchLock set.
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
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			
			ShowEvent();
		}
		
		
		if(moving){
			var distance =  Vector3.Distance(targetObj.transform.position, destination);
			
			// The move ends within 0.05 units or on overshoot, then DoEvent runs subStep 1 of
			// event 1.
			if(distance > 0.05f && pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving=false;
				DoEvent();
				
			}	
		}
	
		
	}
	
	
	void ReleaseTouchLock(){
		touchLock=false;	
	}
	
	
	
	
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
			// Before switch 52 is set, the talk goes on; after it is set, the player is frozen and
			// sent straight into the cave.
			if(!dataSet.switchList[52]){
				subStep=0;
				eventStep+=1;
				ShowEvent();
			}else{
				playCenter.StopUI();
				playerObj.GetComponent<NavMeshAgent>().speed=0;
				playerObj.GetComponent<Player_play>().Animate("idle",0.2f);
				dataSet.warpAngle=270;
				dataSet.warpPoint="out_1";
				playCenter.MoveToScene("Cave_golem_2");
			}
			
			break;
			
		case 1:
			// With "warrior_9" as the current animal the talk continues; any other animal walks
			// the player back out.
			if(dataSet.nowAnimal=="warrior_9"){
				
				subStep=0;
				eventStep+=1;
				ShowEvent();
				
			}else{
				switch(subStep){
				case 0:
					// The player faces out_2 and moves straight to it at 1 unit per second.
					Vector3 pos=GameObject.Find("out_2").transform.position;
					playerObj.transform.LookAt (pos);
					MoveToPoint(playerObj,pos,1);
					subStep+=1;
					break;
				case 1:
					
					subStep=0;
					((GameObject)playerObj).GetComponent<NavMeshAgent>().enabled=true;
					playCenter.eventing=false;
					playerObj.GetComponent<Player_play>().eventing=false;
					
					GetComponent<FieldEvent>().DoNextEvent();
					
					break;
				}
			}
			break;
			
		case 2:

			// Setting this switch makes later visits take the shortcut in event 0.
			dataSet.switchList[52]=true;
			
			
			playCenter.StopUI();
			playerObj.GetComponent<NavMeshAgent>().speed=0;
			playerObj.GetComponent<Player_play>().Animate("idle",0.2f);

			// Same warp as event 0: angle 270 at point out_1 in Cave_golem_2.
			dataSet.warpAngle=270;
			dataSet.warpPoint="out_1";
			playCenter.MoveToScene("Cave_golem_2");
			
			break;
			
		}
	}
	

	
}
