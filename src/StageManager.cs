using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Base of every battle mode. One subclass sits in each stage scene with the scene's managers; it
/// runs the stage through init, ready, start, pause and resume, finish, change and exit, and calls
/// the subclass hooks at each step.
/// </summary>
public abstract class StageManager : MonoBehaviour {
	// Scenes loaded by GAMEManager.OnStartRaid and GAMEManager.FinishIntro.
	public const string raidSceneName = "RaidStage";
	public const string tutorialSceneName = "TutorialStage";

	// Frame times are floats from the database; two times closer than this are the same frame.
	private const float frameTimeEpsilon = 0.001f;

	/// <summary>
	/// The scene's stage; null in the lobby.
	/// </summary>
	public static StageManager instance { get; private set; }

	public UnitManager unitMgr;
	public EffectManager effectMgr;
	public EnemyController enemyCtrlr;
	public MagicManager magicMgr;
	public InputEventHandler inputHandler;

	public StageState currState { get; set; }
	public List<Item> rewardList { get; set; } = new List<Item>();
	public int totalExp { get; set; }
	public UIMission currMission { get; set; }

	protected bool isFinished;
	protected Dictionary<string, int> killedMonsterList = new Dictionary<string, int>();

	private List<Mission> missionList;

	#region Properties
	public virtual Stage currStage {
		get { return GAMEManager.instance.currStage; }
		set { GAMEManager.instance.currStage = value; }
	}

	public string currStageName {
		get { return currStage.stageName; }
	}

	public virtual string startRegionName {
		get { return currStage.region.name; }
	}

	public virtual string startName {
		get { return currStageName; }
	}

	public virtual string bgSoundName {
		get { return "StageBackground"; }
	}
	#endregion

	#region Hooks of the subclasses
	public abstract void OnInit(bool isFirst = false);
	protected abstract void OnReady();
	protected abstract void OnStart();
	protected abstract void OnPause();
	protected abstract void OnResume();
	protected abstract void OnGiveUp();
	protected abstract bool OnChange(Stage nextStage);
	protected abstract void OnExit();
	public abstract void DefeatTeam(Team team, bool reFinish = false);
	public abstract int ChangeTalkState(int currTalkState);
	#endregion

	protected void Awake() {
		instance = this;
	}

	/// <summary>
	/// On the first init the ready sequence is started here; later inits (after a map change) let
	/// the subclass start it.
	/// </summary>
	protected void Start() {
		InitStage(true);
		ReadyStage();
	}

	protected void OnDestroy() {
		if(instance == this)
			instance = null;
	}

	#region Lifecycle
	/// <summary>
	/// Resets the run (finish guard, kills, exp) and plays the stage music before the subclass
	/// init, so a subclass that plays its own music wins.
	/// </summary>
	public void InitStage(bool isFirst = false) {
		isFinished = false;
		killedMonsterList.Clear();
		totalExp = 0;
		SoundManager.instance.PlayBGSound(bgSoundName);
		OnInit(isFirst);
	}

	public void ReadyStage() {
		currState = StageState.Ready;
		OnReady();
	}

	public void StartStage() {
		currState = StageState.Play;
		OnStart();
	}

	/// <summary>
	/// Also called while changing or finishing; only a playing stage becomes paused.
	/// </summary>
	public void PauseStage() {
		OnPause();
		if(currState == StageState.Play)
			currState = StageState.Pause;
	}

	/// <summary>
	/// The hook always runs, so time stopped by a pause comes back; only a paused stage becomes
	/// playing again.
	/// </summary>
	public void ResumeStage() {
		OnResume();
		if(currState == StageState.Pause)
			currState = StageState.Play;
	}

	public void GiveUpStage() {
		OnGiveUp();
	}

	/// <summary>
	/// False when the subclass has not changed yet (it may finish the change later).
	/// </summary>
	public bool ChangeStage(string stageNo) {
		return OnChange(DataManager.instance.GetStage(stageNo));
	}

	public bool ChangeNextStage() {
		return OnChange(DataManager.instance.GetNextStage(currStage));
	}

	/// <summary>
	/// Opens the stage again from the start by loading this scene anew.
	/// </summary>
	protected void ReopenStage(Stage stage) {
		currStage = stage;
		OnExit();
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void ExitStage() {
		OnExit();
		SceneManager.LoadScene("Main");
	}
	#endregion

	#region Rewards
	/// <summary>
	/// A cleared stage adds its rewards and clear exp; returns the reward count.
	/// </summary>
	public virtual int AddStageRewards(StageState result) {
		if(result == StageState.Success) {
			rewardList.AddRange(currStage.GetRewards());
			totalExp = currStage.clearExp;
		}
		return rewardList.Count;
	}

	/// <summary>
	/// Applies what is not applied yet (an item is applied once) and saves the user.
	/// </summary>
	protected void ApplyStageRewards() {
		for(int i = 0; i < rewardList.Count; i++) {
			if(!rewardList[i].isApplied)
				rewardList[i].ApplyItem();
		}
		DataManager.instance.UpdateUserInfo(User.instance);
	}

	public void AddReward(Item item, bool apply) {
		rewardList.Add(item);
		if(apply)
			item.ApplyItem();
	}

	public void AddKillMonster(string unitNo, int count) {
		if(killedMonsterList.ContainsKey(unitNo))
			killedMonsterList[unitNo] += count;
		else
			killedMonsterList.Add(unitNo, count);
	}
	#endregion

	/// <summary>
	/// The first mission of a run reads the stage's missions; the next ones pick from that list.
	/// </summary>
	public void CreateMission(bool isFirst = false) {
		if(isFirst || missionList == null)
			missionList = DataManager.instance.GetMissionByStage(currStage.stageNo);
		currMission = UIMission.CreateMission(missionList);
	}

	#region Spawn frames
	// Frames repeat every maxStageFrame seconds; e.g. with 30, play time 47 is time 17 of the
	// second cycle.
	private float GetCycleStart(float frameTime, float cycle) {
		if(cycle <= 0)
			return 0;
		return Mathf.FloorToInt((frameTime + frameTimeEpsilon) / cycle) * cycle;
	}

	/// <summary>
	/// Index of the frame that comes at this play time, or -1 when none does.
	/// </summary>
	public int GetFrameIndex(float frameTime) {
		Stage stage = currStage;
		float cycleTime = frameTime - GetCycleStart(frameTime, stage.maxStageFrame);
		for(int i = 0; i < stage.unitFrameList.Count; i++) {
			if(Mathf.Abs(stage.unitFrameList[i].frameTime - cycleTime) < frameTimeEpsilon)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Play time of the first frame after this one, going on into the next cycle.
	/// </summary>
	public float GetNextFrameTime(float frameTime) {
		Stage stage = currStage;
		List<StageFrame> frames = stage.unitFrameList;
		if(frames.Count == 0)
			return float.MaxValue;

		float cycleStart = GetCycleStart(frameTime, stage.maxStageFrame);
		for(int i = 0; i < frames.Count; i++) {
			if(cycleStart + frames[i].frameTime > frameTime + frameTimeEpsilon)
				return cycleStart + frames[i].frameTime;
		}
		return cycleStart + stage.maxStageFrame + frames[0].frameTime;
	}
	#endregion
}
