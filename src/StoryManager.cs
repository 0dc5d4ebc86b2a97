/*
 * Runs the game's scenario sequence. The main story moves through numbered process steps, and
 * short sub-stories each play one speech. ToNextStory does the action for the current step of
 * currentStory and then increments the step. Speech lines receive ToNextStory as their completion
 * callback, so each talk-then-act pair chains on its own. The Do... entry points take a stage
 * number, a stage state or nothing, and advance the story only when the current step equals the
 * checkpoint expected at that moment. Main-story progress is saved when it lands on a checkpoint
 * constant; sub-stories are saved when they finish and hand control back to MainStory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* Main Story 스토리 진행 구간 정리
 * - 1 시작 스토리부터
 * - 4 스네일 클리어까지
 * - 18 보스 3스테이지 클리어까지
 * - 19 일반모드 클리어
 * - 20 하드모드 해금 튜로리얼
 * - 24 하드모드 클리어
 * - 25 엔딩차스 
 * - 26 최종 스테이지 해금 튜토리얼
 * - 27 동쪽 던전 클리어까지
 * - 31
 * - 32 세계의 톱니 3 도감까지
 * - 33 엔딩 4
 */

/// <summary>
/// 스토리 매니저
/// 게임진행도에 따라 시나리오를 진행시킨다.
/// </summary>
public class StoryManager : MonoBehaviour 
{

    // static variable
    public static StoryManager instance { get { return (GAMEManager.instance != null) ? GAMEManager.instance.storyMgr : null; } }
    /// <summary>
    /// These are the checkpoint values of MainStory.currProcess, and each is a step where the story
    /// waits for an outside trigger. The values between them (2, 5, 7, 17 and so on) are
    /// intermediate steps, which storyIsProcessing reports as in progress.
    /// </summary>
    public const int startIntroProcess = 0;
    public const int startMainProcess = 1;
    public const int firstStageProcess = 3;
    public const int vakarineGetProcess = 4;
    public const int amunetMeetProcess = 6;
    public const int amunetDefeatProcess = 8;
    public const int golemBossMeetProcess = 10;
    public const int dragonBossMeetProcess = 12;
    public const int volBossMeetProcess = 14;
    public const int volBossDefeatProcess = 16;
    public const int clearNormalProcess = 19;
    public const int volHardBossDefeatProcess = 21;
    public const int clearHardProcess = 23;
    public const int startFinalProcess = 25;
    public const int finalRegionProcess = 27;
    public const int finalBossMeetProcess = 29;
    public const int finalBossDefeatProcess = 31;
    public const int finalEndingProcess = 33;
    /// <summary>
    /// This is one past finalEndingProcess. No ToNextStory case handles it, so it marks the end of
    /// the main story.
    /// </summary>
    public const int finishAllStories = 34;

    // variable
    [HideInInspector] public Scenario currentStory;
    /// <summary>
    /// Maps a stage number to the MainStory step that must be current when that stage starts. A
    /// value of startIntroProcess (0) means something else: it starts the sub-story whose
    /// startState equals that stage number.
    /// </summary>
    public Dictionary<string, int> stageStartStories = new Dictionary<string, int>();
    /// <summary>
    /// Maps a stage number to the MainStory step that must be current when that stage is cleared,
    /// so that its clear story plays.
    /// </summary>
    public Dictionary<string, int> stageClearStories = new Dictionary<string, int>();
    /// <summary>
    /// Awake fills this from DataManager unless it already holds entries. Every GetScenario lookup
    /// searches it.
    /// </summary>
    [HideInInspector] public List<Scenario> scenarioList = new List<Scenario>();

