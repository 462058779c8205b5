/*
 * Plays a scripted cutscene from a language-specific text resource. Each non-blank line is either
 * talk, with the speaker and then the text separated by a colon, or "event:N", which runs numbered
 * action N in DoEvent. Start loads the lines and records "katlin" as the first actor, then
 * ShowEvent walks the script using the eventStep and subStep counters shared with DoEvent. Update
 * advances talk when the mouse button is released, and it polls camera pans, straight-line moves,
 * NavMeshAgent arrivals and a music fade, re-entering DoEvent when one completes. Action 8 starts
 * new music, returns control to the current event point's FieldEvent and destroys this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_prison_1 : MonoBehaviour {

    /// <summary>
    /// Non-blank script lines in file order, indexed by eventStep.
    /// </summary>
    public List<string> eventList = new List<string>();
    /// <summary>
    /// Index 0 is "katlin" from SetEnvironment. Action 5 appends the spawned warrior twice, so
    /// indices 1 and 2 both refer to it, and the code uses index 1.
    /// </summary>
    private List<GameObject> objList = new List<GameObject>();
    private string fileName;
    private DataSet dataSet;
    private PlayCenter playCenter;
    private GameObject playerObj;
    private TextAsset textAsset;
    private GameObject mainCamera;
    private bool cameraMoving;
    private Vector3 cameraDestination;
    /// <summary>
    /// Current script line. A finished action increments it past its own "event" line before the
    /// next line is shown.
    /// </summary>
    private int eventStep;
    private GameObject nowTalkWindow;
    private GameObject talkWindow;
    /// <summary>
    /// Blocks clicks from advancing the script. Every ShowEvent sets it, and it is released half a
    /// second after a talk line, never during an action.
    /// </summary>
    private bool touchLock;
    private bool talkOn;
    public int nowSpecialEventNum;
    /// <summary>
    /// Stage within the current action; it returns to 0 when the action ends.
    /// </summary>
    private int subStep;
    private bool moving;
    public Vector3 destination;
    private Vector3 direction;
    private float speed;
    public string talkingListFile;
    private GameObject targetObj;
    private Vector3 iniPos;
    private Vector3 iniPos2;
    /// <summary>
    /// Single target that MagicMotion stores and FireMagic reads 0.7 s later.
    /// </summary>
    private GameObject magicTarget;
    private GameObject agentMoveTarget;
    private bool agentMoving;
    private GameObject cameraTarget;
    private bool volumeDown;
    private Player_play player;
    /// <summary>
    /// Previous-frame distance, used to detect an overshoot in straight-line moves.
    /// </summary>
    private float pastDistance;
    /// <summary>
    /// True while CheckSkipTalk_component steps over talk lines; while it is set, ShowEvent does
    /// nothing.
    /// </summary>
    private bool skipTalkChecking;
	
	void Start () {
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        fileName = "event_prison_1_" + dataSet.language;
        playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
        playerObj = GameObject.Find("player").gameObject;
        playCenter.movingCheck = false;
        // Resetting the agent's destination to the player's current position halts any walk before
        // the script starts.
        playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

        player = playerObj.GetComponent<Player_play>();
        
        textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));

        string[] tempStr = textAsset.ToString().Split('\n');
        for (int i = 0; i < tempStr.Length; i++)
        {
            // Whitespace-only lines are skipped, so they never count as steps.
            if (tempStr[i].Trim().Length > 0) eventList.Add(tempStr[i]);
        }
        // Must precede ShowEvent: actions 2, 3, 8 and 50 read objList[0], and camera pans need
        // mainCamera.
        SetEnvironment();
        ShowEvent();
	}

    /// <summary>
    /// Fast-forwards to the next "event" line, but only when clicks are unlocked and the FieldEvent
    /// on this object has a current myEvent entry containing a slice of fileName. The slice drops
    /// five leading and three trailing characters: with a two-letter language, "event_prison_1_en"
    /// (length 17) gives Substring(5, 9), which is "_prison_1". At most 50 lines are checked. The
    /// flag is cleared just before the event line is shown.
    /// </summary>
    void CheckSkipTalk_component()
    {
        if (!touchLock && GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8)))
        {
            skipTalkChecking = true;
            for (int i = 0; i < 50; i++)
            {
                string[] tempStr = eventList[eventStep].Split(':');

                if (tempStr[0] != "event")
                {
                    eventStep++;
                }

                else
                {
                    skipTalkChecking = false;
                    ShowEvent();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A talk line shows its second colon field as the text and its first as the speaker; fields
    /// after a second colon are not shown. An "event:N" line closes any open talk window, stores N
    /// and runs DoEvent.
    /// </summary>
    void ShowEvent()
    {
        if (!skipTalkChecking)
        {
            touchLock = true;
            string[] tempStr = eventList[eventStep].Split(':');

            if (tempStr[0] != "event")
            {
                playCenter.skipOK = true;
                playCenter.ShowTalkWindow(tempStr[1], tempStr[0]);
                talkOn = true;

                // The half-second lock stops the click that led here from also skipping this line.
                Invoke("ReleaseTouchLock", 0.5f);
            }
            else
            {
                if (talkOn) playCenter.CloseTalkWindow();
                // int.Parse throws if the number field is not numeric.
                nowSpecialEventNum = int.Parse(tempStr[1]);
                DoEvent();
            }
        }
    }

    /// <summary>
    /// Each poller below calls DoEvent when its motion ends; subStep then decides which stage of
    /// the current action runs.
    /// </summary>
    void Update()
    {
        if (!touchLock)
        {
            // A click never advances past the last line.
            if (Input.GetMouseButtonUp(0) && eventStep < eventList.Count - 1)
            {
                eventStep++;
                ShowEvent();
            }
        }
        if (cameraMoving)
        {
            // Each frame the camera covers 4 × deltaTime of the remaining gap, an ease-out. It
            // snaps to the goal once within 0.1, then DoEvent continues.
            mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4.0f;

            if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.1f)
            {
                mainCamera.transform.position = cameraDestination;
                cameraMoving = false;
                DoEvent();
            }
        }

        if(moving)
        {
            float distance = Vector3.Distance(targetObj.transform.position, destination);

            // The move stops within 0.05 of the goal, or when the distance grew since the last
            // frame, meaning the step overshot. Speed is zeroed and DoEvent runs the next stage.
            if (distance > 0.05f && pastDistance >= distance)
            {
                pastDistance = Vector3.Distance(targetObj.transform.position, destination);
                targetObj.transform.position += direction * Time.deltaTime * speed;
            }
            else
            {
                speed = 0f;
                moving = false;
                DoEvent();
            }
        }

        if (agentMoving)
        {
            // Arrival means a remaining distance of exactly zero. DoEvent runs before the flag
            // clears, so a new AgentMove started there still gets its flag re-set 0.1 s later.
            if (agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0)
            {
                DoEvent();
                agentMoving = false;
            }
        }

        if (volumeDown)
        {
            // Multiplies the volume by 0.95 per frame, so from 1 it takes 59 frames to reach 0.05,
            // after which it is set to 0. The fade length depends on frame rate.
            if (dataSet.audio.volume > 0.05f)
            {
                dataSet.audio.volume *= 0.95f;
            }
            else
            {
                dataSet.audio.volume = 0f;
                volumeDown = false;
            }
        }
    }

    void ReleaseTouchLock()
    {
        touchLock = false;
    }

    void SetEnvironment()
    {
        // Registers "katlin" as objList[0]; later actions animate it through its Animator.
        objList.Add(GameObject.Find("katlin").gameObject);
        mainCamera = GameObject.Find("mainCamera").gameObject;
    }

    /// <summary>
    /// Starts a constant-speed straight move of tObj toward pos, which Update polls. Any
    /// NavMeshAgent on the object is disabled first, so the agent does not also move the transform.
    /// </summary>
    void MoveToPoint(GameObject tObj, Vector3 pos, float sp)
    {
        targetObj = tObj;
        if(targetObj.GetComponent<NavMeshAgent>())
        {
            targetObj.GetComponent<NavMeshAgent>().enabled = false;
        }
        speed = sp;
        moving = true;
        destination = pos;
        direction = (destination - targetObj.transform.position).normalized;
        pastDistance = Vector3.Distance(targetObj.transform.position, destination);
    }

    /// <summary>
    /// Runs the stage of action nowSpecialEventNum chosen by subStep. Each stage schedules its next
    /// stage with Invoke, starts a motion whose end in Update calls DoEvent, or ends the action by
    /// resetting subStep, incrementing eventStep and showing the next line.
    /// </summary>
    void DoEvent()
    {
        switch (nowSpecialEventNum)
        {
            case 0:
                switch (subStep)
                {
                    case 0:
                        // Action 0 turns the player to 180 degrees, sets dataSet.noStick, hides
                        // the "stick" renderer and plays a custom animation. After 2 s a mini talk
                        // box appears, and 2 s after that the player sits asleep, before the next
                        // line.
                        playerObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        dataSet.noStick = true;
                        GameObject.Find("stick").renderer.enabled = false;
                        // The volume is restored to 1 here, undoing any earlier fade, before the
                        // current sound is stopped.
                        dataSet.audio.volume = 1f;
                        dataSet.StopSound();
                        player.Animate("anim_eventPart_2_1_1", 0f);
                        Invoke("DoEvent", 2f);
                        subStep++;
                        break;
                    case 1:
                        playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[50]);
                        subStep++;
                        Invoke("DoEvent", 2f);
                        break;
                    case 2:
                        player.Animate("sitSleep", 0.4f);
                        subStep = 0;
                        eventStep++;
                        Invoke("ShowEvent", 2f);
                        break;
                }
                break;

            case 1:
                switch (subStep)
                {
                    case 0:
                        // Action 1: an emotion pop, a turn to 90 degrees and an idle animation.
                        // One second later the camera pans to eventPoint_4, and the pan's end in
                        // Update runs stage 2.
                        playCenter.ShowEmotionPop(playerObj, 1);
                        playerObj.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                        player.Animate("idle_3", 0.2f);
                        subStep++;
                        Invoke("DoEvent", 1f);
                        break;
                    case 1:
                        CameraToTarget(GameObject.Find("eventPoint_4"));
                        subStep++;
                        break;
                    case 2:
                        subStep = 0;
                        eventStep++;
                        ShowEvent();
                        break;
                }
                break;

            case 2:
                // Action 2 makes katlin react, turn to 270 degrees and cross-fade to idle; the
                // next line shows after 2 s.
                playCenter.ShowEmotionPop(objList[0], 1);
                objList[0].transform.rotation = Quaternion.Euler(0f, 270f, 0f);
                objList[0].GetComponent<Animator>().CrossFade("idle", 0.3f);
                subStep = 0;
                eventStep++;
                Invoke("ShowEvent", 2f);
                break;
               
            case 3:
                // Action 3 puts katlin back to sleep facing 135.5 degrees and shows a mini talk
                // box for 3 s before the next line. Action 50 does the same without the talk box
                // and waits 2 s.
                objList[0].GetComponent<Animator>().CrossFade("sitSleep", 0.3f);
                objList[0].transform.rotation = Quaternion.Euler(0f, 135.5f, 0f);
                subStep = 0;
                eventStep++;
                playCenter.ShowMiniTalkBox(objList[0], dataSet.fieldEventTalk_txt[99]);
                Invoke("ShowEvent", 3f);
                break;
            case 4:
                switch (subStep)
                {
                    case 0:
                        // Action 4 pans back to the player. On arrival, the player looks around at
                        // 180, 270, 0 and then 180 degrees, with gaps of 2 s, 1 s and 1 s, before
                        // the next line.
                        CameraToPlayer();
                        subStep++;
                        break;
                    case 1:
                        playCenter.ShowEmotionPop(playerObj, 1);
                        playerObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        subStep++;
                        Invoke("DoEvent", 2f);
                        break;
                    case 2:
                        playerObj.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
                        subStep++;
                        Invoke("DoEvent", 1f);
                        break;
                    case 3:
                        playerObj.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                        subStep++;
                        Invoke("DoEvent", 1f);
                        break;
                    case 4:
                        playerObj.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        subStep = 0;
                        eventStep++;
                        ShowEvent();
                        break;
                }
                break;

            case 5:
                switch (subStep)
                {
                    case 0:
                        playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[293]);
                        // Spawns the warrior at eventPoint_2, turns off its SetIniAnimation and
                        // plays "walk". It then adds a NavMeshAgent at runtime with speed 0.7,
                        // acceleration 1000 so that speed is reached almost at once, and radius
                        // 0.05. AgentMove sends it to eventPoint_1, and arrival runs stage 1.
                        GameObject warriorObj = Instantiate(Resources.Load("Play/warrior/warrior_30") as GameObject,
                            GameObject.Find("eventPoint_2").transform.position, Quaternion.Euler(0f, 0f, 0f)) as GameObject;
                        objList.Add(warriorObj);
                        warriorObj.name = "warrior_30";
                        objList.Add(warriorObj);

                        warriorObj.GetComponent<SetIniAnimation>().enabled = false;
                        warriorObj.GetComponent<Animation>().Play("walk");
                        warriorObj.AddComponent("NavMeshAgent");
                        warriorObj.GetComponent<NavMeshAgent>().speed = 0.7f;
                        warriorObj.GetComponent<NavMeshAgent>().acceleration = 1000.0f;
                        warriorObj.GetComponent<NavMeshAgent>().radius = 0.05f;
                        AgentMove(objList[1], GameObject.Find("eventPoint_1").transform.position);
                        subStep++;
                        break;

                    case 1:
                        // Stage 1: the warrior faces 0 degrees and stands, the player shows an
                        // emotion pop, and the next line appears after 2 s.
                        objList[1].transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                        objList[1].GetComponent<Animation>().CrossFade("standing", 0.5f);
                        subStep = 0;
                        eventStep++;
                        playCenter.ShowEmotionPop(playerObj, 1);
                        Invoke("ShowEvent", 2);
                        break;
                }
                break;

            case 6:
                switch (subStep)
                {
                    case 0:
                        dataSet.PlaySound("rockRoaring_1");
                        // Action 6 plays a sound and slides the object "eventPoint_door" to
                        // eventPoint_5 at 0.5 units per second. The move's end in Update runs
                        // stage 1, which shows the next line a second later.
                        MoveToPoint(GameObject.Find("eventPoint_door").gameObject, GameObject.Find("eventPoint_5").transform.position, 0.5f);
                        subStep++;
                        break;

                    case 1:
                        subStep = 0;
                        eventStep++;
                        Invoke("ShowEvent", 1f);
                        break;
                }
                break;

            case 7:
                // Action 7 sets the warrior's destination directly instead of calling AgentMove,
                // so no arrival callback fires and the next line shows at once while it walks.
                // subStep is already 0 from action 6.
                objList[1].GetComponent<NavMeshAgent>().destination = GameObject.Find("eventPoint_2").transform.position;
                objList[1].GetComponent<Animation>().Play("walk");
                eventStep++;
                ShowEvent();
                break;

            case 8:
                // Action 8 removes the warrior, reseats katlin, clears nowBGMname before
                // PlayBGMSound, hands over to the event point's FieldEvent and destroys this whole
                // GameObject, not only this component.
                Destroy(objList[1]);
                objList[0].GetComponent<Animator>().CrossFade("sitSleep", 0.3f);
                objList[0].transform.rotation = Quaternion.Euler(0f, 135.5f, 0f);
                dataSet.nowBGMname = string.Empty;
                dataSet.PlayBGMSound("ed4_pr");
                playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
                Destroy(gameObject);
                break;

            case 50:
                objList[0].GetComponent<Animator>().CrossFade("sitSleep", 0.3f);
                objList[0].transform.rotation = Quaternion.Euler(0f, 135.5f, 0f);
                subStep = 0;
                eventStep++;
                Invoke("ShowEvent", 2f);
                break;
        }
    }

    /// <summary>
    /// Clears the eventing flags on PlayCenter and on the player, then reloads the FieldEvent on
    /// this object.
    /// </summary>
    void EndEvent()
    {
        playCenter.eventing = false;
        playerObj.GetComponent<Player_play>().eventing = false;
        GetComponent<FieldEvent>().Reload();
    }

    /// <summary>
    /// The goal is the player's position plus its cameraPosR offset. The end of the pan in Update
    /// calls DoEvent.
    /// </summary>
    void CameraToPlayer()
    {
        cameraTarget = playerObj;
        playerObj.GetComponent<Player_play>().cameraDontMove = true;
        cameraMoving = true;
        cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
    }

    /// <summary>
    /// Moves the camera horizontally by the offset from the previous target to the new one, keeping
    /// its height. For example, going from (0,0,0) to a target at (3,1,4) with the camera at
    /// (0,5,-6) gives a goal of (3,5,-2). With no previous target, the player is used.
    /// </summary>
    void CameraToTarget(GameObject target)
    {
        if (cameraTarget == null) cameraTarget = playerObj;
        playerObj.GetComponent<Player_play>().cameraDontMove = true;
        cameraMoving = true;
        Vector3 dest = target.transform.position - cameraTarget.transform.position;
        cameraDestination = mainCamera.transform.position + new Vector3(dest.x, 0f, dest.z);
        cameraTarget = target;
    }

    /// <summary>
    /// Restores normal animator speed after the 3.2 set in MagicMotion, plays a sound and spawns
    /// magic_1 at magicTarget, reading that field when it runs.
    /// </summary>
    void FireMagic()
    {
        playerObj.GetComponent<Animator>().speed = 1f;
        dataSet.PlaySound("fire_1");
        Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTarget.transform.position, Quaternion.Euler(270f, 0f, 0f));
    }

    /// <summary>
    /// Sets the agent's destination now, but enables arrival polling only 0.1 s later, so Update
    /// does not read remainingDistance before the agent has taken the new destination.
    /// </summary>
    void AgentMove(GameObject target, Vector3 pos)
    {
        agentMoveTarget = target;
        agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
        Invoke("AgentMovingSwitchOn", 0.1f);
    }

    void AgentMovingSwitchOn()
    {
        agentMoving = true;
    }

    /// <summary>
    /// Stores the target, speeds the player's animator to 3.2 for the cast, places a three-part
    /// textured circle 0.1 above the target, and fires 0.7 s later.
    /// </summary>
    void MagicMotion(GameObject target)
    {
        magicTarget = target;
        dataSet.PlaySound("magicCircle");
        playerObj.GetComponent<Animator>().speed = 3.2f; playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
        GameObject magicPlanObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject,
            magicTarget.transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(270f, 0f, 0f)) as GameObject;
        magicPlanObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
        magicPlanObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
        magicPlanObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
        Invoke("FireMagic", 0.7f);
    }
}
