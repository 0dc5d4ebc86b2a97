/*
 * Drives the main (non-battle) scene's UI: it boots the game manager, walks the intro screen
 * through its states, switches the bottom-menu tabs, opens the many popups and loads the battle,
 * dungeon and PvP scenes. The unit-level, user-level and new-unit popups share one display slot.
 * Requests that arrive while one is showing, or while a hold set by WaitPopup is active, go into
 * popupQueue, and a polling coroutine drains it one popup at a time. uiMode, the selected slot,
 * board and coin together form a Replace-mode selection that is wiped whenever the mode leaves
 * Replace. Coroutine handles kept in fields let callers check progress (extractingCoins) and stop
 * a running waiter before starting a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainUIManager : UIManager
{
	public GameObject prefGameMgr;

	/// <summary>
	/// Backing field for uiMode. It is only written through the property setter, so leaving Replace
	/// always clears the selection.
	/// </summary>
	private MainUIMode _uiMode = MainUIMode.Normal;
	public UIIntro introUI;
	public UIMainMenu mainUI;
	public UIMainMap mapCtrl;
	public UIPopupWindow collectionPanel;
	public UICoinInfoView coinInfoPanel;
	public UICoinInfoView pvpCoinInfoPanel;
	public UIOpenChest chestOpenPanel;
	public UIExpView userState;
	public UILabel playerNickName;
	public UIMoneyView blueJamView;
	public UIMoneyView pinkJamView;
	public UISpeechController speechCtrl;
	public UITutorial tutorialPanel;
	public UIPopupWindow typeDescPanel;

	/// <summary>
	/// Tab views indexed by position; ShowShopView relies on index 5 holding a UIShop.
	/// </summary>
	public UIBase[] tabViews;

	public UIUnitGridView unitList;
	public UIUnitView unitView;

	public GameObject extraCoinIcon;
	public GameObject extractEffect;
	public UIExtractPopup extractPanel;
	public UIBoardInfoView boardView;

	public UIChestGridView invenView;

	public UISetting settingPanel;

	public GameObject prefUnitLevelPopup;
	/// <summary>
	/// Live instance made from prefUnitLevelPopup. While it is non-null, the other two queued popup
	/// kinds are held back and existsBlockUI is true.
	/// </summary>
	[HideInInspector] public UIUnitLevelPopup unitLevelPanel;

	public GameObject prefNewUnitPopup;
	[HideInInspector] public UINewUnitPopup newUnitPanel;

	public GameObject prefUserLevelPopup;
	[HideInInspector] public UIUserLevelUpPopup userLevelPanel;
	public GameObject prefUserExpEffect;

	public UIQuestPopup questPanel;
	public GameObject prefQuestResult;
	/// <summary>
	/// Reassigned on each OpenQuestResultPopup call, so it refers only to the most recent result
	/// view.
	/// </summary>
	[HideInInspector] public UIResultView questResultPanel;

	public UIMailBox mailBoxPanel;

	public GameObject prefResultPanel;
	[HideInInspector] public UIResultView resultPanel;

	public UIBase dungeonSelectPanel;
	public UIPiggyInfo piggyPanel;
	public UIBase weeklyListPanel;
	public UIWeeklyInfo weeklyPanel;

	public UIBattleView battleView;
	public UIStageInfo stageInfoPanel;
	public UIStageSelectPopup stageSelectPanel;

	public GameObject prefEnding;
	public GameObject prefFinalEnding;

	public UIEvolutionInfoPopup evolInfoPanel;

	public UIRestoreUserPopup restorePanel;
	public UIRestoreUserPopup backupPanel;

	public UIDailyEventPopup dailyEventPanel;

	public UIItemBagPopup itemBagPanel;

	public UIUserProfile profilePanel;

	public UIPvPPopup pvpPanel;

	public UIRaidPopup raidPanel;

	//---------------------------------------

	public static MainUIManager realInstance
	{
		get
		{
			// Returns null when no shared UIManager exists or when it belongs to a different
			// scene's manager type.
			if (UIManager.instance != null && UIManager.instance is MainUIManager)
			{
				return UIManager.instance as MainUIManager;
			}
			return null;
		}
	}

	public MainUIMode uiMode //main ui 모드(코인 이동)
	{
		get
		{
			return _uiMode;
		}
		set
		{
			// Setting the current mode again is a no-op, so an existing Replace selection survives
			// repeated ShowMainMenu(..., Replace) calls.
			if (_uiMode == value)
				return;

			// Leaving Replace mode drops the slot index, board and coin chosen for the swap and
			// turns the board tabs back on.
			if (_uiMode == MainUIMode.Replace)
			{
				selectedSlotIndex = -1;
				selectedBoard = null;
				selectedCoin = null;

				boardView.ActivateTabs(true);
			}

			_uiMode = value;
		}
	}

	/// <summary>
	/// Holds pending level-up and new-unit popups as an id string ("UnitLevel", "UserLevel",
	/// "NewUnit") plus a payload; PopupReleaser dequeues them in FIFO order.
	/// </summary>
	public System.Collections.Generic.Queue<PopupInfo> popupQueue = new System.Collections.Generic.Queue<PopupInfo>();
	private IEnumerator popupReleaser;
	private IEnumerator popupWaiter;
	/// <summary>
	/// True while popups are on hold; set by PopupWaiter and cleared only by ReleasePopups.
	/// </summary>
	private bool waitPopup = false;
	private IEnumerator chestWaiter;
	private IEnumerator coinExtraction;

	public bool isBlocked = false;

	public Board selectedBoard { get; private set; }
	public Unit selectedUnit { get; private set; } //유닛 슬롯에서 선택한 유닛
	public int selectedSlotIndex { get; private set; }
	public Coin selectedCoin { get; private set; } //보드 슬롯에서 선택된 코인

	public bool extractingCoins => coinExtraction != null; //코인 추출 중인 상태

	public bool existExtraCoins
	{
		set
		{
			extraCoinIcon.SetActive(value);
		}
	}

	/// <summary>
	/// True while input is explicitly blocked, while any popup is still queued, or while one of the
	/// three one-at-a-time popups exists.
	/// </summary>
	public bool existsBlockUI
	{
		get
		{
			if (isBlocked)
				return true;
			if (popupQueue.Count > 0)
				return true;
			if (unitLevelPanel != null || userLevelPanel != null || newUnitPanel != null)
				return true;

			return false;
		}
	}

	private InputEventHandler _inputHandler;
	public InputEventHandler inputHandler
	{
		get
		{
			// Looked up lazily from the children once, then cached.
			if (_inputHandler == null)
				_inputHandler = GetComponentInChildren<InputEventHandler>();
			return _inputHandler;
		}
	}

	void Awake()
	{
		// If this is the first scene, the game manager is created from the prefab. Otherwise an
		// existing manager (returning from a stage) has its music stopped and is re-initialised
		// for the out-of-game state.
		if (GAMEManager.instance == null)
		{
			GameObject obj = Instantiate(prefGameMgr);
			obj.name = "GAMEManager";
		}
		else
		{
			SoundManager.instance.StopBGSound();
			GAMEManager.instance.OnInit(isInGame: false);
		}

		// Clears any popup queue state left from a previous scene visit so the first level-up
		// popup can open directly.
		popupQueue.Clear();
		popupReleaser = null;
		waitPopup = false;
	}

	public void SetBlocked(bool block = true)
	{
		isBlocked = block;
	}

	#region MAIN VIEW

	/// <summary>
	/// Hangul syllables count as two width units and everything else as one. Names wider than 10
	/// units are cut and given "..". Example: six Hangul syllables give width 12; limitIndex drops
	/// once for each of indexes 0 to 4 (at index 5 limitIndex is 5, not greater), ending at 5, so
	/// five syllables plus ".." are shown.
	/// </summary>
	public void RefreshNickName()
	{
		string nickName = User.instance.nickName;
		int length = nickName.Length;
		int limitIndex = 10;
		for (int i = 0; i < nickName.Length; i++)
		{
			if (nickName[i] >= '가' && nickName[i] <= '힣')
			{
				length++;
				if (limitIndex > i)
					limitIndex--;
			}
		}
		if (length > 10)
			playerNickName.text = nickName.Substring(0, limitIndex) + "..";
		else
			playerNickName.text = nickName;
	}

	public void ShowIntro(IntroState state)
	{
		if (state == IntroState.Start)
		{
			introUI.Open();
		}

		// Every state other than Start is applied only while the intro is the active UI. The
		// button is disabled first, and only the Wait state enables it again.
		if(activeUI is UIIntro)
		{
			introUI.introBtn.isEnabled = false;

			switch (state)
			{
				case IntroState.Start:
					introUI.touchToStart.SetActive(false);
					introUI.message = "LOADING";
					break;
				case IntroState.Update:
					introUI.message = "UPDATE";
					break;
				case IntroState.Login:
					introUI.WaitLogin();
					break;
				case IntroState.Load:
					introUI.message = "LOADING";
					break;
				case IntroState.Stop:
					introUI.Stop();
					break;
				case IntroState.Wait:
					introUI.introLabel.gameObject.SetActive(false);
					introUI.touchToStart.SetActive(true);
					introUI.introBtn.isEnabled = true;
					break;
				case IntroState.Finish:
					mainUI.Open();
					break;
			}
		}
	}

	public void InitMainView()
	{
		InitMainView(false);
	}

	/// <summary>
	/// isStart true is the first entry into the main screen: timers, music, currencies, board and
	/// mails are set up. The daily-event popup opens only if no main-start story ran. On later
	/// refreshes it opens only when neither a tutorial nor a story is in progress.
	/// </summary>
	public void InitMainView(bool isStart)
	{
		if (isStart)
		{
			ItemManager.instance.UpdateChestTimerAll();
			ItemManager.instance.UpdateRulletState();

			SoundManager.instance.PlayBGSound("MainBackground");

			RefreshNickName();
			blueJamView.Init(User.instance.blueGem);
			pinkJamView.Init(User.instance.pinkGem);
			User.instance.UpdateMaxClearStage();

			boardPanel = boardView.GetBoard(Board.currBoard);

			// ShowMainMenu resets GAMEManager.startTab to Default, so a requested start tab is
			// applied only once.
			ShowMainMenu(GAMEManager.instance.startTab);

			userState.Init(User.instance);

			ItemManager.instance.InitMails();
			ItemManager.instance.UpdatePayments();

			if (!StoryManager.instance.DoMainStartStories() && ItemManager.instance.HasDailyEventItem())
			{
				OpenDailyEventPopup();
			}
		}
		else if (TutorialManager.instance.currentTutorial == Tutorial.None && !StoryManager.instance.storyIsProcessing && ItemManager.instance.HasDailyEventItem())
		{
			OpenDailyEventPopup();
		}

		mainUI.UpdateNewIcon(MainMenu.Default);
	}

	public void ShowDefaultMenu()
	{
		// In Replace mode this button cycles Default → Board → Unit → Default and keeps Replace
		// mode; otherwise it simply returns to the Default tab.
		if(uiMode == MainUIMode.Replace)
		{
			if (mainUI.selectedMenu == MainMenu.Default)
				ShowMainMenu(MainMenu.Board, MainUIMode.Replace);
			else if (mainUI.selectedMenu == MainMenu.Board)
				ShowMainMenu(MainMenu.Unit, MainUIMode.Replace);
			else
				ShowMainMenu(MainMenu.Default, MainUIMode.Replace);
		}
		else
			ShowMainMenu(MainMenu.Default);
	}

	public void ShowMainMenu(MainMenu menu, MainUIMode mode = MainUIMode.Normal)
	{
		if (!(activeUI is UIMainMenu))
			mainUI.Open();

		GAMEManager.instance.startTab = MainMenu.Default;
		// mode defaults to Normal, so any call that omits it ends Replace mode and clears the swap
		// selection through the uiMode setter.
		uiMode = mode;

		if (SpeechManager.instance.speechCtrl == null)
			SpeechManager.instance.speechCtrl = speechCtrl;

		switch (menu)
		{
			case MainMenu.Default:
				mainUI.SelectTab(MainMenu.Default);
				ShowTownView();
				break;
			case MainMenu.Unit:
				mainUI.SelectTab(MainMenu.Unit);
				ShowUnitListView();
				break;
			case MainMenu.Shop:
				mainUI.SelectTab(MainMenu.Shop);
				ShowShopView();
				break;
			case MainMenu.Inven:
				mainUI.SelectTab(MainMenu.Inven);
				ShowInventoryView();
				break;
			case MainMenu.Board:
				mainUI.SelectTab(MainMenu.Board);
				ShowBoardView();
				break;
			case MainMenu.Forge:
				mainUI.SelectTab(MainMenu.Forge);
				ShowForgeView();
				break;
			// Menus without their own view select the Default tab; PvP additionally opens the PvP
			// popup, which has its own entry checks.
			default:
				mainUI.SelectTab(MainMenu.Default);

				if (menu == MainMenu.PvP)
					OpenPvPPopup();
				break;
		}
	}

	public void ShowTownView()
	{
		QuestManager.instance.RefreshQuest();
	}

	public void ShowUnitListView()
	{
		unitList.InitGridList();
	}

	private void ShowBoardView(Board currboard = null)
	{
		boardView.SetBoard(currboard);
	}

	public void ShowInventoryView()
	{
		invenView.InitGridList();
	}

	public void ShowShopView()
	{
		(tabViews[5] as UIShop).InitShop();
	}

	private void ShowForgeView()
	{

	}
	#endregion

	public void OnStart(string stageNo = "")
	{
		// An empty stageNo keeps whatever stage GAMEManager already has selected.
		if (!string.IsNullOrEmpty(stageNo))
		{
			GAMEManager.instance.currStage = DataManager.instance.GetStage(stageNo);
		}

		// With no free chest slot the player is warned first, and confirming the OK popup still
		// loads the stage through OnForcedStart.
		if (ItemManager.instance.GetEmptyChestSlot() == null)
		{
			OpenOKPopup(LocalizationManager.instance.GetText("NoChestSlot"), OnForcedStart);
		}
		else
		{
			SceneManager.LoadScene("Stage");
		}
	}

	public void OnForcedStart()
	{
		SceneManager.LoadScene("Stage");
	}

	public void OnStartPiggy(Stage dungeon)
	{
		GAMEManager.instance.currDungeon = dungeon;
		SceneManager.LoadScene("Piggy");
	}

	public void OnStartWeekly(Stage dungeon)
	{
		GAMEManager.instance.currDungeon = dungeon;
		SceneManager.LoadScene("Weekly");
	}

	public void OnStartPvP()
	{
		PvPManager.instance.InitStage();
		
		SceneManager.LoadScene("PVPStage");
	}

	//Dungeon
	public void OnSelectDungeon()
	{
		dungeonSelectPanel.Open();
	}

	public void OnSelectPiggy()
	{
		piggyPanel.Open();
	}

	public void OnSelectWeeklyList()
	{
		weeklyListPanel.Open();
	}

	public void OnSelectWeekly(UIDungeonInfo dungeonInfo)
	{
		weeklyPanel.Open();
		weeklyPanel.dungeonNo = dungeonInfo.dungeonNo;
	}

	public void OpenCollectionBook()
	{
		collectionPanel.Open();
	}

	public void OpenCoinInfoPopup(Coin coin)
	{
		coinInfoPanel.coin = coin;
		coinInfoPanel.Open();
	}

	public void OpenPvPCoinInfoPopup(Coin coin)
	{
		pvpCoinInfoPanel.coin = coin;
		pvpCoinInfoPanel.Open();
	}

	public void OpenChestOpenPopup(Chest chest, MainMenu lastMenu = MainMenu.Inven, bool isFreeChest = false)
	{
		// If the panel is already showing, one waiter is started to reopen it with this chest once
		// it closes. Further requests made while that waiter is pending are dropped.
		if(!chestOpenPanel.isOpened)
		{
			chestOpenPanel.chest = chest;
			chestOpenPanel.isFreeChest = isFreeChest;
			chestOpenPanel.lastMenu = lastMenu;
			chestOpenPanel.Open();
		}
		else if(chestWaiter == null)
		{
			chestWaiter = ChestWaiter(chest, lastMenu, isFreeChest);
			StartCoroutine(chestWaiter);
		}
	}

	/// <summary>
	/// Polls every 0.3 s. By the time OpenChestOpenPopup runs again the panel is closed, so it
	/// opens directly instead of starting another waiter.
	/// </summary>
	private IEnumerator ChestWaiter(Chest chest, MainMenu lastMenu, bool isFreeChest)
	{
		while(chestOpenPanel.isOpened)
		{
			yield return new WaitForSeconds(0.3f);
		}

		OpenChestOpenPopup(chest, lastMenu, isFreeChest);
		chestWaiter = null;
	}

	public void OpenSettingPopup()
	{
		settingPanel.Open();
	}

	/// <summary>
	/// The popup opens at once only when no hold is active and none of the three one-at-a-time
	/// popups exists. Otherwise the unit is queued and, unless a hold is active, the releaser is
	/// restarted.
	/// </summary>
	public void OpenUnitLevelUpPopup(Unit unit)
	{
		if(!waitPopup && unitLevelPanel == null && userLevelPanel == null && newUnitPanel == null)
		{
			GameObject obj = Instantiate(prefUnitLevelPopup, uiRoot.transform);
			unitLevelPanel = obj.GetComponent<UIUnitLevelPopup>();
			if (unitLevelPanel != null)
			{
				unitLevelPanel.Open();
				unitLevelPanel.unit = unit;
			}
		}
		else
		{
			popupQueue.Enqueue(new PopupInfo("UnitLevel", unit));
			if(!waitPopup)
			{
				ReleasePopups();
			}
		}
	}

	public void OpenUserLevelUpPopup(int prevLevel, int currLevel)
	{
		if (!waitPopup && unitLevelPanel == null && userLevelPanel == null && newUnitPanel == null)
		{
			GameObject obj = Instantiate(prefUserLevelPopup, uiRoot.transform);
			userLevelPanel = obj.GetComponent<UIUserLevelUpPopup>();
			if (userLevelPanel != null)
			{
				userLevelPanel.prevLevel = prevLevel;
				userLevelPanel.currLevel = currLevel;
				userLevelPanel.Open();
			}
		}
		else
		{
			// Both levels travel as a two-element int array, which PopupReleaser unpacks in the
			// same order.
			popupQueue.Enqueue(new PopupInfo("UserLevel", new int[] { prevLevel, currLevel }));
			if (!waitPopup)
			{
				ReleasePopups();
			}
		}
	}

	public void OpenNewUnitPopup(Unit unit)
	{
		// During the OpenChest tutorial the popup is skipped entirely rather than queued.
		if (TutorialManager.instance.currentTutorial == Tutorial.OpenChest)
			return;

		if (!waitPopup && unitLevelPanel == null && userLevelPanel == null && newUnitPanel == null)
		{
			GameObject obj = Instantiate(prefNewUnitPopup, uiRoot.transform);
			newUnitPanel = obj.GetComponent<UINewUnitPopup>();
			if (newUnitPanel != null)
			{
				newUnitPanel.Open();
				newUnitPanel.unit = unit;
			}
		}
		else
		{
			popupQueue.Enqueue(new PopupInfo("NewUnit", unit));
			if(!waitPopup)
			{
				ReleasePopups();
			}
		}
	}

	/// <summary>
	/// A negative waitTime holds queued popups until ReleasePopups is called. A non-negative time
	/// holds them for that many seconds and then releases them. A new call cancels the previous
	/// timer, but the hold flag stays set.
	/// </summary>
	public void WaitPopup(float waitTime = -1f)
	{
		if (popupWaiter != null)
			StopCoroutine(popupWaiter);

		popupWaiter = PopupWaiter(waitTime);
		StartCoroutine(popupWaiter);
	}

	private IEnumerator PopupWaiter(float waitTime)
	{
		waitPopup = true;

		if(waitTime < 0f)
		{
			popupWaiter = null;
			yield break;
		}

		yield return new WaitForSeconds(waitTime);
		popupWaiter = null;

		ReleasePopups();
	}

	public void ReleasePopups()
	{
		waitPopup = false;
		// Restarts the releaser from scratch so only one coroutine drains the queue at a time.
		if (popupQueue.Count > 0)
		{
			if (popupReleaser != null)
				StopCoroutine(popupReleaser);
			popupReleaser = PopupReleaser();
			StartCoroutine(popupReleaser);
		}
	}

	/// <summary>
	/// Every 0.3 s this opens the next queued popup, but only once no one-at-a-time popup exists.
	/// Because waitPopup is false and no panel exists here, the Open methods take their direct-open
	/// branch instead of enqueueing again. A new hold stops the loop and leaves the rest queued.
	/// Items with an unknown id are dequeued and discarded.
	/// </summary>
	private IEnumerator PopupReleaser()
	{
		while (popupQueue.Count > 0)
		{
			yield return new WaitForSeconds(0.3f);

			if (waitPopup)
				break;

			if(newUnitPanel == null && userLevelPanel == null && unitLevelPanel == null)
			{
				PopupInfo item = popupQueue.Dequeue();
				switch (item.popupId)
				{
					case "UnitLevel":
						OpenUnitLevelUpPopup(item.popupContents as Unit);
						break;
					case "UserLevel":
						int[] lvContents = item.popupContents as int[];
						OpenUserLevelUpPopup(lvContents[0], lvContents[1]);
						break;
					case "NewUnit":
						OpenNewUnitPopup(item.popupContents as Unit);
						break;
					default:
						break;
				}
			}
		}
		popupReleaser = null;
	}

	public void OpenTypeDescPopup()
	{
		typeDescPanel.Open();
	}

	public void OpenQuestPopup()
	{
		questPanel.Open();
	}

	public void OpenQuestResultPopup(List<Item> rewardList, float delay = 0f)
	{
		// The result view is parented under the quest panel, not the general popup root.
		GameObject obj = Instantiate(prefQuestResult, questPanel.transform);
		questResultPanel = obj.GetComponent<UIResultView>();
		if (questResultPanel != null)
		{
			questResultPanel.Init(rewardList);
			OpenUI(questResultPanel, 0.5f);
		}
	}

	public void OpenMailBoxPopup()
	{
		mailBoxPanel.Open();
	}

	public void OpenResultPopup(Item reward, Transform parent = null)
	{
		GameObject obj = null;
		// Without an explicit parent the result is placed under the base class's popupPanel.
		if (parent == null)
		{
			obj = Instantiate(prefResultPanel, popupPanel);
		}
		else
		{
			obj = Instantiate(prefResultPanel, parent);
		}
		resultPanel = obj.GetComponent<UIResultView>();
		if(resultPanel != null)
		{
			resultPanel.Init(reward);
			resultPanel.Open();
		}
	}

	public void OpenStageInfoPopup(Stage stage)
	{
		// Requests made while the panel is open are ignored, and the stage is assigned only after
		// Open.
		if (!stageInfoPanel.isOpened)
		{
			stageInfoPanel.Open();
			stageInfoPanel.stage = stage;
		}
	}

	public void OpenStageSelectPopup(Region region)
	{
		if (!stageSelectPanel.isOpened)
		{
			stageSelectPanel.Open();
			stageSelectPanel.region = region;
		}
	}

	public void CloseStageInfoPopup()
	{
		if (stageInfoPanel.isOpened)
		{
			stageInfoPanel.Close();
		}
	}

	public void OpenExtractPopup(List<Item> extItems)
	{
		// Keeping the handle makes extractingCoins true for the whole effect, about 4.1 s.
		coinExtraction = ExtractEffect(extItems);
		StartCoroutine(coinExtraction);
	}

	/// <summary>
	/// Timeline: sound and effect start, the item panel appears after 3.1 s, and the effect hides 1
	/// s later. The main view (the non-start path, which may open the daily event) and unit
	/// displays are then refreshed to show the extraction results.
	/// </summary>
	private IEnumerator ExtractEffect(List<Item> extItems)
	{
		SoundManager.instance.Play("ExtractionSound");
		extractEffect.SetActive(true);
		yield return new WaitForSeconds(3.1f);

		extractPanel.Open();
		extractPanel.Init(extItems);

		yield return new WaitForSeconds(1f);
		extractEffect.SetActive(false);

		coinExtraction = null;

		InitMainView();

		unitList.RefreshAllUnits();
		unitView.RefreshLevel(false);
	}

	public void OpenEvolutionInfoPopup(Unit unit)
	{
		evolInfoPanel.Open();
		evolInfoPanel.unit = unit;
	}

	public void OpenRestoreUserPopup(bool inInit = false)
	{
		restorePanel.inInit = inInit;
		restorePanel.Open();
	}

	public void OpenBackupPopup(string restoreNum)
	{
		backupPanel.inInit = false;
		backupPanel.codeLabel.text = restoreNum;
		backupPanel.Open();
	}

	public void OpenDailyEventPopup()
	{
		dailyEventPanel.Open();
	}

	public void OpenItemBagPopup()
	{
		itemBagPanel.Open();
	}

	public void OpenPvPPopup()
	{
		// A renameCount of 0 blocks PvP and sends the player to the profile popup after OK.
		if (User.instance.renameCount == 0)
		{
			UIMessagePopup popup = OpenMessagePopup(LocalizationManager.instance.GetText("NeedRenaming"));
			popup.SetOnOK(OpenUserProfilePopup);
		}
		else
		{
			// PvP also requires every coin slot to be filled and the current board's availableCoin
			// to have reached Board.maxTotalUnitCoinCount.
			if (CoinManager.instance.GetEmptySlotCount() > 0 || Board.currBoard.availableCoin < Board.maxTotalUnitCoinCount)
			{
				OpenMessagePopup(LocalizationManager.instance.GetText("NeedLocateAllCoin"));
				return;
			}

			pvpPanel.Open();
		}
	}

	public void OpenRaidPopup()
	{
		if (User.instance.renameCount == 0)
		{
			UIMessagePopup popup = OpenMessagePopup(LocalizationManager.instance.GetText("NeedRenaming"));
			popup.SetOnOK(OpenUserProfilePopup);
		}
		else
		{
			raidPanel.Open();
		}
	}

	public void OpenUserProfilePopup()
	{
		if (UIMainMenu.instance.selectedMenu != MainMenu.Default)
		{
			CloseByLevel(2);
		}
		profilePanel.Open();
	}

	#region VARIABLE SET

	public void SelectUnit(Unit unit)
	{
		selectedUnit = unit;
	}

	/// <summary>
	/// Records the slot together with the board currently shown in the board view; both are cleared
	/// when uiMode leaves Replace.
	/// </summary>
	public void SelectSlot(UICoinSlot slot)
	{
		selectedSlotIndex = slot.slotIndex;
		selectedBoard = boardView.visibleBoard.currBoard;
	}

	public void SelectCoin(Coin coin)
	{
		selectedCoin = coin;
	}
	#endregion

	#region TWEEN

	public void CreateUserExpEffect(Vector3 startWorldPos, int userExp)
	{
		// The effect is placed at the given world position, then tweened from its own local
		// position to the user-state view's position converted into mainUI's local space, so both
		// tween ends use the same coordinates.
		var obj = Instantiate(prefUserExpEffect, mainUI.transform);
		obj.transform.position = startWorldPos;
		var userExpEffect = obj.GetComponent<UIUserExpEffect>();
		if (userExpEffect != null)
		{
			userExpEffect.exp = userExp;
			userExpEffect.tweenPos.from = obj.transform.localPosition;
			userExpEffect.tweenPos.to = mainUI.transform.InverseTransformPoint(userState.transform.position);
			userExpEffect.tweenPos.PlayForward();
		}
	}

	#endregion

	#region EFFECT POPUP

	public void ShowHardEnding()
	{
		// Endings are created under uiRoot rather than the popup root; a prefab without a
		// UIHardEnding component is left instantiated but never opened.
		var obj = Instantiate(prefEnding, uiRoot.transform);
		var ending = obj.GetComponent<UIHardEnding>();
		if (ending != null)
		{
			ending.Open();
		}
	}

	public void ShowFinalEnding()
	{
		var obj = Instantiate(prefFinalEnding, uiRoot.transform);
		var ending = obj.GetComponent<UIFinalEnding>();
		if (ending != null)
		{
			ending.Open();
		}
	}

	#endregion

}
