/*
 * Opening switches the coin grid into upgrade mode and shows the confirm button, closing switches
 * both back, and Upgrade confirms the upgrade before closing.
 */
using UnityEngine;
public class UIUnitUpgradeView : UIPopupWindow {
    
    public UICoinGridView coinView;

    public GameObject confirmBtn;

    protected override void OnOpen() {
        base.OnOpen();
        coinView.SetUpgradeMode(true);
        confirmBtn.SetActive(true);
    }

    protected override void OnClose() {
        coinView.SetUpgradeMode(false);
        confirmBtn.SetActive(false);
        base.OnClose();
    }

    public void Upgrade() {
        coinView.ConfirmUpgrade();
        Close();
    }
}
