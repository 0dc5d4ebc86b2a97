using System.Collections;
using UnityEngine;

/// <summary>
/// The opening cut scene of the tutorial stage: after sceneTime the pilot speaks; when the
/// tutorial's fader has faded out after that talk, the scene closes and the battle is built.
/// The scene's own sound plays from the end of the talk until the battle is built.
/// </summary>
public class UIIntroScene : UIScene {
	public string sceneSound;		// the scene's looping sound (the alarm)
	public float sceneTime = 3f;	// seconds before the pilot speaks

	protected override void OnOpen() {
		base.OnOpen();
		StartCoroutine(PlayScene());
	}

	private IEnumerator PlayScene() {
		yield return new WaitForSeconds(sceneTime);
		StageTutorialManager tutorial = StageManager.instance as StageTutorialManager;
		if (tutorial != null) {
			tutorial.fader.AddOnFinished(new EventDelegate(EndScene));
			tutorial.SpeakPilot();
		}
	}

	private void EndScene() {
		Close();
		StageManager.instance.InitStage(false);
	}

	public void PlaySound() {
		SoundManager.instance.Play(gameObject, sceneSound, true);
	}

	public void StopSound() {
		AudioSource audio = GetComponent<AudioSource>();
		if (audio != null)
			audio.Stop();
	}
}
