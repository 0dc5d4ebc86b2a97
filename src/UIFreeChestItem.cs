/*
 * Shows a free chest slot whose button is usable once the slot's timer has run out. Start looks up
 * the timer in TimeManager, registers UpdateTimerState to run when it finishes, binds the
 * countdown label and checks the state right away. Select opens the chest popup only after
 * UpdateTimerState has set timeIsOver.
 */
using UnityEngine;

/// <summary>
/// Ui free chest item.
/// </summary>

public class UIFreeChestItem : UIChestItem {

	public UIButton chestBtn;

	public override bool isLocked
	{
		get
		{
			return base.isLocked;
		}
		set
		{
			// The setter writes the backing field directly, while the getter defers to the base
			// property.
			_isLocked = value;
		}
	}

	protected override void Start ()
	{
		if(slotInfo != null && !slotInfo.isEmpty)
		{
			if(chestTimer == null)
				chestTimer = TimeManager.instance.GetTimer (slotInfo.GetChestTimerId());

			if(chestTimer != null)
			{
				chestTimer.AddOnFinishTimer (new EventDelegate(UpdateTimerState));
				chestTimer.timeLabel = timerLabel;
			}
				

			UpdateTimerState();
		}
	}

	public override void Select ()
	{
		if(!slotInfo.isEmpty && timeIsOver)
		{
			MainUIManager.realInstance.OpenChestOpenPopup (slotInfo.chest, MainMenu.Shop, true);
		}
	}

	public override void UpdateTimerState ()
	{
		if (TimeManager.instance.GetRemainTime (slotInfo.GetChestTimerId()) <= 0)
		{
			TimeManager.instance.RemoveTimer (slotInfo.GetChestTimerId());
			openLabel.text = LocalizationManager.instance.GetText ("Open");
			timeIsOver = true;
			chestBtn.isEnabled = true;
		}
		else
		{
			timeIsOver = false;
			chestBtn.isEnabled = false;
		}
	}
}
