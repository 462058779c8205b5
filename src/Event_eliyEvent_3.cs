/*
 * Plays a scripted field scene from a text script chosen by language. Each script line is either a
 * talk line shown in a window or an "event:N" line that runs numbered sequence N. ShowEvent reads
 * the line at eventStep, and taps handled in Update move through the talk lines. DoEvent switches
 * on nowSpecialEventNum and subStep, and each subStep starts one timed or per-frame action (camera
 * glide, direct or NavMeshAgent walk, music fade, magic circle) whose end calls DoEvent again. The
 * sequences turn the current field point into a warrior_66 encounter, give that warrior the
 * player's stats, and end by handing control to FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_eliyEvent_3 : MonoBehaviour {	//マップ上で戦士マイアと戦うタイプのイベント
	
	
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
	/// Set by ShowEvent and cleared 0.5 s after a talk line appears; it stays set during event
	/// sequences, so taps cannot advance the script while a sequence runs.
	/// </summary>
	private bool touchLock = false;	
	private bool talkOn = false;
	
	//特殊イベント時の移動・変身等のスキルセット変数
	public int nowSpecialEventNum = 0;
	/// <summary>
	/// Position inside the current numbered sequence; most DoEvent steps advance it, and the
	/// closing step of a sequence resets it to 0.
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
	/// <summary>
	/// While set, ShowEvent does nothing, so CheckSkipTalk_component can move eventStep forward
	/// without showing the lines it passes.
	/// </summary>
	private bool skipTalkChecking = false;

//■共通スタンダード関数■-----------------------------------------------------------

	// Use this for initialization
	void Start () {
		// Stops the player's movement, then loads SpecialEvent/ plus fileName, splits it on
		// newlines and shows the first line; lines that are empty after trimming are dropped and
		// never take an eventStep.
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_eliyEvent_3_" + dataSet.language;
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
	/// If the current entry of FieldEvent.myEvent contains this event's name, skips past talk lines
	/// to the next "event" line and runs it, looking at most 50 lines ahead. The name drops
	/// fileName's first five and last three characters: with a two-character language suffix,
	/// "event_eliyEvent_3_" plus the suffix becomes "_eliyEvent_3".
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
	/// Splits the current line on ':'. For a talk line, ShowTalkWindow receives the part after the
	/// first colon and then the part before it. An "event" line closes any open talk window and
	/// runs sequence lines[1], leaving touchLock set.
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
			// Eases the camera by covering 4 × deltaTime of the remaining gap each frame (about
			// 6.7% at 60 fps); within 0.01 it snaps to the destination and resumes the sequence.
			mainCamera.transform.position += (cameraDestination-mainCamera.transform.position) * Time.deltaTime * 4;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}//if
		}//if
		if(moving) {
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// The walk ends within 0.05 of the destination, or as soon as the distance grows past
			// last frame's value, which catches an overshoot; MoveToPoint seeds pastDistance so
			// the first frame passes.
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
			// Multiplies the volume by 0.95 each frame, so from 1 it takes 59 frames to drop below
			// 0.05 (0.95^59 ≈ 0.048); the volume is reset to 1 after the stop, so the next track
			// starts at full volume.
			if(dataSet.audio.volume > 0.05f) {dataSet.audio.volume *= 0.95f;}
			else {
				dataSet.StopSound();
				dataSet.nowBGMname = string.Empty;
				dataSet.audio.volume = 1;
				
				volumeDown = false;
				DoEvent();
			}//else
		}//if
		// Darkens both materials by 0.05 per channel each frame, which takes 20 frames from white;
		// this effect does not call DoEvent when it ends.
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
		// The NavMeshAgent is switched off so it does not override the direct position changes
		// that Update makes; sequence 5 turns it back on.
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
		
		// In each sequence, one subStep starts an action and advances subStep, and the action's
		// end (in Update, Invoke or FireMagic) calls DoEvent for the next subStep. The closing
		// subStep resets subStep, advances eventStep and shows the next line, either at once or
		// after a delay.
		switch(nowSpecialEventNum) {	
		//EventSet0：こくりひめとエリーたちの戦闘
		case 0:
			switch(subStep) {
			case 0:
				volumeDown = true;
				subStep++;
				break;
			case 1:
				player.Animate("walk", 0.2f);
				subStep++;
				// Update calls back once the agent reports arrival at eventPoint_1.
				AgentMove(playerObj,
					GameObject.Find("eventPoint_1").transform.position);
				break;
			case 2:
				player.Animate("idle", 0.2f);
				subStep++;
				CameraToTarget(this.gameObject);
				break;
			case 3:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}//switch
			break;
		case 1:
			switch(subStep) {
			case 0:
				subStep++;
				CameraToPlayer();
				break;
			case 1:
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_eyeClose") as Texture;
				dataSet.PlaySound("pop_2");
				subStep = 0;
				// eventStep advances now, and the next line appears 3 s later while the mini talk
				// box is still showing.
				eventStep++;
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[99]);
				Invoke("ShowEvent", 3);
				break;
			}//switch
			break;
		case 2:
			switch(subStep) {
			case 0:
				// The next subStep runs 2 s later, during the white flash.
				Invoke("DoEvent", 2f);
				dataSet.PlaySound("warp_1");
				subStep++;
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 1.5f);
				break;
			case 1:
				Destroy(GameObject.Find("bird").gameObject);
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_normal") as Texture;
				// Turns the current field point into a warrior_66 encounter; the object found
				// after SetWarrior becomes objList[0], which sequences 3 to 5 use.
				playCenter.nowEventPoint.GetComponent<FieldEvent>().obj = null;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().type = "warrior";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorLocation = "Play/Warrior/warrior_66";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warriorID = "warrior_66";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().SetWarrior();
				objList.Add(GameObject.Find("warrior_66"));
				objList[0].transform.rotation = Quaternion.Euler(0, 0, 0);
				objList[0].GetComponent<Warrior>().maxHp = dataSet.maxHP;
				objList[0].GetComponent<Warrior>().hp = dataSet.nowHp;
				objList[0].GetComponent<Warrior>().def = dataSet.def;
				gameObject.GetComponent<FieldEvent>().agility = dataSet.agility;
				objList[0].GetComponent<Warrior>().agility = dataSet.agility;
				objList[0].GetComponent<Warrior>().power = dataSet.attackPoint;
				// Stores the current animal name in dataSet.instAnimal before the animal is
				// removed from the scene.
				if(dataSet.nowAnimal.Length > 0) {
					dataSet.instAnimal = dataSet.nowAnimal;
				}//if
				if(player.ridingMode) {player.SetOffAnimal();}
				else if(player.animal) {Destroy(player.animal);}
				if(GameObject.Find("myAnimal")) {
					Destroy(GameObject.Find("myAnimal").gameObject);
				}//if
				//主人公が鳥の都合上、ステータスを待つ必要がないのでイベント内でバトル突入
				playerObj.GetComponent<Animator>().Play("idle");
				subStep++;
				Invoke("DoEvent", 3f);
				break;
			case 2:
				subStep++;
				CameraToTarget(this.gameObject);
				break;
			case 3:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}//switch
			break;
		//魔方陣生成
		case 3:
			switch(subStep) {
			case 0:
				// FireMagic ends by calling DoEvent, which brings the sequence to subStep 1.
				magicTargetList.Add(playerObj);
				magicTargetList.Add(objList[0]);
				MagicMotion();
				subStep++;
				break;
			case 1:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2);
				break;
			}//switch
			break;
		//魔法攻撃
		case 4:
			switch(subStep) {
			case 0:
				player.Animate("idle_battle", 0.2f);
				objList[0].GetComponent<Animator>().Play("idle_battle");
				dataSet.PlaySound("cloth_1");
				Invoke("DoEvent", 0.5f);
				subStep++;
				break;
			case 1:
				subStep++;
				CameraToPlayer();//なんか移動が終わるごとにカメラ量調整が起動するのでここで未調整放置状態でカメラ移動する
				break;
			case 2:
				MoveToPoint(objList[0], GameObject.Find("eventPoint_2").transform.position, 1.3f);
				objList[0].GetComponent<Animator>().Play("attack");
				subStep++;
				break;
			case 3:
				playerObj.GetComponent<Animator>().Play("sitSleep");
				objList[0].GetComponent<Animator>().Play("sitSleep");
				dataSet.PlaySound("punch_1");
				gameObject.GetComponent<FieldEvent>().ShakeScreen(0.5f, 0.04f);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1.4f);
				break;
			}//switch
			break;
		//やられた後
		case 5:
			playerObj.GetComponent<Animator>().Play("idle_battle");
			objList[0].GetComponent<Animator>().Play("idle_battle");
			// Re-enables the agent that MoveToPoint disabled and starts battle music before
			// handing control to FieldEvent; this sequence has no subSteps.
			objList[0].GetComponent<NavMeshAgent>().enabled = true;
			dataSet.PlayBGMSound("bg_battle_1");
			gameObject.GetComponent<FieldEvent>().DoNextEvent();
			break;
		}//switch
	}//DoEvent
	
	
	
	//次の処理を呼びだす
	private void EndEvent () {
		// Clears the eventing flags on PlayCenter and the player, then reloads the FieldEvent.
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		gameObject.GetComponent<FieldEvent>().Reload();
	}//EndEvent

	//イベントの主人公を中心にカメラを移動させる
	private void CameraToPlayer() {
		// Sets an absolute destination, the player's position plus cameraPosR, and makes the
		// player the reference point for the next CameraToTarget.
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}//CameraMoveMain
	//カメラを設置したい場所に移動させる
	//target:移動先に設定したい場所
	private void CameraToTarget(GameObject target) {
		// Shifts the camera by the horizontal offset from the previous target to the new one and
		// keeps its height. Example: previous (0,0,0), new (3,1,4), camera at (0,10,-5) heads to
		// (3,10,-1). If there is no previous target, the player is used.
		if(cameraTarget == null) {cameraTarget = playerObj;}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 pastPos = target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(pastPos.x, 0f, pastPos.z);
		cameraTarget = target;
	}//CameraMoveTarget
	
	//リストに登録した対象に魔方陣を灯す（ついでにsitSleep）
	private void FireMagic() {
		// Seats every target, resets the player's animator from 3.2 back to 1 and spawns magic_1
		// at each target. It then empties the list so the next effect starts fresh and resumes the
		// sequence.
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
	/// The arrival check is switched on 0.1 s later so it does not fire before the agent has
	/// started on its new path.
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
		// Plays the cast animation at 3.2× speed and puts a three-layer magicPlan 0.1 above each
		// target; FireMagic follows 0.7 s later.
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
