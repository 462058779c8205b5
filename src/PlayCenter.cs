/*
 * Runs a field scene: Awake builds the HUD panels under the canvas, spawns the player and wires
 * the buttons, then Update turns held taps into pathfinding moves, counts down the autosave and
 * idle-chatter timers, and keeps the speech bubble and minimap over the player. Most game state
 * lives in the shared DataSet component, which is read for the spawn point, switches, items and
 * gold and written back before saves and scene changes. Modal UI is tracked by a stack of panels
 * in panelList plus the eventing and hidingMainUI flags, and the tap-to-move path checks all of
 * them; EventStart and EventEnd set and clear them as a pair. Timed sequences such as tents, warps
 * and sport minigames chain their steps with Invoke delays and end by handing a scene name to a
 * black screen panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A single MonoBehaviour that owns the field scene's HUD, player spawn, modal panels and timed
/// event chains; it reaches other objects mostly through GameObject.Find, SendMessage and Invoke by
/// method name, so renaming a scene object or one of these methods silently breaks those links.
/// </summary>
public class PlayCenter : MonoBehaviour {
	/// <summary>
	/// Shared game state component, found by name in Awake; many methods read or write it, so
	/// nothing here may run before Awake has assigned it.
	/// </summary>
	private DataSet dataSet;
	/// <summary>
	/// True while a scripted event, warp, pause or short popup owns control; Update skips
	/// tap-to-move, autosave, chatter and the Escape prompt while it is set.
	/// </summary>
	public bool eventing = false;

	private GameObject miniTalkBox;

	private GameObject talkWindow;			//대화창 프리팹.
	private GameObject infoPopWindow;		//정보팝업창 프리팹.
	public GameObject mother;				//기본창.

	private GameObject playerObj;			//플레이어 오브젝트.
	public Player_play player;				//플레이어.
	private Camera mainCamera;				//메인 카메라.
	/// <summary>
	/// Screen.height divided by 392, used to scale every spawned UI prefab; a 784-pixel-tall screen
	/// gives 2, a 1080-pixel one about 2.76.
	/// </summary>
	public float multiRatio;				//유니티 화면해상도 비율 조절용 수치.

	private Vector3 centerPos;				//기기의 중앙 좌표.

	private string talkingName;				//현재 대화가능한 캐릭터 이름.

	/// <summary>
	/// Active dialogue window or null; ShowTalkWindow reuses it for the same speaker, and
	/// CloseTalkWindow drops the reference after starting its close animation.
	/// </summary>
	public GameObject nowTalkWindow;			//현재 대화창.
	public GameObject nowInfoPopWindowObj;		//현재 정보창.

	private GameObject getItemWindow;		//아이템획득창.
	private GameObject statWindow;			//상태창
	private GameObject pauseButton;			//일시정지 버튼

	/// <summary>
	/// Field event object currently driving the dialogue; skips, item pickups and battle answers
	/// send messages to it, so those flows expect it to be set.
	/// </summary>
	public GameObject nowEventPoint;				//현재 이벤트가 있는 오브젝트.
	private GameObject nowMiniTalkBox;		//현재 간단대화창.
	/// <summary>
	/// Offset added to the bubble's anchor point each frame in Update; ShowMiniTalkBox and
	/// ShowPlayerTalkBox set it from the text width.
	/// </summary>
	private Vector3 miniTalkSubPosition;	//간단대화창 출력되는 위치 보정 좌표.

	private GameObject nowBagWindow;		//현재 가방창.

	/// <summary>
	/// Set by HideMainUI and cleared by ShowMainUI; OpenBag, UseTent and CloseBag read it to tell
	/// whether the HUD is already hidden.
	/// </summary>
	public bool hidingMainUI =false;			//메인 UI 숨기는 중인지 체크하는 변수.

	private GameObject questionWindow_battle;	//배틀 선택창.

	private GameObject nowItemSpriteObj;	//지금 획득한 아이템의 스프라이트 오브젝트.
	/// <summary>
	/// When true, Update slides nowItemSpriteObj toward itemAnimationTargetObj and settles the
	/// reward when it arrives.
	/// </summary>
	private bool itemMovingAnimation = false;	//아이템 획득 애니메이션 여부.
	private GameObject bagIconObj;		//가방 아이콘 오브젝트,
	private GameObject	goldBar;		//골드바 오브젝트.
	private GameObject itemAnimationTargetObj; //얻은 아이템을 가방으로 옮겨줄 타겟 오브젝트.

	/// <summary>
	/// Gold waiting to be credited from the pickup window; CloseGetItemWindow passes it to
	/// DataSet.GetGold and GettingEffect resets it to zero.
	/// </summary>
	private int gettingGold = 0;		// 획득 중인 골드.

	public GameObject attackWindow;		//전투창
	private GameObject miniTalkBoxTarget;	//간단대화창 출력 대상 오브젝트.
	public GameObject battleWindow;		//전투창.

	/// <summary>
	/// Type string passed to ShowQuestionWindow_battle: "monster", or a text containing "warrior"
	/// that also carries an id after a comma.
	/// </summary>
	private string battleType;					//전투 종류(적, 동료)

	private Vector3 touchPosition;	//터치한 화면 위치.

	public bool autoPlay = false;		//잠시 탐험 모드 체크용 변수.

	/// <summary>
	/// Field materials recoloured by SetTimeLight and SetDayLight to tint the map by time of day.
	/// </summary>
	public Material[] fieldMapping;

	/// <summary>
	/// Copy of DataSet.sportMode for this scene; -1 means no sport minigame, and Update runs
	/// OperateSport only while it is above -1.
	/// </summary>
	private int sportMode =-1;		//체육 모드.
	/// <summary>
	/// Index into sportPoints of the waypoint being run to; for swimming it keeps counting past the
	/// list and is wrapped with modulo 4.
	/// </summary>
	public int sportStep = 0;			//체육 모드 스탭.
	private List<Vector3> sportPoints = new List<Vector3>();	//체육관에서 돌아야하는 포인트들.
	private int sportMaxStep;			//체육관 최대 스탭.

	/// <summary>
	/// Duration handed to the progress bar when a sport uses no waypoints (punch, table tennis,
	/// magic, meditation).
	/// </summary>
	private float sportMaxTimes;			//체육관 좌표 이동없이 가만히 있는 시간.

	/// <summary>
	/// Prefab dropped where a tap lands, loaded once in Awake.
	/// </summary>
	private GameObject wayPointMark;			//이동 표시.
	public bool movingCheck = false;		//이동 체크

	/// <summary>
	/// Id of the reward in the pickup window; "gold" marks a gold pickup, and in ItemToHome ids
	/// containing "m#" go to AddMagic and ones containing "magicBook" to the book list.
	/// </summary>
	private string nowGettingID = "";		//지금 획득중인 아이템 ID 또는 마법 ID 또는 mission ID.

	/// <summary>
	/// Last sampled player position, refreshed every positionCheckTime seconds by Update during
	/// free roaming.
	/// </summary>
	public Vector3 playerPosition = new Vector3(0f,0f,0f);		//퀘스트 포인트 저장.

	/// <summary>
	/// Night-time override for the camera background; the all-zero default means no override in
	/// SetTimeLight.
	/// </summary>
	public Color cameraColor = new Color(0f,0f,0f,0f);

	private Text mapName;
	private RectTransform mapNameBack;

	/// <summary>
	/// Stack of open modal panels, newest last; CreateWindow pushes, CloseWindow pops, and
	/// tap-to-move stays off while it holds anything.
	/// </summary>
	public List<GameObject> panelList = new List<GameObject>();			//패널을 체크.

	private GameObject nowPanel=null;								//현재 패널.
	/// <summary>
	/// Set for 0.1 seconds by CloseWindow so a second close request in that span is ignored and
	/// taps do not move the player.
	/// </summary>
	private bool closingPanel= false;							//패널을 닫는 중인지 체크용도.

	/// <summary>
	/// Windows opened by ShowListWindow, kept in a list so several can be shown at once.
	/// </summary>
	private List<GameObject> listWindowList = new List<GameObject>();		//창을 차곡차곡 창고. (배틀 인포와, 스킬 동시에 볼수 있도록....)

	public GameObject readyItemEventObj;						//준비한 이벤트가 있는 오브젝트.
	public string bgm = "bg_field_1";							//배경음악.

	/// <summary>
	/// Index into DataSet.fieldEventTalk_txt that EndSport shows when a timed sport finishes.
	/// </summary>
	private int nowTalkNum;		//대화 넘버.
	private string talkImage;	//대화 이미지.

	private string soundName;	//효과음.
	private float srTime;		//효과음 간격.
	/// <summary>
	/// Keeps SoundRotate rescheduling itself; EndSport clears it to stop the loop.
	/// </summary>
	private bool soundRatating=false;	//반복중?

	private GameObject magicTargetObj;	//마법 적용 대상.

	/// <summary>
	/// The first idle chatter line appears after 14 seconds; Update then resets the timer to 4
	/// seconds after each line.
	/// </summary>
	private float fieldTalkTime = 14f;	//필드 대사 시간.
	/// <summary>
	/// Pool of unused chatter lines; each shown line is removed and the pool is refilled from
	/// DataSet once empty, so no line repeats before every line has been used.
	/// </summary>
	private List<string> fieldTalkList = new List<string>();	//사용안된 필드 대화 리스트.

	/// <summary>
	/// Seconds between autosaves; autoSaveTime counts down from it.
	/// </summary>
	private float autoSaveRotationTime = 5f;		//자동저장 시간;
	private float autoSaveTime = 5f;

	/// <summary>
	/// Seconds between samples of playerPosition; positionCheckingTime counts up to it.
	/// </summary>
	private float positionCheckTime = 1f;
	private float positionCheckingTime=1f;

	public Button cInfoButton;		//캐릭터 정보 버튼(배틀중 사용불가.)

	/// <summary>
	/// Set by ShowBattleWindow, cleared by CloseBattleWindow and EndBattle; it picks the
	/// idle_battle pose in CreateWindow and blocks the Escape prompt and minimap follow.
	/// </summary>
	public bool battleMode = false;	//배틀 모드.

	/// <summary>
	/// Parent for most spawned panels; several popups go under mother instead.
	/// </summary>
	private Transform CanvasTransform;	//캔버스의 transform.

	/// <summary>
	/// When true the go-home button is disabled; Start sets it from DataSet.lockingTendAndGoHome,
	/// and it also pauses autosave and chatter.
	/// </summary>
	public bool lockToHome = false;		//집으로 텔레포트가 잠겨있는지?
	public bool lockTent = false;		//텐트가 처있는지?

	public bool shaking = false;	//화면 흔들기?
	private Vector3 shakeVector = new Vector3(0f,0f,0f);		//화면 흔드는 수치.

	private string warpingMap;			//워프 할 맵.
	private Vector3 movingPoint;		//무빙 목표 좌표.

	/// <summary>
	/// When set, the next successful CloseWindow also calls EventEnd and clears this flag; the
	/// Escape quit prompt uses it.
	/// </summary>
	private bool closeWindowAndRelease = false;		//닫을때 이벤트 종료시킴.

	private GameObject minimapCamera;	//미니맵 카메라.
	private Transform minimapDirection;	//미니맵 카메라 방향.

	/// <summary>
	/// Set by UseTentFinal once a tent is being pitched.
	/// </summary>
	public bool tenting;				//지금 텐트안?

	/// <summary>
	/// Whether the skip button in the next talk window is live; CloseTalkWindow resets it to false.
	/// </summary>
	public bool skipOK=false;			//대화 스킵 가능?
	private GameObject talkSkipButton;		//대화 스킵 버튼.
	private float skipDelay=0f;		//연타 방지용도 딜레이.
	/// <summary>
	/// SkipTalk arms skipDelay to this and Update counts it back to zero before another skip is
	/// accepted.
	/// </summary>
	private float maxSkipDelay = 0.5f;		//최대 딜레이.

	public bool reflect2On = false;			//리플렉션 2 사용중.

	/// <summary>
	/// If set before Start runs, it clears the DataSet lock and both lock flags so the home and
	/// tent buttons stay usable.
	/// </summary>
	public bool releaseLockHome = false;		//홈이동잠금 해제해주기 입력.


	// Use this for initialization
	void Start () {
		// Runs after Awake. The DataSet lock first turns on both lock flags, releaseLockHome then
		// overrides it and clears the stored lock too, and only flags still set disable their
		// buttons in the status window Awake created.
		centerPos = GameObject.Find ("centerPos").transform.position;


		if(dataSet.lockingTendAndGoHome){
			lockToHome = true;
			lockTent = true;
		}
		if(releaseLockHome){
			dataSet.lockingTendAndGoHome = false;
			lockToHome = false;
			lockTent = false;
		}

		if(lockToHome){
			GameObject.Find("StatusWindow/Panel/button_toHome").GetComponent<Button>().interactable =false;
		}
		if(lockTent){
			GameObject.Find("StatusWindow/Panel/button_tent").GetComponent<Button>().interactable =false;
		}
	}
	/// <summary>
	/// Reapplies the lock flags to the status window buttons after other code has changed them; it
	/// only disables and never re-enables.
	/// </summary>
	public void SetLocking(){
		if(lockToHome){
			GameObject.Find("StatusWindow/Panel/button_toHome").GetComponent<Button>().interactable =false;
		}
		if(lockTent){
			GameObject.Find("StatusWindow/Panel/button_tent").GetComponent<Button>().interactable =false;
		}
	}


	/// <summary>
	/// Scene setup in a fixed order: DataSet first, since every later step reads it; then a pending
	/// save is loaded, the HUD prefabs are created and renamed under the canvas, their buttons are
	/// wired to this object, the player is spawned, cached references are looked up by name, and
	/// finally Player_play and sport mode are started. Path lookups such as
	/// "StatusWindow/Panel/..." only succeed after the matching prefab has been instantiated and
	/// renamed above them.
	/// </summary>
	void Awake () {

		//멀티 해상도 체크.
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
		dataSet.TouchMap();
		dataSet.nowSleeping = false;
		dataSet.nowSleepingEvent = false;
		dataSet.onlyEndingMode=false;

		// A save name left in DataSet is loaded once and then cleared, so the next scene load does
		// not load it again.
		if(dataSet.instSaveDataName.Length >0){
			dataSet.LoadSavedData(dataSet.instSaveDataName);
			dataSet.instSaveDataName = "";
		}


		// Reference height is 392 pixels; every UI prefab below is scaled by this ratio.
		multiRatio = Screen.height/392f;

		mother = GameObject.Find ("MainPanel").gameObject;

		centerPos = GameObject.Find ("centerPos").transform.position;

		CanvasTransform = GameObject.Find("Canvas").transform;


		//오른쪽 위 아이콘 패널.
		GameObject show = Instantiate(Resources.Load("UIPanel/Play_RightUpPanel")as GameObject,centerPos,Quaternion.identity)as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.name = "RightUpPanel";
		show.transform.localScale=new Vector3(0.85f,0.85f,0.85f);

		GameObject.Find("button_pause").GetComponent<ButtonBasic>().targetObj=this.gameObject;


		//배틀 패널.
		show = Instantiate(Resources.Load("UIPanel/Play_BattleWindow")as GameObject,centerPos,Quaternion.identity)as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.name = "BattleWindow";
		show.transform.localScale=new Vector3(1f,1f,1f);

		GameObject.Find("button_cInfo").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		cInfoButton = GameObject.Find("button_cInfo").GetComponent<Button>();


		//스테이터스 윈도우.
		show = Instantiate(Resources.Load("UIPanel/Play_StatusWindow")as GameObject,centerPos,Quaternion.identity)as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.name = "StatusWindow";
		show.transform.localScale=new Vector3(1f,1f,1f);

		GameObject.Find("RightUpPanel/button_pause").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		GameObject.Find("StatusWindow/Panel/button_bag").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		GameObject.Find("StatusWindow/Panel/button_toHome").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		GameObject.Find("StatusWindow/Panel/button_tent").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		GameObject.Find("StatusWindow/Panel/button_history").GetComponent<ButtonBasic>().targetObj=this.gameObject;
		GameObject.Find("StatusWindow/Panel/button_minimap").GetComponent<ButtonBasic>().targetObj=this.gameObject;



		//블랙 효과.
		GameObject show2 = Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
		show2.transform.SetParent(CanvasTransform);
		show2.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		// Multiplying by Screen.height and dividing by multiRatio cancels to 392, so the fade
		// panel is 392 times its prefab scale on any screen.
		show2.transform.localScale = show2.transform.localScale * Screen.height / multiRatio;
		show2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show2.GetComponent<BlackScreenPanel>().SetFadeOutStart();

		// The large map-name banner appears only outside sport mode and when DataSet does not
		// suppress it; the small corner label below is filled in either way.
		if(dataSet.sportMode < 0 &&! dataSet.noMapName){
			// 맵이름 출력.
			show = Instantiate(Resources.Load("UIPanel/MapNamePanel")as GameObject,centerPos,Quaternion.identity)as GameObject;
			show.transform.SetParent(CanvasTransform);
			show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
			show.GetComponent<RectTransform>().localScale=new Vector3(1,1,1);
			show.transform.localScale = show.transform.localScale * multiRatio;
			show.name = "mapNamePanel";

			GameObject.Find("mapTitleText").GetComponent<Text>().text = dataSet.readCharacterName(Application.loadedLevelName);

		}
		wayPointMark = Resources.Load("Play/wayPointMark")as GameObject;

		// 맵 이벤트 타입인지 체크.
		GameObject.Find("DataSet").GetComponent<WorldEvent>().GetSceneType("field");

		//맵 이름 적어주기.
		mapName = GameObject.Find("mapName").GetComponent<Text>();
		mapNameBack = GameObject.Find("mapNameBack").GetComponent<RectTransform>();
		mapName.text = dataSet.readCharacterName(Application.loadedLevelName);
		// The label's background is twice the text's preferred width and a fixed 55 high.
		mapNameBack.sizeDelta = new Vector2(mapName.preferredWidth*2,55);

		//주인공 위치와 텐트 위치.
		Vector3 warpPosition = new Vector3(0,0,0);
		float warpAngles = 180f;

		// Spawn priority: a non-zero tentingPos (left by the tent) wins and is cleared after use;
		// otherwise an empty warpPoint means the scene's iniPos object, and any other warpPoint
		// names the object to appear at, with DataSet.warpAngle as the facing. A position of
		// exactly zero therefore can never act as a saved spawn point.
		if(dataSet.tentingPos != new Vector3(0,0,0)){
			warpPosition = dataSet.tentingPos;
			dataSet.tentingPos =new Vector3(0,0,0);
		}else{
			if(dataSet.warpPoint.Trim().Length == 0){
				// 맵의 시작지점.
				warpPosition = GameObject.Find("iniPos").transform.position;
			}else{
				// 워프해서 올 경우.
				warpPosition = GameObject.Find(dataSet.warpPoint).transform.position;
				warpAngles = dataSet.warpAngle;
			}
		}




		// Switch 83 selects the second player prefab; with it, switch 153 turns on the glow look
		// except in LastHill and Field_village, and otherwise all six body parts are reset to
		// white.
		if(! dataSet.switchList[83]){
			// 기본 영웅.
			playerObj = Instantiate (Resources.Load("Play/fieldPlayer")as GameObject,warpPosition, Quaternion.Euler (0f, 180f, 0f)) as GameObject;
			playerObj.transform.Find ("body").renderer.material.color = new Color(1,1,1,1);
		}else{
			//밝은빛 출력 소녀.
			playerObj = Instantiate (Resources.Load("Play/fieldPlayer2")as GameObject,warpPosition, Quaternion.Euler (0f, 180f, 0f)) as GameObject;
			string nowMap = Application.loadedLevelName;
			if(dataSet.switchList[153] && nowMap != "LastHill" && nowMap != "Field_village"){
				SetPowerEffect_pearl();
			}else{
				playerObj.transform.Find ("body").renderer.material.color = new Color(1,1,1,1);
				playerObj.transform.Find("robe").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("head").renderer.material.color = new Color(1,1,1,1);
				playerObj.transform.Find("skirt").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("hat").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("hair").renderer.material.color = new Color(1,1,1,1);
			}
		}

		// The camera comes as a child of the player prefab and is detached so it no longer follows
		// the player's rotation.
		playerObj.transform.Find("mainCamera").transform.SetParent(null);
		// The later assignment from dataSet.warpAngle overwrites this rotation, so the final
		// facing always comes from DataSet.
		playerObj.transform.rotation = Quaternion.Euler (0f, warpAngles, 0f);

		// The capsule is 0.4 high with radius 0.1 and centre 0.2 up, spanning from the feet to 0.4
		// units.
		playerObj.AddComponent("CapsuleCollider");
		playerObj.GetComponent<CapsuleCollider>().center = new Vector3(0,0.2f,0);
		playerObj.GetComponent<CapsuleCollider>().radius = 0.1f;
		playerObj.GetComponent<CapsuleCollider>().height = 0.4f;
		playerObj.name = "player";
		playerObj.transform.rotation = Quaternion.Euler (0f, dataSet.warpAngle, 0f);
		playerObj.AddComponent ("Player_play");

		// The minimap camera hovers 20 units above the player looking straight down; it starts
		// disabled and is enabled below only if the miniMap preference is 1.
		minimapCamera = Instantiate(Resources.Load("Play/minimapCamera")as GameObject,playerObj.transform.position+new Vector3(0,20f,0),Quaternion.Euler(90f,0,0)) as GameObject;
		minimapCamera.GetComponent<Camera>().enabled = false;
		minimapDirection = minimapCamera.transform.Find("direction").gameObject.transform;
		// The direction marker is detached so Update can set its yaw on its own, apart from the
		// camera's downward tilt.
		minimapDirection.SetParent(null);
		minimapDirection.transform.Find("plan_1x1").transform.localRotation = Quaternion.Euler(270f,0,0);


		if(dataSet.noStick){
			GameObject.Find("stick").renderer.enabled = false;
		}

		// Clearing warpPoint makes the next scene fall back to iniPos unless a warp sets it again.
		dataSet.warpPoint = "";

		player = playerObj.GetComponent<Player_play>();


		// Finds the detached camera by name, so only one object named mainCamera should exist in
		// the scene.
		mainCamera = GameObject.Find("mainCamera").camera;

		GetFieldTalk();

		miniTalkBox = Resources.Load("UIPanel/miniTalkBox")as GameObject;

		talkWindow = Resources.Load ("UIPanel/talkWindow_1")as GameObject;
		infoPopWindow = Resources.Load("UIPanel/infoPopWindow")as GameObject;

		statWindow = GameObject.Find("StatusWindow");
		// statWindow, battleWindow and RightUpPanel get their resolution scaling here, after being
		// created at fixed scales above.
		statWindow.transform.localScale = statWindow.transform.localScale* multiRatio;

		battleWindow = GameObject.Find("BattleWindow/Panel").gameObject;
		// The battle panel starts in its normal state; ShowBattleWindow and CloseBattleWindow
		// later open and close it.
		battleWindow.GetComponent<Animator>().Play("statWindow_normal");
		battleWindow.transform.localScale = battleWindow.transform.localScale * multiRatio;

		pauseButton = GameObject.Find("button_pause");
		GameObject.Find("RightUpPanel").transform.localScale= GameObject.Find("RightUpPanel").transform.localScale* multiRatio;

		// Setting bgm to "none" keeps whatever music is already playing.
		if(bgm != "none"){
			dataSet.PlayBGMSound(bgm);
		}

		goldBar =  GameObject.Find("goldBar").gameObject;
		SetGoldText();

		bagIconObj =GameObject.Find("button_bag").gameObject;

		if(PlayerPrefs.GetInt("miniMap") ==1){
			minimapCamera.GetComponent<Camera>().enabled = true;
		}

		// These come last because SetTimeLight needs mainCamera and CheckSportMode needs player,
		// playerObj, mainCamera and the bubble prefab, all assigned above.
		player.SetStart();
		SetTimeLight();
		player.SetMPHPBar();
		CheckSportMode();
	}

	/// <summary>
	/// Glow look: plays two particle systems, enables the shadow projector, and tints five parts
	/// pinkish while the hair stays white.
	/// </summary>
	public void SetPowerEffect_pearl(){
		playerObj.transform.Find ("lightCircle").GetComponent<ParticleSystem>().Play();
		playerObj.transform.Find ("lightShadow").GetComponent<Projector>().enabled =true;
		playerObj.transform.Find ("lightSpirit").GetComponent<ParticleSystem>().Play();
		playerObj.transform.Find ("body").renderer.material.color = new Color(1,0.65f,0.65f,1);
		playerObj.transform.Find("robe").renderer.material.color = new Color(1,0.68f,0.72f,1f);
		playerObj.transform.Find("head").renderer.material.color = new Color(1,0.85f,0.72f,1);
		playerObj.transform.Find("skirt").renderer.material.color = new Color(1,0.68f,0.72f,1f);
		playerObj.transform.Find("hat").renderer.material.color = new Color(1,0.68f,0.72f,1f);
		playerObj.transform.Find("hair").renderer.material.color = new Color(1,1,1,1);
	}

	//주인공 소환.
	public void SetPlayer(float warpAngles,Vector3 pos){
		// Same spawn steps as in Awake, used to bring the player back at a given position and
		// facing; here the glow check excludes only LastHill, and the camera reference is
		// refreshed 0.1 seconds later by SetMainCamera.
		if(! dataSet.switchList[83]){
			// 기본 영웅.
			playerObj = Instantiate (Resources.Load("Play/fieldPlayer")as GameObject,pos, Quaternion.Euler (0f, 180f, 0f)) as GameObject;
			playerObj.transform.Find ("body").renderer.material.color = new Color(1,1,1,1);
		}else{
			//밝은빛 출력 소녀.
			playerObj = Instantiate (Resources.Load("Play/fieldPlayer2")as GameObject,pos, Quaternion.Euler (0f, 180f, 0f)) as GameObject;
			if(dataSet.switchList[153] &&  Application.loadedLevelName != "LastHill"){
				SetPowerEffect_pearl();
			}else{
				playerObj.transform.Find ("body").renderer.material.color = new Color(1,1,1,1);
				playerObj.transform.Find("robe").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("head").renderer.material.color = new Color(1,1,1,1);
				playerObj.transform.Find("skirt").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("hat").renderer.material.color = new Color(1,1,1,1f);
				playerObj.transform.Find("hair").renderer.material.color = new Color(1,1,1,1);
			}
		}

		playerObj.transform.Find("mainCamera").transform.SetParent(null);
		playerObj.transform.rotation = Quaternion.Euler (0f, warpAngles, 0f);

		playerObj.AddComponent("CapsuleCollider");
		playerObj.GetComponent<CapsuleCollider>().center = new Vector3(0,0.2f,0);
		playerObj.GetComponent<CapsuleCollider>().radius = 0.1f;
		playerObj.GetComponent<CapsuleCollider>().height = 0.4f;
		playerObj.name = "player";
		playerObj.transform.rotation = Quaternion.Euler (0f, dataSet.warpAngle, 0f);
		playerObj.AddComponent ("Player_play");
		dataSet.warpPoint = "";
		player = playerObj.GetComponent<Player_play>();

		Invoke("SetMainCamera",0.1f);
		player.SetStart();
		player.SetMPHPBar();
	}

	/// <summary>
	/// Re-reads the camera by name after SetPlayer has detached a new one.
	/// </summary>
	void SetMainCamera(){
		mainCamera = GameObject.Find("mainCamera").camera;
	}

	//주인공 길찾아서 이동.
	void CharacterMove(){
		// Runs 0.1 seconds after Update's raycast, so the blocking state is checked again; if
		// anything modal opened in between, the move is dropped and movingCheck cleared.
		if(! eventing && panelList.Count==0 && !closingPanel && nowBagWindow == null){
			player.MoveToPoint(movingPoint);
		}else{
			movingCheck = false;
		}
	}

	/// <summary>
	/// If any entry is null (a panel destroyed elsewhere), the whole list is emptied, not only that
	/// entry.
	/// </summary>
	void CheckPanelCount(){	
		for (int i = 0; i < panelList.Count; i++) {
			if(panelList[i] == null){
				panelList.Clear();
			}
		}
	}

	// Update is called once per frame
	void Update () {

		// Counts the skip debounce down; a negative overshoot is set to zero on the next frame so
		// SkipTalk's exact-zero test can pass.
		if(skipDelay > 0){
			skipDelay -= Time.deltaTime;
		}else if (skipDelay < 0){
			skipDelay = 0;
		}

		// Stale panel entries are only purged when no event is running.
		if(panelList.Count > 0 &&! eventing){
			CheckPanelCount();
		}

	
		// Autosave and position sampling run only in free roaming: player present and able to move
		// the camera, no event on either side, no sport, no open panel, and neither lock flag set.
		if(player && ! player.cameraDontMove &&! eventing && sportMode <0 && playerObj && panelList.Count==0 && !player.eventing && ! lockToHome && ! lockTent){
			if(autoSaveTime  >0){
				autoSaveTime -= Time.deltaTime;
			}else{
				// Every autoSaveRotationTime seconds the facing and position go into DataSet and
				// are saved, then tentingPos is zeroed so the live value does not act as a tent
				// spawn point on the next scene load.
				if(playerObj){
					dataSet.warpAngle = playerObj.transform.rotation.eulerAngles.y;
					dataSet.tentingPos = playerObj.transform.position;
					autoSaveTime = autoSaveRotationTime;
					dataSet.SaveNow(657);
					dataSet.tentingPos = new Vector3(0,0,0);
				}
			}
			
			if(positionCheckingTime <positionCheckTime){
				positionCheckingTime += Time.deltaTime;
			}else{
				if(playerObj){
					playerPosition = playerObj.transform.position;
				}
				positionCheckingTime = 0;
			}
		}
		
		if(sportMode > -1){
			OperateSport();
		}

		//캐릭터 움직임.
		if(movingCheck &&! eventing && panelList.Count == 0 && !closingPanel){

			// While the button is held, each frame casts a ray from the touch point against layer
			// 9 only (mask 1<<9 = 512) up to 100 units; a hit becomes movingPoint and
			// CharacterMove is scheduled 0.1 seconds later.
			Ray ray = mainCamera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			int layerMask = (1<<9);
			if( Physics.Raycast(ray.origin,ray.direction,out hit,100,layerMask)){

				if(Input.GetMouseButtonUp(0)){
					// The waypoint marker appears only on the release frame, 0.1 above the hit
					// point.
					Instantiate(wayPointMark,hit.point+new Vector3(0,0.1f,0),Quaternion.Euler(270f,0,0));
				}

				movingPoint = hit.point;
				Invoke("CharacterMove",0.1f);
			}
		}

		if(! eventing && !hidingMainUI){
		// Release ends steering and removes any info popup; pressing starts steering. Both need a
		// non-zero agent speed, which warps and home trips set to zero.
		if(Input.GetMouseButtonUp (0) && player.agent.speed > 0){
				//다른 버튼 누르는거 말고 무빙 중일때는 정보팝업창 지우기 정지 목록.
				if(nowInfoPopWindowObj){
					Destroy (nowInfoPopWindowObj);
				}
				movingCheck = false;
		}

		if(Input.GetMouseButtonDown (0) && player.agent.speed >0){
					movingCheck = true;
		}




		// Idle chatter pauses under the DataSet lock, either lock flag, or switch 180.
		if(! dataSet.lockingTendAndGoHome &&! lockTent && ! lockToHome && ! dataSet.switchList[180]){
			if(fieldTalkTime > 0){
				fieldTalkTime -= Time.deltaTime;
			}else{
				fieldTalkTime = 4f;
				ShowPlayerTalkBox();
			}
		}
		}
		// Each frame the sprite covers 5*deltaTime of the remaining gap and shrinks by 2%, so it
		// eases in; within 10 units it is destroyed, the icon animation plays, and any pending
		// gold is credited and shown.
		if(itemMovingAnimation){
			nowItemSpriteObj.transform.position +=(itemAnimationTargetObj.transform.position - nowItemSpriteObj.transform.position) * Time.deltaTime *5f;
			nowItemSpriteObj.transform.localScale = nowItemSpriteObj.transform.localScale*0.98f;
			if(Vector3.Distance(nowItemSpriteObj.transform.position,itemAnimationTargetObj.transform.position)< 10f){

				itemAnimationTargetObj.GetComponent<Animator>().Play("button_bag_animation_get");
				Destroy(nowItemSpriteObj);
				itemMovingAnimation = false;
				if(gettingGold > 0){
					dataSet.PlaySound("money");
					dataSet.GetGold(gettingGold);
					gettingGold =0;
					SetGoldText();
				}else{
					dataSet.PlaySound("getSomething_2");
				}
			}
		}
		//미니톡, 캐릭터 따라 움직임 구현.
		if(nowMiniTalkBox && miniTalkBoxTarget){
			// The bubble is unparented, placed at the screen point 0.4 above its target plus
			// miniTalkSubPosition, then put back under mother.
			nowMiniTalkBox.transform.SetParent(null);
			Vector3 ppos = miniTalkBoxTarget.transform.position + new Vector3(0,0.4f,0)+miniTalkSubPosition;
			Vector2 screenPoint = mainCamera.WorldToScreenPoint(ppos);
			
			nowMiniTalkBox.GetComponent<RectTransform>().anchoredPosition = screenPoint;
			nowMiniTalkBox.transform.SetParent(mother.transform);
		}


		if(shaking){
			// Integer Random.Range excludes the upper bound, so this picks -1 or 0 and the size
			// jitters between 0.99 and 1.
			mainCamera.orthographicSize = 1f + Random.Range(-1,1)*0.01f;
		}else if (shakeVector.x != 0){
			mainCamera.rect = new Rect(0f,0f,1f,1f);
		}

		// Escape opens a quit prompt only in free roaming with no panel or bag open;
		// closeWindowAndRelease makes closing that prompt call EventEnd so the HUD comes back.
		if(!eventing && !battleMode && Input.GetKeyDown(KeyCode.Escape) && panelList.Count==0 && nowBagWindow == null){
			closeWindowAndRelease = true;
			HideMainUI();
			CreateQuestionPanel(gameObject,"CloseGame",92);
			// nowPanel is the panel CreateQuestionPanel has just pushed.
			nowPanel.GetComponent<QuestionPanel>().playCenterResponseType = -1;
		}

		if(playerObj){
			if(!eventing && !battleMode){
			// The minimap follows the player only outside events and battle; once playerObj is
			// gone, as after BuildTent, the minimap camera is turned off.
			minimapCamera.transform.position = playerObj.transform.position+ new Vector3(0,20f,0);
			minimapDirection.rotation = Quaternion.Euler(0,playerObj.transform.rotation.eulerAngles.y,0);
			minimapDirection.transform.position = minimapCamera.transform.position + new Vector3(0f,-3f,0f);
			}
		}else{
			minimapCamera.GetComponent<Camera>().enabled = false;
		}
	}



	//게임을 종료.
	void CloseGame(){
		// Its name is what the Escape handler passes to CreateQuestionPanel.
		Application.Quit();
	}
	
	//화면을 밝게 하는 이펙트.
	public void WhiteScreenEffect(float openSpeed,float closeSpeed,float times){
		// Spawns a full-screen white flash under mother at three times the UI ratio and hands the
		// timings to WhiteScreenEffect.
		GameObject show = Instantiate (Resources.Load ("UIPanel/whiteScreenEffect")as GameObject,transform.position,Quaternion.identity)as GameObject;
		show.transform.SetParent(mother.transform);
		show.GetComponent<RectTransform>().transform.localScale = show.GetComponent<RectTransform>().transform.localScale * multiRatio*3;
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.GetComponent<WhiteScreenEffect>().openSpeed = openSpeed;
		show.GetComponent<WhiteScreenEffect>().closeSpeed = closeSpeed;
		show.GetComponent<WhiteScreenEffect>().times = times;
		show.name = "whiteScreenEffect";
	}

	//보유 골드 출력.
	public void SetGoldText(){
		// Shows DataSet.myGold on the gold bar; call it after any change to the gold total.
		goldBar.transform.Find("goldCount").GetComponent<Text>().text = dataSet.myGold.ToString();

	}


	//판넬창 출력.
	void ShowStatInfoTextPaper(int num){
		// Opens paperPanel as a modal panel showing UI text number 100+num; its close button is
		// wired to CloseWindow, which pops it from panelList.
		CreateWindow ("paperPanel");
		GameObject.Find("paperText").GetComponent<Text>().text = dataSet.GetUIText(100+num);
		GameObject.Find("button_closePaperWindow").GetComponent<ButtonBasic>().targetObj = gameObject;
		GameObject.Find("button_closePaperWindow").GetComponent<ButtonBasic>().functionName = "CloseWindow";
	}

	/// <summary>
	/// Opens a list window named s from UIPanel unless an object with that name already exists, so
	/// each kind appears at most once; it is not added to panelList, so it does not block movement.
	/// </summary>
	public void ShowListWindow(string s){
		if(GameObject.Find(s) == null){
			GameObject show = Instantiate (Resources.Load ("UIPanel/"+s)as GameObject,centerPos,Quaternion.identity)as GameObject;
			show.transform.SetParent(mother.transform);
			show.GetComponent<RectTransform>().transform.localScale = show.GetComponent<RectTransform>().transform.localScale * multiRatio;
			show.name =  s;
			listWindowList.Add (show);
		}
	}
	/// <summary>
	/// Drops the newest entry from listWindowList; the window object itself is left alone here.
	/// </summary>
	public void CloseListWindow(){
		if(listWindowList.Count >0){
			listWindowList.Remove(listWindowList[listWindowList.Count-1]);
		}
	}



	// 가방을 연다.
	void OpenBag(){
		// Ignored while the HUD is hidden. Stops the player and removes the bubble before hiding
		// the HUD, and the bag stored in nowBagWindow blocks CharacterMove and the Escape prompt.
		if(! hidingMainUI){
			dataSet.PlaySound("pop_0");
			player.StopMoving();
			if(nowMiniTalkBox){
				Destroy (nowMiniTalkBox);
			}
			movingCheck = false;
			HideMainUI();
			nowBagWindow = Instantiate (Resources.Load ("UIPanel/bagWindow")as GameObject, centerPos, Quaternion.identity)as GameObject;
			nowBagWindow.transform.SetParent(mother.transform);
			nowBagWindow.GetComponent<RectTransform>().transform.localScale = nowBagWindow.GetComponent<RectTransform>().transform.localScale* multiRatio;
			nowBagWindow.transform.Find("bagWindow_sub/button_close").GetComponent<ButtonBasic>().targetObj = gameObject;
			nowBagWindow.name = "bagWindow";
		}
	}

	//텐트를 친다.
	void UseTent(){
		// A tent-n or tent-m in home storage or the field bag opens campPanel; without one, info
		// 63 is shown under a 0.1-second event so the same tap is not taken as a move.
		if(! hidingMainUI){
		if(dataSet.CountItem("tent-n") > 0 || dataSet.CountBagItem("tent-n") > 0 || dataSet.CountItem("tent-m") > 0 || dataSet.CountBagItem("tent-m") > 0){
			dataSet.PlaySound("pop_0");
			player.agent.destination = playerObj.transform.position;
			player.Animate("idle",0.2f);
			player.StopMoving();
			if(nowMiniTalkBox){
				Destroy (nowMiniTalkBox);
			}
			movingCheck = false;
			HideMainUI();
			CreateWindow("campPanel");
		}else{
			eventing = true;
			player.eventing = true;
			player.agent.destination = playerObj.transform.position;
			player.Animate("idle",0.2f);
			ShowInfoPopWindow(63);
			Invoke("EventingSwitchOff",0.1f);
		}
		}
	}


	/// <summary>
	/// Ends the short event from UseTent and parks the player idle where it stands.
	/// </summary>
	void EventingSwitchOff(){
		movingCheck = false;
		eventing = false;
		player.agent.destination = playerObj.transform.position;
		player.Animate("idle",0.2f);
		player.eventing = false;
	}

	/// <summary>
	/// Restores movement and the HUD only if no other panel remains open.
	/// </summary>
	void CloseTentPanel(){
		CloseWindow();
		if(panelList.Count ==0){
			player.RestartMoving();
			ShowMainUI();
		}
	}

	// 텐트를 사용한다.
	void UseTentFinal(string ids){
		// The facing is saved for the respawn after the reload. The tent is taken from home
		// storage if any is there, else from the bag; tentMode_m is set after SetTent, which works
		// because ChangeTentScene reads it 2.5 seconds later.
		dataSet.warpAngle = playerObj.transform.rotation.eulerAngles.y;
		tenting = true;
		CloseWindow();

		if(dataSet.CountItem(ids) >0){
			dataSet.RemoveItem(ids,1);
		}else{
			dataSet.RemoveBagItem(ids,1);
		}

		SetTent();
		if(ids.Contains("tent-m")){
			dataSet.tentMode_m = true;
		}else{
			dataSet.tentMode_m = false;
		}
	}

	//주인공이 텐트를 치기 시작
	// 1. 주인공을 그 자리에 멈추게한다.
	// 2. 텐트 생성 등장 시간이 필요하여 이벤트가 끝나지못하게한다.
	// 3. 0.5 초후 텐트를 생성 하는 메서드 호출.
	public void SetTent(){
		// Timeline: BuildTent runs after 0.5 seconds, and ChangeTentScene 2 seconds after that.
		EventStart();
		player.agent.destination = playerObj.transform.position;
		player.Animate ("idle",0.5f);
		movingCheck = false;
		player.eventing =true;
		Invoke("BuildTent",0.5f);
	}

	//텐트 출력 메서드
	void BuildTent(){
		//주인공 토크 박스.
		ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[25]);

		//텐트 안에서 나가게될 지점 기록.
		dataSet.tentingPos = playerObj.transform.position;

		//주인공 오브젝트 삭제.
		Destroy (playerObj);

		// 텐트 오브젝트 생성.
		GameObject show = Instantiate(Resources.Load("Play/tent")as GameObject,GameObject.Find("player").transform.position+new Vector3(0,-0.15f,0),Quaternion.Euler(0,180f,0))as GameObject;

		// By here the player is scheduled for destruction and the tent stands at its position;
		// Destroy only takes effect at the end of the frame, which is why Find("player") above
		// still works. tentingPos lets Awake respawn the player here after the reload, and
		// AddFieldTime(6) advances field time.
		dataSet.PlaySound("cloth_1");


		show.name = "tent";
		dataSet.AddFieldTime(6);
		dataSet.nowSleepingEvent = true;
		Invoke("ChangeTentScene",2f);
	}
	//텐트 생성 2초후 실행됨. 회복하고 밤낯을 바꾸어준다. 
	void ChangeTentScene(){

		//텐트 내의 HP, MP 회복.
		if(dataSet.tentMode_m){
			// tent-m restores HP and MP fully and halves condition, rounded down; tent-n adds half
			// of each maximum, capped. Both then lower condition by 30, not below 0: condition 80
			// ends at 10 with tent-m (80, 40, 10) and at 50 with tent-n.
			dataSet.nowHp = dataSet.maxHP;
			dataSet.nowMp = dataSet.maxMP;
			dataSet.condition = Mathf.Floor(dataSet.condition/2);
		}else{
			dataSet.nowHp += dataSet.maxHP*0.5f;
			dataSet.nowMp += dataSet.maxMP*0.5f;
			if(dataSet.nowHp > dataSet.maxHP){
				dataSet.nowHp = dataSet.maxHP;
			}
			if(dataSet.nowMp > dataSet.maxMP){
				dataSet.nowMp = dataSet.maxMP;
			}
		}

		dataSet.condition -= 30f;
		if(dataSet.condition < 0){
			dataSet.condition = 0;
		}
		
		// Reloading the current scene makes Awake spawn the player at tentingPos.
		MoveToScene(Application.loadedLevelName);
	}



	//가방 닫기 버튼.
	public  void CloseBag(){
		// Acts only while the HUD is hidden, as after OpenBag; movement restarts 0.3 seconds
		// later.
		if(hidingMainUI){
			dataSet.PlaySound("buttonTouch_1");
			Invoke("PlayerMovingReset",0.3f);
			ShowMainUI();
			player.StopMoving();
			nowBagWindow.transform.Find("bagWindow_sub").GetComponent<Animator>().Play("getItemWindow_close");
		}
		cInfoButton.interactable=true;
	}

	//주인공 움직임 초기화.
	void PlayerMovingReset(){
		player.RestartMoving();
	}

	//배틀 - 가방을 연다.
	public  void OpenBagInBattle(){
		// Battle variant: the HUD stays, the close button goes to CloseBagInBattle, and
		// BagWindow.battle is set.
		dataSet.PlaySound("pop_0");
		nowBagWindow = Instantiate (Resources.Load ("UIPanel/bagWindow")as GameObject, centerPos, Quaternion.identity)as GameObject;
		nowBagWindow.transform.SetParent(mother.transform);
		nowBagWindow.GetComponent<RectTransform>().transform.localScale = nowBagWindow.GetComponent<RectTransform>().transform.localScale* multiRatio;
		nowBagWindow.transform.Find("bagWindow_sub/button_close").GetComponent<ButtonBasic>().targetObj = gameObject;
		nowBagWindow.transform.Find("bagWindow_sub/button_close").GetComponent<ButtonBasic>().functionName = "CloseBagInBattle";
		nowBagWindow.name = "bagWindow";
		nowBagWindow.GetComponent<BagWindow>().battle = true;

	}


	


	//배틀에서 가방 버튼을 눌렀을때 창을 닫아준다.
	public  void CloseBagInBattle(){
		// Plays the close animation; nowBagWindow itself is not cleared here.
		dataSet.PlaySound("buttonTouch_1");
		nowBagWindow.transform.Find("bagWindow_sub").GetComponent<Animator>().Play("getItemWindow_close");
		cInfoButton.interactable=true;
	}

	//일시정지 버튼 효과음 출력 후 정지 메뉴를 만든다.
	void PauseGame(){
		// Parks the player and starts an event so nothing moves behind the pause panel; ResumeGame
		// undoes both.
		dataSet.PlaySound("buttonTouch_1");
		CreateWindow("pausePanel");
		GameObject.Find("button_toTitle").GetComponent<ButtonBasic>().targetObj = gameObject;
		GameObject.Find("button_resume").GetComponent<ButtonBasic>().targetObj = gameObject;

		player.agent.destination = playerObj.transform.position;
		player.Animate("idle",0.1f);
		movingCheck = false;

		EventStart();
	}

	//계속하기 버튼.
	void ResumeGame(){
		CloseWindow();
		EventEnd();
	}

	//처음으로 이동 버튼.
	void ToTitle(){
		// Asks with info text 109; ToTitleFinal is the function named for confirmation.
		CreateQuestionPanel(gameObject,"ToTitleFinal",109);
	}
	//퀘스천 체크 후 처음으로 이동.
	void ToTitleFinal(){
		// Hands "Title" to a black screen panel, stops sounds and destroys the DataSet object.
		CloseWindow();
		MoveToScene("Title");
		dataSet.StopSound();
		Destroy(GameObject.Find("DataSet").gameObject);
	}

	///<summary>
	/// 이벤트가 시작될때는 버튼이 잠기는 등의 행동이 필요.
	///</summary>
	public void EventStart(){
		// Opening half of the event pair: minimap off, bubble removed, player stopped, HUD hidden,
		// eventing set; EventEnd is the counterpart.
		minimapCamera.GetComponent<Camera>().enabled = false;

		if(nowMiniTalkBox){
			Destroy (nowMiniTalkBox);
		}
		player.agent.destination = playerObj.transform.position;
		player.commandMoving = false;
		movingCheck = false;
		HideMainUI();
		eventing= true;

	}
	///<summary>
	/// 이벤트가 끝나면 모든 자동이벤트를 초기화.
	///</summary>
	public void EventEnd(){
		// Also clears nowEventPoint, so messages meant for the event point must be sent before
		// this runs.
		nowEventPoint= null;
		ShowMainUI();
		player.eventing = false;
		eventing = false;
	}

	///<summary>
	/// 메인 UI를 숨김. 그리고 hidingMainUI 변수를 true로 바꾼다.
	/// 이벤트가 시작될때 사용.
	///</summary>
	public  void HideMainUI(){
		// Plays close animations on the battle panel, status panel and pause button.
		hidingMainUI = true;
		battleWindow.GetComponent<Animator>().Play("statWindow_close");
		statWindow.transform.Find("Panel").GetComponent<Animator>().Play("statWindow_close");
		pauseButton.GetComponent<Animator>().Play("pauseButton_close");
	}

	///<summary>
	/// 메인 UI를 출력. 그리고 hidingMainUI 변수를 false로 바꾼다.
	/// 이벤트가 종료될때 사용.
	///</summary>
	public  void ShowMainUI(){
		// Re-enables the minimap only if the player left it switched on.
		hidingMainUI = false;
		battleWindow.GetComponent<Animator>().Play("statWindow_open");
		statWindow.transform.Find("Panel").GetComponent<Animator>().Play("statWindow_open");
		pauseButton.GetComponent<Animator>().Play("pauseButton_open");
		if(PlayerPrefs.GetInt("miniMap")==1){
			minimapCamera.GetComponent<Camera>().enabled = true;
		}
	}


	///<summary>
	/// 대화창 출력 메서드.
	///</summary>
	///<param name="msg">메세지.</param>
	///<param name="image">이미지.</param>
	public  void ShowTalkWindow(string msg,string image){

		// With switch 83 the heroin portraits are swapped for heroin14 ones.
		if(image.Contains("heroin") && dataSet.switchList[83]){
			image = image.Replace("heroin","heroin14");
		}

		// Three cases: no window yet creates one; a window for a different speaker (the image
		// name's part before "_", such as "heroin" for "heroin_smile") plays its close animations
		// and a new window replaces it; the same speaker keeps the window and replays its pop
		// animation.
		if(nowTalkWindow == null){
			//회화창이 출력중인지 체크.
			//회화창 프리팹이 없으면 받아오기.
			if(talkWindow == null){
				// Fallback when called before Awake has loaded the prefab.
				talkWindow = Resources.Load("UIPanel/talkWindow_1")as GameObject;
				mother = GameObject.Find("Canvas");
				multiRatio = Screen.height/392f;
			}
			
			nowTalkWindow = Instantiate (talkWindow, new Vector3(0,0,0), Quaternion.identity )as GameObject;
			nowTalkWindow.transform.SetParent(CanvasTransform);
			nowTalkWindow.GetComponent<RectTransform>().transform.localScale = nowTalkWindow.GetComponent<RectTransform>().transform.localScale* multiRatio;
			// Sits on the bottom edge: y = -Screen.height/2 plus half the scaled window height.
			// With 784 pixels, height 120 and ratio 2 this gives -392 + 120 = -272.
			nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-Screen.height/2+	nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y/2*multiRatio);

		}else if(talkingName != dataSet.readCharacterName(image.Split("_"[0])[0])){
			//대화창이 출력 중이고 이미지와 이름이 틀리면...
			dataSet.PlaySound("clicked_2");
			nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
			nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
			
			nowTalkWindow = Instantiate (talkWindow, new Vector3(0,0,0), Quaternion.identity )as GameObject;
			nowTalkWindow.transform.SetParent(CanvasTransform);
			nowTalkWindow.GetComponent<RectTransform>().transform.localScale = nowTalkWindow.GetComponent<RectTransform>().transform.localScale* multiRatio;
			nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-Screen.height/2+	nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y/2*multiRatio);
		}else{
			//대화창이 출력중이고 이름(캐릭터)가 일치할 경우.
			dataSet.PlaySound("clicked_2");
			nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_pop");
			nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_pop");
		}

		// If the image name before "-" is not "none" and its sprite exists, the portrait is shown
		// and text goes to nameText and talkText; otherwise the portrait is hidden and text goes
		// to the _2 fields, blanking the others.
		if((image.Split("-"[0])[0] !="none") && (Sprite)Resources.Load("Illust/"+image,typeof(Sprite))){
			//이미지 할당.
			nowTalkWindow.transform.Find("Image").GetComponent<Image>().color = new Color(1,1,1,1);
			nowTalkWindow.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)Resources.Load("Illust/"+image,typeof(Sprite));
			//이름 할당.
			talkingName = dataSet.readCharacterName(image.Split("_"[0])[0]);
			nowTalkWindow.transform.Find("talkWindow/nameText").GetComponent<Text>().text = talkingName;
			//대화 할당.
			nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = msg;
			nowTalkWindow.transform.Find("talkWindow/nameText_2").GetComponent<Text>().text ="";
			nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text ="";
		}else{
			//이미지 할당.
			nowTalkWindow.transform.Find("Image").GetComponent<Image>().color = new Color(0,0,0,0);
			//이름 할당.
			talkingName = dataSet.readCharacterName(image.Split("_"[0])[0]);
			nowTalkWindow.transform.Find("talkWindow/nameText").GetComponent<Text>().text ="";
			//대화 할당.
			nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = "";
			nowTalkWindow.transform.Find("talkWindow/nameText_2").GetComponent<Text>().text =talkingName;
			nowTalkWindow.transform.Find("talkWindow/talkText_2").GetComponent<Text>().text =msg;
		}



		// The skip button is wired only when skipOK is set; otherwise it is hidden and made
		// non-interactive.
		talkSkipButton = nowTalkWindow.transform.Find("talkWindow/button_skipTalk").gameObject;
		if(skipOK){
			talkSkipButton.GetComponent<ButtonBasic>().targetObj = gameObject;
		}else{
			talkSkipButton.GetComponent<CanvasGroup>().alpha = 0;
			talkSkipButton.GetComponent<CanvasGroup>().interactable = false;
		}
	}

	/// <summary>
	/// Accepted only when skipDelay is exactly zero. The skip goes to the event point, using the
	/// _component message when its action name contains "addComponent", or to DataSet when no event
	/// point is set.
	/// </summary>
	void SkipTalk(){
		if(skipDelay == 0){
			skipDelay = maxSkipDelay;
			talkSkipButton.GetComponent<CanvasGroup>().alpha = 0;	
			talkSkipButton.GetComponent<Button>().interactable = false;
			if(nowEventPoint){
				if(! nowEventPoint.GetComponent<FieldEvent>().nowActionName.Contains("addComponent")){
					nowEventPoint.SendMessage("CheckSkipTalk");
				}else{
					nowEventPoint.SendMessage("CheckSkipTalk_component");
				}
			}else{
				GameObject.Find("DataSet").SendMessage("CheckSkipTalk");
			}

		}
	}
	
	/// <summary>
	/// Drops the window after starting its close animations, so the next ShowTalkWindow builds a
	/// fresh one.
	/// </summary>
	public void CloseTalkWindow(){
		skipOK=false;
		if(nowTalkWindow){
			dataSet.PlaySound("clicked_2");
			nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
			nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
			nowTalkWindow = null;
		}
	}
	
	/// <summary>
	/// Builds the destination list: Room first, then floors unlocked by switches, or the five
	/// CastleNew floors when switch 180 is set; the current scene is removed before buttons are
	/// made.
	/// </summary>
	public void CreateWarpGateList(){
		
		List<string> mapList= new List<string>();
		
		//기본 방...
		mapList.Add("Room");
		if(! dataSet.switchList[180]){
			//원정대 모드가 아니면, 기본적으로 볼 수 있는 맵들.
			mapList.Add("Castle_1_1");


			//20층 까지 공략중이면.
			if(dataSet.switchList[163]){
				mapList.Add("Castle_2_1");
			}
			//30층 까지 공략 중이면.
			if(dataSet.switchList[82]){
				mapList.Add("Castle_3_1");
			}

			//40층 까지 공략중
			if(dataSet.switchList[92]){
				mapList.Add("Castle_4_1");
			}


			//50층 엔딩 로케이션과 (모험중), 51층 스위칭이 있는지 체크 한 후 로케이션 체크.
			if( (dataSet.switchList[93] && ! dataSet.switchList[138] && ! dataSet.switchList[170]) ||(dataSet.switchList[93] && dataSet.switchList[170] && ! dataSet.switchList[138] ) ){
				mapList.Add("Castle_5_2");
			}
		}else{
			mapList.Add("CastleNew_1_1");
			mapList.Add("CastleNew_2_1");
			mapList.Add("CastleNew_3_1");
			mapList.Add("CastleNew_4_1");
			mapList.Add("CastleNew_5_1");

			// CastleNew_3_2 is offered only from CastleNew_3_1 with switch 192.
			if(dataSet.switchList[192] && Application.loadedLevelName.Contains("New_3_1")) {
				mapList.Add("CastleNew_3_2");
			}
		}
		mapList.Remove(Application.loadedLevelName);
		
		if(mapList.Count > 0){
			CreateWindow("questionPanel_multi");
			GameObject.Find("button_closeQuestionListPanel").GetComponent<ButtonBasic>().targetObj = gameObject;
			GameObject.Find("button_closeQuestionListPanel").GetComponent<ButtonBasic>().functionName = "CloseWarpGateList";
			GameObject.Find("questionText").GetComponent<Text>().text = dataSet.infoText_txt[78]; 
			//목록이 복수 이므로 패널을 늘려준다.
			GameObject.Find("questionText").GetComponent<RectTransform>().anchoredPosition += new Vector2 (0,22f*(mapList.Count-1));
			// Each entry beyond the first raises the text, close button and first slot by 22 and
			// grows the background by 44; buttons are spaced 44 apart. Three maps give a 44 shift,
			// 88 more height, and buttons at 0, -44 and -88 from the raised slot.
			GameObject.Find("button_closeQuestionListPanel").GetComponent<RectTransform>().anchoredPosition += new Vector2 (0,22f*(mapList.Count-1));
			
			
			GameObject show;
			GameObject iniPoint = GameObject.Find("iniQListPoint");
			iniPoint.GetComponent<RectTransform>().anchoredPosition += new Vector2 (0,22f*(mapList.Count-1));
			
			nowPanel.transform.Find("questionPanel_multi_sub/Image").GetComponent<RectTransform>().sizeDelta += new Vector2 (0,44f*(mapList.Count-1));
			
			
			for (int i = 0; i < mapList.Count; i++) {
				show 	 = Instantiate (Resources.Load("UIPanel/Buttons/button_question_multi")as GameObject, iniPoint.transform.position, Quaternion.identity)as GameObject;
				show.transform.SetParent(nowPanel.transform.Find("questionPanel_multi_sub").transform);
				show.transform.localScale = show.transform.localScale*multiRatio;
				show.GetComponent<RectTransform>().anchoredPosition = iniPoint.GetComponent<RectTransform>().anchoredPosition+new Vector2 (0,-44f*i);
				show.name="questionButton_"+i;
				show.GetComponent<ButtonBasic>().targetObj = gameObject;
				// Each button carries its scene name in stringMessage, while its label shows the
				// display name.
				show.GetComponent<ButtonBasic>().stringMessage = mapList[i];
				show.transform.Find("Text").GetComponent<Text>().text= dataSet.readCharacterName(mapList[i]);
			}
		}
		// With more than five entries the whole panel also drops by 23.
		if(mapList.Count >5){nowPanel.transform.position -= new Vector3(0,23,0);}
		// HUD hiding is delayed 0.1 seconds.
		Invoke("HideMainUI",0.1f);
	}
	//워프 목록 창 닫기.
	void CloseWarpGateList(){
		// Also clears eventStarting on the warpGate object so the gate's event is no longer marked
		// running.
		ShowMainUI();
		CloseWindow ();
		GameObject.Find("warpGate").GetComponent<FieldEvent>().eventStarting = false;
	}

	
	//필드 워프.
	void FieldWarp(string s){
		// s is the target scene. Going to Room also advances world time and sets dayAlram. The
		// player stops at speed 0, the warp effect plays, and warpPoint "warpingPoint" with angle
		// 180 tells the next scene's Awake where to spawn; the load follows 3.5 seconds later.
		CloseWindow();
		StopUI();
		
		if(s == "Room"){
			dataSet.AddWorldTime(0);
			ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[23]);
			dataSet.dayAlram =true;
		}
		
		eventing =true;
		player.agent.speed =0;
		
		dataSet.PlaySound("warp_1");
		
		Instantiate(Resources.Load("Magic/homeMagicPlan")as GameObject,playerObj.transform.position,Quaternion.Euler(0,0,0));
		player.animator.CrossFade("warpBegin",1f);
		dataSet.warpAngle=180;
		dataSet.warpPoint = "warpingPoint";
		
		Invoke("FieldWarp2",3.5f);
		warpingMap = s;
	}

	/// <summary>
	/// Second half of FieldWarp, after the warp animation.
	/// </summary>
	void FieldWarp2(){
		MoveToScene(warpingMap);
	}



	
	
	//주인공을 집으로 보낸다.
	public void GoHome(){
		// Like a Room warp, but after 3.5 seconds PutBlackScreen sends the player to Room.
		StopUI();
		eventing =true;
		
		dataSet.AddWorldTime(0);
		ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[23]);
		
		player.agent.speed =0;
		
		dataSet.PlaySound("warp_1");
		
		Instantiate(Resources.Load("Magic/homeMagicPlan")as GameObject,playerObj.transform.position,Quaternion.Euler(0,0,0));
		player.animator.CrossFade("warpBegin",1f);
		
		dataSet.dayAlram =true;
		
		Invoke ("PutBlackScreen",3.5f);
	}
	
	//QUESTION 판넬 생성. (ADVANCED)
	public void CreateQuestionPanel(GameObject oriObj,string functionName,int num){
		// "SaveItFinal" uses the diary variant; either way the panel is renamed "questionPanel",
		// so CloseWindow looks for a "questionPanel_sub" child. functionName and oriObj are stored
		// on the QuestionPanel.
		if(functionName != "SaveItFinal"){
			CreateWindow("questionPanel");
		}else{
			CreateWindow("questionPanel_diary");
		}
		nowPanel.name="questionPanel";
		nowPanel.GetComponent<QuestionPanel>().functionName = functionName;
		
		nowPanel.GetComponent<QuestionPanel>().oriTarget = oriObj;
		nowPanel.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text =dataSet.GetInfoText(num);
	}
	
	/// <summary>
	/// Vertical variant; it keeps its prefab name, so its sub child must match that.
	/// </summary>
	public void CreateQuestionPanel_vertical(GameObject oriObj,string functionName,int num){
		CreateWindow("questionPanel_vertical");
		nowPanel.GetComponent<QuestionPanel>().functionName = functionName;
		
		nowPanel.GetComponent<QuestionPanel>().oriTarget = oriObj;
		nowPanel.transform.Find("questionPanel_vertical_sub/questionText").GetComponent<Text>().text =dataSet.GetInfoText(num);
	}
	
	/// <summary>
	/// Prefabs are looked up under UIPanel/Room first, then UIPanel. The player is stopped in the
	/// matching idle pose, the bubble is removed, and the new panel becomes nowPanel and the top of
	/// panelList.
	/// </summary>
	public void CreateWindow(string panelName){
		if(player != null){
			if(player.agent.enabled){
				player.agent.destination = playerObj.transform.position;	
			}
			if(! battleMode){
				player.Animate("idle",0.2f);
			}else{
				player.Animate("idle_battle",0.2f);
			}
		}
		if(nowMiniTalkBox){
			Destroy(nowMiniTalkBox);
		}
		if((GameObject)Resources.Load("UIPanel/Room/"+panelName)){
			nowPanel = Instantiate (Resources.Load ("UIPanel/Room/"+panelName) as GameObject, transform.position, Quaternion.identity )as GameObject;
		}else{
			nowPanel = Instantiate (Resources.Load ("UIPanel/"+panelName) as GameObject, transform.position, Quaternion.identity )as GameObject;
		}
		nowPanel.transform.SetParent(CanvasTransform);
		nowPanel.GetComponent<RectTransform>().transform.localScale = nowPanel.GetComponent<RectTransform>().transform.localScale*multiRatio;
		nowPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		nowPanel.name =panelName;
		panelList.Add(nowPanel);
	}
	
	//패널 창고 정리.
	public void ArrangePanelList(){
		// Removes at most one null, and only from the end; nulls further down stay.
		for (int i = 0; i < panelList.Count; i++) {
			if(panelList[ panelList.Count-1] == null){
				panelList.RemoveAt(panelList.Count-1);
				break;
			}
		}
	}
	
	/// <summary>
	/// Pops the newest panel and plays panelAnimation_basic_close on its "&lt;name&gt;_sub" child;
	/// the object is not destroyed here. closingPanel blocks repeats and movement for 0.1 seconds.
	/// </summary>
	public void CloseWindow(){
		if(! closingPanel && panelList.Count>0){
			closingPanel = true;
			ArrangePanelList();
			if(panelList.Count == 0){
				closingPanel = false;
				return;
			}
			GameObject obj = panelList[panelList.Count-1];
			obj.transform.Find(obj.name+"_sub").GetComponent<Animator>().Play("panelAnimation_basic_close");
			panelList.Remove(obj);
			if(closeWindowAndRelease){
				EventEnd();
				closeWindowAndRelease = false;
			}
			Invoke("ReleaseClosingPanel",0.1f);
		}
	}
	
	/// <summary>
	/// Ends the 0.1-second block set by CloseWindow.
	/// </summary>
	void ReleaseClosingPanel(){
		closingPanel = false;
	}
	
	//모험의 공략(배틀)창 닫기.
	void CloseQuestionWindow_battle(string s){
		// "no" backs out: a monster event jumps to talk 5 and ends, a warrior event to talk 16 and
		// escapes. Any other answer pays needHp and continues the event.
		dataSet.PlaySound("buttonTouch_1");
		questionWindow_battle.transform.Find("questionWindow_battle").GetComponent<Animator>().Play("getItemWindow_close");
		if(s == "no"){
			if(battleType == "monster"){
				nowEventPoint.GetComponent<FieldEvent>().nowTalkNum = 5;
				nowEventPoint.SendMessage("EndTalk_monster");
			}else if(battleType.Contains("warrior")){
				nowEventPoint.GetComponent<FieldEvent>().nowTalkNum = 16;
				nowEventPoint.GetComponent<FieldEvent>().EscapeBattle();
			}
		}else{
			player.SpendHp(nowEventPoint.GetComponent<FieldEvent>().needHp);
			nowEventPoint.SendMessage("DoNextEvent");
		}
	}

	//nowEventPoint에 이벤트 취소 메세지.
	void CancelNowPointEvent(){
		// Asks the current event point, if any, to cancel.
		if(nowEventPoint){
			nowEventPoint.SendMessage("CancelEnd");
		}
	}
	
	//공격창 닫기.
	public void CloseAttackWindow(){
		// Clears the reference after starting the close animation, so ShowAttckWindow can create a
		// new one.
		if(attackWindow){
			dataSet.PlaySound("buttonTouch_1");
			attackWindow.transform.Find("attackWindow").GetComponent<Animator>().Play("getItemWindow_close");
			attackWindow = null;
		}
	}
	
	//배틀 화면 닫기.
	public void CloseBattleWindow(){
		// Only closes the battle panel; EndBattle handles the player effects.
		battleMode = false;
		battleWindow.GetComponent<Animator>().Play("statWindow_close");
	}
	
	//배틀 화면 열기.
	public void ShowBattleWindow(){
		// Opens the battle panel and refreshes the player's HP and MP bars.
		battleMode = true;
		battleWindow.GetComponent<Animator>().Play("statWindow_open");
		player.SetMPHPBar();
	}
	
	//공격창 출력.
	public void ShowAttckWindow(){
		// At most one attack window; its five buttons target the event point rather than this
		// object.
		if(attackWindow == null){
			dataSet.PlaySound("put_1");
			attackWindow = Instantiate (Resources.Load ("UIPanel/attackWindow")as GameObject, centerPos, Quaternion.identity)as GameObject;
			attackWindow.transform.SetParent(mother.transform);
			attackWindow.GetComponent<RectTransform>().transform.localScale = attackWindow.GetComponent<RectTransform>().transform.localScale * multiRatio;
			
			attackWindow.transform.Find("attackWindow/button_escape").GetComponent<ButtonBasic>().targetObj = nowEventPoint;
			attackWindow.transform.Find("attackWindow/button_magic").GetComponent<ButtonBasic>().targetObj = nowEventPoint;
			attackWindow.transform.Find("attackWindow/button_item").GetComponent<ButtonBasic>().targetObj = nowEventPoint;
			attackWindow.transform.Find("attackWindow/button_pat").GetComponent<ButtonBasic>().targetObj = nowEventPoint;
			attackWindow.transform.Find("attackWindow/button_attack").GetComponent<ButtonBasic>().targetObj = nowEventPoint;
		}
	}
	
	//전투 -> 진행 -> 정보창.
	public void ShowQuestionWindow_battle(string type){
		// The part of type before the first comma picks the prefab, such as "monster" or
		// "warrior".
		dataSet.PlaySound("pop_0");

		float needHp = nowEventPoint.GetComponent<FieldEvent>().needHp;

		questionWindow_battle = Instantiate (Resources.Load ("UIPanel/questionWindow_battle_"+type.Split(","[0])[0])as GameObject, centerPos, Quaternion.identity)as GameObject;
		questionWindow_battle.transform.SetParent(CanvasTransform);
		questionWindow_battle.GetComponent<RectTransform>().transform.localScale = questionWindow_battle.GetComponent<RectTransform>().transform.localScale * multiRatio;
		
		questionWindow_battle.transform.Find("questionWindow_battle/button_close").GetComponent<ButtonBasic>().targetObj = gameObject;
		questionWindow_battle.transform.Find("questionWindow_battle/button_ok").GetComponent<ButtonBasic>().targetObj = gameObject;
		
		battleType = type;
		
		if(type == "monster"){
			//일정한 전투력에서 소비하는 체력 비율.
			float mHp = nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Monster>().hp;
			// Percentage clamped to 0..100. Example: monster hp 100, spellPoint 60, maxHP 100,
			// nowHp 80, luck 5, condition 10 gives 100 - 40 - 4 + 5 - 7 = 54. Higher spellPoint
			// and luck raise it; missing HP and condition lower it.
			float lossChance = Mathf.Floor(100-(mHp-dataSet.spellPoint)/mHp*100 -(dataSet.maxHP-dataSet.nowHp)/dataSet.maxHP *20 + dataSet.luck - dataSet.condition*0.7f);
			if(lossChance >100){
				lossChance = 100;
			}else if(lossChance <0){
				lossChance = 0;
			}
			nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Monster>().lossChance = lossChance;
			
			
			questionWindow_battle.transform.Find("questionWindow_battle/battleInfo").GetComponent<Text>().text =dataSet.GetUIText(5)+" "+needHp+", "+dataSet.GetUIText(6) +" "+lossChance +"%";
		}else{
			// The result is read by position: [3] and [4] become the info text and [5] the
			// illustration name.
			List<string> warrior_data = dataSet.readXML(dataSet.warriorListXML,"id,"+type.Split(","[0])[1]+",hp,def,power,name_"+dataSet.language+",explain_"+dataSet.language+",imageID");
			
			//일정한 전투력에서 소비하는 체력 비율.
			float maxHp = nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().maxHp;
			float power = nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().power;
			float def = nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().def;
			
			questionWindow_battle.transform.Find("questionWindow_battle/warriorInfoText").GetComponent<Text>().text =warrior_data[3]+"\n"+warrior_data[4];
			questionWindow_battle.transform.Find("questionWindow_battle/warriorStatText").GetComponent<Text>().text =dataSet.GetUIText(38)+" "+maxHp+", "+dataSet.GetUIText(23) +" "+power +", "+dataSet.GetUIText(40) +" "+def;
			
			questionWindow_battle.transform.Find("questionWindow_battle/warriorImage").GetComponent<Image>().sprite = (Sprite)Resources.Load("Illust/"+warrior_data[5],typeof(Sprite));
			
		}
		
		// Too little HP disables OK and dims it to 20% alpha, leaving only the close button.
		if(dataSet.nowHp < needHp){
			questionWindow_battle.transform.Find("questionWindow_battle/button_ok").GetComponent<Button>().enabled = false;
			questionWindow_battle.transform.Find("questionWindow_battle/button_ok").GetComponent<Image>().color = new Color(1,1,1,0.2f);
		}
		
		
	}
	
	//아이템 획득창 표시.
	public void ShowGetItemWindow(string type,string id){
		// Items and magic fly to the bag icon, gold to the gold bar; the id of the reward lands in
		// nowGettingID.
		dataSet.PlaySound("pop_1");
		getItemWindow = Instantiate (Resources.Load ("UIPanel/getItemWindow")as GameObject, centerPos, Quaternion.identity)as GameObject;
		nowItemSpriteObj =getItemWindow.transform.Find("getItemWindow/itemImage").gameObject;
		
		getItemWindow.transform.Find("getItemWindow/button_toHome").GetComponent<ButtonBasic>().targetObj = gameObject;


		
		if(type == "item"){
			
			//아이템 획득으로 인식.
			itemAnimationTargetObj = bagIconObj;
			
			//아이템의 스프라이트.
			nowItemSpriteObj.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item/itemSprite_"+id,typeof(Sprite));
			
			//아이템의 정보배열 받아옴.
			//power,name,explain
			List<string> itemData  =dataSet.readXML(dataSet.itemListXML,"id,"+ id +",power,name_"+dataSet.language+",explain_"+dataSet.language);
			
			//이름, 설명 출력.
			getItemWindow.transform.Find("getItemWindow/nameText").GetComponent<Text>().text = itemData[1];
			// Fields come back in query order: power, name, explanation; "#power" in the text
			// becomes the power value.
			getItemWindow.transform.Find("getItemWindow/infoText").GetComponent<Text>().text = itemData[2].Replace("#power",itemData[0]);

			nowGettingID = id;
		}else if(type == "gold"){
			itemAnimationTargetObj = goldBar;
			
			nowItemSpriteObj.GetComponent<Image>().sprite = (Sprite)Resources.Load("icon_gold",typeof(Sprite));

			// id must hold a whole number here. With warrior_7 along there is 20% extra: 55 shows
			// a bonus of 11 and becomes 66.
			gettingGold = int.Parse(id);

			//동행 동물에 따른 획득 금액 보너스.
			string bonusText = "";
			if(dataSet.nowAnimal =="warrior_7"){
				bonusText = dataSet.GetUIText(112).Replace("#count",Mathf.Floor(gettingGold*0.2f).ToString());
				gettingGold =  int.Parse(Mathf.Floor(gettingGold*1.2f).ToString());
			}


			
			getItemWindow.transform.Find("getItemWindow/nameText").GetComponent<Text>().text = dataSet.GetUIText(65).Replace("#gCount",gettingGold.ToString());
			getItemWindow.transform.Find("getItemWindow/infoText").GetComponent<Text>().text = bonusText;

			
			// Gold pickups have no send-home option; the close button is forced usable with UI
			// text 2.
			Destroy(getItemWindow.transform.Find("getItemWindow/button_toHome").gameObject);
			
			getItemWindow.transform.Find("getItemWindow/button_close").GetComponent<Button>().interactable = true;
			getItemWindow.transform.Find("getItemWindow/button_close/Text").GetComponent<SimpleUIText>().enabled = false;
			getItemWindow.transform.Find("getItemWindow/button_close/Text").GetComponent<Text>().text = dataSet.GetUIText(2);
			//id값 초기화 방지.
			nowGettingID ="gold";
			
		}else if(type =="magic"){
			//마법 획득으로 인식.
			itemAnimationTargetObj = bagIconObj;
			
			//마법의 스프라이트.
			nowItemSpriteObj.GetComponent<Image>().sprite = (Sprite)Resources.Load("Magic/magicCircle_"+id,typeof(Sprite));
			
			//마법의 정보배열 받아옴.
			//name,explain
			List<string> magicData  =dataSet.readXML(dataSet.magicPlanListXML,"id,"+ id +",name_"+dataSet.language+",explain_"+dataSet.language);
			
			//이름, 설명 출력.
			getItemWindow.transform.Find("getItemWindow/nameText").GetComponent<Text>().text = magicData[0];
			getItemWindow.transform.Find("getItemWindow/infoText").GetComponent<Text>().text = magicData[1];
			nowGettingID = id;
		}


		getItemWindow.transform.SetParent(mother.transform);
		getItemWindow.GetComponent<RectTransform>().transform.localScale = getItemWindow.GetComponent<RectTransform>().transform.localScale * multiRatio;
		getItemWindow.transform.Find("getItemWindow/button_close").GetComponent<ButtonBasic>().targetObj = gameObject;

		if(type == "item"){
			List<string> itemData = dataSet.readXML(dataSet.itemListXML,"id,"+id+",type");

			// Pocket-type items lose the close button, so ItemToHome is the only way out and its
			// label uses UI text 133.
			if(itemData[0].Contains("pocket")){
				Destroy(getItemWindow.transform.Find("getItemWindow/button_close").gameObject);
				getItemWindow.transform.Find("getItemWindow/button_toHome/Text").GetComponent<SimpleUIText>().num = 133;
			}
		}
	}
	
	//획득창 닫기.
	void CloseGetItemWindow(){

		
		//가방이 가득 차지 않았으면 획득 진행.
		if(dataSet.fieldBag.Count < dataSet.maxBagCount && nowGettingID != "gold" ){
			// The bag route needs a free slot and a non-gold id: the id goes into fieldBag and
			// checkingFieldBag, a getItem pickup object is destroyed, the id is cleared, the event
			// continues and the sprite shrinks to 70%. Gold only plays the close animation and
			// continues. A full bag shows info 93 and leaves the window open.
			dataSet.PlaySound("buttonTouch_1");

			//아이템 획득창을 닫는다.
			getItemWindow.transform.Find("getItemWindow").GetComponent<Animator>().Play("getItemWindow_close");
			
			if(nowEventPoint){
				string type = nowEventPoint.GetComponent<FieldEvent>().type;
				string rewardType = nowEventPoint.GetComponent<FieldEvent>().rewardType;		//보상의 종류.
				if(dataSet.fieldBag.Count >= dataSet.maxBagCount &&  rewardType !="gold"){
					//가방이 가득 찼고 원래 줄 보상이 골드가 아니면..
					if(type == "getItem"){
						Destroy(nowEventPoint.GetComponent<FieldEvent>().obj);
					}
					
					ShowInfoPopWindow(23);
					if(nowGettingID.Contains("m#")){
						dataSet.AddMagic(nowGettingID);
					}else{
						dataSet.AddItem(nowGettingID);
					}
					dataSet.checkingFieldBag.Add(nowGettingID);
					
					nowEventPoint.SendMessage("DoNextEvent");
					Destroy(nowItemSpriteObj);
					
				}else{
					if(nowGettingID != "gold"){
						//아이템 또는 마법 획득.
						if(nowGettingID.Length >0){
							dataSet.fieldBag.Add(nowGettingID);
							dataSet.checkingFieldBag.Add(nowGettingID);
							if(type == "getItem"){
								Destroy(nowEventPoint.GetComponent<FieldEvent>().obj);
							}
						}
						nowGettingID = "";
					}
					nowEventPoint.SendMessage("DoNextEvent");
					nowItemSpriteObj.transform.localScale *= 0.7f;
					
				}
			}
		}else if(nowGettingID == "gold"){
			dataSet.PlaySound("buttonTouch_1");
			getItemWindow.transform.Find("getItemWindow").GetComponent<Animator>().Play("getItemWindow_close");
			nowEventPoint.SendMessage("DoNextEvent");
		}else{
			ShowInfoPopWindow(93);
		}
		// Runs on every path: pending gold is credited here, and GettingEffect zeroes it 0.5
		// seconds later.
		dataSet.GetGold(gettingGold);
		Invoke("GettingEffect",0.5f);
	}
	
	/// <summary>
	/// Animates whichever icon the last pickup targeted; gold pickups also play the money sound and
	/// refresh the gold text.
	/// </summary>
	void GettingEffect(){
		itemAnimationTargetObj.GetComponent<Animator>().Play("button_bag_animation_get");
		//강제이동을 하면서(쉐이크포함) 보석을 얻는 대사등이 나오는 곳이 있으므로, 급히 사운드를 붙여봄.
		if(gettingGold > 0){
			dataSet.PlaySound("money");
			gettingGold =0;
			SetGoldText();
		}else{
			dataSet.PlaySound("getSomething_2");
		}
	}
	
	//취득한 아이템을 집으로 보낸다.
	void ItemToHome(){
		// A window that still has its close button is a normal item (bag message); without it, a
		// pocket item. The id goes to magic, the book list or home items by its marker and is
		// recorded in checkingFieldBag.
		if(getItemWindow.transform.Find("getItemWindow/button_close")){
			Invoke("SendingOKMessage_bag",0.2f);
		}else{
			Invoke("SendingOKMessage_pocket",0.2f);
		}
		getItemWindow.transform.Find("getItemWindow").GetComponent<Animator>().Play("getItemWindow_close");
		Destroy(nowItemSpriteObj);


		if(nowGettingID.Contains("m#")){
			dataSet.AddMagic(nowGettingID);
		}else if(nowGettingID.Contains("magicBook")){
			dataSet.bookList.Add(nowGettingID);
		}else{
			dataSet.AddItem(nowGettingID);
		}
		dataSet.checkingFieldBag.Add(nowGettingID);
		
		
		
		if(nowEventPoint.GetComponent<FieldEvent>().type == "getItem"){
			Destroy(nowEventPoint.GetComponent<FieldEvent>().obj);
		}
	}
	
	//가방에 보낸이후 FieldEvent쪽으로 메시지 전송.
	void SendingOKMessage_bag(){
		// Continues the event and shows info 24, only while an event point exists.
		if(nowEventPoint){
			nowEventPoint.SendMessage("DoNextEvent");
			ShowInfoPopWindow(24);
		}
	}
	/// <summary>
	/// Pocket variant; continues the event and shows info 79.
	/// </summary>
	void SendingOKMessage_pocket(){
		nowEventPoint.SendMessage("DoNextEvent");
		ShowInfoPopWindow(79);
	}

	//정보 팝업창을 띄워준다.
	public void ShowInfoPopWindow(int i){
		// Width fits the text at 0.7 of its preferred width plus 35, height 70; a preferred width
		// of 300 gives 245.
		dataSet.PlaySound("pop_1");

		nowInfoPopWindowObj = Instantiate(infoPopWindow,centerPos,Quaternion.identity)as GameObject;
		nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text = dataSet.GetInfoText(i);
		
		nowInfoPopWindowObj.transform.SetParent(CanvasTransform);
		nowInfoPopWindowObj.GetComponent<RectTransform>().transform.localScale = nowInfoPopWindowObj.GetComponent<RectTransform>().transform.localScale * multiRatio;

		nowInfoPopWindowObj.transform.Find("infoPopWindow").GetComponent<RectTransform>().sizeDelta = new Vector2(nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().preferredWidth * 0.7f + 35f, 70f);
	}
	//정보 팝업창에서 문구를 바꿔서 보여주기 = r.
	public void ShowInfoPopWindow_r(int i,string replaceTarget,string replaceText){
		// Same popup with replaceTarget swapped for replaceText, parented to mother instead of the
		// canvas.
		dataSet.PlaySound("pop_1");

		nowInfoPopWindowObj = Instantiate(infoPopWindow,centerPos,Quaternion.identity)as GameObject;
		nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text = dataSet.GetInfoText(i).Replace(replaceTarget,replaceText);
		
		nowInfoPopWindowObj.transform.SetParent(mother.transform);
		nowInfoPopWindowObj.GetComponent<RectTransform>().transform.localScale = nowInfoPopWindowObj.GetComponent<RectTransform>().transform.localScale * multiRatio;
		nowInfoPopWindowObj.transform.Find("infoPopWindow").GetComponent<RectTransform>().sizeDelta = new Vector2(nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().preferredWidth * 0.7f + 35f, 70f);
	}
	
	//감정 팝업창.
	public void ShowEmotionPop(GameObject target,int emotionNum){
		// Pops the emotion_<emotionNum> icon at the screen point 0.4 above the target.
		dataSet.PlaySound("buttonTouch_1");
		GameObject show = Instantiate (Resources.Load("UIPanel/emotionPop")as GameObject,new Vector3 (0, 0, 0), Quaternion.identity)as GameObject;
		Vector3 ppos = target.transform.position+ new Vector3(0,0.4f,0);
		Vector2 screenPoint = mainCamera.WorldToScreenPoint(ppos);

		show.GetComponent<RectTransform>().anchoredPosition = screenPoint;
		show.transform.Find("emotionPop/emotionPop").GetComponent<Image>().sprite = (Sprite)Resources.Load("EmotionIcon/emotion_"+emotionNum,typeof(Sprite));
		show.GetComponent<RectTransform>().transform.localScale = show.GetComponent<RectTransform>().transform.localScale * multiRatio;
		show.transform.SetParent(mother.transform);
		
	}
	
	//체력바 생성.
	public void MakeEnemyHpBar(GameObject target){
		// Creates the mini HP bar for the warrior of the current event point and has it fill in
		// its text.
		nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hpBar =Instantiate(Resources.Load("UIPanel/miniHpBar")as GameObject,transform.position,Quaternion.identity)as GameObject;
		nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hpBar.transform.localScale = nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hpBar.transform.localScale * multiRatio;
		nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().hpBar.name="enemyHpBar";
		nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().SetHpText();
	}
	// 간단 대화창 출력. 앞의 타겟에 메세지를 출력.
	public   void ShowMiniTalkBox(GameObject target,string mesg){
		// Replaces any current bubble. Text wider than 150 wraps: a preferred width of 320 gives
		// floor(320/150) = 2, so the text area is 300 by 80, the box 165 by 84, and the anchor
		// rises 0.16.
		if(nowMiniTalkBox){
			Destroy (nowMiniTalkBox);
		}
		
		//미니톡, 캐릭터 따라 움직임 구현.
		miniTalkBoxTarget = target;
		
		
		nowMiniTalkBox = Instantiate (miniTalkBox, new Vector3(0,0,0), Quaternion.identity )as GameObject;

		Vector3 ppos = miniTalkBoxTarget.transform.position + new Vector3(0,0.4f,0);
		Vector2 screenPoint = mainCamera.WorldToScreenPoint(ppos);
		
		nowMiniTalkBox.GetComponent<RectTransform>().anchoredPosition = screenPoint;
		
		nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().text =mesg;
		
		float textWidth = nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().preferredWidth;
		
		if(textWidth > 150f){
			nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Wrap;
			
			nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(300f,40f+20f*Mathf.Floor(textWidth/150f));
			
			nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(165f,40f+22f*Mathf.Floor(textWidth/150f));
			
			
			miniTalkSubPosition = new Vector3(0,0.08f*Mathf.Floor(textWidth/150f),0);
		}else{
			nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(textWidth+25f,55f);
			// Short lines are shifted right so a narrow bubble sits beside the head: 0.2 below
			// width 80, 0.1 below 100. Widths from 100 to 150 get no offset.
			if(textWidth < 80){
				miniTalkSubPosition = new Vector3(0.2f,0,0);
			}else if(textWidth < 100){
				miniTalkSubPosition = new Vector3(0.1f,0,0);
			}else{
				miniTalkSubPosition = new Vector3(0,0,0);
			}
		}
		
		// Scaled and parented last; Update then keeps it over its target each frame.
		nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale = nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale * multiRatio;
		nowMiniTalkBox.transform.SetParent(mother.transform);
	}
	
	//주인공 대사 간단하게.
	public void ShowPlayerTalkBox(){
		// Does nothing until some bubble target has been set and still exists. It then shows a
		// random unused chatter line over the player, removes it from the pool and refills once
		// empty; sizing matches ShowMiniTalkBox.
		if(miniTalkBoxTarget){
			//캐릭터의 대사는 랜덤으로...
			int i = Random.Range(0,fieldTalkList.Count);
			
			nowMiniTalkBox = Instantiate (miniTalkBox, new Vector3(0,0,0), Quaternion.identity )as GameObject;
			
			//미니톡, 캐릭터 따라 움직임 구현.
			miniTalkBoxTarget = playerObj;
			
			Vector3 ppos = miniTalkBoxTarget.transform.position + new Vector3(0,0.4f,0);
			Vector2 screenPoint = mainCamera.WorldToScreenPoint(ppos);
			
			nowMiniTalkBox.GetComponent<RectTransform>().anchoredPosition = screenPoint;
			
			nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().text =fieldTalkList[i];
			
			float textWidth = nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().preferredWidth;
			
			if(textWidth > 150f){
				nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Wrap;
				
				nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(300f,40f+20f*Mathf.Floor(textWidth/150f));
				nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(165f,40f+22f*Mathf.Floor(textWidth/150f));
				
				miniTalkSubPosition = new Vector3(0,0.08f*Mathf.Floor(textWidth/150f),0);
			}else{
				nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(textWidth+25f,55f);
				
				if(textWidth < 80){
					miniTalkSubPosition = new Vector3(0.2f,0,0);
				}else if(textWidth < 100){
					miniTalkSubPosition = new Vector3(0.1f,0,0);
				}else{
					miniTalkSubPosition = new Vector3(0,0,0);
				}
			}
			
			nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale = nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale * multiRatio;
			nowMiniTalkBox.transform.SetParent(mother.transform);
			
			fieldTalkList.RemoveAt(i);
			if(fieldTalkList.Count == 0){
				GetFieldTalk();
			}
		}
	}

	/// <summary>
	/// Appends every DataSet chatter line to the pool.
	/// </summary>
	void GetFieldTalk(){
		for (int i = 0; i < dataSet.fieldTalk_txt.Length; i++) {
			fieldTalkList.Add(dataSet.fieldTalk_txt[i]);
		}
	}
	
	/// <summary>
	/// Parks the player, starts an event and asks with info 67; "no" is wired to CloseGoHomeWindow,
	/// which also ends the event.
	/// </summary>
	void GoHomeQuestion(){
		player.agent.destination = playerObj.transform.position;
		player.Animate("idle",0.2f);
		movingCheck = false;
		
		EventStart();
		CreateQuestionPanel(gameObject,"GoHome",67);
		GameObject.Find("button_no").GetComponent<ButtonBasic>().targetObj = gameObject;
		GameObject.Find("button_no").GetComponent<ButtonBasic>().functionName = "CloseGoHomeWindow";
	}
	
	void CloseGoHomeWindow(){
		CloseWindow();
		EventEnd();
	}
	
	//집으로 돌아간다.
	public void EnterTheHome(){
		// Immediate trip home: freezes UI and player, advances world time, sets timeAlram, and
		// fades to Room at once.
		StopUI();
		eventing = true;
		
		player.eventing = true;
		movingCheck = false;
		dataSet.AddWorldTime(0);
		
		player.agent.speed = 0f;
		
		dataSet.timeAlram = true;
		
		PutBlackScreen();
	}
	
	//블랙 스크린 생성 후 집으로 돌아가게한다.
	void PutBlackScreen(){
		// Fade panel with scene "Room" and bColor 1; MoveToScene uses bColor 0.
		GameObject show = Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, centerPos, Quaternion.identity )as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.transform.localScale = show.transform.localScale * multiRatio*2;
		show.GetComponent<BlackScreenPanel>().sceneName = "Room";
		show.GetComponent<BlackScreenPanel>().bColor = 1f;
	}
	
	/// <summary>
	/// Scene changes go through the black panel rather than a direct load; the panel gets scene s
	/// and bColor 0.
	/// </summary>
	public void MoveToScene(string s){
		GameObject show = Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, centerPos, Quaternion.identity )as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.transform.localScale = show.transform.localScale * multiRatio*2;
		show.GetComponent<BlackScreenPanel>().sceneName = s;
		show.GetComponent<BlackScreenPanel>().bColor = 0f;
	}
	
	
	//모든 버튼 작동을 멈춤.
	public  void StopUI(){
		// Marks an event, makes all six HUD buttons non-interactive and turns off the minimap;
		// OpenUI restores the buttons and eventing but leaves the minimap off.
		eventing = true;
		GameObject.Find("button_pause").GetComponent<Button>().interactable = false;
		
		GameObject.Find("button_bag").GetComponent<Button>().interactable = false;
		GameObject.Find("button_toHome").GetComponent<Button>().interactable = false;
		GameObject.Find("button_tent").GetComponent<Button>().interactable = false;
		GameObject.Find("button_history").GetComponent<Button>().interactable = false;
		GameObject.Find("button_minimap").GetComponent<Button>().interactable = false;

		minimapCamera.GetComponent<Camera>().enabled = false;
	}
	
	//모든 버튼 작동 재개.
	public  void OpenUI(){
		eventing = false;
		GameObject.Find("button_pause").GetComponent<Button>().interactable = true;
		
		GameObject.Find("button_bag").GetComponent<Button>().interactable = true;
		GameObject.Find("button_toHome").GetComponent<Button>().interactable = true;
		GameObject.Find("button_tent").GetComponent<Button>().interactable = true;
		GameObject.Find("button_history").GetComponent<Button>().interactable = true;
		GameObject.Find("button_minimap").GetComponent<Button>().interactable = true;
	}

	void ReleaseEventingBool(){
		eventing = false;
	}

	/// <summary>
	/// Toggles the minimap and stores the choice in the miniMap preference that Awake and
	/// ShowMainUI read; eventing is held for 0.2 seconds so this tap is not taken as a move.
	/// </summary>
	void ShowMinimap(){
		player.agent.destination = playerObj.transform.position;
		player.Animate("idle",0.2f);
		movingCheck = false;
		eventing = true;
		Invoke("ReleaseEventingBool",0.2f);

		dataSet.PlaySound("clicked_2");
		if(! minimapCamera.GetComponent<Camera>().enabled){
			PlayerPrefs.SetInt("miniMap",1);
			minimapCamera.GetComponent<Camera>().enabled = true;
		}else{
			PlayerPrefs.SetInt("miniMap",0);
			minimapCamera.GetComponent<Camera>().enabled = false;
		}
	}

	/// <summary>
	/// Enables the Button component itself on object s; interactable is not changed.
	/// </summary>
	public void OpenTargetUI(string s){
		GameObject.Find(s).GetComponent<Button>().enabled = true;
	}

	/// <summary>
	/// Expedition mode (switch 180) forces hour 12 and resets merchantTimeList[0]. Outdoors before
	/// 6 or from 18, materials and background darken by minusTime: at hour 3 it is 5, giving
	/// (0.685, 0.75, 0.875); at hour 20 it is 6. Any scene name containing Cave or Castle counts as
	/// indoors.
	/// </summary>
	void SetTimeLight(){
		//원정대 모드에서는 오전이다.
		if(dataSet.switchList[180]){
			dataSet.worldTime = 12;
			dataSet.merchantTimeList[0] = 0;
		}
		float nowTime = dataSet.worldTime%24;
		float minusTime = 0;
		bool indoor = false;
		string[] indoors = new string[]{"Cave","Castle"};
		string nowScene = Application.loadedLevelName;
		for (int i = 0; i < indoors.Length; i++) {
			if(nowScene.Contains(indoors[i])){
				indoor = true;
				break;
			}
		}
		if((nowTime < 6 &&! indoor) || ((nowTime) >= 18 &&! indoor)){
			if(nowTime < 6){
				minusTime = 8-nowTime;
			}else{
				minusTime = nowTime-14;
			}
			
			for (int i = 0; i < fieldMapping.Length; i++) {
				fieldMapping[i].color = new Color(1-0.063f*minusTime,1-0.05f*minusTime,1-0.025f*minusTime,1);
			}
			
			mainCamera.backgroundColor = new Color(1-0.063f*minusTime,1-0.05f*minusTime,1-0.025f*minusTime,1);
		}else if(cameraColor != new Color(0f,0f,0f,0f)){
			mainCamera.backgroundColor = cameraColor;
			for (int i = 0; i < fieldMapping.Length; i++) {
				fieldMapping[i].color = new Color(1-0.063f*minusTime,1-0.05f*minusTime,1-0.025f*minusTime,1);
			}
		}else{
			mainCamera.backgroundColor = new Color(0.15f,0.15f,0.15f,0);			
		}
		
	}
	
	/// <summary>
	/// Resets every field material to white and the background to dark grey.
	/// </summary>
	public void SetDayLight(){
		for (int i = 0; i < fieldMapping.Length; i++) {
			fieldMapping[i].color = new Color(1,1,1,1);
		}
		
		mainCamera.backgroundColor = new Color(0.15f,0.15f,0.15f,0);	
	}
	
	
	
	//응답 방식을 지정하는 QUESTION 판넬 생성.
	public void CreateQuestionPanel(GameObject oriObj,string functionName,int num,int responseType){
		// Unlike the other overload, this panel is not pushed to panelList or made nowPanel, and
		// responseType goes to QuestionPanel. Text 16 gets #needHP replaced with the event's HP
		// cost.
		GameObject show = Instantiate (Resources.Load ("UIPanel/Room/questionPanel") as GameObject, transform.position, Quaternion.identity )as GameObject;
		
		show.transform.SetParent(CanvasTransform);
		show.GetComponent<RectTransform>().transform.localScale = show.GetComponent<RectTransform>().transform.localScale*multiRatio;
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.name="questionPanel";
		show.GetComponent<QuestionPanel>().functionName = functionName;
		
		show.GetComponent<QuestionPanel>().oriTarget = oriObj;
		show.GetComponent<QuestionPanel>().playCenterResponseType = responseType;
		if(num != 16){
			show.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text =dataSet.GetInfoText(num);
		}else{
			//도망가기의 경우 소비체력을 정확하게 표시.
			show.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text =dataSet.GetInfoText(num).Replace("#needHP",nowEventPoint.GetComponent<FieldEvent>().needHp.ToString());
		}
	}





	//체육 모드 진행.
	void ShowInfoPopSport(){
		// Sport hint, scheduled by CheckSportMode.
		ShowInfoPopWindow(96);
	}
	/// <summary>
	/// Step-based progress when sportMaxStep is positive, otherwise time-based with sportMaxTimes.
	/// </summary>
	void ShowProgressBar(){
		GameObject show2 = Instantiate (Resources.Load ("UIPanel/sportProgressPanel")as GameObject,transform.position,Quaternion.identity)as GameObject;
		show2.transform.SetParent(UnityEngine.GameObject.Find("Canvas").transform);
		show2.GetComponent<RectTransform>().transform.localScale = show2.GetComponent<RectTransform>().transform.localScale * Screen.height/392f;
		show2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show2.name = "sportProgressPanel";

		if(sportMaxStep>0){
			show2.GetComponent<SportProgressPanel>().maxSteps = sportMaxStep;
		}else{
			show2.GetComponent<SportProgressPanel>().maxTimes =sportMaxTimes;
		}
		show2.GetComponent<SportProgressPanel>().sprt = dataSet.sportIcon;
		dataSet.fieldSportMode = false;
	}

	/// <summary>
	/// Runs from Awake when DataSet is in a sport mode: freezes UI, hides the HUD, shows the
	/// progress bar after 0.5 seconds and the hint after 2 seconds if sportStep is below 2. Cases 0
	/// and 2 set waypoints for OperateSport; cases 3, 4, 8 and 9 schedule EndSport instead.
	/// </summary>
	void CheckSportMode(){
		if(dataSet.sportMode > -1 ){
			StopUI();
			HideMainUI();
			sportMode =dataSet.sportMode;
			Invoke("ShowProgressBar",0.5f);
			if(dataSet.sportStep < 2){
				Invoke("ShowInfoPopSport",2f);
			}

			switch (sportMode) {
			case 0: //검무
				//방어력 옷과, 막대기 삭제.
				Destroy(GameObject.Find("robe").gameObject);
				Destroy(GameObject.Find("stick").gameObject);

				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[31]);
				
				
				//지나가야할 좌표들.
				sportMaxStep = 6;
				// Six waypoints, sportPoint_0 to sportPoint_5; the first target is
				// sportPoints[sportStep].
				for (int i = 0; i < 6; i++) {
					sportPoints.Add(GameObject.Find("sportPoint_"+i).transform.position);				
				}
				//첫 시작 포인트 찍어주기.
				player.agent.destination = sportPoints[sportStep];
				//달리는 모션으로 변환.
				player.Animate("run_2",0);
				break;
			case 2://수영
				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[134]);
				
				//지나가야할 좌표들.
				sportMaxStep = 4;	//4 + 1(5바퀴)
				// Four waypoints, sportPoint_6 to sportPoint_9.
				for (int i = 6; i < 10; i++) {
					sportPoints.Add(GameObject.Find("sportPoint_"+i).transform.position);
				}
				
				//방어력 옷과, 막대기 삭제.
				Destroy(GameObject.Find("robe").gameObject);
				Destroy(GameObject.Find("stick").gameObject);
				Destroy(GameObject.Find("hat").gameObject);
				Destroy(GameObject.Find("skirt").gameObject);
				
				playerObj.transform.position = GameObject.Find("sportPoint_6").transform.position;
				//달리는 모션으로 변환.
				player.Animate("run",0.5f);
				//첫 시작 포인트 찍어주기.
				player.agent.destination = sportPoints[sportStep];
				
				break;
			case 3://펀치
				//방어력 옷과, 막대기 삭제.
				Destroy(GameObject.Find("robe").gameObject);
				Destroy(GameObject.Find("stick").gameObject);

				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[2]);
				
				playerObj.transform.position = GameObject.Find("sportPoint_10").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0,0,0);
				player.Animate("fight",0.5f);
				
				
				talkImage = "heroin_sigh";
				nowTalkNum = 136;
				soundName = "punch_1";
				srTime = 0.5f;
				soundRatating = true;
				SoundRotate();
				// Punch sound every 0.5 seconds, a 5-second bar, and the end at 6 seconds.
				sportMaxTimes = 5f;
				
				Invoke("EndSport",6f);
				break;
			case 4://탁구
				//방어력 옷과, 막대기 삭제.
				Destroy(GameObject.Find("robe").gameObject);
				Destroy(GameObject.Find("stick").gameObject);

				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[2]);
				
				playerObj.transform.position = GameObject.Find("sportPoint_11").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0,0,0);
				player.Animate("punch",0.5f);
				
				
				talkImage = "heroin_sigh";
				nowTalkNum = 136;
				soundName = "punch_1";
				srTime = 0.5f;
				soundRatating = true;
				SoundRotate();
				
				sportMaxTimes = 4f;
				
				Invoke("EndSport",5f);
				break;
			case 8://마법
				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[2]);
				
				playerObj.transform.position = GameObject.Find("sportPoint_13").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0,0,0);
				
				talkImage = "heroin_smile";
				nowTalkNum = 139;
				
				SportMagic();
				sportMaxTimes = 6f;
				Invoke("EndSport",7f);
				break;
			case 9://명상
				//막대기 삭제.
				Destroy(GameObject.Find("stick").gameObject);
				ShowMiniTalkBox(playerObj,dataSet.fieldEventTalk_txt[99]);
				
				// The agent is disabled before the teleport, and the face shows closed eyes until
				// EndSport restores it.
				playerObj.GetComponent<NavMeshAgent>().enabled = false;
				playerObj.transform.position = GameObject.Find("sportPoint_12").transform.position;
				playerObj.transform.rotation = Quaternion.Euler(0,180f,0);
				playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_eyeClose") as Texture;
				
				player.Animate("meditation",0.5f);
				
				talkImage = "heroin_normal";
				nowTalkNum = 137;
				sportMaxTimes = 6f;
				
				Invoke("EndSport",7f);
				break;
			}
		}
		
	}

	/// <summary>
	/// Plays and reschedules itself every srTime until soundRatating is cleared.
	/// </summary>
	void SoundRotate(){
		if(soundRatating){
			dataSet.PlaySound(soundName);
			Invoke("SoundRotate",srTime);
		}
	}

	/// <summary>
	/// Called every frame from Update. Sword dance: within 0.5 of each point the player runs on to
	/// the next; after the last, to iniDestination with sportStep equal to the count, and the next
	/// arrival ends the sport.
	/// </summary>
	void OperateSport(){
		switch (sportMode) {
		//검무 실행 방법.
		case 0:
				//지나가야 할 좌표로 가깝다면.
				if(player.agent.remainingDistance < 0.5f){
					//아직 좌표에 도착하지 않았다면...
					if(sportStep < sportPoints.Count){
						playerObj.GetComponent<Animator>().CrossFade("run_2",0.2f);
						playerObj.GetComponent<Animator>().speed =1.3f;


							if(sportStep < sportPoints.Count-1){
								sportStep++;
								player.agent.destination = sportPoints[sportStep];
							}else{
									player.agent.destination = GameObject.Find("iniDestination").transform.position;
								sportStep++;
							}
					}else{
						playerObj.GetComponent<Animator>().Play("idle_battle");
						dataSet.sportMode = -1;
						sportMode =-1;
						ShowTalkWindow(dataSet.fieldEventTalk_txt[32],"heroin_normal");
						ShowInfoPopWindow(27);
						// "#nhp" becomes the DataSet sport text and "nn" a line break; the fade
						// home follows 3 seconds later.
						GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#nhp",dataSet.sportModeInfoText).Replace("nn","\n");
						eventing = true;
						Invoke("FadeHome",3f);
					}
				}
			break;
		case 2: //수영의 경우
			// Swimming: each arrival within 0.2 advances sportStep and targets
			// sportPoints[sportStep % 4], so steps 1 to 5 visit indexes 1, 2, 3, 0, 1; arriving
			// with sportStep 5 ends it.
			if(player.agent.remainingDistance < 0.2f){
				player.agent.angularSpeed = 100f;
				player.agent.speed = player.walkSpeed;
				
				if(sportStep < 5){
					playerObj.GetComponent<Animator>().Play("swim");
					sportStep++;
					player.agent.destination = sportPoints[sportStep%4];
				}else{
					playerObj.GetComponent<Animator>().Play("idle_3");
					ShowTalkWindow(dataSet.fieldEventTalk_txt[135],"heroin_smile");
					dataSet.sportMode = -1;
					sportMode = -1;
					ShowInfoPopWindow(27);
					GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#nhp",dataSet.sportModeInfoText).Replace("nn","\n");
					
					eventing = true;
					Invoke("FadeHome",3f);
				}
			}
			
			break;
		}
	}
	
	
	
	//마법 진행. 2.5초 간격...
	void SportMagic(){
		// Repeats every 2.5 seconds while sportMode is above 0; EndSport sets -1, which stops it.
		if(sportMode > 0){
			MagicMotion(GameObject.Find("sportPoint_14"));
			Invoke("SportMagic",2.5f);
		}
	}
	/// <summary>
	/// Leaves battle mode and removes player effects; the battle panel is closed separately.
	/// </summary>
	public void EndBattle(){
		battleMode = false;
		player.DestroyEffect();
	}
	
	//체육계 종류 끝나면 집으로 돌아가는. 프로세스는 같은 패턴.
	void EndSport(){
		//원래 디코 복구.
		playerObj.transform.Find("head").renderer.material.mainTexture = Resources.Load("Illust/mapping_heroinFace_normal") as Texture;
		// Shared ending for timed sports: stops the sound loop, shows the stored talk line and
		// result popup, then fades home after 3 seconds.
		soundRatating = false;
		playerObj.GetComponent<Animator>().Play("idle_battle");
		ShowTalkWindow(dataSet.fieldEventTalk_txt[nowTalkNum],talkImage);
		dataSet.sportMode = -1;
		sportMode = -1;
		ShowInfoPopWindow(27);
		GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#nhp",dataSet.sportModeInfoText).Replace("nn","\n");
		
		eventing = true;
		
		Invoke("FadeHome",3f);
	}
	
	/// <summary>
	/// Fade to Room with bColor left at the prefab's value.
	/// </summary>
	void FadeHome(){
		GameObject show = Instantiate (Resources.Load ("UIPanel/blackPanel") as GameObject, centerPos, Quaternion.identity )as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.transform.localScale = show.transform.localScale * multiRatio*2;
		show.GetComponent<BlackScreenPanel>().sceneName = "Room";
	}

	//마법 발사.
	void FireMagic(){
		// Second half of MagicMotion, one second later; restores normal animation speed.
		playerObj.GetComponent<Animator>().speed =1f;
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1")as GameObject,magicTargetObj.transform.position,Quaternion.Euler(270,0,0));
	}
	
	//마법 스타트. target = 적용 될 대상.
	void MagicMotion(GameObject target){
		// Plays the cast at 2.5 times speed, puts a magic circle 0.1 above the target, and fires
		// after one second.
		magicTargetObj =target;
		dataSet.PlaySound("magicCircle");
		playerObj.GetComponent<Animator>().speed =2.5f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1",0.2f);
		
		GameObject show = Instantiate(Resources.Load("Magic/magicPlan")as GameObject, magicTargetObj.transform.position+new Vector3(0,0.1f,0),Quaternion.Euler(270,0,0))as GameObject;
		show.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f")as Texture;
		show.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1")as Texture;
		show.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2")as Texture;
		
		Invoke("FireMagic",1f);
	}
	
	
	
	//블랙패널로 해당 이미지를 체크해준다.
	public void ShowBlackImagePanel(string imageName){
		// SetBlackImagePanel and CloseBlackImagePanel find this panel by the name set here.
		GameObject show = Instantiate(Resources.Load("UIPanel/blackImagePanel")as GameObject,transform.position,Quaternion.identity)as GameObject;
		show.transform.SetParent(CanvasTransform);
		show.GetComponent<RectTransform>().transform.localScale = show.GetComponent<RectTransform>().transform.localScale*multiRatio;
		show.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		show.SendMessage("SetImage",imageName);
		show.name = "blackImagePanel";
	}
	
	public void SetBlackImagePanel(string imageName){
		GameObject.Find("blackImagePanel").SendMessage("SetImage",imageName);
	}
	
	public void CloseBlackImagePanel(){
		GameObject.Find("blackImagePanel").SendMessage("CloseWindow");
	}
}
