/*
 * Quest result popup. On open it resets the background to the tween's start scale and plays the
 * quest sound, and it can re-layout its item grid.
 */
using UnityEngine;

/// <summary>
/// Ui quest result view.
/// </summary>

public class UIQuestResultView : UIResultView {

	public TweenScale popupScale;
	public Transform popupBG;

	protected override void OnOpen ()
	{
		base.OnOpen ();
		popupBG.localScale = popupScale.from;
		SoundManager.instance.Play("QuestSound");
	}

	protected override void OnClose ()
	{
		scaleAction = false;
		base.OnClose ();
	}

	public void RepositionGrid()
	{
		itemView.grid.Reposition();
		// Scrolling is switched on just for ResetPosition and then set back, so a short list stays
		// unscrollable.
		bool enabled = itemView.scrollView.enabled;
		itemView.scrollView.enabled = true;
		itemView.scrollView.ResetPosition();
		itemView.scrollView.enabled = enabled;
	}
}
