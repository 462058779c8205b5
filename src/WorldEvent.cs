/*
 * Runs a scripted event sequence loaded from a text resource, with one "name=value" command per
 * line. CheckSceneEvent executes the command at nowEventStep, and most commands call DoNextStep,
 * which advances and recurses, so a run of instant commands finishes in one call. A chain stops at
 * a talk window, a timed wait, "end", an unknown name or an unmet condition. Conditions are
 * rechecked when the scene reports its type, a command or an opened room panel, and talk windows
 * advance on a tap once touchLock is released.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Globalization;

public class WorldEvent : MonoBehaviour
{
	public DataSet dataSet;
	//텍스트파일을 불러옴
	TextAsset textAsset;

	//윗줄부터 현재 실행명령, 현재 실행명령 이벤트 스텝, 현재 씬 종류
	public int nowEventStep;
	public string nowSceneType;
	string nowCommand, nowEventName;

	/// <summary>
	/// Holds the non-blank, trimmed lines of the current part file; nowEventStep indexes into this
	/// list.
	/// </summary>
	public List <string> nowWorldEvent = new List<string>();
	public PlayCenter playCenter;
	RoomCenter roomCenter;

	//이벤트 중일 때
	bool eventing;
	//터치 NG
	bool touchLock;

	//각종 UI 크기비율
	public float multiRatio;

	/// <summary>
	/// Last panel name reported through GetRoomPanel, compared by the roomPanelReady command.
	/// </summary>
	string opendRoomPanelName;

	//sign 관련
	bool settingSign;
	/// <summary>
	/// Sign marks created so far; hideSign destroys them all.
	/// </summary>
	List<GameObject> signObj = new List<GameObject>();
	List<string> signTargetName = new List<string>();

	//이벤트 값
	string commandValueString;

	//말풍선 처리
	string nowTalkNum;

	//사운드 이펙트 서서히 끊기
	bool volumeDown;

	//메세지창 처리
	bool skipTalkChecking;


	void Awake(){
		//이벤트 번역 넣기
		dataSet = this.GetComponent<DataSet>();
		SetEventFile();
	}

	void LateUpdate(){
		if(eventing){
			// A tap or Escape counts only after touchLock is released, and only a talk window
			// schedules that release.
			if(!touchLock && Input.GetMouseButtonUp(0) || !touchLock && Input.GetKeyDown(KeyCode.Escape)){
				if(!skipTalkChecking){
					DoNextStep();
				}else{
					// In skip mode, steps over consecutive talkWindow lines, at most 50 per tap,
					// then runs the first command of another kind.
					for (int i = 0; i < 50; i++) {
						string[] commandList = nowWorldEvent[nowEventStep].Split('=');
						nowEventName = commandList[0];
						if(nowEventName=="talkWindow"){
							nowEventStep++;
						}else{
							CheckSceneEvent();
							break;
						}
					}
				}
				touchLock = true;
			}
		}

		if(volumeDown){
			// Fades this object's audio by 5% per frame; from full volume it falls below 0.1 after
			// 45 frames, then sound stops and volume resets to 1 for later playback.
			audio.volume*=0.95f;
			if(audio.volume < 0.1f){
				dataSet.StopSound();
				volumeDown = false;
				audio.volume = 1f;
			}
		}
	}

	/// <summary>
	/// Loads Event/part_N for the current worldEventPart and keeps each non-blank line trimmed,
	/// which also strips a trailing carriage return.
	/// </summary>
	public void SetEventFile(){
		textAsset = (TextAsset)Resources.Load("Event/part_"+ dataSet.worldEventPart, typeof(TextAsset));
		string[] splitText = textAsset.ToString().Split('\n');

		nowWorldEvent.Clear();
		for (int i = 0; i < splitText.Length; i++) {
			if(splitText[i].Trim().Length > 0){
				nowWorldEvent.Add(splitText[i].Trim());
			}
		}
	}

	void CheckSceneEvent(){
		eventing=true;
		// Every step locks touch again, so taps cannot skip instant commands.
		touchLock = true;

		// The text before the first '=' names the command and the text after it is the value; any
		// further '=' pieces are ignored.
		string[] commandList = nowWorldEvent[nowEventStep].Split('=');
		nowEventName = commandList[0];

		switch(nowEventName){
		case "playSound":
			dataSet.PlaySound(commandList[1]);
			DoNextStep();
			break;
		case "closeImage":
			if(roomCenter!=null){
				roomCenter.CloseBlackImagePanel();
			}else{
				playCenter.CloseBlackImagePanel();
			}
			DoNextStep();
			break;
		case "showImage":
			if(roomCenter!=null){
				roomCenter.ShowBlackImagePanel(commandList[1]);
			}else{
				playCenter.ShowBlackImagePanel(commandList[1]);
			}
			DoNextStep();
			break;
		case "playBGM":
			dataSet.PlayBGMSound(commandList[1]);
			DoNextStep();
			break;
		case "stopSound":
			// The fade runs in LateUpdate while the sequence moves on without waiting.
			volumeDown=true;
			DoNextStep();
			break;
		case "addHistory":
			if(dataSet.AddHistory(commandList[1])){
				GameObject.Find("button_history/historyNewText").GetComponent<Text>().enabled=true;
			}
			DoNextStep();
			break;
		case "nowEventPointNoLocking":
			playCenter.nowEventPoint.GetComponent<FieldEvent>().locking = false;
			DoNextStep();
			break;
		case "checkWarriorMaxEnergy":
			if(playCenter && playCenter.nowEventPoint!=null){
				if(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj!=null){
					// The step waits until the warrior's hp is at or below the value; for example,
					// "checkWarriorMaxEnergy=30" passes at hp 30.
					if(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hp <= float.Parse(commandList[1])){
						DoNextStep();
					}
				}
			}
			break;
		case "specialSetting_1":
			int meetSlot=0;
			// Picks the last of the first three magic slots whose text contains "mnc", or slot 0
			// if none does; a match in slot 1 disables buttons 0 and 2 and marks button 1.
			for (int i = 0; i < 3; i++) {
				if(dataSet.magicSlot[i].Contains("mnc")){
					meetSlot = i;
				}
			}

			for (int slotNum=0;slotNum<3;slotNum++){
				if(slotNum!=meetSlot){
					CloseButton("button_slot_"+slotNum);
				}else{
					ShowTargetSign("button_slot_"+slotNum);
				}
			}

			DoNextStep();
			break;
		case "battleReady":
			if(playCenter!=null){
				if(playCenter.battleMode){
					// The value has the form "checkSwitch>N"; the step waits while not in battle
					// mode or while switch N is off.
					string[] signMarks = commandList[1].Split('>');
					switch (signMarks[0]) {
					case "checkSwitch":
						if(dataSet.switchList[int.Parse(signMarks[1])]){
							DoNextStep();
						}
						break;
					}
				}}
			break;
		case "checkSwitch":
			if(dataSet.switchList[int.Parse(commandList[1])]){
				DoNextStep();
			}
			break;
		case "sportSet":
			dataSet.sportStep = int.Parse(commandList[1]);
			DoNextStep();
			break;
		case "onlyPanel":
			roomCenter.onlyPanel = commandList[1];
			DoNextStep();
			break;
		case "lockDoorTouch":
			if(commandList[1]=="true"){
				roomCenter.lockDoorTouch = true;
			}else{
				roomCenter.lockDoorTouch = false;
			}
			DoNextStep();
			break;
		case "lockCharacterTouch":
			if(commandList[1]=="true"){
				roomCenter.lockCharacterTouch = true;
			}else{
				roomCenter.lockCharacterTouch = false;
			}
			DoNextStep();
			break;
		case "noRoomScroll":
			roomCenter.lockRoomScroll = true;
			DoNextStep();
			break;
		case "okRoomScroll":
			roomCenter.lockRoomScroll = false;
			DoNextStep();
			break;
		case "fieldReady":
			if(nowSceneType=="field"){
				string[] signMarks = commandList[1].Split('>');
				switch (signMarks[0]) {
				case "checkBag":
					// The bag value is a list like "a+2/b+1", where each name needs at least that
					// many entries in checkingFieldBag.
					if(CheckBagList(signMarks[1].Split('/'))){
						DoNextStep();
					}
					break;
				case "nowField":
					DoNextStep();
					break;
				case "fieldName":
					if(signMarks[1]==Application.loadedLevelName){
						DoNextStep();
					}
					break;
				}
			}
			break;
		case "homeReady":
			if(nowSceneType=="room"){
				string[] signMarks = commandList[1].Split('>');
				switch (signMarks[0]) {
				case "checkBag":
					if(CheckBagList(signMarks[1].Split('/'))){
						DoNextStep();
					}
					break;
				case "nowHome":
					DoNextStep();
					break;
				case "wake":
					if(!roomCenter.settingFinal){
						DoNextStep();
					}
					break;
				case "checkSwitch":
					int switchNum = int.Parse(signMarks[1]);
					int meetAnC = 0;
					if(dataSet.switchList[switchNum]==true){
						// For switch 31, a magic slot containing "m#mnc" moves the sequence to
						// step 77 instead of the next step; that step runs only when
						// CheckSceneEvent is called again.
						if(switchNum==31){
							for (int i=0;i<dataSet.magicSlot.Count;i+=1){
								if(dataSet.magicSlot[i].Contains("m#mnc")){
									meetAnC++;
								}
							}
						}

						if(meetAnC>0){
							nowEventStep =77;}
						else{
							DoNextStep();
						}
					}
					break;
				}
			}
			break;
		case "talkWindow":
			// The window stays at least 0.7 seconds before a tap can advance past it.
			Invoke("ReleaseTouchLock",0.7f);
			ShowTalkWindow(commandList[1].Split('>'));
			break;
		case "closeTalkWindow":
			touchLock=true;
			CloseTalkWindow();
			DoNextStep();
			break;
		case "commandReadyValue":
			// The value has the form "command>value", and both parts must equal what
			// ReportedCommand stored. They are cleared on a match, so a later wait needs a fresh
			// report.
			if(commandList[1].Split('>')[0]==nowCommand){
				if(commandValueString==commandList[1].Split('>')[1]){
					nowCommand=string.Empty;
					commandValueString=string.Empty;
					DoNextStep();
				}
			}
			break;
		case "commandReady":
			if(commandList[1]==nowCommand){
				nowCommand=string.Empty;
				DoNextStep();
			}
			break;
		case "roomPanelReady":
			// Uses the same slot rule as homeReady: an opened magicWorkSelectionPanel with an
			// "m#mnc" slot jumps to step 77.
			if(commandList[1]==opendRoomPanelName){
				int meetAnC = 0;
				if(commandList[1]=="magicWorkSelectionPanel"){
					for (int i=0;i<dataSet.magicSlot.Count;i+=1){
						if(dataSet.magicSlot[i].Contains("m#mnc")){
							meetAnC++;
						}
					}
				}

				if(meetAnC>0){
					nowEventStep =77;}
				else{
					DoNextStep();
				}
			}
			break;
		case "stopUI":
			StopUI();
			DoNextStep();
			break;
		case "openButton":
			OpenButton(commandList[1]);
			DoNextStep();
			break;
		case "closeButton":
			CloseButton(commandList[1]);
			DoNextStep();
			break;
		case "infoPop":
			InfoPopWindow(int.Parse(commandList[1]));
			DoNextStep();
			break;
		case "showSign":
			ShowTargetSign(commandList[1]);
			DoNextStep();
			break;
		case "hideSign":
			if(signObj.Count>0){
				for (int i=0;i<signObj.Count;i++){
					Destroy(signObj[i]);
				}
				signObj.Clear();
			}
			DoNextStep();
			break;
		case "openUI":
			OpenUI();
			DoNextStep();
			break;
		case "waitSecond":
			// Invariant culture parses "0.5" the same on devices whose locale uses a comma as the
			// decimal separator. The chain resumes when the timer fires.
			Invoke ("DoNextStep",float.Parse(commandList[1], CultureInfo.InvariantCulture));
			break;
		case "miniTalk":
			MiniTalk(commandList[1].Split('>')[0],int.Parse(commandList[1].Split('>')[1]));
			DoNextStep();
			break;
		case "closeRoomWindow":
			CloseRoomWindow();
			DoNextStep();
			break;
		case "showObjSign":
			ShowObjSign(commandList[1]);
			DoNextStep();
			break;
		case "switchOn":
			dataSet.switchList[int.Parse(commandList[1])]=true;
			DoNextStep();
			break;
		case "switchOff":
			dataSet.switchList[int.Parse(commandList[1])]=false;
			DoNextStep();
			break;
		case "readNextPart":
			// Loads the next part and resets to its first line without running it; it runs on the
			// next CheckSceneEvent call, such as from GetSceneType.
			dataSet.worldEventPart += 1;
			nowEventStep = 0;
			SetEventFile();
			break;
		case "animate":
			if(nowSceneType=="field"){
				GameObject.Find("player").GetComponent<Player_play>().Animate(commandList[1],0.2f);
			}else{
				GameObject.Find("player").GetComponent<Animator>().Play(commandList[1]);
			}
			DoNextStep();
			break;
		case "dontMove":
			GameObject player = GameObject.Find("player").gameObject;
			// Sets the agent's destination to where the player stands, so any path in progress
			// ends.
			player.GetComponent<NavMeshAgent>().destination = player.transform.position;
			DoNextStep();
			break;
		case "end":
			break;
		case "checkSleep":
			// Applies only during a sleeping event; a met switch marks the player as sleeping,
			// which CloseTalkWindow then respects.
			if(dataSet.nowSleepingEvent){
				string[] signMarks = commandList[1].Split('>');
				switch (signMarks[0]) {
				case "checkSwitch":
					if(dataSet.switchList[int.Parse(signMarks[1])]){
						dataSet.nowSleeping = true;
						DoNextStep();
					}
					break;
				}
			}
			break;
		case "sleepOff":
			dataSet.nowSleeping = false;
			DoNextStep();
			break;
		}

	}

	/// <summary>
	/// Each advancing command calls back into CheckSceneEvent, so call depth grows with the number
	/// of consecutive instant commands.
	/// </summary>
	void DoNextStep(){
		nowEventStep += 1;
		CheckSceneEvent();
	}

	/// <summary>
	/// Given "field" or "room", binds the matching center and takes its UI scale ratio; any value
	/// still resumes the current step.
	/// </summary>
	public void GetSceneType(string s){
		nowSceneType = s;

		if(s =="field"){
			playCenter = GameObject.Find ("PlayCenter").GetComponent <PlayCenter>();
			multiRatio = playCenter.multiRatio;
		}else if(s=="room"){
			roomCenter = GameObject.Find ("RoomCenter").GetComponent <RoomCenter>();
			multiRatio = roomCenter.multiRatio;
		}
		CheckSceneEvent();
	}

	/// <summary>
	/// Counts exact name matches for each entry and fails if any entry falls short;
	/// "herb+2/stone+1" passes for a bag of [herb, herb, stone] but fails for [herb, stone].
	/// </summary>
	bool CheckBagList(string[] checkList){
		bool okay = true;
		for (int i = 0; i < checkList.Length; i++) {
			string[] bagCheck = checkList[i].Split('+');
			int count = 0;
			for (int j = 0; j < dataSet.checkingFieldBag.Count; j++) {
				if(bagCheck[0]==dataSet.checkingFieldBag[j]){
					count+=1;
				}
			}

			if(count<int.Parse(bagCheck[1])){
				okay = false;
			}

		}
		return okay;
	}

	void ShowTalkWindow(string[] talkList){
		// The same talk index is not shown twice in a row, so running this step again does not
		// reopen the window.
		if(nowTalkNum != talkList[1]){
			if(nowSceneType =="field"){
				if(!playCenter.eventing){
					playCenter.HideMainUI();
				}
				playCenter.eventing=true;
				// The second part of the value indexes fieldEventTalk_txt, and the first part is
				// passed along with the text.
				playCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[int.Parse(talkList[1])],talkList[0]);
			}else if(nowSceneType == "room"){
				roomCenter.eventing=true;
				roomCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[int.Parse(talkList[1])],talkList[0]);
			}
			nowTalkNum = talkList[1];
		}
	}


	void CheckSkipTalk(){
		skipTalkChecking = true;
	}

	void CloseTalkWindow(){
		if(nowSceneType=="field"){
			playCenter.CloseTalkWindow();

			// Outside battle and sleep, closing the talk window also ends the field event and
			// restores the main UI.
			if(!playCenter.battleMode && !dataSet.nowSleeping){
				playCenter.EventEnd();
				playCenter.ShowMainUI();
			}
		}else if(nowSceneType == "room"){
			roomCenter.CloseTalkWindow();
		}
	}

	public void ReportedCommand(string cm,string value){
		// Reports that arrive while no command wait is active are dropped.
		if(nowEventName=="commandReady"||nowEventName=="commandReadyValue"){
			nowCommand = cm;
			commandValueString = value;
			CheckSceneEvent();
		}
	}

	void StopUI(){
		if(nowSceneType =="field"){
			playCenter.StopUI();
		}else if(nowSceneType=="room"){
			roomCenter.SetEventing(true);
		}
	}

	void OpenUI(){
		if(nowSceneType=="field"){
			playCenter.OpenUI();
		}else if(nowSceneType=="room"){
			roomCenter.SetEventing(false);
		}
		skipTalkChecking=false;
	}

	public void GetRoomPanel(string s){
		// Panel names are recorded only while a roomPanelReady step is waiting.
		if(nowEventName=="roomPanelReady"){
			opendRoomPanelName = s;
			CheckSceneEvent();
		}
	}

	void OpenButton(string s){
		if(GameObject.Find(s)){
			GameObject bObj = GameObject.Find(s);
			bObj.GetComponent<Button>().interactable=true;
			if(bObj.GetComponent<CanvasGroup>()){
				bObj.GetComponent<CanvasGroup>().alpha =1f;
			}
			GameObject.Find(s).GetComponent<Button>().enabled=true;
		}
	}

	void CloseButton(string s){
		if(GameObject.Find(s)){
			GameObject bObj = GameObject.Find(s);
			bObj.GetComponent<Button>().interactable=false;
			if(bObj.GetComponent<CanvasGroup>()){
				// Disabled buttons are dimmed to 70% opacity when they have a CanvasGroup;
				// OpenButton restores full opacity.
				bObj.GetComponent<CanvasGroup>().alpha =0.7f;
			}
		}
	}

	void ReleaseTouchLock(){
		touchLock=false;
	}

	void InfoPopWindow(int num){
		if(nowSceneType =="field"){
			playCenter.ShowInfoPopWindow(num);
		}else if(nowSceneType =="room"){
			roomCenter.ShowInfoPopWindow (num);
		}
	}


	void ShowObjSign(string tName){
		GameObject findObj = GameObject.Find(tName).gameObject;
		GameObject signMark =  Instantiate(Resources.Load("UIPanel/sign_1")as GameObject, transform.position, Quaternion.identity) as GameObject;
		signMark.transform.SetParent(GameObject.Find("Canvas").transform);
		// Converts the object's world position to screen pixels, then shifts by half the screen so
		// the origin is the centre; on a 1280x720 screen, pixel (640,360) becomes (0,0).
		signMark.GetComponent<RectTransform>().anchoredPosition =  (Vector2) GameObject.Find("mainCamera").camera.WorldToScreenPoint(findObj.transform.position);
		signMark.GetComponent<RectTransform>().anchoredPosition = new Vector2(signMark.GetComponent<RectTransform>().anchoredPosition.x-Screen.width/2, signMark.GetComponent<RectTransform>().anchoredPosition.y-Screen.height/2);

		signMark.transform.rotation = Quaternion.Euler(0,0,0);
		signMark.transform.localScale = new Vector3(1, 1, 1)*multiRatio;

		signObj.Add(signMark);
	}

	void ShowTargetSign(string targetName){
		if(GameObject.Find(targetName)){
			signTargetName.Clear();
			signTargetName.Add(targetName);
			Invoke("SetSign",0.1f);
		}
	}

	void SetSign(){
		// After a batch of marks is made, later batches are ignored for 0.2 seconds, and their
		// names stay listed.
		if(!settingSign){
			GameObject signMark =  Resources.Load("UIPanel/sign_1")as GameObject;
			for (int i=0;i<signTargetName.Count;i++){
				GameObject findObj = GameObject.Find(signTargetName[i]).gameObject;
				GameObject thisMark =  Instantiate(signMark, findObj.transform.position, Quaternion.identity) as GameObject;
				thisMark.transform.SetParent(GameObject.Find("Canvas").transform);
				thisMark.GetComponent<SignMark>().target = findObj;
				thisMark.transform.rotation = Quaternion.Euler(0,0,0);
				thisMark.transform.localScale = new Vector3(1, 1, 1)*multiRatio;
				signObj.Add(thisMark);
			}
			signTargetName.Clear();
			settingSign=true;
			Invoke ("OpenSettingSign",0.2f);
		}

	}

	void OpenSettingSign(){
		settingSign=false;
	}

	void MiniTalk(string targetName, int num){
		if(nowSceneType =="field"){
			playCenter.ShowMiniTalkBox(GameObject.Find(targetName).gameObject, dataSet.fieldEventTalk_txt[num]);
		}else if(nowSceneType =="room"){
			roomCenter.ShowMiniTalkBox(GameObject.Find(targetName).gameObject, dataSet.fieldEventTalk_txt[num]);
		}
	}

	void CloseRoomWindow(){
		roomCenter.CloseWindow();
	}
}