    // property
    public bool storyIsProcessing
    {
        get
        {
            if (currentStory != null)
            {
                if (currentStory.id == "MainStory")
                {
                    // Each checkpoint constant, including 0 and 34, counts as idle. Any other
                    // MainStory step, for example 2, 5 or 17, is the middle of a talk-then-act
                    // chain and reports true.
                    if (currentStory.currProcess == startIntroProcess ||
                        currentStory.currProcess == startMainProcess ||
                        currentStory.currProcess == firstStageProcess ||
                        currentStory.currProcess == vakarineGetProcess ||
                        currentStory.currProcess == amunetMeetProcess ||
                        currentStory.currProcess == amunetDefeatProcess ||
                        currentStory.currProcess == golemBossMeetProcess ||
                        currentStory.currProcess == dragonBossMeetProcess ||
                        currentStory.currProcess == volBossMeetProcess ||
                        currentStory.currProcess == volBossDefeatProcess ||
                        currentStory.currProcess == clearNormalProcess ||
                        currentStory.currProcess == volHardBossDefeatProcess ||
                        currentStory.currProcess == clearHardProcess ||
                        currentStory.currProcess == startFinalProcess ||
                        currentStory.currProcess == finalRegionProcess ||
                        currentStory.currProcess == finalBossMeetProcess ||
                        currentStory.currProcess == finalBossDefeatProcess ||
                        currentStory.currProcess == finalEndingProcess ||
                        currentStory.currProcess == finishAllStories)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // A sub-story counts as running once it is past step 0. It finishes at step 1,
                    // and FinishStory then swaps currentStory back to MainStory, so from that
                    // point this check applies to the main story again.
                    return currentStory.currProcess > startIntroProcess;
                }
            }
            else
            {
                return false;
            }
        }
    }

    public int storyProcess
    {
        set
        {
            if (currentStory != null)
            {
                // The value is stored before the save check because storyIsProcessing reads the
                // new currProcess.
                currentStory.currProcess = value;

                // Only MainStory checkpoint values are persisted. For example, going from 1 to 2
                // in the opening chain is not saved, but going from 2 to 3 (firstStageProcess) is,
                // so the value saved here is always a checkpoint. Sub-stories are saved by
                // FinishStory instead.
                if (currentStory.id == "MainStory" && storyIsProcessing == false)
                {
                    DataManager.instance.UpdateScenario(currentStory);
                }
            }
        }
        get 
        {
            if (currentStory == null)
            {
                // With no current story the getter returns 0, the same value as startIntroProcess.
                return 0;
            }
            else
            {
                return currentStory.currProcess; 
            }
        }
    }


    // Unity methods
    void Awake()
    {
        // A list already filled before Awake is kept. Otherwise all scenarios are loaded and
        // MainStory is selected; currentStory stays null if no scenario has that id.
        if (scenarioList.Count == 0)
        {
            scenarioList = DataManager.instance.GetScenariosAll();

            currentStory = GetScenario("MainStory");
        }

        // Initialize stage start stories
        stageStartStories.Add("Stage0001", firstStageProcess);

        // Dictionary.Add throws on a repeated key, so each stage number may appear only once per
        // dictionary. Stage0005 appears in both dictionaries, once with its start step and once
        // with its clear step.
        stageStartStories.Add("Stage0005", amunetMeetProcess);
        stageStartStories.Add("Stage0010", golemBossMeetProcess);
        stageStartStories.Add("Stage0015", dragonBossMeetProcess);
        stageStartStories.Add("Stage0020", volBossMeetProcess);

        // These zero entries start the sub-story bound to the stage instead of a main-story step;
        // see DoStageStartStory.
        stageStartStories.Add("Stage0101", 0);
        stageStartStories.Add("Stage0107", 0);
        stageStartStories.Add("Stage0114", 0);
        stageStartStories.Add("Stage0120", 0);

        // These two entries carry the final region and final boss meetings, which wait at steps 27
        // and 29.
        stageStartStories.Add("Stage0121", finalRegionProcess);
        stageStartStories.Add("Stage0125", finalBossMeetProcess);


        // Initialize stage clear stories
        stageClearStories.Add("Stage0004", vakarineGetProcess);
        stageClearStories.Add("Stage0005", amunetDefeatProcess);
        stageClearStories.Add("Stage0020", volBossDefeatProcess);

        stageClearStories.Add("Stage0120", volHardBossDefeatProcess);
        stageClearStories.Add("Stage0125", finalBossDefeatProcess);
    }


    // method
    public void StartStory(string storyId)
    {
        // GetScenario returns null for an unknown id, and ToNextStory then reads currentStory.id,
        // so storyId must name a loaded scenario.
        currentStory = GetScenario(storyId);

        ToNextStory();
    }

