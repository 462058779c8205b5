/*
 * Runs a scripted scene around the "bird" object from a per-language text file. Talk lines go to
 * the talk window, and "event:N" lines start numbered actions in DoEvent, which step through
 * subStep stages. Each stage ends by scheduling the next with Invoke, or by starting a camera pan,
 * straight-line move or music fade that Update watches and that calls DoEvent when it finishes.
 * The actions play a magic effect on the bird and change the music. The last one unlocks the home
 * and tent buttons, sets bird mode on the player and passes control to this object's FieldEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Event_sadBlackBird : MonoBehaviour {
	
	string fileName;
	
	DataSet dataSet;
	PlayCenter playCenter;
	GameObject playerObj;
	
	/// <summary>
	/// objList[0] is the bird found in SetEnvironment; MagicMotion, FireMagic and the emotion pops
	/// in DoEvent all act on it.
	/// </summary>
	List<GameObject> objList = new List<GameObject>();
	
	public List<string> eventList = new List<string>();
	TextAsset textAsset;
	
	GameObject mainCamera;
	bool cameraMoving;
	Vector3 cameraDestination;
	
	int eventStep;
	
	GameObject nowTalkWindow;
	GameObject talkWindow;
	
	bool touchLock;
	bool talkOn;
	
	public int nowSpecialEventNum;
	int subStep;
	
	// MoveToPoint
	bool moving;
	/// <summary>
	/// destination, direction, speed and pastDistance are set together by MoveToPoint and read each
	/// frame by Update while moving is true.
	/// </summary>
	public Vector3 destination;
	Vector3 direction;
	float speed;
	
	public string talkingListFile;
	
	GameObject targetObj;
	float pastDistance;
	
	bool volumeDown;
	
	bool skipTalkChecking;
	
	// Use this for initialization
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		fileName = "event_sadBlackBird_" + dataSet.language;
		
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find("player").gameObject;
		// Halts the player's walk before the scene starts.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
		string[] splitedBook = textAsset.ToString().Split('\n');
		for(int i=0; i<splitedBook.Length; i++){
			// eventStep counts only the non-empty lines kept here.
			if(splitedBook[i].Trim().Length > 0){
				eventList.Add(splitedBook[i]);
			}
		}
		
		SetEnvironment();
		ShowEvent();
	}
	
	void CheckSkipTalk_component () {
		
		// Skips forward over talk lines, checking at most 50, to the next "event" line and runs
		// it; if none is found, skipTalkChecking stays set and ShowEvent stays idle.
		if(!touchLock && GetComponent<FieldEvent>()  &&  GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))){
			skipTalkChecking = true;
			for(int i=0; i<50; i++){
				string[] splitedLine = eventList[eventStep].Split(':');
				if(splitedLine[0] != "event"){
					eventStep++;
				}else{
					skipTalkChecking = false;
					ShowEvent();
					break;
				}
			}
		}
		
	}
	
	void ShowEvent () {
		
		if(!skipTalkChecking){
			touchLock = true;
			string[] splitedLine = eventList[eventStep].Split(':');
			if(splitedLine[0] != "event"){
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(splitedLine[1], splitedLine[0]);
				talkOn = true;
				// touchLock is released only after talk lines, so clicks cannot advance while an
				// action's timed stages run.
				Invoke("ReleaseTouchLock", 0.5f);
			}else{
				if(talkOn) playCenter.CloseTalkWindow();
				nowSpecialEventNum = int.Parse(splitedLine[1]);
				DoEvent();
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if(!touchLock && Input.GetMouseButtonUp(0) && eventStep < eventList.Count-1){
			eventStep++;
			ShowEvent();
		}
		
		if(cameraMoving){
			// Eases the camera by 4 * deltaTime of the gap per frame, snaps within 0.01 and
			// continues DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f){
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(moving){
			float distance = Vector3.Distance(targetObj.transform.position, destination);
			// Movement stops within 0.05 of the destination, or as soon as the distance stops
			// shrinking, which catches an overshoot; at speed 0.6 and 60 fps each frame moves
			// 0.01.
			if(distance > 0.05f  &&  pastDistance >= distance){
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}else{
				speed = 0;
				moving= false;
				DoEvent();
			}
		}
		
		if(volumeDown){
			if(dataSet.audio.volume > 0){
				// The volume drops 0.5 per second, so a fade from 1 takes about 2 s; then the
				// sound stops, the volume is restored to 1 and DoEvent runs the next stage.
				dataSet.audio.volume -= 0.5f * Time.deltaTime;
			}else{
				dataSet.StopSound();
				dataSet.audio.volume = 1;
				volumeDown = false;
				DoEvent();
			}
		}
	}
	
	void ReleaseTouchLock () {
		
		touchLock = false;
	}
	
	void SetEnvironment () {
		//EventObjがない場合は不要になる
		objList.Add(GameObject.Find("bird").gameObject);
		
		mainCamera = GameObject.Find("mainCamera").gameObject;
	}
	
	void MoveToPoint (GameObject tObj, Vector3 pos, float sp) {
		targetObj = tObj;
		// The NavMeshAgent is turned off so it does not pull against the direct transform moves in
		// Update; nothing here turns it back on.
		if(targetObj.GetComponent<NavMeshAgent>())
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance  = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	void DoEvent () {
		switch(nowSpecialEventNum){
			case 0:
				switch(subStep){
					case 0:	// 魔法を使う（見た目）
						MagicMotion();
						subStep = 1;
						// FireMagic runs 1 s after MagicMotion, inside this 3 s wait, so stage 1
						// begins after the hit has played.
						Invoke("DoEvent", 3f);
						break;
					case 1:
						playCenter.ShowEmotionPop(objList[0], 1);
						objList[0].GetComponent<Animation>().Play("idle");
						
						playerObj.GetComponent<Player_play>().nowAnimationName = string.Empty;	// 一度アニメーション終了させる
						playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
						
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 1: // 小鳥になる
				switch(subStep){
					case 0:
						subStep++;
						// Stage 1 is run by Update once the fade reaches zero.
						volumeDown = true;
						break;
					case 1:
						subStep = 0;
						dataSet.audio.volume = 1;
						eventStep++;
						// During this 1 s delay touchLock is still set from the event line, so
						// clicks do nothing.
						Invoke("ShowEvent", 1f);
						break;
				}
				break;
			case 2: // さびしい小鳥
				dataSet.PlayBGMSound("bg_sad");
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			case 3: // 一言
				dataSet.StopSound();
				eventStep++;
				ShowEvent();
				break;
			case 4: // 話す
				switch(subStep){
					case 0:	// 魔力帰還魔法を使う
						MagicMotion();
						subStep = 1;
						Invoke("DoEvent", 3f);
						break;
					case 1:
						playCenter.ShowEmotionPop(objList[0], 1);
						objList[0].GetComponent<Animation>().Play("idle");
						
						playerObj.GetComponent<Player_play>().nowAnimationName = string.Empty;	// 一度アニメーション終了させる
						playerObj.GetComponent<Player_play>().Animate("idle", 0.2f);
						
						subStep = 0;
						eventStep++;
						ShowEvent();
						break;
				}
				break;
			case 5:
				playCenter.lockToHome = false;
				playCenter.lockTent = false;
				// Re-enables the home and tent buttons in the status window along with the
				// matching lock flags on PlayCenter and DataSet.
				GameObject.Find("StatusWindow/Panel/button_toHome").GetComponent<Button>().interactable = true;
				GameObject.Find("StatusWindow/Panel/button_tent").GetComponent<Button>().interactable = true;
				dataSet.lockingTendAndGoHome = false;
				dataSet.switchList[184] = true;	// tentAndGoHomeはタップ可能
				dataSet.switchList[182] = false;
				// Bird mode is flagged in DataSet and applied to the player before the info popup
				// and field music, and FieldEvent then moves on.
				dataSet.birding = true;
				playerObj.GetComponent<Player_play>().SetBird();
				playCenter.ShowInfoPopWindow(25); // 変身できる
				dataSet.PlayBGMSound("bg_field_1");
				GetComponent<FieldEvent>().DoNextEvent();
				break;
		}
	}
	
	void CameraToPlayer () {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	void CameraToTarget (GameObject target) {
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// Pans by the horizontal offset from the player to the target, ignoring height: a diff of
		// (3, 2, -1) moves the camera by (3, 0, -1).
		Vector3 diff = target.transform.position - playerObj.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(diff.x, 0, diff.z);
	}
	
	void FireMagic () {
		if(GameObject.Find("bHead_1")) Destroy(GameObject.Find("bHead_1").gameObject);
		objList[0].GetComponent<Animation>().Play("lose");
		
		playerObj.GetComponent<Animator>().speed = 1.0f;
		playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[69]);
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, objList[0].transform.position, Quaternion.Euler(270f, 0, 0));
	}
	
	void MagicMotion () {
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed = 2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		
		// The circle prefab is spawned 0.1 above the bird, rotated 270 degrees about X, and each
		// of its three child planes gets its own texture.
		GameObject magicObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, objList[0].transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
		magicObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		magicObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		magicObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke("FireMagic", 1);
	}
}
