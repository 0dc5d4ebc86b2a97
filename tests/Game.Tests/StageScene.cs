// A battle scene ("Stage", "Piggy", "Weekly", "PVPStage", "RaidStage", "TutorialStage", the simulator's)
// as its scene asset would hold it: the stage manager with the scene's UnitManager, EffectManager,
// EnemyController, MagicManager and InputEventHandler, the StageUIManager with its widgets and
// panels, the battle map, and blank prefabs in the GAMEManager's ObjectManager. The scene assets and
// prefabs are not written, so each widget is a blank object (LobbyLayout.Fill).
using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

internal static class StageScene {
	static GameObject prefabs;

	/// <summary>
	/// Lays out the scene that the game just loaded around its stage manager T (setup sets the
	/// manager's own inspector fields), wakes it and runs one frame, so the stage starts as in
	/// Unity: InitStage, then the ready sequence.
	/// </summary>
	public static T Open<T>(Action<T> setup = null) where T : StageManager {
		EngineHost.Step();
		GameObject root = new GameObject(SceneManager.GetActiveScene().name);
		root.SetActive(false);
		T stage = root.AddComponent<T>();
		stage.unitMgr = root.AddComponent<UnitManager>();
		stage.unitMgr.unitPanels = Panels(root.transform, 3);
		stage.unitMgr.groundPanel = Panels(root.transform, 1)[0];
		stage.effectMgr = root.AddComponent<EffectManager>();
		stage.effectMgr.effectPanels = Panels(root.transform, 3);
		stage.effectMgr.groundPanel = stage.unitMgr.groundPanel;
		stage.effectMgr.coinEffectPanels = Panels(root.transform, 3);
		stage.effectMgr.prefThrower = stage.effectMgr.prefRareThrower = Prefab<UIParabolaMove>("Thrower").gameObject;
		stage.enemyCtrlr = stage is StageSimulationManager ? root.AddComponent<BoardEnemyController>() : root.AddComponent<EnemyController>();
		stage.enemyCtrlr.isLoop = stage is StagePiggyManager;
		stage.magicMgr = root.AddComponent<MagicManager>();
		stage.inputHandler = root.AddComponent<InputEventHandler>();
		LobbyLayout.Fill(stage);
		Still(root);
		Prefabs();
		if (setup != null)
			setup(stage);

		UIBattleMap map = new GameObject("BattleMap").AddComponent<UIBattleMap>();
		map.gameObject.AddComponent<TweenPosition>().enabled = false;
		map.mapCamera = LobbyLayout.Child<Camera>(map.transform);
		map.mapEnableImg = LobbyLayout.Child<UISprite>(map.transform).gameObject;
		LobbyLayout.Fill(map);

		GameObject uiObject = new GameObject("StageUI");
		uiObject.SetActive(false);
		StageUIManager ui = uiObject.AddComponent<StageUIManager>();
		ui.uiRoot = LobbyLayout.Child<UIRoot>(uiObject.transform);
		new GameObject("ScreenBackground").AddComponent<UISprite>().transform.SetParent(ui.uiRoot.transform, false);
		Transform start = new GameObject("Start").transform;
		start.SetParent(uiObject.transform, false);
		ui.startLabel = Tweened(start);
		ui.startRegionLabel = Tweened(start);
		ui.finishPanel = LobbyLayout.Screen<UIFinishStage>(uiObject.transform);
		ui.finishPanel.boardExp = LobbyLayout.Child<UIExpBar>(ui.finishPanel.transform);
		ui.settingPanel = LobbyLayout.Screen<UISetting>(uiObject.transform);
		ui.leftHealthBar = Gauge(LobbyLayout.Child<UIHealthBar>(uiObject.transform));
		ui.rightHealthBar = Gauge(LobbyLayout.Child<UIHealthBar>(uiObject.transform));
		ui.skillCut = LobbyLayout.Child<UISkillCut>(uiObject.transform);
		LobbyLayout.Fill(ui);
		ui.currBackground = null;
		ui.prefMsgPopup = ui.prefOKPopup = ui.prefAlert = Prefab<UIMessagePopup>("Popup", p => p.uiLevel = 5).gameObject;
		ui.prefUnitLevelList = Prefab<UIUnitLevelView>("UnitLevelList", v => {
			v.grid = LobbyLayout.Child<UIGrid>(v.transform);
			v.prefUnitLevel = Prefab<UISprite>("UnitLevel", s => LobbyLayout.Child<UILabel>(s.transform)).gameObject;
		}).gameObject;
		ui.prefBossAlert = ui.prefTimeAlert = ui.prefMagicAlert = ui.prefMessageAlert = null;
		Still(uiObject);
		uiObject.SetActive(true);
		root.SetActive(true);
		EngineHost.Step();
		return stage;
	}

