/*
 * Runs the tutorial stage as a chain of scripted steps in TutorialProcess. The first OnInit call
 * plays intro music, resets story progress and opens the intro scene. A later call builds the
 * tutorial stage, spawns an ally portal and an enemy boss that can neither attack nor cast, places
 * the camera and starts step 0. Each of steps 0 to 3 ends with a speech whose finish callback
 * (StartStage, UseLegendUnit, SetBossAttack, LeaveBattle) continues the flow, and OnStart starts
 * step 1. Steps 4, 5 and 6 are started by MoveTown, DropMoa and MeetMoa.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageTutorialManager : StageManager {

    /// <summary>
    /// With isFirst true only the intro scene opens and no stage is built; the other branch builds
    /// the stage and starts step 0.
    /// </summary>
    public override void OnInit( bool isFirst = false ) {
        if( isFirst ) {
            SoundManager.instance.PlayBGSound("introBG");
            StoryManager.instance.storyProcess = 0;
            firstScene.Open();
        }
        else {
            firstScene.StopSound();
            GAMEManager.instance.currStage = DataManager.instance.GetStage( tutorialStageNo );
            EnemyController.instance.InitStage( currStage , Board.maxTotalUnitCoinCount);
            EffectManager.instance.RemoveAllEffect();
            // The timer counts up and has a null callback, so nothing set up here ends the stage
            // when time passes.
            TimeManager.instance.InitTimer( "StagePlayTime", TimerType.GameTimeIncrease, currStage.maxPlayTime, null, StageUIManager.realInstance.playTimeLabel );
            // Limits the coin set to tutorialCoinIds; OnExit resets it with null.
            CoinManager.instance.InitCoins(tutorialCoinIds);
            StageUIManager.realInstance.InitStageUI();

            // create portal & boss
            UnitManager.instance.CreateUnit( "Unit000", StageUIManager.realInstance.GetBossLocation(Team.Ally), Team.Ally, false, true );
            UIUnit boss = UnitManager.instance.CreateUnit( currStage.bossNo, StageUIManager.realInstance.GetBossLocation(Team.Enemy), Team.Enemy, false, true);
            // Attack stays off until step 3, which turns it on only for the boss's single magic
            // cast.
            boss.isAttackable = false;
            boss.isCastable = false;
            UIBattleMap.instance.SetCameraZoom( UIBattleMap.instance.presetZoom );
            // Centers the camera at half of minCameraPosition.x to the left; for example, a
            // minimum x of 10 gives a camera x of -5.
            UIBattleMap.instance.SetCameraPosition( Vector3.left * UIBattleMap.instance.minCameraPosition.x * 0.5f );

            // Step 0 holds the boss still and speaks S002, then calls StartStage; OnStart then
            // runs step 1.
            StartCoroutine( TutorialProcess(0) );

        }
    }

    /// <summary>
    /// Tweens, scenes and sound used by the scripted steps: shakeTweener and fader by SpeakPilot,
    /// finalShakeTweener, finalBG and crashSound by steps 5 and 6, stageFader by LeaveBattle.
    /// </summary>
    public TweenPosition shakeTweener;
    public TweenPosition finalShakeTweener;
    public TweenAlpha fader;
    public TweenColor alertColor;
    public UIPopupWindow stageFader;
    public UIIntroScene firstScene;
    public UIScene finalScene;
    public GameObject finalBG;
    public string crashSound;

    public string tutorialStageNo = "Stage0000";
    /// <summary>
    /// Passed to CoinManager.InitCoins when the tutorial stage is built.
    /// </summary>
    public string[] tutorialCoinIds;

    
    protected override void OnReady() {

    }
    
    /// <summary>
    /// Only marks the state as Change and reports success; no other stage is loaded here.
    /// </summary>
    protected override bool OnChange( Stage nextStage ) { 
        currState = StageState.Change;
        return true;    
    }

    /// <summary>
    /// Restores the default coin set and default stage before moving the story forward.
    /// </summary>
    protected override void OnExit() { 
        CoinManager.instance.InitCoins(null);
        GAMEManager.instance.currStage = DataManager.instance.GetStage(GAMEManager.instance.defaultStageNo);
        StoryManager.instance.ToNextStory();
    }
    
    /// <summary>
    /// Giving up leaves the whole game instead of ending the stage with a defeat.
    /// </summary>
    protected override void OnGiveUp() { 
        GAMEManager.instance.ExitGame();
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

    /// <summary>
    /// Starts step 1, which clicks the unit slots by itself.
    /// </summary>
    protected override void OnStart() {
        UIBoard.instance.StartBoard();
        TimeManager.instance.ResumeAll();
        
        StageUIManager.realInstance.ShowUnitLevelList();
        InputEventHandler.instance.StartMotionListener();
        TimeManager.instance.StartTimer( "StagePlayTime" );
        EnemyController.instance.StartStage();   

        StartCoroutine( TutorialProcess(1) );
    }
    
    /// <summary>
    /// Left empty, so a team defeat never ends the tutorial; it ends through LeaveBattle, ExitStage
    /// or OnSkip.
    /// </summary>
    public override void DefeatTeam(Team team, bool reFinish = false) { }

    /// <summary>
    /// Loops the alert color, speaks S001 and hooks the looped shake, the intro sound and the fade
    /// to the end of that speech, the first with SetOnFinishSpeak and the other two with
    /// AddOnFinishSpeak.
    /// </summary>
    public void SpeakPilot() {
        alertColor.ResetToBeginning();
        alertColor.onFinished.Clear();
        alertColor.style = UITweener.Style.Loop;
        alertColor.PlayForward();
        SpeechManager.instance.TalkInScene( "S001" );

        shakeTweener.ResetToBeginning();
        shakeTweener.style = UITweener.Style.Loop;
        SpeechManager.instance.SetOnFinishSpeak( new EventDelegate(shakeTweener.PlayForward) );
        SpeechManager.instance.AddOnFinishSpeak( new EventDelegate(firstScene.PlaySound) );
        SpeechManager.instance.AddOnFinishSpeak( new EventDelegate(fader.PlayForward) );
        shakeTweener.onFinished.Clear();
    }


    /// <summary>
    /// Chooses the scripted step by idx, 0 to 6; any other value does nothing.
    /// </summary>
    private IEnumerator TutorialProcess( int idx ) {
        if( idx == 0 ) {
            UIUnit boss = UnitManager.instance.GetBossUnit(Team.Enemy);
            boss.SetMovable(false);
            yield return new WaitForSeconds(4f);
            SpeechManager.instance.TalkInScene("S002");
            SpeechManager.instance.SetOnFinishSpeak(new EventDelegate(StartStage));
        }
        else if( idx == 1 ) {
            yield return new WaitForSeconds(1f);
            // Clicks slots 0 to 3 one second apart, then lets play run for 20 s, which is 24 s in
            // total before the pause.
            UIBoard.instance.unitSlots[0].OnClickSlot();
            yield return new WaitForSeconds(1f);
            UIBoard.instance.unitSlots[1].OnClickSlot();
            yield return new WaitForSeconds(1f);
            UIBoard.instance.unitSlots[2].OnClickSlot();
            yield return new WaitForSeconds(1f);
            UIBoard.instance.unitSlots[3].OnClickSlot();
            yield return new WaitForSeconds(20f);

            PauseStage();
            SpeechManager.instance.TalkInScene("S003");
            SpeechManager.instance.SetOnFinishSpeak(new EventDelegate(UseLegendUnit));

        }
        else if( idx == 2 ) {
            UIBoard.instance.legendSlot.OnClickSlot();
            // Places the legend unit at map location (20,1).
            UIBattleMap.instance.OnSelection( new Location(20,1) );
            yield return new WaitForSeconds(5f);
            // Magic slot 0 is used only when it holds a coin.
            if(!UIBoard.instance.magicSlots[0].isEmpty){
                UIBoard.instance.magicSlots[0].DoCoinAction();
            }
            yield return new WaitForSeconds(2f);
            PauseStage();
            SpeechManager.instance.TalkInScene("S004");
            SpeechManager.instance.SetOnFinishSpeak(new EventDelegate(SetBossAttack));
        }
        else if( idx == 3 ) {
            UIUnit enemyBoss = UnitManager.instance.GetBossUnit(Team.Enemy);
            // Gives the boss a DamageUp condition with value 999 before its one cast.
            UICondition buff = enemyBoss.AddCondition( UnitCondition.DamageUp, 100f );
            buff.SetValue( 999 );
            enemyBoss.isAttackable = true;
            yield return new WaitForSeconds(2f);
            // The boss needs a UIMagic component among its children for this call.
            enemyBoss.GetComponentInChildren<UIMagic>().CastMagic();
            enemyBoss.isAttackable = false;
            yield return new WaitForSeconds(5f);
            PauseStage();
            // Clears the board before S005; LeaveBattle then sets Failure and opens stageFader.
            UIBoard.instance.RemoveAllCoins();
            SpeechManager.instance.TalkInScene("S005");
            SpeechManager.instance.SetOnFinishSpeak(new EventDelegate(LeaveBattle));
        }
        else if( idx == 4 ) {
            SpeechManager.instance.TalkInScene("S006", new EventDelegate(DropMoa));
        }
        else if( idx == 5 ) {
            // Shows the final background, then shakes it and plays the crash sound after 3 s; step
            // 6 starts only through MeetMoa.
            finalBG.SetActive(true);
            yield return new WaitForSeconds(3f);

            finalShakeTweener.PlayForward();
            SoundManager.instance.Play(crashSound);

        }
        else if( idx == 6 ) {
            yield return new WaitForSeconds(1f);
            finalBG.SetActive(false);
            SpeechManager.instance.TalkInScene("S007");
            SpeechManager.instance.SetOnFinishSpeak(new EventDelegate(ExitStage));
        }
    }

    public void UseLegendUnit() {
        ResumeStage();
        StartCoroutine( TutorialProcess(2) );

    }
    public void SetBossAttack() {
        ResumeStage();

        StartCoroutine( TutorialProcess(3) );
    }
    public void LeaveBattle() {
        currState = StageState.Failure;
        stageFader.Open();
    }

    public void DropMoa() {
        StartCoroutine( TutorialProcess(5) );
    }

    public void MeetMoa() {
        StartCoroutine( TutorialProcess(6) );
    }

    public void MoveTown() {
        ResumeStage();
        UnitManager.instance.RemoveAllUnit();
        StartCoroutine( TutorialProcess(4) );
    }

    /// <summary>
    /// Talk state never changes in the tutorial.
    /// </summary>
    public override int ChangeTalkState( int currTalkState ) {
        return currTalkState;
    }

    public void OnSkip() {
        ExitStage();
    }
}
