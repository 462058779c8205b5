/*
 * Runs a second scripted field scene with the same script handling as Event_eliyEvent_3: talk
 * lines are shown in turn, and "event:N" lines run sequences through DoEvent, where subStep chains
 * each step to a timer or to a per-frame effect in Update. Sequence 0 flashes the screen and
 * destroys warrior_66, then calls SetBird on the player and restores the animal that
 * Event_eliyEvent_3 saved in dataSet.instAnimal. Sequence 1 sets a switch and hands control to
 * FieldEvent.DoNextEvent. The camera, walking, fade and magic helpers work as in
 * Event_eliyEvent_3, and the sequences here move forward on Invoke timers alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_eliyEvent_4 : MonoBehaviour {	//ダイフクＮｅｏと関わるタイプのイベント
	
	
//■主要変数セット１（UI、データ存在周り）■
	public List<string> eventList = new List<string>();
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;
	

//■主要変数セット２（演出・振る舞い周り）■
	//カメラの動き
	private GameObject mainCamera;
	private bool cameraMoving = false;
	private Vector3 cameraDestination;
	
	//スクリプトのステップ進行
	private int eventStep;
	
	//会話データ
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Set while a line or sequence is running; talk lines clear it after 0.5 s, and event lines
	/// leave it set.
	/// </summary>
	private bool touchLock = false;	
	private bool talkOn = false;
	
	//特殊イベント時の移動・変身等のスキルセット変数
	public int nowSpecialEventNum = 0;
	/// <summary>
	/// Step within the running sequence; the closing step resets it to 0.
	/// </summary>
	private int subStep = 0;
	private bool moving = false;
	public Vector3 destination;
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private List<GameObject> objList = new List<GameObject>();	//イベント中に使用するオブジェクトのリスト
	private GameObject targetObj;
	private Vector3 iniPos, iniPos2;
	private GameObject agentMoveTarget;
	private List<GameObject> magicTargetList = new List<GameObject>();
	private bool agentMoving = false;
	
	//演出用フラグ
	private GameObject cameraTarget;
	private bool volumeDown = false;
	private Player_play player;
	private Material color;
	private Material color2;
	private bool colorDown = false;
	private float pastDistance;
	private Light kateLight;
	private bool lightOn;
	private bool skipTalkChecking = false;

//■共通スタンダード関数■-----------------------------------------------------------

	// Use this for initialization
	void Start () {
		// Stops the player's movement, loads the language-specific script without its blank lines,
		// and shows the first line.
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_eliyEvent_4_" + dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;	//移動中にイベントにかかってしまうと座標がおかしくなるのを防止
		

		//主人公の設定
		player = playerObj.GetComponent<Player_play>();
		
		//シナリオスクリプトをセットして改行区切りでリストへ
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] lines = textAsset.ToString().Split('\n');
		for(int i=0; i<lines.Length; i++) {
			if(lines[i].Trim().Length > 0) {
				eventList.Add(lines[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
		
	}//Start
	
	
	/// <summary>
	/// If the current FieldEvent entry names this event ("_eliyEvent_4" with a two-character
	/// language suffix), jumps ahead at most 50 lines to the next "event" line and runs it.
	/// </summary>
	void CheckSkipTalk_component() {
		if(!touchLock && this.GetComponent<FieldEvent>() && this.GetComponent<FieldEvent>().myEvent[this.GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length-8))) {
			skipTalkChecking = true;
			for(int i=0; i<50; i++) {
				string[] lines = eventList[eventStep].Split(':');
				if(lines[0] == "event") {
					//適切な位置までスキップ成功
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
				else {eventStep++;}
			}
		}//if
		
	}//CheckSkipTalk_component
	
	
	/// <summary>
	/// A talk line goes to ShowTalkWindow and unlocks taps after 0.5 s; an "event" line closes the
	/// talk window and runs sequence lines[1].
	/// </summary>
	void ShowEvent () {
		if(!skipTalkChecking) {
			touchLock = true;
			string[] lines = eventList[eventStep].Split(':');
			//主人公に呼びかける
			if(lines[0] != "event") {
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(lines[1], lines[0]);
				talkOn = true;
				

				Invoke("ReleaseTouchLock", 0.5f);
			}//if
			//イベント記述
			else {
				if(talkOn) {
					playCenter.CloseTalkWindow();
				}
				
				nowSpecialEventNum = int.Parse(lines[1]);
				DoEvent();
			}//else
		}//if(!skipTalkChecking)
		
	}//ShowEvent

	
	void Update () {
		//演出周り
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1) {	//最後に達していない時だけ起動
			eventStep++;
			ShowEvent();
		}//if
		
		
		//イベントで移動させる場合
		if(cameraMoving) {
			// Closes 4 × deltaTime of the remaining gap each frame, then snaps to the destination
			// within 0.01 and resumes.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}//if
		}//if
		if(moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// Stops within 0.05 of the destination, or when the distance starts growing after an
			// overshoot.
			if(distance > 0.05f && pastDistance >= distance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}
			else {
				speed = 0;
				moving = false;
				DoEvent();
			}//else
		}//if
		//Agentを使った移動
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0) {agentMoving = false; DoEvent();}
		if(volumeDown) {
			// Fades the music 5% per frame and resets the volume to 1 after stopping it.
			if(dataSet.audio.volume > 0.05f) {dataSet.audio.volume *= 0.95f;}
			else {
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1;
				
				volumeDown = false;
				DoEvent();
			}//else
		}//if
		if(colorDown) {
			if(color.color.r > 0) {
				color.color = new Color(
					color.color.r - 0.05f,
					color.color.g - 0.05f,
					color.color.b - 0.05f, 1);
				color2.color = color.color;
			}
			else {colorDown = false;
			}//else
		}//if
		if(lightOn) {
			if(kateLight.intensity < 1.7f) {kateLight.intensity += 1 * Time.deltaTime;}
			else {lightOn = false; DoEvent();}
		}//if
		
	}//Update


	private void ReleaseTouchLock() {
		touchLock = false;
	}//ReleaseTouchLock
	
	
	
	
	
	
//■イベント生成周り処理・構造部分■
	//テキストボックスなどの配置・生成
	private void SetEnvironment () {
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}//SetEnvironment

	
	
	//移動処理（目標に対して）
	private void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		// Disables any NavMeshAgent so the per-frame moves in Update are not overridden.
		targetObj = tObj;
		if(targetObj.GetComponent<NavMeshAgent>()) {targetObj.GetComponent<NavMeshAgent>().enabled = false;}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}//MoveToPoint

	//特殊イベントの個別処理を行う
	private void DoEvent() {
		
		// A subStep starts an action whose end calls DoEvent again; the closing subStep advances
		// eventStep and shows the next line.
		switch(nowSpecialEventNum) {	
		//EventSet0：バードに戻り影騎士に合流
		case 0:
			switch(subStep) {
			case 0:
				Invoke("DoEvent", 2f);
				dataSet.PlaySound("warp_1");
				subStep++;
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				break;
			case 1:
				// warrior_66 is destroyed only if it is found.
				if(GameObject.Find("warrior_66")) {
					Destroy(GameObject.Find("warrior_66").gameObject);
				}//if
				Invoke("DoEvent", 0.2f);
				subStep++;
				break;
			case 2:
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_eyeClose") as Texture;
				player.SetBird();
				player.animalChangeNoInfoPop = true;
				// The saved animal is restored only if a name was stored, and the name is then
				// cleared either way so it cannot be restored twice.
				if(dataSet.instAnimal.Length > 0) {
					player.SetNewAnimal(dataSet.instAnimal);
				}//if
				dataSet.instAnimal = string.Empty;
				subStep++;
				Invoke("DoEvent", 3f);
				break;
			case 3:
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_normal") as Texture;
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep = 0;
				// eventStep advances now; the next line appears 2 s later, after the emotion pop.
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}//switch
			break;
		//影騎士合流
		case 1:
			// Sets switch 193, then hands control to FieldEvent without further subSteps.
			dataSet.switchList[193] = true;
			gameObject.GetComponent<FieldEvent>().DoNextEvent();
			break;
		}//switch
	}//DoEvent
	
	
	
	//次の処理を呼びだす
	private void EndEvent () {
		// Clears both eventing flags and reloads the FieldEvent.
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		gameObject.GetComponent<FieldEvent>().Reload();
	}//EndEvent

	//イベントの主人公を中心にカメラを移動させる
	private void CameraToPlayer() {
		// Targets the player's position plus cameraPosR and makes the player the reference for
		// later camera moves.
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}//CameraMoveMain
	//カメラを設置したい場所に移動させる
	//target:移動先に設定したい場所
	private void CameraToTarget(GameObject target) {
		// Moves the camera by the horizontal offset between the old and new targets; with no old
		// target, the player is used.
		if(cameraTarget == null) {cameraTarget = playerObj;}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 pastPos = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(pastPos.x, 0f, pastPos.z);
		cameraTarget = target;
	}//CameraMoveTarget
	
	//リストに登録した対象に魔方陣を灯す（ついでにsitSleep）
	private void FireMagic() {
		// Seats the targets, restores the player's animator speed, spawns magic_1 on each, clears
		// the list and resumes the sequence.
		for(int i=0; i<magicTargetList.Count; i++) {
			if(magicTargetList[i].GetComponent<Animation>()) {magicTargetList[i].GetComponent<Animation>().Play("sitSleep");}
			else {magicTargetList[i].GetComponent<Animator>().Play("sitSleep");}
		}//for
		dataSet.PlaySound("fire_1");
		playerObj.GetComponent<Animator>().speed = 1;
		for(int i=0; i<magicTargetList.Count; i++) {
			Instantiate(
				Resources.Load("Magic/magic_1") as GameObject,
				magicTargetList[i].transform.position,
				Quaternion.Euler(270,0,0));
		}//for
		magicTargetList.Clear();
		DoEvent();
	}//FireMagic
	
	
	/// <summary>
	/// Update's arrival check is enabled 0.1 s after the destination is set.
	/// </summary>
	private void AgentMove(GameObject target, Vector3 pos) {
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		Invoke("AgentMovingSwitchOn", 0.1f);
	}//AgentMove
	//少し移動完了判定の起動を遅らせる
	private void AgentMovingSwitchOn() {
		agentMoving = true;
	}//AgentMovingSwitchOn
	
	
	
	//魔方陣の演出
	private void MagicMotion() {
		// Speeds the cast animation to 3.2×, places a magic circle 0.1 above each target, and
		// fires 0.7 s later.
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		for(int i=0; i<magicTargetList.Count; i++) {
			GameObject newMagic = Instantiate(
				Resources.Load("Magic/magicPlan") as GameObject,
				magicTargetList[i].transform.position + new Vector3(0,0.1f,0),
				Quaternion.Euler(270,0,0)) as GameObject;
			newMagic.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
			newMagic.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
			newMagic.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		}//for
		Invoke("FireMagic", 0.7f);
	}//MagicMotion
	
	
}//class
