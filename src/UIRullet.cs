/*
 * Popup for a roulette whose data lives in the item manager: it builds item views from that data,
 * spins a physics wheel and pays out the item under the pointer. Opening initialises the board. A
 * spin, started by the play button or after an ad, calls rullet.Use and locks the UI. A coroutine
 * then waits for the wheel and arrow to settle, picks the prize by angle and rebuilds. Buttons are
 * redrawn from the use, reset and ad counts, and a second coroutine updates the ad cooldown label
 * once per second.
 */
using UnityEngine;
using System.Collections;

public class UIRullet : UIPopupWindow
{
    /// <summary>
    /// True once the roulette has been used at least once, which swaps the free play button for the
    /// ad button.
    /// </summary>
    public bool isPlayed
    {
        get {
            if (rullet.useCount >= 1) return true;
            return false;
        }
    }

    public Rigidbody2D rulletRigid;
    public Rigidbody2D arrowRigid;
    public Transform[] rulletItemViews;

    public UIButton initBtn;
    public UILabel initCountLabel;
    public UILabel initCostLabel;

    public UIButton playBtn;
    public UIButton adsBtn;
    public UILabel adsCountLabel;

    private Rullet rullet;
    private int currRulletNo;
    private IEnumerator turning;
    private IEnumerator updater;

    public float minRulletForce = 66.0f;
    public float maxRulletForce = 133.0f;

    /// <summary>
    /// Gem price of a reset, taken from the reset count. initCount 0 to 2 gives a negative initNo
    /// and a price of 0. After that the prices are 10, 60 and then 100 gems; for example initCount
    /// 4 gives initNo 1 and a price of 60.
    /// </summary>
    public int gemInitCost
    {
        get
        {
            int initNo = rullet.initCount - 3;
            if (initNo == 0) return 10;
            else if (initNo == 1) return 60;
            else if (initNo >= 2) return 100;
            return 0;
        }
    }
    protected override void OnOpen()
    {
        base.OnOpen();

        // The roulette data is fetched once from the item manager and kept for later opens.
        if (rullet == null) rullet = ItemManager.instance.rullet;
        InitRullet(rullet.rulletNo, true);
    }
    protected override void OnClose()
    {
        base.OnClose();

        MainUIManager.realInstance.InitMainView();
    }

    public void RenewalRullet()
    {
        // A zero price skips payment. A negative result from Use is treated as too few pink gems
        // and stops before any reset.
        if (gemInitCost > 0)
        {
            if (Money.pinkGem.Use("RulletInit", gemInitCost) < 0)
            {
                UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
                return;
            }
        }

        InitRullet(-1);
    }
    public void InitRullet(int rulletNo, bool isFirst = false)
    {
        // A board made before today is stale, so a new one is forced through rulletNo -1.
        if (rullet.initDate < System.DateTime.Today) rulletNo = -1;

        if(isFirst)
        {
            // On first show the arrow is set upright and the wheel is turned to 10 degrees.
            arrowRigid.centerOfMass = new Vector2(0, 0);
            arrowRigid.transform.localRotation = Quaternion.identity;
            rulletRigid.transform.localEulerAngles = new Vector3(0, 0, 10);
        }

        if (rulletNo < 0) rulletNo = rullet.Init();
        InitButton();
        // Views are rebuilt only when the board number changed, and the UI stays locked until
        // Initializing finishes.
        if(currRulletNo != rulletNo)
        {
            SetLock(true);
            currRulletNo = rulletNo;
            StartCoroutine(Initializing(isFirst));
        }
    }
    /// <summary>
    /// Replaces each slot's view with the item at the same index, up to the shorter of the two
    /// lists. On later rebuilds it waits one frame per slot, so the items appear one by one.
    /// </summary>
    IEnumerator Initializing(bool isFirst)
    {
        var items = rullet.rulletItems;
        for (int i = 0; i < items.Count && i < rulletItemViews.Length; i++)
        {
            NGUITools.DestroyChildren(rulletItemViews[i]);

            var itemView = items[i].Show(Vector3.zero, rulletItemViews[i], 0.6f, 1.0f);
            itemView.showName = true;
            itemView.onShadow = false;

            if (!isFirst)
                yield return null;
        }

        FinishInitializing();
    }
    /// <summary>
    /// SetLock(false) enables every button, so InitButton runs again to restore the states the data
    /// calls for.
    /// </summary>
    public void FinishInitializing()
    {
        SetLock(false);
        InitButton();
    }
    public void InitButton()
    {
        // After the free spin only the ad button is shown. Any earlier cooldown ticker is stopped
        // before a new one starts.
        if (isPlayed)
        {
            playBtn.gameObject.SetActive(false);
            adsBtn.gameObject.SetActive(true);

            if (updater != null) StopCoroutine(updater);
            updater = UpdateUsableState();
            StartCoroutine(updater);
        }
        else
        {
            playBtn.gameObject.SetActive(true);
            adsBtn.gameObject.SetActive(false);

            adsCountLabel.text = string.Empty;
        }

        // Reset button rules: below 3 resets it shows the free resets left, so initCount 1 shows
        // "(2/3)". From 3 to 5 resets it shows the gem price. From 6 on the button is disabled.
        if(rullet.initCount < 3)
        {
            initBtn.isEnabled = true;
            initCountLabel.text = "(" + (3 - rullet.initCount) + "/" + 3 + ")";
            initCostLabel.gameObject.SetActive(false);
        }
        else if(rullet.initCount < 6)
        {
            initBtn.isEnabled = true;
            initCountLabel.text = string.Empty;
            initCostLabel.gameObject.SetActive(true);
            initCostLabel.text = gemInitCost.ToString();
        }
        else
        {
            initBtn.isEnabled = false;
            initCountLabel.text = string.Empty;
            initCostLabel.gameObject.SetActive(true);
            initCostLabel.text = "0";
        }
    }

