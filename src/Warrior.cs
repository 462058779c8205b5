/*
 * Drives one creature in a turn-based field battle, from loading its stats to acting on its turn
 * and taking damage. SetStat reads its stats and behaviour flags from the warrior XML row, and
 * Start caches the player, nav agent, camera and HP-bar parent. The FieldEvent calls CheckTurn
 * each turn, which picks an action by ID and ends in a heal, a buff or Attack. Attack leads to
 * either a dash (Dash, then Update moving forward, then AttackShake, then ToIniPos) or magic
 * (FireMagic, immediate or by projectile). Projectile damage waits in the target's
 * registeredDamage fields until OnParticleCollision applies it. Control returns to the FieldEvent
 * through NextBattleTurn, EndTurn or EndBattle, and all timing uses Invoke with method-name
 * strings.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// CheckTurn, Attack and UsePat need both SetStat (myID, playCenter, flags, stats) and Start
/// (agent, player, camera) to have run.
/// </summary>
public class Warrior : MonoBehaviour {
	public float lossChance;

	public float maxHp;
	/// <summary>
	/// Current HP, kept between 0 and maxHp by GetDamage and MyHeal; any value left under 1 after a
	/// hit becomes 0.
	/// </summary>
	public float hp;
	public float power;
	public float agility;
	/// <summary>
	/// Subtracted from incoming damage in GetDamage before the random bonus is added.
	/// </summary>
	public float def;
	/// <summary>
	/// Sound key played by PlayLossSound after a knockout; "-" means silent.
	/// </summary>
	string outSound;
	/// <summary>
	/// Index into dataSet.fieldEventTalk_txt for the talk bubble shown when a dash attack starts.
	/// </summary>
	int talkNum_1;

	Animation animator;
	NavMeshAgent agent;

	Player_play player;

	private bool runAway;
	/// <summary>
	/// Return point for ToIniPos, overwritten with the current position at the start of every dash
	/// attack.
	/// </summary>
	private Vector3 iniPos;

	private DataSet dataSet;

	/// <summary>
	/// True while running back to iniPos; Update clears it when the agent's remaining distance
	/// reaches 0.
	/// </summary>
	private bool toIniPos;
	public FieldEvent motherPoint;

	private PlayCenter playCenter;

	private GameObject playerObj;

	private bool dashing;
	
	/// <summary>
	/// Per-frame forward step while dashing, multiplied by 0.95 each frame. From 0.08 it falls
	/// below 0.05 after 10 frames, moving about 0.64 units in total, so the reach depends on frame
	/// rate, not time.
	/// </summary>
	private float dashDist;
	
	private float maxDashDist=0.08f;
	private Camera mainCamera;

	/// <summary>
	/// Must be assigned before GetDamage, MyHeal or GreenText run, because they use it without a
	/// null check.
	/// </summary>
	public GameObject hpBar;
	/// <summary>
	/// Transform of "SubPanel"; SetHpBarPos puts the HP bar back under it after repositioning.
	/// </summary>
	private Transform motherTransform;

	public bool animal;
	public bool ridingAnimal;

	private bool lookRotation;
	private Vector3 lookRotationTargetPos;

	/// <summary>
	/// Once true, Update skips all battle work and only destroys this object when the agent is
	/// within 2 units of its destination.
	/// </summary>
	public bool runningAway;

	public bool autoBattle;
	public bool noneBattle;
	public bool usingBattle;

	/// <summary>
	/// Chooses the per-ID branches in CheckTurn, UsePat and GetDamage.
	/// </summary>
	private string myID;
	/// <summary>
	/// Set by CheckTurn; when null, every attack path hits the player with power instead of a
	/// warrior with myPower.
	/// </summary>
	private GameObject targetWarrior;

	/// <summary>
	/// Damage dealt to targetWarrior. It is set per action in CheckTurn and zeroed by AttackShake
	/// after a melee hit.
	/// </summary>
	private float myPower;

	/// <summary>
	/// Agent stopping distance saved before a dash (which sets 0.1) and restored by Update when the
	/// return trip ends.
	/// </summary>
	private float iniStopDistance;

	/// <summary>
	/// One-shot flag: the next GetDamage shows the critical text and then clears it.
	/// </summary>
	public bool criMessage;

	public GameObject motehrObj;

	private bool magicAttack;

	/// <summary>
	/// Damage multiplier set by GetAttackType and reset to 1 at the end of every GetDamage call
	/// that finds hp above 0.
	/// </summary>
	private float typeDamageRate=1f;

	private bool ice;

	/// <summary>
	/// Comma pair from the XML: element 0 is the prefab under Resources/Magic, element 1 is the
	/// sound key.
	/// </summary>
	private string magicName;
	/// <summary>
	/// magicTiming is the delay from Attack to FireMagic; endTiming is the delay from FireMagic to
	/// EndTurn.
	/// </summary>
	private float magicTiming=0.7f;
	private float endTiming=2f;

	/// <summary>
	/// Three comma parts, one per circle layer, read in Attack; a part containing '#' names its own
	/// texture.
	/// </summary>
	private string magicCircle;

	private bool shooter;

	/// <summary>
	/// Pending hits are applied one per particle collision: registeredDamage comes from a shooter's
	/// bullet and registeredDamage2 from the spirit ball. registeredDamage3 is set by the
	/// warrior_52 branch of CheckTurn and cleared by AttackShake. Turn handoff waits while the
	/// first two are nonzero.
	/// </summary>
	public float registeredDamage;
	public string registeredSound;
	public float registeredDamage2;
	public string registeredSound2;
	public float registeredDamage3;

	/// <summary>
	/// When set, the next GetDamage that finds hp above 0 schedules EndSpiritTurn once and clears
	/// the flag.
	/// </summary>
	public bool endTurnOn;

	private bool spiritAutoAttack;

	/// <summary>
	/// Lets EndTurn go ahead even while FieldEvent.battleAction is true; it is set just before a
	/// scheduled or direct EndTurn and cleared by EndTurn.
	/// </summary>
	private bool autoEndTiming;

	public bool dieOK;

	/// <summary>
	/// reflector returns hits whose damageType is "magic" to the player; reflector2 returns one hit
	/// for as long as playCenter.reflect2On stays false.
	/// </summary>
	private bool reflector;
	public bool reflector2;

	/// <summary>
	/// Turns on the scripted cycle in Attack; battlePatternNum is the step of that cycle.
	/// </summary>
	private bool patternBattle;
	private int battlePatternNum;

	/// <summary>
	/// Set by callers before GetDamage and cleared inside it, so it only affects the next hit.
	/// </summary>
	public string damageType;
	
	// Use this for setup
	public void SetStat(string id){
		myID=id;//自らのIDを確立
		
		dataSet=GameObject.Find ("DataSet").GetComponent<DataSet> ();
		List<string> stat_1 = dataSet.readXML (dataSet.warriorListXML, "id,"+id+",hp,def,power,agility,outSound,talkNum,pat,magicID,magicCircle");//ステータスをXMLから持ってくる
		
		magicName = stat_1[7];

		// A pat value containing "magic" must have at least four comma parts, with parts 2 and 3
		// as floats; for example "magic,a,0.5,3" gives magicTiming 0.5 and endTiming 3. Otherwise
		// Parse or the index throws.
		if (stat_1[6].Contains("magic")) {
			magicTiming=float.Parse(stat_1[6].Split(',')[2]);
			endTiming=float.Parse(stat_1[6].Split(',')[3]);
		}

		magicCircle = stat_1 [8];

		// The flag tests are case-sensitive substring tests, so one pat string can turn on several
		// flags; "ridingPat" does not match "pat" and is checked first.
		if(stat_1[6].Contains("ridingPat")){
			animal = true;
			ridingAnimal=true;
		}else if(stat_1[6].Contains("pat")){
			animal = true;
		}
		
		if(stat_1[6].Contains("magic")){
			magicAttack=true;
		}

		if(stat_1[6].Contains("ice")){
			ice=true;
		}

		if(stat_1[6].Contains("shooter")){
			shooter=true;
		}

		if(stat_1[6].Contains("reflector1")){
			reflector=true;
		}

		if(stat_1[6].Contains("reflector2")){
			reflector2=true;
		}

		if(stat_1[6].Contains("newPattern")){
			patternBattle=true;
			battlePatternNum=0;
		}
		
		if(stat_1[6].Contains("autoBattle")){
			autoBattle=true;
		}
		if(stat_1[6].Contains("noneBattle")){
			noneBattle=true;
		}

		if(stat_1[6].Contains("usingBattle")){
			usingBattle=true;
		}

		// float.Parse and int.Parse throw on empty or non-numeric cells, leaving the rest of the
		// setup undone.
		maxHp=float.Parse(stat_1[0]);//maxHPを確定
		hp = maxHp;//currentHPを最大HPに
		def=float.Parse(stat_1[1]);
		power = float.Parse (stat_1 [2]);
		agility = float.Parse (stat_1 [3]);
		outSound = stat_1 [4];
		talkNum_1 = int.Parse(stat_1 [5]);

		playCenter=GameObject.Find ("PlayCenter").GetComponent<PlayCenter>();

		// A creature whose ID is already in dataSet.myAnimals is removed, along with its event
		// object, while that event's step is below 2. Destroy happens at the end of the frame, so
		// the loop and the method still finish.
		if(animal && motehrObj!=null){
			if(motehrObj.GetComponent<FieldEvent>().step<2){
				for(int i=0;i<dataSet.myAnimals.Count;i++){
					if(myID==dataSet.myAnimals[i]){
						Destroy(motehrObj);
						Destroy(this.gameObject);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the legacy Animation component if present, otherwise Animator, so the object needs one
	/// of the two.
	/// </summary>
	void AniPlay(string s){
		if (GetComponent<Animation> ()) {
			GetComponent<Animation> ().Play (s);
		} else {
			GetComponent<Animator>().Play(s);
		}
	}

	void AniCrossFade(string s,float t){
		if (GetComponent<Animation> ()) {
			GetComponent<Animation> ().CrossFade (s,t);
		} else {
			GetComponent<Animator>().CrossFade(s,t);
		}
	}

	// Use this for initialization
	void Start () {
		// Requires scene objects named "player", "DataSet", "mainCamera" and "SubPanel"; Find
		// returns null for a missing one and the following access throws.
		playerObj=GameObject.Find("player").gameObject;
		player=playerObj.GetComponent<Player_play>();

		dataSet=GameObject.Find ("DataSet").GetComponent<DataSet> ();
		
		if(GetComponent<Animation>()){
			animator = GetComponent<Animation> ();
		}
		AniPlay("idle");
		agent = GetComponent<NavMeshAgent> ();
		iniPos = this.transform.position;
		
		if(agent){
			// Default travel speed; ToIniPos lowers it to 2 and RunAway raises it.
			agent.speed=5f;
		}

		mainCamera=GameObject.Find("mainCamera").camera;
		motherTransform=GameObject.Find("SubPanel").transform;
	}
	
	// Update is called once per frame
	private void Update () {
		if (!runningAway) {
			// The return trip is done. Facing a target warrior ends the move, while facing the
			// player also schedules EndTurn with autoEndTiming so the turn closes whatever
			// battleAction says.
			if (toIniPos && agent.remainingDistance == 0) {				
				if (targetWarrior) {
					agent.stoppingDistance = iniStopDistance;
					LookAtRotate(targetWarrior.transform.position);
				} else {
					LookAtRotate(playerObj.transform.position);
					autoEndTiming=true;
					Invoke("EndTurn", 1f);
				}
				
				AniCrossFade ("idle", 0.5f);
				toIniPos = false;
			}

			if (dashing) {
				// Moves the transform directly instead of through the agent, whose speed Attack
				// set to 0.
				transform.position += transform.TransformDirection (Vector3.forward) * dashDist;
				dashDist=dashDist*0.95f;
				
				if(dashDist<0.05f){
					// When the player is the target and the current event is flagged bigObj, the
					// hit and the return are delayed longer (1.2 s and 2 s instead of 0.5 s and 1
					// s).
					if(targetWarrior==null && playCenter.nowEventPoint.GetComponent<FieldEvent>().bigObj){
						Invoke ("AttackShake", 1.2f);
						AniCrossFade ("attack", 0.2f);
						Invoke ("ToIniPos", 2f);
					}else{
						Invoke ("AttackShake", 0.5f);
						AniCrossFade ("attack", 0.2f);
						Invoke ("ToIniPos", 1f);
					}
					dashing = false;
				}
			}

			if (hpBar != null) {
				SetHpBarPos ();
			}

			if (lookRotation) {
				// Turns at 400 degrees per second toward the target yaw. A difference of 1 to 180
				// turns left and over 180 turns right; any other difference, including negative
				// ones, snaps with LookAt. For example, a yaw of 90 and a target of 30 give a
				// difference of 60, so it turns left until the difference is at most 1.
				float this_enemy_y = Quaternion.LookRotation (lookRotationTargetPos - transform.position).eulerAngles.y;
				float this_diff = transform.rotation.eulerAngles.y - this_enemy_y;
				if (this_diff > 1f && this_diff <= 180f)
					transform.Rotate (0f, -400f * Time.deltaTime, 0f);
				else if (this_diff > 180f) {
					transform.Rotate (0f, 400f * Time.deltaTime, 0f);
				} else {
					lookRotation=false;
					transform.LookAt(lookRotationTargetPos);
				}
			}
		} else if(agent.remainingDistance<2){	
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Advances the battle only when no projectile damage is still pending on the target; otherwise
	/// OnParticleCollision drives the turn on after the hit lands.
	/// </summary>
	void NextBattleTurn(){
		bool sendOK = true;

		if(targetWarrior){
			if(targetWarrior.GetComponent<Warrior>().registeredDamage2!=0 || targetWarrior.GetComponent<Warrior>().registeredDamage!=0){
				sendOK=false;
			}
		}

		if (sendOK) {
			motherPoint.GetComponent<FieldEvent> ().animalTurnChecking=false;
			motherPoint.GetComponent<FieldEvent> ().NextBattleTurnOK ();
		}

	}

	/// <summary>
	/// The impact moment of a dash attack. A live target warrior takes myPower, and then the battle
	/// ends if the target dies or moves on after 1 s, but only if no projectile damage is still
	/// pending. With no target warrior, the player takes power.
	/// </summary>
	void AttackShake(){
		
		if (targetWarrior) {
			if(targetWarrior.GetComponent<Warrior>().hp>0){
				targetWarrior.GetComponent<Warrior> ().GetDamage (myPower);
				dataSet.PlaySound ("punch_1");
				motherPoint.ShakeScreen (0.5f, 0.06f);
				targetWarrior.GetComponent<Warrior>().registeredDamage3=0;
				myPower=0;

				if(targetWarrior.GetComponent<Warrior>().registeredDamage2==0 && targetWarrior.GetComponent<Warrior>().registeredDamage==0){
					if(targetWarrior.GetComponent<Warrior>().hp<=0){
						motherPoint.GetComponent<FieldEvent>().EndBattle();
					}else{
						Invoke ("NextBattleTurn", 1f);
					}
				}
			}else if(dataSet.switchList[153] && targetWarrior.GetComponent<Warrior>().registeredDamage2==0 && targetWarrior.GetComponent<Warrior>().registeredDamage==0){
				motherPoint.GetComponent<FieldEvent>().EndBattle();
			}
		} else {
			player.GetDamage(power);
			player.SetMPHPBar();
			playCenter.ShowMiniTalkBox (playerObj, dataSet.fieldEventTalk_txt [14]);
			dataSet.PlaySound ("punch_1");
			motherPoint.ShakeScreen (0.5f, 0.06f);
		}
	}

	public void SetHpText(){
		hpBar.transform.Find ("Panel/hpText").GetComponent<Text> ().text = Mathf.Floor(hp).ToString();
	}

	/// <summary>
	/// The bar is detached so that the screen point, 0.2 units below the creature's origin, can be
	/// written as its anchored position; it is then reattached under SubPanel.
	/// </summary>
	private void SetHpBarPos(){
		if (hpBar && mainCamera) {
			hpBar.transform.SetParent (null);
			Vector2 v = mainCamera.WorldToScreenPoint (transform.position+new Vector3(0,-0.2f,0));
			hpBar.GetComponent<RectTransform> ().anchoredPosition = v;
			hpBar.transform.SetParent (motherTransform);
		}
	}

	/// <summary>
	/// Runs when the FieldEvent is not mid-action or when the call was scheduled with
	/// autoEndTiming. It applies the same pending-damage check before TurnOperateBattle. When
	/// blocked, it only ends the battle if this creature is dead.
	/// </summary>
	void EndTurn(){
		if (!motherPoint.GetComponent<FieldEvent> ().battleAction || autoEndTiming) {
			if(hp>0){
				AniCrossFade ("idle", 0.2f);
			}
			bool sendOK = true;
			
			if(targetWarrior){
				if(targetWarrior.GetComponent<Warrior>().registeredDamage2!=0 || targetWarrior.GetComponent<Warrior>().registeredDamage!=0){
					sendOK=false;
				}
			}
			
			if (sendOK) {
				motherPoint.GetComponent<FieldEvent> ().TurnOperateBattle ();
			}
			autoEndTiming=false;
		} else if(hp<=0){
			motherPoint.GetComponent<FieldEvent>().EndBattle();
		}
	}

	void HideHpBar(){
		// Hides or shows by alpha only; the bar object stays active.
		hpBar.transform.Find ("Panel").GetComponent<Image> ().color = new Color (0, 0, 0, 0);
	}

	void ShowHpBar(){
		hpBar.transform.Find ("Panel").GetComponent<Image> ().color = new Color (1, 1, 1, 1);
	}

	/// <summary>
	/// Starts the walk back at speed 2; Update finishes it when the agent arrives.
	/// </summary>
	void ToIniPos(){
		agent.speed = 2f;
		agent.destination = iniPos;
		AniPlay ("run");
		toIniPos = true;
	}

	/// <summary>
	/// Only records the target; Update performs the turn over the following frames.
	/// </summary>
	void LookAtRotate(Vector3 pos){
		lookRotationTargetPos = pos;
		lookRotation = true;
	}

	public void Attack(){
		bool healOK = false;

		// The scripted cycle goes step 0 (melee with attackPoint), then step 1 (magic with 1.5 ×
		// spellPoint and endTiming 5), then step 2. At step 2 it heals when below 60% HP,
		// otherwise it randomly repeats melee or magic and stays at step 2. For example, at maxHp
		// 200 and hp 110 (below 120) it heals floor(70), so hp becomes 180 and the step becomes 0
		// or 1.
		if (patternBattle) {
			if(battlePatternNum==0){
				power = dataSet.attackPoint;
				magicAttack = false;
				battlePatternNum++;
			}else if(battlePatternNum==1){
				magicAttack = true;
				power = dataSet.spellPoint*1.5f;
				endTiming=5f;
				battlePatternNum++;
			}else{
				if(hp<maxHp*0.6f){
					MyHeal(Mathf.Floor(maxHp*0.35f));
					healOK=true;

					battlePatternNum=Random.Range(0,2);

				}else{			
					battlePatternNum=Random.Range(0,2);
					if(battlePatternNum==0){
						power = dataSet.attackPoint;
						magicAttack = false;
						battlePatternNum=2;
					}else{
						power = dataSet.spellPoint*1.5f;
						magicAttack = true;
						endTiming=5f;
						battlePatternNum++;
					}
				}
			}
		}
		// A heal uses up the turn, because MyHeal schedules EndTurn itself.
		if(!healOK){
			if (magicAttack == false) {
				iniPos = transform.position;
				if (targetWarrior) {
					transform.LookAt (targetWarrior.transform.position);
				}
				// Agent speed is 0 so the nav agent does not fight the manual dash movement in
				// Update.
				agent.speed = 0;
				dashDist = maxDashDist;
				motherPoint.playCenter.ShowMiniTalkBox (gameObject, dataSet.fieldEventTalk_txt [talkNum_1]);
				AniPlay ("run");
				
				Invoke ("Dash", 0.7f);//0.7秒後に突撃
			} else {
				if (shooter == false) {
					dataSet.PlaySound ("magicCircle");				
				
					GameObject magicPlan=null;
					if (targetWarrior) {
						magicPlan = Instantiate (Resources.Load ("Magic/magicPlan") as GameObject, (targetWarrior.transform.position + new Vector3 (0, 0.1f, 0)), Quaternion.Euler (270, 0, 0)) as GameObject;
						playCenter.nowEventPoint.GetComponent<FieldEvent>().CameraToTarget();
					} else {
						playCenter.nowEventPoint.GetComponent<FieldEvent>().CameraToPlayer();
						magicPlan = Instantiate (Resources.Load ("Magic/magicPlan") as GameObject, (playerObj.transform.position + new Vector3 (0, 0.1f, 0)), Quaternion.Euler (270, 0, 0)) as GameObject;
					}
					// magicCircle needs at least three comma parts, or indexing throws here.
					string[] magicCircle_2 = magicCircle.Split (',');

					if (magicCircle_2 [0].Contains ("#")) {
						magicPlan.transform.Find ("magicPlan_0").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_" + magicCircle_2 [0]) as Texture;
					} else {
						magicPlan.transform.Find ("magicPlan_0").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_0") as Texture;
					}
					if (magicCircle_2 [1].Contains ("#")) {
						magicPlan.transform.Find ("magicPlan_1").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_" + magicCircle_2 [1]) as Texture;
					} else {
						magicPlan.transform.Find ("magicPlan_1").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_1") as Texture;
					}
					if (magicCircle_2 [2].Contains ("#")) {
						magicPlan.transform.Find ("magicPlan_2").renderer.material.mainTexture = Resources.Load ("Magic/magicCircle_" + magicCircle_2 [2]) as Texture;
					} else {
						magicPlan.transform.Find ("magicPlan_2").renderer.material.mainTexture = Resources.Load ("Magic/magicPlan_basic_2") as Texture;
					}
				}

				// With legacy Animation, the "magic" clip plays only if it exists; an Animator
				// gets Play("magic") unconditionally.
				if (GetComponent<Animation> ()) {
					if (GetComponent<Animation> () ["magic"]) {
						GetComponent<Animation> ().Play ("magic");
					}
				}else if(GetComponent<Animator> ()){
						GetComponent<Animator> ().Play ("magic");
				}
				
				Invoke ("FireMagic", magicTiming);//magicTiming秒後に魔法発射
			}
		}
	}
	
	/// <summary>
	/// Non-shooters deal damage at once and schedule EndTurn after endTiming. Shooters spawn a
	/// "shootingBall" from the child "mouth" and store the damage on the target;
	/// OnParticleCollision applies it later.
	/// </summary>
	void FireMagic(){
		if (shooter == false) {

			motherPoint.ShakeScreen (0.5f, 0.06f);
			dataSet.PlaySound (magicName.Split (',') [1]);			
			if (Resources.Load ("Magic/" + magicName.Split (',') [0]) != null) {
				if (targetWarrior) {
					Instantiate (Resources.Load ("Magic/" + magicName.Split (',') [0]) as GameObject, targetWarrior.transform.position, Quaternion.Euler (270, 0, 0));				
				} else {
					Instantiate (Resources.Load ("Magic/" + magicName.Split (',') [0]) as GameObject, playerObj.transform.position, Quaternion.Euler (270, 0, 0));
				}
			}
			if (targetWarrior) {
				// Delivered by SendMessage, so the target's GetDamage runs with myPower and its
				// return value is discarded.
				targetWarrior.SendMessage ("GetDamage", myPower);
			} else {
				player.GetDamage (power);
			}
			autoEndTiming = true;			
			Invoke ("EndTurn", endTiming);
		} else {
			GameObject bullet = Instantiate (Resources.Load ("Magic/"+ magicName.Split (',') [0]) as GameObject, transform.Find ("mouth").transform.position, 
			                                 Quaternion.Euler (0, 0, 0)) as GameObject;
			bullet.name="shootingBall";
			if (targetWarrior) {
				transform.LookAt (targetWarrior.transform.position);
				// Keeps only the yaw, so the body stays upright after LookAt.
				transform.rotation = Quaternion.Euler (0, transform.rotation.eulerAngles.y, 0);	
				bullet.transform.LookAt (targetWarrior.transform.position);
			} else {
				bullet.transform.LookAt (playerObj.transform.position);
			}
			if (targetWarrior) {
				// The player's capsule collider stays off until this creature's
				// OnParticleCollision turns it back on.
				playerObj.GetComponent<CapsuleCollider>().enabled=false;
				targetWarrior.GetComponent<Warrior>().registeredDamage=myPower;
				targetWarrior.GetComponent<Warrior>().registeredSound="explosion_3";
			} else {
				player.registeredDamage=power;
				player.registeredSound="explosion_3";
			}
			Invoke ("IdleMotion", 0.5f);	

			dataSet.PlaySound ("fire_1");
		}
	}

	/// <summary>
	/// Checks for the clip on the legacy Animation component before playing it.
	/// </summary>
	void IdleMotion(){
		if (GetComponent<Animation> () ["idle"]) {
			GetComponent<Animation> ().Play ("idle");
		}
	}

	/// <summary>
	/// Deals myPower to a target warrior, or power to the player when there is none.
	/// </summary>
	void SendDamageToTarget(){
		if (targetWarrior) {
			targetWarrior.GetComponent<Warrior> ().GetDamage (myPower);
		} else {
			player.GetDamage (power);
		}
	}

	/// <summary>
	/// Only sets the flag; Update does the movement and triggers AttackShake when the dash slows
	/// down.
	/// </summary>
	void Dash(){
		dashing = true;
	}

	/// <summary>
	/// Case-sensitive: any type containing "f" but neither "ice" nor "thunder" cuts damage to ice
	/// creatures to 20% for the next hit. For example, "fire" on an ice creature turns 25 into 5.
	/// </summary>
	public void GetAttackType(string aType){
		if (aType.Contains ("f")&&!aType.Contains("ice")&&!aType.Contains("thunder") && ice) {
			typeDamageRate=0.2f;
		}
	}


	/// <summary>
	/// Returns true only when this hit knocks the creature out. The hit lands only if
	/// motherPoint.agility is below 3 times the player's agility plus both pat agility effects;
	/// otherwise it shows MISS.
	/// </summary>
	public bool GetDamage(float dmg){
		if (hp > 0) {

			if(motherPoint.agility<(dataSet.agility+player.patAgilityEffect+player.patAgilityEffect2)*3f){
				// Damage under 4 after defence becomes a random integer from 1 to 3. The bonus
				// range grows with damage: for example, 30 minus def 8 gives 22, the under-40
				// bracket adds 0 to 4, say 2, giving 24, and a 0.2 rate rounds that to 5.
				dmg-=def;
				if(dmg<4){
					dmg=Random.Range(1,4);
				}

			float plusDamage=0;
			if(dmg<10){
				plusDamage=Random.Range (0,2);
			}else if(dmg<20){
				plusDamage=Random.Range (0,3);
			}else if(dmg<40){
				plusDamage=Random.Range (0,5);
			}else if(dmg<100){
				plusDamage=Random.Range (0,7);
			}else{
				plusDamage=Random.Range (0,12);
			}
			
			dmg+=plusDamage;

			dmg=Mathf.Round(dmg*typeDamageRate);//属性適性に応じてダメージをかける

			hp -= dmg;
			if (hp < 0) {
				hp = 0;
			}else if(hp<1){
				hp=0;
			}

			hpBar.transform.Find ("Panel/hpBar").GetComponent<Slider> ().value = hp / maxHp;
			hpBar.transform.Find ("Panel/hpText").GetComponent<Text> ().text = Mathf.Floor(hp).ToString();

			GameObject dText = Instantiate (Resources.Load ("UIPanel/damageText") as GameObject, hpBar.transform.position, Quaternion.identity) as GameObject;
			if (!criMessage) {
				dText.transform.Find ("Panel/damageText").GetComponent<Text> ().text = (Mathf.Round (dmg * 10) * 0.1f).ToString ();
			} else {
				dText.transform.Find ("Panel/damageText").GetComponent<Text> ().text = "CRITICAL "+Mathf.Round (dmg * 10) * 0.1f+"!!";
				criMessage=false;
			}
			
			dText.transform.SetParent (hpBar.transform);
			dText.transform.localScale *= playCenter.multiRatio;





			// Reflected damage is floored before the player takes it.
			if (reflector && damageType=="magic") {
				player.GetDamage (Mathf.Floor(dmg));

				GameObject redText = Instantiate (Resources.Load ("Effect/recoverEffect2") as GameObject, playerObj.transform.position
				                                          , Quaternion.identity) as GameObject;
				
				redText.name="evil_1";

				dataSet.PlaySound("evil_1");
			}

			// Once reflect2On is set, later hits are not reflected.
			if (reflector2 && !playCenter.reflect2On) {
				playCenter.reflect2On=true;
				player.GetDamage (Mathf.Floor(dmg));
			}

			damageType=string.Empty;


			// warrior_0 cannot be knocked out unless the current magic type contains "sprit";
			// instead its HP resets to a random 1 to 4 and it reports false.
			if (hp <= 0) {
				bool ok=true;
				dieOK=true;
				if(myID=="warrior_0"){
					if(!motherPoint.nowMagicType.Contains("sprit")){//ウィスプは精霊ととしてみなさない
						ok=false;
					}
				}

				if(endTurnOn){
					Invoke("EndSpiritTurn",1f);
					endTurnOn=false;
				}

				if(ok){

					if(hpBar){
						Invoke ("DestroyHPbar", 2);
						motherPoint.SendMessage("DestroyTurnRing");
					}
					AniPlay ("lose");
					Invoke ("PlayLossSound", 1f);
					// A pat creature beaten while the magic type contains "sprit" marks the event
					// so it can be caught.
					if (animal && motherPoint.nowMagicType.Contains("sprit")) {
						motherPoint.catchAnimal = true;
					}


					typeDamageRate=1f;
					return true;
				}else{
					
					hp = Random.Range(1,5);
					hpBar.transform.Find ("Panel/hpBar").GetComponent<Slider> ().value = hp / maxHp;
					hpBar.transform.Find ("Panel/hpText").GetComponent<Text> ().text = Mathf.Floor(hp).ToString();
					typeDamageRate=1f;
					return false;
				}
			} else {
				if(endTurnOn){
					Invoke("EndSpiritTurn",1f);
					endTurnOn=false;
				}
				typeDamageRate=1f;
				return false;
			}
			}else{
				GameObject dText = Instantiate (Resources.Load ("UIPanel/damageText") as GameObject, hpBar.transform.position, Quaternion.identity) as GameObject;
				dText.transform.Find ("Panel/damageText").GetComponent<Text>().text = "MISS!";
				
				dText.transform.SetParent (hpBar.transform);
				dText.transform.localScale *= playCenter.multiRatio;

				typeDamageRate=1f;
				return false;
			}
		}
		// A creature already at 0 HP ignores further damage and shows nothing.
		return false;
	}

	void DestroyHPbar(){
		Destroy (hpBar.gameObject);
	}

	void EndSpiritTurn(){
		motherPoint.GetComponent<FieldEvent> ().EndSpiritTurn ();
	}

	void PlayLossSound(){
		if(outSound!="-"){
			dataSet.PlaySound (outSound);
		}
	}

	/// <summary>
	/// Runs toward a point 3 units ahead of the player at 1.2 times the player's run speed, and
	/// destroys the HP bar at once. DestroyIt sets runningAway 0.1 s later, handing control to the
	/// run-away branch of Update.
	/// </summary>
	void RunAway(){
		if (animator) {
			animator ["run"].speed = 2;
		}
		agent.speed = player.runSpeed*1.2f;
		agent.destination = player.transform.position+player.transform.TransformDirection (Vector3.forward) * 3f;
		AniCrossFade ("run", 0.5f);
		Destroy (hpBar);
		Invoke ("DestroyIt", 0.1f);
	}

	void DestroyIt(){
		runningAway = true;
	}

	/// <summary>
	/// Heals this creature, clamped to maxHp, and ends its turn after 1.5 s. For example, with
	/// maxHp 200 and hp 180, a heal of 70 is shown as "HP +70" but only raises hp to 200.
	/// </summary>
	void MyHeal(float pw){
		Instantiate (Resources.Load ("Effect/healEffect") as GameObject, transform.position, Quaternion.identity);
		dataSet.PlaySound ("warp_1");
		hp += pw;
		if (hp > maxHp) {
			hp = maxHp;
		}
		GreenText ("HP +" + pw);
		hpBar.transform.Find("Panel/hpBar").GetComponent<Slider> ().value = hp / maxHp;
		hpBar.transform.Find("Panel/hpText").GetComponent<Text> ().text = Mathf.Floor(hp).ToString();
		autoEndTiming = true;
		Invoke ("EndTurn", 1.5f);
	}

	void GreenText(string s){
			GameObject dText = Instantiate (Resources.Load ("UIPanel/damageText") as GameObject, hpBar.transform.position, Quaternion.identity) as GameObject;
			dText.transform.Find ("Panel/damageText").GetComponent<Text> ().text = s;
			dText.transform.Find ("Panel/damageText").GetComponent<Text> ().color = new Color (0.9f, 1f, 0.6f, 1f);
			dText.transform.SetParent (hpBar.transform);
			dText.transform.localScale *= playCenter.multiRatio;
	}

	/// <summary>
	/// Heals the player's HP in dataSet, not this creature, and needs a non-null targetWarrior for
	/// its pending-damage check.
	/// </summary>
	void Heal(float pw){
		if(targetWarrior.GetComponent<Warrior>().registeredDamage2==0 && targetWarrior.GetComponent<Warrior>().registeredDamage==0){
			Invoke ("NextBattleTurn", 2f);//ターン経過
		}
		
		Instantiate (Resources.Load ("Effect/healEffect") as GameObject, playerObj.transform.position, Quaternion.identity);
		dataSet.PlaySound ("warp_1");
		dataSet.nowHp += pw;
		if (dataSet.nowHp > dataSet.maxHP) {
			dataSet.nowHp = dataSet.maxHP;
		}
		player.GreenText ("HP +" + pw);
		player.SetMPHPBar ();
	}

	/// <summary>
	/// Same as Heal but restores the player's MP, clamped to maxMP.
	/// </summary>
	void ManaHeal(float pw){
		if(targetWarrior.GetComponent<Warrior>().registeredDamage2==0 && targetWarrior.GetComponent<Warrior>().registeredDamage==0){
			Invoke ("NextBattleTurn", 2f);//ターン経過
		}
		Instantiate (Resources.Load ("Effect/healEffect") as GameObject, playerObj.transform.position, Quaternion.identity);
		dataSet.PlaySound ("warp_1");
		dataSet.nowMp += pw;
		if (dataSet.nowMp > dataSet.maxMP) {
			dataSet.nowMp = dataSet.maxMP;
		}
		player.GreenText ("MP +" + pw);
		player.SetMPHPBar ();
	}

	/// <summary>
	/// Each collision applies one pending hit, checking registeredDamage first, so two pending hits
	/// need two collisions. EndTurn is scheduled only when all three pending values are 0, which
	/// means it waits while registeredDamage3 is still set.
	/// </summary>
	void OnParticleCollision() {
		playerObj.GetComponent<CapsuleCollider>().enabled=true;

		if (hp > 0) {
			if(registeredDamage > 0){
				dataSet.PlaySound (registeredSound);




				GetDamage (registeredDamage);
				registeredDamage=0;
			}else if(registeredDamage2 > 0){
				dataSet.PlaySound (registeredSound2);

				GetDamage (registeredDamage2);
				registeredDamage2=0;
			}
			
			if(registeredDamage==0 && registeredDamage2==0 && registeredDamage3==0){
				autoEndTiming=true;
				Invoke ("EndTurn", 1f);
			}
		}else{
			// When dead, the EndTurn call is scheduled without autoEndTiming, so it either closes
			// the turn or ends the battle depending on battleAction.
			Invoke ("EndTurn", 1f);
		}
	}

	/// <summary>
	/// Picks this turn's action by ID, using separate tables for the player's turn and the other
	/// side's turn. It returns true if anything was done, including the spirit ball.
	/// </summary>
	public bool CheckTurn(bool playerTurn,GameObject targetObj,GameObject mPoint){
		bool act = false;

		targetWarrior=targetObj;
		motherPoint=mPoint.GetComponent<FieldEvent>();
		if (playerTurn) {
			switch(myID){
			case "warrior_52":
				// A roll of 3 (heal) is possible only when the player is below max HP. A roll of 2
				// (defence buff) is rerolled to 0 or 1 while a defence buff is still counting
				// down.
				int patNumSel=0;
				if(dataSet.nowHp<dataSet.maxHP){
					patNumSel=Random.Range(0,4);
				}else{
					patNumSel=Random.Range(0,3);
				}
				
				if(player.skillUpDefTimes>0 && patNumSel==2){
					patNumSel=Random.Range(0,2);
				}
				
				switch(patNumSel){
				case 0:
					magicAttack=false;
					iniStopDistance=agent.stoppingDistance;
					// Lets the agent close in fully for the dash; Update restores the saved
					// distance on return.
					agent.stoppingDistance=0.1f;
					myPower=100;
					targetWarrior.GetComponent<Warrior>().registeredDamage3=myPower;			
					Attack();
					act=true;
					break;
				case 1:
					magicAttack=true;
					myPower=160;
					targetWarrior.GetComponent<Warrior>().registeredDamage3=myPower;
					playCenter.ShowMiniTalkBox(this.gameObject,dataSet.fieldEventTalk_txt[315]);
					dataSet.PlaySound("warp_1");
					Invoke("Attack",1f);
					act=true;
					break;
				case 2:
					playCenter.ShowMiniTalkBox(this.gameObject,dataSet.fieldEventTalk_txt[315]);
					playCenter.ShowInfoPopWindow(47);
					
					// A fixed defence buff of 15 lasting 3 turns, written into the info popup's
					// "#power" placeholder.
					float uppoint_2=15;
					
					GameObject.Find("infoPopText").GetComponent<Text>().text=GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#power",uppoint_2.ToString());

					dataSet.PlaySound("powerUp");
					player.skillUpDef=uppoint_2;
					
					player.skillUpDefTimes=3;
					player.DefRingEffect();
					
					act=true;
					Invoke ("NextBattleTurn", 2f);
					break;
				case 3:
					playCenter.ShowMiniTalkBox(this.gameObject,dataSet.fieldEventTalk_txt[315]);
					Heal(20f);
					act=true;
					break;
				}
				
				break;
			case "warrior_3":
				iniStopDistance=agent.stoppingDistance;
				agent.stoppingDistance=0.1f;
				myPower=dataSet.spellPoint+dataSet.attackPoint;			
				Attack();
				act=true;
				break;
			case "warrior_48":
				iniStopDistance=agent.stoppingDistance;
				agent.stoppingDistance=0.1f;
				myPower=180;			
				Attack();
				act=true;			
				break;
			case "warrior_47":
				// The int overload gives 100 to 299, so the spell multiplier is 1.00 to 2.99; for
				// example, spellPoint 40 at 150 gives 60.
				int sleepRate = Random.Range (100, 300);
				myPower=dataSet.spellPoint*(sleepRate*0.01f);			
				Attack();
				act=true;			
				break;
			case "warrior_26":
				iniStopDistance=agent.stoppingDistance;
				agent.stoppingDistance=0.1f;
				myPower=50+dataSet.attackPoint;			
				Attack();
				act=true;
				break;
			case "warrior_34":
				Heal(Mathf.Floor(dataSet.maxHP*0.1f));
				act=true;			
				break;
			case "warrior_61":
				ManaHeal(Mathf.Floor(dataSet.maxMP*0.1f));
				act=true;			
				break;
			}			
		} else {
			switch (myID) {
			case "warrior_47":
				// On the other side's turn, the range is 20 to 199, so the multiplier is 0.20 to
				// 1.99, floored; for example, spellPoint 40 at 50 gives 20.
				int sleepRate = Random.Range (20, 200);
				myPower = Mathf.Floor(dataSet.spellPoint * (sleepRate * 0.01f));			
				Attack ();
				act = true;			
				break;
			case "warrior_26":
				iniStopDistance=agent.stoppingDistance;
				agent.stoppingDistance=0.1f;
				myPower=dataSet.attackPoint;			
				Attack();
				act=true;			
				break;
			case "warrior_48":
				iniStopDistance=agent.stoppingDistance;
				agent.stoppingDistance=0.1f;
				myPower=180;			
				Attack();
				act=true;			
				break;
			case "warrior_61":
				// On this side of the table warrior_61 restores HP, while on the player's turn it
				// restores MP.
				Heal(Mathf.Floor(dataSet.maxHP*0.1f));
				act=true;			
				break;
			}
		}

		playerObj=GameObject.Find("player").gameObject;
		player=playerObj.GetComponent<Player_play>();
		// In spirit mode the player's spirit also fires every player turn, storing floor(1.5 ×
		// spellPoint + 1.5 × attackPoint) as pending damage. For example, 20 and 30 give 75. This
		// needs a non-null target warrior.
		if(player.spiritMode && playerTurn){
			GameObject spiritBall = Instantiate (Resources.Load ("Magic/spiritBall_1") as GameObject, playerObj.transform.Find("lightSpirit").transform.position, 
			                                Quaternion.Euler (0, 0, 0)) as GameObject;
			
			spiritBall.name="shootingSpirit";
			if (targetWarrior) {
				spiritBall.transform.LookAt (targetWarrior.transform.position);						
			} 
			dataSet.PlaySound("fire_2");
			targetWarrior.GetComponent<Warrior>().registeredDamage2=Mathf.Floor(dataSet.spellPoint*1.5f+dataSet.attackPoint*1.5f);
			targetWarrior.GetComponent<Warrior>().registeredSound2="explosion_3";
			
			motherPoint.CameraToObj(targetWarrior);

			if(!act){
				// Recorded only when the spirit ball is the sole action this turn.
				spiritAutoAttack=true;
			}
			
			act=true;
		}

		return act;
	}

	/// <summary>
	/// Runs the pet skill chosen by the player. autoEndTiming stays true during the call so that
	/// any EndTurn made inside it goes through, and it is cleared at the end.
	/// </summary>
	public void UsePat(){
		motherPoint=playCenter.nowEventPoint.GetComponent<FieldEvent>();

		autoEndTiming = true;

		switch (myID) {
		case "warrior_9":
			// Costs floor(30% of maxMP) and needs more MP than that. For example, with maxMP 100
			// and nowMp 40, the cost is 30; with spellPoint 25, the buff is 12 for 3 turns.
			if (dataSet.nowMp > dataSet.maxMP * 0.3f) {
				dataSet.nowMp-=Mathf.Floor(dataSet.maxMP*0.3f);
				playCenter.CloseWindow ();
				playCenter.CloseAttackWindow ();	
				playCenter.ShowInfoPopWindow(47);

				float uppoint=Mathf.Floor(dataSet.spellPoint*0.5f);
				
				GameObject.Find("infoPopText").GetComponent<Text>().text=GameObject.Find("infoPopText").GetComponent<Text>().text.Replace("#power",uppoint.ToString());

				dataSet.PlaySound("powerUp");
				player.skillUpDef=uppoint;

				player.skillUpDefTimes=3;
				player.DefRingEffect();
				
				player.SetMPHPBar();
				EndTurn ();
			}else{
				playCenter.ShowInfoPopWindow(3);
			}
			break;
		case "warrior_0":
			player= GameObject.Find("player").GetComponent<Player_play>();
			// Usable only while patAgilityEffect is 0. Setting it to dataSet.agility raises the
			// player side of the hit check in GetDamage.
			if(player.patAgilityEffect==0){
				player.patAgilityEffect=dataSet.agility;
				player.AgilityRingEffect();
				playCenter.CloseWindow();
				playCenter.CloseAttackWindow();
				playCenter.ShowInfoPopWindow(70);
				dataSet.PlaySound("powerUp");
				EndTurn ();
			}else{
				playCenter.ShowInfoPopWindow(71);
			}
			break;
		case "warrior_14":			
			
			if (playCenter.nowEventPoint.GetComponent<FieldEvent> ().noAttack != true) {
				playerObj=GameObject.Find("player").gameObject;
				player=playerObj.GetComponent<Player_play>();
				dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
				// Costs floor(20% of maxHP), and the damage uses HP after the cost. For example,
				// with maxHP 200, nowHp 150 and attackPoint 30, the cost is 40, and after 1 s the
				// attack deals 50 + 30 + 110 × 1.5 = 245.
				if (dataSet.nowHp > Mathf.Floor (dataSet.maxHP) * 0.2f) {
					playCenter.CloseWindow ();
					playCenter.CloseAttackWindow ();
					
					dataSet.nowHp -= Mathf.Floor (dataSet.maxHP * 0.2f);
					player.SetMPHPBar ();
					
					Invoke ("Attack_Warrior_14" ,1f);

					dataSet.PlaySound ("powerUp");

					transform.Find ("dashEffect").GetComponent<ParticleSystem>().Play();
					AniPlay ("run");
				} else {
					playCenter.CloseWindow ();
					playCenter.ShowInfoPopWindow (57);
				}
			} else {
				playCenter.ShowInfoPopWindow (87);
			}			
			break;
		case "warrior_51":			
			
			if (playCenter.nowEventPoint.GetComponent<FieldEvent> ().noAttack != true) {
				playerObj=GameObject.Find("player").gameObject;
				player=playerObj.GetComponent<Player_play>();
				dataSet = GameObject.Find ("DataSet").GetComponent<DataSet> ();
				// Needs more than 30 MP and costs exactly 30; the dash attack follows after 1 s.
				if (dataSet.nowMp > 30) {
					playCenter.CloseWindow ();
					playCenter.CloseAttackWindow ();
					
					dataSet.nowMp -= 30;
					player.SetMPHPBar ();
					
					Invoke ("Attack_Warrior_51" ,1f);
					
					dataSet.PlaySound ("dino_1");
					
					transform.Find ("dashEffect").GetComponent<ParticleSystem>().Play();
					AniPlay ("dashAttack");
				} else {
					playCenter.CloseWindow ();
					playCenter.ShowInfoPopWindow (3);
				}
			} else {
				playCenter.ShowInfoPopWindow (87);
			}			
			break;
		}

		autoEndTiming = false;
	}

	void Attack_Warrior_51(){		
		// Deals 1.5 × spellPoint plus 1.5 × (attackPoint + animalAttackEffect) to the current
		// event's object through the player.
		player.AnimalDashAttack (playCenter.nowEventPoint.GetComponent<FieldEvent> ().obj, dataSet.spellPoint*1.5f+(dataSet.attackPoint + player.animalAttackEffect)*1.5f);
	}

	void Attack_Warrior_14(){
		dataSet.PlaySound ("pig_1");
		player.AnimalDashAttack (playCenter.nowEventPoint.GetComponent<FieldEvent> ().obj, 50+dataSet.attackPoint+dataSet.nowHp*1.5f);
	}
}
