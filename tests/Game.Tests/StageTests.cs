// J03 (a normal stage from the lobby) and J31 (pause, give up, leave a stage, quit).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StageTests {
	[Fact]
	public void Probe() {
		using (GameHarness game = GameHarness.Launch()) {
			Console.WriteLine("story " + StoryManager.instance.storyProcess);
			GAMEManager.instance.FinishIntro();
			StageTutorialManager t = StageScene.Open<StageTutorialManager>(s => {
				s.firstScene = LobbyLayout.Screen<UIIntroScene>(s.transform);
				s.finalScene = LobbyLayout.Screen<UIScene>(s.transform);
				s.stageFader = LobbyLayout.Screen<UIPopupWindow>(s.transform);
				s.stageFader.gameObject.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(s.MoveTown));
				s.finalShakeTweener.onFinished.Add(new EventDelegate(s.MeetMoa));
				s.tutorialCoinIds = new[] { "Coin0001", "Coin0002", "Coin0003", "Coin0004", "Coin0031" };
			});
			Console.WriteLine("scene " + SceneManager.GetActiveScene().name + " state " + t.currState + " intro " + t.firstScene.isOpened);
			for (int i = 0; i < 12; i++) {
				EngineHost.Run(5f);
				Console.WriteLine("t " + Time.time + " scene " + SceneManager.GetActiveScene().name + " state " + (StageManager.instance == null ? "none" : StageManager.instance.currState.ToString()) + " stage " + GAMEManager.instance.currStage.stageNo + " story " + StoryManager.instance.storyProcess);
			}
		}
	}
}
