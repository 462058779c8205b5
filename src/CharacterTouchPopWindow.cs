/*
 * Handles the pop-up shown when the player character is touched in the room. Awake reports the
 * touch to WorldEvent and sets up the warp button. Update closes the pop-up on a mouse release or
 * Escape unless a button was used. CreateWindow swaps this pop-up for the chosen window.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterTouchPopWindow : MonoBehaviour {

	private RoomCenter roomCenter;
	private bool touchedButton;
	void Awake(){
		roomCenter = GameObject.Find ("RoomCenter").GetComponent<RoomCenter> ();
		GameObject.Find ("DataSet").GetComponent<WorldEvent> ().ReportedCommand ("touchPlayer", string.Empty);
		// With both switches 41 and 24 off, warp is disabled and its icon made fully transparent.
		// Otherwise, zero or negative HP redirects the button to ShowHPText.
		if (!GameObject.Find ("DataSet").GetComponent<DataSet> ().switchList [41] && 
			!GameObject.Find ("DataSet").GetComponent<DataSet> ().switchList[24]) {
			transform.Find ("characterTouchPop_sub/button_warp").GetComponent<Button> ().interactable=false;
			transform.Find ("characterTouchPop_sub/button_warp/Image").GetComponent<Image> ().color = new Color(1f,1f,1f,0f);
		} else if (GameObject.Find ("DataSet").GetComponent<DataSet> ().nowHp <= 0) {
		//if Hp=0 call HPwarning.
			transform.Find ("characterTouchPop_sub/button_warp").GetComponent<ButtonBasic> ().targetObj = gameObject;
			transform.Find ("characterTouchPop_sub/button_warp").GetComponent<ButtonBasic> ().functionName = "ShowHPText";
			transform.Find ("characterTouchPop_sub/button_warp").GetComponent<ButtonBasic> ().multiValues = false;
		}
	}
	void Update () {
		// touchedButton blocks the release that follows a button press from also closing and
		// moving the camera. eventing blocks closing during events.
		if((Input.GetMouseButtonUp(0) && !touchedButton && !roomCenter.eventing)||
			(Input.GetKeyDown(KeyCode.Escape) && !touchedButton && !roomCenter.eventing)){
			GameObject.Find("DataSet").GetComponent<DataSet>().PlaySound ("clicked_1");
			roomCenter.CameraMove (0);
			roomCenter.CloseWindow ();
		}
	}

	void ShowHPText(){
		roomCenter.ShowInfoPopWindow (57);
	}

	void CreateWindow(string s){
		// Set before closing, so Update ignores the release of this same click.
		touchedButton = true;
		roomCenter.CloseWindow ();
		//warpPanel will be call from ButtonBasic.cs.
		if (s != "warpPanel") {
			roomCenter.CreateWindow (s);
			if (s == "diaryQuestionPanel") {
				GameObject.Find ("button_closeDiaryQuestionPanel").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("RoomCenter").gameObject;
				GameObject.Find ("button_save").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("RoomCenter").gameObject;
				GameObject.Find ("button_load").GetComponent<ButtonBasic> ().targetObj = GameObject.Find ("RoomCenter").gameObject;
			}
		} else {
			// The warp case only builds the gate list here; the panel itself is opened elsewhere.
			roomCenter.CreateWarpGateList();
		}
	}


}
