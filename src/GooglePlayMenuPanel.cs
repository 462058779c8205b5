/*
 * Wires the Google Play menu buttons: the leaderboard and achievement buttons target this panel,
 * whose two methods forward ShowLeaderBoard and ShowAchievement messages to the DataSet object.
 */
using UnityEngine;

public class IDs
{
	public const string LB = "";
}//LeaderBoard-ID

public class GooglePlayMenuPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
		transform.Find (name + "_sub/button_games_leaderboard").GetComponent<ButtonBasic> ().targetObj = gameObject;
		transform.Find (name + "_sub/button_games_achievement").GetComponent<ButtonBasic> ().targetObj = gameObject;
		// The close button targets RoomCenter when it exists, otherwise PlayCenter, as when opened
		// at battle start.
		if (GameObject.Find ("RoomCenter")) {
			transform.Find (name + "_sub/button_closeGooglePanel").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("RoomCenter").gameObject;
		} else {//戦闘開始時対応
			transform.Find (name + "_sub/button_closeGooglePanel").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("PlayCenter").gameObject;
		}
	}
	
	void OpenLeaderboard(){
		GameObject.Find("DataSet").SendMessage ("ShowLeaderBoard");
	}
	
	void OpenAchievement(){
		GameObject.Find("DataSet").SendMessage ("ShowAchievement");
	}
}
