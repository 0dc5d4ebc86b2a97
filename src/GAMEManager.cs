using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The one object kept across scenes. It holds the managers the game reaches through it, the user,
/// the regions and the current stage, and runs the launch: version check, database built or
/// updated, user loaded and registered with the server, then the intro waits for a touch.
/// Where no MainUIManager is loaded (a headless run) the intro's screens are skipped and the launch
/// goes on; each step is logged.
/// </summary>
public class GAMEManager : MonoBehaviour {
	/// <summary>
	/// The database version the init script builds; an older database is updated up to it.
	/// </summary>
	public const string dbVersion = "1.50";

	public static GAMEManager instance { get; private set; }

	public NetworkManager netMgr;
	public TimeManager timeMgr;
	public StoryManager storyMgr;
	public SoundManager soundMgr;
	public QuestManager questMgr;
	public PvPManager pvpMgr;
	public ObjectManager objMgr;
	public NoticeManager noticeMgr;
	public LocalizationManager locMgr;
	public ItemManager itemMgr;
	public IAPManager iapMgr;
	public DataManager dataMgr;

	public User user;
	public Stage currDungeon;
	public List<Region> regions = new List<Region>();
	public string defaultStageNo = "Stage0001";
	public MainMenu startTab = MainMenu.Default;
	public string serverVersion = string.Empty;

	/// <summary>
	/// The intro state the launch last reached (also when no intro screen is loaded).
	/// </summary>
	public IntroState introState { get; private set; }

	private UIManager _uiMgr;
	/// <summary>
	/// The current scene's UIManager; found again after a scene load cleared it.
	/// </summary>
	public UIManager uiMgr {
		get {
			if (_uiMgr == null)
				_uiMgr = FindObjectOfType<UIManager>();
			return _uiMgr;
		}
		set { _uiMgr = value; }
	}

	private Stage _currStage;
	/// <summary>
	/// The stage the lobby points at; kept for the next launch.
	/// </summary>
	public Stage currStage {
		get { return _currStage; }
		set {
			_currStage = value;
			dataMgr.SetCurrentStage(value);
		}
	}

	public float screenZoom {
		get { return PlayerPrefs.GetFloat("ScreenZoom", 1f); }
		set { PlayerPrefs.SetFloat("ScreenZoom", value); }
	}

	private string updatingFrom;

	/// <summary>
	/// Numeric compare of dotted versions, segment by segment ("1.50" is after "1.4"); a missing
	/// segment counts as 0. Returns below 0, 0 or above 0 like string.Compare.
	/// </summary>
	public static int CompareVersion(string a, string b) {
		string[] x = (a ?? string.Empty).Split('.');
		string[] y = (b ?? string.Empty).Split('.');
		for (int i = 0; i < x.Length || i < y.Length; i++) {
			int xi = 0, yi = 0;
			if (i < x.Length) int.TryParse(x[i], out xi);
			if (i < y.Length) int.TryParse(y[i], out yi);
			if (xi != yi)
				return xi < yi ? -1 : 1;
		}
		return 0;
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// Made from the prefab, the managers are already here; otherwise they are added. The data
		// manager comes first, as the others read the database. StoryManager reads its scenarios
		// when it awakes, so it is added once the database is up to date (LoginOrWait).
		if (dataMgr == null) dataMgr = GetComponent<DataManager>();
		if (dataMgr == null) dataMgr = gameObject.AddComponent<SqliteDataManager>();
		locMgr = Attach(locMgr);
		timeMgr = Attach(timeMgr);
		netMgr = Attach(netMgr);
		soundMgr = Attach(soundMgr);
		if (soundMgr.bgAudio == null) soundMgr.bgAudio = gameObject.AddComponent<AudioSource>();
		if (soundMgr.effectAudio == null) soundMgr.effectAudio = gameObject.AddComponent<AudioSource>();
		questMgr = Attach(questMgr);
		pvpMgr = Attach(pvpMgr);
		objMgr = Attach(objMgr);
		noticeMgr = Attach(noticeMgr);
		itemMgr = Attach(itemMgr);
		iapMgr = Attach(iapMgr);
		Attach<CoinManager>(null);
		Attach<TutorialManager>(null);
		Attach<SpeechManager>(null);
		Attach<AdsManager>(null);
		if (storyMgr == null) storyMgr = GetComponent<StoryManager>();

		locMgr.Init();
		user = dataMgr.GetInitialData();
		Debug.Log("[GAMEManager] awake: data " + Application.persistentDataPath + ", app " + Application.version +
			", database " + (string.IsNullOrEmpty(user.version) ? "none" : user.version));
	}