    /// <summary>
    /// The ad button starts disabled and stays off once 10 ad spins are used. Otherwise the label
    /// shows the remaining cooldown and ad spins left each second until the data reports usable;
    /// adsCount 4, for example, shows 6 left. Clearing updater tells InitButton that no ticker is
    /// running.
    /// </summary>
    IEnumerator UpdateUsableState()
    {
        adsBtn.isEnabled = false;
        if (rullet.adsCount >= 10)
        {
            updater = null;
            adsCountLabel.text = "(" + LocalizationManager.instance.GetText("DailyAdsCount") + " 0)";
            yield break;
        }

        while (!rullet.isUsable)
        {
            adsCountLabel.text = "(" + Commons.GetDateViewString(rullet.remainTime) + " " + LocalizationManager.instance.GetText("RemainRulletTime") + "(" + (10 - rullet.adsCount) + "))";
            yield return new WaitForSeconds(1);
        }

        if (rullet.adsCount < 10)
            adsBtn.isEnabled = true;
        else
            adsBtn.isEnabled = false;

        adsCountLabel.text = "("+ LocalizationManager.instance.GetText("DailyAdsCount") + " " + (10 - rullet.adsCount) + ")";
        updater = null;
    }

    public void TurnRulletByAds()
    {
        // An ad plays only when the roulette is usable and an ad is ready; the spin itself runs in
        // the ad callback.
        if (rullet.isUsable && AdsManager.instance.IsReady())
        {
            AdsManager.instance.ShowRulletAds(TurnRulletInAds);
        }
    }
    public void TurnRulletInAds()
    {
        TurnRullet(true);
    }
    public void TurnRullet(bool inAds = false)
    {
        // While a spin runs, turning is non-null, so further presses are ignored until
        // RulletRotation clears it at the end.
        if (turning == null)
        {
            rullet.Use(inAds);

            SetLock(true);

            turning = RulletRotation();
            StartCoroutine(turning);
        }
    }

    IEnumerator RulletRotation()
    {
        yield return new WaitForSeconds(0.5f);

        // A random torque between the min and max fields gives each spin a different stopping
        // angle.
        rulletRigid.AddTorque(Random.Range(minRulletForce, maxRulletForce));
        yield return new WaitForSeconds(0.2f);

        // Polls every 0.2 s until the wheel turns slower than 8 degrees per second and the arrow
        // has stopped. Any leftover wheel spin is then zeroed.
        while (Mathf.Abs(rulletRigid.angularVelocity) > 8.0f || arrowRigid.angularVelocity != 0)
        {
            yield return new WaitForSeconds(0.2f);
        }

        rulletRigid.angularVelocity = 0;
        // SetBlocked brackets the payout so the main UI is blocked while the prize is applied and
        // the result popup opens.
        MainUIManager.realInstance.SetBlocked(true);
        var item = GetRulletItem(rulletRigid.transform.localEulerAngles.z);
        item.ApplyItem();

        SoundManager.instance.Play("RulletItemSound");
        QuestManager.instance.AchieveQuest(QuestType.Others, "Rullet", 1, true);
        MainUIManager.realInstance.OpenResultPopup(item, transform);
        SetLock(false);

        // Passing the current board number redraws the buttons but skips rebuilding the views
        // unless the day has rolled over.
        InitRullet(rullet.rulletNo);
        MainUIManager.realInstance.SetBlocked(false);
        turning = null;
    }

    /// <summary>
    /// uiLock, the main menu and all three buttons switch together, so a locked popup also blocks
    /// menu navigation.
    /// </summary>
    private void SetLock(bool isLocked)
    {
        uiLock = isLocked;

        UIMainMenu.instance.SetActiveMenu(!isLocked);
        initBtn.isEnabled = !isLocked;
        playBtn.isEnabled = !isLocked;
        adsBtn.isEnabled = !isLocked;
    }

    /// <summary>
    /// Splits 360 degrees evenly over the slot views and returns the item whose sector holds the
    /// angle. With 8 views each sector is 45 degrees, so angle 100 falls in 90 to 135 and returns
    /// items[2]. An angle on a shared edge goes to the lower index, and no match returns null.
    /// </summary>
    public Item GetRulletItem(float angle)
    {
        float start = 0;
        float angleSize = 360 / rulletItemViews.Length;

        var items = rullet.rulletItems;
        for (int i = 0; i < items.Count; i++)
        {
            if (start <= angle && (start + angleSize) >= angle)
            {
                return items[i];
            }
            start += angleSize;
        }
        return null;
    }
    public void OpenInitPopup()
    {
        // The confirm text includes the price only when the reset costs gems; either way
        // confirming calls RenewalRullet.
        if (gemInitCost == 0)
        {
            UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("InitRulletMsg"), RenewalRullet);
        }
        else
        {
            UIManager.instance.OpenOKPopup(gemInitCost.ToString() + LocalizationManager.instance.GetText("GemInitRulletMsg"), RenewalRullet);
        }
    }
}
