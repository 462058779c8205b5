/*
 * Plays a scripted scene read from a per-language text resource: each nonblank line is either a
 * talk line shown in the talk window or an "event:N" line that runs case N of DoEvent. Start
 * cancels the player's current movement, loads the lines and shows the first one, and each mouse
 * release after the touch lock lifts advances one line. Case 0 asks its question only when switch
 * 136 is set and otherwise continues the script. Yes, when no warp is pending, sends the player to
 * another scene, while No hands control back to the FieldEvent on the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_prison_2 : MonoBehaviour
{
	string fileName;
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	TextAsset textAsset;
	GameObject mainCamera;
	
	bool cameraMoving;
	Vector3 cameraDestination;
	
	public List<string> eventList = new List<string>();
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	
	//*******이동용
	public Vector3 destination;
	Vector3 direction;
	public string talkingListFile;
	
	bool skipTalkChecking;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_prison_2_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;//초기 이동 취소.
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		// Blank or whitespace-only lines are dropped, so eventStep counts only nonblank lines.
		string[] sArr = textAsset.ToString().Split ('\n');
		for(int i=0 ; i<sArr.Length ; i++){
			if(sArr[i].Trim().Length > 0)
				eventList.Add(sArr[i]);
		}
		ShowEvent();
	}
	
	void CheckSkipTalk_component(){
		// When the FieldEvent's current entry contains part of this file name, ShowEvent is muted
		// while eventStep skips talk lines, at most 50 of them, and then the first event line
		// found is run; if none turns up within 50, the mute flag stays set and ShowEvent does
		// nothing.
		if(touchLock == false && GetComponent<FieldEvent>() != null && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))){
			skipTalkChecking = true;
			for(int i = 0 ; i < 50 ; i++){
				string[] instStr = eventList[eventStep].Split(':');
				if(instStr[0] != "event"){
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
			// The first field goes to ShowTalkWindow as its second argument and the second field
			// as its first; anything after a second colon is ignored.
			string[] eventOrder = eventList[eventStep].Split(':');
			if(eventOrder[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(eventOrder[1], eventOrder[0]);
				talkOn = true;
				
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn){
					playCenter.CloseTalkWindow();
				}
				nowSpecialEventNum = int.Parse(eventOrder[1]);
				DoEvent ();
			}
		}
	}
	
	void Update(){
		// Taps are ignored while locked and never advance past the last line.
		if(touchLock == false && Input.GetMouseButtonUp(0)){
			if(eventStep < eventList.Count-1){
				eventStep++;
				ShowEvent();
			}
		}
	}
	
	void ReleaseTouchLock(){
		touchLock = false;
	}
	
	void DoEvent(){
		switch(nowSpecialEventNum){
		case 0://양키 패턴.(데크기우리)
			if(dataSet.switchList[136] == true){
				playCenter.CreateQuestionPanel(this.gameObject, "Yes", 84);
				GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
				GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "No";
			}else{
				eventStep ++;
				ShowEvent();
			}
			break;
		case 1://여관 가는 거 동의.
			playCenter.CreateQuestionPanel(this.gameObject, "Yes", 84);
			GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
			GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "No";
			break;
		};
	}
	
	void Yes(){
		// A second Yes after the warp point is set does nothing; the current animal is stored in
		// instAnimal before nowAnimal is cleared on dismount.
		if(dataSet.warpPoint.Length == 0){
			dataSet.instAnimal = dataSet.nowAnimal;
			playCenter.CloseWindow();
			if(playerObj.GetComponent<Player_play>().ridingMode){
				playerObj.GetComponent<Player_play>().SetOffAnimal();
				dataSet.nowAnimal = string.Empty;
			}
			nowSpecialEventNum = 1;
			dataSet.switchList[136] = true;
			
			dataSet.warpPoint = "iniPos";
			dataSet.warpAngle = 0f;
			playCenter.MoveToScene("Castle_5_3");
		}
	}
	
	void No(){
		playCenter.CloseWindow();
		GetComponent<FieldEvent>().DoNextEvent();
	}
}
