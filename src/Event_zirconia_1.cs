/*
 * Plays the zirconia scene from a per-language text resource, showing talk lines until an
 * "event:N" line selects a step sequence in DoEvent. Each camera pan calls DoEvent again on
 * arrival, and pans also zoom the orthographic camera. Sequence 2 spawns warrior_46 through the
 * current event point, and sequence 3 hands control to FieldEvent.DoNextEvent.
 */
using UnityEngine;

public class Event_zirconia_1 : MonoBehaviour {
	
	private string fileName;
	private DataSet dataSet;	
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow ;
	private bool touchLock;
	private bool talkOn;
	public System.Collections.Generic.List <string> eventList = new System.Collections.Generic.List <string> ();
	/// <summary>
	/// Index 0 is the bird from SetEnvironment; index 1 is warrior_46, added only in sequence 2, so
	/// sequence 3 needs sequence 2 to have run first.
	/// </summary>
	private System.Collections.Generic.List <GameObject> objList = new System.Collections.Generic.List <GameObject> ();
	public int nowSpecialEventNum;
	private int subStep;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;
	private bool outCamera;
	private GameObject cameraTarget;
	
	private Player_play player;
	private bool skipTalkChecking;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_zirconia_1_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination= playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+ fileName,typeof(TextAsset));		
		string[] eventStrings = textAsset.ToString().Split('\n');
		for(int i = 0;i<eventStrings.Length;i++){
			if(eventStrings[i].Trim().Length>0){
				eventList.Add(eventStrings[i]);
			}
		}
		SetEnvironment();
		//EventStart
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){//跳过剧情
		// Tests whether the FieldEvent entry contains fileName without its first five and last
		// three characters, for example "_zirconia_1" with a two-letter language code, then skips
		// at most 50 talk lines to the next event line.
		if(!touchLock && GetComponent<FieldEvent> () && GetComponent<FieldEvent> ().myEvent[GetComponent<FieldEvent> ().step].Contains(fileName.Substring(5,fileName.Length-8))){
			skipTalkChecking = true;
			for(int i =0 ;i<50;i++){
				string[] parse = eventList[eventStep].Split(':');
				if(parse[0]!="event"){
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
		if(!skipTalkChecking){
			touchLock = true;
			// Lines are "speaker:text" or "event:N", and a line without a colon fails here.
			string[] parse = eventList[eventStep].Split(':');
			if (parse[0]!="event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(parse[1],parse[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock",0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(parse[1]);
				DoEvent();
			}
		}	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!touchLock&&Input.GetMouseButtonUp(0)&&eventStep < eventList.Count-1){
			eventStep ++ ;
			ShowEvent();			
		}
		if(cameraMoving){//カメラ移動
			// Zoom changes by 0.05 per frame, not per second: toward the player it shrinks until
			// just under 1 (1.5 takes about ten frames), and away from the player it grows toward
			// 2 only once outCamera is set; zooming stops when the pan ends.
			if(cameraTarget == playerObj){
				if(mainCamera.GetComponent<Camera>().orthographicSize > 1f){
					mainCamera.GetComponent<Camera>().orthographicSize -= 0.05f;
				}
			}else{
				if(outCamera){
					if(mainCamera.GetComponent<Camera>().orthographicSize < 2f){
						mainCamera.GetComponent<Camera>().orthographicSize += 0.05f;
					}
				}
			}

			// Each frame closes 4*deltaTime of the remaining gap; within 0.01 it snaps into place
			// and resumes DoEvent.
			mainCamera.transform.position += ( cameraDestination - mainCamera.transform.position ) * Time.deltaTime * 4;
			//移動完了
			if(Vector3.Distance(mainCamera.transform.position , cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}//カメラ移動番
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){
		objList.Add(GameObject.Find("bird").gameObject);
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			switch(subStep){
			case 0:
				// The pan's arrival calls DoEvent for substep 1, which returns to the text.
				CameraToTarget(GameObject.Find("eventPoint_zirconia").gameObject);
				subStep++;
				break;
			case 1:
				player.Animate("idle" , 0.2f);
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			
		case 1:
			switch(subStep){
			case 0:
				CameraToPlayer();
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			
		case 2:
			switch(subStep){
			case 0:
				CameraToTarget(GameObject.Find("eventPoint_zirconia").gameObject);
				outCamera = true;
				subStep++;
				break;
			case 1:
				subStep++;
				// Reconfigures the current event point to spawn warrior_46 via SetWarrior, then
				// looks the new object up by the name warrior_46.
				playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = null;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_46";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_46";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
				objList.Add(GameObject.Find ("warrior_46"));
				objList[1].transform.LookAt(playerObj.transform.position);
				Invoke("DoEvent",0.2f);
				break;
			case 2:
				dataSet.PlaySound("explosion_2");
				subStep++;
				Invoke("DoEvent",1f);
				break;
			case 3:
				objList[1].GetComponent<Animation>().Play("idle");
				subStep = 0;
				eventStep ++;
				ShowEvent();
				break;
			}
			break;
			
		case 3:
			// Turns off the warrior's NavMeshAgent before control moves to the event point's next
			// event.
			objList[1].GetComponent<NavMeshAgent>().enabled = false;
			playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
			break;
		}
	}
	
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	void CameraToPlayer(){
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Shifts the camera by the horizontal offset between the previous target and the new one,
	/// keeping its height; the first call measures from the player.
	/// </summary>
	void CameraToTarget(GameObject target){
		if(cameraTarget == null)cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 targetDistance = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(targetDistance.x , 0 , targetDistance.z);
		cameraTarget = target;
	}
}