    /// <summary>
    /// DoStageStartStory uses this overload when it already holds the sub-story found by its start
    /// state.
    /// </summary>
    private void StartStory(Scenario scene)
    {
        currentStory = scene;

        ToNextStory();
    }

    public void FinishStory()
    {
        // The finishing story is saved with its final step before currentStory is pointed back at
        // MainStory. Reversing these two lines would save MainStory instead.
        DataManager.instance.UpdateScenario(currentStory);

        currentStory = GetScenario("MainStory");
    }

    /// <summary>
    /// Dispatches on the story id and its current step, then increments the step at the end. Speech
    /// steps pass ToNextStory as the callback, so the following step runs when the speech ends.
    /// Other steps end the chain until a Do... method or another caller calls this again.
    /// </summary>
    public void ToNextStory()
    {
        if (currentStory.id == "MainStory")
        {
            switch (storyProcess)
            {
                // Step 0 has no action here; the trailing increment alone moves the main story to
                // startMainProcess.
                case startIntroProcess:
                    break;
                case startMainProcess:

                    // At step 1 the speech starts and the increment sets 2. When S008 ends, the
                    // callback runs step 2, which queues three tutorials and increments to 3
                    // (firstStageProcess), the first saved checkpoint.
                    SpeechManager.instance.TalkInScene("S008", new EventDelegate(ToNextStory));
                    break;
                case startMainProcess + 1:

                    TutorialManager.instance.InitTutorial(Tutorial.OpenChest);
                    TutorialManager.instance.InitTutorial(Tutorial.SetCoinOnBoard);
                    TutorialManager.instance.InitTutorial(Tutorial.StartStage);
                    TutorialManager.instance.GoToNextTutorial();
                    break;
                case firstStageProcess: // 스테이지 1 - 코인: 소 나누기

                    // This step is reached from DoStageStartStory on Stage0001. It increments to
                    // vakarineGetProcess, the step that the Stage0004 clear story waits for.
                    TutorialManager.instance.InitTutorial(Tutorial.UseCoin);
                    TutorialManager.instance.GoToNextTutorial();
                    break;
                case vakarineGetProcess:

                    SpeechManager.instance.TalkInScene("S036", new EventDelegate(ToNextStory));
                    break;
                case vakarineGetProcess + 1:

                    StageManager.instance.DefeatTeam(Team.Enemy, true);
                    break;
                case amunetMeetProcess:

                    // Stage-start meetings pause everything during the speech. The matching +1
                    // step resumes time and starts the tutorial that DoStageStartStory queued,
                    // because DoStageStartStory returns before its own StartTutorial call when a
                    // story plays.
                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S037", new EventDelegate(ToNextStory));
                    break;
                case amunetMeetProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case amunetDefeatProcess:

                    SpeechManager.instance.TalkInScene("S038", new EventDelegate(ToNextStory));
                    break;
                case amunetDefeatProcess + 1:

                    StageManager.instance.DefeatTeam(Team.Enemy, true);
                    break;
                case golemBossMeetProcess:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S039", new EventDelegate(ToNextStory));
                    break;
                case golemBossMeetProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case dragonBossMeetProcess:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S040", new EventDelegate(ToNextStory));
                    break;
                case dragonBossMeetProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case volBossMeetProcess:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S041", new EventDelegate(ToNextStory));
                    break;
                case volBossMeetProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case volBossDefeatProcess:

                    SpeechManager.instance.TalkInScene("S042", new EventDelegate(ToNextStory));
                    break;
                case volBossDefeatProcess + 1:

                    // After this step the story rests at 18, which no Do... method checks. The
                    // enemy defeat at 18 runs on the next call that reaches ToNextStory, and that
                    // call leads to clearNormalProcess.
                    StageUIManager.realInstance.ShowEnding();
                    break;
                case volBossDefeatProcess + 2:

                    StageManager.instance.DefeatTeam(Team.Enemy, true);
                    break;
                case clearNormalProcess:

                    SpeechManager.instance.TalkInScene("S047", new EventDelegate(ToNextStory));
                    break;
                case clearNormalProcess + 1:

                    // Increments to volHardBossDefeatProcess (21), the step that the Stage0120
                    // clear story waits for.
                    TutorialManager.instance.InitTutorial(Tutorial.GoHardStage);
                    TutorialManager.instance.StartTutorial();
                    break;
                case volHardBossDefeatProcess:

                    SpeechManager.instance.TalkInScene("S057", new EventDelegate(ToNextStory));
                    break;

                case volHardBossDefeatProcess + 1:

                    StageManager.instance.DefeatTeam(Team.Enemy, true);
                    break;
                case clearHardProcess:

                	// This step is reached through DoStageFinishStory. When the speech ends, the
                	// next step runs and the story moves on to startFinalProcess.
                	SpeechManager.instance.TalkInScene("S058", new EventDelegate(ToNextStory));
                    break;
                case clearHardProcess + 1:

                    // Increments to startFinalProcess, which DoMainStartStories checks for.
                    UITutorial.instance.SetReference(UITutorial.instance.tutorialBtns[1], null);
                    break;
                case startFinalProcess :

                    // Like step 18, the following step 26 waits for another ToNextStory call,
                    // after which it queues the final-stage guide and reaches finalRegionProcess.
                    MainUIManager.realInstance.ShowHardEnding();
                    break;
                case startFinalProcess + 1:

                    TutorialManager.instance.InitTutorial(Tutorial.GoFinalStage);
                    TutorialManager.instance.StartTutorial();
                    break;
                case finalRegionProcess:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S062", new EventDelegate(ToNextStory));
                    break;
                case finalRegionProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case finalBossMeetProcess:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S063", new EventDelegate(ToNextStory));
                    break;
                case finalBossMeetProcess + 1:

                    TimeManager.instance.ResumeAll();
                    TutorialManager.instance.StartTutorial();
                    break;
                case finalBossDefeatProcess:

                    // The story then rests at 32, and the next call defeats the enemy team and
                    // reaches finalEndingProcess.
                    StageUIManager.realInstance.ShowFinalEnding();
                    break;
                case finalBossDefeatProcess + 1:

                    StageManager.instance.DefeatTeam(Team.Enemy, true);
                    break;
				case finalEndingProcess:

                    // Increments to finishAllStories. No case handles that step, so any further
                    // call only increments.
                    MainUIManager.realInstance.ShowFinalEnding();
                    break;
            }
        }
        else if (currentStory.id == "SubStory1")
        {
            switch (storyProcess)
            {
                // Each sub-story has two steps. Step 0 pauses time and plays its speech, the
                // increment sets 1, and the speech callback then runs step 1.
                case 0:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S053", new EventDelegate(ToNextStory));
                    break;
                case 1:

                    TimeManager.instance.ResumeAll();
                    FinishStory();
                    // Returns early to skip the trailing increment. FinishStory has already
                    // switched currentStory to MainStory, so incrementing here would advance the
                    // main story by one step.
                    return;
            }
        }
        else if (currentStory.id == "SubStory2")
        {
            switch (storyProcess)
            {
                case 0:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S054", new EventDelegate(ToNextStory));
                    break;
                case 1:

                    TimeManager.instance.ResumeAll();
                    FinishStory();
                    return;
            }
        }
        else if (currentStory.id == "SubStory3")
        {
            switch (storyProcess)
            {
                case 0:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S055", new EventDelegate(ToNextStory));
                    break;
                case 1:

                    TimeManager.instance.ResumeAll();
                    FinishStory();
                    return;
            }
        }
        else if (currentStory.id == "SubStory4")
        {
            switch (storyProcess)
            {
                case 0:

                    TimeManager.instance.PauseAll(true);
                    SpeechManager.instance.TalkInScene("S056", new EventDelegate(ToNextStory));
                    break;
                case 1:

                    TimeManager.instance.ResumeAll();
                    FinishStory();
                    return;
            }
        }

        // Runs after the case action, so a speech callback that fires after this point sees the
        // next step. For MainStory, this setter call is also where checkpoints are saved.
        storyProcess++;
    }

