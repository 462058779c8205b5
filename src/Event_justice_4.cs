/*
 * Plays a scripted field cutscene from a language-specific text resource in which each nonblank
 * line is either a talk line of two colon-separated fields or an "event:N" line. Start loads the
 * lines and shows the first one. In Update, mouse clicks step through talk lines, and an event
 * line hands control to DoEvent, a state machine keyed by the event number and subStep. Each
 * substep starts a camera glide, a scripted move, a NavMeshAgent walk or a timed Invoke, and
 * Update or the timer calls DoEvent again when that finishes. An event's last substep resets
 * subStep, advances eventStep and calls ShowEvent, until case 15 or the decline branch of case 3
 * returns control to FieldEvent.DoNextEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class Event_justice_4 : MonoBehaviour
{
		string fileName;
		DataSet dataSet;
		PlayCenter playCenter;
		GameObject playerObj;
		TextAsset textAsset;
		/// <summary>
		/// Script lines in file order; eventStep indexes into it, and HelpHim jumps straight to
		/// index 6, so the resource's line layout must match these indices.
		/// </summary>
		public List<string> eventList = new List<string>();
		GameObject mainCamera;
		/// <summary>
		/// Index 0 is the FieldEvent's own object, added in SetEnvironment; index 1 is the warrior
		/// spawned in event 5, step 4. Events 6 onward read index 1 and assume it exists.
		/// </summary>
		List<GameObject>	objList = new List<GameObject>();
		bool cameraMoving;
		Vector3 cameraDestination;
		int eventStep = 0;
		GameObject nowTalkWindow;
		GameObject talkWindow;
		/// <summary>
		/// True while an event runs or for 0.5 s after a talk line appears; clicks in Update are
		/// ignored until ReleaseTouchLock clears it.
		/// </summary>
		bool	touchLock = false;
		bool	talkOn = false;
		/// <summary>
		/// Number from the current "event:N" line; it selects the branch in DoEvent.
		/// </summary>
		public int	nowSpecialEventNum = 0;
		/// <summary>
		/// Progress inside the current event; every final branch resets it to 0 so the next event
		/// starts at its first step.
		/// </summary>
		int subStep = 0;
		bool	moving = false;
		public Vector3 destination;
		Vector3 direction;
		float	speed = 0;
		public string talkingListFile;
		GameObject targetObj;
		GameObject agentMoveTarget;
		bool agentMoving;
		bool helping = false;
		GameObject cameraTarget;
		bool volumeDown = false;
		/// <summary>
		/// Distance to the destination on the previous frame; Update stops a scripted move as soon
		/// as this distance stops shrinking.
		/// </summary>
		float pastDistance;
		Player_play player;
		bool skipTalkChecking = false;
		
		void Start ()
		{
				dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
				fileName = "event_justice_4_" + dataSet.language;
				playCenter = GameObject.Find ("PlayCenter").GetComponent<PlayCenter> ();
				playerObj = GameObject.Find ("player").gameObject;
				playCenter.movingCheck = false;
				playerObj.GetComponent<NavMeshAgent> ().destination = playerObj.transform.position;
				player = playerObj.GetComponent<Player_play>();
		
				// Loaded from Resources/SpecialEvent, so a missing language variant leaves
				// textAsset null and the ToString call below throws.
				textAsset = (TextAsset)Resources.Load ("SpecialEvent/" + fileName, typeof(TextAsset));

				string[] tempString;
				tempString = textAsset.ToString ().Split ('\n');
		
				for (int i=0; i<tempString.Length; i++) {
						// Blank lines are dropped, but kept lines are stored untrimmed, so a
						// trailing carriage return stays on the text field.
						if (tempString [i].Trim ().Length > 0) {
								eventList.Add (tempString [i]);
						}
				}
		
				SetEnvironment ();
				ShowEvent ();
		}



		void CheckSkipTalk_component ()
		{
				// Only acts when the FieldEvent's current entry contains a slice of fileName
				// starting after its first five characters and dropping its last three. For
				// "event_justice_4_" plus a two-character language, that slice is "_justice_4".
				if (!touchLock && GetComponent<FieldEvent> () && GetComponent<FieldEvent> ().myEvent [GetComponent<FieldEvent> ().step].Contains (fileName.Substring (5, fileName.Length - 8))) {
						skipTalkChecking = true;
						// Skips forward over at most 50 talk lines to the next event line, then
						// shows it; skipTalkChecking keeps ShowEvent idle during the scan.
						for (int i=0; i<50; i++) {
								string[] talkElement = eventList [eventStep].Split (':');
					
								if (talkElement [0] != "event") {
										eventStep++;
								} else {
										skipTalkChecking = false;
										ShowEvent ();
										break;
								}
						}
				}
		}



		void ShowEvent ()
		{
				if (!skipTalkChecking) {
			
						// Locks input before either branch; event lines never release it here, so
						// clicks stay blocked until the next talk line's ReleaseTouchLock.
						touchLock = true;
			
						string[] talkElement = eventList [eventStep].Split (':');
			
						if (talkElement [0] != "event") {
								playCenter.skipOK = true;
								playCenter.ShowTalkWindow (talkElement [1], talkElement [0]);
								talkOn = true;
								Invoke ("ReleaseTouchLock", 0.5f);
						} else {
								// Closes the talk window only if a talk line has opened it before.
								if (talkOn) {
										playCenter.CloseTalkWindow ();
								}
				
								nowSpecialEventNum = int.Parse (talkElement [1]);
								DoEvent ();
						}
				}
		}



		void Update ()
		{
				// The Count - 1 bound stops a click from stepping past the last line.
				if (!touchLock && Input.GetMouseButtonUp (0) && eventStep < eventList.Count - 1) {
						eventStep++;
						ShowEvent ();
				}
		
		
		
				if(cameraMoving){
						// Moves a fixed fraction of the remaining gap each frame (4 × deltaTime),
						// so the glide slows as it nears the target; it snaps and ends once within
						// 0.01.
						mainCamera.transform.position += (cameraDestination-mainCamera.transform.position)*Time.deltaTime*4;
						if(Vector3.Distance (mainCamera.transform.position,cameraDestination)<0.01f){
								mainCamera.transform.position = cameraDestination;
								cameraMoving = false;
							DoEvent();
						}
				}

				if (moving) {
						float distance = Vector3.Distance (targetObj.transform.position, destination);

						// The pastDistance check ends the move on the first frame the distance
						// grows, which catches an overshoot when a step jumps past the 0.05 band.
						if (distance > 0.05f && pastDistance >= distance) {
								pastDistance = Vector3.Distance (targetObj.transform.position,destination);
								targetObj.transform.position += direction * Time.deltaTime * speed;
						} else {
								speed = 0;
								moving = false;
								DoEvent ();
						}
				}


				// Runs DoEvent before clearing the flag. If that DoEvent starts another AgentMove,
				// the flag comes back only after the 0.1 s delay in AgentMove, so this check
				// cannot fire again on stale state.
				if (agentMoving && agentMoveTarget.GetComponent<NavMeshAgent> ().remainingDistance == 0) {
						DoEvent ();
						agentMoving = false;
				}
		
				if (volumeDown) {
						// Multiplies volume by 0.95 every frame, so the fade depends on frame
						// rate. From 1.0 it passes 0.1 after 45 frames (0.95^45 ≈ 0.099), then the
						// sound stops and volume resets to 1.
						if (dataSet.audio.volume > 0.1f) {
								dataSet.audio.volume = dataSet.audio.volume * 0.95f;
						} else {
								dataSet.StopSound ();
								dataSet.audio.volume = 1f;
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
				// Requires a FieldEvent on this object; its obj becomes objList[0].
				objList.Add (GetComponent<FieldEvent> ().obj);
				mainCamera = GameObject.Find ("mainCamera").gameObject;
		}



		void MoveToPoint (GameObject tObj,Vector3 pos, float sp)
		{
				targetObj = tObj;

				// Turns the agent off so it does not fight the direct transform writes in Update.
				// It stays off until something re-enables it, as event 14 does for the player.
				if (targetObj.GetComponent<NavMeshAgent> ()) {
						targetObj.GetComponent<NavMeshAgent> ().enabled = false;
				}
		
				speed = sp;
				moving = true;
		
				destination = pos;
				// Direction is fixed at the start, so the move is a straight line at speed units
				// per second. The shared fields mean only one MoveToPoint can run at a time.
				direction = (destination - targetObj.transform.position).normalized;
				// Set to the starting distance so the first frame passes the pastDistance >=
				// distance test.
				pastDistance = Vector3.Distance (targetObj.transform.position, destination);
		}



		void DoEvent ()
		{
				// Each branch either waits for a callback (camera arrival, MoveToPoint arrival,
				// agent arrival or Invoke("DoEvent")) to re-enter with the next subStep, or
				// finishes by advancing eventStep and calling ShowEvent.
				switch (nowSpecialEventNum) {
				
				case 0:
						switch (subStep) {
				
						case 0:
								CameraToTarget (objList [0]);
								subStep++;
								break;
				
						case 1:
								subStep = 0;
								eventStep++;
								ShowEvent ();
								break;
				
						}
						break;
						
						
				case 1:
						switch (subStep) {
				
						case 0:
								CameraToPlayer ();
								subStep++;
								break;
				
						case 1:
								subStep = 0;
								eventStep++;
								ShowEvent ();
								break;
				
				
						}
						break;
						
						
						
				case 2:
						// Does not advance the script; the question panel's answers call HelpHim
						// or NoHelpHim, which set eventStep themselves.
						dataSet.switchList [111] = true;
						playCenter.CreateQuestionPanel (gameObject, "HelpHim", 81);
						// Repoints the no button at this object's NoHelpHim after the panel is
						// created, so it must already be in the scene under that name.
						GameObject.Find ("button_no").GetComponent<ButtonBasic> ().targetObj = gameObject;
						GameObject.Find ("button_no").GetComponent<ButtonBasic> ().functionName = "NoHelpHim";
						break;
						
						
						
				case 3:
						if (helping) {
								switch (subStep) {
					
								case 0:
										playerObj.GetComponent<Player_play> ().cameraDontMove = false;
										playerObj.GetComponent<Player_play> ().Animate ("run", 0.2f);
										AgentMove (playerObj, GameObject.Find ("eventPoint_child_5").transform.position);
										subStep++;
										break;
					
								case 1:
										playerObj.GetComponent<Player_play> ().Animate ("idle", 0.2f);
										subStep = 0;
										eventStep++;
										ShowEvent ();
										break;
								}
						} else {
								switch (subStep) {
					
								case 0:
										playerObj.GetComponent<Player_play> ().cameraDontMove = false;
										playerObj.GetComponent<Player_play> ().Animate ("run", 0.2f);
										AgentMove (playerObj, GameObject.Find ("eventPoint_child_8").transform.position);
										subStep++;
										break;
					
								case 1:
										playerObj.GetComponent<Player_play> ().Animate ("idle", 0.2f);
										// Hands control back to FieldEvent without resetting
										// subStep or advancing eventStep, which ends this
										// component's script on the decline path.
										GetComponent<FieldEvent> ().DoNextEvent ();
										break;
								}
								break;
						}
						break;
						
						
						
				case 4:
						switch (subStep) {
				
						case 0:
								objList [0].GetComponent<Animator> ().Play ("walk");
								MoveToPoint (objList [0], GameObject.Find ("eventPoint_child_6").transform.position, 0.5f);
					
								// Named "emotion_2" so event 6 can find and destroy it; parenting
								// makes it follow objList[0] during the walk.
								GameObject emotionObj_2 = Instantiate (Resources.Load ("EmotionIcon/sprite_emotion_2") as GameObject,objList[0].transform.position + new Vector3 (-0.1f, 0.2f, 0), Quaternion.identity)as GameObject;
								emotionObj_2.transform.SetParent (objList [0].transform);
								emotionObj_2.name = "emotion_2";
						
								subStep++;
								break;
				
						case 1:
								playCenter.ShowMiniTalkBox (objList [0], dataSet.fieldEventTalk_txt [314]);
								dataSet.PlaySound ("stones_1");
					
								objList [0].GetComponent<Animator> ().Play ("idle");
								subStep++;
								// Step 1 runs when the walk ends and increments subStep before
								// starting the camera glide, so the glide's arrival lands on step
								// 2.
								CameraToTarget (objList [0]);
								break;
				
						case 2:
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 1f);
								break;
								
						}
						break;
						
						
						
						
						
				case 5:
						switch (subStep) {

						case 0:
								// Starts the frame-by-frame fade in Update; step 1 cancels it and
								// restores full volume when the move ends.
								volumeDown = true;
								MoveToPoint (objList [0], GameObject.Find ("eventPoint_child_7").transform.position, 0.7f);
								objList [0].GetComponent<Animator> ().Play ("hang");
								dataSet.PlaySound ("stones_1");
								subStep++;
								break;

						case 1:
								volumeDown = false;
								dataSet.audio.volume = 1;
								dataSet.PlayBGMSound ("bg_battle_1");
								playCenter.ShowEmotionPop (playerObj, 1);
								subStep++;
								Invoke ("DoEvent", 1f);
								break;
				
						case 2:
								playCenter.ShowMiniTalkBox (objList [0], dataSet.fieldEventTalk_txt [314]);
								playerObj.GetComponent<Player_play> ().Animate ("run", 0.2f);
								AgentMove (playerObj, GameObject.Find ("eventPoint_child_0").transform.position);
								subStep++;
								break;

						case 3:
								playerObj.GetComponent<Player_play> ().Animate ("idle", 0.2f);
								subStep++;
								Invoke ("DoEvent", 1f);
								break;

						case 4:
								// The spawned warrior becomes objList[1]; it is driven through the
								// legacy Animation component, not Animator like objList[0].
								GameObject justiceMan = Instantiate (Resources.Load ("Play/Warrior/warrior_10") as GameObject, GameObject.Find ("eventPoint_child_1").transform.position, Quaternion.Euler (0, 180, 0)) as GameObject;
								justiceMan.name = "justice";
								objList.Add (justiceMan);

								CameraToTarget (justiceMan);
								subStep++;
								break;
		
						case 5:
								playCenter.ShowEmotionPop (objList [1], 1);
								subStep++;
								Invoke ("DoEvent", 1f);
								break;
														
						case 6:
								objList [1].GetComponent<Animation> ().Play ("run");
								MoveToPoint (objList [1], GameObject.Find ("eventPoint_child_9").transform.position, 1.2f);
								// Parenting the camera to the running warrior makes it follow
								// without a glide; step 7 detaches it before the next
								// CameraToTarget.
								mainCamera.transform.SetParent (objList [1].transform);
								subStep++;
								break;

						case 7:
								mainCamera.transform.SetParent (null);
								objList [1].GetComponent<Animation> ().CrossFade ("idle", 0.2f);
								subStep++;
								CameraToTarget (objList [0]);
								break;
								
						case 8:
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 0.2f);
								break;
								
						}
						break;
						
						
						
				case 6:
						Destroy (GameObject.Find("emotion_2").gameObject);
						playerObj.GetComponent<Player_play>().Animate("magic_1",0.2f);
						dataSet.PlaySound("warp_1");
						
						GameObject warpEffect = Instantiate (Resources.Load ("Magic/warpMagicEffect") as GameObject,objList[0].transform.position, Quaternion.identity)as GameObject;
						warpEffect.name = "wEffect";
						
						subStep = 0;
						eventStep++;
						Invoke ("ShowEvent", 1f);
						break;
						
						
						
						
						
				case 7:
						dataSet.PlaySound("sword_1");
						objList[1].GetComponent<Animation>().Play("swordOn");
						objList[1].transform.LookAt(playerObj.transform.position);
						subStep = 0;
						eventStep ++;
						Invoke("ShowEvent",1f);
				
						break;
						
						
						
				case 8:
						switch(subStep){
						case 0:
								Invoke("DoEvent",0.3f);
								subStep++;
								volumeDown = true;
								break;
						case 1:
								playCenter.WhiteScreenEffect(0.04f,0.04f,0.4f);
								subStep++;
								dataSet.PlaySound("stones_1");
								// Slows game time to 0.2. The 0.3-unit drop at speed 0.5 takes 0.6
								// scaled seconds (about 3 real seconds), and step 2's 0.3 s Invoke
								// also runs in scaled time, about 1.5 real seconds.
								Time.timeScale = 0.2f;
								
								MoveToPoint (objList [0], objList [0].transform.position + new Vector3(0,-0.3f,0), 0.5f);
								break;
						case 2:
								Invoke("DoEvent",0.3f);
								subStep++;
								break;
						case 3:
								// Step 3 rebuilds the scene at fixed points instead of animating
								// there: camera, player pose, both actors and time scale are all
								// set directly.
								mainCamera.transform.position = GameObject.Find("eventPoint_child_11(noLayer)").transform.position;
								dataSet.StopSound();
								dataSet.audio.volume = 1;
								Time.timeScale = 1;
								if(player.ridingMode){
										playerObj.GetComponent<Player_play>().SetOffAnimal();
								}
								playerObj.transform.position = GameObject.Find("eventPoint_child_2").transform.position;
								playerObj.GetComponent<Animator>().Play("ridingBird_2");
								// The agent is disabled so the direct position and rotation writes
								// hold; animator speed 0 freezes the "ridingBird_2" pose until
								// event 14 restores it.
								playerObj.GetComponent<NavMeshAgent>().enabled = false;
								playerObj.transform.rotation = Quaternion.Euler(0,86,0);
								playerObj.GetComponent<Animator>().speed = 0;

								objList [0].transform.position = GameObject.Find("eventPoint_child_4").transform.position;
								objList [0].GetComponent<Animator>().Play("idle");
                                objList[1].transform.position = GameObject.Find("eventPoint_child_3").transform.position;
								objList [1].transform.rotation = Quaternion.Euler(0,225,0);
								objList[1].GetComponent<Animation>().Play("hang");	

								Destroy (GameObject.Find("justiceSword").gameObject);
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 2f);
								break;
						}
						break;
						
						
						
				case 9:
						switch(subStep){
						case 0:
								dataSet.StopSound();
								dataSet.audio.volume = 1;
								dataSet.PlaySound("warp_1");
						
								GameObject warpEffect_2 = Instantiate (Resources.Load ("Magic/warpMagicEffect") as GameObject,objList[0].transform.position, Quaternion.identity)as GameObject;
								warpEffect_2.name = "wEffect";

								subStep++;
								Invoke("DoEvent",1.5f);
								break;
						case 1:
				
								objList [0].transform.position = GameObject.Find("eventPoint_child_10").transform.position;
								dataSet.PlaySound("warp_1");
						
								GameObject warpEffect_3 = Instantiate (Resources.Load ("Magic/warpMagicEffect") as GameObject,objList[0].transform.position, Quaternion.identity)as GameObject;
								warpEffect_3.name = "wEffect";

								subStep++;
								Invoke("DoEvent",2f);
								break;
						case 2:
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 1f);
								// Shows the info popup together with scheduling the next line, so
								// the popup appears during the 1 s wait.
								playCenter.ShowInfoPopWindow_r(59,"#power","3");
								break;
						}
						break;
						
						
						
						
						
				case 10:
						switch(subStep){
						case 0:
								subStep ++;
								Invoke("DoEvent",0.2f);
								break;
						case 1:
								objList [0].transform.rotation = Quaternion.Euler(0,0,0);
								objList[0].GetComponent<Animator>().Play("run");
								dataSet.PlaySound("stones_1");
								subStep ++;
								
								MoveToPoint (objList [0], GameObject.Find("eventPoint_child_1").transform.position, 1f);
								break;
						case 2:
								subStep = 0;
								eventStep++;
								ShowEvent ();
								break;
						}
						break;
						
						
						
				case 11:
						switch(subStep){
						case 0:
								subStep ++;
								Invoke("DoEvent",0.2f);
								break;
						case 1:
								dataSet.PlaySound("stone_1");

								subStep = 0;
								eventStep++;
								ShowEvent ();
								break;
						}
						break;
						
						
						
						
				case 12:
						switch(subStep){
						case 0:
								subStep++;

								Invoke("DoEvent",0.3f);
								break;
						case 1:
								
								playerObj.GetComponent<Player_play>().cameraDontMove = false;
								// Parenting the warrior to the player makes it move with the
								// player's 0.1-unit drop; event 13 parents it again before a
								// larger 0.3-unit drop.
								objList[1].transform.SetParent(playerObj.transform);
								MoveToPoint (playerObj, playerObj.transform.position + new Vector3(0,-0.1f,0), 0.5f);
								dataSet.PlaySound("stones_1");
								subStep ++;
								break;
						case 2:
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 0.5f);
								break;
								
						}
						
						break;
						
						
						
						
				case 13:
						switch(subStep){
						case 0:
								playCenter.WhiteScreenEffect(0.1f,0.1f,3f);
								playerObj.GetComponent<Player_play>().cameraDontMove = false;
								objList[1].transform.SetParent(playerObj.transform);
								MoveToPoint (playerObj, playerObj.transform.position + new Vector3(0,-0.3f,0), 0.5f);
								dataSet.PlaySound("stone_1");
								
								subStep++;
								// Set after MoveToPoint, so the drop plays in slow motion; step 1,
								// run when the drop ends, restores normal time.
								Time.timeScale = 0.2f;

								break;
						case 1:
								Time.timeScale = 1;

								playCenter.ShowBlackImagePanel("wh_jsLove_1");
								Invoke("DoEvent",0.3f);
								subStep ++;
								break;
						case 2:
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 3.5f);
								break;
						}
						
						break;
				
				
				
				case 14:
						switch(subStep){
						case 0:
								playCenter.CloseBlackImagePanel();
								playCenter.WhiteScreenEffect(0.01f,0.04f,3f);
								// Overrides the white screen effect's mainColor right after it is
								// created; the effect object must be found by this exact name.
								GameObject.Find("whiteScreenEffect").GetComponent<WhiteScreenEffect>().mainColor = 0;
								Invoke("DoEvent",2f);
								subStep ++;
								break;
						case 1:
								// Destroys both actors; objList still holds the destroyed
								// references, so later code must not read index 0 or 1.
								Destroy (objList[0]);
								Destroy (objList[1]);
				
				
								playerObj.GetComponent<Animator>().speed = 1;
								playerObj.transform.position = GameObject.Find("eventPoint_child_12").transform.position;
								playerObj.GetComponent<Animator>().Play("anim_eventPart_2_1_1");
								// Re-enables the agent that event 8 turned off, after placing the
								// player, so the agent starts from the new position.
								playerObj.GetComponent<NavMeshAgent>().enabled = true;
								playerObj.GetComponent<Player_play>().cameraDontMove = false;
								playerObj.transform.rotation = Quaternion.Euler(0,180,0);
								subStep ++;
								Invoke("DoEvent",4);
								break;
						case 2:
			
								dataSet.PlaySound("cloth_1");
								playerObj.GetComponent<Animator>().CrossFade("sitSleep",0.2f);
			
								playCenter.ShowMiniTalkBox(playerObj, dataSet.fieldEventTalk_txt[50]);
								subStep = 0;
								eventStep++;
								Invoke ("ShowEvent", 1.5f);
								break;
						}
						
						break;
						
						
						
						
						
						
				case 15:
						dataSet.PlayBGMSound("bg_field_1");
						// Clears the current animal before returning control to FieldEvent.
						dataSet.nowAnimal = string.Empty;

						playerObj.GetComponent<Animator>().CrossFade("idle",0.3f);
						GetComponent<FieldEvent>().DoNextEvent();
				break;

				}
		}



		void HelpHim ()
		{
				dataSet.AddHistory ("62");
				helping = true;
				dataSet.fame += 3f;
				playCenter.CloseWindow ();
				subStep = 0;
				eventStep = 6;
				ShowEvent ();
		}



		void NoHelpHim ()
		{
				// Decline answer: sets switch 162 and simply moves to the next line, which leads
				// into event 3's non-helping branch.
				dataSet.switchList [162] = true;
				helping = false;
				playCenter.CloseWindow ();
				subStep = 0;
				eventStep++;	
				ShowEvent ();
		}



		void AgentMove (GameObject target, Vector3 pos)
		{
				agentMoveTarget = target;
				agentMoveTarget.GetComponent<NavMeshAgent> ().destination = pos;
				// The 0.1 s delay gives the agent time to pick up the new destination before
				// Update starts testing remainingDistance == 0.
				Invoke ("AgentMovingSwitchOn", 0.1f);
		}



		void AgentMovingSwitchOn ()
		{
				agentMoving = true;
		}



		void CameraToPlayer ()
		{
				cameraTarget = playerObj;
				// Sets the player's cameraDontMove flag while this script drives the camera;
				// several event steps set it back to false.
				playerObj.GetComponent<Player_play> ().cameraDontMove = true;
				cameraMoving = true;
				// The destination is the player's position plus its cameraPosR offset, so the
				// glide ends at that offset from the player.
				cameraDestination = playerObj.transform.position + playerObj.GetComponent<Player_play> ().cameraPosR;
		}



		void CameraToTarget (GameObject target)
		{

				// The first call measures from the player.
				if (cameraTarget == null) {
						cameraTarget = playerObj;
				}

				playerObj.GetComponent<Player_play> ().cameraDontMove = true;
				cameraMoving = true;

				Vector3 tempVector = target.transform.position - cameraTarget.transform.position;
			
				// Shifts the camera by the gap between the new and previous targets, folding
				// vertical difference into x and z and keeping camera height. Example: a target 2
				// units further along x and 1 unit higher moves the camera by (1.5, 0, 0.5).
				cameraDestination = mainCamera.transform.position + new Vector3 (tempVector.x - tempVector.y * 0.5f, 0, tempVector.z + tempVector.y * 0.5f);

				// Stored so the next call measures its offset from this target.
				cameraTarget = target;
		}



}
