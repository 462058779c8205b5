/*
 * Plays a scripted village cutscene. A language-specific text resource is split into lines, and
 * each line is either shown in the talk window or, when it reads "event:N", runs numbered sequence
 * N in DoEvent. Clicks step through talk lines. Event sequences advance themselves: DoEvent is
 * re-entered through Invoke delays, or from Update when a camera glide, object move or agent move
 * finishes. Progress lives in shared fields: eventStep picks the text line, nowSpecialEventNum and
 * subStep pick the DoEvent branch, and objList holds spawned characters in creation order. The
 * last sequence sets a DataSet switch and loads another scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_village_1 : MonoBehaviour {
		
	string fileName; // 파일명
	DataSet dataSet; // 데이타셋 스크립트
	PlayCenter playCenter; // 플레이센터 스크립트
	GameObject playerObj; // 플레이어 오브젝트
	TextAsset textAsset; // 텍스트에셋형 변수
	/// <summary>
	/// Each entry is one non-blank line, either "name:text" for talk or "event:" followed by an
	/// integer, and eventStep indexes it.
	/// </summary>
	public List<string> eventList = new List<string>(); // 이벤트 내용이 저장되는 리스트
	/// <summary>
	/// DoEvent addresses entries by index. Jude becomes 0 in event 1, temar becomes 1 in event 3,
	/// and gods_0 to gods_4 become 2 to 6 in event 13, so events must run in file order.
	/// </summary>
	List<GameObject> objList = new List<GameObject>(); // 생성된 오브젝트들을 캐싱해두는 리스트
	
	GameObject mainCamera; // 메인카메라 변수
	
	bool cameraMoving; // 카메라가 이동중일 때 true
	Vector3 cameraDestination; // 카메라 목표지점
	int eventStep; // 이벤트 진행도를 체크하는 변수
	GameObject nowTalkWindow; // 현재 대화창 오브젝트
	GameObject talkWindow; // 기본 대화창 오브젝트
	bool touchLock; // 이벤트 진행중 터치 입력을 막는 스위치
	bool talkOn; // 대화창이 켜져있을 때 true
	public int nowSpecialEventNum; // 현재 실행 중인 이벤트 번호
	/// <summary>
	/// Every sequence resets this to 0 before moving eventStep on, so the next sequence starts at
	/// its own first step.
	/// </summary>
	int subStep; // 세부적 진행 스텝 체크 변수
	
	bool moving; // 오브젝트가 이동중일 때 true
	public Vector3 destination; // 이동 목표지점
	Vector3 direction; // 이동 방향
	float speed; // 이동속도
	
	public string talkingListFile; // 대화텍스트 파일
	
	GameObject targetObj; // 이동시킬 오브젝트
	
	Vector3 iniPos; // 처음위치 백업용 (1)
	Vector3 iniPos2; // 처음위치 백업용 (2)
	GameObject magicTarget; // 대상 마법 이펙트용 타겟 오브젝트
	GameObject agentMoveTarget; // 네비매시 에이전트 무브대상
	bool agentMoving; // 네비 에이전트가 이동중일시 true
	GameObject cameraTarget; // 카메라가 추적할 타겟
	bool volumeDown; // 사운드 볼륨이 서서히 줄어드는 연출을 위해 사용되는 변수
	bool cameraOut; // 카메라를 내보낼 때 쓰임
	Vector3 iniCameraPos; // 카메라 초기 위치 백업
	Vector3 afterCameraPos; // 카메라를 내보낸 후의 카메라 위치 백업
	bool zoom; // 카메라 이동 중 화면 줌인 연출을 위해 사용
	float cameraHeight; // 카메라 오프셋
	bool darkStart; // 화면을 어둡게 만들 때 사용되는 변수
	/// <summary>
	/// Seeded by MoveToPoint. Update stops the move once the distance stops shrinking, which
	/// catches an overshoot past the destination.
	/// </summary>
	float pastDistance; // 선택 오브젝트와 목표지점까지의 이전 거리
	bool skipTalkChecking; // 해당 after 이벤트를 진행 중인지를 체크할 때 사용되는 스위치 변수

	/// <summary>
	/// Builds eventList, caches the camera and shows entry 0. Resources.Load returns null if the
	/// language-specific file is absent, and the next line then fails.
	/// </summary>
	void Start () {
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		
		fileName = "event_village_1_"+dataSet.language;
		playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
		playerObj = GameObject.Find ("player").gameObject;
		playCenter.movingCheck = false; // 무브 체크 기능이 개입한 mp감소를 막기 위해 잠깐 꺼둔다
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position; // 이동 제지
		
		textAsset = (TextAsset)Resources.Load("SpecialEvent/"+fileName, typeof(TextAsset) );
		// Splitting on '\n' leaves a trailing '\r' on lines from CRLF files. Whitespace-only lines
		// are dropped, so eventStep counts only real entries.
		string[] tempTalkList = textAsset.ToString().Split('\n');
		
		for(int i = 0;i < tempTalkList.Length;i++) {
			if(tempTalkList[i].Trim().Length > 0) {
				eventList.Add(tempTalkList[i]);
			}			
		}
		
		SetEnvironment();  // 장면에 필요한 것들 세팅하는 함수
		ShowEvent(); // 이벤트 진행을 시작시킴
 	}
	
	/// <summary>
	/// Fast-forwards past talk lines up to the next event line, but only when this object's
	/// FieldEvent lists this event at its current step and no line is locked.
	/// </summary>
	void CheckSkipTalk_component() { // 이벤트들을 이미 진행 중인지 확인 후 해당되는 대화를 건너뜀
		
		// Substring drops "event" and the last three characters of fileName. For a two-character
		// language value, fileName has 18 characters, and this takes 10 from index 5:
		// "_village_1".
		if(!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8))) { // 현재 이벤트 단계에 이 이벤트가 포함된 경우
		
			// While this flag is set, ShowEvent does nothing, so pending Invoke calls cannot show
			// lines during the scan.
			skipTalkChecking = true;
			// The scan stops at the first event line and runs it. If none turns up within 50
			// entries, the flag stays set and ShowEvent stays blocked.
			for(int i=0;i<50;i++) {
				string[] tempText = eventList[eventStep].Split(':');			
				if(tempText[0] != "event") { // 대화 부분일 경우
					eventStep++; // 다음 단계로 넘어감
				} else {
					skipTalkChecking = false;
					ShowEvent(); // 다음 이벤트 진행
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Shows entry eventStep, or runs it when it is an event line. Every sequence ends by calling
	/// this, directly or through Invoke, after advancing eventStep.
	/// </summary>
	void ShowEvent() { // 이벤트 대화창 띄우기
		
		if(!skipTalkChecking) {
			touchLock = true;
			// Only field 1 is shown, so any text after a second colon is not displayed.
			string[] tempText = eventList[eventStep].Split(':');
			
			if(tempText[0] != "event") { // 대화 부분일 경우
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow(tempText[1], tempText[0]);
				talkOn = true;
				// Clicks in the first half second after a line appears are ignored.
				Invoke("ReleaseTouchLock", 0.5f);
			} else { // 이벤트 발생 부분일 경우
				// On this branch touchLock stays true, so clicks cannot advance until the sequence
				// reaches the next talk line.
				if(talkOn) {
					playCenter.CloseTalkWindow();
				}
				// int.Parse tolerates the trailing '\r' of a CRLF file, since it allows trailing
				// white space. Any other non-number throws.
				nowSpecialEventNum = int.Parse(tempText[1]);
				DoEvent(); // 이벤트 실행
			}
		}
	}
	
	
	void Update () {
		
		if(!touchLock && Input.GetMouseButtonUp(0)) { // 마우스 클릭 발생했고 다음 이벤트로 넘어갈 수 있는 상태일 경우
		
			// On the last entry a click does nothing, so from there the scene moves on only
			// through DoEvent.
			if(eventStep < eventList.Count - 1) {
				eventStep++;
				ShowEvent(); // 다음 이벤트 실행
			}
		}
		
		// Camera glide started by CameraToTarget or CameraToPlayer. When it arrives, DoEvent runs
		// the next substep.
		if(cameraMoving) {
			if(zoom) { // 줌인
				// Zoom shrinks the view by 0.1 per frame, in parallel with the glide, until the
				// size reaches 1 or less.
				if(mainCamera.camera.orthographicSize > 1f) {
					mainCamera.camera.orthographicSize -= 0.1f;
				} else {
					zoom = false;
				}
			}
			// Each frame covers 4·deltaTime of the remaining gap. At 60 fps that is about 6.7
			// percent, so the approach slows and the snap below is needed to finish.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4f;
			if(Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f) {
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent();
			}
		}
		
		if(moving) { // target이 목표지점으로 이동 중일때
			
			float thisDistance = Vector3.Distance(targetObj.transform.position, destination);
			// Both tests are needed. At speed 7 and 60 fps each step is about 0.117, so it can
			// jump over the 0.05 radius, and the growing distance then ends the move.
			if(thisDistance > 0.05f && pastDistance >= thisDistance) {
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			} else {
				speed = 0f;
				moving = false;
				DoEvent();
			}
		}
		
		// Set only 0.1 s after AgentMove picks a destination. An exact zero remaining distance is
		// read as arrival.
		if(agentMoving && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0f) { // 네비매쉬 에이전트가 이동을 마친시점
			DoEvent();
			agentMoving = false;
		}
		
		if(volumeDown) { // 사운드 볼륨이 계속 서서히 낮아지다가 0이 됨
			if(dataSet.audio.volume > 0.05f) {
				// Volume shrinks 5 percent per frame. From 1.0 it passes 0.05 after about 59
				// frames, and then it is forced to 0.
				dataSet.audio.volume *= 0.95f;
			} else {
				dataSet.audio.volume = 0f;
				volumeDown = false;
			}
		}
		
		// Lifts the camera 0.1 per frame up to height 4.4 and widens it by 0.1 per frame. It ends
		// only when the size reaches 3, and it records the position that event 9 later restores.
		if(cameraOut) {
			if(mainCamera.transform.position.y < 4.4f) {
				mainCamera.transform.position += new Vector3(0f, 0.1f, 0f);
			}
			if(mainCamera.camera.orthographicSize < 3f) {
				mainCamera.camera.orthographicSize += 0.1f;
			} else {
				cameraOut = false;
				afterCameraPos = mainCamera.transform.position;
			}
		}
		
		if(darkStart) {
			// Only element 0's red value decides when darkening stops for every element. Starting
			// from white, as event 0 sets it, red reaches 0.4 after about 60 frames.
			for(int i=0;i<playCenter.fieldMapping.Length;i++) {
				if(playCenter.fieldMapping[0].color.r > 0.4f) {
					playCenter.fieldMapping[i].color -= new Color(0.01f, 0.01f, 0.006f, 1f);
				} else {
					darkStart = false;
				}
			}
		}
	}
	
	void ReleaseTouchLock() { // 이벤트 터치잠금을 잠시 후 제거함
		touchLock = false;
	}
	
	void SetEnvironment() { // 장면에 필요한 것들 세팅함
		mainCamera = GameObject.Find("mainCamera").gameObject; // 메인카메라
		iniCameraPos = mainCamera.transform.position; // 카메라 초기 위치 기록
	}
	
	/// <summary>
	/// Update performs the move, one move at a time, since targetObj, destination and speed are
	/// shared. A second call replaces the first. On arrival DoEvent runs.
	/// </summary>
	void MoveToPoint(GameObject tObj, Vector3 pos, float sp) { // 이벤트 오브젝트를 목표지점으로 이동시키는 함수
		targetObj = tObj;
		// An enabled NavMeshAgent would keep driving the transform and fight the manual steps.
		if(targetObj.GetComponent<NavMeshAgent>()) { // 네비매시 기능이 있을 경우엔 꺼준다
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		// The direction is fixed here, not re-aimed each frame. An overshoot is caught through
		// pastDistance rather than by turning back.
		direction = (destination - targetObj.transform.position).normalized;
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}
	
	/// <summary>
	/// Each case is one numbered sequence from the text file, with subStep as its progress. A case
	/// either schedules itself again with Invoke or waits for Update to call it when a move or
	/// glide ends.
	/// </summary>
	void DoEvent() { // 세부적인 이벤트 함수
		
		switch(nowSpecialEventNum) {
		case 0: // 플레이어의 모습이 사라지고 장면이 서서히 어두워짐
			switch(subStep) {
			case 0:
				// Forces full brightness so the darkening in step 1 always starts from white.
				for(int i=0;i<playCenter.fieldMapping.Length;i++) {
					playCenter.fieldMapping[i].color = new Color(1f, 1f, 1f, 1f); // 장면 밝기 설정 초기화
				}
				Destroy(GameObject.Find("RightUpPanel").gameObject);
				playerObj.GetComponent<Player_play>().enabled = false;
				playerObj.GetComponent<Animator>().enabled = false;
				Destroy(playerObj.transform.Find("lightCircle").gameObject);
				Destroy(playerObj.transform.Find("lightShadow").gameObject);
				Destroy(playerObj.transform.Find("Bip001").gameObject);
				Destroy(playerObj.transform.Find("body").gameObject);
				Destroy(playerObj.transform.Find("hair").gameObject);
				Destroy(playerObj.transform.Find("hat").gameObject);
				Destroy(playerObj.transform.Find("head").gameObject);
				Destroy(playerObj.transform.Find("robe").gameObject);
				Destroy(playerObj.transform.Find("skirt").gameObject);
				Destroy(playerObj.transform.Find("birdPoint").gameObject);
				Destroy(playerObj.transform.Find("headPoint").gameObject);
				Destroy(playerObj.transform.Find("smog").gameObject);
				Destroy(playerObj.transform.Find("bird").gameObject);
				Destroy(playerObj.transform.Find("shadow").gameObject);
				subStep++;
				Invoke("DoEvent", 4f);
				break;
			case 1:
				darkStart = true;
				subStep = 0;
				eventStep++;
				GameObject.Find("npc_ini").transform.rotation = Quaternion.Euler(0, 220, 0);
				playCenter.ShowEmotionPop(GameObject.Find("npc_ini").gameObject, 1);
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 1: // 주드의 등장 -> 주드가 내려앉으며 카메라가 빠지고 착지 후 화면이 흔들림
			switch(subStep) {
			case 0:
				// Jude spawns 2 units above eventPoint_0. The move below drops it back onto the
				// point, and arrival runs step 1.
				GameObject jude = Instantiate(Resources.Load("Play/Warrior/warrior_jude") as GameObject, GameObject.Find("eventPoint_0").transform.position + new Vector3(0,2,0), Quaternion.Euler(0,90,0)) as GameObject;
				jude.name = "jude";
				jude.GetComponent<Animation>().Play("takeOff");
				subStep++;
				objList.Add(jude);
				cameraOut = true;
				MoveToPoint(objList[0], objList[0].transform.position + new Vector3(0,-2,0), 7f);
				break;
			case 1:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(2f, 0.03f);
				dataSet.PlaySound("explosion_2");
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 2:
				// Stops any volume fade and restores full volume before the battle music starts.
				volumeDown = false;
				dataSet.audio.volume = 1f;
				dataSet.PlayBGMSound("bg_battle_1");
				objList[0].GetComponent<Animation>().CrossFade("idle", 0.2f);
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 2: // 주드의 불 공격 연출
			switch(subStep) {
			case 0:
				objList[0].GetComponent<Animation>().Play("fire");
				subStep++;
				Invoke("DoEvent", 1.3f);
				break;
			case 1:
				GameObject.Find("judeFire").GetComponent<ParticleSystem>().Play();
				dataSet.PlaySound("fire_1");
				subStep++;
				Invoke("DoEvent", 0.2f);
				break;
			case 2:
				GameObject.Find("fireLight").GetComponent<Light>().enabled = true;
				Instantiate(Resources.Load("Effect/bigBlast") as GameObject, GameObject.Find("firePoint").transform.position, Quaternion.identity);
				dataSet.PlaySound("explosion_1");
				GameObject.Find("firePoint").GetComponent<ParticleSystem>().Play();
				subStep++;
				Invoke("DoEvent", 0.8f);
				break;
			case 3:
				GameObject.Find("judeFire").GetComponent<ParticleSystem>().Stop();
				subStep++;
				Invoke("DoEvent", 0.2f);
				break;
			case 4:
				objList[0].GetComponent<Animation>().CrossFade("idle", 0.2f);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 3: // 템아의 첫번째 등장 -> 템아가 날아옴 (카메라 이동 추가)
			switch(subStep) {
			case 0:
				GameObject temar = Instantiate(Resources.Load("Play/Warrior/warrior_41") as GameObject, GameObject.Find("eventPoint_1").transform.position + new Vector3(0,2,0), Quaternion.Euler(0,270,0)) as GameObject;
				temar.name = "temar";
				temar.GetComponent<Animation>().Play("downAttack");
				subStep++;
				objList.Add(temar);
				cameraOut = true;
				// Same drop as jude. Temar takes objList slot 1.
				MoveToPoint(objList[1], objList[1].transform.position + new Vector3(0,-2,0), 7f);
				break;
			case 1:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(1f, 0.02f);
				dataSet.PlaySound("explosion_2");
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				objList[1].GetComponent<Animation>().CrossFade("idle2", 0.2f);
				// The camera itself moves through MoveToPoint at speed 1, so its arrival, not a
				// timer, runs step 3.
				MoveToPoint(mainCamera, GameObject.Find("cameraPoint_1").transform.position, 1f);
				subStep++;
				break;
			case 3:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 4: // 주드와 템아가 충돌 -> 둘이 부닥쳐 터짐
			switch(subStep) {
			case 0:
				objList[0].GetComponent<Animation>().CrossFade("bodyCrash", 0.2f);
				objList[1].GetComponent<Animation>().CrossFade("bodyCrash", 0.2f);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 1:
				dataSet.PlaySound("explosion_3");
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 5: // 각각 4개의 신과 만남
			switch(subStep) {
			case 0:
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 3f); // 화면 밝아지기 효과
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f; // 화면이 하얗게 변하게만 함
				volumeDown = true;
				playerObj.GetComponent<NavMeshAgent>().enabled = false;
				Invoke("DoEvent", 3f);
				subStep++;
				break;
			case 1:
				volumeDown = false;
				mainCamera.camera.backgroundColor = new Color(0f,0f,0f,1f);
				// Parenting the camera to the player before ShowGod moves the player makes the
				// camera follow each teleport at the same offset.
				mainCamera.transform.SetParent(playerObj.transform);
				dataSet.PlayBGMSound("ed4_pr");
				dataSet.audio.volume = 1f;
				mainCamera.transform.position = iniCameraPos;
				mainCamera.camera.orthographicSize = 1f;
				// Events 6, 7 and 8 repeat this pattern with gods 1, 3 and 4.
				ShowGod(0);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 6:
			switch(subStep) {
			case 0:
				playCenter.WhiteScreenEffect(0.04f, 0.05f, 1f); // 화면 밝아지기 효과
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f; // 화면이 하얗게 변하게만 함
				Invoke("DoEvent", 1f);
				subStep++;
				break;
			case 1:
				ShowGod(1);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 7:
			switch(subStep) {
			case 0:
				playCenter.WhiteScreenEffect(0.04f, 0.05f, 1f); // 화면 밝아지기 효과
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f; // 화면이 하얗게 변하게만 함
				Invoke("DoEvent", 1f);
				subStep++;
				break;
			case 1:
				ShowGod(3);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 8:
			switch(subStep) {
			case 0:
				playCenter.WhiteScreenEffect(0.04f, 0.05f, 1f); // 화면 밝아지기 효과
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f; // 화면이 하얗게 변하게만 함
				Invoke("DoEvent", 1f);
				subStep++;
				break;
			case 1:
				ShowGod(4);
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 9:
			switch(subStep) {
			case 0:
				playCenter.WhiteScreenEffect(0.04f, 0.05f, 3f); // 화면 밝아지기 효과
				GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0f; // 화면이 하얗게 변하게만 함
				Invoke("DoEvent", 3f);
				subStep++;
				break;
			case 1:
				// Unparents the camera and puts back the position recorded when the cameraOut
				// widening finished.
				mainCamera.transform.SetParent(null);
				mainCamera.transform.position = afterCameraPos;
				mainCamera.camera.orthographicSize = 3f;
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 2:
				subStep = 0;
				eventStep++;
				ShowEvent();
				break;
			}
			break;
		case 10:
			switch(subStep) {
			case 0:
				dataSet.PlaySound("explosion_3");
				objList[0].GetComponent<Animation>().CrossFade("fire", 0.5f);
				objList[1].GetComponent<Animation>().Play("idle3");
				subStep++;
				Invoke("DoEvent", 1.3f);
				break;
			case 1:
				GameObject.Find("judeFire").GetComponent<ParticleSystem>().Play();
				dataSet.PlaySound("fire_1");
				subStep++;
				Invoke("DoEvent", 0.2f);
				break;
			case 2:
				Instantiate(Resources.Load("Effect/bigBlast") as GameObject, GameObject.Find("firePoint").transform.position, Quaternion.identity);
				Instantiate(Resources.Load("Effect/bigBlast") as GameObject, GameObject.Find("firePoint2").transform.position, Quaternion.identity);
				Instantiate(Resources.Load("Effect/bigBlast") as GameObject, GameObject.Find("firePoint3").transform.position, Quaternion.identity);
				Destroy(GameObject.Find("npc_1").gameObject);
				Destroy(GameObject.Find("npc_2").gameObject);
				Destroy(GameObject.Find("npc_3").gameObject);
				Destroy(GameObject.Find("npc_ini").gameObject);
				dataSet.PlaySound("explosion_1");
				GameObject.Find("firePoint2").GetComponent<ParticleSystem>().Play();
				GameObject.Find("firePoint3").GetComponent<ParticleSystem>().Play();
				dataSet.PlaySound("explosion_1");
				GameObject.Find("firePoint").GetComponent<ParticleSystem>().Play();
				GameObject.Find("firePoint_4").GetComponent<Light>().enabled = true;
				objList[1].GetComponent<Animation>().CrossFade("idle", 0.2f);
				subStep++;
				// Pushes temar 2 units along x at speed 6. Arrival runs step 3, which stops the
				// fire.
				MoveToPoint(objList[1], objList[1].transform.position + new Vector3(2,0,0), 6f);
				break;
			case 3:
				GameObject.Find("judeFire").GetComponent<ParticleSystem>().Stop();
				subStep++;
				Invoke("DoEvent", 0.8f);
				break;
			case 4:
				objList[0].GetComponent<Animation>().CrossFade("idle", 0.2f);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 11:
			switch(subStep) {
			case 0:
				objList[0].GetComponent<Animation>().Play("fire2");
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 1:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 0.5f);
				break;
			}
			break;
		case 12:
			switch(subStep) {
			case 0:
				dataSet.PlaySound("warp_1");
				GameObject asEffect = Instantiate(Resources.Load("Effect/bigBlast3") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.identity) as GameObject;
				asEffect.name = "asEffect";
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 1:
				GameObject aEffect = Instantiate(Resources.Load("Effect/aimHardEffect") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.identity) as GameObject;
				aEffect.name = "aEffect";
				dataSet.PlaySound("ice_1");
				objList[0].GetComponent<Animation>().CrossFade("sturn_0", 0.2f);
				// This step resets subStep and ends the sequence, so the next call starts at step
				// 0.
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			case 2:
				objList[0].GetComponent<Animation>().Play("lose");
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 13: // 신들 출현
			switch(subStep) {
			case 0:
				// CameraToTarget measures each glide from cameraTarget, so the first glide is
				// taken relative to iniPos.
				cameraTarget = GameObject.Find("iniPos");
				cameraHeight = 2f;
				CameraToTarget(GameObject.Find("godPoint_0"));
				subStep++;
				zoom = true;
				break;
			case 1:
				dataSet.PlaySound("warp_1");
				GameObject gods_0 = Instantiate(Resources.Load("Play/Etc/god_0") as GameObject, GameObject.Find("godPoint_0").transform.position, Quaternion.identity) as GameObject;
				gods_0.name = "gods_0";
				gods_0.transform.LookAt(GameObject.Find("godPoint_center").transform.position);
				objList.Add(gods_0);
				subStep++;
				Invoke("DoEvent", 1f);
				// The 2-unit height only affected the destination already computed, so later
				// glides use no height offset.
				cameraHeight = 0f;
				break;
			case 2:
				subStep++;
				CameraToTarget(GameObject.Find("godPoint_1"));
				break;
			case 3:
				GameObject gods_1 = Instantiate(Resources.Load("Play/Etc/god_1") as GameObject, GameObject.Find("godPoint_1").transform.position, Quaternion.identity) as GameObject;
				gods_1.name = "gods_1";
				objList.Add(gods_1);
				gods_1.transform.LookAt(GameObject.Find("godPoint_center").transform.position);
				subStep++;
				Invoke("DoEvent", 1f);
				dataSet.PlaySound("warp_1");
				break;
			case 4:
				subStep++;
				CameraToTarget(GameObject.Find("godPoint_2"));
				break;
			case 5:
				GameObject gods_2 = Instantiate(Resources.Load("Play/Etc/god_2") as GameObject, GameObject.Find("godPoint_2").transform.position, Quaternion.identity) as GameObject;
				gods_2.name = "gods_2";
				gods_2.transform.LookAt(GameObject.Find("godPoint_center").transform.position);
				objList.Add(gods_2);
				subStep++;
				Invoke("DoEvent", 1f);
				dataSet.PlaySound("warp_1");
				break;
			case 6:
				subStep++;
				CameraToTarget(GameObject.Find("godPoint_3"));
				break;
			case 7:
				GameObject gods_3 = Instantiate(Resources.Load("Play/Etc/god_3") as GameObject, GameObject.Find("godPoint_3").transform.position, Quaternion.identity) as GameObject;
				gods_3.name = "gods_3";
				gods_3.transform.LookAt(GameObject.Find("godPoint_center").transform.position);
				objList.Add(gods_3);
				subStep++;
				Invoke("DoEvent", 1f);
				dataSet.PlaySound("warp_1");
				break;
			case 8:
				subStep++;
				CameraToTarget(GameObject.Find("godPoint_4"));
				break;
			case 9:
				GameObject gods_4 = Instantiate(Resources.Load("Play/Etc/god_4") as GameObject, GameObject.Find("godPoint_4").transform.position, Quaternion.identity) as GameObject;
				gods_4.name = "gods_4";
				gods_4.transform.LookAt(GameObject.Find("godPoint_center").transform.position);
				objList.Add(gods_4);
				subStep++;
				Invoke("DoEvent", 1f);
				dataSet.PlaySound("warp_1");
				break;
			case 10:
				// A negative height lowers the destination and shifts it by -1 in x. cameraOut
				// widens the view during the same glide.
				cameraHeight = -2f;
				subStep++;
				cameraOut = true;
				CameraToTarget(GameObject.Find("eventPoint_5"));
				break;
			case 11:
				cameraHeight = 0f;
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 2f);
				break;
			}
			break;
		case 14:
			switch(subStep) {
			case 0:
				GameObject dEffect = Instantiate(Resources.Load("Effect/durokEffect") as GameObject, GameObject.Find("eventPoint_6").transform.position, Quaternion.identity) as GameObject;
				dEffect.name = "dEffect";
				dataSet.PlaySound("explosion_2");
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.5f, 0.05f);
				objList[0].GetComponent<Animation>().Play("sturn_1");
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 1:
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 15:
			switch(subStep) {
			case 0:
				GameObject tEffect = Instantiate(Resources.Load("Effect/tEffect") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.Euler(270,0,0)) as GameObject;
				tEffect.name = "tEffect";
				dataSet.PlaySound("explosion_3");
				subStep++;
				Invoke("DoEvent", 0.5f);
				break;
			case 1:
				GameObject tsEffect = Instantiate(Resources.Load("Effect/bigBlast2") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.identity) as GameObject;
				tsEffect.name = "tsEffect";
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.5f, 0.05f);
				dataSet.PlaySound("thunder_1");
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 16:
			switch(subStep) {
			case 0:
				GameObject mEffect = Instantiate(Resources.Load("Effect/mEffect") as GameObject, GameObject.Find("eventPoint_0").transform.position, Quaternion.identity) as GameObject;
				mEffect.name = "mEffect";
				dataSet.PlaySound("warp_1");
				playCenter.WhiteScreenEffect(0.01f, 0.04f, 2f); // 화면 밝아지기 효과
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 1:
				subStep++;
				Invoke("DoEvent", 1f);
				break;
			case 2:
				for(int i=0;i<playCenter.fieldMapping.Length;i++) {
					playCenter.fieldMapping[i].color = new Color(1f, 1f, 1f, 1f); // 장면 밝기 설정 초기화
				}
				Destroy(GameObject.Find("mEffect").gameObject);
				// Destroying jude leaves its slot in objList, so the indices of later entries do
				// not shift.
				Destroy(objList[0]);
				Destroy(GameObject.Find("eventPoint_0").gameObject);
				Destroy(GameObject.Find("aEffect").gameObject);
				Destroy(GameObject.Find("dEffect").gameObject);
				subStep = 0;
				eventStep++;
				Invoke("ShowEvent", 1f);
				break;
			}
			break;
		case 17:
			switch(subStep) {
			case 0:
				subStep++;
				Invoke("DoEvent", 2f);
				break;
			case 1:
				dataSet.PlaySound("warp_1");
				playCenter.WhiteScreenEffect(0.005f, 0.04f, 5f);
				Invoke("DoEvent", 5f);
				subStep++;
				break;
			case 2:
				// Sets switch 138 in DataSet, resets progress and loads the LastHill scene.
				dataSet.switchList[138] = true;
				subStep = 0;
				eventStep = 0;
				dataSet.noMapName = true;
				playCenter.MoveToScene("LastHill");
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// Teleports the player to pos_i and spawns god_i there, turned 180 degrees. The camera,
	/// parented in event 5, follows the player.
	/// </summary>
	void ShowGod(int i) { // 해당 신 출현
		playerObj.transform.position = GameObject.Find("pos_"+i).transform.position;
		dataSet.PlaySound("warp_1");
		GameObject god_i = Instantiate(Resources.Load("Play/Etc/god_"+i) as GameObject, playerObj.transform.position, Quaternion.Euler(0,180,0)) as GameObject;
		god_i.name = "god_"+i;
	}
	
	/// <summary>
	/// Hands control back: clears the eventing flags on PlayCenter and the player, and reloads the
	/// FieldEvent on this object.
	/// </summary>
	void EndEvent() { // 이벤트 종료
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload();
	}
	
	/// <summary>
	/// Glides to the player position plus the player's camera offset. cameraDontMove keeps
	/// Player_play from moving the camera during the glide.
	/// </summary>
	void CameraToPlayer() { // 카메라를 플레이어 위치로 이동시킴
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}
	
	/// <summary>
	/// Glides the camera by the offset between the previous target and the new one, then makes the
	/// new one the reference for the next call. With no previous target, the player is the
	/// reference.
	/// </summary>
	void CameraToTarget(GameObject target) { // 카메라를 target 오브젝트 위치로 이동시킴
		if(cameraTarget == null) {
			cameraTarget = playerObj;
		}
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		Vector3 targetPos = target.transform.position - cameraTarget.transform.position;
		// Height difference dy is moved into x and z by half each, and cameraHeight lifts y and
		// adds half of itself to x. From (0,0,0) to (4,1,2) with height 0, the camera moves (3.5,
		// 0, 2.5).
		cameraDestination = mainCamera.transform.position + new Vector3(targetPos.x - targetPos.y * 0.5f + cameraHeight * 0.5f, cameraHeight, targetPos.z + targetPos.y * 0.5f);
		cameraTarget = target;
	}
	
	/// <summary>
	/// Re-enables the agent if MoveToPoint turned it off, then sets its destination. Update reports
	/// arrival once the switch below is on.
	/// </summary>
	void AgentMove(GameObject target, Vector3 pos) { // 네비매시 에이전트를 특정 지점으로 이동시킴
		if(!target.GetComponent<NavMeshAgent>().enabled) {
			target.GetComponent<NavMeshAgent>().enabled = true;
		}
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The 0.1 s delay gives the agent a moment after the destination is set before the
		// zero-distance check begins.
		Invoke("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn() {
		agentMoving = true;
	}
}
