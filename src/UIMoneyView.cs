/*
 * Shows a money amount as a tweened number and plays an add effect whenever the amount goes up.
 * The display is refreshed through the money's change callback.
 */
using UnityEngine;

public class UIMoneyView : MonoBehaviour
{
  	public UITweenNumber moneyView;
    public UI2DSpriteAnimation addEffect;

    private Money money;

    public void Init(Money m)
    {
        money = m;
        // Setting from and to to the current value means the first UpdateMoney call neither plays
        // the add effect nor animates the number.
        moneyView.from = (int)m.value;
        moneyView.to = (int)m.value;

        // Registers UpdateMoney by name as the change handler. OnDestroy clears it.
        money.changeCallback.Set(this, "UpdateMoney");

        UpdateMoney();
    }
	
    public void UpdateMoney()
    {
        // moneyView.to holds the last shown amount. The effect plays only on an increase, for
        // example 100 to 150, and not on a decrease.
        if (moneyView.to < money.value)
        {
            addEffect.ResetToBeginning();
            addEffect.Play();
            addEffect.gameObject.SetActive(true);
        }

        // The tween runs from the previously shown target to the new value, for example from 100
        // up to 150.
        moneyView.from = moneyView.to;
        moneyView.to = (int)money.value;

        moneyView.PlayForward();
    }
	
	void OnDestroy()
	{
		if (money != null)
		{
			// 해당 이벤트 삭제
			money.changeCallback.Clear();
		}
	}
}