	/// <summary>
	/// The scene's tweens wait for the code to play them.
	/// </summary>
	static void Still(GameObject go) {
		foreach (UITweener tween in go.GetComponents<UITweener>())
			tween.enabled = false;
		for (int i = 0; i < go.transform.childCount; i++)
			Still(go.transform.GetChild(i).gameObject);
	}

	static Transform[] Panels(Transform parent, int count) {
		Transform[] panels = new Transform[count];
		for (int i = 0; i < count; i++)
			panels[i] = LobbyLayout.Child<UIPanel>(parent).transform;
		return panels;
	}

	/// <summary>
	/// A gauge whose progress bar has its own widgets.
	/// </summary>
	static T Gauge<T>(T gauge) where T : UIGaugeBar {
		LobbyLayout.Fill(gauge.bar);
		return gauge;
	}

	static UILabel Tweened(Transform parent) {
		UILabel label = LobbyLayout.Child<UILabel>(parent);
		label.gameObject.AddComponent<TweenPosition>();
		label.gameObject.AddComponent<TweenAlpha>();
		return label;
	}

	/// <summary>
	/// A prefab with its widgets, kept across scene loads as prefab assets are; its copies are live.
	/// </summary>
	public static T Prefab<T>(string name, Action<T> setup = null) where T : Component {
		if (prefabs == null) {
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(prefabs);
		}
		T prefab = LobbyLayout.Child<T>(prefabs.transform);
		prefab.name = name;
		if (setup != null)
			setup(prefab);
		return prefab;
	}

