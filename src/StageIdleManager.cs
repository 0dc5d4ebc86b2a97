/*
 * Runs one stage or dungeon through its lifecycle hooks. Init resets enemies, timers, units,
 * effects, the UI and the board. Start launches the mission, input, both timers and the enemies,
 * and pause and resume toggle those same systems. A timeout, giving up or a team's defeat ends the
 * run as a failure or success, grants rewards and opens the finish panel. Every hook reaches the
 * stage through currStage, which picks the dungeon or normal stage from the simulator's dungeon
 * flag at each access.
 */
using UnityEngine;

public class StageIdleManager : StageManager
{
    /// <summary>
    /// The dungeon flag is read on every get and set, so changing it mid-run switches which stored
    /// record all later hooks read and overwrite.
    /// </summary>
    public override Stage currStage
    {
        get
        {
            if (SimulatorManager.instance.isDungeon)
            {
                return GAMEManager.instance.currDungeon;
            }
            else {
                return GAMEManager.instance.currStage;
            }
        }
        set
        {
            if (SimulatorManager.instance.isDungeon)
            {
                GAMEManager.instance.currDungeon = value;
            }
            else
            {
                GAMEManager.instance.currStage = value;
            }
        }
    }

    /// <summary>
    /// Starts false so that InitStageUI is passed true only on the first OnInit.
    /// </summary>
    private bool isInit = false;
    public override void OnInit(bool isFirst = false)
    {
        // 스테이지 연출 관련 초기화
        EnemyController.instance.InitStage(currStage);
        // The play timer counts up and calls FailureStage when it reaches maxPlayTime. The alert
        // timer gets maxPlayTime minus 10, so a 60-second stage passes 50.
        TimeManager.instance.InitTimer("StagePlayTime", TimerType.GameTimeIncrease, currStage.maxPlayTime, new EventDelegate(FailureStage), StageUIManager.realInstance.playTimeLabel);
        TimeManager.instance.InitTimer("StageAlertTime", TimerType.GameTimeDecrease, currStage.maxPlayTime - 10.0f, new EventDelegate(StageUIManager.realInstance.AlertTimeOver) );
        UnitManager.instance.RemoveAllUnit();
        EffectManager.instance.RemoveAllEffect();
        StageUIManager.realInstance.InitStageUI(!isInit);
        SimulatorManager.instance.InitBoard(UIBoard.instance);
        isInit = true;
    }
    protected override void OnReady()
    {
        StartCoroutine(StageUIManager.realInstance.Ready());
    }
    protected override void OnStart()
    {
        CreateMission(true);

        StageUIManager.realInstance.ShowUnitLevelList();
        InputEventHandler.instance.StartMotionListener();
        TimeManager.instance.StartTimer("StagePlayTime");
        TimeManager.instance.StartTimer("StageAlertTime");
        EnemyController.instance.StartStage();
    }
    protected override void OnPause()
    {
        InputEventHandler.instance.StopMotionListener();
        EnemyController.instance.PauseStage();
        TimeManager.instance.PauseAll();
    }
    protected override void OnResume()
    {
        TimeManager.instance.ResumeAll();
        InputEventHandler.instance.StartMotionListener();
        EnemyController.instance.ResumeStage();
    }
    protected override void OnGiveUp()
    {
        InputEventHandler.instance.StopMotionListener();
        EnemyController.instance.ExitStage();
        DefeatTeam(Team.Ally);
        StageUIManager.realInstance.OpenFinishPanel();
    }

    protected override bool OnChange(Stage nextStage)
    {
        // The Change state is set before pausing, and only then is the stage swapped. The map
        // change then runs as a coroutine with the new stage's background name and offset.
        currState = StageState.Change;
        UIMission.RemoveMission();
        PauseStage();
        currStage = nextStage;
        StartCoroutine(StageUIManager.realInstance.ChangeMap(nextStage.bgObjectName, nextStage.bgOffset));
        return true;
    }
    protected override void OnExit()
    {
        // Resumes timers so none stay paused after the stage is left.
        TimeManager.instance.ResumeAll();
    }

    /// <summary>
    /// Used as the play timer's callback, so running out of time counts as an ally defeat.
    /// </summary>
    public void FailureStage()
    {
        DefeatTeam(Team.Ally);
    }
    /// <summary>
    /// Ally defeat yields Failure. Any other team yields Success and records the clear under the
    /// stage's region number and order. Rewards are computed from the state just set, before the
    /// finish panel opens.
    /// </summary>
    public override void DefeatTeam(Team team, bool reFinish = false)
    {
        if (team == Team.Ally)
        {
            currState = StageState.Failure;
        }
        else
        {
            currState = StageState.Success;
            User.instance.SetClearStage(currStage.region.regionNo, currStage.stageOrder);            
        }

        // 보상
        AddStageRewards(currState);

        // 스테이지 성공/실패 UI 표시
        StageUIManager.realInstance.OpenFinishPanel();
    }

    /// <summary>
    /// Returns the talk state unchanged.
    /// </summary>
    public override int ChangeTalkState(int currTalkState)
    {
        return currTalkState;
    }
}