	private T Attach<T>(T current) where T : Component {
		if (current != null)
			return current;
		T found = GetComponent<T>();
		return found != null ? found : gameObject.AddComponent<T>();
	}

	void Start() {
		ShowIntro(IntroState.Start);
		Debug.Log("[GAMEManager] version check at " + NetworkManager.serverAddr);
		netMgr.GetGameInfo("A", CheckDatabase, FailGameInfo);
	}

	/// <summary>
	/// A newer build on the server stops the launch; a server out of reach lets it go on offline.
	/// </summary>
	private void FailGameInfo() {
		if (!netMgr.receiveData.ContainsKey("error") && netMgr.receiveData.ContainsKey("version")) {
			Debug.LogWarning("[GAMEManager] version " + serverVersion + " is required (this is " + Application.version + ")");
			ShowIntro(IntroState.Stop);
			return;
		}
		Debug.LogWarning("[GAMEManager] no game info (" + netMgr.errorMessage + "): going on offline");
		CheckDatabase();
	}

	private void CheckDatabase() {
		if (!string.IsNullOrEmpty(serverVersion))
			Debug.Log("[GAMEManager] server version " + serverVersion + ", app " + Application.version);
		UpdateOrLogin();
	}

	/// <summary>
	/// An empty database is created, an older one updated towards dbVersion; an up to date one
	/// goes on to the login.
	/// </summary>
	private void UpdateOrLogin() {
		if (string.IsNullOrEmpty(user.version)) {
			Debug.Log("[GAMEManager] creating the database");
			updatingFrom = string.Empty;
			dataMgr.InitDataAll();
		}
		else if (CompareVersion(user.version, dbVersion) < 0) {
			Debug.Log("[GAMEManager] updating the database from " + user.version);
			updatingFrom = user.version;
			dataMgr.UpdateVersion(user.version, dbVersion);
		}
		else {
			LoginOrWait();
		}
	}

	public void SetUpdateState(int curr, int total) {
		if (curr == 0) {
			ShowIntro(IntroState.Update);
			Debug.Log("[GAMEManager] running " + total + " update statements");
		}
		if (MainUIManager.realInstance != null)
			MainUIManager.realInstance.introUI.process = " " + curr + "/" + total;
	}

	/// <summary>
	/// End of a database script: another script follows until the target version is reached. A
	/// missing script leaves the version empty, and one that does not move the version would loop,
	/// so both stop the launch.
	/// </summary>
	public void FinishUpdate() {
		if (string.IsNullOrEmpty(user.version) || user.version == updatingFrom) {
			Debug.LogError("[GAMEManager] database update failed (version '" + user.version + "')");
			ShowIntro(IntroState.Stop);
			return;
		}
		Debug.Log("[GAMEManager] database version " + user.version);
		UpdateOrLogin();
	}

	/// <summary>
	/// A user known on this device logs in at once; a new one chooses login or restore on the
	/// intro, or logs in at once where there is no intro screen.
	/// </summary>
	private void LoginOrWait() {
		if (storyMgr == null)
			storyMgr = gameObject.AddComponent<StoryManager>();

		if (user.isRegistered || MainUIManager.realInstance == null)
			OnInit(true);
		else
			ShowIntro(IntroState.Login);
	}

	/// <summary>
	/// true: log in from the title (load the user and the lobby data, then the server user).
	/// false: back in the lobby from another scene; the main menu opens one frame later, once the
	/// new scene's objects have started.
	/// </summary>
	public void OnInit(bool isInGame) {
		if (!isInGame) {
			Debug.Log("[GAMEManager] back in the lobby");
			StartCoroutine(OpenLobby());
			return;
		}

		ShowIntro(IntroState.Load);
		user = dataMgr.GetUserInfo();
		regions = dataMgr.GetRegionsAll();
		_currStage = dataMgr.GetCurrentStage();
		pvpMgr.InitPvPInfo();
		questMgr.InitQuests();
		iapMgr.InitPurchasing();
		Debug.Log("[GAMEManager] user '" + user.nickName + "' level " + user.level + ", " + regions.Count +
			" regions, stage " + _currStage.stageNo);

		if (user.isRegistered) {
			LoadServerUser();
		}
		else {
			Debug.Log("[GAMEManager] registering with the server");
			netMgr.AddNewUser(user, OnUserAdded, OnServerFailed);
		}
	}

	private IEnumerator OpenLobby() {
		yield return null;
		ShowIntro(IntroState.Start);
		ShowIntro(IntroState.Finish);
	}

