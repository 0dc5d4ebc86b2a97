/*
 * Drives one chest slot tile. Setting slotInfo fills the name and spawns the chest item, and
 * setting isLocked toggles the lock visuals. For a filled slot, Start fetches the slot's timer
 * from TimeManager, binds timerLabel to it, subscribes UpdateTimerState to its finish and starts a
 * once-per-second coroutine that refreshes the skip cost. Select sends taps to BuySlot, the
 * chest-open popup or ReduceTime, and OnDestroy removes the timer subscription and stops the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class UIChestItem : MonoBehaviour {
    protected bool _isLocked;
    private ChestSlot _slot;

    public UISprite lockedLayer;
    [SerializeField]
    private GameObject lockedImage;
    public UILabel chestNameLabel;
    public UISprite chestImage;
    public UILabel timerLabel;
    public UILabel costLabel;
    public UILabel openLabel;
    public GameObject openLayer;

    protected Timer chestTimer;
    private IEnumerator timeChecker;
    protected bool timeIsOver;

    /// <summary>
    /// When locked, the tile shows at half alpha with the lock image and hides the open label;
    /// unlocking reverses all three.
    /// </summary>
    public virtual bool isLocked {
        get { return _isLocked; }
        set {
            _isLocked = value;
            if (_isLocked) {
                lockedLayer.alpha = 0.5f;
            } else {
                lockedLayer.alpha = 1f;
            }
            lockedImage.SetActive(_isLocked);
            openLabel.gameObject.SetActive(!_isLocked);
        }
    }

    /// <summary>
    /// Assumes a non-null value; a filled slot spawns its chest's UIItem under this tile with the
    /// tooltip turned off.
    /// </summary>
    public ChestSlot slotInfo { 
        get { return _slot; }
        set {
            _slot = value;
            if (!_slot.isEmpty) {
                chestNameLabel.text = _slot.chest.name;
                openLabel.gameObject.SetActive(true);
                UIItem uiChest = _slot.chest.Show(Vector3.zero, transform, 1f, 1f);
                uiChest.enableTooltip = false;
            } else {
                openLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pink gems needed to skip the wait: remaining time divided by 600, rounded up, so a quotient
    /// of 2.1 costs 3; 0 when there is no timer.
    /// </summary>
    private int reduceCost {
        get {
            if (chestTimer == null) return 0;
            return Mathf.CeilToInt(chestTimer.remainTime / (600));
        }
    }

    /// <summary>
    /// Needs slotInfo to be set before the first frame. The timeChecker guard keeps a repeat call
    /// from starting a second coroutine.
    /// </summary>
    protected virtual void Start() {
        if (slotInfo != null && !slotInfo.isEmpty) {
            if (chestTimer == null) {
                chestTimer = TimeManager.instance.GetTimer(slotInfo.GetChestTimerId());
            }
            if (chestTimer != null) {
                chestTimer.AddOnFinishTimer(new EventDelegate(UpdateTimerState));
                chestTimer.timeLabel = timerLabel;
            }

            // Sets the open layer at once, which covers timers that finished before this tile
            // existed.
            UpdateTimerState();
            if (timeChecker == null) {
                timeChecker = TimeChecker();
                StartCoroutine(timeChecker);
            }
        }
    }

    void OnDestroy() {
        if (slotInfo != null && !slotInfo.isEmpty) {
            if (TimeManager.instance == null) return;

            if (chestTimer == null) {
                chestTimer = TimeManager.instance.GetTimer(slotInfo.GetChestTimerId());
            }
            if (chestTimer != null) {
                // Drops each finish callback that targets this tile; the i-- re-checks the index
                // that RemoveAt just shifted down.
                for (int i = 0; i < chestTimer.OnFinishTimers.Count; i++) {
                    if (chestTimer.OnFinishTimers[i].target == this) {
                        chestTimer.OnFinishTimers.RemoveAt(i);
                        i--;
                    }
                }
            }

            if (timeChecker != null) {
                StopCoroutine(timeChecker);
            }
        }
    }

    /// <summary>
    /// Ends on its own once no time is left, so the last cost shown stays on the label.
    /// </summary>
    IEnumerator TimeChecker() {
        if (chestTimer == null) {
            chestTimer = TimeManager.instance.GetTimer(slotInfo.GetChestTimerId());
        }
        while (chestTimer != null && chestTimer.remainTime > 0f) {
            costLabel.text = reduceCost.ToString("F0");
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// A locked slot is priced in blue gems before pink, and no popup opens if both costs are 0. An
    /// empty unlocked slot ignores the tap.
    /// </summary>
    public virtual void Select() {
        if (slotInfo == null) return;

        if (isLocked) {
            if (slotInfo.blueGemCost > 0) {
                UIManager.instance.OpenOKPopup(slotInfo.blueGemCost.ToString() + LocalizationManager.instance.GetText("BlueGem") + LocalizationManager.instance.GetText("SlotMessage"), new EventDelegate.Callback(BuySlot));
            } else if (slotInfo.pinkGemCost > 0) {
                UIManager.instance.OpenOKPopup(slotInfo.pinkGemCost.ToString() + LocalizationManager.instance.GetText("PinkGem") + LocalizationManager.instance.GetText("SlotMessage"), new EventDelegate.Callback(BuySlot));
            }
        } else {
            if (!slotInfo.isEmpty) {
                if (timeIsOver) {
                    MainUIManager.realInstance.OpenChestOpenPopup(slotInfo.chest, MainMenu.Inven);
                } else {

                    UIManager.instance.OpenOKPopup(reduceCost.ToString() + LocalizationManager.instance.GetText("PinkGem") + LocalizationManager.instance.GetText("OpenMessage"), new EventDelegate.Callback(ReduceTime));
                }
            }
        }
    }

    /// <summary>
    /// Runs at Start and when the timer finishes. With no time left it removes the timer and
    /// latches timeIsOver, which makes Select open the chest.
    /// </summary>
    public virtual void UpdateTimerState() {
        if (TimeManager.instance.GetRemainTime(slotInfo.GetChestTimerId()) > 0f) {
            openLayer.SetActive(false);
        } else {
            TimeManager.instance.RemoveTimer(slotInfo.GetChestTimerId());
            openLayer.SetActive(true);
            timeIsOver = true;
        }
    }

    /// <summary>
    /// A negative result from Use means too few gems, so the method returns before opening the
    /// slot. With both costs at 0 the slot opens for free.
    /// </summary>
    public void BuySlot() {
        if (slotInfo.blueGemCost > 0) {

            if (Money.blueGem.Use(slotInfo.slotNo + "_Buy", slotInfo.blueGemCost) < 0) {
                UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("BlueGemShortage"));
                return;
            }
        } else if (slotInfo.pinkGemCost > 0) {
            if (Money.pinkGem.Use(slotInfo.slotNo + "_Buy", slotInfo.pinkGemCost) < 0) {
                UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
                return;
            }
        }
        ItemManager.instance.OpenChestSlot(slotInfo);
        MainUIManager.realInstance.invenView.InitGridList();
    }

    /// <summary>
    /// Charges reduceCost as it is recomputed now. It then makes the slot openable, clears the
    /// chest's notice and calls Play on the timer.
    /// </summary>
    public void ReduceTime() {
        int cost = reduceCost;
        if (Money.pinkGem.Use(slotInfo.slotNo + "_ReduceTime", cost) < 0) {
            UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("PinkGemShortage"));
            return;
        }

        NoticeManager.instance.RemoveChestNotice(slotInfo.chest);
        slotInfo.ForceOpenable(true);
        chestTimer.Play();
        MainUIManager.realInstance.invenView.InitGridList();
    }
}
