/*
 * Drives the player character in the field and in turn-based battle events, keeping HP, MP and
 * stats in the shared DataSet and reporting to PlayCenter and the current FieldEvent. SetStart
 * must run first, because it caches the DataSet, PlayCenter, camera, nav agent and HUD widgets
 * that the other methods use. Each frame Update keeps the camera at a fixed offset, ends command
 * moves on arrival and makes a walking companion follow. While an event is active, Update instead
 * steps a dash attack through attackStep 0 to 4: attackMotion or AnimalDashAttack starts it and
 * ToIniBattlePos sends the player back. GetDamage resolves enemy hits using the equipment flags
 * set by BattleStart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Player_play : MonoBehaviour {
	public float spellPoint;
	public float def;

	/// <summary>
	/// Extra defence added in GetDamage; reset to 0 when skillUpDefTimes counts down to zero.
	/// </summary>
	public float skillUpDef;

	/// <summary>
	/// Defence bonus from the current companion, set by the switch in SetNewAnimal and zeroed by
	/// SetOffAnimal.
	/// </summary>
	public float animalUpDef;

	/// <summary>
	/// Hits left before skillUpDef expires; only hits that are not missed count it down.
	/// </summary>
	public float skillUpDefTimes;

	public float patAgilityEffect;

	public float patAgilityEffect2;

	public float animalAttackEffect;

	public float attackPoint;

	public float animalUpSpellPoint;

	public float maxHp=90f;
	public float maxMp=50f;

	/// <summary>
	/// Base run speed that companion multipliers scale. SetStart captures it after any 10% boost,
	/// so later multipliers compound on that boost.
	/// </summary>
	public float iniRunSpeed;

	public float runSpeed=1.2f;
	public float walkSpeed=0.8f;

	/// <summary>
	/// Baselines read from DataSet in SetStart, used by SetOffAnimal to restore agility and
	/// attackPoint.
	/// </summary>
	float iniAgility;
	float iniDef;
	float iniAttackPoint;

	public float agility;

	/// <summary>
	/// Auto-play destinations; EndEventAndRestartFinding removes the reached entry and picks the
	/// next one.
	/// </summary>
	List<GameObject> wayPointList=new List<GameObject>();

	Slider hpBar;
	Slider mpBar;

	Text hpText;
	Text mpText;

	/// <summary>
	/// Camera offset from the player, captured once in SetStart and reapplied every frame in
	/// Update.
	/// </summary>
	public Vector3 cameraPosR;

	GameObject mainCamera;

	public NavMeshAgent agent;

	int nowDestNum;
	PlayCenter playCenter;

	public bool eventing;

	public Animator animator;

	public string nowAnimationName=string.Empty;

	public bool cameraDontMove;

	public bool commandMoving;

	/// <summary>
	/// True for 0.2 s after a command move ends; MoveToPoint ignores new targets while it is set.
	/// </summary>
	bool waitIdleMotion;

	/// <summary>
	/// Starting dash speed in units per second; Update multiplies it by 0.9 every frame of the
	/// dash.
	/// </summary>
	public float iniDashDist;
	float dashDist;

	bool attacking;

	Vector3 iniBattlePos;
	/// <summary>
	/// 0 waits for the jump transition, 1 dashes forward, 2 deals the hit, 3 waits for
	/// ToIniBattlePos, and 4 runs back to iniBattlePos.
	/// </summary>
	public int attackStep;

	DataSet dataSet;
	bool animalMode;

	public bool ridingMode;

	public GameObject animal;

	GameObject ridingPoint;
	GameObject playerBipe;

	bool animalDash;

	GameObject bird;

	bool lookRotation;
	Vector3 lookRotationTargetPos;

	ParticleSystem smog;

	NavMeshAgent patAgent;

	GameObject dText;
	GameObject dText2;

	public float conditionEffect;

	public float dashAttackDamage;

	GameObject defRingEffect;
	GameObject agilityRingEffect;

	bool avoidEnabled;

	bool setting;

	public bool patActing;

	/// <summary>
	/// The order matters here. dataSet must exist before the stats are copied, agent before its
	/// speed is set, and playerBipe before SetNewAnimal, because riding moves that bone. setting is
	/// raised last so that restoring a companion during startup opens no info popup.
	/// </summary>
	public void SetStart(){
		smog=transform.Find("smog").GetComponent<ParticleSystem>();
		smog.enableEmission=false;
		
		dataSet=GameObject.Find("DataSet").GetComponent<DataSet>();
		iniAgility=dataSet.agility;
		agility=iniAgility;

		iniDef=dataSet.def;
		def=iniDef;

		iniAttackPoint=dataSet.attackPoint;
		attackPoint=iniAttackPoint;

		// The kinematic, gravity-free, rotation-locked Rigidbody leaves all movement to the
		// NavMeshAgent and to the code.
		gameObject.AddComponent("Rigidbody");
		rigidbody.useGravity=false;
		rigidbody.freezeRotation=true;
		rigidbody.isKinematic=true;
	
		mainCamera=GameObject.Find("mainCamera").gameObject;
		cameraPosR=mainCamera.transform.position-transform.position;
	
		playCenter=GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();
		agent=GetComponent<NavMeshAgent>();
		animator=GetComponent<Animator>();
	
		iniRunSpeed=runSpeed;

		// When switch 83 is set, heroinBody is stored as 2 or 1 depending on switch 153, and run
		// speed rises 10%. For example, 1.2 becomes 1.32, and that becomes iniRunSpeed.
		if(dataSet.switchList[83]){//スカジ
			if(dataSet.switchList[153]){
				PlayerPrefs.SetInt("heroinBody",2);
			}else{
				PlayerPrefs.SetInt("heroinBody",1);
			}
			iniRunSpeed=runSpeed*1.1f;
			runSpeed=iniRunSpeed;
		}else{
			PlayerPrefs.SetInt("heroinBody",0);
		}
		agent.speed=runSpeed;
	
		playerBipe=transform.Find("Bip001").gameObject;

		// A saved companion is restored only when nowAnimal is non-empty and sportMode is
		// negative.
		if(dataSet.nowAnimal.Length>0&&dataSet.sportMode<0){
			SetNewAnimal(dataSet.nowAnimal);
		}

		transform.rotation=Quaternion.Euler(0f,dataSet.warpAngle,0f);

		hpBar=GameObject.Find("hpBar").GetComponent("Slider") as Slider;
		mpBar=GameObject.Find("mpBar").GetComponent("Slider") as Slider;
	
		hpText=GameObject.Find("battle_hpText").GetComponent("Text") as Text;
		mpText=GameObject.Find("battle_mpText").GetComponent("Text") as Text;
	
		maxHp=dataSet.maxHP;
		maxMp=dataSet.maxMP;
	
		hpText.text=Mathf.Floor(dataSet.nowHp)+"/"+maxHp;
		mpText.text=Mathf.Floor(dataSet.nowMp)+"/"+maxMp;

		// warpAngle is applied once above and then cleared, so the next scene load does not reuse
		// it.
		dataSet.warpAngle=0f;

		if(dataSet.birding){
			SetBird();
		}

		setting=true;
	}
	
	// Update is called once per frame
	void Update () {
		// The camera is looked up again if it has been destroyed, then placed at the stored offset
		// without turning.
		if(!cameraDontMove){
			if(mainCamera==null){
			mainCamera=GameObject.Find("mainCamera").gameObject;
		}
		
		mainCamera.transform.position=transform.position+cameraPosR;
		}

		if(!eventing){
			// Arrival counts within 0.1 units. Outside auto play it switches to idle and sets
			// waitIdleMotion, which ReleaseIdleMotion clears 0.2 s later.
			if(Vector3.Distance(transform.position,agent.destination)<0.1f){
				
				if(commandMoving&&!playCenter.autoPlay){

					waitIdleMotion=true;

					Animate("idle",0.2f);
					
					if(animal){
						animal.GetComponent<Animation>().CrossFade("idle",0.2f);
					}
					commandMoving=false;
					Invoke ("ReleaseIdleMotion",0.2f);
				}
			}else{
				//アニマルがついてくる

				if(animal&&!ridingMode){

					// While the player moves, a walking companion's agent targets the player. The
					// 0.7 stopping distance set when it was attached keeps it from walking into
					// the player.
					patAgent.destination=transform.position;
				}
			}
		
		}else{//イベント中

			if(attacking){
				if(attackStep<3){

					if(attackStep==0){
						// The player collider and the enemy's agent are disabled so that the dash
						// can pass close to the enemy without being blocked; step 4 turns both
						// back on.
						GetComponent<CapsuleCollider>().enabled=false;
						if(warriorObj){
							warriorObj.GetComponent<NavMeshAgent>().enabled=false;
						}
						// Step 0 waits until the attackJump state starts a transition. An animal
						// dash has no jump, so it moves to step 1 at once.
						if(animator.IsInTransition(0)||animalDash){
							attackStep=1;
						}
					}else if(attackStep==1){

						// With no enemy object, dist stays at 1.2, so only the decay of dashDist
						// can end the dash.
						float dist=1.2f;

						if(warriorObj){
							dist=Vector3.Distance(transform.position,attackDestination);
							if(pastDist==0f){
								pastDist=dist;
							}
						}

						// The dash stops when its speed falls below 1, within 0.5 of the target,
						// or once the distance grows again after overshooting. Starting at 10,
						// 10×0.9^n first drops below 1 at n=22 frames.
						if(dashDist<1f||dist<0.5f||dist>pastDist){
							pastDist=0f;
							attackStep=2;
						}else{
							transform.position=transform.position+
								transform.TransformDirection(Vector3.forward)*dashDist*Time.deltaTime;
							dashDist=dashDist*0.9f;
							pastDist=dist;
						}
					}else{
						// The hit lands once, on the next transition. In pandaMode each hit also
						// raises the stored attackPoint by 1.
						if(animator.IsInTransition(0)||animalDash){
							playCenter.nowEventPoint.GetComponent<FieldEvent>().SendAttackDamage(dashAttackDamage);

							if(playCenter.nowEventPoint.GetComponent<FieldEvent>().pandaMode){
								dataSet.attackPoint++;
								GreenText(dataSet.GetUIText(39)+"+1");
							}

							if(animal){
								if(animal.transform.Find("dashEffect")){
									animal.transform.Find("dashEffect").GetComponent<ParticleSystem>().Stop();
								}
							}

							// The agent is re-enabled now so that ToIniBattlePos can set a
							// destination 1 s later; step 3 does nothing in the meantime.
							GetComponent<NavMeshAgent>().enabled=true;

							Invoke ("ToIniBattlePos",1f);
							attackStep=3;
						}
					}
				}else if(attackStep==4){

					// When the return run arrives, colliders are restored, the camera is frozen,
					// the agent is stopped and the player turns to face the enemy. attackStep 0
					// then allows the next attack.
					if(agent.remainingDistance==0f){

						GetComponent<CapsuleCollider>().enabled=true;
						if(warriorObj){
							warriorObj.GetComponent<NavMeshAgent>().enabled=true;
						}

						cameraDontMove=true;
						agent.speed=0f;

						Animate("idle_battle",0f);
						if(warriorObj){
							LookAtRotate(warriorObj.transform.position);
						}
						attacking=false;
						animalDash=false;
						attackStep=0;
					}
				}
			}
		}

		// f is the current yaw minus the yaw toward the target, in −360 to 360. Between 1 and 180
		// the player turns at −400°/s, and above 180 at +400°/s. Anything else snaps with LookAt:
		// for example, yaw 10 toward 350 gives −340, which snaps at once.
		if(lookRotation){
			
			float f=transform.rotation.eulerAngles.y-
				Quaternion.LookRotation(lookRotationTargetPos-transform.position).eulerAngles.y;
			if(f>1f&&f<=180f){
				transform.Rotate(0f,-400f*Time.deltaTime,0f);
			}else if(f>180f){
				transform.Rotate(0f,400f*Time.deltaTime,0f);
			}else{
				lookRotation=false;
				transform.LookAt(lookRotationTargetPos);
			}
			
		}

		// The floating damage text is detached, moved to the player's screen point 0.1 above, and
		// reattached under playCenter.mother every frame, so it tracks the player.
		if(dText){
			dText.transform.SetParent(null);
			Vector2 screenPos=mainCamera.camera.WorldToScreenPoint(transform.position+new Vector3(0f,0.1f,0f));
			dText.GetComponent<RectTransform>().anchoredPosition=screenPos;
			dText.transform.SetParent(playCenter.mother.transform);
		}

		if(dText2){
			dText2.transform.SetParent(null);
			Vector2 screenPos=mainCamera.camera.WorldToScreenPoint(transform.position+new Vector3(0f,-0.1f,0f));
			dText2.GetComponent<RectTransform>().anchoredPosition=screenPos;
			dText2.transform.SetParent(playCenter.mother.transform);
		}

		// The walking companion plays run while its agent wants to move and idle otherwise.
		if(!ridingMode&&animalMode&&!eventing){
			if(animal){
				if(animal.GetComponent<NavMeshAgent>()){
					if(animal.GetComponent<NavMeshAgent>().desiredVelocity.magnitude>0f){
						animal.GetComponent<Animation>().CrossFade("run",0.2f);
					}else{
						animal.GetComponent<Animation>().CrossFade("idle",0.2f);
					}
				}
			}
		}
	}

	/// <summary>
	/// This runs after animation, so the riding position set here is not overwritten by the bone's
	/// animated pose.
	/// </summary>
	void LateUpdate(){
		//動物と一緒に動くとき

		if(animalMode&&ridingMode){
			playerBipe.transform.position=ridingPoint.transform.position;
		}
	}
	
	void LookAtRotate(Vector3 pos){
		lookRotationTargetPos=pos;
		lookRotation=true;
	}

	/// <summary>
	/// Smog is emitted for any name containing walk or run. On foot, switch 83 swaps run for run_3.
	/// A time of 0 plays the state at once; otherwise a crossfade runs only when the name differs
	/// from the current one. When riding, the player uses riding or run_riding, and the companion
	/// crossfades to s, with idle names reduced to "idle", only if it has that clip.
	/// </summary>
	public void Animate(string s,float time){
		
		if(s.Contains("walk")||s.Contains("run")){
			smog.enableEmission=true;
		}else{
			smog.enableEmission=false;
		}
		
		
		if(!ridingMode){
			if(s=="run"&&dataSet.switchList[83]){
				s="run_3";
			}
			
			if(time!=0f){
				//いきなりではなくなめらかに切り替える場合	
				if(nowAnimationName!=s){
					animator.CrossFade(s,time);
				}
			}else{
				//ダッシュ時などは即時切り替え
				animator.Play(s);
			}

			if(s.Contains("idle")){
				if(animal){
					animal.GetComponent<Animation>().CrossFade("idle",0.2f);
				}
			}

			nowAnimationName=s;
		}else{
			if(nowAnimationName!=s){
				if(s.Contains("idle")){
					s="idle";
					animator.CrossFade("riding",0.5f);
				}else if(s.Contains("run")||s.Contains("walk")){
					animator.CrossFade("run_riding",0.2f);
				}



				if(animal.GetComponent<Animation>().GetClip(s)){
					animal.GetComponent<Animation>().CrossFade(s,time);
				}
			}
			nowAnimationName=s;
		}

	}

	public float registeredDamage;

	public string registeredSound;

	/// <summary>
	/// registeredDamage is spent on the first particle hit and then zeroed, so later particles from
	/// the same attack do no damage. The enemy turn is handed back 0.5 s later.
	/// </summary>
	void OnParticleCollision() {
		if(dataSet.nowHp>0f&&registeredDamage>0f){
			dataSet.PlaySound(registeredSound);
			GetDamage(registeredDamage);
			registeredDamage=0f;
			Invoke("EnemyEndTurn",0.5f);
		}
	}

	void EnemyEndTurn(){
		playCenter.nowEventPoint.SendMessage("TurnOperateBattle");
	}

	/// <summary>
	/// The run state follows switch 83, like Animate. Setting attackStep to 4 lets Update detect
	/// arrival back at the start point.
	/// </summary>
	void ToIniBattlePos(){
		if(!dataSet.switchList[83]){
			animator.Play("run");
		}else{
			animator.Play("run_3");
		}
		agent.speed=runSpeed;
		agent.destination=iniBattlePos;
		attackStep=4;
	}

	 
	/// <summary>
	/// Damage is attackPoint+6. With punchCritical, Random.Range(0,100) below 40, a 40% chance,
	/// triples it: attackPoint 10 gives 16, or 48 on a critical.
	/// </summary>
	public void attackMotion(GameObject target){

		playCenter.nowEventPoint.GetComponent<FieldEvent>().animalTurnChecking=true;

		cameraDontMove=false;
		dashDist=iniDashDist;
		
		GetComponent<NavMeshAgent>().enabled=false;

		playCenter.ShowMiniTalkBox(gameObject,dataSet.fieldEventTalk_txt[2]);
		transform.LookAt(target.transform.position);
		attacking=true;


		dashAttackDamage=dataSet.attackPoint+6;

		if(punchCritical){
			int r=UnityEngine.Random.Range(0,100);
			if(r<40){
				dashAttackDamage=dashAttackDamage*3f;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warrior.criMessage=true;
			}
		}

		iniBattlePos=transform.position;

		warriorObj=playCenter.nowEventPoint.GetComponent<FieldEvent>().obj;
		// The target point is four fifths of the way to the enemy. For example, player at x=0 and
		// enemy at x=5 give x=4, which stops short of the enemy.
		attackDestination=(transform.position+4f*warriorObj.transform.position)/5f;

		animator.Play("attackJump");

		if(ridingMode){
			animal.GetComponent<Animation>().Play("run");//テキトウ
		}
	}

	bool punchCritical;

	/// <summary>
	/// Damage is the given aPower, with the same 40% triple. animalDash lets steps 0 and 2 proceed
	/// without waiting for the player's animator.
	/// </summary>
	public void AnimalDashAttack(GameObject target,float aPower){
		cameraDontMove=false;
		dashDist=iniDashDist;
		
		agent.enabled=false;
		
		dashAttackDamage=aPower;

		if(punchCritical){
			int r=UnityEngine.Random.Range(0,100);
			if(r<40){
				dashAttackDamage=dashAttackDamage*3f;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().warrior.criMessage=true;
			}
		}
		

		playCenter.ShowMiniTalkBox(gameObject,dataSet.fieldEventTalk_txt[2]);
		transform.LookAt(target.transform.position);
		attacking=true;
		iniBattlePos=transform.position;
		animal.GetComponent<Animation>().Play("run");

		warriorObj=playCenter.nowEventPoint.GetComponent<FieldEvent>().obj;
		attackDestination=(transform.position+4f*warriorObj.transform.position)/5f;

		animalDash=true;
	}

	public bool animalChangeNoInfoPop;

	/// <summary>
	/// When replacing a companion, popup 45 is shown; when adding the first one, 46. Either shows
	/// only after SetStart has finished. A scene object named by id is reused; otherwise the prefab
	/// is loaded. Renaming it to myAnimal means a later Find(id) does not find it again.
	/// </summary>
	public void SetNewAnimal(string id){
		//動物が変わったらとりあえず動物は消しとく
		if(!animalChangeNoInfoPop){
			if(animal){

				Destroy(animal);
				if(setting){
					playCenter.ShowInfoPopWindow(45);
				}
			}else{
				if(setting){
					playCenter.ShowInfoPopWindow(46);
				}
			}
		}

		if(GameObject.Find(id)){
			animal=GameObject.Find(id).gameObject;
		}else{
			animal=Instantiate
				((Resources.Load("Play/Warrior/"+id)as GameObject),
				               transform.position,transform.rotation)as GameObject;
		}

		animal.name="myAnimal";

		animal.AddComponent("Warrior");
		animal.GetComponent<Warrior>().SetStat(id);

		// A riding companion is parented to the player with its Warrior disabled, and the player's
		// bone sits on ridingPoint. Otherwise the companion is placed 0.4 units behind and gets a
		// follow agent and Pat.
		if(animal.GetComponent<Warrior>().ridingAnimal){
			ridingMode=true;

			ridingPoint=animal.transform.Find("ridingPoint").gameObject;

			playerBipe.transform.position=ridingPoint.transform.position;
		}else{

			animal.transform.position=animal.transform.position+
				transform.TransformDirection(Vector3.back)*0.4f;



			ridingMode=false;

			// Only the walking branch resets runSpeed here; the switch below may still override it
			// for either kind.
			runSpeed=iniRunSpeed;

			ridingPoint=null;
		}

		if(ridingMode){
			animal.GetComponent<Warrior>().enabled=false;
			animal.GetComponent<Animation>().Play("idle");
			animal.transform.SetParent(transform);

			GetComponent<Animator>().Play("riding");
		}else{
			if(animal.GetComponent<NavMeshAgent>()==null){
				animal.AddComponent("NavMeshAgent");
			}

			animal.GetComponent<NavMeshAgent>().radius=0.1f;
			animal.GetComponent<NavMeshAgent>().speed=1.5f;
			animal.GetComponent<NavMeshAgent>().acceleration=15f;
			animal.GetComponent<NavMeshAgent>().angularSpeed=1200f;
			animal.GetComponent<NavMeshAgent>().height=0.3f;
			animal.GetComponent<NavMeshAgent>().stoppingDistance=0.7f;

			patAgent=animal.GetComponent<NavMeshAgent>();

			animal.AddComponent("Pat");
		}
		
		animalMode=true;

		// The previous animal's bonuses are cleared before the new one's are set.
		animalUpDef=0;
		// These bonuses are recalculated for the new id. For example, warrior_49 gives
		// 1.2×1.8=2.16 run speed, and warrior_52 with 23 spell points gives floor(4.6)=4.
		animalAttackEffect=0f;
		animalUpSpellPoint=0;
		patAgilityEffect2=0;

		//この属性に合わせてスキル修正あり
		switch(id){
		case "warrior_0":
			runSpeed=iniRunSpeed*1.4f;
			break;
			
		case "warrior_51":
			runSpeed=iniRunSpeed*1.1f;
			animalUpDef=30;
			animalAttackEffect=85f;

			break;
			
		case "warrior_49":
			runSpeed=iniRunSpeed*1.8f;
			patAgilityEffect2=dataSet.agility;
			break;
			
		case "warrior_34":
			animalUpDef=iniDef*0.5f;
			break;
		
		case "warrior_52":
			animalUpSpellPoint=Mathf.Floor(dataSet.spellPoint*0.2f);
			break;
		case "warrior_14":
			runSpeed=iniRunSpeed*1.2f;
			animalUpDef=iniDef*0.2f;
			break;
		// Shrinking applies only while the x scale is above 0.5, so re-adding the same companion
		// does not shrink it again.
		case "warrior_3":
			if(animal.transform.localScale.x>0.5f){
				animal.transform.localScale=animal.transform.localScale*0.45f;
			}
			break;
		}



	
	}
	
	/// <summary>
	/// The given object becomes a walking follower with the same agent settings as SetNewAnimal,
	/// but no stat bonuses or riding check.
	/// </summary>
	public void SetAnimlFollow(GameObject ts){
		
		if(ts.GetComponent<NavMeshAgent>()==null){
			ts.AddComponent("NavMeshAgent");
		}
		
		ts.GetComponent<NavMeshAgent>().radius=0.1f;
		ts.GetComponent<NavMeshAgent>().speed=1.5f;
		ts.GetComponent<NavMeshAgent>().acceleration=15f;
		ts.GetComponent<NavMeshAgent>().angularSpeed=1200f;
		ts.GetComponent<NavMeshAgent>().height=0.3f;
		ts.GetComponent<NavMeshAgent>().stoppingDistance=0.7f;
		
		
		animal=ts;
		animal.AddComponent("Pat");
		
		animalMode=true;

		patAgent=ts.GetComponent<NavMeshAgent>();
	}
	
	/// <summary>
	/// The companion is unparented and forgotten, not destroyed. Clearing animalMode stops Update
	/// and LateUpdate from driving it. def is left as it is.
	/// </summary>
	public void SetOffAnimal(){
		
		if(animalMode){
			
			runSpeed=iniRunSpeed;
			attackPoint=iniAttackPoint;
			animalUpDef=0;
			animalUpSpellPoint=0;
			patAgilityEffect2=0;
			agility=iniAgility;

			animal.transform.SetParent(null);
			
			animalMode=false;
			ridingMode=false;
			
			animal=null;
			
			animalAttackEffect=0f;
		}
	}

	Vector3 attackDestination;

	float pastDist;

	void ReleaseIdleMotion(){
		waitIdleMotion=false;
	}

	/// <summary>
	/// Move orders are dropped during the post-arrival pause and while the agent is disabled for a
	/// dash.
	/// </summary>
	public void MoveToPoint(Vector3 vp){

		if(!waitIdleMotion){
			if(agent.enabled){
				agent.speed=runSpeed;

				if(agent.speed<runSpeed){
					Animate ("walk",0.2f);
				}else{
					Animate("run",0.2f);
				}

				agent.destination=vp;
				commandMoving=true;
			}
		}
	}
	
	/// <summary>
	/// The bars take fractions of the maximum: 45 HP of 90 gives 0.5 and the text "45/90".
	/// </summary>
	public void SetMPHPBar(){
		
		hpBar.value=dataSet.nowHp/dataSet.maxHP;
		hpText.text=Mathf.Floor(dataSet.nowHp)+"/"+dataSet.maxHP;

		mpBar.value=dataSet.nowMp/dataSet.maxMP;
		mpText.text=Mathf.Floor(dataSet.nowMp)+"/"+dataSet.maxMP;
	}
	
	public void StopMoving(){
		agent.destination=transform.position;
		agent.speed=0f;
		Animate("idle",0.2f);
	}
	
	public void RestartMoving(){
		agent.speed=runSpeed;
		
		Animate("idle",0.2f);
	}

	/// <summary>
	/// HP is clamped at 0 and the bars are refreshed; this path does not start the defeat handling
	/// in GetDamage.
	/// </summary>
	public void SpendHp(float shp){
		dataSet.nowHp=dataSet.nowHp-shp;
		if(dataSet.nowHp<0){
			dataSet.nowHp=0;
		}
		SetMPHPBar();
	}

	public void EndEventAndRestartFinding(){

		agent.speed=runSpeed;
		
		// In auto play the reached waypoint is dropped and a random remaining one picked. A
		// destroyed entry is dropped and the pick is made again; with none left no destination is set.
		if(playCenter.autoPlay){//自動歩行時に動的に目的地を指定
			agent.speed=runSpeed;
			wayPointList.RemoveAt(nowDestNum);
			
			nowDestNum=Random.Range(0,wayPointList.Count);
			
			while(wayPointList.Count>0&&!wayPointList[nowDestNum]){
			
				wayPointList.RemoveAt(nowDestNum);
				nowDestNum=Random.Range(0,wayPointList.Count);
			}
			if(wayPointList.Count>0){
			
				agent.destination=wayPointList[nowDestNum].transform.position;
			}
		}
		
		// Clearing eventing returns Update to field movement and companion following.
		cameraDontMove=false;
		eventing=false;
	}

	public bool spiritMode;

	GameObject warriorObj;

	/// <summary>
	/// The avoid roll succeeds when Random.Range(0,100) falls below 25 plus a bonus. The bonus
	/// grows as enemy power minus def minus twice agility shrinks relative to maxHP. For example,
	/// with maxHP 90 and power 60, def 10, agility 5, the margin is 40: that is above 18 but not
	/// 45, so the bonus is 7 and the miss chance is 32%.
	/// </summary>
	public void GetDamage(float p){

		bool missed=false;

		bool pandaSameTime=playCenter.nowEventPoint.GetComponent<FieldEvent>().pandaMode;
	
		if(avoidEnabled){
			int r=Random.Range(0,100);
			int r2=25;
			int r2_;

			float ld=playCenter.nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().power-dataSet.def-dataSet.agility*2f;

			if(ld>dataSet.maxHP*0.5f){
				r2_=0;
			}else if(ld>dataSet.maxHP*0.2f){
				r2_=7;
			}else if(ld>dataSet.maxHP*0.1f){
				r2_=15;
			}else{
				r2_=25;
			}

			if(r<r2+r2_){
				missed=true;
			}
		}

		if(!missed){
		
		//def+animaldef+skillupdef
		float lDam=p-Mathf.Floor(dataSet.def+skillUpDef+animalUpDef
		                         +dataSet.readConStat(dataSet.def));
		// Below 3 the damage becomes Random.Range(1,3), which is 1 or 2; otherwise 0 to 2 is
		// added. For example, p=20 against a defence total of 12.7, floored to 12, gives 8 to 10.
		if(lDam<3f){
			lDam=Random.Range(1,3);
		}else{
			lDam=lDam+Random.Range(0,3);
		}

		dataSet.nowHp=dataSet.nowHp-lDam;
		dText=Instantiate((Resources.Load("UIPanel/damageText")as GameObject),
		                          transform.position,Quaternion.identity)as GameObject;

		// The text shows the damage rounded to one decimal place.
		dText.transform.Find("Panel/damageText").GetComponent<Text>().text=(Mathf.Round(lDam*10f)*0.1f).ToString();

		dText.transform.SetParent(playCenter.mother.transform);
		Vector2 screenPos=mainCamera.camera.WorldToScreenPoint(transform.position+new Vector3(0f,0.1f,0f));

		dText.GetComponent<RectTransform>().anchoredPosition=screenPos;

		dText.transform.localScale=dText.transform.localScale*playCenter.multiRatio;

		// reflect2On is set before the reflected call, so the damage is sent back only while that
		// flag is still false.
		if(playCenter.nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().reflector2){
			if(!playCenter.reflect2On){
				playCenter.reflect2On=true;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().obj.GetComponent<Warrior>().GetDamage(lDam);
			}
		}

		// At 0 HP in pandaMode the battle just ends. Otherwise robeProtect revives the player once
		// at floor(maxHP×0.5); without it, the player loses and is sent home.
		if(dataSet.nowHp<=0){
			if(!pandaSameTime){

				if(robeProtect){
					//ケープ持ちのダメージ判定
					dataSet.nowHp=Mathf.Floor(dataSet.maxHP*0.5f);
					
					Instantiate((Resources.Load("Effect/recoverEffect")as GameObject),
					            transform.position,Quaternion.identity);
					
					dataSet.PlaySound("warp_1");
					robeProtect=false;

				}else{
					dataSet.nowHp=0f;
					playCenter.ShowTalkWindow(dataSet.fieldEventTalk_txt[47],"heroin_crisis");
					dataSet.loseReturn=true;
					playCenter.GoHome();
				
				//家に帰っちゃう
				}
			}else{
				dataSet.nowHp=0f;
				playCenter.nowEventPoint.GetComponent<FieldEvent>().EndBattle();

				dataSet.nowHp=0f;
			}
		}

		// The counter is decremented only on hits that land, so a missed attack leaves the defence
		// bonus in place.
		if(skillUpDefTimes>0){
			skillUpDefTimes=skillUpDefTimes-1f;
			if(skillUpDefTimes==0){

				if(defRingEffect){
					Destroy(defRingEffect);
				}

				skillUpDef=0;
				}
			}
		}else{
			// On a miss, HP is unchanged. The text is placed by Update on the following frames.
			dText=Instantiate((Resources.Load("UIPanel/damageText")as GameObject),
			                  transform.position,Quaternion.identity)as GameObject;
			dText.transform.Find("Panel/damageText").GetComponent<Text>().text="MISS!";
			dText.transform.SetParent(playCenter.mother.transform);
			dText.transform.localScale=dText.transform.localScale*playCenter.multiRatio;
		}


		// In pandaMode every enemy attack, hit or miss, raises the stored def by 0.5.
		if(pandaSameTime){
			dataSet.def+=0.5f;
			GreenText(dataSet.GetUIText(40)+"+0.5");
		}

		SetMPHPBar();
	}

	/// <summary>
	/// Same floating-text prefab as damage, tinted pale green and placed 0.1 below the player;
	/// Update keeps it there.
	/// </summary>
	public void GreenText(string s){
		dText2=Instantiate((Resources.Load("UIPanel/damageText")as GameObject),
		                  transform.position,Quaternion.identity)as GameObject;
		dText2.transform.Find("Panel/damageText").GetComponent<Text>().text=s;

		dText2.transform.Find("Panel/damageText").GetComponent<Text>().color=new Color(0.9f,1f,0.6f,1f);
		dText2.transform.SetParent(playCenter.mother.transform);

		Vector2 screenPos=mainCamera.camera.WorldToScreenPoint(transform.position+new Vector3(0f,-0.1f,0f));
		
		dText2.GetComponent<RectTransform>().anchoredPosition=screenPos;
		
		dText2.transform.localScale=dText2.transform.localScale*playCenter.multiRatio;
	}

	bool robeProtect;

	/// <summary>
	/// An existing bird is moved back to birdPoint rather than created again; either way it is
	/// parented to the player.
	/// </summary>
	public void SetBird(){

		if(bird==null){
			bird=Instantiate((Resources.Load("Play/Warrior/warrior_2")as GameObject),
			               transform.Find("birdPoint").transform.position,transform.rotation)as GameObject;
		}else{
			bird.transform.position=transform.Find("birdPoint").transform.position;
		}

		bird.transform.SetParent(transform);
		bird.name="bird";

		dataSet.birding=true;
	}

	/// <summary>
	/// Only one ring exists at a time; GetDamage removes it when skillUpDef expires.
	/// </summary>
	public void DefRingEffect(){
		//防御力アップ。

		if(defRingEffect==null){
			defRingEffect=Instantiate((Resources.Load("Play/defRing")as GameObject),
			               transform.position+new Vector3(0f,0.2f,0f),Quaternion.identity)as GameObject;

			defRingEffect.transform.SetParent(transform);

			defRingEffect.name="defRingEffect";
		}
	}

	public void AgilityRingEffect(){
		if(agilityRingEffect==null){
			agilityRingEffect=Instantiate((Resources.Load("Play/agilityRing")as GameObject),
			                          transform.position+new Vector3(0f,0.12f,0f),Quaternion.identity)as GameObject;
			
			agilityRingEffect.transform.SetParent(transform);
			
			agilityRingEffect.name="agilityRingEffect";
		}
	}

	public void DestroyEffect(){

		if(defRingEffect){
			Destroy(defRingEffect);
		}

		if(agilityRingEffect){
			Destroy(agilityRingEffect);
		}
	}

	/// <summary>
	/// Each equipment slot is checked for one item id. These flags are only ever set here;
	/// robeProtect is cleared after it saves the player once.
	/// </summary>
	public void BattleStart(){
		if(dataSet.equipList[0]=="equip-0-a"){
			playCenter.nowEventPoint.GetComponent<FieldEvent>().magicCritical=true;
		}

		if(dataSet.equipList[1]=="equip-1-a"){
			avoidEnabled=true;
		}

		if(dataSet.equipList[2]=="equip-2-a"){
			robeProtect=true;
		}

		
		if(dataSet.equipList[3]=="equip-3-a"){
			punchCritical=true;
		}


			
		if(dataSet.equipList[4]=="equip-4-a"){
			playCenter.nowEventPoint.GetComponent<FieldEvent>().magicCritical2=true;
		}
	}
	
}
