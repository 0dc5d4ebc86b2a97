// The main story advancing through its steps (saved only on its rest steps), the scene talks
// read from the database, and the tutorials queued, shown one at a time on the lobby's tutorial
// panel and marked shown (StoryManager, SpeechManager, TutorialManager).
using UnityEngine;
using Xunit;

public class StoryTests {
	static int StoredProcess(string scenarioId) {
		return int.Parse(GameHarness.Stored("select CurrProcess from TB_Local_ScenarioInfo where ScenarioId = @0;", scenarioId));
	}

	/// <summary>
	/// The lobby, with its tutorial panel (hidden until a tutorial shows).
	/// </summary>
	static UITutorial Lobby() {
		MainUIManager ui = LobbyLayout.Open();
		ui.tutorialPanel = LobbyLayout.Screen<UITutorial>(ui.transform);
		return ui.tutorialPanel;
	}

	[Fact]
	public void OpeningStoryTalksThenQueuesTheFirstTutorialsAndSavesOnlyItsRestSteps() {
		using (GameHarness game = GameHarness.Launch()) {
			UITutorial panel = Lobby();
			StoryManager story = StoryManager.instance;
			TutorialManager tutorials = TutorialManager.instance;
			Assert.Equal(StoryManager.startIntroProcess, story.storyProcess);
			// The tutorial stage's end moves the story to its first rest step.
			story.ToNextStory();
			Assert.Equal(StoryManager.startMainProcess, StoredProcess("MainStory"));

			string log = GameHarness.Logged(() => {
				// The lobby's start plays the opening talk; the step it moves to is not saved.
				Assert.True(story.DoMainStartStories());
				Assert.Equal(2, story.storyProcess);
				Assert.Equal(StoryManager.startMainProcess, StoredProcess("MainStory"));
				Assert.True(EngineHost.RunUntil(() => story.storyProcess == StoryManager.firstStageProcess, 10f));
			});
			LocalizationManager text = LocalizationManager.instance;
			Assert.Contains(text.GetText("Hero") + ": " + text.GetText("S008_1"), log);
			Assert.Contains(text.GetText("Guide") + ": " + text.GetText("S008_2"), log);
			Assert.Equal(StoryManager.firstStageProcess, StoredProcess("MainStory"));

			// The three opening tutorials show one at a time; each is marked shown as it starts.
			Assert.Equal(Tutorial.OpenChest, tutorials.currentTutorial);
			Assert.True(panel.gameObject.activeSelf);
			Assert.Equal(1, StoredProcess("OpenChest"));
			Assert.Equal(0, StoredProcess("SetCoinOnBoard"));
			tutorials.GoToNextTutorial();
			Assert.Equal(Tutorial.SetCoinOnBoard, tutorials.currentTutorial);
			tutorials.GoToNextTutorial();
			Assert.Equal(Tutorial.StartStage, tutorials.currentTutorial);
			tutorials.GoToNextTutorial();
			Assert.Equal(Tutorial.None, tutorials.currentTutorial);
			Assert.False(panel.gameObject.activeSelf);
			Assert.Equal(1, StoredProcess("StartStage"));
		}
	}

	[Fact]
	public void ShownTutorialIsNotShownAgainAndAStageStoryWaitsForItsStep() {
		using (GameHarness game = GameHarness.Launch()) {
			UITutorial panel = Lobby();
			StoryManager story = StoryManager.instance;
			TutorialManager tutorials = TutorialManager.instance;
			tutorials.InitTutorial(Tutorial.OpenChest);
			tutorials.StartTutorial();
			tutorials.GoToNextTutorial();

			tutorials.InitTutorial(Tutorial.OpenChest);
			tutorials.StartTutorial();
			Assert.Equal(Tutorial.None, tutorials.currentTutorial);
			Assert.False(panel.gameObject.activeSelf);

			// Stage0001's story belongs to step 3; at the intro step it does not play.
			Assert.False(story.DoStageStartStory("Stage0001"));
			Assert.Equal(StoryManager.startIntroProcess, story.storyProcess);

			story.ToNextStory();
			story.ToNextStory();
			Assert.True(EngineHost.RunUntil(() => story.storyProcess == StoryManager.firstStageProcess, 10f));
			while (tutorials.currentTutorial != Tutorial.None)
				tutorials.GoToNextTutorial();
			Assert.True(story.DoStageStartStory("Stage0001"));
			Assert.Equal(Tutorial.UseCoin, tutorials.currentTutorial);
			Assert.Equal(StoryManager.vakarineGetProcess, StoredProcess("MainStory"));
		}
	}
}
