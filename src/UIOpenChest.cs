/*
 * Runs the chest-opening popup. OnOpen calls InitChest, which spawns the chest; a chest that sits
 * in a slot also gets a timing gauge with a randomly placed bonus zone, while a chest with no slot
 * skips the gauge and breaks at once. BreakChest starts the Breaking coroutine only once. That
 * coroutine grants the items, removes the chest from its slot and plays the hammer, effect and
 * item reveal animations while input is locked. MoveToNext breaks the chest first and closes on a
 * later call, and OnClose resets the popup and returns to the view chosen by isFreeChest and
 * lastMenu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIOpenChest : UIPopupWindow {

    public Chest chest;
    public MainMenu lastMenu = MainMenu.Inven;
    public UIGaugeBar gaugeBar;
    public UISprite bonusBar;
    public GameObject hammer;
    public GameObject openBtn;
    private UIChest chestObject;
    public GameObject[] chestItemObjects;
    public UIPopupWindow effectPanel;
    public GameObject closeMessage;
    public AudioSource audio;

    private const float barRate = 0.1f;
    /// <summary>
    /// Set to 20% of the screen height in InitChest; the chest drops by this distance and the items
    /// rise by it.
    /// </summary>
    public static float boxHeight;

    [HideInInspector]
    public bool isFreeChest;
    private bool isBroken;
    /// <summary>
    /// Non-null only while Breaking runs; MoveToNext and Cancel will not close until it is cleared.
    /// </summary>
    private IEnumerator breaking;

    public ChestSlot slot {
        get { 
            if (chest == null) return null;
            return chest.slot as ChestSlot; 
        }
    }

    protected override void OnOpen() {
        if (lastMenu == MainMenu.Default) {
            UIManager.instance.CloseByLevel(2);
        }
        base.OnOpen();
        InitChest();
    }

    public void InitChest() {
        boxHeight = UIManager.instance.screenSize.y * 0.2f;
        chestObject = chest.Show(Vector3.zero, transform, 2f, 1f) as UIChest;
        chestObject.enableTooltip = false;

        float width = gaugeBar.bar.backgroundWidget.width;
        hammer.GetComponent<TweenAlpha>().ResetToBeginning();
        hammer.GetComponent<TweenAlpha>().PlayForward();
        TweenRotation tween = hammer.GetComponent<TweenRotation>();
        tween.ResetToBeginning();
        tween.enabled = false;
        tween.duration = 0.6f;
        tween.style = UITweener.Style.PingPong;
        isBroken = false;
        // A chest with no slot has no gauge, so MoveToNext breaks it straight away; chestObject is
        // already set, so MoveToNext's guard passes.
        if (slot == null) {
            gaugeBar.gameObject.SetActive(false);
            MoveToNext();
            return;
        }
        gaugeBar.Init(width, 0, width);
        // The bonus zone is 10% of the gauge width and starts at a random x between 10% and 80% of
        // it. For example, width 500 gives a zone 50 wide starting between 50 and 400.
        bonusBar.width = Mathf.RoundToInt(width * barRate);
        bonusBar.transform.localPosition = Vector3.right * UnityEngine.Random.Range(width * barRate, width * 0.8f);
        SoundManager.instance.Play(audio, "BoxGaugeSound", true);
    }

    public void BreakChest() {
        if (!isBroken) {
            isBroken = true;
            breaking = Breaking();
            StartCoroutine(breaking);
        }
    }

    IEnumerator Breaking() {
        UIMainMenu.instance.SetActiveMenu(false);
        uiLock = true;
        bool bonus = false;
        if (gaugeBar.gameObject.activeSelf) {
            gaugeBar.doChange = false;
            audio.Stop();
            float currX = bonusBar.transform.localPosition.x;
            // A bonus needs the gauge value strictly inside the zone. For example, a zone at 200
            // with width 50 accepts values above 200 and below 249.
            if (gaugeBar.currValue < (currX + bonusBar.width - 1f) && gaugeBar.currValue > currX) {
                bonus = true;
            }
        }
        SoundManager.instance.Play(audio, "BoxOpenSound", false);
        // Items are applied and the chest is removed before any animation plays.
        List<Item> chestItems = chest.GetChestItems(bonus);
        MainUIManager.realInstance.WaitPopup();
        UIManager.instance.StartLoading();
        QuestManager.instance.AchieveQuest(QuestType.OpenChest, chest.itemNo, 1, true);
        for (int i = 0; i < chestItems.Count; i++) {
            chestItems[i].ApplyItem();
        }
        if (slot != null) {
            ItemManager.instance.RemoveChest(slot);
        }
        yield return null;

        MainUIManager.realInstance.CreateUserExpEffect(chestObject.transform.position, chest.userExp);
        // Only as many items are shown as there are item slots; any extra items were still applied
        // above.
        for (int i = 0; i < chestItems.Count && i < chestItemObjects.Length; i++) {
            chestItemObjects[i].GetComponent<TweenPosition>().from = Vector3.down * boxHeight;
            chestItemObjects[i].GetComponent<TweenPosition>().ResetToBeginning();
            chestItemObjects[i].GetComponent<TweenPosition>().enabled = false;
            chestItemObjects[i].GetComponent<TweenScale>().ResetToBeginning();
            chestItemObjects[i].GetComponent<TweenScale>().enabled = false;
            chestItems[i].Show(Vector3.zero, chestItemObjects[i].transform, 1f, 1f);
        }
        UIManager.instance.FinishLoading();
        TweenRotation swing = hammer.GetComponent<TweenRotation>();
        swing.ResetToBeginning();
        swing.duration = 0.4f;
        swing.style = UITweener.Style.Once;
        swing.PlayForward();
        // Timing: the break effect starts 0.3 s into the 0.4 s swing, the chest drops 0.3 s later,
        // and the items fly out 0.7 s after that, 0.2 s apart.
        yield return new WaitForSeconds(0.3f);
        ShowBreakEffect();
        yield return new WaitForSeconds(0.3f);

        chestObject.transform.localPosition += Vector3.down * boxHeight;
        chestObject.Break();
        gaugeBar.gameObject.SetActive(false);
        hammer.SetActive(false);
        openBtn.SetActive(false);
        yield return new WaitForSeconds(0.7f);
        for (int i = 0; i < chestItems.Count && i < chestItemObjects.Length; i++) {
            chestItemObjects[i].GetComponent<TweenPosition>().PlayForward();
            chestItemObjects[i].GetComponent<TweenScale>().PlayForward();
            yield return new WaitForSeconds(0.2f);
        }

        effectPanel.Close();
        MainUIManager.realInstance.InitMainView();
        // Closing is allowed only once breaking is cleared at the end, 1.3 s after the last item.
        yield return new WaitForSeconds(1.3f);
        closeMessage.SetActive(true);
        MainUIManager.realInstance.ReleasePopups();
        uiLock = false;
        UIMainMenu.instance.SetActiveMenu(true);
        breaking = null;
    }

    void ShowBreakEffect() {
        effectPanel.Open();
        UITweener[] tweens = effectPanel.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweens.Length; i++) {
            tweens[i].ResetToBeginning();
            tweens[i].PlayForward();
        }
    }

    /// <summary>
    /// The first call breaks the chest, calls made while Breaking runs are ignored, and the next
    /// call after that closes.
    /// </summary>
    public void MoveToNext() {
        if (chestObject == null) return;
        if (!isBroken) {
            BreakChest();
        } else if (breaking == null) {
            Close();
        }
    }

    /// <summary>
    /// Ignored while Breaking runs; before the break it closes without opening the chest.
    /// </summary>
    public void Cancel() {
        if (breaking == null) {
            Close();
        }
    }

    /// <summary>
    /// Restores the gauge, hammer and button that Breaking hid, and destroys the spawned visuals so
    /// the popup can be opened again.
    /// </summary>
    protected override void OnClose() {
        base.OnClose();
        gaugeBar.gameObject.SetActive(true);
        hammer.SetActive(true);
        openBtn.SetActive(true);
        closeMessage.SetActive(false);
        for (int i = 0; i < chestItemObjects.Length; i++) {
            NGUITools.DestroyChildren(chestItemObjects[i].transform);
        }
        if (chestObject != null) {
            Destroy(chestObject.gameObject);
            chestObject = null;
        }
        // After a free chest, the index-0 chest is added to Slot000 and the shop is shown.
        if (isFreeChest) {
            Chest originChest = DataManager.instance.GetChest(Commons.GetChestNoByIndex(0));
            ItemManager.instance.AddChest(originChest, ItemManager.instance.GetChestSlot("Slot000"));
            MainUIManager.realInstance.ShowShopView();
            UIMainMenu.instance.UpdateNewIcon(MainMenu.Shop);
        } else if (lastMenu == MainMenu.Shop) {
            MainUIManager.realInstance.ShowShopView();
        } else if (lastMenu == MainMenu.Default) {
            MainUIManager.realInstance.InitMainView();
        } else {
            MainUIManager.realInstance.ShowInventoryView();
        }
    }

    /// <summary>
    /// Reverses the gauge direction at either end, that is at maxValue or when the integer value
    /// reaches 0.
    /// </summary>
    public void PingPongGauge() {
        if (gaugeBar.currValue == gaugeBar.maxValue || gaugeBar.currIntValue == 0) {
            gaugeBar.changePerSec *= -1;
        }
    }
}
