/*
 * Shows the bug character's speech bubble. Talk(int) picks a random line for the current region
 * and state, and Talk(string) shows it for talkBoxDuration before playing the scale tween in
 * reverse.
 */
using UnityEngine;
using System.Collections;

public class UIBugAction : MonoBehaviour {
	public static float talkBoxDuration = 5f;

	public Animator anim;

	public UILabel talk;
	public TweenScale talkBoxScale;
	public GameObject talkBox;

	private IEnumerator talking;
	private bool isDisabling;

	private string regionNo = string.Empty;
	public void Talk(int state) {
		// The region is read once and then cached for later calls.
		if(string.IsNullOrEmpty(regionNo)) {
			regionNo = StageManager.instance.currStage.region.regionNo;
		}
		string talkMessage = DataManager.instance.GetRandomBugTalk(regionNo, state);
		Talk(talkMessage);
	}
	public void Talk(string msg) {
		if(!string.IsNullOrEmpty(msg)) {
			// A new message replaces one still showing.
			if(talking != null) StopCoroutine(talking);
			talking = Talking(msg);
			StartCoroutine(talking);
		}
	}
	private IEnumerator Talking(string message) {
		isDisabling = false;
		talk.text = message;
		talkBox.SetActive(true);
		talkBoxScale.enabled = true;
		talkBoxScale.PlayForward();
		talkBoxScale.ResetToBeginning();

		// Real time, so the bubble still closes while the game's time scale is paused.
		yield return new WaitForSecondsRealtime(talkBoxDuration);

		isDisabling = true;
		talkBoxScale.PlayReverse();
		talking = null;
	}
	/// <summary>
	/// Hides the box only after Talking has entered its closing phase; a call while the message is
	/// showing does nothing.
	/// </summary>
	public void SetDisableTalkBox() {
		if(isDisabling) {
			isDisabling = false;
			talkBox.SetActive(false);
		}
	}

	public void SetAction() {
		anim.SetInteger("Motion", 4);
	}
}
