/*
 * Plays a scripted cutscene from a text resource named for the current language. On Start,
 * non-blank lines are loaded and then read one at a time. A line whose first colon-separated field
 * is not "event" is shown as talk and advanced by a mouse release. A line "event:N" runs case N of
 * DoEvent as a small state machine on subStep: each stage starts a camera pan, a straight-line
 * move, a NavMesh move or a timed Invoke. Update or Invoke then calls DoEvent again when that
 * action finishes. Most cases end by resetting subStep, advancing eventStep and calling ShowEvent;
 * case 12 instead hands control back to the event point's FieldEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_crown_2 : MonoBehaviour
{
	/// <summary>
	/// Built as "event_crown_2_" plus the language; for language "en" that is "event_crown_2_en",
	/// and CheckSkipTalk_component's Substring(5, 16 - 8) then yields "_crown_2".
	/// </summary>
	private string fileName;
	private DataSet dataSet;
	private PlayCenter playCenter;
	private GameObject playerObj;
	private TextAsset textAsset;

	private GameObject mainCamera;
	private bool cameraMoving;
	private Vector3 cameraDestination;

	/// <summary>
	/// eventStep indexes eventList; subStep is the stage inside the current DoEvent case and must
	/// be back at 0 before the next event line starts.
	/// </summary>
	private int eventStep;
	private GameObject nowTalkWindow;
	private GameObject talkWindow;
	/// <summary>
	/// Set on every ShowEvent but released only for talk lines, so clicks are ignored while a
	/// scripted event runs.
	/// </summary>
	private bool touchLock;
	private bool talkOn;
	public int nowSpecialEventNum;
	private int subStep;
	private bool moving;
	/// <summary>
	/// destination, direction, speed and pastDistance hold one straight-line move set up by
	/// MoveToPoint and advanced in Update.
	/// </summary>
	public Vector3 destination; 
	private Vector3 direction;
	private float speed;
	public string talkingListFile;
	private GameObject targetObj;
	public List<string> eventList = new List<string>(); 
	/// <summary>
	/// Index 0 is the bird (swapped for the spawned big bird during case 6), index 1 is the object
	/// of the current event point's FieldEvent.
	/// </summary>
	private List<GameObject> objList = new List<GameObject>();
	/// <summary>
	/// Recoil point for the bird's hits, set in case 2 and reused by case 3, so case 3 depends on
	/// case 2 having run.
	/// </summary>
	private Vector3 iniPos;
	private Vector3 iniPos2;
	private GameObject magicTarget;
	private GameObject agentMoveTarget;
	private bool agentMoving;
	private GameObject cameraTarget;
	private bool volumeDown;
	private Player_play player;
	/// <summary>
	/// Last measured distance to destination; a move ends once the distance stops shrinking.
	/// </summary>
	private float pastDistance;
	/// <summary>
	/// checking and checking2 record that case 5 disabled the pet's agent or dismounted the player,
	/// so case 12 can undo exactly those changes.
	/// </summary>
	private bool checking;
	private bool checking2;
	private GameObject myPat;

	void Start ()
	{
		dataSet = GameObject.Find("DataSet").GetComponent<DataSet> ();
		fileName = "event_crown_2_" + dataSet.language;
		playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
		playerObj = GameObject.Find("player").gameObject;

		// Giving the agent its own position as destination halts any walk that was in progress
		// when the event began.
		playCenter.movingCheck = false;
		playerObj.GetComponent<NavMeshAgent>().destination = playerObj.transform.position;
		player = playerObj.GetComponent<Player_play>();

		
		textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));

		
		// Kept lines are not trimmed, so a trailing '\r' stays in them; int.Parse in ShowEvent
		// accepts trailing whitespace in event numbers.
		string[] lineList = textAsset.ToString().Split('\n');
		for (int i=0;i<lineList.Length;i++)
		{
			if (lineList[i].Trim().Length > 0)
			{
				eventList.Add (lineList[i]);
			}
		}

		// objList and mainCamera must be filled before the first line runs, because an event line
		// can use them at once.
		SetEnvironment ();
		ShowEvent ();
	}

	private bool skipTalkChecking;
	
	void CheckSkipTalk_component ()
	{
		if (touchLock == false)
		{
			// Only acts when the FieldEvent's current myEvent entry contains the "_crown_2" part
			// of fileName.
			if (GetComponent<FieldEvent>() && GetComponent<FieldEvent>().myEvent[GetComponent<FieldEvent>().step].Contains(fileName.Substring(5, fileName.Length - 8)))
			{
				skipTalkChecking = true;
				// Skips forward over talk lines to the next event line, scanning at most 50; if
				// none is found, skipTalkChecking stays true and ShowEvent does nothing from then
				// on.
				for (int i=0; i<50; i++)
				{
					string[] temp = eventList[eventStep].Split(':');
					
					if (temp[0] != "event")
					{
						eventStep ++;
					}
					else
					{
						skipTalkChecking = false;
						ShowEvent ();
						break;
					}
				}
			}
		}
	}

	void ShowEvent ()
	{
		if (skipTalkChecking == false)
		{
			touchLock = true;
			// Lines split on ':'; field 0 is compared with "event" and field 1 is either the talk
			// text or the event number.
			string[] temp = eventList[eventStep].Split(':');
			
			//대사일 때
			if (temp [0] != "event")
			{
				playCenter.skipOK = true;
				playCenter.ShowTalkWindow (temp [1], temp[0]);
				talkOn = true;
				// The half-second delay means a click released right after the window opens does
				// not skip the line.
				Invoke ("ReleaseTouchLock", 0.5f);
			}
			else
			{
				// talkOn is never cleared here, so once any talk line has been shown every later
				// event line closes the window.
				if (talkOn == true)
				{
					playCenter.CloseTalkWindow();
				}
				
				nowSpecialEventNum = int.Parse(temp[1]);
				DoEvent ();
			}
		}
	}

	void Update ()
	{
		//대사를 넘기는 입력처리
		if (touchLock == false && Input.GetMouseButtonUp(0))
		{
			// On the last line clicks do nothing; the script must end through an event case.
			if (eventStep < eventList.Count-1)
			{
				eventStep ++;
				ShowEvent ();
			}
		}

		if (cameraMoving == true)
		{
			// Each frame covers a fraction 4 × deltaTime of the remaining gap, about 6.7% at 60
			// fps, so the pan eases out; within 0.01 it snaps and continues DoEvent.
			mainCamera.transform.position += (cameraDestination - mainCamera.transform.position) * Time.deltaTime * 4;

			if (Vector3.Distance(mainCamera.transform.position, cameraDestination) < 0.01f)
			{
				mainCamera.transform.position = cameraDestination;
				cameraMoving = false;
				DoEvent ();
			}
		}

		if (moving == true)
		{
			// The move continues while more than 0.05 away and not moving farther off, so an
			// overshoot also ends it; the object is not snapped to the destination.
			if(Vector3.Distance(targetObj.transform.position, destination) > 0.05f && pastDistance >= Vector3.Distance(targetObj.transform.position, destination))
			{
				pastDistance = Vector3.Distance(targetObj.transform.position, destination);
				targetObj.transform.position += direction * Time.deltaTime * speed;
			}
			else
			{
				speed = 0;
				moving = false;
				DoEvent();
			}
		}

		// remainingDistance can read 0 before a new path is computed, which is why AgentMove
		// raises agentMoving only after 0.1 s.
		if (agentMoving == true && agentMoveTarget.GetComponent<NavMeshAgent>().remainingDistance == 0)
		{
			// DoEvent runs before agentMoving is cleared; a new AgentMove inside it re-raises the
			// flag only after its 0.1 s delay, so clearing here does not cancel it.
			DoEvent ();
			agentMoving = false;
		}
	
		if (volumeDown == true)
		{
			// Multiplying by 0.95 per frame takes volume 1 below 0.05 after 59 frames, so the fade
			// time depends on frame rate.
			if (dataSet.audio.volume > 0.05f)
			{
				dataSet.audio.volume *= 0.95f;
			}
			else
			{
				dataSet.audio.volume = 0;
				volumeDown = false;
			}
		}
	}

	void ReleaseTouchLock ()
	{
		touchLock = false;
	}

	void SetEnvironment ()
	{
		objList.Add(GameObject.Find ("bird").gameObject);
		objList.Add(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj);
		mainCamera = GameObject.Find ("mainCamera").gameObject;
	}

	void MoveToPoint(GameObject tObj, Vector3 pos, float sp)
	{
		targetObj = tObj;
		// The agent is turned off so it does not override the direct transform writes; case 12
		// turns the player's agent back on.
		if (targetObj.GetComponent<NavMeshAgent>())
		{
			targetObj.GetComponent<NavMeshAgent>().enabled = false;
		}
		speed = sp;
		moving = true;
		destination = pos;
		direction = (destination - targetObj.transform.position).normalized;
		// Seeding pastDistance with the start distance lets the first Update check pass.
		pastDistance = Vector3.Distance(targetObj.transform.position, destination);
	}

	/// <summary>
	/// Each stage raises subStep before starting its action, so the callback from Update or Invoke
	/// lands on the next stage.
	/// </summary>
	void DoEvent ()
	{
		switch (nowSpecialEventNum)
		{
		case 0:
			switch (subStep)
			{
			case 0:
				player.Animate("idle_battle", 0.2f);
				subStep ++;
				CameraToPlayer();
				break;
				
			case 1:
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;
		case 1:
			switch (subStep)
			{
			case 0:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.5f);
				subStep ++;
				CameraToTarget(objList[1]);
				break;
				
			case 1:
				playCenter.ShowEmotionPop(playerObj, 1);
				subStep = 0;
				eventStep ++;
				// touchLock is still set during this two-second pause, so clicks cannot advance
				// early.
				Invoke("ShowEvent", 2);
				break;
			}
			break;

		case 2:
			switch (subStep)
			{
			case 0:
				CameraToPlayer();
				subStep ++;
				break;
				
			case 1:
				objList[1].GetComponent<Animation>().CrossFade("walk", 0.2f);
				objList [1].GetComponent<Animation>() ["walk"].speed = 0.5f;
				objList[1].GetComponent<NavMeshAgent>().speed = player.walkSpeed * 0.4f;
				// Arrival at the point is detected in Update through agentMoving and leads to
				// stage 2.
				AgentMove(objList[1], GameObject.Find("eventPoint_crown_sub").transform.position);
				subStep ++;
				break;
				
			case 2:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
				objList[0].transform.LookAt(objList[1].transform.position);
				// The bird flies to 0.5 above the target; stages 3 to 5 alternate impact and
				// recoil for two hits.
				MoveToPoint(objList[0], objList[1].transform.position + new Vector3(0, 0.5f, 0f), 2f);
				subStep ++;
				break;

			case 3:
				// Recoil point is the bird's hit position shifted 0.2 up and 0.2 back along z.
				iniPos = objList[0].transform.position + new Vector3(0,0.2f,-0.2f);
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				MoveToPoint(objList[0], iniPos, 2f);
				subStep ++;
				break;
				
			case 4:
				MoveToPoint(objList[0], objList[1].transform.position + new Vector3(0, 0.5f, 0f), 2f);
				subStep ++;
				break;
			
			case 5:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				MoveToPoint(objList[0], iniPos, 2f);
				subStep ++;
				break;
				
			case 6:
				// A one-second pause made with Invoke, since no move is pending to call DoEvent
				// back.
				Invoke ("DoEvent", 1);
				subStep ++;
				break;
				
			case 7:
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;

		case 3:
			switch (subStep)
			{
			case 0:
				//한번더
				MoveToPoint(objList[0], objList[1].transform.position + new Vector3(0, 0.5f, 0f), 2f);
				subStep ++;
				break;
				
			case 1:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				MoveToPoint(objList[0], iniPos, 2f);
				subStep ++;
				break;
			
			case 2:
				subStep ++;
				Invoke ("DoEvent", 1);
				break;
				
			case 3:
				objList[1].transform.LookAt(objList[0].transform.position);
				objList[1].GetComponent<Animation>().Play("attack");
				subStep ++;
				Invoke ("DoEvent", 0.5f);
				break;
			
			case 4:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				objList[0].GetComponent<Animation>().Play ("lose");
				// Two knock-back moves carry the bird first to sub_2, then to sub_3.
				MoveToPoint(objList[0], GameObject.Find("eventPoint_crown_sub_2").transform.position, 2f);
				subStep ++;
				break;
				
			case 5:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				objList[0].GetComponent<Animation>().Play ("lose");
				MoveToPoint(objList[0], GameObject.Find("eventPoint_crown_sub_3").transform.position, 2f);
				subStep ++;
				break;

			case 6:
				// The bird is detached from its parent so later moves and the case 6 swap act on
				// it alone.
				objList[0].transform.SetParent(null);
				playerObj.transform.LookAt(objList[0].transform.position);
				dataSet.PlaySound("click_1");
				subStep ++;
				playCenter.ShowEmotionPop(playerObj, 1);
				Invoke ("DoEvent", 1.5f);
				break;

			case 7:
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;

		case 4:
			switch (subStep)
			{
			case 0:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.5f);
				playerObj.transform.LookAt(objList[1].transform.position);
				// Three spells with a mini talk between; each MagicMotion fires its magic 0.7 s
				// later, inside the 2.5 to 4.5 s waits.
				MagicMotion(objList[1]);
				subStep ++;
				Invoke ("DoEvent", 2.5f);
				break;

			case 1:
				MagicMotion(objList[1]);
				subStep ++;
				Invoke ("DoEvent", 2.5f);
				break;

			case 2:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[269]);
				subStep ++;
				Invoke ("DoEvent", 3);
				break;
				
			case 3:
				MagicMotion(objList[1]);
				subStep ++;
				Invoke ("DoEvent", 4.5f);
				break;

			case 4:
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;

		case 5:
			switch (subStep)
			{
			case 0:
				objList[1].transform.LookAt(objList[0].transform.position);
				objList[1].GetComponent<Animation>()["attack"].speed = 0.7f;
				objList[1].GetComponent<Animation>().Play("attack");
				subStep ++;
				Invoke ("DoEvent", 0.5f);
				break;

			case 1:
				//벌칙
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.3f, 0.05f);
				dataSet.PlaySound("punch_1");
				
				// A riding player is dismounted and the animal kept in myPat so case 12 can
				// replace it.
				if (player.ridingMode == true)
				{
					player.animal.GetComponent<Animation>().Play("lose");
					myPat = player.animal;
					player.SetOffAnimal ();
					checking2 = true;
				}
		
				playerObj.GetComponent<Animator>().Play("sitSleep");
				// MoveToPoint also disables the player's NavMeshAgent for the knock-back.
				MoveToPoint(playerObj, GameObject.Find("eventPoint_crown_sub_4").transform.position, 2f);
				subStep ++;
				break;
				
			case 2:
				playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[271]);
				// The pet's agent is disabled only if it was on, and checking marks that for case
				// 12.
				if (player.animal && player.animal.GetComponent<NavMeshAgent>().enabled == true)
				{
					player.animal.GetComponent<NavMeshAgent>().enabled = false;
					checking = true;
				}
				
				objList[1].GetComponent<Animation>().CrossFade("walk", 0.2f);
				AgentMove(objList[1], GameObject.Find("eventPoint_crown_sub_5").transform.position);
				subStep ++;
				break;

			case 3:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
				objList[1].transform.LookAt (playerObj.transform.position);

				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;
			
		case 6:
			switch (subStep)
			{
			case 0:
				subStep ++;
				CameraToTarget(objList[0]);
				break;
			
			case 1:
				// The effect and the big bird are named because later stages find them with
				// GameObject.Find by those names.
				GameObject blueEffect = Instantiate(Resources.Load("Effect/blueEffect") as GameObject, GameObject.Find("eventPoint_crown_sub_3").transform.position, Quaternion.identity) as GameObject;
				blueEffect.name = "blueEffect";

				GameObject bigBird = Instantiate(Resources.Load("Play/Warrior/warrior_31") as GameObject, GameObject.Find("eventPoint_crown_sub_3").transform.position, Quaternion.identity) as GameObject;
				bigBird.name = "bigBird";
				bigBird.GetComponent<Animation>().Play("start");
				// objList[0] now points at the big bird, since the original bird is destroyed on
				// the next step.
				objList[0] = bigBird;
				
				Destroy(GameObject.Find("bird").gameObject);

				bigBird.transform.LookAt (objList[1].transform.position);

				Invoke ("DoEvent", 2);
				subStep ++;
				dataSet.PlaySound("warp_1");
				break;

			case 2:
				playCenter.ShowEmotionPop(objList[1], 1);
				playCenter.ShowEmotionPop(playerObj, 1);
				playerObj.transform.LookAt(objList[0].transform.position);
				objList[1].transform.LookAt (objList[0].transform.position);
				subStep ++;
				Invoke ("DoEvent", 2);
				break;
				
			case 3:
				Destroy(GameObject.Find("blueEffect").gameObject);
				objList[0].GetComponent<Animation>().Play("attack");
				subStep ++;
				Invoke ("DoEvent", 1.8f);
				break;
				
			case 4:
				playCenter.nowEventPoint.GetComponent<FieldEvent>().ShakeScreen(0.7f, 0.05f);
				objList[1].GetComponent<Animation>().Play ("lose");
				// Removes the object named "helmet" when the hit lands.
				Destroy (GameObject.Find("helmet").gameObject);
				dataSet.PlaySound("explosion_3");
				subStep ++;
				Invoke ("DoEvent", 2);
				break;

			case 5:
				GameObject blueEffect2 = Instantiate(Resources.Load("Effect/blueEffect") as GameObject, GameObject.Find("eventPoint_crown_sub_3").transform.position, Quaternion.identity) as GameObject;
				blueEffect2.name = "blueEffect";
				dataSet.PlaySound("warp_1");
				// After SetBird, the object named "bird" is looked up again and placed at sub_3
				// before the big bird is destroyed.
				player.SetBird ();
				objList[0] = GameObject.Find("bird").gameObject;
				objList[0].transform.position = GameObject.Find("eventPoint_crown_sub_3").transform.position;
				Destroy(GameObject.Find("bigBird").gameObject);
				objList[0].GetComponent<Animation>().Play ("lose");
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;
			
		case 7:
			switch (subStep)
			{
			case 0:
				subStep ++;
				CameraToPlayer();
				break;
			
			case 1:
				objList[1].GetComponent<Animation>().CrossFade("standing", 0.2f);
				objList[1].transform.LookAt (playerObj.transform.position);
				objList[0].transform.SetParent(null);
				// Removes the second effect created in case 6, stage 5.
				Destroy(GameObject.Find("blueEffect").gameObject);
				subStep = 0;
				eventStep ++;
				ShowEvent ();
				break;
			}
			break;

		case 8:
			playerObj.transform.LookAt(objList[1].transform.position);
			// The fade runs in Update while the next line is shown at once; case 9 restores full
			// volume.
			volumeDown = true;
			eventStep ++;
			ShowEvent ();
			break;

		case 9:
			dataSet.audio.volume = 1;
			dataSet.PlayBGMSound("bg_field_1");

			eventStep ++;
			ShowEvent ();
			break;
		case 10:
			// The walk out is not waited on; the next line comes after a fixed three seconds.
			objList[1].GetComponent<NavMeshAgent>().destination = GameObject.Find("out_1").transform.position;
			objList[1].GetComponent<NavMeshAgent>().speed = player.walkSpeed;
			objList[1].GetComponent<Animation>().Play("walk");
			eventStep ++;
			Invoke ("ShowEvent", 3);
			break;

		case 11:
			switch (subStep)
			{
			case 0:
				CameraToTarget(objList[0]);
				playerObj.transform.LookAt(objList[0].transform.position);
				subStep ++;
				break;
				
			case 1:
				objList[0].GetComponent<Animation>().Play("idle");	
				objList[0].transform.LookAt (playerObj.transform.position);
				eventStep ++;
				subStep = 0;
				ShowEvent();
				break;
			}
			break;

		case 12:
			switch (subStep)
			{
			case 0:
				CameraToPlayer();
				dataSet.switchList[81] = true;
				player.SetBird ();
				subStep ++;
				break;
				
			case 1:
				// Restores only what case 5 changed, and rebuilds the animal from
				// dataSet.nowAnimal when the player was dismounted.
				if (checking == true)
				{
					player.animal.GetComponent<NavMeshAgent>().enabled = true;
				}
				if (checking2 == true)
				{
					player.animalChangeNoInfoPop = true;
					Destroy (myPat);
					player.SetNewAnimal(dataSet.nowAnimal);
				}
				playerObj.GetComponent<NavMeshAgent>().enabled = true;
				objList[0].transform.rotation = playerObj.transform.rotation;
				subStep = 0;
				// The objList[1] object is destroyed and the volume restored before control passes
				// to the event point's next event.
				Destroy(objList[1].gameObject);
				dataSet.audio.volume = 1;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().DoNextEvent();
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Clears the eventing flags on PlayCenter and the player, then reloads the FieldEvent on this
	/// object.
	/// </summary>
	void EndEvent ()
	{
		playCenter.eventing = false;
		playerObj.GetComponent<Player_play>().eventing = false;
		GetComponent<FieldEvent>().Reload ();
	}

	void CameraToPlayer ()
	{
		cameraTarget = playerObj;
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// The camera target is the player's position plus the player's cameraPosR offset; nothing
		// in this code clears cameraDontMove again.
		cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play>().cameraPosR;
	}

	void CameraToTarget (GameObject target)
	{
		if (cameraTarget == null)
		{
			cameraTarget = playerObj;
		}
		
		playerObj.GetComponent<Player_play>().cameraDontMove = true;
		cameraMoving = true;
		// The camera shifts by the horizontal offset between the old and new target, keeping its
		// height: from the player at (0,0,0) to a target at (3,1,4) it moves by (3,0,4).
		Vector3 targetVec =	target.transform.position - cameraTarget.transform.position;
		cameraDestination = mainCamera.transform.position + new Vector3(targetVec.x, 0, targetVec.z);
		cameraTarget = target;
	}

	void FireMagic ()
	{	
		// Puts the animator back to normal speed after the 3.2 set by MagicMotion and spawns the
		// magic at the stored target.
		playerObj.GetComponent<Animator>().speed = 1;
		dataSet.PlaySound("fire_1");
		Instantiate(Resources.Load("Magic/magic_1") as GameObject, magicTarget.transform.position, Quaternion.Euler(270, 0, 0));
	}

	void AgentMove (GameObject target, Vector3 pos)
	{
		agentMoveTarget = target;
		agentMoveTarget.GetComponent<NavMeshAgent>().destination = pos;
		// The delay keeps Update from treating the not-yet-computed path as already finished.
		Invoke ("AgentMovingSwitchOn", 0.1f);
	}
	
	void AgentMovingSwitchOn ()
	{
		agentMoving = true;
	}
	
	void MagicMotion (GameObject target)
	{
		magicTarget = target;
		dataSet.PlaySound("magicCircle");
		// The faster animator speed lasts until FireMagic runs 0.7 s later.
		playerObj.GetComponent<Animator>().speed = 3.2f;
		playerObj.GetComponent<Animator>().CrossFade("magic_1", 0.2f);
		
		GameObject effect = Instantiate(Resources.Load("Magic/magicPlan") as GameObject, magicTarget.transform.position + new Vector3(0, 0.1f, 0), Quaternion.Euler(270, 0, 0)) as GameObject;
		// The spawned effect must have children named magicPlan_0 to magicPlan_2; each gets its
		// own texture.
		effect.transform.Find("magicPlan_0").renderer.material.mainTexture = Resources.Load("Magic/magicCircle_m#innc3f") as Texture;
		effect.transform.Find("magicPlan_1").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_1") as Texture;
		effect.transform.Find("magicPlan_2").renderer.material.mainTexture = Resources.Load("Magic/magicPlan_basic_2") as Texture;
		
		Invoke ("FireMagic", 0.7f);
	}
}
