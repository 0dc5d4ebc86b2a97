using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a scene talk from the database line by line in the current scene's speech boxes (left
/// box for the first speaker, the other box when the speaker changes). The talk starts on the
/// next frame, so finish callbacks set right after TalkInScene still count; they run once when the
/// last line is done. Where the scene has no speech boxes the lines are only logged.
/// </summary>
public class SpeechManager : MonoBehaviour {
	public static SpeechManager instance { get; private set; }

	public UISpeechController speechCtrl;
	public string speakerSortingLayer = "Default";
	public int speakerSortingOrder;

	private List<Speech> talk = new List<Speech>();
	private int lineIndex;
	private UISpeechBox currBox;
	private List<EventDelegate> onFinishSpeak = new List<EventDelegate>();
	private IEnumerator starter;

	void Awake() {
		instance = this;
	}

	public void TalkInScene(string sceneNo, EventDelegate onFinish = null) {
		talk = DataManager.instance.GetSceneTalk(sceneNo);
		lineIndex = -1;
		currBox = null;
		onFinishSpeak.Clear();
		if (onFinish != null)
			onFinishSpeak.Add(onFinish);
		Debug.Log("[SpeechManager] talk " + sceneNo + " (" + talk.Count + " lines)");

		if (speechCtrl != null)
			speechCtrl.Init();
		if (InputEventHandler.instance != null)
			InputEventHandler.instance.StartSkipListener();

		if (starter != null)
			StopCoroutine(starter);
		starter = StartTalk();
		StartCoroutine(starter);
	}

	private IEnumerator StartTalk() {
		yield return null;
		starter = null;
		OnFinishSpeak();
	}

	/// <summary>
	/// Replaces the finish callbacks of the talk in progress.
	/// </summary>
	public void SetOnFinishSpeak(EventDelegate del) {
		onFinishSpeak.Clear();
		onFinishSpeak.Add(del);
	}

	public void AddOnFinishSpeak(EventDelegate del) {
		onFinishSpeak.Add(del);
	}

	/// <summary>
	/// A line is done: the next one is spoken, or the talk ends.
	/// </summary>
	public void OnFinishSpeak() {
		lineIndex++;
		while (lineIndex < talk.Count && speechCtrl == null) {
			Speech line = talk[lineIndex];
			Debug.Log("[SpeechManager] " + line.characterName + ": " + line.content);
			lineIndex++;
		}
		if (lineIndex < talk.Count) {
			Speak(talk[lineIndex]);
			return;
		}

		if (currBox != null)
			currBox.Close();
		currBox = null;
		if (InputEventHandler.instance != null)
			InputEventHandler.instance.StopSkipListener();
		List<EventDelegate> callbacks = new List<EventDelegate>(onFinishSpeak);
		onFinishSpeak.Clear();
		EventDelegate.Execute(callbacks);
	}

	private void Speak(Speech line) {
		UISpeechBox left = speechCtrl.speechBoxes[0];
		UISpeechBox right = speechCtrl.speechBoxes[1];
		UISpeechBox box = left;
		if (currBox != null) {
			bool sameSpeaker = talk[lineIndex - 1].characterName == line.characterName;
			box = sameSpeaker ? currBox : (currBox == left ? right : left);
		}
		if (currBox != null && currBox != box)
			currBox.Close();
		currBox = box;
		if (!box.isOpened)
			box.Open();
		box.Speak(line);
	}

	/// <summary>
	/// A touch shows the whole line being typed, or ends the line already shown.
	/// </summary>
	public void Skip() {
		if (currBox == null)
			return;
		if (currBox.isSpeaking)
			currBox.Skip();
		else if (currBox.isWaiting)
			currBox.Finish();
	}
}
