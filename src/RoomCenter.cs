/*
 * Runs the home-room scene. On Start it builds the player, pets, HUD references and clock from the
 * shared DataSet and repairs inconsistent save flags. Each frame it turns horizontal drags into
 * camera moves and taps into actions on panel objects, the door, the bed, the player and the bird
 * cage. Open UI panels form a stack in panelList: CreateWindow pushes and CloseWindow pops, with a
 * short closingPanel lockout after each pop. The eventing, registerdTime and lock flags gate
 * input, auto-save and idle animations. Timed sequences such as cooking, sleeping, leaving and
 * warping are chained with Invoke and per-frame flags that Update polls for NavMeshAgent arrival,
 * and world time in hours drives the clock, day counter and lighting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Also runs in the Title and Ending scenes, where dataSet.titleMode keeps the room setup and most
/// per-frame room logic switched off.
/// </summary>
public class RoomCenter : MonoBehaviour
{
    private GameObject cameraObj;
    private Camera mainCamera;
    private WorldEvent worldEvent;
    private Transform mother;
    /// <summary>
    /// UI scale factor Screen.height / 392. A 1080-pixel-high screen gives about 2.76, and every
    /// spawned panel's localScale is multiplied by it.
    /// </summary>
    public float multiRatio;
    /// <summary>
    /// Set for 0.1 s after CloseWindow pops a panel, and permanently once GoOutDoor starts. While
    /// set, CloseWindow, taps and auto-save do nothing.
    /// </summary>
    private bool closingPanel = false;
    private DataSet dataSet;
    /// <summary>
    /// Stack of open panels: CreateWindow and panel-object taps push, and CloseWindow pops the
    /// last. A non-empty list blocks taps, drag starts, auto-save and idle motions, and disables
    /// the pause button.
    /// </summary>
    public List<GameObject> panelList = new List<GameObject>();
    private GameObject playerObj;
    private Vector3 outPoint;
    private bool goOut;
    private GameObject nowInfoPopWindowObj;
    private GameObject infoPopWindow;
    /// <summary>
    /// Id of the item being crafted. It is non-empty from AddNewCreatedItem until the result window
    /// appears, and room taps are ignored while it is set.
    /// </summary>
    private string instID = string.Empty;
    private string instName;
    private string instExplain;
    private GameObject nowTalkWindow;
    private GameObject talkWindow;
    private GameObject nowMiniTalkBox;
    /// <summary>
    /// Marks a scripted sequence in progress. It blocks taps, drag starts, auto-save, idle motions
    /// and closing the talk window by tap, and it disables the pause button.
    /// </summary>
    public bool eventing = false;
    public float iniTouchPointX;
    /// <summary>
    /// Set on a press with no panel open and cleared on any release. Update compares the pointer
    /// against iniTouchPointX only while this is true.
    /// </summary>
    public bool dragStart = false;
    /// <summary>
    /// Set once a drag has triggered a camera step, and cleared on camera arrival or DragEnd. While
    /// set, no second step fires and a release is not treated as a tap.
    /// </summary>
    private bool dragging = false;
    public List<GameObject> patList = new List<GameObject>();
    /// <summary>
    /// Positions of the scene objects patPoint_0 to patPoint_19 that exist, in that order, so a
    /// missing number shifts later points down. Pet i spawns at patPoints[i].
    /// </summary>
    public List<Vector3> patPoints = new List<Vector3>();
    private Vector3 sleepPoint;
    private bool goToSleep;
    public Material roomMapping;
    public Material outsideMapping;
    public GameObject nowPanel;
    private GameObject clockPanel;
    private Vector3 clockPosition;
    private bool walkingToDoor;
    private Slider hpBar;
    private Slider mpBar;
    /// <summary>
    /// Hours a crafting job will take. While nonzero, CameraMove does nothing and taps, drags,
    /// auto-save and idle motions are blocked. ShowItemMakeResultWindow adds it to world time and
    /// resets it to 0.
    /// </summary>
    public float registerdTime = 0;
    private GameObject nowMiniTalkTarget;
    private Text hpText;
    private Text mpText;
    /// <summary>
    /// Index in patList of the pet matching dataSet.nowAnimal, set when leaving through the door.
    /// </summary>
    public int nowPatNum;
    private GameObject bird;
    private Material face;
    private string talkingName;
    /// <summary>
    /// Records that the door was opened by a tap, so closing the last panel can shut it again if
    /// the player did not walk out.
    /// </summary>
    private bool doorOpended = false;
    private GameObject stick;
    private GameObject spoon;
    private Vector3 spoonPosition;
    private GameObject miniTalkBox;
    /// <summary>
    /// Both flags are raised 0.1 s after a NavMeshAgent destination is set. Update then waits for
    /// remainingDistance to reach 0 to start cooking or to face the room again.
    /// </summary>
    private bool potMotionCheck = false;
    private bool startPointCheck = false;
    public bool cameraMoving = false;
    /// <summary>
    /// When non-empty, only the panel object whose name suffix equals this string responds to taps.
    /// </summary>
    public string onlyPanel = string.Empty;
    /// <summary>
    /// Index into cameraPoints and cameraEyePoints that the camera is easing toward. Both lists
    /// must have an entry at every index used.
    /// </summary>
    public int cameraMovingNum = 0;
    private GameObject cameraEyePointObj;
    public List<GameObject> cameraEyePoints = new List<GameObject>();
    public List<GameObject> cameraPoints = new List<GameObject>();
    /// <summary>
    /// Set when a close-up camera view is used. The next CloseWindow returns the clock and camera
    /// to point 0 and clears the flag, while CloseTalkWindow only moves the camera.
    /// </summary>
    public bool cameraToIniPos;
    /// <summary>
    /// Seconds of undisturbed room time between auto-saves. autoSaveTime counts down and is
    /// refilled from autoSaveRotationTime after each save.
    /// </summary>
    private float autoSaveRotationTime = 5f;
    private float autoSaveTime = 5f;
    /// <summary>
    /// While true, Update spins the clock arm 40 degrees per frame as added hours are counted.
    /// </summary>
    private bool timeAnimation;
    private GameObject clockArm;
    /// <summary>
    /// Hour value shown by the counting animation; it steps up by one per tick until it equals
    /// dataSet.worldTime.
    /// </summary>
    private int nowInstTime;
    /// <summary>
    /// Frame counter for the settling wobble that runs after the spin stops.
    /// </summary>
    private int clockStep;
    private bool lastTimeAnimation;
    private GameObject doorObj;
    /// <summary>
    /// Each lock flag disables one kind of room input: drag scrolling, tapping the player, or
    /// tapping the door.
    /// </summary>
    public bool lockRoomScroll = false;
    public bool lockCharacterTouch = false;
    public bool lockDoorTouch = false;
    /// <summary>
    /// Guard that makes SetStart do its work only once per component.
    /// </summary>
    private bool startSetting = false;
    private int nowSportNum;
    private Text worldDayText;
    private Text goldText;
    private float timeCheckInterval;
    public Button pauseButton;
    private bool sporting;
    public bool settingFinal = false;
    public bool lockCamera = false;
    /// <summary>
    /// Seconds of quiet room time counted toward the next random idle animation.
    /// </summary>
    private float idleTime = 0f;
    private bool idleMotion;
    /// <summary>
    /// Scene name stored by FieldWarp and loaded by FieldWarp3 after the warp animation.
    /// </summary>
    private string warpingMap;
    private GameObject talkSkipButton;

    /// <summary>
    /// Invoked 4 s into the Title scene. Adds another black panel with noLoadScene set and
    /// DestroyRogo given as functionAfterFadeIn.
    /// </summary>
    void RogoFadeOut()
    {
        GameObject rogoPanel = Instantiate(Resources.Load("UIPanel/blackPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
        rogoPanel.transform.SetParent(GameObject.Find("Canvas").transform);
        rogoPanel.transform.localScale = rogoPanel.transform.localScale * Screen.height / 392;
        rogoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        rogoPanel.GetComponent<BlackScreenPanel>().noLoadScene = true;
        rogoPanel.GetComponent<BlackScreenPanel>().functionAfterFadeIn = "DestroyRogo";
    }
    void Start()
    {
        // In the Title scene the logo shows for 4 s and the DataSet is reset. dataSet has to be
        // fetched here because SetStart has not run yet.
        if (Application.loadedLevelName == "Title")
        {
            GameObject rogoPanel = Instantiate(Resources.Load("UIPanel/rogoPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
            // Scaled inline by Screen.height / 392 because multiRatio is still zero until SetStart
            // runs further down.
            rogoPanel.transform.localScale = rogoPanel.transform.localScale * Screen.height / 392;
            rogoPanel.transform.SetParent(GameObject.Find("Canvas").transform);
            rogoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            rogoPanel.name = "rogoPanel";
            Invoke("RogoFadeOut", 4f);
            dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
            dataSet.ResetData();
        }
        // Every scene opens with a black panel fading out, which covers the setup below.
        GameObject blackPanel = Instantiate(Resources.Load("UIPanel/blackPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
        blackPanel.transform.SetParent(GameObject.Find("Canvas").transform);
        blackPanel.transform.localScale = blackPanel.transform.localScale * Screen.height / 392;
        blackPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        blackPanel.GetComponent<BlackScreenPanel>().SetFadeOutStart();

        // SetStart fills dataSet and the scene references used by everything after this point.
        SetStart();

        dataSet.warpPoint = string.Empty;

        // Skipped in the Title scene and also after SetStart took the ending branch, because that
        // branch sets titleMode. That branch never assigns stick, hpBar or the other room
        // references used below.
        if (dataSet.titleMode == false && Application.loadedLevelName.ToString() != "Ending")
        {
            // Drops fractional HP and MP, so 37.8 becomes 37.
            dataSet.nowHp = Mathf.Floor(dataSet.nowHp);
            dataSet.nowMp = Mathf.Floor(dataSet.nowMp);
            dataSet.onlyEndingMode = false;
            CheckFailedEvent();
            GameObject.Find("DataSet").GetComponent<WorldEvent>().enabled = true;
            // dayAlram means the player arrived by warp. The clothes come off after 2.7 s, the
            // warp pillar plays, info message 11 shows, and the overtime message follows at 3 s;
            // the flag is consumed.
            if (dataSet.dayAlram == true)
            {
                Invoke("RemoveClothes", 2.7f);
                WarpEffect();
                ShowInfoPopWindow(11);
                Invoke("OutdoorTimeAlram", 3f);
                dataSet.dayAlram = false;
            }
            else
            {
                // Without a warp arrival, the overtime message shows at once if flagged, and the
                // robe, hat and stick are hidden immediately.
                if (dataSet.timeAlram == true)
                {
                    OutdoorTimeAlram();
                    dataSet.timeAlram = false;
                }
                stick.GetComponent<Renderer>().enabled = false;
                playerObj.transform.Find("robe").GetComponent<Renderer>().enabled = false;
                playerObj.transform.Find("hat").GetComponent<Renderer>().enabled = false;
                playerObj.GetComponent<Animator>().Play("idle_3");
            }
            // Clears the per-outing lists, draws the clock, spawns pets and tells WorldEvent this
            // is a room scene. settingFinal marks the end of room setup.
            dataSet.touchedMapList.Clear();
            SetClockTime();
            PatCheck();
            worldEvent.GetSceneType("room");
            dataSet.checkingFieldBag.Clear();
            CheckSwitchList();
            settingFinal = true;
        }
    }
    /// <summary>
    /// Called once from Start. It adjusts story switches, event position, magic and book lists for
    /// save states whose flags disagree, and may queue the blocked-castle message.
    /// </summary>
    void CheckFailedEvent()
    {
        if (dataSet.switchList[83] == false)
        {
            //모험을 시작하지 않았다면 이하의 실패한 사건들을 체크하지 않는다.
            for (int i = 0; i < dataSet.myAnimals.Count; i++)
            {
                // Runs once for each warrior_9 entry in myAnimals. Both branches jump WorldEvent
                // to part 2, step 127, and set switch 42.
                if (dataSet.myAnimals[i] == "warrior_9")
                {
                    if (dataSet.switchList[42] == false || dataSet.switchList[43] == false)
                    {
                        //전사와 만나기전에 성을 공략가능해진 경우
                        dataSet.worldEventPart = 2;
                        GameObject.Find("DataSet").GetComponent<WorldEvent>().nowEventStep = 127;
                        GameObject.Find("DataSet").GetComponent<WorldEvent>().SetEventFile();
                        dataSet.switchList[42] = true;
                    }
                    else
                    {
                        //전사랑 만나고나서도 전사의 친밀도를 높이지 않은 경우
                        bool check = false;
                        // The scan keeps going after a match, but the result is the same: true if
                        // any history entry contains "&11".
                        for (int j = 0; j < dataSet.historyList.Count; j++)
                        {
                            if (dataSet.historyList[j].Contains("&11"))
                            {
                                check = true;
                            }
                        }
                        if (check == false)
                        {
                            dataSet.worldEventPart = 2;
                            GameObject.Find("DataSet").GetComponent<WorldEvent>().nowEventStep = 127;
                            GameObject.Find("DataSet").GetComponent<WorldEvent>().SetEventFile();
                            dataSet.switchList[42] = true;
                        }
                    }
                }
            }
        }
        // The innc6d magic is added through AddMagic only when no magicPlanList entry contains
        // that text, so repeated entries do not add it twice.
        if (dataSet.switchList[90] == true)
        {
            //성에 늦게도착해서 불꽃의 기둥만 본 경우
            bool check = false;
            for (int i = 0; i < dataSet.magicPlanList.Count; i++)
            {
                if (dataSet.magicPlanList[i].Contains("innc6d"))
                {
                    check = true;
                }
            }
            if (check == false)
            {
                dataSet.AddMagic("m#innc6d");
            }
        }
        //과거의 마법책획득 이벤트로 인해 책을 가지고 있지 않는 경우
        bool check2 = false;
        for (int i = 0; i < dataSet.bookList.Count; i++)
        {
            if (dataSet.bookList[i] == "magicBook_2")
            {
                check2 = true;
            }
        }
        if (check2 == false && dataSet.switchList[59] == true)
        {
            dataSet.bookList.Add("magicBook_2");
        }
        //성에 일찍도착했을때
        if (dataSet.switchList[176] == true || dataSet.switchList[178] == true)
        {
            dataSet.switchList[180] = true;
            dataSet.worldTime = 12;
            dataSet.merchantTimeList[0] = 0;
        }
        //마법책 인게임판과 뉴게임+판 공용스위치 숫자가 겹치는 문제 해결
        int equipBookNum = 0;
        int equipBookNum2 = 0;
        for (int i = 0; i < dataSet.bookList.Count; i++)
        {
            if (dataSet.bookList[i] == "magicBook_7")
            {
                equipBookNum2 = i;
                equipBookNum++;
            }
        }
        if(equipBookNum > 1)
        {
            dataSet.bookList[equipBookNum2] = "magicBook_5";
        }

        //부족한 귀환석의 지적 마법선생님 일시정지
        dataSet.lockingTendAndGoHome = false;

        //뉴게임+판에서 뉴게임+판 팔찌를 얻었는데 앞선 판과 공용스위치가 겹쳐서 문제가 생김 
        if(dataSet.switchList[212] == false && dataSet.switchList[93] == true
        && dataSet.switchList[138] == true && dataSet.switchList[170] == false)
        {
            Invoke("ShowBlockCastleMessage" ,4f);
            dataSet.switchList[212] = true;
        }
    }

    /// <summary>
    /// Invoke target for the delayed info message 118.
    /// </summary>
    void ShowBlockCastleMessage()
    {
        ShowInfoPopWindow(118);
    }

    /// <summary>
    /// Reports the extra hours spent outdoors. With switch 180 on, the clock is reset to 0 and no
    /// message shows. Otherwise message 32 shows below 2400 hours and message 83 at 2400. In every
    /// case addtionalTime is reset to 0 afterwards.
    /// </summary>
    private void OutdoorTimeAlram()
    {
        if (dataSet.switchList[180] == true)
        {
            dataSet.worldTime = 0;
        }
        else if (dataSet.worldTime < 2400)
        {
            ShowInfoPopWindow(32);
            // ShowInfoPopWindow only takes a text number, so the #time placeholder is filled in
            // afterwards; an addtionalTime of 3 gives "3".
            GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#time", dataSet.addtionalTime + string.Empty);
        }
        else
        {
            ShowInfoPopWindow(83);
            GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#time", dataSet.addtionalTime + string.Empty);
        }
        dataSet.addtionalTime = 0;
    }

    /// <summary>
    /// May first be reached from ShowInfoPopWindow, which is why it is guarded. It loads shared
    /// references and clamps world time. It then builds the normal room when fewer than 100 days
    /// have passed, or otherwise plays the ending lead-in and schedules the Ending scene.
    /// </summary>
    private void SetStart()
    {
        if (startSetting == false)
        {
            startSetting = true;
            dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
            cameraObj = GameObject.Find("mainCamera").gameObject;
            mainCamera = cameraObj.GetComponent<Camera>();
            mother = GameObject.Find("Canvas").transform;
            // 392 is the reference screen height, so a 784-pixel-high screen gives a factor of 2.
            multiRatio = Screen.height / 392f;
            infoPopWindow = Resources.Load("UIPanel/infoPopWindow") as GameObject;
            talkWindow = Resources.Load("UIPanel/talkWindow_1") as GameObject;
            dataSet.nowSleeping = false;
            dataSet.nowSleepingEvent = false;

            // World time is capped at 2400 hours. At exactly 2400 the day check below is
            // floor(2400 / 24) = 100, which takes the ending branch.
            if (dataSet.worldTime > 2400)
            {
                dataSet.worldTime = 2400;
            }
            // With switch 180 on, time becomes 0 here, and SetTimeLight, called further down, then
            // sets it to 12.
            if (dataSet.switchList[180] == true)
            {
                dataSet.worldTime = 0;
            }
            if (dataSet.titleMode == false)
            {
                // worldTime / 24 is integer division, giving the day number. For example, 2399
                // gives 99 and stays in the room.
                if (Mathf.Floor(dataSet.worldTime / 24) < 100)
                {
                    patPoints.Clear();
                    for (int i = 0; i < 20; i++)
                    {
                        if (GameObject.Find("patPoint_" + i))
                        {
                            patPoints.Add(GameObject.Find("patPoint_" + i).transform.position);
                        }
                    }
                    dataSet.battleTimesWithWarrior = 0;
                    worldEvent = GameObject.Find("DataSet").GetComponent<WorldEvent>();
                    pauseButton = GameObject.Find("button_pause").GetComponent<Button>();
                    // A pending save named in instSaveDataName is loaded here and the name is
                    // cleared, so the next room entry does not load it again.
                    if (dataSet.instSaveDataName.Length > 0)
                    {
                        dataSet.LoadSavedData(dataSet.instSaveDataName);
                        dataSet.instSaveDataName = string.Empty;
                    }

                    hpBar = GameObject.Find("hpBar").GetComponent<Slider>();
                    mpBar = GameObject.Find("mpBar").GetComponent<Slider>();
                    hpText = GameObject.Find("hpText").GetComponent<Text>();
                    mpText = GameObject.Find("mpText").GetComponent<Text>();
                    // Needs the four HUD references found just above.
                    SetHPMPBar();

                    // Items brought back from the field move into permanent storage. Removals are
                    // gathered first so fieldBag is not changed while it is being indexed, then
                    // each entry is removed one unit at a time.
                    List<string> removeList = new List<string>();
                    if (dataSet.fieldBag.Count > 0)
                    {
                        for (int i = 0; i < dataSet.fieldBag.Count; i++)
                        {
                            if (dataSet.fieldBag[i].Contains("m#"))
                            {
                                dataSet.AddMagic(dataSet.fieldBag[i]);
                                removeList.Add(dataSet.fieldBag[i]);
                            }
                            else if (dataSet.fieldBag[i].Contains("magicBook"))
                            {
                                dataSet.bookList.Add(dataSet.fieldBag[i]);
                                removeList.Add(dataSet.fieldBag[i]);
                            }
                            else
                            {
                                // With the NoAutoBagClear preference nonzero, ordinary items stay
                                // in the field bag; magic and books still move.
                                if (PlayerPrefs.GetInt("NoAutoBagClear") == 0)
                                {
                                    dataSet.AddItem(dataSet.fieldBag[i]);
                                    removeList.Add(dataSet.fieldBag[i]);
                                }
                            }
                        }
                    }
                    if (removeList.Count > 0)
                    {
                        for (int i = 0; i < removeList.Count; i++)
                        {
                            dataSet.RemoveBagItem(removeList[i], 1);
                        }
                    }

                    cameraEyePointObj = GameObject.Find("cameraEyePoint").gameObject;
                    // CameraMove only records the target index; Update moves the camera there over
                    // the next frames.
                    CameraMove(0);
                    SetTimeLight();

                    miniTalkBox = Resources.Load("UIPanel/miniTalkBox") as GameObject;
                    clockPanel = GameObject.Find("ClockPanel").gameObject;
                    // clockPosition is saved so views that push the clock 500 units up can put it
                    // back.
                    clockPanel.transform.localScale = GameObject.Find("LeftUpUI").transform.localScale * multiRatio;
                    clockPosition = clockPanel.transform.position;
                    GameObject.Find("DataSet").GetComponent<WorldEvent>().multiRatio = multiRatio;
                    GameObject.Find("RightUpPanel/Panel").transform.localScale = GameObject.Find("RightUpPanel/Panel").transform.localScale * multiRatio;

                    // The player model and the heroinBody preference follow switch 83 and switch
                    // 153: 0 before it, 1 after it, and 2 with the pearl effect.
                    if (dataSet.switchList[83] == false)
                    {
                        PlayerPrefs.SetInt("heroinBody", 0);
                        playerObj = Instantiate(Resources.Load("Play/fieldPlayer") as GameObject, GameObject.Find("startPoint").transform.position, Quaternion.Euler(0, 214, 0)) as GameObject;
                        playerObj.name = "player";
                    }
                    else
                    {
                        playerObj = Instantiate(Resources.Load("Play/fieldPlayer2") as GameObject, GameObject.Find("startPoint").transform.position, Quaternion.Euler(0, 214, 0)) as GameObject;
                        playerObj.name = "player";
                        if (dataSet.switchList[153] == true)
                        {
                            PlayerPrefs.SetInt("heroinBody", 2);
                            SetPowerEffect_pearl();
                        }
                        else
                        {
                            PlayerPrefs.SetInt("heroinBody", 1);
                            playerObj.transform.Find("body").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("robe").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("head").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("skirt").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("hat").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("hair").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                        }
                    }
                    playerObj.GetComponent<NavMeshAgent>().radius = 0.05f;
                    playerObj.GetComponent<NavMeshAgent>().speed = 1.2f;
                    playerObj.GetComponent<NavMeshAgent>().acceleration = 3f;
                    playerObj.GetComponent<NavMeshAgent>().angularSpeed = 3600f;
                    playerObj.GetComponent<NavMeshAgent>().stoppingDistance = 0;
                    playerObj.GetComponent<NavMeshAgent>().height = 0.3f;
                    // The collider lets the tap raycast hit the object named player. The
                    // kinematic, gravity-free Rigidbody keeps physics from moving it while the
                    // NavMeshAgent does.
                    playerObj.AddComponent<CapsuleCollider>();
                    playerObj.GetComponent<CapsuleCollider>().radius = 0.05f;
                    playerObj.GetComponent<CapsuleCollider>().height = 0.4f;
                    playerObj.GetComponent<CapsuleCollider>().center = new Vector3(0, 0.2f, 0);
                    playerObj.GetComponent<CapsuleCollider>().isTrigger = false;
                    playerObj.AddComponent<Rigidbody>();
                    playerObj.GetComponent<Rigidbody>().useGravity = false;
                    playerObj.GetComponent<Rigidbody>().isKinematic = true;
                    // The prefab's own camera and smog are removed. headPoint is renamed
                    // characterPoint so GameObject.Find("characterPoint") in the cooking step
                    // finds it.
                    Destroy(playerObj.transform.Find("mainCamera").gameObject);
                    Destroy(playerObj.transform.Find("smog").gameObject);
                    playerObj.transform.Find("headPoint").name = "characterPoint";
                    face = playerObj.transform.Find("head").GetComponent<Renderer>().material;
                    outPoint = GameObject.Find("outPoint").transform.position;
                    sleepPoint = GameObject.Find("sleepPoint").transform.position;
                    // The room music only restarts when another track is playing.
                    if (dataSet.nowBGMname != "bg_room")
                    {
                        dataSet.PlayBGMSound("bg_room");
                    }
                    stick = GameObject.Find("stick");
                    spoon = GameObject.Find("spoon");
                    // Remembered so SpoonDown can return the spoon after cooking or sport.
                    spoonPosition = spoon.transform.position;
                    clockArm = clockPanel.transform.Find("clockArm").gameObject;
                    doorObj = GameObject.Find("doorObj");
                    worldDayText = GameObject.Find("worldDayText").GetComponent<Text>();
                    // #day is replaced by the day number, so a worldTime of 50 shows 2.
                    worldDayText.text = dataSet.GetUIText(99).Replace("#day", Mathf.Floor(dataSet.worldTime / 24).ToString());
                    goldText = GameObject.Find("clockpanelGoldText").GetComponent<Text>();
                    goldText.text = dataSet.myGold + string.Empty;
                }
                else
                {
                    // From day 100 on, outside the Ending scene, the HUD is removed and the player
                    // spawns untinted. The warp pillar plays on a dayAlram arrival, and the
                    // overtime message shows. Sound then stops and titleMode plus eventing freeze
                    // the room until ToEndingScene runs after 5 s, or after 3 s without a warp.
                    if (Application.loadedLevelName.ToString() != "Ending")
                    {
                        float tTime = 5f;
                        // Without a startPoint object no player is spawned, but the ending is
                        // still scheduled below.
                        if (GameObject.Find("startPoint"))
                        {
                            Destroy(GameObject.Find("LeftUpUI").gameObject);
                            if (dataSet.switchList[83] == false)
                            {
                                playerObj = Instantiate(Resources.Load("Play/fieldPlayer") as GameObject, GameObject.Find("startPoint").transform.position, Quaternion.Euler(0, 214, 0)) as GameObject;
                                playerObj.name = "player";
                            }
                            else
                            {
                                playerObj = Instantiate(Resources.Load("Play/fieldPlayer2") as GameObject, GameObject.Find("startPoint").transform.position, Quaternion.Euler(0, 214, 0)) as GameObject;
                                playerObj.name = "player";
                            }
                            playerObj.transform.Find("body").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("robe").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("head").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("skirt").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("hat").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            playerObj.transform.Find("hair").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
                            if (dataSet.dayAlram == true)
                            {
                                WarpEffect();
                            }
                            else
                            {
                                tTime = 3f;
                            }
                            Destroy(playerObj.transform.Find("mainCamera").gameObject);
                            Destroy(playerObj.transform.Find("smog").gameObject);
                            playerObj.transform.Find("headPoint").name = "characterPoint";
                            OutdoorTimeAlram();
                        }
                        dataSet.StopSound();
                        dataSet.titleMode = true;
                        eventing = true;
                        Invoke("ToEndingScene", tTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the light particles and the shadow projector and tints the model reddish. playerObj
    /// must already exist.
    /// </summary>
    public void SetPowerEffect_pearl()
    {
        playerObj.transform.Find("lightCircle").GetComponent<ParticleSystem>().Play();
        playerObj.transform.Find("lightShadow").GetComponent<Projector>().enabled = true;
        playerObj.transform.Find("lightSpirit").GetComponent<ParticleSystem>().Play();
        playerObj.transform.Find("body").GetComponent<Renderer>().material.color = new Color(1f, 0.65f, 0.65f, 1f);
        playerObj.transform.Find("robe").GetComponent<Renderer>().material.color = new Color(1f, 0.68f, 0.72f, 1f);
        playerObj.transform.Find("head").GetComponent<Renderer>().material.color = new Color(1f, 0.85f, 0.72f, 1f);
        playerObj.transform.Find("skirt").GetComponent<Renderer>().material.color = new Color(1f, 0.68f, 0.72f, 1f);
        playerObj.transform.Find("hat").GetComponent<Renderer>().material.color = new Color(1f, 0.68f, 0.72f, 1f);
        playerObj.transform.Find("hair").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
    }
    private void ToEndingScene()
    {
        OpenBlackPanel("Ending");
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps pause disabled while an event runs or any panel is open. Each branch only writes
        // when the button's state differs from the wanted one.
        if (pauseButton != null)
        {
            if (((eventing == true && pauseButton.GetComponent<Button>().interactable == true)) || 
                (panelList.Count > 0 && pauseButton.GetComponent<Button>().interactable == true))
            {
                pauseButton.GetComponent<Button>().interactable = false;
            }
            else if (eventing == false && panelList.Count == 0 && pauseButton.GetComponent<Button>().interactable == false)
            {
                pauseButton.GetComponent<Button>().interactable = true;
            }
        }

        // Auto-save and the quit prompt only run when nothing else is happening: no camera move,
        // drag, walk to the door, talk window, crafting, event, open panel or closing animation.
        if (dataSet.titleMode == false)
        {
            if (cameraMoving == false && dragging == false && walkingToDoor == false && nowTalkWindow == null && registerdTime == 0 && eventing == false && panelList.Count == 0 && closingPanel == false)
            {
                // A save happens after every 5 s of such quiet time. The countdown pauses, rather
                // than resets, while the room is busy.
                if (autoSaveTime > 0)
                {
                    autoSaveTime -= Time.deltaTime;
                }
                else
                {
                    if (playerObj != null)
                    {
                        autoSaveTime = autoSaveRotationTime;
                        dataSet.SaveNow(657);
                    }
                }
                // Escape asks to quit with question 92, except in the Prologue scene.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (Application.loadedLevelName.ToString() != "Prologue")
                    {
                        CreateQuestionPanel(this.gameObject, "CloseGame", 92);
                    }
                }
            }
        }
        // A horizontal drag longer than 5% of the screen width, which is 96 px on a 1920-wide
        // screen, steps the camera one point left or right and wraps around. dragging then stops a
        // second step until the camera arrives.
        if (dragStart == true && cameraMoving == false && lockRoomScroll == false && lockCamera == false && registerdTime == 0)
        {
            if (Mathf.Abs(Input.mousePosition.x - iniTouchPointX) > Screen.width * 0.05f && dragging == false)
            {
                if (Input.mousePosition.x < iniTouchPointX)
                {
                    // Leaving camera point 2 closes the top panel before the move.
                    if (cameraMovingNum == 2)
                    {
                        CloseWindow();
                    }
                    // Stepping left from 0 wraps to the last index before skipping. With 7 points,
                    // 0 becomes 6, and CheckCameraMovingPoint(-1) walks it 6 → 5 → 4 → 3.
                    cameraMovingNum--;
                    if (cameraMovingNum < 0)
                    {
                        cameraMovingNum = cameraPoints.Count - 1;
                    }
                    CheckCameraMovingPoint(-1);
                    CameraMove(cameraMovingNum);
                    dragging = true;
                }
                else if (Input.mousePosition.x > iniTouchPointX)
                {
                    if (cameraMovingNum == 2)
                    {
                        CloseWindow();
                    }
                    cameraMovingNum++;
                    // Stepping right skips first and wraps second. With 7 points, 3 becomes 4, is
                    // skipped to 7, and then wraps to 0.
                    CheckCameraMovingPoint(1);
                    if (cameraMovingNum == cameraPoints.Count)
                    {
                        cameraMovingNum = 0;
                    }
                    CameraMove(cameraMovingNum);
                    dragging = true;
                }
            }
        }
        // A tap acts on release, and only if the press did not turn into a drag.
        if (cameraMoving == false && Input.GetMouseButtonUp(0) && dragging == false && walkingToDoor == false && nowTalkWindow == null && registerdTime == 0)
        {
            if (eventing == false && panelList.Count == 0 && closingPanel == false && instID.Length == 0)
            {
                Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray.origin, ray.direction, out hit, 100f))
                {
                    if (hit.collider.gameObject.tag == "panelObject")
                    {
                        // The object name's part after the first underscore names the panel
                        // prefab, so "x_Name" loads UIPanel/Room/Name. The local nowPanel here
                        // hides the field, so the field is not updated by this path.
                        string panelName = hit.collider.gameObject.name.ToString().Split('_')[1];
                        bool poNext = false;
                        if (onlyPanel.Length > 0)
                        {
                            if (onlyPanel == panelName)
                            {
                                poNext = true;
                            }
                        }
                        else
                        {
                            poNext = true;
                        }
                        if (poNext)
                        {
                            dataSet.PlaySound("buttonTouch_1");
                            GameObject nowPanel = Instantiate(Resources.Load("UIPanel/Room/" + panelName) as GameObject, transform.position, Quaternion.identity) as GameObject;
                            nowPanel.transform.SetParent(mother);
                            nowPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                            nowPanel.GetComponent<RectTransform>().transform.localScale = nowPanel.GetComponent<RectTransform>().transform.localScale * multiRatio;
                            nowPanel.name = panelName;
                            panelList.Add(nowPanel);
                            worldEvent.GetRoomPanel(panelName);
                        }
                    }
                    else if (hit.collider.gameObject.name == "doorObj")
                    {
                        // The door only responds from the default camera point. At HP below 20% of
                        // max (below 10 with a max of 50), or with condition above 50, the heroine
                        // sighs instead of opening it.
                        if (cameraMovingNum == 0 && cameraMoving == false && lockDoorTouch == false)
                        {
                            CameraMove(5);
                            cameraToIniPos = true;
                            if (dataSet.nowHp < dataSet.maxHP * 0.2f)
                            {
                                ShowTalkWindow(dataSet.fieldEventTalk_txt[38], "heroin_sigh");
                            }
                            else if (dataSet.condition > 50f)
                            {
                                ShowTalkWindow(dataSet.fieldEventTalk_txt[413], "heroin_sigh");
                            }
                            else
                            {
                                //문이 열리는 이벤트
                                doorOpended = true;
                                // doorOpended lets closing the last panel shut the door again if
                                // the player stays inside.
                                doorObj.SendMessage("OpenDoor");

                                CreateQuestionPanel_door(null, "GoOutDoor", 12);
                            }
                        }
                    }
                    else if (hit.collider.gameObject.name == "sleepObj")
                    {
                        // The bed prompt is not offered again while the player is already walking
                        // to bed.
                        if (goToSleep == false)
                        {
                            dataSet.PlaySound("buttonTouch_1");
                            CreateWindow("questionPanel");
                            nowPanel.GetComponent<QuestionPanel>().functionName = "Sleep";
                            nowPanel.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text = dataSet.GetInfoText(13);
                        }
                    }
                    else if (hit.collider.gameObject.name == "player")
                    {
                        if (lockCharacterTouch == false)
                        {
                            cameraToIniPos = true;
                            dataSet.PlaySound("buttonTouch_1");
                            // Moves the clock 500 units off-screen for the close-up. CloseWindow
                            // restores it through cameraToIniPos.
                            clockPanel.transform.position = clockPanel.transform.position + new Vector3(0, 500, 0);
                            CameraMove(4);
                            playerObj.GetComponent<Animator>().CrossFade("idle_2", 0.5f);
                            SetFace("eyeClose");
                            Invoke("FaceToNormal", 2.5f);
                            CreateWindow("characterTouchPop");
                        }
                    }
                    else if (hit.collider.gameObject.name == "birdCage")
                    {
                        // The cage only reacts while a bird is kept, and it reuses the bird
                        // reference set in PatCheck.
                        if (dataSet.birding == true)
                        {
                            ShowMiniTalkBox(GameObject.Find("blackBirdPoint2"), dataSet.fieldEventTalk_txt[76]);
                            bird.GetComponent<Animation>().Play("idle_standing");
                        }
                    }
                }
            }
        }
        else if (Input.GetMouseButtonDown(0) && eventing == false && dragStart == false && walkingToDoor == false)
        {
            if (panelList.Count == 0)
            {
                dragStart = true;
                iniTouchPointX = Input.mousePosition.x;
            }
        }
        if (Input.GetMouseButtonDown(0))
        {
            // Any press closes the talk window unless a scripted event holds it open.
            if (nowTalkWindow != null)
            {
                if (eventing == false)
                {
                    CloseTalkWindow();
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            dragStart = false;
        }
        // Leaving loads the forest field once the player is within 0.5 units of the door point.
        if (goOut == true)
        {
            if (playerObj.GetComponent<NavMeshAgent>().remainingDistance < 0.5f)
            {
                OpenBlackPanel("Field_forest_1");
                goOut = false;
            }
        }
        // On reaching the bed, the candle goes out after 2.6 s and the sleep talk follows at 3.5
        // s. Clearing goToSleep keeps this from repeating next frame.
        if (goToSleep == true)
        {
            if (Vector3.Distance(playerObj.transform.position, sleepPoint) < 0.1f)
            {
                Invoke("sleepTalk", 3.5f);
                Invoke("CandleStop", 2.6f);
                SetFace("eyeClose");
                playerObj.GetComponent<Animator>().CrossFade("sleep", 0.3f);
                goToSleep = false;
            }
        }

        // Each frame the box is detached, placed at the target's screen point plus 0.1 units of
        // height, and reattached to mother with its world position kept, which is SetParent's
        // default. From then on it sits directly under mother rather than under backUI.
        if (nowMiniTalkBox != null)
        {
            nowMiniTalkBox.transform.SetParent(null);
            Vector2 pos = mainCamera.GetComponent<Camera>().WorldToScreenPoint(nowMiniTalkTarget.transform.position + new Vector3(0, 0.1f, 0));
            nowMiniTalkBox.GetComponent<RectTransform>().anchoredPosition = pos;
            nowMiniTalkBox.transform.SetParent(mother.transform);
        }
        // Cooking starts on arrival at the pot: the heroine faces 180 degrees, picks up the spoon
        // after 0.5 s, and the pot effect appears after 1.5 s.
        if (potMotionCheck == true && playerObj.GetComponent<NavMeshAgent>().remainingDistance == 0)
        {
            ShowMiniTalkBox(GameObject.Find("characterPoint").gameObject, dataSet.fieldEventTalk_txt[53]);
            playerObj.GetComponent<Animator>().CrossFade("cooking", 0.5f);
            playerObj.transform.rotation = Quaternion.Euler(0, 180, 0);
            Invoke("PickSpoon", 0.5f);
            Invoke("CookingEffect", 1.5f);
            potMotionCheck = false;
        }
        if (startPointCheck == true && playerObj.GetComponent<NavMeshAgent>().remainingDistance == 0)
        {
            playerObj.transform.rotation = Quaternion.Euler(0, 214, 0);
            playerObj.GetComponent<Animator>().CrossFade("idle_3", 0.5f);
            startPointCheck = false;
        }
        if (cameraMoving == true && lockCamera == false)
        {
            // Each frame moves 5 × deltaTime of the remaining distance, about 8% at 60 fps, so the
            // camera eases in. Arrival within 0.05 units for both the position and the look point
            // ends the move and clears the drag flags.
            cameraObj.transform.position = cameraObj.transform.position + (cameraPoints[cameraMovingNum].transform.position - cameraObj.transform.position) * Time.deltaTime * 5f;
            cameraEyePointObj.transform.position = cameraEyePointObj.transform.position + (cameraEyePoints[cameraMovingNum].transform.position - cameraEyePointObj.transform.position) * Time.deltaTime * 5f;
            cameraObj.transform.LookAt(cameraEyePointObj.transform.position);
            if (Vector3.Distance(cameraObj.transform.position, cameraPoints[cameraMovingNum].transform.position) < 0.05f
            && Vector3.Distance(cameraEyePointObj.transform.position, cameraEyePoints[cameraMovingNum].transform.position) < 0.05f)
            {
                cameraMoving = false;
                dragging = false;
                dataSet.scrolling = false;
                dragStart = false;
            }
        }
        if (timeAnimation == true)
        {
            clockArm.transform.Rotate(0, 0, -40);
        }
        // After the spin, the arm turns back 2 degrees for 7 frames and forward 4 degrees for 3
        // frames. On the next frame it snaps to the exact angle for the current time.
        if (lastTimeAnimation == true)
        {
            if (clockStep < 7)
            {
                clockArm.transform.Rotate(0, 0, -2);
                clockStep++;
            }
            else if (clockStep >= 7 && clockStep < 10)
            {
                clockArm.transform.Rotate(0, 0, 4);
                clockStep++;
            }
            else if (clockStep == 10)
            {
                clockStep = 0;
                // The angle is -(worldTime / 2400 × 180), so 1200 hours gives -90 degrees and 2400
                // gives -180.
                clockArm.transform.rotation = Quaternion.Euler(0, 0, -(dataSet.worldTime / 2400f * 180f));
                lastTimeAnimation = false;
            }
        }

        if (dataSet.endingMode == false && dataSet.titleMode == false)
        {
            // After 10 s without events, panels or crafting, one random idle animation plays.
            // idleMotion stays set until ToIniMotion resets the timer.
            if (idleMotion == false)
            {
                if (eventing == false && panelList.Count == 0 && registerdTime == 0)
                {
                    if (idleTime < 10)
                    {
                        idleTime = idleTime + Time.deltaTime;
                    }
                    else
                    {
                        // The integer overload of Range excludes its maximum, so this yields 0 or
                        // 1.
                        int ranTemp = UnityEngine.Random.Range(0, 2);
                        SetIdleMotion(ranTemp);
                        idleMotion = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Named as the question-panel function by the Escape handler.
    /// </summary>
    void CloseGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// The panel is named so CloseBlackImagePanel can find it later by name.
    /// </summary>
    public void ShowBlackImagePanel(string imageName)
    {
        GameObject blackPanel = Instantiate(Resources.Load("UIPanel/blackImagePanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
        blackPanel.transform.SetParent(GameObject.Find("Canvas").transform);
        blackPanel.GetComponent<RectTransform>().transform.localScale = blackPanel.GetComponent<RectTransform>().transform.localScale * multiRatio;
        blackPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        blackPanel.SendMessage("SetImage", imageName);
        blackPanel.name = "blackImagePanel";
    }

    public void CloseBlackImagePanel()
    {
        GameObject.Find("blackImagePanel").SendMessage("CloseWindow");
    }
    //귀환종이 이동 12
    public void CreateWarpGateList()
    {
        List<string> questionNames = new List<string>();
        questionNames.Add("Room");
        if (dataSet.switchList[180] == false)
        {
            questionNames.Add("Castle_1_1");
            if (dataSet.switchList[163] == true)
            {
                questionNames.Add("Castle_2_1");
            }
            if (dataSet.switchList[82] == true)
            {
                questionNames.Add("Castle_3_1");
            }
            if (dataSet.switchList[92] == true)
            {
                questionNames.Add("Castle_4_1");
            }
            // Both alternatives require switch 93 on and switch 138 off, so Castle_5_2 is offered
            // exactly in that case, whatever switch 170 holds.
            if ((dataSet.switchList[93] == true && dataSet.switchList[138] == false && dataSet.switchList[170] == false) ||
                (dataSet.switchList[93] == true && dataSet.switchList[170] == true && dataSet.switchList[138] == false))
            {
                questionNames.Add("Castle_5_2");
            }
        }
        else
        {
            questionNames.Add("CastleNew_1_1");
            questionNames.Add("CastleNew_2_1");
            questionNames.Add("CastleNew_3_1");
            questionNames.Add("CastleNew_4_1");
            questionNames.Add("CastleNew_5_1");
            // CastleNew_3_2 is offered only with switch 192 on and only from a scene whose name
            // contains New_3_1.
            if(dataSet.switchList[192] == true && Application.loadedLevelName.ToString().Contains("New_3_1"))
            {
                questionNames.Add("CastleNew_3_2");
            }
        }

        // Removing a name that is not in the list leaves it unchanged.
        questionNames.Remove(Application.loadedLevelName);
        if (questionNames.Count > 0)
        {
            CreateWindow("questionPanel_multi");
            GameObject.Find("button_closeQuestionListPanel").GetComponent<ButtonBasic>().targetObj = this.gameObject;
            GameObject.Find("button_closeQuestionListPanel").GetComponent<ButtonBasic>().functionName = "CloseWindow";
            GameObject.Find("questionText").GetComponent<Text>().text = dataSet.infoText_txt[78];
            // Each entry past the first moves the header, the close button and the first-button
            // anchor up by 22 and grows the background by 44. With 4 entries that is 66 up and 132
            // taller.
            GameObject.Find("questionText").GetComponent<RectTransform>().anchoredPosition = GameObject.Find("questionText").GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 22 * (questionNames.Count - 1));
            GameObject.Find("button_closeQuestionListPanel").GetComponent<RectTransform>().anchoredPosition = GameObject.Find("button_closeQuestionListPanel").GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 22 * (questionNames.Count - 1));
            GameObject iniPoint = GameObject.Find("iniQListPoint");
            iniPoint.GetComponent<RectTransform>().anchoredPosition = iniPoint.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, 22 * (questionNames.Count - 1));
            nowPanel.transform.Find("questionPanel_multi_sub/Image").GetComponent<RectTransform>().sizeDelta = nowPanel.transform.Find("questionPanel_multi_sub/Image").GetComponent<RectTransform>().sizeDelta + new Vector2(0, 44 * (questionNames.Count - 1));
            for (int i = 0; i < questionNames.Count; i++)
            {
                GameObject questionButton = Instantiate(Resources.Load("UIPanel/Buttons/button_question_multi") as GameObject, iniPoint.transform.position, Quaternion.identity) as GameObject;
                questionButton.transform.SetParent(nowPanel.transform.Find("questionPanel_multi_sub").transform);
                questionButton.transform.localScale = questionButton.transform.localScale * multiRatio;
                // Buttons are stacked 44 units apart downward from the anchor.
                questionButton.GetComponent<RectTransform>().anchoredPosition = iniPoint.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, -44 * i);
                questionButton.name = "questionButton_" + i;
                questionButton.GetComponent<ButtonBasic>().targetObj = this.gameObject;
                questionButton.GetComponent<ButtonBasic>().stringMessage = questionNames[i];
                questionButton.transform.Find("Text").GetComponent<Text>().text = dataSet.readCharacterName(questionNames[i]);
            }
        }

        // Lists longer than 5 entries move the whole panel down 23 units.
        if (questionNames.Count > 5)
        {
            nowPanel.transform.position = nowPanel.transform.position - new Vector3(0, 23, 0);
        }
    }

    /// <summary>
    /// Warp sequence: the clothes go on at 0.5 s, FieldWarp2 plays the magic circle at 1.5 s, and
    /// FieldWarp3 changes scene 3.5 s later. Input locks and eventing are not released here, since
    /// the scene changes.
    /// </summary>
    void FieldWarp(string s)
    {
        CloseWindow();
        Invoke("SetClothes", 0.5f);
        playerObj.GetComponent<Animator>().CrossFade("clothReady", 0.2f);
        lockCharacterTouch = true;
        lockDoorTouch = true;
        lockRoomScroll = true;
        SetEventing(true);
        warpingMap = s;
        Invoke("FieldWarp2", 1.5f);
    }
    /// <summary>
    /// warpAngle and warpPoint tell the next scene where and how the player appears.
    /// </summary>
    void FieldWarp2()
    {
        dataSet.PlaySound("warp_1");
        Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject, playerObj.transform.position, Quaternion.Euler(0, 0, 0));
        playerObj.GetComponent<Animator>().CrossFade("warpBegin", 1f);
        dataSet.warpAngle = 180f;
        dataSet.warpPoint = "warpingPoint";
        Invoke("FieldWarp3", 3.5f);
    }
    void FieldWarp3()
    {
        MoveToScene(warpingMap);
    }

    /// <summary>
    /// Same as OpenBlackPanel, except that it also sets bColor to 0.
    /// </summary>
    public void MoveToScene(string s)
    {
        GameObject blackPanel = Instantiate(Resources.Load("UIPanel/blackPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
        blackPanel.transform.SetParent(GameObject.Find("Canvas").transform);
        blackPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        blackPanel.transform.localScale = blackPanel.transform.localScale * multiRatio * 2;
        blackPanel.GetComponent<BlackScreenPanel>().sceneName = s;
        blackPanel.GetComponent<BlackScreenPanel>().bColor = 0;
    }

    /// <summary>
    /// 0 plays idle_4 with closed eyes and 1 plays idle_5. Both return to the normal pose after 4
    /// s.
    /// </summary>
    void SetIdleMotion(int num)
    {
        if (num == 0)
        {
            playerObj.GetComponent<Animator>().CrossFade("idle_4", 0.5f);
            SetFace("eyeClose");
            Invoke("ToIniMotion", 4f);
        }
        else if (num == 1)
        {
            playerObj.GetComponent<Animator>().CrossFade("idle_5", 0.5f);
            Invoke("ToIniMotion", 4f);
        }
    }

    void ResetIdleTime()
    {
        idleTime = 0f;
        idleMotion = false;
    }

    /// <summary>
    /// While an event runs, nothing is reset, so idleMotion stays true and no further idle motion
    /// starts.
    /// </summary>
    void ToIniMotion()
    {
        if (eventing == false)
        {
            ResetIdleTime();
            FaceToNormal();
            playerObj.GetComponent<Animator>().CrossFade("idle_3", 0.5f);
        }
    }

    /// <summary>
    /// Hours below 10 get a leading zero. For example, worldTime 50 gives 50 % 24 = 2 and shows
    /// "02:00", while 15 shows "15:00".
    /// </summary>
    void SetClockTime()
    {
        if ((dataSet.worldTime % 24).ToString().Length == 1)
        {
            clockPanel.transform.Find("timeText").GetComponent<Text>().text = "0" + dataSet.worldTime % 24 + ":00";
        }
        else
        {
            clockPanel.transform.Find("timeText").GetComponent<Text>().text = "" + dataSet.worldTime % 24 + ":00";
        }
        clockArm.transform.rotation = Quaternion.Euler(0, 0, -(dataSet.worldTime / 2400f * 180));
    }

    /// <summary>
    /// Paper text numbers are offset by 100 in the UI text table.
    /// </summary>
    void ShowPaperText(int num)
    {
        CreateWindow("paperPanel");
        GameObject.Find("paperText").GetComponent<Text>().text = dataSet.GetUIText(100 + num);
        GameObject.Find("button_closePaperWindow").GetComponent<ButtonBasic>().targetObj = this.gameObject;
        GameObject.Find("button_closePaperWindow").GetComponent<ButtonBasic>().functionName = "CloseWindow";
    }
    /// <summary>
    /// Adds hours and animates the clock. The spin is skipped under switch 180, though the digits
    /// still count.
    /// </summary>
    public void AddWorldTime(int aTime)
    {
        if (dataSet.switchList[180] == false)
        {
            timeAnimation = true;
        }
        nowInstTime = dataSet.worldTime;
        dataSet.AddWorldTime(aTime);
        dataSet.PlaySound("clock_1");
        // Spreads the count over about 1.5 s. For example, 9 hours tick every 0.167 s.
        timeCheckInterval = 1.5f / aTime;
        Invoke("AnimationTimeCheck", timeCheckInterval);
    }

    /// <summary>
    /// Each tick advances the displayed hour by one and reschedules itself until the shown value
    /// reaches dataSet.worldTime. The final tick calls TimeAnimationOff and shows the real day
    /// number.
    /// </summary>
    private void AnimationTimeCheck()
    {
        if (nowInstTime < dataSet.worldTime)
        {
            nowInstTime++;
            if ((nowInstTime % 24).ToString().Length == 1)
            {
                clockPanel.transform.Find("timeText").GetComponent<Text>().text = "0" + nowInstTime % 24 + ":00";
            }
            else
            {
                clockPanel.transform.Find("timeText").GetComponent<Text>().text = "" + nowInstTime % 24 + ":00";
            }
            if (nowInstTime < dataSet.worldTime)
            {
                dataSet.PlaySound("clock_1");
                worldDayText.text = dataSet.GetUIText(99).Replace("#day", Mathf.Floor(nowInstTime / 24).ToString());
                Invoke("AnimationTimeCheck", timeCheckInterval);
            }
            else
            {
                TimeAnimationOff();
                worldDayText.text = dataSet.GetUIText(99).Replace("#day", Mathf.Floor(dataSet.worldTime / 24).ToString());
            }
        }
    }

    /// <summary>
    /// Starts the settling wobble, stops the spin, and redraws lighting and the clock for the new
    /// time.
    /// </summary>
    private void TimeAnimationOff()
    {
        lastTimeAnimation = true;
        dataSet.PlaySound("clicked_1");
        timeAnimation = false;
        SetTimeLight();
        SetClockTime();
    }

    /// <summary>
    /// Only records the target and starts the easing; Update does the movement. The point-2 check
    /// reads the index before it is overwritten. Update's drag code has already stored the new
    /// index, so there the patListPanel opens when heading to 2, while a direct call such as
    /// CameraMove(0) opens it when the camera currently rests at 2.
    /// </summary>
    public void CameraMove(int i)
    {
        if (registerdTime == 0)
        {
            if (cameraMovingNum == 2)
            {
                CreateWindow("patListPanel");
            }
            cameraMovingNum = i;
            cameraMoving = true;
        }
    }

    /// <summary>
    /// Skips camera points 4, 5 and 6 during drag scrolling by stepping n again whenever the index
    /// lands on one. The outer loop repeats the pass so descending runs are also skipped. With n =
    /// -1, 6 becomes 5 in the first pass, 4 in the second and 3 in the third.
    /// </summary>
    void CheckCameraMovingPoint(int n)
    {
        int[] excLocation = new int[] { 4, 5, 6 };
        for (int i = 0; i < excLocation.Length; i++)
        {
            for (int j = 0; j < excLocation.Length; j++)
            {
                if (cameraMovingNum == excLocation[j])
                {
                    cameraMovingNum = cameraMovingNum + n;
                }
            }
        }
    }

    /// <summary>
    /// Disables WorldEvent while the pause panel is open and points its title and resume buttons at
    /// this object.
    /// </summary>
    void CreatePausePanel() {
        CreateWindow("pausePanel");
        GameObject.Find("DataSet").GetComponent<WorldEvent>().enabled = false;
        GameObject.Find("button_toTitle").GetComponent<ButtonBasic>().targetObj = this.gameObject;
        GameObject.Find("button_resume").GetComponent<ButtonBasic>().targetObj = this.gameObject;
    }

    void SetTimeZero()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Restores the time scale, then re-enables WorldEvent, then pops the pause panel.
    /// </summary>
    void ResumeGame()
    {
        Time.timeScale = 1;
        GameObject.Find("DataSet").GetComponent<WorldEvent>().enabled = true;
        CloseWindow();
    }

    /// <summary>
    /// Asks first with question 109; only ToTitleFinal actually leaves.
    /// </summary>
    void ToTitle()
    {
        CreateQuestionPanel(this.gameObject, "ToTitleFinal", 109);
    }

    /// <summary>
    /// Sets eventing and titleMode before the fade so no input or auto-save runs during it.
    /// </summary>
    void ToTitleFinal()
    {
        CloseWindow();
        eventing = true;
        dataSet.titleMode = true;
        OpenBlackPanel("Title");
    }
    /// <summary>
    /// Outside title mode the top panel is closed first. "save" opens the diary for saving, and any
    /// other value opens it for loading.
    /// </summary>
    public void CreateDiaryPanel(string s)
    {
        if (dataSet.titleMode == false)
        {
            CloseWindow();
        }
        CreateWindow("diaryPanel");
        if (s == "save")
        {
            GameObject.Find("diaryPanel").GetComponent<DiaryPanel>().loading = false;
        }
        else
        {
            GameObject.Find("diaryPanel").GetComponent<DiaryPanel>().loading = true;
        }
    }

    /// <summary>
    /// Attaches the spoon to the stick's parent so it follows the heroine's animation.
    /// </summary>
    public void PickSpoon()
    {
        spoon.transform.SetParent(stick.transform.parent);
    }

    void CookingEffect()
    {
        dataSet.PlaySound("warp_1");
        // The effect is named potEffect so ShowItemMakeResultWindow can find and destroy it.
        GameObject effectObj = Instantiate(Resources.Load("Magic/homeMagicPlan") as GameObject, GameObject.Find("potPoint").transform.position, Quaternion.identity) as GameObject;
        effectObj.transform.localScale = effectObj.transform.localScale * 0.6f;
        effectObj.name = "potEffect";
    }

    /// <summary>
    /// Both variants are renamed questionPanel, so CloseWindow looks for the child
    /// questionPanel_sub, the same child the text lookup below uses.
    /// </summary>
    public void CreateQuestionPanel(GameObject oriObj, string functionName, int num)
    {
        if (functionName != "SaveItFinal")
        {
            CreateWindow("questionPanel");
            nowPanel.name = "questionPanel";
        }
        else
        {
            CreateWindow("questionPanel_diary");
            nowPanel.name = "questionPanel";
        }
        nowPanel.GetComponent<QuestionPanel>().functionName = functionName;
        nowPanel.GetComponent<QuestionPanel>().oriTarget = oriObj;
        nowPanel.transform.Find("questionPanel_sub/questionText").GetComponent<Text>().text = dataSet.GetInfoText(num);
    }

    /// <summary>
    /// Shows the current pet's illustration from Illust/pat_&lt;nowAnimal&gt;, or hides the image
    /// when no pet is selected.
    /// </summary>
    public void CreateQuestionPanel_door(GameObject oriObj, string functionName, int num)
    {
        CreateWindow("doorPanel");
        nowPanel.GetComponent<QuestionPanel>().functionName = functionName;
        nowPanel.GetComponent<QuestionPanel>().oriTarget = oriObj;
        if (dataSet.nowAnimal.Length > 0)
        {
            nowPanel.transform.Find("doorPanel_sub/patImage").GetComponent<Image>().sprite = (Sprite)Resources.Load("Illust/pat_" + dataSet.nowAnimal, typeof(Sprite));
        }
        else
        {
            nowPanel.transform.Find("doorPanel_sub/patImage").GetComponent<Image>().enabled = false;
        }
        nowPanel.transform.Find("doorPanel_sub/questionText").GetComponent<Text>().text = dataSet.GetInfoText(num);
    }

    /// <summary>
    /// Sliders take the fraction and texts show floored current over max. For example, 37.6 of 50
    /// shows "37/50" with a slider at 0.752.
    /// </summary>
    public void SetHPMPBar()
    {
        hpBar.value = dataSet.nowHp / dataSet.maxHP;
        mpBar.value = dataSet.nowMp / dataSet.maxMP;
        hpText.text = Mathf.Floor(dataSet.nowHp) + "/" + dataSet.maxHP;
        mpText.text = Mathf.Floor(dataSet.nowMp) + "/" + dataSet.maxMP;
    }
#pragma warning disable IDE0051 // 사용되지 않는 private 멤버 제거
    /// <summary>
    /// Its name is handed to QuestionPanel as functionName from the bed prompt. It removes the
    /// shadow, and the light effects under switch 153, then walks to the bed with eventing and
    /// lockCamera set. Update takes over on arrival.
    /// </summary>
    void Sleep()
#pragma warning restore IDE0051 // 사용되지 않는 private 멤버 제거
    {
        Destroy(playerObj.transform.Find("shadow").gameObject);
        if (dataSet.switchList[153] == true)
        {
            Destroy(playerObj.transform.Find("lightCircle").gameObject);
            Destroy(playerObj.transform.Find("lightSpirit").gameObject);
        }
        playerObj.GetComponent<Animator>().CrossFade("walk", 0.5f);
        playerObj.GetComponent<NavMeshAgent>().destination = sleepPoint;
        goToSleep = true;
        eventing = true;
        lockCamera = true;
    }
#pragma warning disable IDE0051 // 사용되지 않는 private 멤버 제거
    /// <summary>
    /// Its name is handed to the door panel as functionName. It locks input, including
    /// closingPanel, returns the camera to point 0, puts the clothes on, and calls GoToOutside
    /// after 1.5 s.
    /// </summary>
    void GoOutDoor()
#pragma warning restore IDE0051 // 사용되지 않는 private 멤버 제거
    {
        SetEventing(true);
        dataSet.warpAngle = 90f;
        walkingToDoor = true;
        closingPanel = true;
        CameraMove(0);
        worldEvent.GetRoomPanel("doorObj");
        Invoke("SetClothes", 0.5f);
        playerObj.GetComponent<Animator>().CrossFade("clothReady", 0.2f);
        FaceToNormal();
        Invoke("GoToOutside", 1.5f);
    }

    /// <summary>
    /// The panel is scaled by twice multiRatio, and BlackScreenPanel receives the scene to load.
    /// </summary>
    public void OpenBlackPanel(string sname)
    {
        GameObject blackPanel = Instantiate(Resources.Load("UIPanel/blackPanel") as GameObject, transform.position, Quaternion.identity) as GameObject;
        blackPanel.transform.SetParent(GameObject.Find("Canvas").transform);
        blackPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        blackPanel.transform.localScale = blackPanel.transform.localScale * multiRatio * 2;
        blackPanel.GetComponent<BlackScreenPanel>().sceneName = sname;
    }

    public void DragEnd()
    {
        dragStart = false;
        dragging = false;
    }

    /// <summary>
    /// Mirrors eventing onto the history and pause buttons. Both objects must exist in the scene.
    /// </summary>
    public void SetEventing(bool sw)
    {
        eventing = sw;
        if (eventing == true)
        {
            GameObject.Find("button_history").GetComponent<Button>().interactable = false;
            GameObject.Find("button_pause").GetComponent<Button>().interactable = false;
        }
        else
        {
            GameObject.Find("button_history").GetComponent<Button>().interactable = true;
            GameObject.Find("button_pause").GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// The higher acceleration of 30 makes the run start almost at once. The current pet, if
    /// present, runs to the same door point at 1.5 times animation speed, and a kept bird leaves
    /// its opened cage.
    /// </summary>
    void GoToOutside()
    {
        goOut = true;
        playerObj.GetComponent<NavMeshAgent>().speed = 1.2f;
        playerObj.GetComponent<NavMeshAgent>().acceleration = 30f;
        if (dataSet.switchList[83] == false)
        {
            playerObj.GetComponent<Animator>().CrossFade("run", 0.1f);
        }
        else
        {
            playerObj.GetComponent<Animator>().CrossFade("run_3", 0.1f);
        }
        if (patList.Count > 0)
        {
            if (dataSet.nowAnimal.Length > 0)
            {
                // If several pets share the name, the last match sets nowPatNum.
                for (int i = 0; i < patList.Count; i++)
                {
                    if (patList[i].name.ToString() == dataSet.nowAnimal)
                    {
                        nowPatNum = i;
                    }
                }
                if (GameObject.Find(dataSet.nowAnimal))
                {
                    GameObject patObj = GameObject.Find(dataSet.nowAnimal).gameObject;
                    patObj.GetComponent<Animation>().CrossFade("run", 0.2f);
                    patObj.GetComponent<NavMeshAgent>().destination = outPoint;
                    patObj.GetComponent<Animation>()["run"].speed = 1.5f;
                }
            }
        }
        playerObj.GetComponent<NavMeshAgent>().destination = outPoint;
        if (bird != null)
        {
            dataSet.PlaySound("clicked_1");
            GameObject.Find("birdCage").GetComponent<Animation>().Play("open");
            bird.GetComponent<Animation>().Play("idle");
            bird.GetComponent<Animator>().Play("goOut");
        }
    }

    /// <summary>
    /// Starts the crafting scene: the camera is locked on point 3, the clock is hidden, and the
    /// heroine walks to the pot. The item details are held until the result window appears 7 s
    /// later.
    /// </summary>
    public void AddNewCreatedItem(string id, string itemName, string itemExplain)
    {
        lockCamera = true;
        clockPanel.transform.position = clockPanel.transform.position + new Vector3(0, 500, 0);

        playerObj.transform.rotation = Quaternion.Euler(0, 90, 0);
        playerObj.GetComponent<NavMeshAgent>().speed = 0.6f;
        playerObj.GetComponent<NavMeshAgent>().destination = GameObject.Find("potPoint2").transform.position;
        CameraMove(3);

        instID = id;
        instName = itemName;
        instExplain = itemExplain;
        // CloseWindow ignores calls for 0.1 s after a pop, so the second close is delayed 0.2 s to
        // pop the next panel.
        CloseWindow();
        Invoke("CloseWindow", 0.2f);
        playerObj.GetComponent<Animator>().CrossFade("walk", 0.5f);
        Invoke("ShowItemMakeResultWindow", 7f);
        Invoke("CheckPotMotion", 0.1f);
    }

    /// <summary>
    /// Ends crafting. It removes the pot effect, adds registerdTime hours, and resets registerdTime
    /// to 0, which unblocks input. It then shows the item, clears instID and walks the heroine
    /// back, and the start-point check follows after 0.1 s.
    /// </summary>
    void ShowItemMakeResultWindow()
    {
        dataSet.PlaySound("getSomething_1");
        Destroy(GameObject.Find("potEffect").gameObject);
        // The float is converted through its text, so 3 becomes "3" and then 3.
        AddWorldTime(int.Parse(registerdTime.ToString()));
        registerdTime = 0;
        CreateWindow("itemResultPanel");

        GameObject.Find("itemResultPanel").GetComponent<ItemResultPanel>().ShowItemInfo(instID, instName, instExplain);
        instID = string.Empty;
        playerObj.GetComponent<NavMeshAgent>().destination = GameObject.Find("startPoint").transform.position;

        playerObj.transform.rotation = Quaternion.Euler(0, 270f, 0);
        playerObj.GetComponent<Animator>().CrossFade("walk", 0.5f);
        Invoke("CheckStartPoint", 0.1f);
        SpoonDown();
        clockPanel.transform.position = clockPosition;
    }

    void CheckPotMotion()
    {
        potMotionCheck = true;
    }

    /// <summary>
    /// Unparents the spoon and restores its saved position with a fixed resting rotation.
    /// </summary>
    void SpoonDown()
    {
        spoon.transform.SetParent(null);
        spoon.transform.position = spoonPosition;
        spoon.transform.rotation = Quaternion.Euler(0, 180, -17f);
    }

    void CheckStartPoint()
    {
        startPointCheck = true;
    }

    /// <summary>
    /// historyPanel is refused during events. The prefab is looked up in UIPanel/Room first, then
    /// in UIPanel. The new panel becomes nowPanel, is pushed onto panelList and is reported to
    /// WorldEvent outside title mode.
    /// </summary>
    public void CreateWindow(string panelName)
    {
        bool createPopEnable = true;
        if (panelName == "historyPanel")
        {
            if (eventing == true)
            {
                createPopEnable = false;
            }
        }
        if (createPopEnable == true)
        {
            if (Resources.Load("UIPanel/Room/" + panelName))
            {
                nowPanel = Instantiate(Resources.Load("UIPanel/Room/" + panelName) as GameObject, transform.position, Quaternion.identity) as GameObject;
            }
            else
            {
                nowPanel = Instantiate(Resources.Load("UIPanel/" + panelName) as GameObject, transform.position, Quaternion.identity) as GameObject;
            }
            nowPanel.transform.SetParent(mother);
            nowPanel.GetComponent<RectTransform>().transform.localScale = nowPanel.GetComponent<RectTransform>().transform.localScale * multiRatio;
            nowPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            nowPanel.name = panelName;
            panelList.Add(nowPanel);
            if (dataSet.titleMode == false)
            {
                worldEvent.GetRoomPanel(panelName);
            }
        }
    }

    public void CloseWindow()
    {
        // The camera reset runs even while a previous close is still locked out.
        if (cameraToIniPos == true)
        {
            clockPanel.transform.position = clockPosition;
            CameraMove(0);
            cameraToIniPos = false;
        }
        if (closingPanel == false)
        {
            if (panelList.Count > 0)
            {
                // When the last panel closes after a door tap, CheckDoorOpended runs 0.1 s later
                // and shuts the door unless the player is walking out.
                if (doorOpended == true)
                {
                    if (panelList.Count == 1)
                    {
                        Invoke("CheckDoorOpended", 0.1f);
                    }
                }
                closingPanel = true;
                GameObject tObj = panelList[panelList.Count - 1];

                // Every panel prefab needs a child named <panel name>_sub with an Animator holding
                // the close animation. This code only removes the panel from the list and does not
                // destroy it.
                tObj.transform.Find(tObj.name + "_sub").GetComponent<Animator>().Play("panelAnimation_basic_close");
                if (tObj.name == "itemResultPanel")
                {
                    this.lockCamera = false;
                }
                panelList.Remove(tObj);
                Invoke("ReleaseClosingPanel", 0.1f);
            }
        }
    }

    void CheckDoorOpended()
    {
        if (walkingToDoor == false)
        {
            doorOpended = false;
            doorObj.SendMessage("CloseDoor");
        }
    }

    void ReleaseClosingPanel()
    {
        closingPanel = false;
    }

    /// <summary>
    /// Calls SetStart first so the prefab, canvas and scale exist even if this runs before Start.
    /// Only one info window exists at a time; a previous one is destroyed.
    /// </summary>
    public void ShowInfoPopWindow(int i)
    {
        SetStart();
        dataSet.PlaySound("pop_1");
        if (nowInfoPopWindowObj != null)
        {
            Destroy(nowInfoPopWindowObj);
        }
        nowInfoPopWindowObj = Instantiate(infoPopWindow, transform.position, Quaternion.identity) as GameObject;
        nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text = dataSet.GetInfoText(i);
        nowInfoPopWindowObj.transform.SetParent(mother.transform);
        nowInfoPopWindowObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        nowInfoPopWindowObj.GetComponent<RectTransform>().localScale = nowInfoPopWindowObj.GetComponent<RectTransform>().localScale * multiRatio;
        // Width follows the text: a preferred width of 300 gives 300 × 0.7 + 35 = 245, with the
        // height fixed at 70.
        nowInfoPopWindowObj.transform.Find("infoPopWindow").GetComponent<RectTransform>().sizeDelta = new Vector2(nowInfoPopWindowObj.transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().preferredWidth * 0.7f + 35, 70);
    }

    /// <summary>
    /// Loads the prefab and scale if SetStart has not run. When a window is already open, a new
    /// speaker gets a fresh window while the old one plays its close animation, and the same
    /// speaker reuses the window with a pop animation.
    /// </summary>
    public void ShowTalkWindow(string msg, string image)
    {
        if (nowTalkWindow == null)
        {
            if (talkWindow == null)
            {
                talkWindow = Resources.Load("UIPanel/talkWindow_1") as GameObject;
                mother = GameObject.Find("Canvas").transform;
                multiRatio = Screen.height / 392f;
            }
            nowTalkWindow = Instantiate(talkWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            nowTalkWindow.transform.SetParent(mother.transform);
            nowTalkWindow.GetComponent<RectTransform>().localScale = nowTalkWindow.GetComponent<RectTransform>().localScale * multiRatio;
            // Anchors the window to the screen bottom. With a 1080-pixel screen, a height of 100
            // and a factor of 2.76, y is -540 + 138 = -402.
            nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -Screen.height / 2 + ((nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y / 2) * multiRatio));
        }
        else
        {
            if (talkingName != dataSet.readCharacterName(image.Split('_')[0]))
            {
                dataSet.PlaySound("clicked_2");
                nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
                nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
                nowTalkWindow = Instantiate(talkWindow, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                nowTalkWindow.transform.SetParent(mother.transform);
                nowTalkWindow.GetComponent<RectTransform>().localScale = nowTalkWindow.GetComponent<RectTransform>().localScale * multiRatio;
                nowTalkWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -Screen.height / 2 + ((nowTalkWindow.GetComponent<RectTransform>().sizeDelta.y / 2) * multiRatio));
            }
            else
            {
                dataSet.PlaySound("clicked_2");
                nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_pop");
                nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_pop");
            }
        }
        // The speaker is the image name up to the first underscore, so "heroin_sigh" looks up
        // "heroin".
        talkingName = dataSet.readCharacterName(image.Split('_')[0]);
        nowTalkWindow.transform.Find("talkWindow/nameText").GetComponent<Text>().text = talkingName;
        nowTalkWindow.transform.Find("talkWindow/talkText").GetComponent<Text>().text = msg;
        nowTalkWindow.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)Resources.Load("Illust/" + image, typeof(Sprite));
        talkSkipButton = nowTalkWindow.transform.Find("talkWindow/button_skipTalk").gameObject;
        talkSkipButton.GetComponent<ButtonBasic>().targetObj = this.gameObject;
    }




    /// <summary>
    /// Hides and disables the skip button, then asks the DataSet object, by message, to handle the
    /// skip.
    /// </summary>
    void SkipTalk()
    {
        talkSkipButton.GetComponent<CanvasGroup>().alpha = 0;
        talkSkipButton.GetComponent<Button>().interactable = false;
        GameObject.Find("DataSet").SendMessage("CheckSkipTalk");
    }

    /// <summary>
    /// Plays the close animations and drops the reference, leaving the object to its animation.
    /// cameraToIniPos is not cleared here.
    /// </summary>
    public void CloseTalkWindow()
    {
        if (cameraToIniPos == true)
        {
            CameraMove(0);
        }
        if (nowTalkWindow != null)
        {
            dataSet.PlaySound("clicked_2");
            nowTalkWindow.transform.Find("Image").GetComponent<Animator>().Play("talkWindow_illust_close");
            nowTalkWindow.transform.Find("talkWindow").GetComponent<Animator>().Play("talkWindow_textWindow_close");
            nowTalkWindow = null;
        }
    }

    /// <summary>
    /// Only one bubble exists at a time. The first position is relative to the screen centre;
    /// Update then keeps it over the target each frame.
    /// </summary>
    public void ShowMiniTalkBox(GameObject target, string mesg)
    {
        dataSet.PlaySound("pop_2");
        if (miniTalkBox == null)
        {
            miniTalkBox = Resources.Load("UIPanel/miniTalkBox") as GameObject;
        }

        if (nowMiniTalkBox != null)
        {
            Destroy(nowMiniTalkBox);
        }

        nowMiniTalkBox = Instantiate(miniTalkBox, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        nowMiniTalkTarget = target;
        Vector2 pos = mainCamera.WorldToScreenPoint(target.transform.position) - new Vector3(Screen.width / 2, Screen.height / 2, 0);
        nowMiniTalkBox.GetComponent<RectTransform>().anchoredPosition = pos;
        nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().text = mesg;
        float preferW = nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().preferredWidth;
        // Text wider than 150 wraps, with one extra line per full 150. A preferred width of 320
        // gives 2, making the text 300 × 75 and the box 165 × 79.
        if (preferW > 150f)
        {
            nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Wrap;
            nowMiniTalkBox.transform.Find("miniTalkBox/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(300, 35 + (20 * Mathf.Floor(preferW / 150)));
            nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(165, 35 + (22 * Mathf.Floor(preferW / 150)));
        }
        else
        {
            nowMiniTalkBox.transform.Find("miniTalkBox/box").GetComponent<RectTransform>().sizeDelta = new Vector2(preferW + 25, 45);
        }
        nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale = nowMiniTalkBox.GetComponent<RectTransform>().transform.localScale * multiRatio;
        nowMiniTalkBox.transform.SetParent(mother.transform.Find("backUI").transform);
    }

    void CandleStop()
    {
        GameObject.Find("candleFire").GetComponent<ParticleSystem>().Stop();
    }

    /// <summary>
    /// Dims the light to 0.6 and shows the sleep line; the day advances 1 s later.
    /// </summary>
    void sleepTalk()
    {
        GameObject.Find("Directional light").GetComponent<Light>().intensity = 0.6f;
        dataSet.PlaySound("candleFire");
        ShowMiniTalkBox(GameObject.Find("sleepTalkPoint").gameObject, dataSet.fieldEventTalk_txt[25]);
        Invoke("AddDaybySleep", 1f);
    }

    /// <summary>
    /// Sleeping adds 9 hours, restores HP and MP fully, and halves condition rounded down, so 75
    /// becomes 37. The room reloads 2.5 s later.
    /// </summary>
    void AddDaybySleep()
    {
        dataSet.nowSleepingEvent = true;
        AddWorldTime(9);
        dataSet.nowHp = dataSet.maxHP;
        dataSet.nowMp = dataSet.maxMP;
        dataSet.condition = Mathf.Floor(dataSet.condition * 0.5f);
        Invoke("ResetRoom", 2.5f);
    }

    void ResetRoom()
    {
        OpenBlackPanel("Room");
    }

    /// <summary>
    /// Night runs from 18:00 to 06:00, using the hour of the day. subTime is 8 minus the hour
    /// before 6, or the hour minus 14 from 18 on, so 20 gives 6 and 0 gives 8. The red channel then
    /// becomes 1 - 0.063 × 6 ≈ 0.62. Under switch 180 the time is forced to 12, which is always
    /// daylight.
    /// </summary>
    private void SetTimeLight()
    {
        if (dataSet.switchList[180] == true)
        {
            dataSet.worldTime = 12;
        }
        float worldTime = dataSet.worldTime % 24;
        if (worldTime < 6 || worldTime >= 18)
        {
            float subTime = 0;
            if (worldTime < 6)
            {
                subTime = 8 - worldTime;
            }
            else
            {
                subTime = worldTime - 14;
            }
            mainCamera.backgroundColor = new Color(0.2f, 0.2f, 0.3f, 1f);
            roomMapping.color = new Color(1f - 0.063f * subTime, 1f - 0.05f * subTime, 1f - (0.05f / 2) * subTime, 1);
            roomMapping.color = new Color(1f - 0.063f * subTime, 1f - 0.05f * subTime, 1f - (0.05f / 2) * subTime, 1);
            outsideMapping.color = new Color(1f - 0.063f * subTime, 1f - 0.05f * subTime, 1f - (0.05f / 2) * subTime, 1);
        }
        else
        {
            mainCamera.backgroundColor = new Color(0.9f, 1f, 1f, 1f);
            roomMapping.color = new Color(1f, 1f, 1f, 1f);
            outsideMapping.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// A pending loseReturn shows the sigh line once. The talk window closes after 2 s either way.
    /// </summary>
    void WarpEffect()
    {
        dataSet.PlaySound("warp_1");
        Instantiate(Resources.Load("Magic/afterWarpPillar") as GameObject, GameObject.Find("startPoint").transform.position, Quaternion.Euler(0, 0, 0));
        playerObj.GetComponent<Animator>().Play("afterWarp");
        if (dataSet.loseReturn == true)
        {
            ShowTalkWindow(dataSet.fieldEventTalk_txt[48], "heroin_sigh");
            dataSet.loseReturn = false;
        }
        Invoke("CloseTalkWindow", 2f);
    }

    void RemoveClothes()
    {
        dataSet.PlaySound("cloth_1");
        playerObj.transform.Find("robe").GetComponent<Renderer>().enabled = false;
        playerObj.transform.Find("hat").GetComponent<Renderer>().enabled = false;
        stick.GetComponent<Renderer>().enabled = false;
    }

    void SetClothes()
    {
        dataSet.PlaySound("cloth_1");
        playerObj.transform.Find("robe").GetComponent<Renderer>().enabled = true;
        playerObj.transform.Find("hat").GetComponent<Renderer>().enabled = true;
        stick.GetComponent<Renderer>().enabled = true;
    }

    /// <summary>
    /// The pet is added before spawning, so it takes the next point: with 2 pets owned, the third
    /// spawns at patPoints[2].
    /// </summary>
    void AddNewPat(string id)
    {
        dataSet.myAnimals.Add(id);
        GameObject pat = Instantiate(Resources.Load("Play/Warrior/" + id) as GameObject, patPoints[dataSet.myAnimals.Count - 1], Quaternion.Euler(0, Random.Range(-45, 45), 0)) as GameObject;
        if (pat.GetComponent<NavMeshAgent>() == null)
        {
            pat.AddComponent<NavMeshAgent>();
        }
        pat.GetComponent<NavMeshAgent>().radius = 0.1f;
        pat.GetComponent<NavMeshAgent>().height = 0.3f;
        pat.GetComponent<NavMeshAgent>().speed = 2f;
        pat.name = id;
        patList.Add(pat);
    }

    /// <summary>
    /// Spawns every owned pet at its pat point, so at least as many points as pets are needed.
    /// warrior_3 is shrunk to 45%, and the bird is destroyed when none is kept.
    /// </summary>
    void PatCheck()
    {
        bird = GameObject.Find("blackBird").gameObject;
        bird.GetComponent<Animation>().Play("idle_standing");
        if (dataSet.myAnimals.Count > 0)
        {
            for (int i = 0; i < dataSet.myAnimals.Count; i++)
            {
                GameObject pat = Instantiate(Resources.Load("Play/Warrior/" + dataSet.myAnimals[i]) as GameObject, patPoints[i], Quaternion.Euler(0, Random.Range(-45, 45), 0)) as GameObject;
                if (pat.GetComponent<NavMeshAgent>() == null)
                {
                    pat.AddComponent<NavMeshAgent>();
                }
                pat.GetComponent<NavMeshAgent>().radius = 0.1f;
                pat.GetComponent<NavMeshAgent>().height = 0.3f;
                pat.GetComponent<NavMeshAgent>().speed = 2f;
                pat.name = dataSet.myAnimals[i];
                patList.Add(pat);
                switch (dataSet.myAnimals[i])
                {
                    case "warrior_3":
                        pat.transform.localScale = pat.transform.localScale * 0.45f;
                        break;
                }
            }

        }
        if (dataSet.birding == false)
        {
            Destroy(bird);
        }
    }

    /// <summary>
    /// Keeps the current expression during sport.
    /// </summary>
    public void FaceToNormal()
    {
        if(sporting == false)
        {
            face.mainTexture = Resources.Load("Illust/mapping_heroinFace_normal") as Texture;
        }
        
    }

    /// <summary>
    /// Loads the texture Illust/mapping_heroinFace_&lt;s&gt; onto the face material.
    /// </summary>
    public void SetFace(string s)
    {
        face.mainTexture = Resources.Load("Illust/mapping_heroinFace_" + s) as Texture;
    }

    /// <summary>
    /// Ends a sport. It cleans up the scene and shows info message 27 with the result text, where
    /// "nn" becomes a line break, then replays the clock for the sport's hours.
    /// </summary>
    void ShowSportResult()
    {
        dataSet.sportMode = -1;
        if (GameObject.Find("sportObj_book"))
        {
            Destroy(GameObject.Find("sportObj_book").gameObject);
        }
        SpoonDown();
        playerObj.transform.rotation = Quaternion.Euler(0, 214f, 0);
        CameraMove(0);
        ShowInfoPopWindow(27);
        GameObject.Find("infoPopText").GetComponent<Text>().text = GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#nhp", dataSet.sportModeInfoText).Replace("nn", "\n");
        playerObj.GetComponent<Animator>().CrossFade("idle_3", 0.3f);
        playerObj.transform.position = GameObject.Find("startPoint").transform.position;
        eventing = false;
        sporting = false;
        FaceToNormal();
        List<string> sportTemp = dataSet.readXML(dataSet.sportsListXML, "num," + nowSportNum + ",needTime");
        // World time ends unchanged; subtracting and re-adding the needTime only starts
        // nowInstTime that many hours back. With needTime 3 at worldTime 50, the clock counts 48,
        // 49 and 50, first after 0.4 s and then at the last timeCheckInterval.
        dataSet.worldTime = dataSet.worldTime - int.Parse(sportTemp[0]);
        timeAnimation = true;
        nowInstTime = dataSet.worldTime;
        dataSet.worldTime = dataSet.worldTime + int.Parse(sportTemp[0]);
        dataSet.PlaySound("clock_1");
        Invoke("AnimationTimeCheck", 0.4f);
        SetHPMPBar();
        playerObj.GetComponent<NavMeshAgent>().enabled = true;
    }

    /// <summary>
    /// Sport 7 also picks up the spoon. The result shows after the given number of seconds.
    /// </summary>
    public void DoSport(int num, float times)
    {
        nowSportNum = num;
        if (nowSportNum == 7)
        {
            Invoke("PickSpoon", 0.5f);
        }
        sporting = true;
        Invoke("ShowSportResult", times);
    }

    void CheckSwitchList()
    {
        SwitchCompareOn(112, 113);
        SwitchCompareOn(108, 117);
    }

    /// <summary>
    /// Only turns the target on when the condition switch is on; it never turns a switch off.
    /// </summary>
    void SwitchCompareOn(int condition, int target)
    {
        if (dataSet.switchList[condition] == true)
        {
            dataSet.switchList[target] = true;
        }
    }

#pragma warning disable IDE0051 // 사용되지 않는 private 멤버 제거
    void ShowEndingPanel()
#pragma warning restore IDE0051 // 사용되지 않는 private 멤버 제거
    { }
}