	private void OnUserAdded() {
		dataMgr.SetUserInfo(user);
		// The PvP info is kept under the user's id, which the user has only now.
		pvpMgr.isInit = false;
		pvpMgr.InitPvPInfo();
		Debug.Log("[GAMEManager] registered as user " + user.userId);
		LoadServerUser();
	}

	private void LoadServerUser() {
		netMgr.GetUserInfo(user.userId, OnServerUserLoaded, OnServerFailed);
	}

	private void OnServerUserLoaded() {
		Debug.Log("[GAMEManager] server user " + user.userId + " loaded");
		ShowIntro(IntroState.Wait);
	}

	/// <summary>
	/// A user the server refuses (banned, unknown, clock far off) stops at the intro; a server out
	/// of reach lets the game go on offline.
	/// </summary>
	private void OnServerFailed() {
		if (!user.serverEnabled) {
			Debug.LogWarning("[GAMEManager] the server refuses user " + user.userId + ": " + netMgr.errorMessage);
			ShowIntro(IntroState.Stop);
			if (MainUIManager.realInstance != null)
				uiMgr.OpenMessagePopup(netMgr.errorMessage);
			return;
		}
		Debug.LogWarning("[GAMEManager] server failure (" + netMgr.errorMessage + "): going on offline");
		ShowIntro(IntroState.Wait);
	}

	private void ShowIntro(IntroState state) {
		introState = state;
		Debug.Log("[GAMEManager] intro " + state);
		if (MainUIManager.realInstance != null)
			MainUIManager.realInstance.ShowIntro(state);
	}

	/// <summary>
	/// The touch on the intro: a story not yet begun starts with the tutorial stage, else the lobby
	/// opens.
	/// </summary>
	public void FinishIntro() {
		if (StoryManager.instance.storyProcess == StoryManager.startIntroProcess) {
			Debug.Log("[GAMEManager] loading the tutorial stage");
			SceneManager.LoadScene(StageManager.tutorialSceneName);
		}
		else {
			ShowIntro(IntroState.Finish);
		}
	}

	/// <summary>
	/// The region with that number, or with no number the region of the current stage; a region not
	/// found has an empty number.
	/// </summary>
	public Region GetRegion(string regionNo = null) {
		if (regionNo == null)
			regionNo = _currStage.region.regionNo;
		for (int i = 0; i < regions.Count; i++) {
			if (regions[i].regionNo == regionNo)
				return regions[i];
		}
		return new Region(string.Empty);
	}

	public void ExitGame() {
		Debug.Log("[GAMEManager] exit");
		Application.Quit();
	}

	public void FailureServer() {
		uiMgr.FinishLoading();
		uiMgr.OpenAlertMessage(locMgr.GetText("ServerFailure"));
	}

	/// <summary>
	/// The server started the raid: the attempt is counted (the raid region's clear order holds
	/// today's count) and the raid stage loads.
	/// </summary>
	public void OnStartRaid() {
		uiMgr.FinishLoading();
		pvpMgr.currRaidCount++;
		user.raidLastScore = 0;
		user.SetClearStage(PvPManager.raidRegion, pvpMgr.currRaidCount);
		Debug.Log("[GAMEManager] raid " + currDungeon.stageNo + ", attempt " + pvpMgr.currRaidCount);
		SceneManager.LoadScene(StageManager.raidSceneName);
	}

	public void GoToReviewLink() {
		Application.OpenURL("market://details?id=" + Application.identifier);
	}

	/// <summary>
	/// Sends the whole local game as a backup; the reply holds its restore number.
	/// </summary>
	public void BackupUserData(string initOrUpdate, EventDelegate.Callback onSuccess, EventDelegate.Callback onFail) {
		uiMgr.StartLoading();
		string backupJson = JsonTransfer.GetJsonBackup(Application.version, user.version);
		netMgr.SaveBackup(backupJson, initOrUpdate, onSuccess, onFail);
	}

	/// <summary>
	/// Fetches the backup of that restore number, writes it into the local database, then closes
	/// the backup on the server.
	/// </summary>
	public void RestoreUserData(string restoreCode, EventDelegate.Callback onSuccess, EventDelegate.Callback onFail) {
		uiMgr.StartLoading();
		netMgr.LoadBackup(restoreCode, delegate {
			string backup = netMgr.receiveData["backupdata"];
			StartCoroutine(JsonTransfer.RestoreFromJson(backup, Application.version, user.version, delegate {
				Debug.Log("[GAMEManager] backup " + restoreCode + " restored");
				netMgr.FinishRestore(restoreCode, onSuccess, onFail);
			}, onFail));
		}, onFail);
	}
}