    /// <summary>
    /// A coroutine that checks once per frame, starting on the frame after it begins. When the main
    /// UI exists and is open, it clears the tutorial reference and advances the story one step;
    /// until then it keeps looping.
    /// </summary>
    IEnumerator WaitMain()
    {
        while (true)
        {
            yield return null;

            if (MainUIManager.realInstance != null && MainUIManager.realInstance.mainUI.isOpened)
            {
                UITutorial.instance.SetReference(null);

                ToNextStory();

                yield break;
            }
        }
    }

    // Do stories
    public bool DoMainStartStories()
    {
        // 첫 시작 스토리
        if (storyProcess == startMainProcess)
        {
            // Story checkpoints are checked first: steps 1, 19, 25 and 33 each advance the story
            // one step and stop any further checks. The tutorial checks below act on the first
            // match only.
            ToNextStory();
            
            return true;
        }

        // 보스 클리어스토리
        if (storyProcess == clearNormalProcess)
        {
            ToNextStory();

            return true;
        }
        
        // 하드 보스 2 클리어 스토리
        if (storyProcess == startFinalProcess)
        {
            ToNextStory();
            
            return true;
        }
        
        // 에딩 2 끝내고 선택
        if (storyProcess == finalEndingProcess)
        {
            ToNextStory();
            
            return true;
        }
              
        // Tutorials are queued from the first one not yet shown onward. For example, if OpenChest
        // was seen but SetCoinOnBoard was not, only SetCoinOnBoard and StartStage are queued.
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.OpenChest) == false)
        {
            TutorialManager.instance.InitTutorial(Tutorial.OpenChest);
            TutorialManager.instance.InitTutorial(Tutorial.SetCoinOnBoard);
            TutorialManager.instance.InitTutorial(Tutorial.StartStage);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.SetCoinOnBoard) == false)
        {
            TutorialManager.instance.InitTutorial(Tutorial.SetCoinOnBoard);
            TutorialManager.instance.InitTutorial(Tutorial.StartStage);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.StartStage) == false)
        {
            TutorialManager.instance.InitTutorial(Tutorial.StartStage);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 무조건 상자 보여주기
        // 보상상자 보여주기
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.GetChest) == false)
        {
            // This tutorial starts only if some chest slot other than Slot000 holds a chest. If
            // all such slots are empty, the check falls through to the later tutorials.
            List<ChestSlot> list = ItemManager.instance.chestInventory;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].slotNo != "Slot000" && list[i].isEmpty == false)
                {
                    TutorialManager.instance.InitTutorial(Tutorial.GetChest);
                    TutorialManager.instance.StartTutorial();
                    
                    return true;
                }
            }
        }

        // 보상상자와 유닛 설명
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.UnitInfo) == false && TutorialManager.instance.CheckTutorialShown(Tutorial.GetChest))
        {
            // The unit explanation waits until the chest tutorial has been shown, so it always
            // follows GetChest on a later call.
            TutorialManager.instance.InitTutorial(Tutorial.UnitInfo);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 코인 뽑기 튜토리얼
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.ExtractCoins) == false && CoinManager.instance.HasExtraCoins())
        {
            TutorialManager.instance.InitTutorial(Tutorial.ExtractCoins);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 유닛업그레이드 튜토리얼
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.UnitUpgrade) == false && UnitManager.instance.HasUpgradableUnit())
        {
            TutorialManager.instance.InitTutorial(Tutorial.UnitUpgrade);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 하드 모드 튜토리얼
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.GoHardStage) == false && storyProcess > StoryManager.clearNormalProcess )
        {
            // The hard and final mode guides also appear for players already past those steps who
            // never saw them, for example a story resting at 21.
            TutorialManager.instance.InitTutorial(Tutorial.GoHardStage);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 최종 튜토리얼
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.GoFinalStage) == false && storyProcess > StoryManager.startFinalProcess)
        {
            TutorialManager.instance.InitTutorial(Tutorial.GoFinalStage);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 전설유닛배치 튜토리얼
        if (TutorialManager.instance.CheckTutorialShown(Tutorial.SetLegendOnBoard) == false && TutorialManager.instance.CheckTutorialShown(Tutorial.GetLegendCoin) && Board.currBoard.availableCoin >= Board.maxTotalUnitCoinCount )
        {
            // Requires the legend coin tutorial to have been seen and the board's available coin
            // count to reach Board.maxTotalUnitCoinCount.
            TutorialManager.instance.InitTutorial(Tutorial.SetLegendOnBoard);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 조합 튜토리얼
        if (User.instance.maxClearStageOrder >= 5 && TutorialManager.instance.CheckTutorialShown(Tutorial.Assemble) == false )
        {
            TutorialManager.instance.InitTutorial(Tutorial.Assemble);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 위클리던전 튜토리얼
        if (User.instance.level >= 4 && TutorialManager.instance.CheckTutorialShown(Tutorial.WeeklyDungeon) == false )
        {
            // The weekly check (level 4) comes before the piggy check (level 3). A level-4 player
            // who has seen neither gets the weekly guide first and the other on a later call.
            TutorialManager.instance.InitTutorial(Tutorial.WeeklyDungeon);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 베짱이던전 튜토리얼
        if (User.instance.level >= 3 && TutorialManager.instance.CheckTutorialShown(Tutorial.PiggyDungeon) == false )
        {
            TutorialManager.instance.InitTutorial(Tutorial.PiggyDungeon);
            TutorialManager.instance.StartTutorial();
            
            return true;
        }

        // 앱 리뷰
        if (User.instance.maxClearStageOrder >= 7 && TutorialManager.instance.CheckTutorialShown(Tutorial.AppReview) == false )
        {
            TutorialManager.instance.InitTutorial(Tutorial.AppReview);
            TutorialManager.instance.StartTutorial();
        }
        
        return false;
    }

    public bool DoStageStartStory(string stageNo)
    {
        // 튜토리얼
        if (TutorialManager.instance.stageStartTutorials.ContainsKey(stageNo))
        {
            // Queues the stage's tutorial without starting it. It starts at the end of this method
            // when no story plays, or from the +1 resume step of the story that does play.
            TutorialManager.instance.InitTutorial(TutorialManager.instance.stageStartTutorials[stageNo]);
        }

        // 스토리
        if (stageStartStories.ContainsKey(stageNo))
        {
            if (stageStartStories[stageNo] == startIntroProcess)
            {
                // Stages mapped to zero start the sub-story whose startState equals the stage
                // number. For a sub-story already at step 1, this runs only its finishing step,
                // with no speech.
                Scenario scenario = GetScenarioByStartState(stageNo);

                if (scenario != null)
                {
                    StartStory(scenario);

                    return true;
                }
            }

            // This is also reached when no sub-story matched. In that case the stage's 0 is
            // compared with the main step, which is 0 only before the main story has begun.
            if (storyProcess == stageStartStories[stageNo])
            {
                // For example, starting Stage0005 with the main story at 6 plays S037 while time
                // is paused and moves the story to 7.
                ToNextStory();

                return true;
            }
        }

        TutorialManager.instance.StartTutorial();

        return false;
    }

    public bool DoStageClearStory(string stageNo)
    {
        // A clear story plays only if the main step equals the stage's mapped step. For example,
        // clearing Stage0020 at 16 plays S042, while clearing it again later at 19 does nothing.
        if (stageClearStories.ContainsKey(stageNo) && storyProcess == stageClearStories[stageNo])
        {
            ToNextStory();

            return true;
        }

        return false;
    }

    public bool DoStageFinishStory(StageState state)
    {
        // 하드 3 클리어
       if (state == StageState.Success && storyProcess == clearHardProcess && User.instance.maxClearStageOrder == startFinalProcess)
        {
            ToNextStory();
            
            return true;
        }

        return false;
    }

    // helper
    public Scenario GetScenario(string id)
    {
        // A linear search that returns the first scenario with the id, or null. Callers that use
        // the result as currentStory need the id to be present.
        for (int i = 0; i < scenarioList.Count; i++)
        {
            if (scenarioList[i].id == id)
            {
                return scenarioList[i];
            }
        }

        return null;
    }

    public Scenario GetScenarioByStartState(string state)
    {
        for (int i = 0; i < scenarioList.Count; i++)
        {
            // Compares against a stage number string, as DoStageStartStory passes it, and returns
            // the first scenario bound to that stage.
            if (scenarioList[i].startState == state)
            {
                return scenarioList[i];
            }
        }

        return null;
    }

    public Scenario GetTutorialScenario(Tutorial tutorial)
    {
        for (int i = 0; i < scenarioList.Count; i++)
        {
            // Matches the scenario whose id is the enum member's name, as given by ToString.
            if (scenarioList[i].id == tutorial.ToString())
            {
                return scenarioList[i];
            }
        }

        return null;
    }
}
