// The lobby scene ("Main") for the tests of the lobby's screens and popups. Its scene
// asset and the prefabs are not written, so the tests lay out what a scene would hold: the scene's
// UnitManager and MainUIManager, the screens a handler touches, each widget a blank object, and
// blank prefabs in the GAMEManager's ObjectManager. Closed screens are inactive objects, opened
// through the game's own Open.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal static class LobbyLayout {
	static GameObject assets;

	/// <summary>
	/// The lobby after the launch: the scene wakes (MainUIManager.Awake re-inits the lobby through
	/// GAMEManager), then its MainUIManager is the game's UIManager. The lobby's first opening
	/// shows today's attendance popup, which hands out the day's reward; unless withEvent, that has
	/// happened and the popup is closed. UI levels, as the scene sets them: the tab views 1, their
	/// screens and popups 2, the unit view's upgrade 3, its popups 4 (the evolution popup's two
	/// unit views 5 and 6), the unit level popup 7, message popups 9.
	/// </summary>
	public static MainUIManager Open(bool withEvent = false) {
		ObjectManager objects = ObjectManager.instance;
		objects.prefUnits = new GameObject[0];
		objects.prefUnitCoins = new GameObject[4];
		for (int i = 0; i < 4; i++)
			objects.prefUnitCoins[i] = Prefab<UIUnitCoin>(c => {
				c.headSide = Child<UICoinSide>(c.transform);
				c.tailSide = Child<UICoinSide>(c.transform);
			}).gameObject;
		List<string> itemPrefabs = new List<string>(Enum.GetNames(typeof(ItemType))) { "UserExp", "BlueGem", "PinkGem" };
		foreach (string rank in new[] { "Bronze", "Silver", "Gold", "Legend" }) {
			itemPrefabs.Add(rank + "CoinItem");
			itemPrefabs.Add(rank + "RandCoin");
		}
		objects.prefItems = new GameObject[itemPrefabs.Count];
		for (int i = 0; i < itemPrefabs.Count; i++) {
			objects.prefItems[i] = Prefab<UIItem>().gameObject;
			objects.prefItems[i].name = itemPrefabs[i];
		}

		new GameObject("UnitManager").AddComponent<UnitManager>();
		GameObject root = new GameObject("MainUI");
		root.SetActive(false);
		MainUIManager ui = root.AddComponent<MainUIManager>();
		Fill(ui);
		ui.prefAlert = ui.prefMsgPopup = ui.prefOKPopup = Prefab<UIMessagePopup>(p => p.uiLevel = 9).gameObject;
		ui.mainUI = Screen<UIMainMenu>(root.transform);
		ui.mainUI.tabButtons = new UIMenuTab[6];
		for (int i = 0; i < 6; i++)
			ui.mainUI.tabButtons[i] = Child<UIMenuTab>(ui.mainUI.transform);
		ui.tabViews = new UIBase[6];
		UIShop shop = Screen<UIShop>(root.transform);
		shop.uiLevel = 1;
		shop.rulletPanel = Screen<UIRullet>(shop.transform);
		shop.itemDesc = shop.packDesc = Screen<UIShopDescription>(shop.transform);
		shop.itemDesc.shopListView = Child<UIShopItemListView>(shop.itemDesc.transform);
		shop.itemDesc.shopListView.prefItem = Prefab<UIItemView>(view => view.useMode = false).gameObject;
		shop.resultDesc = Screen<UIShopResult>(shop.transform);
		shop.resultDesc.prefItemView = shop.itemDesc.shopListView.prefItem;
		ui.tabViews[(int)MainMenu.Shop] = shop;
		ui.chestOpenPanel = Screen<UIOpenChest>(root.transform);
		ui.pvpPanel = Screen<UIPvPPopup>(root.transform);
		ui.unitView = UnitView(root.transform);
		ui.unitView.upgradeView = Screen<UIUnitUpgradeView>(ui.unitView.transform);
		ui.unitView.upgradeView.uiLevel = 3;
		ui.unitList = Grid(root.transform).gameObject.AddComponent<UIUnitGridView>();
		ui.unitList.unitView = ui.unitView;
		ui.unitList.prefItems = new GameObject[4];
		for (int i = 0; i < 4; i++)
			ui.unitList.prefItems[i] = Prefab<UIUnitGridItem>().gameObject;
		ui.unitList.coinView = ui.unitView.upgradeView.coinView = CoinGrid(ui.unitView.upgradeView.transform,
			Prefab<UICoinGridItem>(c => c.usedLayer.AddComponent<UISprite>()).gameObject);
		ui.prefUnitLevelPopup = Prefab<UIUnitLevelPopup>(p => p.uiLevel = 7).gameObject;
		ui.evolInfoPanel = Screen<UIEvolutionInfoPopup>(root.transform);
		ui.evolInfoPanel.uiLevel = 4;
		ui.evolInfoPanel.unitView = UnitView(ui.evolInfoPanel.transform);
		ui.evolInfoPanel.unitView.uiLevel = 5;
		ui.evolInfoPanel.evolUnitView = UnitView(ui.evolInfoPanel.transform);
		ui.evolInfoPanel.evolUnitView.uiLevel = 6;
		ui.evolInfoPanel.reqItemViews = new UIItemView[3];
		for (int i = 0; i < 3; i++)
			ui.evolInfoPanel.reqItemViews[i] = Child<UIItemView>(ui.evolInfoPanel.transform);
		ui.extractPanel = Screen<UIExtractPopup>(root.transform);
		ui.extractPanel.uiLevel = 4;
		ui.extractPanel.itemView = Grid(ui.extractPanel.transform).gameObject.AddComponent<UIItemGridView>();
		ui.extractPanel.elementView = Grid(ui.extractPanel.transform).gameObject.AddComponent<UIItemGridView>();
		ui.extractPanel.pieceView = Grid(ui.extractPanel.transform).gameObject.AddComponent<UIItemGridView>();
		ui.tabViews[(int)MainMenu.Forge] = Screen<UIAssembleForge>(root.transform, Forge);
		ui.tabViews[(int)MainMenu.Forge].uiLevel = 1;
		UICollectionBook book = Screen<UICollectionBook>(root.transform);
		book.coinGrid = CoinGrid(book.transform, Prefab<UICollectionGridItem>().gameObject);
		ui.collectionPanel = book;
		ui.mailBoxPanel = Screen<UIMailBox>(root.transform);
		ui.itemBagPanel = Screen<UIItemBagPopup>(root.transform);
		ui.itemBagPanel.bagGrid = Grid(ui.itemBagPanel.transform);
		ui.itemBagPanel.prefBagItem = Prefab<UIBagItem>().gameObject;
		ui.questPanel = Screen<UIQuestPopup>(root.transform);
		ui.questPanel.questGrid = Grid(ui.questPanel.transform).gameObject.AddComponent<UIQuestGrid>();
		ui.questPanel.questGrid.prefItem = Prefab<UIQuestItem>().gameObject;
		ui.dailyEventPanel = Screen<UIDailyEventPopup>(root.transform);
		ui.dailyEventPanel.grid = Grid(ui.dailyEventPanel.transform);
		ui.dailyEventPanel.largeItems = new UIEventItem[0];
		ui.dailyEventPanel.prefEventItem = Prefab<UIEventItem>(e => {
			e.itemViews = new[] { Child<UIItemView>(e.transform) };
			e.itemViews[0].useMode = false;
		}).gameObject;

		root.SetActive(true);
		EngineHost.Step();
		GAMEManager.instance.uiMgr = ui;
		if (!withEvent) {
			ui.OpenDailyEventPopup();
			ui.dailyEventPanel.Close();
		}
		return ui;
	}

	/// <summary>
	/// A closed screen: an inactive object under parent with its widgets.
	/// </summary>
	public static T Screen<T>(Transform parent, Action<T> setup = null) where T : Component {
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		T screen = go.AddComponent<T>();
		if (setup != null)
			setup(screen);
		Fill(screen);
		if (screen is UIBase ui)
			ui.uiLevel = 2;
		return screen;
	}

	/// <summary>
	/// A part of a screen: an active child with its widgets.
	/// </summary>
	public static T Child<T>(Transform parent) where T : Component {
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(parent, false);
		T part = go.AddComponent<T>();
		Fill(part);
		if (part is UIItemView view)
			view.rootObject = null;   // an item view shows and hides itself
		return part;
	}

	/// <summary>
	/// A prefab with its widgets; it lies dormant and its copies are live.
	/// </summary>
	public static T Prefab<T>(Action<T> setup = null) where T : Component {
		if (assets == null) {   // the prefabs of this run (a launch's reset destroys them)
			assets = new GameObject("Prefabs");
			assets.SetActive(false);
		}
		T prefab = Child<T>(assets.transform);
		if (setup != null)
			setup(prefab);
		return prefab;
	}

	/// <summary>
	/// The forge tab: the input, three material and output views; each animated view's use tween
	/// hands it to UseItem when it ends.
	/// </summary>
	static void Forge(UIAssembleForge forge) {
		forge.prefMethodItem = Prefab<UIMethod>().gameObject;
		forge.inputView = Child<UIItemPackView>(forge.transform);
		forge.outputView = Child<UIItemView>(forge.transform);
		forge.outputView.useMode = false;
		forge.resultPanel = Result(forge.transform);
		forge.failurePanel = Result(forge.transform);
		forge.materialsView = new UIItemView[3];
		for (int i = 0; i < 3; i++)
			forge.materialsView[i] = Child<UIItemView>(forge.transform);
		UIItemView[] animated = { forge.inputView, forge.materialsView[0], forge.materialsView[1], forge.materialsView[2] };
		forge.useTweeners = new TweenRotation[animated.Length];
		forge.moveTweeners = new TweenPosition[animated.Length];
		for (int i = 0; i < animated.Length; i++) {
			UIItemView view = animated[i];
			forge.useTweeners[i] = view.gameObject.AddComponent<TweenRotation>();
			forge.useTweeners[i].enabled = false;
			forge.useTweeners[i].onFinished.Add(new EventDelegate(() => forge.UseItem(view)));
			forge.moveTweeners[i] = view.gameObject.AddComponent<TweenPosition>();
			forge.moveTweeners[i].enabled = false;
		}
	}

	static UIResultView Result(Transform parent) {
		UIResultView result = Screen<UIResultView>(parent);
		result.itemView = Grid(result.transform).gameObject.AddComponent<UIItemGridView>();
		return result;
	}

	static UIUnitView UnitView(Transform parent) {
		UIUnitView view = Screen<UIUnitView>(parent);
		view.unitExp = Child<UIExpBar>(view.transform);
		return view;
	}

	static UICoinGridView CoinGrid(Transform parent, GameObject prefItem) {
		UIGrid grid = Grid(parent);
		UICoinGridView view = grid.gameObject.AddComponent<UICoinGridView>();
		view.grid = grid;
		view.prefCoinItem = prefItem;
		return view;
	}

	/// <summary>
	/// A grid inside a scrolled panel, as the list screens hold theirs.
	/// </summary>
	public static UIGrid Grid(Transform parent) {
		GameObject panel = new GameObject("Panel");
		panel.transform.SetParent(parent, false);
		panel.AddComponent<UIPanel>();
		panel.AddComponent<UIScrollView>();
		GameObject grid = new GameObject("Grid");
		grid.transform.SetParent(panel.transform, false);
		return grid.AddComponent<UIGrid>();
	}

	/// <summary>
	/// The text of the last message popup opened.
	/// </summary>
	public static string LastMessage() {
		Transform popups = UIManager.instance.popupPanel;
		if (popups.childCount == 0)
			return null;
		UILabel label = (UILabel)typeof(UIMessagePopup).GetField("messageLabel", BindingFlags.Instance | BindingFlags.NonPublic)
			.GetValue(popups.GetChild(popups.childCount - 1).GetComponent<UIMessagePopup>());
		return label.text;
	}

	/// <summary>
	/// Gives every empty inspector field (an empty array too) of a widget type (GameObject, Transform, an NGUI widget,
	/// tween or container, and arrays of three of them) a blank child object.
	/// </summary>
	public static void Fill(Component c) {
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				object value = f.GetValue(c);
				if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) ||
					(value != null && !(value is Array empty && empty.Length == 0)))
					continue;
				if (f.FieldType.IsArray && Widget(f.FieldType.GetElementType()) != null) {
					Array array = Array.CreateInstance(f.FieldType.GetElementType(), 3);
					for (int i = 0; i < array.Length; i++)
						array.SetValue(Make(f.FieldType.GetElementType(), c.transform, f.Name), i);
					f.SetValue(c, array);
				}
				else if (Widget(f.FieldType) != null)
					f.SetValue(c, Make(f.FieldType, c.transform, f.Name));
			}
		}
	}

	static Type Widget(Type t) {
		if (t == typeof(GameObject) || t == typeof(Transform))
			return t;
		if (t == typeof(UITweener)) return typeof(TweenScale);
		if (t == typeof(UIBasicSprite)) return typeof(UISprite);
		if (t == typeof(UIRect)) return typeof(UIWidget);
		if (t.IsAbstract)
			return null;
		if (typeof(UIRect).IsAssignableFrom(t) || typeof(UIWidgetContainer).IsAssignableFrom(t) || typeof(UITweener).IsAssignableFrom(t) ||
			t == typeof(UIScrollView) || t == typeof(UI2DSpriteAnimation) || t == typeof(UIRoot) || t == typeof(UIInput) || t == typeof(Collider2D))
			return t;
		return null;
	}

	static object Make(Type t, Transform parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		if (t == typeof(GameObject))
			return go;
		if (t == typeof(Transform))
			return go.transform;
		return typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(Widget(t)).Invoke(go, null);
	}
}
