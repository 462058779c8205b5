/*
 * Plays a final scene scripted by a per-language text resource, with the same line format and step
 * machinery as Event_kate_3. Talk lines wait for a tap, and "event:N" lines run DoEvent case N
 * with subStep as the stage. Stages advance through Invoke delays or when Update sees a NavMesh
 * agent arrive. Case 3 ends at the "Ending" scene unless switch 114 is set, and case 5 always
 * does, each after fading the music and opening a black panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Event_lastHill : MonoBehaviour {
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	public List<string> eventList = new List<string>();
	List<GameObject> objList = new List<GameObject>();
	TextAsset textAsset;

	bool cameraMoving;	//cameramoving....
	Vector3 cameraDestination;
	int eventStep = 0;
	GameObject nowTalkWindow;
	GameObject talkWindow;
	bool touchLock;
	bool talkOn;
	public int nowSpecialEventNum;
	int subStep = 0;
	
	//talking list file
	public string talkingListFile;
	GameObject targetObj;
	Vector3 iniPos;

	GameObject agentMoveTarget;
	Vector3 agentMoveDestination;
	bool agentMoving;
	GameObject cameraTarget;

	Player_play player;

	bool volumeDown;

	bool skipTalkChecking;
	
	void Start(){
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet>();
		fileName = "event_lastHill_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;

		playCenter.movingCheck = false;
		// Setting the agent's destination to its own position halts any walk in progress.
		playerObj.GetComponent<NavMeshAgent> ().destination = playerObj.transform.position;

		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] line = textAsset.ToString ().Split ('\n');
		for(int i = 0; i < line.Length; i ++){
			if(line[i].Trim().Length > 0){
				eventList.Add(line[i]);
			}
		}

		SetEnvironment ();
		ShowEvent ();
	}

	void CheckSkipTalk_component(){
		// Skips past up to 50 talk lines to the next "event" line, only when FieldEvent's current
		// entry contains the trimmed fileName.
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			for(int i = 0; i < 50; i++){
				string[] div = eventList[eventStep].Split(':');
				if(div[0] != "event"){
					eventStep ++;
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
			string[] div = eventList[eventStep].Split(':');
			if(div[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(div[1], div[0]);
				talkOn = true;
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(div[1]);
				DoEvent();
			}
		}
	}
	
	void Update () {
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep ++;
			ShowEvent();
		}

		if(volumeDown){
			if(dataSet.audio.volume > 0.05f){
				// Fades 1% per frame and does not call DoEvent by itself. The stage that set it
				// runs again by Invoke after 2 seconds and stops the music at whatever level; at
				// 60 frames per second that is about 0.3 of full volume.
				dataSet.audio.volume *= 0.99f;
			}else{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}

		// DoEvent runs, then the flag clears, so one arrival moves case 4 from stage 0 to stage 1
		// only once.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0.0f){
			DoEvent();
			agentMoving = false;
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void SetEnvironment(){
		// objList[0] is the scene object "bird"; case 4 adds the spawned warrior as objList[1].
		objList.Add (GameObject.Find ("bird").gameObject);

		player = playerObj.GetComponent<Player_play> ();
	}

	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0:
			// Resets the scene in one frame: removes effect and UI objects, sets daylight, starts
			// a white screen with mainColor 0, poses the player and "god_2", removes robe, hat and
			// stick, and moves the bird to pos_2.
			Destroy (GameObject.Find ("fx_magic_plane_control_05").gameObject);
			playCenter.SetDayLight();
			playCenter.WhiteScreenEffect(1.0f, 0.01f, 100.0f);
			GameObject.Find ("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
			playerObj.transform.rotation = Quaternion.Euler(0,180f,0);
			Destroy (GameObject.Find ("RightUpPanel").gameObject);
			player.Animate("sitSleep", 0.2f);
			GameObject.Find ("god_2").GetComponent<Animator>().Play("sit");
			Destroy (GameObject.Find ("robe").gameObject);
			Destroy (GameObject.Find ("hat").gameObject);
			Destroy (GameObject.Find ("stick").gameObject);

			GameObject.Find ("bird").transform.position = GameObject.Find ("pos_2").transform.position;
			GameObject.Find ("bird").GetComponent<Animation>().Play("idle_standing");

			eventStep++;
			ShowEvent ();
			break;
		case 1:
			switch(subStep){
			case 0:
				// Stage 0 only waits 3 seconds; stage 1 starts the title music at full volume,
				// closes the white screen and resets subStep.
				subStep ++;
				Invoke ("DoEvent", 3f);
				break;
			case 1:
				dataSet.PlayBGMSound("bg_title");
				dataSet.audio.volume = 1f;
				GameObject.Find ("whiteScreenEffect").SendMessage("SetClose");
				eventStep ++;
				subStep = 0;
				ShowEvent();
				break;
			}
			break;
		case 2:
			playCenter.ShowEmotionPop(GameObject.Find ("bird").gameObject, 1);
			GameObject.Find ("bird").transform.rotation = Quaternion.Euler(0,270f,0);
			eventStep ++;
			ShowEvent();
			break;
		case 3:
			// With switch 114 set the case is passed over. Otherwise it fades the music, stops it
			// after 2 seconds, clears the BGM name and opens the Ending panel 1 second later,
			// leaving subStep at 1.
			if(dataSet.switchList[114] == true){
				eventStep ++;
				ShowEvent();
			}else{
				switch(subStep){
				case 0:
					volumeDown = true;
					subStep ++;
					Invoke ("DoEvent", 2f);
					break;
				case 1:
					volumeDown = false;
					dataSet.StopSound();
					dataSet.nowBGMname = string.Empty;
					Invoke ("ToEndingScene", 1f);
					break;
				}
				break;
			}
			break;
		case 4:
			switch(subStep){
			case 0:
				objList[0].transform.rotation = Quaternion.Euler (0, 180, 0);
				// The warrior gets a slow, thin NavMeshAgent (speed 0.5, radius 0.01) and walks
				// from jsPoint_0 to jsPoint_1; its SetIniAnimation is disabled and the walk clip
				// played.
				GameObject ns = Instantiate(Resources.Load("Play/Warrior/warrior_10") as GameObject, GameObject.Find ("jsPoint_0").transform.position, Quaternion.Euler (0,180,0)) as GameObject;
				ns.AddComponent("NavMeshAgent");
				ns.GetComponent<NavMeshAgent>().speed = 0.5f;
				ns.GetComponent<NavMeshAgent>().radius = 0.01f;
				ns.name = "justice";
				objList.Add (ns);
				subStep ++;
				AgentMove(objList[1], GameObject.Find ("jsPoint_1").transform.position);
				Destroy (GameObject.Find ("justiceSword").gameObject);
				ns.GetComponent<SetIniAnimation>().enabled = false;
				ns.GetComponent<Animation>().Play ("walk");
				break;
			case 1:
				playCenter.ShowEmotionPop(playerObj, 1);
				objList[1].GetComponent<Animation>().CrossFade ("standing", 0.2f);
				objList[1].transform.rotation = Quaternion.Euler (0, 344, 0);
				playerObj.transform.rotation = Quaternion.Euler(0,140f,0);
				playerObj.GetComponent<Animator>().CrossFade("idle_2",0.2f);
				GameObject.Find ("god_2").transform.rotation = Quaternion.Euler(0,120f,0);
				GameObject.Find ("god_2").GetComponent<Animator>().Play ("idle");
				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 2:
				playerObj.GetComponent<Animator>().CrossFade("idle_3",0.2f);
				eventStep ++;
				subStep = 0;
				ShowEvent ();
				break;
			}
			break;
		case 5:
			// The same fade-and-end sequence as case 3's second branch, with no switch check.
			switch(subStep){
			case 0:
				volumeDown = true;
				subStep ++;
				Invoke ("DoEvent", 2f);
				break;
			case 1:
				volumeDown = false;
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				Invoke ("ToEndingScene", 1f);
				break;
			}
			break;
		}
	}

	void AgentMove(GameObject target, Vector3 pos){
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn(){
		agentMoving = true;
	}

	void ToEndingScene(){
		OpenBlackPanel ("Ending");
	}

	public void OpenBlackPanel(string sname){
		// Puts the panel under Canvas at this object's position, scales it by multiRatio times 2
		// and centres it. It also gives BlackScreenPanel the scene name and a 2-second load time;
		// multiRatio 0.5 leaves the prefab's scale unchanged.
		GameObject bp = Instantiate(Resources.Load("UIPanel/blackPanel") as GameObject, this.transform.position, Quaternion.identity) as GameObject;
		bp.transform.SetParent(GameObject.Find ("Canvas").transform);
		bp.transform.localScale = bp.transform.localScale*playCenter.multiRatio*2.0f;
		bp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		bp.GetComponent<BlackScreenPanel>().sceneName = sname;
		bp.GetComponent<BlackScreenPanel> ().loadTime =2f;
	}

	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player, then has FieldEvent reload.
	/// </summary>
	void EndEvent(){
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play> ().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
}
