/*
 * Shows the user's level and experience bar. Init subscribes UpdateExp by name to the user's
 * change callback, which then compares the cached level and bar against the user.
 */
using UnityEngine;

public class UIExpView : MonoBehaviour {
	
	public UILabel userLevelLabel;
	public UIExpBar expBar;
	public UI2DSpriteAnimation addEffect;

	public int userLevel;

	public void Init(User user) {
		userLevel = user.level;
		userLevelLabel.text = user.level.ToString();
		expBar.maxValue = user.maxExp;
		expBar.currValue = user.experience;
		user.changeCallback.Set(this, "UpdateExp");
	}

	public void UpdateExp() {
		// A higher level than the cached one opens the level-up popup with the old and new levels;
		// otherwise a rise in experience only plays the effect. Cached values update after either
		// case.
		if (userLevel < User.instance.level) {
			MainUIManager.realInstance.OpenUserLevelUpPopup(userLevel, User.instance.level);
			addEffect.ResetToBeginning();
			addEffect.Play();
			addEffect.gameObject.SetActive(true);
		} else if (expBar.currValue < User.instance.experience) {
			addEffect.ResetToBeginning();
			addEffect.Play();
			addEffect.gameObject.SetActive(true);
		}
			
		userLevel = User.instance.level;
		userLevelLabel.text = User.instance.level.ToString();
		expBar.maxValue = User.instance.maxExp;
		expBar.currValue = User.instance.experience;
	}

	/// <summary>
	/// Detaches the user's change callback when this view is destroyed.
	/// </summary>
	void OnDestroy() {
		if (User.instance != null)
			User.instance.changeCallback.Clear();
	}

}
