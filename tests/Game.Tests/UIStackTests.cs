// The popup stack through real screens (UIPopupWindow on UIBase), the back key as InputEventHandler
// sends it, and the stage UI's count-down and play-time bar.
using UnityEngine;
using Xunit;

public class UIStackTests {
	/// <summary>
	/// A popup that counts its closes and locks itself as a chest opening or a turning wheel does.
	/// </summary>
	class Popup : UIPopupWindow {
		public int closes;

		public void Lock(bool locked) {
			uiLock = locked;
		}

		protected override void OnClose() {
			closes++;
			base.OnClose();
		}
	}

	static Popup Screen(int level, bool doQuit = false) {
		GameObject go = new GameObject("Popup" + level);
		go.SetActive(false);
		Popup ui = go.AddComponent<Popup>();
		ui.uiLevel = level;
		ui.doQuit = doQuit;
		return ui;
	}

	/// <summary>
	/// The back key as InputEventHandler hands it to the top UI.
	/// </summary>
	static bool Back() {
		return UIManager.instance.GetTopUI().DoBack();
	}

	[Fact]
	public void PopupsStackByLevelAndCloseFromTheTop() {
		using (GameHarness game = GameHarness.Launch(false)) {
			UIManager ui = UIManager.instance;
			Popup main = Screen(0, true);
			Popup first = Screen(1);
			Popup second = Screen(2);
			Popup other = Screen(2);

			main.Open();
			first.Open();
			second.Open();
			Assert.Same(second, ui.GetTopUI());
			Assert.True(first.isOpened && second.isOpened && second.gameObject.activeSelf);

			// Another popup of the same level takes the place of the first.
			other.Open();
			Assert.False(second.isOpened || second.gameObject.activeSelf);
			Assert.True(first.isOpened);
			Assert.Same(other, ui.GetTopUI());

			Assert.True(Back());
			Assert.False(other.isOpened);
			Assert.Equal(1, other.closes);
			Assert.Same(first, ui.activeUI);
			Assert.True(Back());
			Assert.Same(main, ui.GetTopUI());
			// The main screen asks to quit instead of closing.
			Assert.False(Back());
			Assert.True(main.isOpened);

			// A locked popup stays on the back key, but closing by level takes it and keeps the lower.
			Popup locking = Screen(1);
			locking.Open();
			locking.Lock(true);
			Assert.True(Back());
			Assert.True(locking.isOpened);
			Assert.Same(locking, ui.GetTopUI());
			ui.CloseByLevel(1);
			Assert.False(locking.isOpened);
			Assert.Same(main, ui.GetTopUI());

			// Reopened popups stack again; closing a lower one closes those above it.
			first.Open();
			second.Open();
			Assert.Same(second, ui.GetTopUI());
			first.Close();
			Assert.False(first.isOpened || second.isOpened);
			Assert.Equal(2, second.closes);
			Assert.Same(main, ui.GetTopUI());

			second.Open();
			ui.CloseUIAll();
			Assert.False(main.isOpened || second.isOpened);
			Assert.Null(ui.GetTopUI());
			Assert.Null(ui.activeUI);
		}
	}

	[Fact]
	public void TheCountDownCallsBackAtZeroOnly() {
		EngineHost.Reset();
		GameObject go = new GameObject("CountDown");
		UICountDown countDown = go.AddComponent<UICountDown>();
		countDown.countLabel = go.AddComponent<UILabel>();
		int replaced = 0, called = 0;

		countDown.StartCountDown(5, () => replaced++);
		EngineHost.Run(1f);
		// A new count replaces the running one, whose callback never comes.
		countDown.StartCountDown(3, () => called++);
		EngineHost.Run(2.9f);
		Assert.Equal(0, called);
		Assert.Equal("1", countDown.countLabel.text);
		EngineHost.Run(0.2f);
		Assert.Equal(1, called);
		Assert.False(go.activeSelf);
		EngineHost.Run(3f);
		Assert.Equal(0, replaced);
		EngineHost.Reset();
	}

	[Fact]
	public void ThePlayTimeBarFollowsTheStageTimer() {
		using (GameHarness game = GameHarness.Launch(false)) {
			// As a stage starts: the timer is made, the stage UI takes it, the ready sequence runs,
			// then the timer starts from zero.
			TimeManager.instance.InitTimer(Timer.StagePlayTimerID, TimerType.GameTimeIncrease, 120f);
			GameObject go = new GameObject("TimeProgress");
			UITimeProgress progress = go.AddComponent<UITimeProgress>();
			progress.bar = go.AddComponent<UIProgressBar>();
			progress.SetTimer(TimeManager.instance.GetTimer(Timer.StagePlayTimerID));
			EngineHost.Run(5f);
			TimeManager.instance.StartTimer(Timer.StagePlayTimerID);

			EngineHost.Run(30f);
			Assert.InRange(progress.bar.value, 0.24f, 0.26f);
			EngineHost.Run(60f);
			Assert.InRange(progress.bar.value, 0.74f, 0.76f);
		}
	}
}
