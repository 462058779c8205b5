/*
 * Guards an area with switch flags from DataSet.switchList. Each targetSwitchNum entry is a
 * comma-separated list of switch indexes. When a player enters and some entry has all its switches
 * on, this component is disabled and a FieldEvent runs with the matching eventNumAfterSwitchOn
 * number. Otherwise the area may turn on its switchOnByTouch switches, stop the player and show a
 * talk line. After talkTime it either runs the player back to backPoint, where Update ends the
 * event on arrival, or ends the event in place. The object destroys itself once every
 * destroySwitch switch is on, or when lightingChecking is set and the current animal is
 * "warrior_9".
 */
using UnityEngine;

public class SwitchBlockArea : MonoBehaviour {
	PlayCenter playCenter;
	GameObject playerObj;
	Player_play player;
	DataSet dataSet;
	public GameObject backPoint;
	public string[] targetSwitchNum;
	public int[] switchOnByTouch;
	public int talkNum;
	public float talkTime;
	public string emotion;
	public int[] eventNumAfterSwitchOn;
	bool goOut;
	bool closePoint;
	public bool lightingChecking;
	bool startOK;
	public float talkTiming;
	public int[] destroySwitch = new int[0];
	bool destroyOk=true;
	public int activeSwitch;
	// Use this for initialization
	void Start () {

		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find ("player").gameObject;
		player = playerObj.GetComponent<Player_play> ();
		// check stays true only if every listed switch is on. The Length test keeps an empty list
		// from counting as satisfied.
		bool check = true;
		for(int a=0;a<destroySwitch.Length;a++){
			if(!dataSet.switchList[destroySwitch[a]]){
				check = false;
			}
		}
		if(check && destroySwitch.Length > 0 ){
			Destroy(gameObject);
		}
		if (lightingChecking && dataSet.nowAnimal == "warrior_9") {
			Destroy(gameObject);
		}
		// Entries during the first 0.1 s after start are ignored.
		Invoke ("StartOK", 0.1f);
	}
	void StartOK(){
		startOK = true;
	}
	
	// Update is called once per frame
	void Update () {

		if(goOut){
			if(Vector3.Distance(playerObj.transform.position,backPoint.transform.position) <0.2f){
				goOut = false;
				playCenter.EventEnd();
				player.eventing = false;
				playCenter.CloseTalkWindow();
				player.Animate("idle",0.1f);
				player.agent.destination = playerObj.transform.position;
			}
		}
		// Areas with a nonzero talkTime are never removed here, however the destroySwitch switches
		// stand.
		if (destroySwitch.Length > 0 && talkTime==0) {
			destroyOk=true;
			for (int a=0; a<destroySwitch.Length; a++) {
					if (!dataSet.switchList [destroySwitch [a]]) {
							destroyOk = false;
					}
			}
			if (destroyOk) {
					Destroy (this.gameObject);
			}
		}
	}
	void GoOutToGrass(){
		player.Animate("run",0.1f);
		player.agent.destination = backPoint.transform.position;
		player.agent.speed = player.runSpeed;
		// Update starts checking for arrival at backPoint only 0.5 s after the run begins.
		Invoke ("CheckGoOut",0.5f);
	}
	void EndEvent(){
		goOut = false;
		playCenter.EventEnd();
		player.eventing = false;
		player.agent.speed = player.runSpeed;
		playCenter.CloseTalkWindow ();
		// Entry turns these switches on, so if any of them is still on, the area removes itself
		// after its talk.
		if(switchOnByTouch.Length>0){
			for(int a=0;a<switchOnByTouch.Length;a++){
				if(dataSet.switchList[switchOnByTouch[a]]){
					Destroy(gameObject);
					break;
				}
			}
		}

	}
	void CheckGoOut(){
		goOut = true;
	}
	void OnTriggerEnter(Collider hit){
		// A nonzero activeSwitch reopens or closes the area on each entry, based on that single
		// switch, and this replaces the value set by the startup delay.
		if (activeSwitch != 0) {
			if (!dataSet.switchList[activeSwitch]) {
				startOK = false;
			} else {
				startOK =true;
			}
		}
		if (lightingChecking && dataSet.nowAnimal == "warrior_9") {
			Destroy(gameObject);
		} else if (startOK) {
				if (hit.gameObject.collider.name == "player" && !goOut && !closePoint && !playCenter.eventing) {
		
			bool allSwitchOk = true;
			int findFitNum = -1;
			// The last fully-on entry wins, and an empty entry counts as on. For {"3,5","7"} with
			// switches 3 and 5 on and 7 off, findFitNum ends at 0.
			for (int a=0;a<targetSwitchNum.Length;a++) {
				allSwitchOk = true;
				if(targetSwitchNum[a].Length>0){
				string[] numStrings = targetSwitchNum[a].Split(',');
				for(int b = 0; b < numStrings.Length;b++){
					if(!dataSet.switchList[int.Parse(numStrings[b])]){
						allSwitchOk = false;
					}
				}
				}
				if(allSwitchOk){
					findFitNum = a;
				}
			}
			// With no entries, the loop leaves allSwitchOk true, so it is forced false here and
			// the blocking branch runs.
			if(targetSwitchNum.Length==0){
				allSwitchOk=false;
			}
				// This branch runs only when no entry matched. If an earlier entry matched but the
				// last did not, the event branch runs instead.
				if(!allSwitchOk && findFitNum==-1){
			if(switchOnByTouch.Length>0){
				for(int a=0;a<switchOnByTouch.Length;a++){
					dataSet.switchList[switchOnByTouch[a]] = true;
				}
			}
					// With a backPoint, the player runs back after talkTime. Without one, the
					// player is stopped only if talkNum is nonzero, and the event simply ends
					// after talkTime.
					if(backPoint){
						player.agent.destination = playerObj.transform.position;
						player.Animate("idle",0.1f);
						playCenter.ShowEmotionPop(playerObj,1);
						Invoke("DoTalk",talkTiming);
						player.agent.speed = 0;
						playCenter.EventStart ();
						player.eventing = true;
					Invoke("GoOutToGrass",talkTime);
			} else {
						if(talkNum!=0){
							player.agent.destination = playerObj.transform.position;
							player.Animate("idle",0.1f);
							playCenter.ShowEmotionPop(playerObj,1);
							Invoke("DoTalk",talkTiming);
							playCenter.EventStart ();
							player.eventing = true;
							player.agent.speed = 0;
							Invoke("EndEvent",talkTime);
						}
					}
				} else {
					if(findFitNum != -1){
						if(eventNumAfterSwitchOn.Length>0){
						// closePoint blocks this trigger from starting the event a second time.
						GetComponent<SwitchBlockArea>().enabled=false;
						gameObject.AddComponent("FieldEvent");
						GetComponent<FieldEvent>().eventNum = eventNumAfterSwitchOn[findFitNum];
						playCenter.EventStart ();
						player.eventing = true;
						player.Animate("idle",0.2f);
						playCenter.movingCheck = false;
						GetComponent<FieldEvent>().eventStarting = true;
						GetComponent<FieldEvent>().touchLock = true;
						// FieldEvent.RunEvent(0) is called 0.1 s after the component is set up.
						Invoke("RunEvent",0.1f);
						closePoint = true;
						}
					}
			}
				}
		}
	}
	void DoTalk(){
		playCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[talkNum],emotion);
	}
	void RunEvent(){
		GetComponent<FieldEvent> ().RunEvent (0);
	}
}