	/// <summary>
	/// The GAMEManager prefab's ObjectManager arrays a battle reads: the stage background, the board,
	/// unit coins by rank, the portal and bosses, items and the mission.
	/// </summary>
	static void Prefabs() {
		ObjectManager objects = ObjectManager.instance;
		List<GameObject> backgrounds = new List<GameObject>();
		SqliteDataReader reader = DbAccess.instance.ExecuteQuery("select distinct BGObjectId from TB_Local_StageList;");
		while (reader.Read())
			backgrounds.Add(Prefab<UISprite>(reader.GetValue(0).ToString(), s => s.gameObject.AddComponent<TweenAlpha>()).gameObject);
		DbAccess.instance.CloseSqlConnection(false);
		objects.prefBackgrounds = backgrounds.ToArray();
		objects.prefBoards = new[] { Board("Board00").gameObject };
		objects.prefUnitCoins = new GameObject[4];
		for (int i = 0; i < 4; i++)
			objects.prefUnitCoins[i] = (i < 3 ? Coin<UIUnitCoin>() : Coin<UILegendCoin>()).gameObject;
		objects.prefUnits = new GameObject[0];
		foreach (string unit in new[] { "Unit000", "Unit301", "Unit302", "Unit900" })
			UnitPrefab<UIBossUnit>(unit);
		foreach (string unit in new[] { "Unit201", "Unit202", "Unit203" })
			UnitPrefab<UIUnit>(unit);
		RaidBoss("Unit311");
		objects.prefMissions = new[] { Prefab<UISummonMission>("SummonMission", m => {
			m.gameObject.AddComponent<TweenPosition>();
			Transform requirement = m.transform.Find("prefReqUnit");
			requirement.gameObject.AddComponent<UISprite>();
			LobbyLayout.Child<UISprite>(requirement).name = "UnitFace";
			LobbyLayout.Child<UISprite>(requirement).name = "Border";
		}).gameObject };
		List<GameObject> items = new List<GameObject>();
		foreach (string item in new List<string>(Enum.GetNames(typeof(ItemType))) { "UserExp", "BlueGem", "PinkGem" })
			items.Add(Prefab<UIItem>(item).gameObject);
		foreach (string chest in new[] { "FreeChest", "OldChest", "SolidChest", "ShowyChest", "ShineChest" })
			items.Add(Prefab<UIChest>(chest, c => typeof(UIChest).GetField("typeSpriteName", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(c, new string[5])).gameObject);
		objects.prefItems = items.ToArray();
		List<GameObject> others = new List<GameObject>();
		foreach (string bar in new[] { "LifeBar", "LegendLifeBar", "EnemyLifeBar", "EnemyBossLifeBar", "PVPLifeBar", "PVPLegendLifeBar" })
			others.Add(Gauge(Prefab<UIHealthBar>(bar)).gameObject);
		objects.prefOthers = others.ToArray();
		// The legend units' magics; the raid bosses' phase magic and breath, with the condition and the effect they make.
		objects.prefMagics = new[] { Prefab<UIMagic>("FireMagic").gameObject, Prefab<UIMagic>("IceMagic").gameObject,
			Prefab<UIBalrogRage>("BalrogRage", m => m.attackEffectName = "RageTarget").gameObject,
			Prefab<UIBalrogBreath>("BalrogBreath", m => m.isAuto = true).gameObject };
		objects.prefConditions = new[] { Prefab<UIBuff>("Invincibility", b => b.condType = UnitCondition.Invincibility).gameObject,
			Prefab<UIBuff>("DamageUp", b => b.condType = UnitCondition.DamageUp).gameObject };
		objects.prefEffects = new[] { Prefab<UITargetEffect>("RageTarget").gameObject,
			Prefab<UIParabolaMove>("ValueEffect", m => m.gameObject.AddComponent<UILabel>()).gameObject, Prefab<UILabel>("LevelUpMsg").gameObject };
		objects.prefProjectiles = new GameObject[0];
	}

	static T Coin<T>() where T : UIUnitCoin {
		return Prefab<T>("UnitCoin", c => {
			c.headSide = LobbyLayout.Child<UICoinSide>(c.transform);
			c.tailSide = LobbyLayout.Child<UICoinSide>(c.transform);
		});
	}

	/// <summary>
	/// The unit prefab of that object id, with its animated Spine body (a mode's own kind of unit
	/// replaces the default one).
	/// </summary>
	public static T UnitPrefab<T>(string name) where T : UIUnit {
		T unit = Prefab<T>(name, Body);
		List<GameObject> units = new List<GameObject>(ObjectManager.instance.prefUnits);
		units.RemoveAll(u => u.name == name);
		units.Add(unit.gameObject);
		ObjectManager.instance.prefUnits = units.ToArray();
		return unit;
	}

	static void Body(UIUnit unit) {
		GameObject body = LobbyLayout.Child<Animator>(unit.transform).gameObject;
		body.AddComponent<MeshRenderer>();
		body.AddComponent<Spine.Unity.SkeletonAnimator>();
	}

	/// <summary>
	/// The raid boss prefab: an enemy, undead as its score runs past its life, with its two arms (one unit
	/// row) after its body; an arm's attack hits the cell before it, as the rage makes an arm with
	/// no target attack.
	/// </summary>
	static void RaidBoss(string name) {
		UIMultiBossUnit boss = UnitPrefab<UIMultiBossUnit>(name);
		boss.isUndead = true;
		boss.fixedTeam = Team.Enemy;
		typeof(UIMultiBossUnit).GetField("subUnitNos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boss, new[] { "Unit319", "Unit319" });
		boss.subUnitOffset = new[] { new Vector3(-50, 40, 0), new Vector3(-50, 80, 0) };
		boss.subUnits = new UIPartUnit[2];
		for (int i = 0; i < 2; i++) {
			boss.subUnits[i] = LobbyLayout.Child<UIPartUnit>(boss.transform);
			boss.subUnits[i].parentUnit = boss;
			boss.subUnits[i].attackType = AttackType.Location;
			Body(boss.subUnits[i]);
		}
	}

	internal static UIBoard Board(string name) {
		return Prefab<UIBoard>(name, b => {
			b.manaBar = Gauge(LobbyLayout.Child<UIGaugeBar>(b.transform));
			b.unitSlots = new UICoinSlot[global::Board.maxUnitCoinCount];
			for (int i = 0; i < b.unitSlots.Length; i++) {
				b.unitSlots[i] = LobbyLayout.Child<UIUnitCoinSlot>(b.transform);
				b.unitSlots[i].gaugeLine = LobbyLayout.Child<UI2DSpriteAnimation>(b.unitSlots[i].transform).gameObject;
			}
			b.legendSlot = LobbyLayout.Child<UIUnitCoinSlot>(b.transform);
			b.magicSlots = new UICoinSlot[2];
			for (int i = 0; i < b.magicSlots.Length; i++)
				b.magicSlots[i] = LobbyLayout.Child<UICoinSlot>(b.transform);
			b.bug = LobbyLayout.Child<UIBugAction>(b.transform);
			b.legendGaugeLight = LobbyLayout.Child<UISprite>(b.transform).gameObject.AddComponent<TweenAlpha>();
		});
	}

	/// <summary>
	/// The team's boss once it is on the map and can be hit.
	/// </summary>
	public static UIUnit Boss(Team team) {
		UIUnit boss = null;
		Assert.True(EngineHost.RunUntil(() => (boss = UnitManager.instance.GetBossUnit(team)) != null && boss.isTargettable, 40f));
		return boss;
	}

	/// <summary>
	/// A blow that takes the unit's whole life.
	/// </summary>
	public static void Kill(UIUnit unit) {
		unit.SetDamage(null, unit.currLife, ElementType.None, 0f, false);
	}

	/// <summary>
	/// The region's clear order as the database holds it.
	/// </summary>
	public static int ClearOrder(string regionNo) {
		return int.Parse(GameHarness.Stored("select ClearStageOrder from TB_Local_RegionList where RegionNo = @0;", regionNo));
	}

	/// <summary>
	/// The last message popup opened.
	/// </summary>
	public static UIMessagePopup LastPopup() {
		Transform popups = UIManager.instance.popupPanel;
		return popups.GetChild(popups.childCount - 1).GetComponent<UIMessagePopup>();
	}
}
