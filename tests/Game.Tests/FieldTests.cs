// The field: event points and their step lists, story scenes, the hero and enemies in battle,
// doorways and switch zones, through the scripts as a field scene joins them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FieldTests : Play {
	readonly DataSet ds;
	readonly PlayCenter pc;
	readonly Player_play hero;

	public FieldTests() {
		ds = NewDataSet(); ds.ResetData();
		pc = Center(ds);
		hero = Hero(ds, pc);
	}

	// The field's PlayCenter, kept inactive: its Awake builds the whole field UI and the hero from prefabs.
	// The fields it would fill are set here instead.
	static PlayCenter Center(DataSet ds) {
		GameObject g = new GameObject("PlayCenter"); g.SetActive(false);
		PlayCenter pc = g.AddComponent<PlayCenter>();
		SetField(pc, "dataSet", ds); pc.mother = new GameObject("MainPanel"); pc.multiRatio = 1;
		SetField(pc, "mainCamera", Obj("mainCamera", typeof(Camera)).GetComponent<Camera>());
		SetField(pc, "miniTalkBox", Prefab("UIPanel/miniTalkBox", "miniTalkBox/Text", typeof(Text), "miniTalkBox/box", typeof(Text)));
		SetField(pc, "infoPopWindow", Prefab("UIPanel/infoPopWindow", "infoPopWindow/infoPopText", typeof(Text)));
		Prefab("UIPanel/damageText", "Panel/damageText", typeof(Text));
		return pc;
	}

	// The hero as PlayCenter.Awake makes it ("player" with a capsule collider), holding what Player_play.SetStart
	// looks up. Player_play is left disabled, so its Update (camera follow, walking) stays out of these tests.
	static Player_play Hero(DataSet ds, PlayCenter pc) {
		GameObject p = new GameObject("player"); p.AddComponent<CapsuleCollider>().radius = 0.1f;
		Player_play hero = p.AddComponent<Player_play>(); hero.enabled = false;
		hero.agent = p.AddComponent<NavMeshAgent>(); hero.animator = p.AddComponent<Animator>();
		SetField(hero, "dataSet", ds); SetField(hero, "playCenter", pc); SetField(hero, "mainCamera", GameObject.Find("mainCamera"));
		foreach (string bar in new[] { "hpBar", "mpBar" }) SetField(hero, bar, Obj(bar, typeof(Slider)).GetComponent<Slider>());
		SetField(hero, "hpText", Obj("battle_hpText", typeof(Text)).GetComponent<Text>());
		SetField(hero, "mpText", Obj("battle_mpText", typeof(Text)).GetComponent<Text>());
		return hero;
	}

	// An event point already set up (SetStart would read its row of the event table and find the scene), with these steps.
	FieldEvent Point(params string[] steps) {
		FieldEvent point = new GameObject("eventPoint").AddComponent<FieldEvent>();
		point.setting = true; point.playCenter = pc; point.player = hero; point.myEvent = steps; SetField(point, "dataSet", ds);
		pc.nowEventPoint = point.gameObject;
		return point;
	}

	// The point's enemy, 5 ahead of the hero, as SetWarrior arms it: a shooter (its pat says so). Warrior is left
	// disabled so its Start (which finds the battle UI) does not run; Invoke still reaches it, as in Unity.
	Warrior Enemy(FieldEvent point, Type animation = null) {
		GameObject e = Obj("warrior_18/mouth").transform.parent.gameObject;
		e.transform.position = new Vector3(0, 0, 5); e.AddComponent(animation ?? typeof(Animation));
		Warrior w = e.AddComponent<Warrior>(); w.enabled = false;
		SetField(w, "agent", e.AddComponent<NavMeshAgent>()); SetField(w, "dataSet", ds); SetField(w, "playCenter", pc);
		SetField(w, "player", hero); SetField(w, "playerObj", hero.gameObject); SetField(w, "shooter", true); SetField(w, "magicName", "ball,fire_1");
		w.motherPoint = point; point.obj = e; point.warrior = w;
		return w;
	}

	// An enemy with this much HP and the HP bar its damage fills, at a point whose hits shake the camera.
	Warrior EnemyWithHpBar(float hp) {
		FieldEvent point = Point();
		SetField(point, "mainCamera", GameObject.Find("mainCamera"));
		Warrior w = Enemy(point);
		w.hp = w.maxHp = hp;
		w.hpBar = Obj("enemyHpBar/Panel/hpBar", typeof(Slider)).transform.root.gameObject; Obj("enemyHpBar/Panel/hpText", typeof(Text));
		return w;
	}

	static void Click() { Input.SetMouseButton(0, true); Engine.Frame(); Input.SetMouseButton(0, false); Engine.Frame(); }

	[Fact]
	public void SkippingTalksThatRunToTheEndOfAPointsStepsStopsThere() {
		FieldEvent point = Point("talk>heroin_normal>3", "talk>heroin_normal>8");
		point.eventStarting = true; point.skipTalkChecking = true;   // skip pressed during the first talk
		Click();
		Assert.Equal(2, point.step);
		Assert.True(point.skipTalkChecking);
		NoErrors();
	}

	[Fact]
	public void AClickRunsAPointsStepsTakingEachCheckedItemAndPastMusicConstant() {
		ds.fieldBag = new List<string> { "rock-a_1", "fireDust-a_1", "tent-n_1" };
		FieldEvent point = Point("s", "musicConstant>false", "checkItem>rock-a,fireDust-a>heroin_normal>0", "destroy");
		point.eventStarting = true;   // the player stands at the point, step 0 shown
		Click();
		Assert.Equal(new[] { "tent-n_1" }, ds.fieldBag);
		Assert.True(point == null);   // the last step removed the point
		NoErrors();
	}

	[Fact]
	public void PopeSceneThreeHandsBackToItsPointAndDisablesItself() {
		FieldEvent point = Point("s", "addComponent>Event_pope_3", "destroy");
		point.DoNextEvent();   // no frame runs: the scene's Start (its lines and actors) stays out
		Event_pope_3 scene = point.GetComponent<Event_pope_3>();
		SetField(scene, "dataSet", ds); SetField(scene, "playCenter", pc);
		for (int i = 0; i < 4; i++) Field<List<GameObject>>(scene, "objList").Add(new GameObject("actor_" + i));
		new GameObject("warrior_0"); new GameObject("warrior_1");
		scene.nowSpecialEventNum = 5;
		scene.SendMessage("DoEvent");
		Assert.False(scene.enabled);
		Assert.Equal(2, point.step);
		NoErrors();
	}

	[Fact]
	public void TemarSceneTappedThroughItsShippedLinesHandsBackToItsPoint() {
		TalkWindowPrefab();
		SetField(hero, "smog", Obj("player/smog", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		new GameObject("bird");
		// The scene finds PlayCenter by name: it is made active as if its Awake had run, its Update (walking taps) kept out.
		pc.enabled = false; SetField(pc, "awoken", true); pc.gameObject.SetActive(true);
		FieldEvent point = Point("s", "addComponent>Event_temar_1", "talk>heroin_normal>3");
		point.DoNextEvent();   // step 1 adds the scene
		Engine.Frame();        // its Start loads the shipped lines and shows the first
		Event_temar_1 scene = point.GetComponent<Event_temar_1>();
		for (int line = 1; line < scene.eventList.Count; line++) { Engine.RunFor(0.6f); Click(); }   // a tap a line, past the half-second lock
		Engine.RunFor(1f);     // the last line's camera move ends
		Assert.Equal(2, point.step);
		NoErrors();
	}

	[Fact]
	public void CountingTheDogsOwnerInLowersFame() {
		Event_eradicateDogs_1 scene = new GameObject("eventPoint").AddComponent<Event_eradicateDogs_1>();
		scene.enabled = false;   // no Start: it loads the scene's lines and finds its eleven actors
		SetField(scene, "dataSet", ds); SetField(scene, "playCenter", pc);
		scene.eventList = Enumerable.Repeat("event:-1", 51).ToList();   // the answer goes on at line 50 (a step doing nothing)
		scene.SendMessage("CountHim");   // as the question panel's "yes" sends it
		Assert.Equal(-1, ds.fame);
		NoErrors();
	}

	[Fact]
	public void RewardNoticesShowTheAmountAdded() {
		ds.spellPoint = 100; ds.maxHP = 100;
		string Notice(Type type, int step, int subStep) {
			MonoBehaviour scene = (MonoBehaviour)new GameObject("eventPoint").AddComponent(type);
			scene.enabled = false;   // no Start: it loads the scene's lines
			SetField(scene, "dataSet", ds); SetField(scene, "playCenter", pc); SetField(scene, "player", hero);
			SetField(scene, "nowSpecialEventNum", step); SetField(scene, "subStep", subStep);
			scene.SendMessage("DoEvent");
			return Field<GameObject>(pc, "nowInfoPopWindowObj").transform.Find("infoPopWindow/infoPopText").GetComponent<Text>().text;
		}
		Assert.Equal("Info 55 20", Notice(typeof(Event_springEvent_3), 13, 4));   // spell 100 -> 120
		Assert.Equal("Info 53 30", Notice(typeof(Event_springEvent_4), 1, 1));    // max HP 100 -> 130
		Assert.Equal("Info 55 24", Notice(typeof(Event_pope_2), -1, 1));          // spell 120 -> 144
		NoErrors();
	}

	[Fact]
	public void AnEnemyShooterRegistersItsPowerOnTheHero() {
		Warrior shooter = Enemy(Point());
		shooter.power = 40; SetField(shooter, "magicAttack", true);
		shooter.Attack();
		Engine.RunFor(1f);   // the shot leaves after magicTiming
		Assert.Equal(40f, hero.registeredDamage);
		NoErrors();
	}

	[Fact]
	public void AShotHitsTheHeroOnceForItsDamageLessTheDefenceHeHasNow() {
		Enemy(Point());
		ds.maxHP = ds.nowHp = 100; ds.condition = 20; ds.def = 10;   // gained since SetStart cached hero.def (0)
		hero.registeredDamage = 30; hero.registeredSound = "explosion_3";
		GameObject ball = new GameObject("shootingBall");
		for (int i = 0; i < 3; i++) hero.SendMessage("OnParticleCollision", ball);
		Assert.InRange(ds.nowHp, 78f, 80f);   // 30 - 10, plus 0 to 2
		Assert.Equal(0f, hero.registeredDamage);
		NoErrors();
	}

	[Fact]
	public void AnAnimalDashAimsFourFifthsOfTheWayToTheEnemy() {
		Enemy(Point());
		hero.animal = new GameObject("warrior_9", typeof(Animation));
		hero.AnimalDashAttack(GameObject.Find("warrior_18"), 12);
		Assert.Equal(new Vector3(0, 0, 4), Field<Vector3>(hero, "attackDestination"));
		NoErrors();
	}

	[Fact]
	public void APatternBossPicksAtRandomAgainAfterARandomPhysicalTurn() {
		Warrior boss = Enemy(Point());
		SetField(boss, "patternBattle", true); SetField(boss, "battlePatternNum", 2);   // past its set opening turns
		boss.hp = boss.maxHp = 100;
		for (int turn = 0; turn < 50; turn++) { boss.Attack(); if (!Field<bool>(boss, "magicAttack")) break; }
		Assert.False(Field<bool>(boss, "magicAttack"));
		Assert.Equal(2, Field<int>(boss, "battlePatternNum"));   // 1 would force the set magic turn next
		NoErrors();
	}

	[Fact]
	public void TheHouseDoorMarksTheQuestionPanelItOpens() {
		ds.switchList[18] = true;
		Prefab("UIPanel/Room/questionPanel", typeof(QuestionPanel), "questionPanel_sub/questionText", typeof(Text));
		pc.panelList.Add(new GameObject("infoPanel"));   // a panel already open
		GameObject door = new GameObject("houseEnt"); door.AddComponent<BoxCollider>().isTrigger = true;
		HouseEnt ent = door.AddComponent<HouseEnt>();
		ent.enabled = false;   // no Start (it finds the live PlayCenter); triggers reach a disabled script, as in Unity
		SetField(ent, "playCenter", pc); SetField(ent, "dataSet", ds);
		Engine.Frame();
		Assert.Equal(-1, pc.panelList.Last().GetComponent<QuestionPanel>().playCenterResponseType);
		NoErrors();
	}

	[Fact]
	public void ASwitchZoneLetsThePlayerByALaterEntryAfterAFailedOne() {
		ds.switchList[2] = true;   // entry "1" is off, entry "2" on
		GameObject zone = new GameObject("switchBlockArea"); zone.AddComponent<BoxCollider>().isTrigger = true;
		SwitchBlockArea block = zone.AddComponent<SwitchBlockArea>();
		block.enabled = false;   // no Start (it finds the live PlayCenter); triggers reach a disabled script, as in Unity
		SetField(block, "dataSet", ds); SetField(block, "playCenter", pc); SetField(block, "startOK", true);
		block.targetSwitchNum = new[] { "1", "2" }; block.switchOnByTouch = new[] { 5 };
		Engine.Frame();
		Assert.False(ds.switchList[5]);   // set only when the player is turned back
		NoErrors();
	}

	[Fact]
	public void AMiniTalkBubble100To150WideDropsTheOffsetOfAShorterOne() {
		pc.ShowMiniTalkBox(hero.gameObject, "Hi");                 // 14 wide: shifted right
		pc.ShowMiniTalkBox(hero.gameObject, "Sixteen letters!");   // 112 wide
		Assert.Equal(Vector3.zero, Field<Vector3>(pc, "miniTalkSubPosition"));
		NoErrors();
	}

	[Fact]
	public void TheHerosDashAttackLandsItsHitOnTheWarrior() {
		Warrior w = EnemyWithHpBar(100);
		hero.iniDashDist = 20;   // as the battle start sets it: four times the gap
		hero.eventing = true; hero.enabled = true;   // in battle
		hero.attackMotion(w.gameObject);   // as the point's DoAttack calls it; the dash runs in the hero's Update
		Engine.RunFor(1f);
		Assert.True(w.hp < 100);
		NoErrors();
	}

	[Fact]
	public void ACompanionsHitLetsTheTurnEndWhenTheHerosSpellLandsAfterIt() {
		Warrior enemy = EnemyWithHpBar(1000);
		Warrior companion = new GameObject("warrior_52").AddComponent<Warrior>(); companion.enabled = false;
		SetField(companion, "dataSet", ds); SetField(companion, "targetWarrior", enemy.gameObject); companion.motherPoint = enemy.motherPoint;
		SetField(companion, "myPower", 100f); enemy.registeredDamage3 = 100;   // as its CheckTurn arms a punch
		enemy.registeredDamage = 30;   // the hero's spell on its way
		companion.SendMessage("AttackShake");
		enemy.SendMessage("OnParticleCollision");
		Assert.True(Field<bool>(enemy, "autoEndTiming"));   // the turn ends
		NoErrors();
	}

	[Fact]
	public void AWarriorWithAnAnimatorRunsAway() {
		Warrior w = Enemy(Point(), typeof(Animator));
		w.SendMessage("RunAway");
		Engine.RunFor(0.2f);
		Assert.True(Field<bool>(w, "runningAway"));
		NoErrors();
	}

	[Fact]
	public void APanelThatClosedItselfLeavesTheNextOneClosableThroughPlayCenter() {
		// A field question panel with its own close plays its animation, whose end removes it while it is still listed.
		GameObject asked = new GameObject("questionPanel"); pc.panelList.Add(asked);
		UnityEngine.Object.Destroy(asked); Engine.Frame();
		pc.CloseWindow();
		GameObject pause = Obj("pausePanel/pausePanel_sub", typeof(Animator)).transform.parent.gameObject; pc.panelList.Add(pause);
		pc.CloseWindow();
		Assert.Equal("panelAnimation_basic_close", pause.transform.Find("pausePanel_sub").GetComponent<Animator>().state);
		NoErrors();
	}

	[Fact]
	public void AnHpMpPotionFromTheFieldBagShowsTheNewManaOnTheBar() {
		ds.maxHP = 100; ds.nowHp = 50; ds.maxMP = 100; ds.nowMp = 10;
		ds.fieldBag = new List<string> { "potion-hm_1" };
		BagWindow bag = new GameObject("bagWindow").AddComponent<BagWindow>(); bag.nowItemID = "potion-hm_1";
		SetField(bag, "dataSet", ds); SetField(bag, "playCenter", pc); SetField(bag, "contentsPanel", Obj("rectPanel"));
		Obj("bagCountText", typeof(Text)); Obj("iniPos6"); Obj("rectPanel6");
		ItemInfoWindow info = Obj("itemInfoWindow", typeof(ItemInfoWindow)).GetComponent<ItemInfoWindow>();
		Obj("itemInfoWindow/itemInfoWindow_sub", typeof(Animator));
		SetField(info, "dataSet", ds); SetField(info, "playCenter", pc); SetField(info, "bag", bag);
		info.SendMessage("CloseItemInfoWindow", "portion_hp+portion_mp/20");   // what its use button sends: type/power
		Assert.Equal(0.3f, GameObject.Find("mpBar").GetComponent<Slider>().value, 3);
		NoErrors();
	}
}
