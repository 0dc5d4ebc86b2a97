/*
 * Runs a timed weekly dungeon stage whose stage data comes from GAMEManager.currDungeon. A
 * decreasing play timer calls FinishStage when it runs out, and a second timer plays the time-over
 * alert 10 s before the limit. OnStart also launches CheckFinish, which polls every 0.5 s and
 * finishes early once no enemies remain after the last spawn time in the final cycle. FinishStage
 * leads to FinishPhase (slow motion, zoom out), then to DefeatTeam, which picks success or failure
 * by the enemies left; isFinished guards against finishing twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageWeeklyManager : StageManager {

    private IEnumerator finishChecker;

    /// <summary>
    /// Reading the stage has a side effect: when currDungeon is Stage1001 it is replaced with
    /// Stage1101 before it is returned.
    /// </summary>
    public override Stage currStage { 
        get { 
            if(GAMEManager.instance.currDungeon.stageNo == "Stage1001"){
                GAMEManager.instance.currDungeon = DataManager.instance.GetStage("Stage1101");
            }
            return GAMEManager.instance.currDungeon; 
        }
        set { GAMEManager.instance.currDungeon = value; }
    }

    public override string bgSoundName {
        get { return "WeekBackground"; }
    }

    public override void OnInit( bool isFirst = false ) {
        EnemyController.instance.InitStage( currStage , 0);
        // Both timers start together in OnStart; with a maxPlayTime of 120, the alert fires at 110
        // s, when 10 s are left.
        TimeManager.instance.InitTimer( "StagePlayTime", TimerType.GameTimeDecrease, currStage.maxPlayTime, new EventDelegate(FinishStage), StageUIManager.realInstance.playTimeLabel );
        TimeManager.instance.InitTimer( "StageAlertTime", TimerType.GameTimeIncrease, currStage.maxPlayTime - 10, new EventDelegate(StageUIManager.realInstance.AlertTimeOver), null );
        UnitManager.instance.InitUnits(currStage);
        
        EffectManager.instance.RemoveAllEffect();
        StageUIManager.realInstance.InitStageUI();

        // On the first call only setup runs; otherwise the stage gets ready at once through
        // ReadyStage.
        if( !isFirst ) {
            ReadyStage();
        }
    }

    protected override void OnReady() {
        StartCoroutine( StageUIManager.realInstance.Ready() );
    }

    protected override void OnStart() {
        StoryManager.instance.DoStageStartStory( currStage.stageNo );
        CreateMission(true);

        StageUIManager.realInstance.ShowUnitLevelList();
        InputEventHandler.instance.StartMotionListener();
        
        TimeManager.instance.StartTimer( "StagePlayTime" );
        TimeManager.instance.StartTimer( "StageAlertTime" );
        EnemyController.instance.StartStage();

        // Stops an earlier checker so only one polls at a time.
        if( finishChecker != null ) {
            StopCoroutine( finishChecker );
        }
        finishChecker = CheckFinish();
        StartCoroutine( finishChecker );
    }

    private IEnumerator CheckFinish() {
        // Runs only while the stage is playing or paused; any other state ends the loop.
        while( currState == StageState.Play || currState == StageState.Pause ) {
            float playTime = TimeManager.instance.GetPassedTime("StagePlayTime");
            // Checks only inside the last maxStageFrame seconds; for example, with a maxPlayTime
            // of 180, a maxStageFrame of 60 and 150 s passed, 30 s remain, and 150 % 60 = 30 is
            // compared with the last spawn time.
            if( currStage.maxPlayTime - playTime < currStage.maxStageFrame ) {
                playTime %= currStage.maxStageFrame;
                float lastTime = EnemyController.instance.GetLastFrameTime();
                if( playTime > lastTime ) {
                    if( UnitManager.instance.GetUnitList( new Team[] { Team.Enemy }, -1, true ).Count == 0 ) {
                        FinishStage();
                        yield break;
                    }
                }                
            }
            yield return new WaitForSeconds(0.5f);
        }        
    }

    protected override void OnPause() {
        InputEventHandler.instance.StopMotionListener();
        EnemyController.instance.PauseStage();
        TimeManager.instance.PauseAll( true );
    }

    protected override void OnResume() {
        TimeManager.instance.ResumeAll();
        InputEventHandler.instance.StartMotionListener();
        EnemyController.instance.ResumeStage();
    }

    protected override void OnGiveUp() {
        InputEventHandler.instance.StopMotionListener();
        // DefeatTeam is called with reFinish false, so it does nothing if the stage has already
        // finished.
        EnemyController.instance.ExitStage();
        DefeatTeam( Team.Ally, false );
    }

    protected override bool OnChange( Stage nextStage ) {
        currState = StageState.Change;
        UIMission.RemoveMission();
        UIBoard.instance.StopBoard();

        EffectManager.instance.RemoveAllEffect();

        // Pauses before currStage changes; ChangeMap then initializes the new stage again.
        PauseStage();
        currStage = nextStage;

        StartCoroutine(StageUIManager.realInstance.ChangeMap( nextStage.bgObjectName, nextStage.bgOffset ) );

        return true;
    }

    protected override void OnExit() {
        // Resumes the timers that PauseStage or DefeatTeam paused.
        TimeManager.instance.ResumeAll();
    }

    
    public override void DefeatTeam( Team team, bool reFinish = false ) {
        // FinishStage sets isFinished before FinishPhase runs, which is why FinishPhase passes
        // reFinish as true.
        if( isFinished == false || reFinish ) {
            isFinished = true;
            TimeManager.instance.RemoveTimer("StagePlayTime");
            TimeManager.instance.RemoveTimer("StageAlertTime");
            PauseStage();

            if( team == Team.Ally ) {
                currState = StageState.Failure;
            }
            else {
                currState = StageState.Success;
                // When a clear story runs, the quest, rewards and finish panel are skipped in this
                // call.
                if( StoryManager.instance.DoStageClearStory( currStage.stageNo ) ) {
                    return;
                }
            }

            QuestManager.instance.AchieveStageQuest( currStage, currState, killedMonsterList );

            AddStageRewards( currState );
            ApplyStageRewards();
            StageUIManager.realInstance.OpenFinishPanel();
        }
    }

    public void FinishStage() {
        if( !isFinished ) {
            isFinished = true;
            StartCoroutine( FinishPhase() );
        }
    }

    private IEnumerator FinishPhase() {
        // The 1 s wait is in scaled time under the lowered scale; the 0.5 s realtime wait matches
        // the zoom-out duration.
        TimeManager.instance.ModifyTimeScale(0.3f);

        yield return new WaitForSeconds(1f);
        StageUIManager.realInstance.ZoomOutMap( 0.5f, UIBattleMap.instance.minZoom );
        yield return new WaitForSecondsRealtime( 0.5f );

        TimeManager.instance.RestoreTimeScale();

        // check remain enemy.
        if( UnitManager.instance.GetUnitList( new Team[] { Team.Enemy }, -1, true ).Count > 0 ) {
            DefeatTeam( Team.Ally, true );   // defeat ally
        }
        else {
            DefeatTeam( Team.Enemy, true );   // defeat enemy
        }
    }

    public override int ChangeTalkState( int currTalkState ) {
        // Moves talk state 0 to 1 once 20 s or less remain; other states are returned unchanged.
        if( currTalkState == 0 && TimeManager.instance.GetRemainTime("StagePlayTime") <= 20f ) {
            currTalkState++;
        }
        return currTalkState;
    }
}
