/*
 * Ending scene that swaps in its own background sound, plays two speech sequences in a chain, and
 * hands off to the next story step; the previous background sound is restored on close.
 */
using UnityEngine;

public class UIHardEnding : UIBase {
	
	public GameObject newIsland;
	public string sceneSound;

	private string prevSound;

	protected override void OnOpen() {
		base.OnOpen();
		prevSound = SoundManager.instance.currBGSound;
		SoundManager.instance.PlayBGSound(sceneSound);
		// The second speech and the ending start only from this speech's completion callback.
		SpeechManager.instance.TalkInScene("S059", new EventDelegate(ShowNewIsland));
	}

	protected override void OnClose() {
		base.OnClose();
		SoundManager.instance.PlayBGSound(prevSound);
	}

	public void ShowNewIsland() {
		newIsland.SetActive(true);
		UITutorial.instance.SetReference(newIsland, Vector3.zero);
		SpeechManager.instance.TalkInScene("S060", new EventDelegate(FinishEnding));
	}

	/// <summary>
	/// Closes first, which restores prevSound, then hides the tutorial overlay and advances the
	/// story.
	/// </summary>
	public void FinishEnding() {
		Close();
		UITutorial.instance.gameObject.SetActive(false);
		StoryManager.instance.ToNextStory();
	}

}
