/*
 * Plays a scripted field event from a per-language text file in which each non-blank line is
 * either dialogue "speaker:text" or a command "event:N". ShowEvent shows dialogue through
 * PlayCenter and locks input for half a second. Clicks in Update move eventStep forward, and
 * command lines run DoEvent case N. Multi-phase cases use subStep and Invoke, and the camera,
 * movement and agent helpers call DoEvent again from Update when they finish. The last case hands
 * control back to FieldEvent and disables this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class Event_afterJustice_3 : MonoBehaviour
{
    /// <summary>
    /// Non-blank lines of the event file, indexed by eventStep.
    /// </summary>
    public List<string> eventList = new List<string>();
    private string fileName;
    private List<GameObject> objList = new List<GameObject>();

    private DataSet dataSet;
    private PlayCenter playCenter;
    private GameObject playerObj;
    private TextAsset textAsset;

    private GameObject mainCamera;
    private bool cameraMoving;
    private Vector3 cameraDestination;
    private int eventStep;

    private GameObject nowTalkWindow;
    private GameObject talkWindow;
    private bool touchLock;
    private bool talkOn;
    public int nowSpecialEventNum;
    /// <summary>
    /// Phase within the current DoEvent case; each case resets it to 0 before moving to the next
    /// line.
    /// </summary>
    private int subStep;
    private bool moving;
    public Vector3 destination;
    private Vector3 direction;
    private float speed;
    public string talkingListFile;
    private GameObject targetObj;
    private GameObject agentMoveTarget;
    private bool agentMoving;
    private bool helping;
    private GameObject cameraTarget;
    private bool volumeDown;
    /// <summary>
    /// Last measured distance to the destination, used to stop a move that has started
    /// overshooting.
    /// </summary>
    private float pastDistance;
    private Player_play player;

    void Start()
    {
        dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        fileName = "event_afterJustice_3" + "_" + dataSet.language;
        playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
        playerObj = GameObject.Find("player").gameObject;
        playCenter.movingCheck = false;
        // Cancels any walk in progress by setting the destination to the player's own position.
        playerObj.GetComponent<UnityEngine.NavMeshAgent>().destination = playerObj.transform.position;
        player = playerObj.GetComponent<Player_play>();
        textAsset = (TextAsset)Resources.Load("SpecialEvent/" + fileName, typeof(TextAsset));
        string[] lines = textAsset.ToString().Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length > 0) eventList.Add(lines[i]);
        }
        SetEnvironment();
        ShowEvent();
    }
    bool skipTalkChecking;
    void CheckSkipTalk_component()
    {
        if(touchLock == false)
        {
            if (GetComponent<FieldEvent>())
            {
                // Runs only when FieldEvent's current step names this event. With a two-letter
                // language code such as "en", Substring(5, length - 8) strips "event" and "_en" to
                // leave "_afterJustice_3".
                if (GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8)))
                {
                    skipTalkChecking = true;
                    // Skips dialogue lines, at most 50, until it reaches the next "event:" line,
                    // then runs that command.
                    for (int i = 0; i < 50; i++)
                    {
                        string[] eventOut = eventList[eventStep].Split(':');
                        if (eventOut[0] != "event")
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
        }
    }
    void ShowEvent()
    {
        if(skipTalkChecking == false)
        {
            touchLock = true;
            string[] eventOut = eventList[eventStep].Split(':');
            if (eventOut[0] != "event")
            {
                // Dialogue lines lock clicks for 0.5 seconds so a single tap cannot skip several
                // lines.
                playCenter.skipOK = true;
                playCenter.ShowTalkWindow(eventOut[1], eventOut[0]);
                talkOn = true;
                Invoke("ReleaseTouchLock", 0.5f);
            }
            else
            {
                // Closes the window only if a dialogue line was shown earlier in this event.
                if (talkOn) playCenter.CloseTalkWindow();
                nowSpecialEventNum = int.Parse(eventOut[1]);
                DoEvent();
            }
        }
    }
    void Update()
    {
        // The click check stops before the last line, so that line can only be left by DoEvent.
        if (touchLock == false && Input.GetMouseButtonUp(0) && eventStep < eventList.Count - 1)
        {
            eventStep++;
            ShowEvent();
        }
        if (cameraMoving == true)
        {
            // Moves a quarter of the remaining gap per second, scaled by frame time, slowing down
            // near the end; it snaps to the target within 0.01 and continues the event.
            mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;
            if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f)
            {
                mainCamera.transform.position = cameraDestination;
                cameraMoving = false;
                DoEvent();
            }
        }

        if (moving == true)
        {
            float currentDistance = Vector3.Distance(targetObj.transform.position, destination);
            // Stops within 0.05 units, or once the distance starts growing, so a frame that
            // overshoots still ends the move.
            if (currentDistance > 0.05f && pastDistance >= currentDistance)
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
        if (agentMoving == true)
        {
            // Polling starts 0.1 seconds after the destination is set, giving the agent time to
            // compute a path, since remainingDistance can read 0 before it has one.
            if (agentMoveTarget.GetComponent<UnityEngine.NavMeshAgent>().remainingDistance == 0)
            {
                DoEvent();
                agentMoving = false;
            }
        }
        if (volumeDown)
        {
            if (dataSet.GetComponent<AudioSource>().volume > 0.1f)
            {
                // Drops the volume by 5% each frame to 0.1, then stops the sound and restores
                // volume to 1 for later tracks.
                dataSet.GetComponent<AudioSource>().volume *= 0.95f;
            }
            else
            {
                dataSet.StopSound();
                dataSet.GetComponent<AudioSource>().volume = 1f;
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
        objList.Add(GetComponent<FieldEvent>().obj);
        mainCamera = GameObject.Find("mainCamera").gameObject;
    }
    void MoveToPoint(GameObject tObj, Vector3 pos, float sp)
    {
        targetObj = tObj;
        if (targetObj.GetComponent<UnityEngine.NavMeshAgent>())
        {
            // The NavMeshAgent is turned off so it does not fight the direct transform moves in
            // Update; the direction is fixed at the start.
            targetObj.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
        }
        speed = sp;
        moving = true;
        destination = pos;
        direction = (destination - targetObj.transform.position).normalized;
        pastDistance = Vector3.Distance(targetObj.transform.position, destination);
    }
    void DoEvent()
    {
        switch (nowSpecialEventNum)
        {
            case 0:
                switch (subStep)
                {
                    case 0:
                        // Shows the image, moves to phase 1 after 0.3 seconds, then waits 4.5
                        // seconds before the next script line.
                        playCenter.ShowBlackImagePanel("wh_jsLove_3");
                        Invoke("DoEvent", 0.3f);
                        subStep++;
                        break;
                    case 1:
                        subStep = 0;
                        eventStep++;
                        Invoke("ShowEvent", 4.5f);
                        break;
                }
                break;
            case 1:
                switch (subStep)
                {
                    case 0:
                        // Closes the image panel and waits 2 seconds before the next line.
                        playCenter.CloseBlackImagePanel();
                        Invoke("DoEvent", 2f);
                        subStep++;
                        break;
                    case 1:
                        subStep = 0;
                        eventStep++;
                        ShowEvent();
                        break;
                }
                break;
            case 2:
                GetComponent<FieldEvent>().DoNextEvent();
                // Hands control back to FieldEvent and disables this component, so Update stops
                // reading clicks.
                GetComponent<Event_afterJustice_3>().enabled = false;
                break;
        }
    }
    void HelpHim()
    {
        dataSet.AddHistory("62");
        helping = true;
        dataSet.fame += 3;
        playCenter.CloseWindow();
        subStep = 0;
        eventStep = 6;
        ShowEvent();
    }
    void NoHelpHim()
    {
        dataSet.switchList[162] = true;
        helping = false;
        playCenter.CloseWindow();
        subStep = 0;
        eventStep++;
        ShowEvent();
    }
    void AgentMove(GameObject target, Vector3 pos)
    {
        agentMoveTarget = target;
        agentMoveTarget.GetComponent<UnityEngine.NavMeshAgent>().destination = pos;
        Invoke("AgentMovingSwitchOn", 0.1f);
    }
    void AgentMovingSwitchOn()
    {
        agentMoving = true;
    }
    void CameraToPlayer()
    {
        cameraTarget = playerObj;
        playerObj.GetComponent<Player_play>().cameraDontMove = true;
        cameraMoving = true;
        cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
    }
    void CameraToTarget(GameObject target)
    {
        if (cameraTarget == null)
        {
            cameraTarget = playerObj;
        }
        playerObj.GetComponent<Player_play>().cameraDontMove = true;
        cameraMoving = true;
        Vector3 diff = target.transform.position - cameraTarget.transform.position;
        // Maps the world offset onto the camera's ground plane: a difference of (2, 2, 0) moves
        // the camera by (1, 0, 1). The previous target, or the player by default, is the
        // reference, and the new target becomes the next one.
        cameraDestination = mainCamera.transform.position + new Vector3(diff.x - diff.y * 0.5f, 0, diff.z + diff.y * 0.5f);
        cameraTarget = target;
    }
}
