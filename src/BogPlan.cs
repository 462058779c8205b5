/*
 * Handles a bog trigger. When the player walks in while not riding, it stops the player's agent,
 * hides the main UI, shows a surprised talk line and marks an event as running. Two seconds later
 * it sends the player running to the nearest of the bogPoints. Update then waits until the player
 * is within 0.1 units of that point, and only then restores the UI, ends the event and returns to
 * idle. goOut links the trigger to Update, and while it is set, new entries are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class BogPlan : MonoBehaviour {
	public List<GameObject> bogPoints = new List<GameObject>();
	PlayCenter playCenter;
	GameObject playerObj;
	Player_play player;
	bool goOut;
	Vector3 nowOutPoint;
	DataSet dataSet;

	void Start () {
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj =GameObject.Find ("player").gameObject;
		player = playerObj.GetComponent<Player_play> ();
		dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
	}
	void Update () {
		if (goOut) {
			if(Vector3.Distance(playerObj.transform.position,nowOutPoint) <0.1f){
				goOut = false;
				playCenter.ShowMainUI();
				playCenter.eventing = false;
				playCenter.CloseTalkWindow();
				player.Animate("idle",0.0f);
			}
		}
	}

	void OnTriggerEnter(Collider hit){
		if (hit.gameObject.collider.name == "player") {
			if(!goOut){
				if(!player.ridingMode){
					playCenter.HideMainUI();
					playCenter.movingCheck = false;
					player.agent.speed = 0;
					// Setting the destination to the current position, together with speed 0,
					// halts the agent where it stands.
					player.agent.destination = playerObj.transform.position;
					player.Animate("idle_battle",0.1f);
					playCenter.ShowEmotionPop(playerObj,1);
					playCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[40],"heroin_surprised");
					playCenter.eventing = true;
					// The talk window gets two seconds on screen before the run begins.
					Invoke("GoOutToGrass",2.0f);
				}
			}
		}
	}
	void GoOutToGrass(){
		player.agent.speed = player.runSpeed;
		player.Animate("run",0.15f);
		FindNearestPointFromPlayer();
		goOut = true;
	}
	/// <summary>
	/// The distances are measured from the player's position at the moment the run starts, not when
	/// the trigger was entered.
	/// </summary>
	void FindNearestPointFromPlayer(){
		int nearestNum = 0;
		float[] distances = new float[bogPoints.Count];
		for(int a =0;a<bogPoints.Count;a++){
			distances[a] = Vector3.Distance(playerObj.transform.position, bogPoints[a].transform.position);
		}
		if (bogPoints.Count > 2) {
			for (int a=0;a<bogPoints.Count-1;a++) {
				// Because the test is ">=", ties go to the later index. For distances {3, 1, 1}:
				// at a=0, 3>=1 gives 1; at a=1, 1>=1 gives 2; so point 2 is chosen.
				if(distances[nearestNum] >= distances[a+1]){
					nearestNum = a+1;
				}
			}
		} else {
			if(bogPoints.Count==2){
				if(distances[0] >= distances[1]){
					nearestNum = 1;
				}
			}
		}

		nowOutPoint = bogPoints [nearestNum].transform.position;
		player.agent.destination = nowOutPoint;
	}
}
