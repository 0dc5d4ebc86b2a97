/*
 * Adds the stored exp to the user and refreshes the main view.
 */
using UnityEngine;

public class UIUserExpEffect : MonoBehaviour {

    public TweenPosition tweenPos;
    public int exp;

    public void SetUserExp() {
        User.instance.AddExperience(exp, true);
        MainUIManager.realInstance.InitMainView();
    }    
}
