/*
 * Runs one scripted field encounter. It reads the event's data row from DataSet, spawns and sets
 * up the event's actor, then steps through a '/'-separated command list in which each command
 * splits on '>' into an action name and its arguments. DoNextEvent moves the script forward by
 * raising step and calling RunEvent. A command either chains straight on, waits on an Invoke
 * timer, or waits for Update to see a click, a finished camera move, an arrived player or a closed
 * panel. Turn-based battles run on the same object: Update calls OperateBattle while battleMode is
 * set and no action is pending, and timed Invoke chains bring each attack or spell back to
 * TurnOperateBattle. The flags dontNext, solidDontNext and touchLock decide which of these signals
 * may advance the script, and an event finishes through EndEvent, AutoEnd, CancelEnd or a reload
 * that runs SetStart again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Many private methods here are reached only by name: through Invoke, SendMessage, question-panel
/// callbacks such as "EscapeFinal" and "SetAnimal", or a button's functionName "UsePat". Renaming
/// any of them quietly breaks those calls.
/// </summary>
public class FieldEvent : MonoBehaviour
{
    /// <summary>
    /// Seconds of shake left. A value of 100 or more is never counted down, so such a shake neither
    /// fades nor ends by itself.
    /// </summary>
    private float shakeTime = 0.5f;
    public float iniAngle;
    private float shakePower = 0.5f;
    public int eventNum;
    public string type;
    public GameObject obj;
    private DataSet dataSet;
    /// <summary>
    /// Script commands for the current eventNum, split from the eventList column on '/'. Entry 0
    /// may be the marker "autoStart", and the reload command may overwrite it with signString.
    /// </summary>
    public string[] myEvent;
    public bool eventStarting;
    public Player_play player;
    /// <summary>
    /// Index into myEvent of the command now running. DoNextEvent raises it before each run, and
    /// checkSkipSwitch adds its own offset before that raise.
    /// </summary>
    public int step;
    public PlayCenter playCenter;
    /// <summary>
    /// Set by every RunEvent call and cleared by ReleaseTouch or by an arrived runToTarget move.
    /// While it is set, clicks in Update do not advance the script.
    /// </summary>
    public bool touchLock;
    /// <summary>
    /// True while a runToTarget move is under way. Update clears it and advances once the player's
    /// agent is within 0.1 of its destination.
    /// </summary>
    private bool destinationEvent;
    private NavMeshAgent agent;
    private Animator animator;
    private GameObject mainCamera;
    public bool cameraMoving;
    private Vector3 cameraDestination;
    private GameObject playerObj;
    private GameObject nowMagic;
    private bool screenShake;
    private Vector3 nowCameraOriPos;
    public int nowTalkNum;
    public float needHp;
    /// <summary>
    /// One-shot veto. When a camera move finishes, Update clears this flag instead of calling
    /// DoNextEvent.
    /// </summary>
    private bool dontNext;
    public string rewardType;
    private string rewardNum;
    public bool battleMode;
    public string nowMagicType = string.Empty;
    /// <summary>
    /// Number of warrior turns that a lowered agility lasts. agilityDownCheckTime counts those
    /// turns in OperateBattle; when the count reaches this value, both reset and agility is read
    /// back from the Warrior.
    /// </summary>
    public int agilityDownTime;
    public int agilityDownCheckTime;
    public float agility;
    public Warrior warrior;
    public string warriorID = string.Empty;
    public bool playerTurn;
    public bool warriorTurn;
    /// <summary>
    /// Turn totals. When a turn is decided and playerTurnTime is at least warriorTurnTime, the
    /// player acts and warriorTurnTime grows by the warrior's agility. Otherwise the warrior acts
    /// and playerTurnTime grows by the player's agility plus both pat effects.
    /// </summary>
    private float playerTurnTime;
    private float warriorTurnTime;
    /// <summary>
    /// Asks for a new turn decision. It is set when a battle starts and by NextBattleTurnOK, and
    /// OperateBattle uses it up once.
    /// </summary>
    private bool checkTurn;
    /// <summary>
    /// While true, an action is in progress and Update does not call OperateBattle.
    /// </summary>
    public bool battleAction;
    private int nowMagicNum;
    public float nowNeedMp;
    public float nowMagicPower;
    private string nowBGMname;
    private bool escaping;
    private bool cancel;
    /// <summary>
    /// Set when spendHp fails. The next mouse-down or Escape closes the talk window and runs
    /// CancelEnd.
    /// </summary>
    private bool cancelTalkByHP;
    public bool catchAnimal;
    public bool setting;
    public float circleSize = 1f;
    /// <summary>
    /// Number of warrior turns after which the warrior flees; set by runawayAfterTurn, and 0 turns
    /// it off. runawayCheckTurn counts warrior turns, and runawayNow latches once that count
    /// reaches runawayTurn.
    /// </summary>
    private int runawayTurn;
    private int runawayCheckTurn;
    private bool runawayNow;
    /// <summary>
    /// Set by WorldEventCheck for merchant and event_noDestroy events instead of destroying them.
    /// While it is set, Update skips all event input, camera and battle handling; only volume,
    /// shake and panel waiting still run.
    /// </summary>
    public bool locking;
    /// <summary>
    /// Columns read for this eventNum. The code uses index 0 as type, 1 as prefab path, 2 as
    /// needHp, 3 as rewardType, 4 as the reward list, 5 as the command list, 6 as the actor ID and
    /// 7 as needTime.
    /// </summary>
    private List<string> eventInfo = new List<string>();
    /// <summary>
    /// Added to field time when the event finishes, and to condition after a won battle.
    /// </summary>
    private int needTime;
    private string paperTexts;
    private bool paperTextAnimation;
    private Text paperText;
    private int paperTextStep;
    /// <summary>
    /// Set by createMerchantPopPanel. Update advances the script once playCenter.panelList is
    /// empty, then clears this flag.
    /// </summary>
    public bool waitingPanelClosing;
    private GameObject turnRing;
    /// <summary>
    /// Asks for a companion turn check on the next OperateBattle pass. animalTurnByPlayer and
    /// animalTurnByWarrior record which side's turn raised it and choose the flag passed to
    /// CheckTurn.
    /// </summary>
    public bool animalTurnChecking;
    private bool animalTurnByPlayer;
    private bool animalTurnByWarrior;
    public string magicSpriteName;
    public string magicSound;
    public float magicShakeTime;
    /// <summary>
    /// Delay in seconds from the magic circle to FireMagic; PutMagicCircle replaces 0 with 0.7.
    /// magicDamageTime is the further delay from FireMagic to SendMagicDamage.
    /// </summary>
    public float magicPutTime;
    public float magicDamageTime;
    /// <summary>
    /// Starting power and time of a shake, kept so that shakePower fades in proportion to the time
    /// left.
    /// </summary>
    private float oriShakePower;
    private float orishakeTime;
    private bool lookLock;
    /// <summary>
    /// Object the camera stays locked to after a CameraToObj move finishes; null when the camera is
    /// not following anything.
    /// </summary>
    private GameObject cameraToObjTarget;
    private Vector3 cameraPosR;
    public bool magicCritical;
    public bool magicCritical2;
    public string signString = string.Empty;
    /// <summary>
    /// Becomes true 0.1 s after SetStart. Until then OnTriggerEnter ignores the player.
    /// </summary>
    private bool startOK;
    /// <summary>
    /// When set, AutoEnd and EndBattleSet leave the current music playing instead of switching back
    /// to playCenter.bgm.
    /// </summary>
    private bool musicConstant;
    /// <summary>
    /// Like dontNext but not used up. EndTalk sets it, and it stays set until the escaping branch
    /// of AutoEnd clears it, so no finished camera move advances the script in between.
    /// </summary>
    private bool solidDontNext;
    public bool bigObj;
    private bool cameraTargetMoving;
    private bool noEscape;

    public bool pandaMode;
    public string warriorLocation;
    public bool noAttack;
    private bool magicCameraOut;
    public bool cameraZoomIn;
    /// <summary>
    /// Blocks repeated EndBattleSet runs for 3 s after one completes.
    /// </summary>
    private bool endBattleSwitch;
    /// <summary>
    /// When set, Update raises the music volume by 0.2 per frame until it reaches 1.
    /// </summary>
    private bool recoverVolume;
    public bool skipTalkChecking;
    public string nowActionName;
    /// <summary>
    /// Actor yaw saved by lookPlayer; the reload command turns the actor back to it.
    /// </summary>
    private bool toIniAngle;
    private float reloadIniAngle;
    /// <summary>
    /// Makes the next Reload clear setting, so that SetStart really reads the event data again; a
    /// failed checkItem sets it.
    /// </summary>
    private bool settingOff;

    /// <summary>
    /// SetStart runs here and again on reloads. Its setting guard makes every later call return at
    /// once until something clears setting.
    /// </summary>
    private void Start()
    {
        this.SetStart();
    }

    /// <summary>
    /// Replaces one command of myEvent in place. A SetStart that gets past its setting guard
    /// rebuilds myEvent from the data row and drops the change.
    /// </summary>
    public void SetEventList(int i, string s)
    {
        this.myEvent[i] = s;
    }

    private void SetStart()
    {
        // Already set up: the call does nothing until Reload, AddEvent or the reload command
        // clears setting.
        if (this.setting)
            return;
        this.step = 0;
        this.paperTextStep = 0;
        // A zero eventNum falls back to the Setting_wayPoint's solidEventNum, when that component
        // exists and holds a non-zero value.
        if (this.eventNum == 0 && this.GetComponent<Setting_wayPoint>() &&
            this.GetComponent<Setting_wayPoint>().solidEventNum != 0)
            this.eventNum = this.GetComponent<Setting_wayPoint>().solidEventNum;
        this.player = GameObject.Find("player").GetComponent<Player_play>();
        this.playerObj = GameObject.Find("player").gameObject;
        this.cameraPosR = this.player.cameraPosR;
        this.playCenter = GameObject.Find("PlayCenter").GetComponent<PlayCenter>();
        this.dataSet = GameObject.Find("DataSet").GetComponent<DataSet>();
        // The query filters on the num column equal to eventNum, e.g. "num,12,type,obj,..." for
        // event 12. The code reads the returned list by position as the columns named after that
        // filter.
        this.eventInfo = this.dataSet.readXML_enabled(this.dataSet.fieldEventListXML,
            "num," + this.eventNum + ",type,obj,needHp,rewardType,rewardNum,eventList,objID,needTime");
        this.warriorID = this.eventInfo[6];
        this.warriorLocation = this.eventInfo[1];
        this.needTime = int.Parse(this.eventInfo[7]);
        this.type = this.eventInfo[0];
        // SetWarrior runs before the spawn check below. For an event with an actor ID it spawns
        // the prefab itself, so the check below only spawns prefabs for events whose ID is "-".
        this.SetWarrior();
        if (this.obj == null && this.warriorLocation != "-")
            this.obj =
                Object.Instantiate(Resources.Load(this.warriorLocation) as GameObject, this.transform.position,
                    Quaternion.Euler(0.0f, this.iniAngle, 0.0f)) as GameObject;
        // For example, the column "autoStart/talk>a>5/end" gives three commands, the first being
        // the autoStart marker.
        this.myEvent = this.eventInfo[5].Split('/');
        this.agent = GameObject.Find("player").GetComponent<NavMeshAgent>();
        this.animator = GameObject.Find("player").GetComponent<Animator>();
        this.mainCamera = GameObject.Find("mainCamera").gameObject;
        this.setting = true;
        // With the autoStart marker in entry 0, the script starts at entry 1 at once, without
        // waiting for the player to touch the trigger.
        if (this.myEvent[0] == "autoStart")
        {
            ++this.step;
            this.RunEvent(this.step);
        }

        // Trigger entry stays ignored until StartOK runs 0.1 s later.
        this.Invoke("StartOK", 0.1f);
    }

    /// <summary>
    /// Sets up the actor for type warrior, monster or merchant, then reads the HP cost and reward
    /// from eventInfo and seeds both turn totals. SetStart must already have filled eventInfo,
    /// dataSet and player.
    /// </summary>
    public void SetWarrior()
    {
        if (this.warriorID != "-")
        {
            if (this.obj == null)
                this.obj =
                    Object.Instantiate(Resources.Load(this.warriorLocation) as GameObject, this.transform.position,
                        Quaternion.Euler(0.0f, this.iniAngle, 0.0f)) as GameObject;
            // The spawned object is renamed to its actor ID, so GameObject.Find with that ID
            // reaches it.
            this.obj.name = this.warriorID;
            // A warrior gets a navigation agent, a collider on layer 8 and a Warrior component.
            // The Warrior is given back-references to this event point and loads its stats by ID.
            if (this.type == "warrior")
            {
                this.GetComponent<SphereCollider>().radius = 0.3f;
                if (this.obj.GetComponent<NavMeshAgent>() == null)
                    this.obj.AddComponent("NavMeshAgent");
                this.obj.GetComponent<NavMeshAgent>().radius = 0.1f;
                this.obj.GetComponent<NavMeshAgent>().speed = 1.5f;
                this.obj.GetComponent<NavMeshAgent>().acceleration = 15f;
                this.obj.GetComponent<NavMeshAgent>().angularSpeed = 1200f;
                this.obj.GetComponent<NavMeshAgent>().height = 0.3f;
                this.obj.gameObject.layer = 8;
                this.obj.AddComponent("SphereCollider");
                this.obj.GetComponent<SphereCollider>().radius = 0.2f;
                this.obj.AddComponent("Warrior");
                this.warrior = this.obj.GetComponent<Warrior>();
                this.warrior.motehrObj = this.gameObject;
                this.warrior.SetStat(this.warriorID);
                this.warrior.motherPoint = this.GetComponent<FieldEvent>();
                this.agility = this.warrior.agility;
                // warrior_2 ignores its own stat and takes three times the player's base agility,
                // e.g. 12 gives 36. With the turn totals in OperateBattle, that gives it about
                // three turns for each player turn.
                if (this.warriorID == "warrior_2")
                {
                    this.agility = this.dataSet.agility * 3f;
                    this.warrior.agility = this.agility;
                }
            }
            else if (this.type == "monster")
            {
                this.GetComponent<SphereCollider>().radius = 0.3f;
            }
            else if (this.type == "merchant")
            {
                this.GetComponent<SphereCollider>().radius = 0.2f;
            }
        }

        this.needHp = float.Parse(this.eventInfo[2]);
        this.rewardType = this.eventInfo[3];
        // The reward column is comma-separated. With a leading "g" the second field is the reward,
        // e.g. "g,300" gives "300". Otherwise one field is picked at random, e.g. "a,b,c" gives
        // each with a chance of one third, because the int upper bound of Random.Range is
        // exclusive.
        string[] rewards = this.eventInfo[4].Split(',');
        if (rewards[0] == "g")
        {
            this.rewardNum = rewards[1];
        }
        else if (rewards.Length > 0)
        {
            int index = Random.Range(0, rewards.Length);
            this.rewardNum = rewards[index];
        }
        else
        {
            this.rewardNum = rewards[0];
        }

        // Player agility is reset from DataSet, and each turn total starts at its own side's
        // agility. For example, 10 and 15 give the warrior the first turn, because 10 is less than
        // 15.
        this.player.agility = this.dataSet.agility;
        this.playerTurnTime = player.agility;
        this.warriorTurnTime = agility;
    }

    private void StartOK()
    {
        this.startOK = true;
    }

    /// <summary>
    /// Per-frame driver for everything the script waits on: volume fade-in, click advance, arrival
    /// of a run, camera zoom and pan, battle turns, HP-cancel clicks, screen shake and panel
    /// closing.
    /// </summary>
    private void Update()
    {
        // From 0.3, for instance, the volume goes to 0.5, 0.7, 0.9 and 1.1 over four frames and is
        // set to 1 on the fifth.
        if (this.recoverVolume)
        {
            if (this.dataSet.audio.volume < 1f)
            {
                this.dataSet.audio.volume += 0.2f;
            }
            else
            {
                this.dataSet.audio.volume = 1f;
                this.recoverVolume = false;
            }
        }

        // Only an event that is running and not locked reacts to input, camera arrival or battle.
        if (this.eventStarting && !this.locking)
        {
            // Clicks advance only when no command holds touchLock and no battle is running. A
            // mouse release or Escape counts as a click.
            if (!this.touchLock && !this.battleMode)
            {
                if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
                {
                    if (!this.skipTalkChecking)
                    {
                        this.DoNextEvent();
                    }
                    else
                    {
                        // Skip mode jumps over consecutive talk commands, at most 50 per click,
                        // and runs the first command of another kind. If the list runs out first,
                        // nothing runs and skipTalkChecking stays set.
                        for (int index = 0; index < 50 && this.step < this.myEvent.Length; ++index)
                        {
                            if (this.myEvent[this.step].Split('>')[0] == "talk")
                            {
                                ++this.step;
                            }
                            else
                            {
                                if (this.step < this.myEvent.Length)
                                {
                                    this.RunEvent(this.step);
                                    this.skipTalkChecking = false;
                                }

                                break;
                            }
                        }
                    }
                }
            }

            // Arrival of a runToTarget move: the player stops and idles, and the script continues.
            if (this.destinationEvent && this.agent.remainingDistance < 0.1f)
            {
                this.agent.speed = 0f;
                this.player.Animate("idle", 0.1f);
                this.touchLock = false;
                this.destinationEvent = false;
                this.DoNextEvent();
            }

            // Zooms back to size 1 in steps of 0.05 per frame, e.g. from 2.2 in about 24 frames.
            if (this.cameraZoomIn)
            {
                if (this.mainCamera.GetComponent<Camera>().orthographicSize > 1f)
                    this.mainCamera.GetComponent<Camera>().orthographicSize -= 0.05f;
                else
                    this.cameraZoomIn = false;
            }

            // Each frame the camera covers a fraction deltaTime × 4 of the remaining gap, about
            // 6.7% at 60 fps. It eases in and only stops through the 0.01 snap below.
            if (this.cameraMoving)
            {
                this.mainCamera.transform.position +=
                    (this.cameraDestination - this.mainCamera.transform.position) * Time.deltaTime * 4f;
                // Zoom follows the move. A big actor widens the view to 2.2 while the camera
                // frames a target or a battle runs, a spell with the wide-camera flag widens it to
                // 1.5, and every other move returns it to 1.
                if (this.bigObj)
                {
                    if (this.cameraTargetMoving || this.battleMode)
                    {
                        if (this.mainCamera.GetComponent<Camera>().orthographicSize < 2.2f)
                            this.mainCamera.GetComponent<Camera>().orthographicSize += 0.05f;
                    }
                    else if (this.mainCamera.GetComponent<Camera>().orthographicSize > 1f)
                        this.mainCamera.GetComponent<Camera>().orthographicSize -= 0.05f;
                }
                else if (this.magicCameraOut)
                {
                    if (this.mainCamera.GetComponent<Camera>().orthographicSize < 1.5f)
                        this.mainCamera.GetComponent<Camera>().orthographicSize += 0.05f;
                }
                else if (this.mainCamera.GetComponent<Camera>().orthographicSize > 1f)
                    this.mainCamera.GetComponent<Camera>().orthographicSize -= 0.05f;

                // On arrival the script continues unless solidDontNext is set or a one-shot
                // dontNext is pending; a pending dontNext is used up here.
                if (Vector3.Distance(this.mainCamera.transform.position, this.cameraDestination) < 0.01f)
                {
                    this.mainCamera.transform.position = this.cameraDestination;
                    this.cameraMoving = false;
                    if (!this.solidDontNext)
                    {
                        if (!this.dontNext)
                            this.DoNextEvent();
                        else
                            this.dontNext = false;
                    }
                }
            }
            else if (cameraToObjTarget != null && !screenShake)
            {
                // When no move is running, the camera stays locked on the CameraToObj target at
                // the player's camera offset, except during a shake, which owns the camera
                // position.
                this.mainCamera.transform.position = this.cameraToObjTarget.transform.position + this.cameraPosR;
            }

            // OperateBattle runs every frame until it starts an action. battleAction then holds it
            // off until the turn ends.
            if (this.battleMode && !this.battleAction)
                this.OperateBattle();
        }

        // Reacts to mouse-down and lies outside the touchLock check, so the closing click after a
        // failed spendHp is seen even while touchLock is set.
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (this.cancelTalkByHP)
            {
                this.playCenter.CloseTalkWindow();
                this.CancelEnd();
                this.cancelTalkByHP = false;
            }
        }

        // Random.Range(-3, 3) on ints yields -3 to 2, so each axis jumps by up to three times
        // shakePower. Power fades in a straight line: a 0.5 s shake at 0.06 is down to 0.03 after
        // 0.25 s. At the end the camera snaps back to the position saved when the shake began.
        if (this.screenShake)
        {
            if (this.shakeTime > 0f)
            {
                this.mainCamera.transform.position = this.nowCameraOriPos + new Vector3(Random.Range(-3, 3)*this.shakePower,
                    Random.Range(-3, 3)*this.shakePower, Random.Range(-3, 3)*this.shakePower);
                if (this.shakeTime < 100f)
                {
                    this.shakeTime -= Time.deltaTime;
                    this.shakePower = this.oriShakePower*this.shakeTime/this.orishakeTime;
                }
            }
            else
            {
                this.mainCamera.transform.position = this.nowCameraOriPos;
                this.screenShake = false;
            }
        }

        // Waiting on a merchant panel: once every panel is closed, the script advances once and
        // the flag is cleared.
        if (!this.waitingPanelClosing || this.playCenter.panelList.Count != 0)
            return;
        this.DoNextEvent();
        this.waitingPanelClosing = false;
    }

    /// <summary>
    /// Turns on skip mode for the next click, unless a command holds touchLock or the current
    /// command is an addComponent step.
    /// </summary>
    private void CheckSkipTalk()
    {
        if (this.touchLock)
            return;
        if (this.myEvent[this.step].Split('>')[0].Contains("addComponent"))
            return;
        this.skipTalkChecking = true;
    }

    /// <summary>
    /// Typewriter effect: appends one character every 0.1 s by invoking itself again, until the
    /// text ends or paperTextAnimation is cleared. A 30-character text takes about 3 s.
    /// </summary>
    private void ShowPaperText()
    {
        if (!paperTextAnimation)
            return;
        paperText.text = paperText.text + this.paperTexts[this.paperTextStep];
        ++this.paperTextStep;
        if (this.paperTextStep < this.paperTexts.Length)
        {
            this.Invoke("ShowPaperText", 0.1f);
        }
        else
        {
            paperTextAnimation = false;
            this.paperTextStep = 0;
        }
    }

    /// <summary>
    /// Saves the camera position to return to, plus the starting time and power used for the fade.
    /// A call during a running shake saves the current, already shaken position as its resting
    /// point.
    /// </summary>
    public void ShakeScreen(float time, float power)
    {
        this.orishakeTime = time;
        this.oriShakePower = power;
        this.player.cameraDontMove = true;
        this.nowCameraOriPos = this.mainCamera.transform.position;
        this.screenShake = true;
        this.shakeTime = time;
        this.shakePower = power;
    }

    /// <summary>
    /// Second step of a spell: pays nowNeedMp, spawns the spell effect at the actor and schedules
    /// SendMagicDamage after magicDamageTime. PutMagicCircle must already have loaded nowMagic.
    /// </summary>
    private void FireMagic()
    {
        this.dataSet.nowMp -= this.nowNeedMp;
        this.player.SetMPHPBar();
        this.dataSet.PlaySound(this.magicSound);
        Object.Instantiate(this.nowMagic, this.obj.transform.position, Quaternion.Euler(270f, 0.0f, 0.0f));
        this.Invoke("SendMagicDamage", this.magicDamageTime);
        this.magicCameraOut = false;
        // In panda mode every cast also adds 1 to spellPoint and shows the gain in green.
        if (this.pandaMode)
        {
            ++this.dataSet.spellPoint;
            this.player.GreenText(this.dataSet.GetUIText(36) + "+1");
        }
    }

    private void SendMagicDamage()
    {
        this.ShakeScreen(this.magicShakeTime, 0.06f);
        // Outside a battle the target is a Monster. A true result from GetDamage continues the
        // script. Otherwise a closing line is chosen by lossChance: above 70 gives talk 7, above
        // 50 gives talk 6, anything else talk 4 (so 60 gives 6), and EndTalk follows after 1 s.
        if (!this.battleMode)
        {
            this.recoverVolume = true;
            if (this.obj.GetComponent<Monster>().GetDamage(this.dataSet.spellPoint + this.dataSet.readConStat(this.dataSet.spellPoint + this.player.animalUpSpellPoint)))
            {
                this.DoNextEvent();
            }
            else
            {
                float lossChance = this.obj.GetComponent<Monster>().lossChance;
                if (lossChance > 70f)
                    this.nowTalkNum = 7;
                else if (lossChance > 50f)
                    this.nowTalkNum = 6;
                else
                    this.nowTalkNum = 4;
                this.Invoke("EndTalk", 1f);
            }
        }
        else
        {
            // In a battle, a spell with magicCritical has a 50% chance (0 to 49 out of 0 to 99) to
            // deal floor(power × 2), or floor(power × 3) with magicCritical2. For example, 12.5
            // becomes 25 or 37.
            float power = this.nowMagicPower;
            bool critical = false;
            if (this.magicCritical)
            {
                if (Random.Range(0, 100) < 50)
                {
                    if (!this.magicCritical2)
                        power = Mathf.Floor(power*2f);
                    else
                        power = Mathf.Floor(power*3f);
                    critical = true;
                }
            }

            if (critical)
                this.warrior.criMessage = true;
            this.warrior.GetAttackType(this.nowMagicType);
            this.warrior.damageType = "magic";
            this.warrior.GetDamage(power);
            // The turn closes through TurnOperateBattle 3 s later.
            this.Invoke("TurnOperateBattle", 3f);
        }
    }

    /// <summary>
    /// Entry point for a physical hit landing on the warrior. Like a spell, it hands the turn back
    /// through TurnOperateBattle after 3 s.
    /// </summary>
    public void SendAttackDamage(float p)
    {
        this.dataSet.PlaySound("punch_1");
        this.ShakeScreen(0.5f, 0.04f);
        this.warrior.GetDamage(p);
        this.Invoke("TurnOperateBattle", 3f);
    }

    /// <summary>
    /// Removes the battle UI at once and does the rest in EndBattleSet a second later. Clearing
    /// battleMode here stops Update from calling OperateBattle.
    /// </summary>
    public void EndBattle()
    {
        this.playCenter.CloseBattleWindow();
        this.playCenter.CloseAttackWindow();
        if (GameObject.Find("enemyHpBar"))
            Object.Destroy(GameObject.Find("enemyHpBar").gameObject);
        this.DestroyTurnRing();
        this.battleMode = false;
        recoverVolume = true;
        this.Invoke("EndBattleSet", 1f);
    }

    private void EndBattleSet()
    {
        // Ignored while an earlier run is still inside its 3 s lock.
        if (this.endBattleSwitch)
            return;
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        this.battleAction = false;
        this.playCenter.cInfoButton.interactable = true;
        // The event's needTime is added to condition, which lowers conditionEffect in the next
        // battle's (20 − condition) × 0.01 formula.
        this.dataSet.condition += needTime;
        this.player.DestroyEffect();
        this.playCenter.battleMode = false;
        if (!this.musicConstant)
            this.PlayBGM(this.playCenter.bgm);
        this.cameraZoomIn = true;
        // dontNext keeps the camera's return to the player from advancing the script, because the
        // DoNextEvent call below advances it directly.
        this.dontNext = true;
        this.endBattleSwitch = true;
        this.Invoke("EndBattleSwitchOff", 3f);
        this.CameraToPlayer();
        this.dataSet.audio.volume = 1f;
        this.DoNextEvent();
    }

    private void EndBattleSwitchOff()
    {
        this.endBattleSwitch = false;
    }

    /// <summary>
    /// Reopens turn choice, so OperateBattle decides the next turn on its next frame. Does nothing
    /// while the attack window is open, so the current choice stays pending.
    /// </summary>
    public void NextBattleTurnOK()
    {
        if (this.playCenter.attackWindow != null)
            return;
        this.battleAction = false;
        this.checkTurn = true;
    }

    /// <summary>
    /// Common end of every attack and spell. The camera returns to the player without advancing the
    /// script. Then the battle ends if the warrior's HP is 0 or below; otherwise the next turn is
    /// requested.
    /// </summary>
    public void TurnOperateBattle()
    {
        this.dataSet.audio.volume = 1f;
        this.CameraToPlayer();
        this.dontNext = true;
        this.CameraToPlayer();
        if (this.warrior.hp <= 0f)
            this.EndBattle();
        else
            this.NextBattleTurnOK();
    }

    /// <summary>
    /// The window is looked up by name right after it is shown, so ShowListWindow must create it
    /// under the name "magicListWindow".
    /// </summary>
    private void UseMagic()
    {
        this.playCenter.ShowListWindow("magicListWindow");
        GameObject.Find("magicListWindow").GetComponent<MagicListWindow>().mother = this.gameObject;
    }

    /// <summary>
    /// With noAttack set by the noAttack command, the player gets info message 87 instead.
    /// Otherwise the attack motion starts on obj and the info button stays disabled until the next
    /// player turn or the end of the battle enables it again.
    /// </summary>
    private void DoAttack()
    {
        if (!this.noAttack)
        {
            this.CameraToPlayer();
            this.playCenter.CloseAttackWindow();
            this.player.attackMotion(this.obj);
            this.playCenter.cInfoButton.interactable = false;
        }
        else
        {
            this.playCenter.ShowInfoPopWindow(87);
        }
    }

    private void UseItem()
    {
        this.playCenter.OpenBagInBattle();
    }

    /// <summary>
    /// First step of a battle spell chain: Magic, then PutMagicCircle after 1 s, FireMagic after
    /// magicPutTime, SendMagicDamage after magicDamageTime, and TurnOperateBattle after 3 s.
    /// nowNeedMp must be set before the call. With too little MP only info message 3 appears and
    /// the turn stays open. animalTurnChecking is raised so the companion check runs when the turn
    /// returns.
    /// </summary>
    private void Magic(int i)
    {
        this.animator.CrossFade("magic_1", 0.2f);
        if (this.dataSet.nowMp >= this.nowNeedMp)
        {
            this.dontNext = true;
            this.nowMagicNum = i;
            this.playCenter.CloseAttackWindow();
            this.playCenter.ShowMiniTalkBox(this.playerObj, this.dataSet.fieldEventTalk_txt[2]);
            this.animalTurnChecking = true;
            this.Invoke("PutMagicCircle", 1f);
        }
        else
        {
            this.playCenter.ShowInfoPopWindow(3);
        }
    }

    /// <summary>
    /// Used when the player has no companion but spiritMode is on. Fires a spirit ball from the
    /// lightSpirit child toward obj and stores damage, sound and endTurnOn on the target's Warrior.
    /// For example, spellPoint 7 and attackPoint 4 give floor(10.5 + 6) = 16.
    /// </summary>
    private void SpiritAttack()
    {
        GameObject gameObject =
            Object.Instantiate(Resources.Load("Magic/spiritBall_1") as GameObject,
                playerObj.transform.Find("lightSpirit").transform.position, Quaternion.Euler(0.0f, 0.0f, 0.0f)) as
                GameObject;
        gameObject.name = "shootingSpirit";
        gameObject.transform.LookAt(this.obj.transform.position);
        this.dataSet.PlaySound("fire_2");
        this.obj.GetComponent<Warrior>().registeredDamage = Mathf.Floor(
            this.dataSet.spellPoint*1.5f + this.dataSet.attackPoint*1.5f);
        this.obj.GetComponent<Warrior>().registeredSound = "explosion_3";
        this.obj.GetComponent<Warrior>().endTurnOn = true;
    }

    /// <summary>
    /// Public hook that closes a spirit turn the same way as any other action.
    /// </summary>
    public void EndSpiritTurn()
    {
        this.TurnOperateBattle();
    }

    /// <summary>
    /// Battle state machine, called each frame while no action runs. A pending companion check goes
    /// first, then a turn decision from the two totals, then the chosen side's turn starts and sets
    /// battleAction.
    /// </summary>
    private void OperateBattle()
    {
        // Battle turns steer the camera themselves, so any CameraToObj follow lock is dropped.
        this.cameraToObjTarget = null;
        if (this.turnRing == null)
            this.turnRing =
                Object.Instantiate(Resources.Load("Play/turnRing") as GameObject, this.transform.position,
                    Quaternion.Euler(-90f, 0.0f, 0.0f)) as GameObject;
        if (!this.battleAction)
            this.playCenter.reflect2On = false;
        // Nothing happens while the player's HP is 0 or below.
        if (this.dataSet.nowHp > 0f)
        {
            this.player.Animate("idle_battle", 0.2f);
            // A companion's CheckTurn, passed true after the player's turn and false after the
            // warrior's, may claim an action. With no companion but spiritMode on, a spirit attack
            // always claims one.
            if (this.animalTurnChecking)
            {
                if (this.animalTurnByPlayer)
                {
                    if (this.player.animal != null)
                    {
                        if (this.player.animal.GetComponent<Warrior>()
                            .CheckTurn(true, this.obj, this.gameObject))
                            this.battleAction = true;
                    }
                    else if (this.player.spiritMode)
                    {
                        this.SpiritAttack();
                        this.battleAction = true;
                    }
                    else
                    {
                        this.battleAction = false;
                    }
                }

                if (this.animalTurnByWarrior)
                {
                    if (this.player.animal != null)
                    {
                        if (this.player.animal.GetComponent<Warrior>()
                            .CheckTurn(false, this.obj, this.gameObject))
                            this.battleAction = true;
                    }
                    else if (this.player.spiritMode)
                    {
                        this.SpiritAttack();
                        this.battleAction = true;
                    }
                    else
                    {
                        this.battleAction = false;
                    }
                }

                // animalTurnByPlayer is not cleared here. The player-turn branch and
                // DoWarriorAttack each set both side flags whenever they queue a check.
                this.animalTurnChecking = false;
                this.animalTurnByWarrior = false;
            }

            if (!this.battleAction)
            {
                // Worked example with player agility 10 and warrior agility 30, no pat effects.
                // Totals 10/30 give a warrior turn, 20/30 another, 30/30 the player (the warrior
                // total goes to 60), then 40, 50 and 60 give three warrior turns before the
                // player's next. The warrior acts three times for each player turn.
                if (this.checkTurn)
                {
                    if (this.playerTurnTime >= this.warriorTurnTime)
                    {
                        this.warriorTurnTime += this.agility;
                        this.playerTurn = true;
                    }
                    else
                    {
                        this.playerTurnTime += this.player.agility + this.player.patAgilityEffect + this.player.patAgilityEffect2;
                        this.warriorTurn = true;
                    }

                    this.checkTurn = false;
                }

                // The player's turn puts the ring under the player and queues a companion check if
                // there is a companion or spirit. It opens the attack window and keeps
                // battleAction set until the chosen action's chain ends. Switch 56 or 58 also runs
                // WorldEventCheck at the start of every player turn.
                if (this.playerTurn)
                {
                    if (this.warrior.hp > 0f)
                    {
                        this.turnRing.transform.position = this.playerObj.transform.position + new Vector3(0.0f, 0.1f, 0.0f);
                        this.turnRing.transform.SetParent(this.playerObj.transform);
                        if (this.player.animal ||
                            this.player.spiritMode)
                        {
                            this.animalTurnByPlayer = true;
                            this.animalTurnByWarrior = false;
                            this.animalTurnChecking = true;
                        }

                        this.dontNext = true;
                        this.CameraToPlayer();
                        this.playCenter.ShowAttckWindow();
                        this.playCenter.cInfoButton.interactable = true;
                        this.playerTurn = false;
                        this.battleAction = true;
                        if (this.dataSet.switchList[56] || this.dataSet.switchList[58])
                            this.WorldEventCheck();
                    }
                }
                else if (this.warriorTurn)
                {
                    this.playCenter.cInfoButton.interactable = false;
                    this.turnRing.transform.position = this.obj.transform.position +
                                                       new Vector3(0.0f, 0.1f, 0.0f);
                    this.turnRing.transform.SetParent(this.obj.transform);
                    this.dataSet.PlaySound("pop_0");
                    // With agilityDownTime 2, for instance, the warrior's second turn while the
                    // drop is active restores the Warrior's own agility.
                    if (this.agilityDownTime > 0)
                    {
                        ++this.agilityDownCheckTime;
                        if (this.agilityDownCheckTime >= this.agilityDownTime)
                        {
                            this.agilityDownCheckTime = 0;
                            this.agilityDownTime = 0;
                            this.agility = this.obj.GetComponent<Warrior>().agility;
                        }
                    }

                    // With runawayTurn 3 the warrior flees on its third turn instead of attacking.
                    // The battle ends without EndBattle, the camera returns to the player, the
                    // flee line runs after 2 s and AutoEnd runs after 7 s.
                    if (this.runawayTurn > 0)
                    {
                        ++this.runawayCheckTurn;
                        if (this.runawayTurn <= this.runawayCheckTurn)
                            this.runawayNow = true;
                    }

                    if (!this.runawayNow)
                    {
                        this.warriorTurn = false;
                        this.battleAction = true;
                        // The camera goes to the warrior, and its attack starts 1 s later.
                        this.CameraToObj(this.obj);
                        this.Invoke("DoWarriorAttack", 1f);
                    }
                    else
                    {
                        this.battleMode = false;
                        this.dontNext = true;
                        this.obj.SendMessage("RunAway");
                        this.player.cameraDontMove = true;
                        this.cameraMoving = true;
                        this.cameraDestination = this.playerObj.transform.position + player.cameraPosR;
                        this.Invoke("RunAwayTalk_warrior", 2f);
                        this.Invoke("AutoEnd", 7f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the warrior's attack, a companion gets a check flagged as following the warrior's
    /// turn. Spirit mode is not considered here.
    /// </summary>
    private void DoWarriorAttack()
    {
        this.warrior.Attack();
        if (!this.player.animal)
            return;

        this.animalTurnByPlayer = false;
        this.animalTurnByWarrior = true;
        this.animalTurnChecking = true;
    }

    /// <summary>
    /// Turning on switch 58 makes every later player turn in a battle run WorldEventCheck.
    /// </summary>
    private void RunAwayTalk_warrior()
    {
        this.playCenter.ShowEmotionPop(this.playerObj, 1);
        this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[112], "heroin_sigh");
        this.dataSet.AddHistory("64");
        this.dataSet.switchList[58] = true;
        this.playCenter.EndBattle();
    }

    /// <summary>
    /// noEscape, set by the noEscape command, blocks fleeing with message 76. Outside a battle the
    /// escape happens at once; in a battle a question panel asks first and names EscapeFinal as the
    /// method to call.
    /// </summary>
    public void EscapeBattle()
    {
        if (!this.noEscape)
        {
            if (!this.battleMode)
                this.EscapeFinal();
            else
                this.playCenter.CreateQuestionPanel(this.gameObject, "EscapeFinal", 72, -2);
        }
        else
        {
            this.playCenter.ShowInfoPopWindow(76);
        }
    }

    private void EscapeFinal()
    {
        // Turn totals go back to each side's base agility, so a later battle with this event
        // starts fresh.
        this.playerTurnTime = player.agility + player.patAgilityEffect + player.patAgilityEffect2;
        this.warriorTurnTime = agility;
        if (this.turnRing)
            Object.Destroy(this.turnRing);
        if (this.playCenter.attackWindow)
            this.playCenter.battleWindow.GetComponent<Animator>().Play("statWindow_close");
        this.player.Animate("run", 0.5f);
        // The player runs one unit straight away from obj. With the actor at (0,0,0) and the
        // player at (3,0,4), the target is the player's position plus (0.6,0,0.8).
        this.player.agent.destination = this.player.transform.position +
                                        (Vector3.Normalize(this.playerObj.transform.position -
                                                           this.obj.transform.position)*1f);
        this.agent.speed = this.player.runSpeed;
        if (dataSet.nowBGMname == "bg_battle_1")
            dataSet.StopSound();
        this.playCenter.CloseAttackWindow();
        // Talk 15 is the escape line, unless talk 16 was already chosen.
        if (this.nowTalkNum != 16)
            this.nowTalkNum = 15;
        if (GameObject.Find("enemyHpBar"))
            Object.Destroy(GameObject.Find("enemyHpBar").gameObject);
        this.playCenter.EndBattle();
        this.battleMode = false;
        // escaping makes the AutoEnd scheduled by EndTalk reset the event through Reload instead
        // of removing it.
        this.escaping = true;
        this.EndTalk();
    }

    private void DestroyTurnRing()
    {
        if (this.turnRing)
            Object.Destroy(this.turnRing);
    }

    /// <summary>
    /// Runs 0.7 s after a battle start sends the companion to the player's right side.
    /// </summary>
    private void SetAnimalIdle()
    {
        this.player.animal.GetComponent<Animation>().CrossFade("idle", 0.2f);
    }

    private void PutMagicCircle()
    {
        // The player turns to face obj on the horizontal plane only; pitch and roll are set to
        // zero.
        if (this.obj)
        {
            this.playerObj.transform.LookAt(this.obj.transform.position);
            this.playerObj.transform.rotation = Quaternion.Euler(0.0f,
                this.playerObj.transform.rotation.eulerAngles.y, 0.0f);
        }

        // The magicSlot entry must hold at least three comma fields, and the part of each field
        // before '_' is its code. If the first field's code contains c6 or c7, the camera widens
        // to 1.5, unless the actor is big.
        string element = this.dataSet.magicSlot[this.nowMagicNum].Split(',')[0].Split('_')[0];
        if (element.Contains("c6") || element.Contains("c7"))
        {
            if (!this.bigObj)
                this.magicCameraOut = true;
        }

        this.CameraToTarget();
        // Music drops to 0.3 for the spell. recoverVolume, or the volume resets in EndTalk,
        // TurnOperateBattle and EndBattleSet, bring it back.
        this.dataSet.audio.volume = 0.3f;
        this.dataSet.PlaySound("magicCircle");
        GameObject circle = Object.Instantiate(Resources.Load("Magic/magicPlan") as GameObject,
            this.obj.transform.position + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.Euler(270f, 0.0f, 0.0f)) as GameObject;
        // Layer i uses "Magic/magicCircle_<code>" when field i has a code, otherwise
        // "Magic/magicPlan_basic_<i>".
        for (int index = 0; index < 3; ++index)
        {
            if (this.dataSet.magicSlot[this.nowMagicNum].Split(',')[index].Split('_')[0] != string.Empty)
                circle.transform.Find("magicPlan_" + index).renderer.material.mainTexture =
                    Resources.Load("Magic/magicCircle_" +
                                   this.dataSet.magicSlot[this.nowMagicNum].Split(',')[index].Split('_')[0]) as
                        Texture;
            else
                circle.transform.Find("magicPlan_" + index).renderer.material.mainTexture =
                    Resources.Load("Magic/magicPlan_basic_" + index) as Texture;
        }

        // An unknown magicSpriteName falls back to magic_1, and magicPutTime 0 falls back to 0.7
        // s.
        if (Resources.Load("Magic/" + this.magicSpriteName) == null)
            this.magicSpriteName = "magic_1";
        circle.transform.localScale *= this.circleSize;
        this.nowMagic = Resources.Load("Magic/" + this.magicSpriteName) as GameObject;

        if (this.magicPutTime == 0.0f)
            this.magicPutTime = 0.7f;

        this.Invoke("FireMagic", this.magicPutTime);
    }

    private void PlayBGM(string s)
    {
        this.dataSet.PlayBGMSound(s);
    }

    /// <summary>
    /// Runs command eNum of myEvent. Every call sets touchLock and marks this object as
    /// playCenter's current event point. Commands either call DoNextEvent themselves, schedule it
    /// with Invoke, or leave advancing to Update (click, camera arrival, run arrival, panel
    /// closing) or to a callback. Nothing runs while playCenter reports a battle, and an unknown
    /// action does nothing, so the script waits.
    /// </summary>
    public void RunEvent(int eNum)
    {
        this.touchLock = true;
        this.playCenter.nowEventPoint = gameObject;
        // For example, "checkSkipSwitch>30>2" gives the action "checkSkipSwitch" with the
        // arguments "30" and "2".
        string[] command = this.myEvent[eNum].Split('>');
        string action = command[0];
        this.nowActionName = action;
        // The first command stops the player by setting its agent's destination to where it
        // stands.
        if (eNum == 0)
        {
            this.playerObj.GetComponent<NavMeshAgent>().destination = this.playerObj.transform.position;
            this.playCenter.movingCheck = false;
        }

        if (!this.playCenter.battleMode)
        {
            switch (action)
            {
                case "lookPlayer":
                    // The actor's yaw is saved so the reload command can turn it back.
                    this.reloadIniAngle = this.obj.transform.rotation.eulerAngles.y;
                    this.obj.transform.LookAt(this.playerObj.transform.position);
                    this.toIniAngle = true;
                    this.DoNextEvent();
                    break;
                // If switch command[1] is on, command[2] extra commands are skipped. From step 4
                // with offset 2, step becomes 6 and DoNextEvent runs 7, skipping entries 5 and 6.
                case "checkSkipSwitch":
                    if (this.dataSet.switchList[int.Parse(command[1])])
                    {
                        this.step += int.Parse(command[2]);
                        this.DoNextEvent();
                    }
                    else
                    {
                        this.DoNextEvent();
                    }
                    break;
                case "addWorldTime":
                    this.dataSet.AddWorldTime(int.Parse(command[1]));
                    this.DoNextEvent();
                    break;
                // Sends the player toward a named object and continues at once, without waiting
                // for arrival.
                case "agentMove":
                    this.playerObj.GetComponent<NavMeshAgent>().destination = GameObject.Find(command[1]).transform.position;
                    this.DoNextEvent();
                    break;
                case "plusBattleCount":
                    // The eleventh battle near home and every later one turn on switch 151.
                    ++this.dataSet.battleCountNearHome;
                    if (this.dataSet.battleCountNearHome > 10)
                        this.dataSet.switchList[151] = true;
                    this.DoNextEvent();
                    break;
                case "setWarriorRatePower":
                    // The count is capped at 20. With 3 battles the warrior gains 60 max HP (then
                    // full HP), 3 agility, 15 power and 2 × 3 = 6 defence, and a gold reward grows
                    // by 150. With 25 battles the count is capped, giving 400 HP and 1000 gold.
                    int nearHomeBattles = this.dataSet.battleCountNearHome;
                    if (nearHomeBattles > 19)
                        nearHomeBattles = 20;
                    this.obj.GetComponent<Warrior>().maxHp += 20*nearHomeBattles;
                    this.obj.GetComponent<Warrior>().hp = this.obj.GetComponent<Warrior>().maxHp;
                    this.obj.GetComponent<Warrior>().agility += nearHomeBattles;
                    this.obj.GetComponent<Warrior>().power += 5*nearHomeBattles;
                    this.obj.GetComponent<Warrior>().def += 2*nearHomeBattles;
                    if (this.rewardType == "gold")
                        this.rewardNum = (int.Parse(this.rewardNum) + 50*nearHomeBattles).ToString();
                    this.DoNextEvent();
                    break;
                // Advances only when the camera arrives, through Update.
                case "cameraToObj":
                    this.CameraToObj(GameObject.Find(command[1]).gameObject);
                    break;
                case "noAttack":
                    this.noAttack = true;
                    this.DoNextEvent();
                    break;
                // A positive amount shows message 59, zero or a negative amount message 60, with
                // #power replaced by the number.
                case "fameInfo":
                    int fame = int.Parse(command[1]);
                    if (fame > 0)
                        this.playCenter.ShowInfoPopWindow_r(59, "#power", fame.ToString());
                    else
                        this.playCenter.ShowInfoPopWindow_r(60, "#power", fame.ToString());
                    this.DoNextEvent();
                    break;
                // A true result from AddHistory lights the history button's "new" text.
                case "addHistory":
                    if (this.dataSet.AddHistory(command[1]))
                        GameObject.Find("button_history/historyNewText").GetComponent<Text>().enabled = true;
                    this.DoNextEvent();
                    break;
                case "checkWarpGate":
                    this.playCenter.CreateWarpGateList();
                    this.DoNextEvent();
                    break;
                case "setStick":
                    this.dataSet.noStick = false;
                    GameObject.Find("stickObj").renderer.enabled = false;
                    GameObject.Find("stick").renderer.enabled = true;
                    this.DoNextEvent();
                    break;
                case "animationSpeed":
                    this.playerObj.GetComponent<Animator>().speed = float.Parse(command[1]);
                    this.DoNextEvent();
                    break;
                case "destroyTarget":
                    if (GameObject.Find(command[1]))
                        Object.Destroy(GameObject.Find(command[1]).gameObject);
                    this.DoNextEvent();
                    break;
                // Only an HP of exactly 0 is raised to 1.
                case "setHP1":
                    if (this.dataSet.nowHp == 0f)
                    {
                        this.dataSet.nowHp = 1f;
                        this.player.SetMPHPBar();
                    }
                    this.DoNextEvent();
                    break;
                case "pandaMode":
                    this.pandaMode = true;
                    this.DoNextEvent();
                    break;
                case "noEscape":
                    this.noEscape = true;
                    this.DoNextEvent();
                    break;
                case "bigObj":
                    this.bigObj = true;
                    this.DoNextEvent();
                    break;
                case "setWorolEventStep":
                    GameObject.Find("DataSet").GetComponent<WorldEvent>().nowEventStep = int.Parse(command[1]);
                    this.DoNextEvent();
                    break;
                case "worldEventCheck":
                    this.WorldEventCheck();
                    break;
                // Does not advance; GoHome takes over.
                case "toHome":
                    this.playCenter.GoHome();
                    break;
                // Counts battles with this warrior. When the count reaches the threshold in
                // command[1], the counter resets, fame drops by 1 and the script goes on. Below
                // the threshold the event ends here much as EndEvent would, and WorldEventCheck
                // runs after 1 s.
                case "checkBattleTimes":
                    ++this.dataSet.battleTimesWithWarrior;
                    if (this.dataSet.battleTimesWithWarrior >= int.Parse(command[1]))
                    {
                        this.dataSet.battleTimesWithWarrior = 0;
                        --this.dataSet.fame;
                        this.DoNextEvent();
                    }
                    else
                    {
                        this.agent.speed = this.player.walkSpeed;
                        this.player.Animate("idle", 0.5f);
                        this.playCenter.EventEnd();
                        this.player.EndEventAndRestartFinding();
                        this.player.agent.destination = this.playerObj.transform.position;
                        this.player.cameraDontMove = false;
                        this.dataSet.AddFieldTime(this.needTime);
                        this.Invoke("WorldEventCheck", 1f);
                    }
                    break;
                // Removes only this event object; none of the end-of-event calls run.
                case "destroy":
                    Object.Destroy(this.gameObject);
                    break;
                case "musicConstant":
                    // Only the exact text "true" turns it on; any other text turns it off.
                    if (command[1] == "true")
                    {
                        this.musicConstant = true;
                    }
                    else
                    {
                        this.musicConstant = false;
                    }

                    this.DoNextEvent();
                    break;
                // lookLock true stops CameraToTarget from turning the actor toward the player.
                // Turning it off also faces the actor to the player at once.
                case "lookLock":
                    if (command[1] == "true")
                    {
                        this.lookLock = true;
                    }
                    else
                    {
                        this.obj.transform.LookAt(this.playerObj.transform.position);
                        this.lookLock = false;
                    }

                    this.DoNextEvent();
                    break;
                // For example, "checkItem>a,b>f>20" passes only if items a and b each have a
                // non-zero count; it then removes one of each and continues. Otherwise talk 20
                // shows with "f", and AutoEndReload 2 s later ends the event and rebuilds it.
                case "checkItem":
                    bool hasAllItems = true;
                    string[] needItems = command[1].Split(',');
                    for (int index = 0; index < needItems.Length; ++index)
                    {
                        if (this.dataSet.CountBagItem(needItems[index]) == 0)
                        {
                            hasAllItems = false;
                            break;
                        }
                    }

                    if (!hasAllItems)
                    {
                        this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[int.Parse(command[3])], command[2]);
                        this.settingOff = true;
                        this.Invoke("AutoEndReload", 2f);
                    }
                    else
                    {
                        for (int index = 0; index < needItems.Length; ++index)
                        {
                            this.dataSet.RemoveBagItem(needItems[index], 1);
                        }

                        this.DoNextEvent();
                    }
                    break;
                // Ends the event in place and sets it up again. It restores the actor's yaw if
                // lookPlayer stored one, resets flags and player state, and picks a new eventNum
                // from Setting_wayPoint_multi. It then clears setting so SetStart reads the data
                // again, and finally puts signString into entry 0 if one is given.
                case "reload":
                    if (this.toIniAngle && this.obj)
                        this.obj.transform.rotation = Quaternion.Euler(0.0f, this.reloadIniAngle, 0.0f);
                    this.dontNext = false;
                    this.cameraMoving = false;
                    this.skipTalkChecking = false;
                    this.agent.speed = this.player.walkSpeed;
                    this.player.Animate("idle", 0.5f);
                    this.playCenter.EventEnd();
                    this.player.EndEventAndRestartFinding();
                    this.player.agent.destination = this.playerObj.transform.position;
                    this.player.cameraDontMove = false;
                    this.dataSet.AddFieldTime(this.needTime);
                    if (this.GetComponent<Setting_wayPoint_multi>())
                    {
                        Setting_wayPoint_multi wayPointMulti = this.GetComponent<Setting_wayPoint_multi>();
                        if (wayPointMulti.switchNum.Length > 0)
                        {
                            // Switches are checked from the last entry backward, so the last one
                            // that is on wins. With switchNum {10, 20}, switchEventNum {5, 6} and
                            // both switches on, eventNum becomes 6.
                            for (int index = 0; index < wayPointMulti.switchNum.Length; ++index)
                            {
                                if (this.dataSet.switchList[
                                    wayPointMulti.switchNum[wayPointMulti.switchNum.Length - index - 1]])
                                {
                                    this.GetComponent<FieldEvent>().eventNum =
                                        wayPointMulti.switchEventNum[wayPointMulti.switchNum.Length - index - 1];
                                    break;
                                }
                            }
                        }
                    }

                    this.eventStarting = false;
                    this.step = 0;
                    this.setting = false;
                    this.SetStart();
                    if (this.signString.Length > 0)
                        this.myEvent[0] = this.signString;
                    break;
                case "merchantTime":
                    this.dataSet.merchantTimeList[int.Parse(command[1])] = int.Parse(command[2]);
                    this.DoNextEvent();
                    break;
                // The panel is looked up by name right after it is created, and the script then
                // waits in Update until every panel is closed. Switch 180 sets the panel's
                // afterEnding flag.
                case "createMerchantPopPanel":
                    this.playCenter.CreateWindow("merchantPopPanel");
                    GameObject.Find("merchantPopPanel").GetComponent<MerchantPopPanel>().merchantNum =
                        int.Parse(command[1]);
                    GameObject.Find("merchantPopPanel").GetComponent<MerchantPopPanel>().mother = this.gameObject;
                    if (this.dataSet.switchList[180])
                        GameObject.Find("merchantPopPanel").GetComponent<MerchantPopPanel>().afterEnding = true;
                    this.waitingPanelClosing = true;
                    break;
                // "nowObj" targets this event object. A legacy Animation component is preferred
                // over an Animator, and a missing object or component is skipped.
                case "animate":
                    GameObject obj = null;
                    if (command[1] != "nowObj")
                    {
                        if (GameObject.Find(command[1]))
                            obj = GameObject.Find(command[1]);
                    }
                    else
                    {
                        obj = this.gameObject;
                    }

                    if (obj != null)
                    {
                        if (obj.GetComponent<Animation>())
                            obj.GetComponent<Animation>().Play(command[2]);
                        else if (obj.GetComponent<Animator>())
                            obj.GetComponent<Animator>().Play(command[2]);
                    }

                    this.DoNextEvent();
                    break;
                case "sound":
                    this.dataSet.PlaySound(command[1]);
                    this.DoNextEvent();
                    break;
                case "runawayAfterTurn":
                    this.runawayTurn = int.Parse(command[1]);
                    this.DoNextEvent();
                    break;
                case "bgm":
                    this.PlayBGM(command[1]);
                    this.DoNextEvent();
                    break;
                // Starts a battle without advancing the script. From here Update drives
                // OperateBattle, and EndBattleSet resumes the script after the warrior's HP
                // reaches 0.
                case "battle":
                    this.animalTurnChecking = false;
                    this.battleAction = false;
                    this.player.eventing = true;
                    this.playCenter.ShowBattleWindow();
                    // Low condition strengthens the effect. Condition 5 gives 0.15; condition 25
                    // gives -0.05, which is clamped to 0.
                    float conditionEffect = (20f - this.dataSet.condition)*0.01f;
                    if (conditionEffect < 0f)
                        conditionEffect = 0.0f;
                    this.player.conditionEffect = conditionEffect;
                    this.player.patAgilityEffect = 0.0f;
                    this.player.BattleStart();
                    this.playCenter.MakeEnemyHpBar(this.obj);
                    // The warrior always starts at full HP, so a repeated battle with the same
                    // actor starts over.
                    this.obj.GetComponent<Warrior>().hp = this.obj.GetComponent<Warrior>().maxHp;
                    this.obj.SendMessage("SetHpBarPos");
                    this.player.Animate("idle_battle", 0.2f);
                    this.checkTurn = true;
                    this.battleMode = true;
                    // Switch 153 turns on spirit mode, which gives spirit attacks when there is no
                    // companion.
                    if (this.dataSet.switchList[153])
                        this.player.spiritMode = true;
                    // An unridden companion runs to one unit on the player's right and turns idle
                    // 0.7 s later.
                    if (!this.player.ridingMode && this.player.animal)
                    {
                        this.player.animal.GetComponent<Animation>().Play("run");
                        this.player.animal.GetComponent<NavMeshAgent>().destination = this.playerObj.transform.position + this.playerObj.transform.TransformDirection(Vector3.right);
                        this.Invoke("SetAnimalIdle", 0.7f);
                    }
                    // iniDashDist is four times the distance to the actor, e.g. 1.5 units gives 6.
                    this.player.iniDashDist = Vector3.Distance(this.playerObj.transform.position, this.obj.transform.position)*4f;
                    break;
                // Only the monster and warrior types get a question window; any other type shows
                // nothing here.
                case "question_battle":
                    if (this.type == "monster")
                        this.playCenter.ShowQuestionWindow_battle("monster");
                    else if (this.type == "warrior")
                        this.playCenter.ShowQuestionWindow_battle("warrior," + this.warriorID);
                    break;
                case "wait":
                    // For example, "wait>1.5" continues after 1.5 s.
                    this.Invoke("DoNextEvent", float.Parse(command[1]));
                    break;
                // Runs PutMagicCircle directly, so the chain ends in the non-battle branch of
                // SendMagicDamage against a Monster.
                case "magic":
                    this.nowMagicNum = int.Parse(command[1]);
                    this.PutMagicCircle();
                    break;
                case "animation":
                    this.player.Animate(command[1], 0.5f);
                    this.DoNextEvent();
                    break;
                case "miniTalk":
                    // Only the "player" speaker shows a box, but the script advances after 1.2 s
                    // either way.
                    if (command[1] == "player")
                        this.playCenter.ShowMiniTalkBox(this.playerObj, this.dataSet.fieldEventTalk_txt[int.Parse(command[2])]);
                    this.Invoke("DoNextEvent", 1.2f);
                    break;
                case "cameraToPlayer":
                    this.CameraToPlayer();
                    break;
                case "cameraToTarget":
                    this.CameraToTarget();
                    break;
                case "emotion":
                    this.playCenter.ShowEmotionPop(this.playerObj, int.Parse(command[1]));
                    this.Invoke("DoNextEvent", 0.7f);
                    break;
                // The third field indexes fieldEventTalk_txt, and the second goes to the window as
                // its second argument. touchLock is lifted after 0.3 s, so the next click in
                // Update advances.
                case "talk":
                    this.playCenter.skipOK = true;
                    this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[int.Parse(command[2])], command[1]);
                    this.Invoke("ReleaseTouch", 0.3f);
                    break;
                // Runs the player to this event point's position; Update advances on arrival.
                case "runToTarget":
                    this.player.Animate("run", 0.1f);
                    this.agent.speed = this.player.runSpeed;
                    this.agent.destination = this.transform.position;
                    this.destinationEvent = true;
                    break;
                case "closeTalkWindow":
                    this.playCenter.skipOK = false;
                    this.playCenter.CloseTalkWindow();
                    this.Invoke("DoNextEvent", 0.3f);
                    break;
                case "infoPop":
                    this.playCenter.ShowInfoPopWindow(int.Parse(command[1]));
                    this.Invoke("DoNextEvent", 1.4f);
                    break;
                case "get":
                    // Does not advance by itself.
                    this.playCenter.ShowGetItemWindow(this.rewardType, this.rewardNum);
                    break;
                case "end":
                    this.EndEvent();
                    break;
                // Ends the event and destroys the actor. WorldEventCheck is invoked after 1 s,
                // before this object's own removal at 1.1 s.
                case "destroyEnd":
                    this.agent.speed = this.player.walkSpeed;
                    this.playCenter.EventEnd();
                    this.player.EndEventAndRestartFinding();
                    if (this.obj)
                        Object.Destroy(this.obj);
                    this.dataSet.AddFieldTime(this.needTime);
                    this.Invoke("DestroyEvent", 1.1f);
                    this.Invoke("WorldEventCheck", 1f);
                    break;
                case "destroyEvent":
                    this.DestroyEvent();
                    break;
                // "#n" in the text becomes a line break. The close button is aimed at this object,
                // and the text types out through ShowPaperText.
                case "paperText":
                    this.playCenter.CreateWindow("paperPanel");
                    this.paperTexts = this.dataSet.fieldEventTalk_txt[int.Parse(command[1])].Replace("#n", "\n");
                    this.paperText = GameObject.Find("paperText").GetComponent<Text>();
                    GameObject.Find("button_closePaperWindow").GetComponent<ButtonBasic>().targetObj = this.gameObject;
                    paperTextAnimation = true;
                    this.paperTextStep = 0;
                    this.ShowPaperText();
                    break;
                case "closeWindow":
                    paperTextAnimation = false;
                    this.playCenter.CloseWindow();
                    break;
                case "question":
                    // Opens a question panel that names method command[1] on this object, the way
                    // EscapeFinal and SetAnimal are named elsewhere, with command[2] and
                    // command[3] passed as numbers.
                    this.playCenter.CreateQuestionPanel(this.gameObject, command[1], int.Parse(command[2]), int.Parse(command[3]));
                    break;
                // With enough HP, needHp is paid and the script goes on. Otherwise talk 39 shows
                // and the next click cancels through CancelEnd, which keeps this object for
                // another try.
                case "spendHp":
                    if (this.dataSet.nowHp >= this.needHp)
                    {
                        this.player.SpendHp(this.needHp);
                        this.DoNextEvent();
                    }
                    else
                    {
                        this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[39], "heroin_tired");
                        this.cancelTalkByHP = true;
                    }
                    break;
                case "switchOn":
                    this.dataSet.switchList[int.Parse(command[1])] = true;
                    this.DoNextEvent();
                    break;
                case "switchOff":
                    this.dataSet.switchList[int.Parse(command[1])] = false;
                    this.DoNextEvent();
                    break;
                case "checkAnimal":
                    // When catchAnimal is set, the actor ID is added to myAnimals before the
                    // player answers question 17, and SetAnimal, named as the panel's callback,
                    // continues the script. Otherwise the script continues at once.
                    if (this.catchAnimal)
                    {
                        this.dataSet.myAnimals.Add(this.warriorID);
                        this.playCenter.CreateQuestionPanel(this.gameObject, "SetAnimal", 17, 1);
                    }
                    else
                    {
                        this.DoNextEvent();
                    }
                    break;
                case "SendMessage":
                    GameObject.Find(command[1]).SendMessage(command[2]);
                    this.DoNextEvent();
                    break;
                case "stopUI":
                    this.playCenter.StopUI();
                    this.DoNextEvent();
                    break;
                // Adds the script class named in command[1] by string and does not advance;
                // "Event_golem_fly_1" also stores command[2] as mapPoint. "onlyTalk" uses
                // Event_part2_6 with talkingListFile command[2] instead. The first time it is only
                // added and given the file; later times the file is swapped and SetAndStart is
                // called.
                case "addComponent":
                    this.playCenter.skipOK = true;
                    if (command[1] == "Event_golem_fly_1")
                        this.dataSet.mapPoint = command[2];
                    if (command[1] != "onlyTalk")
                    {
                        this.gameObject.AddComponent(command[1]);
                        break;
                    }
                    if (this.GetComponent<Event_part2_6>() == null)
                    {
                        this.gameObject.AddComponent("Event_part2_6");
                        this.GetComponent<Event_part2_6>().talkingListFile = command[2];
                        break;
                    }
                    this.GetComponent<Event_part2_6>().talkingListFile = command[2];
                    this.GetComponent<Event_part2_6>().SetAndStart();
                    break;
            }
        }
    }

    /// <summary>
    /// Normal finish. It releases camera and player, re-enables the player's agent, and adds
    /// needTime to field time. WorldEventCheck then removes or locks this object 1 s later. A
    /// caught animal's actor is destroyed first.
    /// </summary>
    public void EndEvent()
    {
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        if (this.catchAnimal && this.obj != null)
            Object.Destroy(this.obj);
        // The agent and player object are looked up again if SetStart never filled them.
        if (this.agent == null)
        {
            this.agent = this.player.GetComponent<NavMeshAgent>();
            this.playerObj = GameObject.Find("player").gameObject;
        }
        this.agent.speed = this.player.walkSpeed;
        this.player.Animate("idle", 0.5f);
        this.playCenter.EventEnd();
        this.player.EndEventAndRestartFinding();
        this.playerObj.GetComponent<NavMeshAgent>().enabled = true;
        this.player.agent.destination = this.playerObj.transform.position;
        this.player.cameraDontMove = false;
        this.dataSet.AddFieldTime(this.needTime);
        this.Invoke("WorldEventCheck", 1f);
        this.skipTalkChecking = false;
        this.playCenter.EndBattle();
    }

    /// <summary>
    /// Ends the event and prepares it for another run, with the same eventNum choice from
    /// Setting_wayPoint_multi as the reload command.
    /// </summary>
    public void Reload()
    {
        this.dontNext = false;
        this.cameraMoving = false;
        this.skipTalkChecking = false;
        this.agent.speed = this.player.walkSpeed;
        this.player.Animate("idle", 0.5f);
        this.playCenter.EventEnd();
        this.player.EndEventAndRestartFinding();
        this.player.agent.destination = this.playerObj.transform.position;
        this.player.cameraDontMove = false;
        this.dataSet.AddFieldTime(this.needTime);
        if (this.GetComponent<Setting_wayPoint_multi>())
        {
            Setting_wayPoint_multi wayPointMulti = this.GetComponent<Setting_wayPoint_multi>();
            if (wayPointMulti.switchNum.Length > 0)
            {
                for (int index = 0; index < wayPointMulti.switchNum.Length; ++index)
                {
                    if (this.dataSet.switchList[
                        wayPointMulti.switchNum[wayPointMulti.switchNum.Length - index - 1]])
                    {
                        this.GetComponent<FieldEvent>().eventNum =
                            wayPointMulti.switchEventNum[wayPointMulti.switchNum.Length - index - 1];
                        break;
                    }
                }
            }
        }

        // Unless settingOff was set, setting stays true, so the SetStart below returns at once and
        // does not read the event data or a new eventNum again.
        if (this.settingOff)
        {
            this.settingOff = false;
            this.setting = false;
        }

        this.eventStarting = false;
        this.SetStart();
    }

    /// <summary>
    /// Switches this point to another event number and starts it at once. It clears setting so
    /// SetStart reloads the data, then runs the command at step.
    /// </summary>
    public void AddEvent(int num)
    {
        this.eventNum = num;
        this.setting = false;
        this.SetStart();
        this.playCenter.EventStart();
        this.RunEvent(this.step);
    }

    /// <summary>
    /// Clearing paperTextAnimation first makes any ShowPaperText call still scheduled return
    /// without writing.
    /// </summary>
    private void ClosePaperTextPanel()
    {
        this.paperTextAnimation = false;
        this.playCenter.CloseWindow();
        this.DoNextEvent();
    }

    /// <summary>
    /// Lets DataSet check scene events, then decides this object's fate, unless a battle is
    /// running. A normal finish destroys it, while merchant and event_noDestroy events are locked
    /// instead. After CancelEnd the object is kept and the cancel flag is cleared.
    /// </summary>
    private void WorldEventCheck()
    {
        GameObject.Find("DataSet").SendMessage("CheckSceneEvent");
        if (this.playCenter.battleMode)
            return;
        if (!this.cancel)
        {
            if (this.type != "merchant" && this.type != "event_noDestroy")
                Object.Destroy(this.gameObject);
            else
                this.locking = true;
        }
        else
        {
            this.cancel = false;
        }
    }

    private void DestroyEvent()
    {
        Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Pans to the player's camera offset and drops any follow lock. In a battle, the arrival does
    /// not advance the script.
    /// </summary>
    public void CameraToPlayer()
    {
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        if (this.battleMode)
            this.dontNext = true;
        this.player.cameraDontMove = true;
        this.cameraMoving = true;
        this.cameraDestination = this.playerObj.transform.position + this.player.cameraPosR;
    }

    /// <summary>
    /// Pans to the target at the player's camera offset and keeps following it afterwards. A
    /// repeated call for the target already followed returns at once and starts no move.
    /// </summary>
    public void CameraToObj(GameObject target)
    {
        if (this.cameraToObjTarget == target)
            return;
        this.cameraToObjTarget = target;
        this.cameraTargetMoving = true;
        if (this.battleMode)
            this.dontNext = true;
        this.player.cameraDontMove = true;
        this.cameraMoving = true;
        this.cameraDestination = target.transform.position + this.cameraPosR;
    }

    /// <summary>
    /// Pans the camera sideways by the horizontal gap between actor and player and keeps its
    /// height. With the actor at (2,0,1) and the player at (0,0,0), the camera moves by (2,0,1).
    /// Ignored while a target move is already under way. With no actor, obj becomes this event
    /// object.
    /// </summary>
    public void CameraToTarget()
    {
        if (this.cameraTargetMoving)
            return;
        this.cameraTargetMoving = true;
        if (this.battleMode)
            this.dontNext = true;
        this.player.cameraDontMove = true;
        this.cameraMoving = true;
        if (this.obj == null)
            this.obj = this.gameObject;
        if (!this.lookLock)
            this.obj.transform.LookAt(this.playerObj.transform.position);
        Vector3 offset = this.obj.transform.position - this.playerObj.transform.position;
        this.cameraDestination = this.mainCamera.transform.position + new Vector3(offset.x, 0.0f, offset.z);
    }

    /// <summary>
    /// Closing line for an escape or a failed non-battle spell. Shows talk nowTalkNum, returns the
    /// camera with both dontNext flags set so the arrival does not advance, and calls AutoEnd after
    /// 1 s.
    /// </summary>
    private void EndTalk()
    {
        this.dataSet.audio.volume = 1f;
        this.dontNext = true;
        this.solidDontNext = true;
        this.player.cameraDontMove = true;
        this.cameraMoving = true;
        this.cameraDestination = this.playerObj.transform.position + this.player.cameraPosR;
        this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[this.nowTalkNum], "heroin_normal");
        this.Invoke("AutoEnd", 1f);
    }

    /// <summary>
    /// Like EndTalk, but the actor is told to run away and AutoEnd follows after 2 s.
    /// </summary>
    private void EndTalk_monster()
    {
        this.dontNext = true;
        this.obj.SendMessage("RunAway");
        this.player.cameraDontMove = true;
        this.cameraMoving = true;
        this.cameraDestination = this.playerObj.transform.position + this.player.cameraPosR;
        this.playCenter.ShowTalkWindow(this.dataSet.fieldEventTalk_txt[this.nowTalkNum], "heroin_normal");
        this.Invoke("AutoEnd", 2f);
    }

    /// <summary>
    /// Ends the event after a failed checkItem and then reloads it. settingOff makes that Reload
    /// read the event data again.
    /// </summary>
    private void AutoEndReload()
    {
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        this.skipTalkChecking = false;
        this.playCenter.CloseTalkWindow();
        this.agent.speed = this.player.walkSpeed;
        this.agent.destination = this.playerObj.transform.position;
        this.player.Animate("idle", 0.3f);
        this.playCenter.EventEnd();
        this.player.EndEventAndRestartFinding();
        this.Reload();
    }

    /// <summary>
    /// Timed finish. It restores the music unless musicConstant is set, resets the zoom to 1 and
    /// frees the player. After an escape it resets battle state and calls Reload; otherwise
    /// WorldEventCheck runs after 1 s.
    /// </summary>
    private void AutoEnd()
    {
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        this.skipTalkChecking = false;
        if (!this.musicConstant)
            this.dataSet.PlayBGMSound(this.playCenter.bgm);
        this.mainCamera.GetComponent<Camera>().orthographicSize = 1f;
        this.playCenter.CloseTalkWindow();
        this.agent.speed = this.player.walkSpeed;
        this.agent.destination = this.playerObj.transform.position;
        this.player.Animate("idle", 0.3f);
        this.playCenter.EventEnd();
        this.player.EndEventAndRestartFinding();
        if (this.escaping)
        {
            this.dontNext = false;
            this.solidDontNext = false;
            this.step = 0;
            this.eventStarting = false;
            this.escaping = false;
            this.playerTurnTime = this.player.agility;
            this.warriorTurnTime = this.agility;
            this.battleAction = false;
            this.Reload();
        }
        else
        {
            this.Invoke("WorldEventCheck", 1f);
        }
    }

    /// <summary>
    /// Aborts the event back to step 0. The cancel flag makes the later WorldEventCheck keep this
    /// object so the event can be tried again.
    /// </summary>
    private void CancelEnd()
    {
        this.cameraToObjTarget = null;
        this.cameraTargetMoving = false;
        this.agent.speed = this.player.walkSpeed;
        this.agent.destination = this.playerObj.transform.position;
        this.player.Animate("idle", 0.4f);
        this.playCenter.EventEnd();
        this.player.EndEventAndRestartFinding();
        this.eventStarting = false;
        this.step = 0;
        this.cancel = true;
        this.Invoke("WorldEventCheck", 1f);
    }

    /// <summary>
    /// Starts the event when the player walks in, but only after SetStart and its 0.1 s startOK
    /// delay, when no event is running here or in playCenter, and when the collider's object is
    /// named "player".
    /// </summary>
    private void OnTriggerEnter(Collider hit)
    {
        if (!this.setting || !this.startOK || this.eventStarting ||
            (this.playCenter.eventing || hit.collider.gameObject.name != "player"))
            return;
        // References are fetched again if SetStart has not filled them.
        if (this.player == null)
        {
            this.playerObj = GameObject.Find("player").gameObject;
            this.player = this.playerObj.GetComponent<Player_play>();
            this.agent = this.player.agent;
        }
        this.cameraMoving = false;
        this.dontNext = false;
        this.playCenter.nowEventPoint = gameObject;
        this.player.transform.LookAt(this.transform.position);
        this.player.Animate("idle", 0.0f);
        this.playCenter.EventStart();
        this.player.eventing = true;
        this.agent.destination = this.playerObj.transform.position;
        this.RunEvent(this.step);
        this.eventStarting = true;
    }

    /// <summary>
    /// Starts the event from code instead of a trigger, setting it up first if needed. It skips the
    /// trigger's guards, so a call while the event already runs runs the command at step again.
    /// </summary>
    public void StartEvent()
    {
        if (!this.setting)
            this.SetStart();
        this.cameraMoving = false;
        this.dontNext = false;
        this.playCenter.nowEventPoint = gameObject;
        this.player.transform.LookAt(this.transform.position);
        this.player.Animate("idle", 0.0f);
        this.playCenter.EventStart();
        this.player.eventing = true;
        this.agent.destination = this.playerObj.transform.position;
        this.RunEvent(this.step);
        this.eventStarting = true;
    }

    /// <summary>
    /// Moves to the next command and runs it. While playCenter's attack window is open the call is
    /// ignored and step stays where it is.
    /// </summary>
    public void DoNextEvent()
    {
        if (this.playCenter.attackWindow != null)
            return;
        ++this.step;
        this.RunEvent(this.step);
    }

    /// <summary>
    /// Invoked 0.3 s after a talk command, so the next click can advance.
    /// </summary>
    private void ReleaseTouch()
    {
        this.touchLock = false;
    }

    /// <summary>
    /// Question callback after checkAnimal: makes the actor the current companion, destroys its
    /// field object and continues. SetPlayerAnimal runs 0.1 s later, after Unity's end-of-frame
    /// Destroy has removed the old object.
    /// </summary>
    private void SetAnimal()
    {
        this.dataSet.nowAnimal = this.warriorID;
        Object.Destroy(this.obj);
        this.Invoke("SetPlayerAnimal", 0.1f);
        this.DoNextEvent();
    }

    private void SetPlayerAnimal()
    {
        this.player.SetNewAnimal(this.warriorID);
    }

    /// <summary>
    /// Called by name from the patInfoPanel yes button set up in AnimalAttack.
    /// </summary>
    private void UsePat()
    {
        this.player.animal.GetComponent<Warrior>().UsePat();
    }

    private void CloseWindow()
    {
        this.playCenter.CloseWindow();
    }

    /// <summary>
    /// Builds the companion info panel from the warriorListXML row for nowAnimal in the current
    /// language. The panel is taken as the last entry of panelList, so CreateWindow must append it
    /// there. The yes button calls UsePat and is disabled when the companion's Warrior has
    /// usingBattle false. With no companion, message 18 shows instead.
    /// </summary>
    private void AnimalAttack()
    {
        if (this.dataSet.nowAnimal.Length > 0)
        {
            this.playCenter.CreateWindow("patInfoPanel");
            string animalID = this.dataSet.nowAnimal;
            List<string> animalInfo = this.dataSet.readXML(this.dataSet.warriorListXML,
                "id," + animalID + ",name_" + this.dataSet.language + ",explain_" + this.dataSet.language);
            GameObject parentP = this.playCenter.panelList[this.playCenter.panelList.Count - 1];
            parentP.transform.Find("patInfoPanel_sub/nameText").GetComponent<Text>().text = animalInfo[0];
            parentP.transform.Find("patInfoPanel_sub/infoText").GetComponent<Text>().text = animalInfo[1];
            parentP.transform.Find("patInfoPanel_sub/button_yes").GetComponent<ButtonBasic>().targetObj = this.gameObject;
            parentP.transform.Find("patInfoPanel_sub/button_yes/Text").GetComponent<SimpleUIText>().enabled = false;
            parentP.transform.Find("patInfoPanel_sub/button_yes/Text").GetComponent<Text>().text = this.dataSet.GetUIText(32);
            parentP.transform.Find("patInfoPanel_sub/button_yes").GetComponent<ButtonBasic>().functionName = "UsePat";
            parentP.transform.Find("patInfoPanel_sub/button_no").GetComponent<ButtonBasic>().targetObj = this.gameObject;
            parentP.transform.Find("patInfoPanel_sub/patImage").GetComponent<Image>().sprite =
                Resources.Load("Illust/pat_" + animalID, typeof (Sprite)) as Sprite;
            if (!this.player.animal.GetComponent<Warrior>().usingBattle)
                parentP.transform.Find("patInfoPanel_sub/button_yes").GetComponent<Button>().interactable = false;
        }
        else
        {
            this.playCenter.ShowInfoPopWindow(18);
        }
    }
}
