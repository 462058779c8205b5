/*
 * Plays a scripted bird flight between two points. Start loads a per-language script, and
 * ShowEvent walks it one line at a time. Each line is split on ':': a talk line goes to
 * PlayCenter's talk window and waits for a tap in Update, while an "event:N" line runs case N of
 * DoEvent. Case 1 of DoEvent is a chain of subSteps. Each MoveToPoint leg ends in Update, which
 * calls DoEvent again to start the next leg. The last subStep stores the warp angle and point in
 * DataSet and loads the next scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_flyPoint_1 : MonoBehaviour {

	string fileName;

	DataSet dataSet;
	PlayCenter playCenter;
	
	GameObject playerObj;
	
	TextAsset textAsset;
	public List<string> eventList = new List<string>();
	public List<string> magicPlanList = new List<string>();
	
	
	
	/// <summary>
	/// Holds the "bird" object at index 0; DoEvent reads it through objList[0].
	/// </summary>
	List<GameObject> objList = new List<GameObject>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	/// <summary>
	/// Position inside DoEvent case 1; each finished move raises it so the next DoEvent call takes
	/// the next leg.
	/// </summary>
	int subStep;
	
	bool moving;
	public Vector3 destination;
	Vector3 direction;
	float speed;


	GameObject targetObj;
	float pastDistance;

	string desPoint;

	float desAngle;

	/// <summary>
	/// While true, ShowEvent does nothing, so the scan in CheckSkipTalk_component can move
	/// eventStep without showing lines.
	/// </summary>
	bool skipTalkChecking;
	
	void Start(){
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName="event_flyPoint_1_"+dataSet.language;
		playCenter=GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		

		playerObj=GameObject.Find("player").gameObject;
		// Clearing movingCheck and setting the agent's destination to its current position stops
		// the player before the script runs.
		playCenter.movingCheck=false;
		playerObj.GetComponent<NavMeshAgent>().destination=playerObj.transform.position;
		
		
		
		textAsset=(TextAsset)Resources.Load("SpecialEvent/"+fileName,typeof(TextAsset));
		
		
		// Blank lines are dropped, so eventStep counts only the non-empty lines of the script.
		var lines = textAsset.ToString().Split('\n');
		for (var i=0;i<lines.Length;i++){
			if(lines[i].Trim().Length>0){
				eventList.Add(lines[i]);
			}
		}
		
		// Must run before ShowEvent, because DoEvent reads objList[0].
		SetEnvironment();
		
		ShowEvent();
	}



	void CheckSkipTalk_component(){
		if(!touchLock && GetComponent<FieldEvent>()){
			// Passes only when the FieldEvent's current entry contains fileName without its first
			// five and last three characters; with a two-letter language, "event_flyPoint_1_xx"
			// becomes "_flyPoint_1".
			if(GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5,fileName.Length-8))){
				
				skipTalkChecking=true;
				
				// Moves eventStep past talk lines to the next "event" line, checking at most 50
				// lines.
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
		
		
		// A talk line unlocks taps 0.5 s after it is shown; an event line leaves touchLock set, so
		// taps are ignored until a later talk line.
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
		// A tap advances one line but never past the last one.
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			
			ShowEvent();
		}
		
		
		if(moving){
			var distance =  Vector3.Distance(targetObj.transform.position, destination);
	
			// Stops once within 0.05 units, or when the distance stops shrinking, which catches an
			// overshoot; the object is not snapped onto destination. At speed 1 the 0.1-unit lift
			// takes about four frames at 60 fps.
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
	
	
	/// <summary>
	/// Starts a straight-line move at sp units per second along a direction fixed at this point.
	/// The agent is disabled so that the transform writes in Update move the object.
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
	
	
	void SetEnvironment(){
		objList.Add(GameObject.Find("bird").gameObject);
	}
	
	
	
	void DoEvent(){
		switch(nowSpecialEventNum) {
		
		case 0:
			subStep=0;

			// The name of this object picks the side: a name containing "toTop" flies to topPoint,
			// and any other name flies to underPoint. Both routes end facing 180 degrees.
			if(gameObject.name.Contains("toTop")){
				playerObj.transform.rotation = Quaternion.Euler(0,90,0);
				desAngle=180;
				desPoint="topPoint";
			}else{
				playerObj.transform.rotation = Quaternion.Euler(0,270,0);
				desAngle=180;
				desPoint="underPoint";
			}




			if(dataSet.switchList[185]){
				eventStep=8;
			}else{
				eventStep+=1;
				dataSet.switchList[185]=true;
			}
			
			ShowEvent();
			break;

		case 1:
			switch(subStep){
			case 0:
				playerObj.transform.rotation= Quaternion.Euler(0,desAngle,0);

				// The bird is placed at the player's headPoint before the first leg.
				objList[0].transform.position=playerObj.transform.Find("headPoint").transform.position;
				objList[0].GetComponent<Animation>().Play("transport");

				GameObject.Find("smog").GetComponent<ParticleSystem>().enableEmission=false;
				playerObj.GetComponent<Player_play>().SetOffAnimal();

				playerObj.GetComponent<Animator>().CrossFade("ridingBird_2",0.1f);
				playerObj.GetComponent<Animator>().speed=0.35f;

				playerObj.transform.rotation= Quaternion.Euler(0,desAngle,0);


				MoveToPoint (playerObj,playerObj.transform.position+new Vector3(0,0.1f,0),1);
				subStep+=1;
				break;
				
			case 1:
				playCenter.ShowMiniTalkBox(objList[0],dataSet.fieldEventTalk_txt[43]);

				GameObject emotion_2=(GameObject)Instantiate(Resources.Load("EmotionIcon/sprite_emotion_2") as GameObject, objList[0].transform.position + new Vector3(-0.1f,0.2f,0), Quaternion.identity);
				// Parenting the icon to the bird makes it travel with the bird.
				emotion_2.transform.SetParent(objList[0].transform);
				emotion_2.name="emotion_2";

				
				MoveToPoint (playerObj,GameObject.Find("midPoint").transform.position,1);
				subStep+=1;
				break;

			case 2:
				// The final leg is slower, at 0.7 units per second.
				MoveToPoint (playerObj,GameObject.Find(desPoint).transform.position,0.7f);
				subStep+=1;
				break;



			case 3:
				// Both counters are reset and the warp data is stored in DataSet before the scene
				// change.
				subStep=0;
				eventStep=0;


				dataSet.warpAngle=desAngle;
				dataSet.warpPoint=desPoint;
				playCenter.MoveToScene("Field_capitalRoad_1");

				
				break;

			}
			break;


		}
	}
	
}
