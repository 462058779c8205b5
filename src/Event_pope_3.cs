/*
 * Plays a scripted cutscene from a language-specific text resource. Each non-blank line is either
 * talk, with the speaker and then the text separated by a colon, or "event:N", which runs numbered
 * action N in DoEvent. Start loads the lines, then ShowEvent and DoEvent step through them using
 * the shared eventStep and subStep counters. Update advances talk when the mouse button is
 * released, and it polls camera pans, straight-line moves, NavMeshAgent arrivals and a music fade,
 * calling DoEvent again when one of them finishes. At action 5, control returns to the current
 * event point's FieldEvent and this component disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_pope_3 : MonoBehaviour {

    /// <summary>
    /// Non-blank script lines in file order; eventStep indexes into this list.
    /// </summary>
    public List<string> eventList = new List<string>();
    /// <summary>
    /// Actors collected by action 2 in a fixed order: 0 is the spawned "jude", 1 and 2 are warriors
    /// found by name, and 3 is "justice". Action 5 relies on these indices.
    /// </summary>
    private List<GameObject> objList = new List<GameObject>();
    /// <summary>
    /// Targets shared by MagicMotion and the delayed FireMagic; FireMagic empties the list after
    /// using it.
    /// </summary>
    List<GameObject> magicTargetList = new List<GameObject>();
    private string fileName;
    private DataSet dataSet;
    private PlayCenter playCenter;
    private GameObject playerObj;
    private TextAsset textAsset;
    private GameObject mainCamera;
    private bool cameraMoving;
    private Vector3 cameraDestination;
    /// <summary>
    /// Index of the current script line. Each action increments it when it ends, so ShowEvent moves
    /// past the "event" line instead of replaying it.
    /// </summary>
    private int eventStep;
    private GameObject nowTalkWindow;
    private GameObject talkWindow;
    /// <summary>
    /// While true, clicks do not advance the script. ShowEvent sets it every time, and it is
    /// cleared only half a second after a talk line appears, so a click cannot skip a running
    /// action.
    /// </summary>
    private bool touchLock;
    private bool talkOn;
    public int nowSpecialEventNum;
    /// <summary>
    /// Stage within the current multi-stage action; each stage increments it, and the last stage
    /// sets it back to 0 for the next action.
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
    private GameObject agentMoveTarget;
    private bool agentMoving;
    private GameObject cameraTarget;
    private bool volumeDown;
    private Player_play player;
    /// <summary>
    /// Distance to the goal on the previous frame; the straight-line move uses it to detect an
    /// overshoot.
    /// </summary>
    private float pastDistance;
    /// <summary>
    /// While true, ShowEvent does nothing; this lets CheckSkipTalk_component step over talk lines
    /// without showing them.
    /// </summary>
    private bool skipTalkChecking;
	
	void Start () {
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        fileName = "event_pope_3_" + dataSet.language;
        playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
        playerObj = GameObject.Find("player").gameObject;
        playCenter.movingCheck = false;
        // Setting the agent's destination to the player's own position halts any walk in progress
        // before the cutscene begins.
        playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;

        player = playerObj.GetComponent<Player_play>();
        
        textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));

        // Whitespace-only lines are dropped, so "a\n\nb" yields two steps, not three.
        string[] tempStr = textAsset.ToString().Split('\n');
        for (int i = 0; i < tempStr.Length; i++)
        {
            if (tempStr[i].Trim().Length > 0) eventList.Add(tempStr[i]);
        }
        // Must run before ShowEvent, because the camera pans read mainCamera.
        SetEnvironment();
        ShowEvent();
	}

    /// <summary>
    /// Fast-forwards to the next "event" line, but only when clicks are unlocked and the FieldEvent
    /// on this object has a current myEvent entry containing a slice of fileName. The slice drops
    /// five leading and three trailing characters: with a two-letter language, "event_pope_3_en"
    /// (length 15) gives Substring(5, 7), which is "_pope_3". At most 50 lines are examined. The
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
    /// A talk line goes to PlayCenter's talk window, with the second colon field as the text and
    /// the first as the speaker; fields after a second colon are not shown. An "event:N" line
    /// closes any open talk window, stores N and runs DoEvent.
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

                // The half-second lock keeps the click that led here, or a fast double click, from
                // also skipping this line.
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

    void Update()
    {
        if (!touchLock)
        {
            // A click never moves past the last line, so the final entry is reached but never
            // passed by clicking.
            if (Input.GetMouseButtonUp(0) && eventStep < eventList.Count - 1)
            {
                eventStep++;
                ShowEvent();
            }
        }
        if (cameraMoving)
        {
            // Each frame the camera covers 4 × deltaTime of the remaining gap, which eases it out.
            // At 60 frames per second that is about 6.7% per frame; once within 0.01 it snaps to
            // the goal, and DoEvent continues the action.
            mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4.0f;

            if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f)
            {
                mainCamera.transform.position = cameraDestination;
                cameraMoving = false;
                DoEvent();
            }
        }

        if(moving)
        {
            float distance = Vector3.Distance(targetObj.transform.position, destination);

            // The move stops when within 0.05 of the goal, or when the distance grew since the
            // last frame, meaning the last step overshot. Either way, speed is zeroed and DoEvent
            // runs the next stage.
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
            // clears, so a stage that starts another AgentMove still has its flag set again by
            // AgentMovingSwitchOn 0.1 s later.
            if (agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0)
            {
                DoEvent();
                agentMoving = false;
            }
        }

        if (volumeDown)
        {
            // Multiplies the volume by 0.95 each frame, so from 1 it takes 59 frames to fall to
            // 0.05, after which it is set to 0. The fade length depends on frame rate.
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
    /// Runs the stage of action nowSpecialEventNum chosen by subStep. A stage does one of three
    /// things: schedules its next stage with Invoke, starts a move or camera pan whose completion
    /// in Update calls DoEvent again, or ends the action by resetting subStep, incrementing
    /// eventStep and showing the next line.
    /// </summary>
    void DoEvent()
    {
        switch (nowSpecialEventNum)
        {
            // Actions 0 and 1 show and then close an image panel, each waiting a few seconds
            // before the next line.
            case 0:
                playCenter.ShowBlackImagePanel("wh_crown_1");
                Invoke("ShowEvent", 3.0f);
                subStep = 0;
                eventStep++;
                break;

            case 1:
                playCenter.CloseBlackImagePanel();
                subStep = 0;
                eventStep++;
                Invoke("ShowEvent", 2.0f);
                break;

            case 2:
                switch (subStep)
                {
                    case 0:
                        // Replaces "warrior_58" with a newly spawned model at the same position,
                        // facing 180 degrees, with an effect, a sound and a screen shake. The
                        // order of the objList additions below fixes the indices used later.
                        GameObject tObj = GameObject.Find("warrior_58").gameObject;
                        GameObject judeObj = Instantiate(Resources.Load("Play/Warrior/warrior_jude_mini") as GameObject, tObj.transform.position, Quaternion.Euler(0f, 180f, 0f)) as GameObject;
                        Instantiate(Resources.Load("Magic/darkBurst") as GameObject, judeObj.transform.position, Quaternion.Euler(0f, 0f, 0f));
                        dataSet.PlaySound("defUp");
                        judeObj.name = "jude";
                        objList.Add(judeObj);
                        judeObj.GetComponent<Animation>().Play("lose");
                        Destroy(tObj);
                        GetComponent<FieldEvent>().ShakeScreen(5f, 0.002f);
                        subStep++;

                        objList.Add(GameObject.Find("warrior_2").gameObject);
                        objList.Add(GameObject.Find("warrior_3").gameObject);
                        objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
                        objList[2].GetComponent<Animation>().CrossFade("standing", 0.2f);
                        objList[1].transform.LookAt(objList[0].transform.position);
                        objList[2].transform.LookAt(objList[0].transform.position);

                        objList.Add(GameObject.Find("justice").gameObject);
                        objList[3].GetComponent<NavMeshAgent>().enabled = true;

                        playCenter.shaking = true;
                        // subStep was already incremented above, so when justice reaches
                        // darkPoint_2, Update runs stage 1.
                        AgentMove(objList[3], GameObject.Find("darkPoint_2").transform.position);
                        break;

                    case 1:
                        objList[3].transform.rotation = Quaternion.Euler(0f, 315f, 0f);
                        dataSet.PlaySound("rockRoaring_1");
                        subStep++;
                        Invoke("DoEvent", 0.5f);
                        break;

                    case 2:
                        dataSet.PlaySound("dragon_1");
                        subStep = 0;
                        eventStep++;
                        Invoke("ShowEvent", 2.0f);
                        break;
                }
                break;

            case 3:
                switch (subStep)
                {
                    case 0:
                        // The player runs to eventPoint_7; on arrival, stage 1 pans the camera,
                        // and the end of that pan runs stage 2.
                        player.agent.speed = player.runSpeed;
                        AgentMove(playerObj, GameObject.Find("eventPoint_7").transform.position);
                        player.cameraDontMove = false;
                        player.Animate("run", 0.2f);
                        subStep++;
                        break;

                    case 1:
                        CameraToTarget(GameObject.Find("eventPoint_spring"));
                        subStep++;
                        break;

                    case 2:
                        subStep = 0;
                        eventStep++;
                        ShowEvent();
                        break;
                }
                break;

            case 4:
                switch (subStep)
                {
                    case 0:
                        player.Animate("idle", 0.2f);
                        // Stage 1 runs from Update once the pan back to the player ends.
                        CameraToPlayer();
                        subStep++;
                        break;

                    case 1:
                        subStep = 0;
                        eventStep++;
                        ShowEvent();
                        break;
                }
                break;
            case 5:
                // Switch 167 is set only when switch 114 is already on.
                if (dataSet.switchList[114])
                {
                    dataSet.switchList[167] = true;
                }
                Destroy(objList[1]);
                Destroy(objList[2]);
                Destroy(objList[3]);
                Destroy(GameObject.Find("warrior_0").gameObject);
                Destroy(GameObject.Find("warrior_1").gameObject);

                // Hands control back to the event point's FieldEvent and disables this component
                // so Update stops polling. objList[0] is left in the scene.
                playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
                GetComponent<Event_pope_3>().enabled = false;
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
    /// The goal is the player's position plus its cameraPosR offset. The pan's end in Update calls
    /// DoEvent.
    /// </summary>
    void CameraToPlayer()
    {
        cameraTarget = playerObj;
        playerObj.GetComponent<Player_play>().cameraDontMove = true;
        cameraMoving = true;
        cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
    }

    /// <summary>
    /// Shifts the camera horizontally by the offset from the previous camera target to the new one,
    /// keeping the camera's height. For example, from a target at (0,0,0) to one at (3,1,4) with
    /// the camera at (0,5,-6), the goal is (3,5,-2). With no previous target, the player is used.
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
    /// Plays "lose" on each target, restores the animator speed that MagicMotion raised, spawns
    /// magic_1 at every target and then clears the list.
    /// </summary>
    void FireMagic()
    {
        for (int i = 0; i < magicTargetList.Count; i++)
        {
            magicTargetList[i].GetComponent<Animation>().CrossFade("lose", 0.2f);
        }
        dataSet.PlaySound("fire_1");
        playerObj.GetComponent<Animator>().speed = 1f;

        for (int i = 0; i < magicTargetList.Count; i++)
        {
            Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTargetList[i].transform.position, Quaternion.Euler(270f, 0f, 0f));
        }
        magicTargetList.Clear();
    }

    void AgentMove(GameObject target, Vector3 pos)
    {
        agentMoveTarget = target;
        agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
        // The 0.1 s delay keeps Update from checking remainingDistance before the agent has taken
        // the new destination, when it could still read zero.
        Invoke("AgentMovingSwitchOn", 0.1f);
    }

    void AgentMovingSwitchOn()
    {
        agentMoving = true;
    }

    /// <summary>
    /// Speeds the player's animator to 3.2 for the casting motion, places a textured circle 0.1
    /// above each target, and calls FireMagic 0.7 s later on the same list.
    /// </summary>
    void MagicMotion()
    {
        dataSet.PlaySound("magicCircle");
        playerObj.GetComponent<Animator>().speed = 3.2f; playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
        for (int i = 0; i < magicTargetList.Count; i++)
        {
            GameObject magicPlanObj = Instantiate(Resources.Load("Magic/magicPlan") as GameObject,
                magicTargetList[i].transform.position + new Vector3(0f, 0.1f, 0f), Quaternion.Euler(270f, 0f, 0f)) as GameObject;
            magicPlanObj.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
            magicPlanObj.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
            magicPlanObj.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
        }

        Invoke("FireMagic", 0.7f);
    }
}
