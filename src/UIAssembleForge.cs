/*
 * Runs a crafting screen where the player picks a recipe and turns an input item plus optional
 * materials into an output item. InitForge rebuilds one UIMethod button per method from
 * ItemManager and reselects the entry at selectedIdx. SetMethod fills the input, output and
 * material views and the success-rate label. Assemble checks the materials, rolls success or
 * failure, locks the UI through isAssembling and starts one rotation tween per active slot.
 * UseItem is counted against the number of tweens started; when the counts match it gives the
 * output or plays the failure effect and unlocks the UI. ShowResult then opens the matching result
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAssembleForge : UIBase {

    /* method fields */
    public GameObject prefMethodItem;
    public UIGrid methodGrid;

    /* input field */
    public UIItemPackView inputView;
    public GameObject inputBtn;
    public UISelectItemPopup selectPopup;

    /* after select field */
    public UIItemView[] materialsView;
    public GameObject matTitle;
    public GameObject matLine;
    public UIItemView outputView;
    public UILabel percentLabel;
    public UIButton assembleBtn;
    public TweenRotation[] useTweeners;
    public TweenPosition[] moveTweeners;
    public UIResultView resultPanel;
    public UIResultView failurePanel;
    public GameObject assembleEffect;
    public GameObject failureEffect;
    public GameObject addEffect;
    public GameObject blockLayer;
    public GameObject[] countArrows;

    /* private fields */
    private Item removeItem;
    /// <summary>
    /// Parallel to gridItemList: entry i of each list is the same method, and selectedIdx indexes
    /// both.
    /// </summary>
    private List<Method> methodList = new List<Method>();
    private List<UIMethod> gridItemList = new List<UIMethod>();

    /* count */
    private int assembleCount = 1;
    /// <summary>
    /// AddCount and SubtractCount clamp assembleCount to this range.
    /// </summary>
    private const int minCount = 1;
    private const int maxCount = 100;

    /// <summary>
    /// Backing field only; write through isAssembling so that the lock side effects run.
    /// </summary>
    private bool _isAssembling = false;
    /// <summary>
    /// Set in Assemble to the number of rotation tweens started, which is the number of UseItem
    /// calls needed to finish a run. currUseCount counts those calls.
    /// </summary>
    private int fullUseCount;
    private int currUseCount;
    /// <summary>
    /// Not reset by InitForge, so reopening the screen reselects the same index.
    /// </summary>
    private int selectedIdx;
    /// <summary>
    /// Decided once in Assemble and read later by UseItem and ShowResult.
    /// </summary>
    private bool isSuccess;

    /* instance */
    public static UIAssembleForge instance {
        get {
            // Looked up on every access from the fourth tab view rather than cached.
            return MainUIManager.realInstance.tabViews [3].GetComponent<UIAssembleForge> ();
        }
    }

    /* properties */
    public Method currMethod {
        get {
            return methodList [selectedIdx];
        }
    }

    /// <summary>
    /// True while a run is animating; the setter also applies or releases the whole-screen lock.
    /// </summary>
    private bool isAssembling {
        get {
            return _isAssembling;
        }
        // Setting true disables the main menu, sets uiLock, shows the block layer and opens a
        // 5-second wait popup. Setting false clears both use counters and snaps every tween back
        // to its start.
        set {
            UIMainMenu.instance.SetActiveMenu (!value);
            uiLock = value;
            blockLayer.SetActive (value);

            if (value) {
                MainUIManager.realInstance.WaitPopup (5f);
            } else {
                fullUseCount = 0;
                currUseCount = 0;

                RepositionItems ();
            }

            _isAssembling = value;
        }
    }

    /* opened flow */
    protected override void OnOpen()
    {
        base.OnOpen ();

        InitForge ();
    }

    public void InitForge()
    {
        NGUITools.DestroyChildren (methodGrid.transform);
        resultPanel.Clear ();
        failurePanel.Clear ();

        // Runs the unlock path, so counters and tweens are reset before the grid is rebuilt.
        isAssembling = false;

        /* get method list & grid init */
        methodList = ItemManager.instance.GetMethodsAll ();
        gridItemList.Clear ();

        for (int i = 0; i < methodList.Count; i++) {
            GameObject methodObj = NGUITools.AddChild (methodGrid.gameObject, prefMethodItem);
            gridItemList.Add (methodObj.GetComponent<UIMethod> ());
            gridItemList [i].method = methodList [i];

            // Only the entry at the remembered index is applied. SetMethod then marks it selected
            // through SetSelection.
            if (selectedIdx == i)
                SetMethod (gridItemList [i]);
        }

        methodGrid.Reposition ();

        // The assemble tutorial starts only the first time this screen opens.
        if (!TutorialManager.instance.CheckTutorialShown (Tutorial.Assemble)) {
            TutorialManager.instance.InitTutorial (Tutorial.Assemble);
            TutorialManager.instance.StartTutorial ();
        }
    }

    /* function methods */
    public void RepositionItems()
    {
        // Only tweens on active objects are touched. Each is rewound to its start pose and then
        // disabled so it stays there.
        for (int i = 0; i < moveTweeners.Length; i++) {
            if (moveTweeners [i].gameObject.activeInHierarchy) {
                moveTweeners [i].ResetToBeginning ();
                moveTweeners [i].enabled = false;
            }
        }

        for (int i = 0; i < useTweeners.Length; i++) {
            if (useTweeners [i].gameObject.activeInHierarchy) {
                useTweeners [i].ResetToBeginning ();
                useTweeners [i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Selecting a method fills every view from it, then updates the button and the success-rate
    /// label.
    /// </summary>
    public void SetMethod(UIMethod methodUI)
    {
        // The count returns to 1 only when a different method is chosen. Reselecting the current
        // one keeps it, though freshly built grid items are never selected, so InitForge always
        // resets it.
        if (!methodUI.isSelected) {
            assembleCount = 1;
        }

        Method method = methodUI.method;

        SetSelection (methodUI);

        List<Item> subList = method.GetAddMaterials ();

        if (method.input == null) {
            inputBtn.SetActive (false);
        } else {
            // A package input with more than one candidate turns on the input picker. A coin
            // output then has its element set to Undefined on the method's own output item until
            // SelectInput picks an element.
            if (method.input.itemType == ItemType.Package && (method.input as ItemPack).itemList.Count > 1) {
                inputBtn.SetActive (true);

                if (method.output.itemType == ItemType.Coin) {
                    CoinItem output = method.output as CoinItem;
                    output.elemType = ElementType.Undefined;
                }
            }
            else
                inputBtn.SetActive (false);
            
            inputView.item = Item.Create (method.input.itemNo, method.input.currCount);
        }

        /* set output item view */
        if (method.output == null) {
            outputView.item = null;
        } else {            
            outputView.item = Item.Create (method.output.itemNo, method.output.currCount);
        }

        /* init view of sub materials */
        for (int i = 0; i < materialsView.Length; i++) {
            materialsView [i].SetActive (false);
        }

        /* set view by subList count */
        if (subList.Count == 0) {            
            matTitle.SetActive (false);
            matLine.SetActive (false);

            SetCountable (true);
        }
        else if (subList.Count == 1) {
            matTitle.SetActive (true);
            matLine.SetActive (false);

            materialsView [0].SetActive (true);
            materialsView [0].item = Item.Create (subList[0].itemNo, subList[0].currCount);

            SetCountable (false);
        }
        else if (subList.Count == 2) {
            matTitle.SetActive (true);
            matLine.SetActive (true);

            materialsView [1].SetActive (true);
            materialsView [2].SetActive (true);

            materialsView [1].item = Item.Create (subList[0].itemNo, subList[0].currCount);
            materialsView [2].item = Item.Create (subList[1].itemNo, subList[1].currCount);

            SetCountable (false);
        }
        else {
            matTitle.SetActive (true);
            matLine.SetActive (true);

            // Three or more materials fill slots from 0, up to whichever is smaller: the slot
            // count or the list size. Materials beyond the last slot are not shown.
            for (int i = 0; i < materialsView.Length && i < subList.Count; i++) {
                materialsView [i].SetActive (true);
                materialsView [i].item = Item.Create (subList[i].itemNo, subList[i].currCount);
            }

            SetCountable (false);
        }

        UpdateAssembleBtn ();

        // percent is a fraction. For example, 0.8 becomes 80 and is shown as "80%".
        percentLabel.text = LocalizationManager.instance.GetText ("SuccessRate") + " " + (method.percent * 100f).ToString ("F0") + "%";
    }

    /* count functions */
    void SetCountable(bool countable)
    {
        for (int i = 0; i < countArrows.Length; i++) {
            countArrows [i].SetActive (countable);
        }
    }

    /// <summary>
    /// Checks the next count before raising it. For example, an input of 2 per run at count 3 asks
    /// whether 8 are usable; if not, nothing changes.
    /// </summary>
    public void AddCount()
    {
        if (!inputView.CheckUsable (currMethod.input.currCount * (assembleCount + 1)))
            return;

        assembleCount++;

        if (assembleCount > maxCount)
            assembleCount = maxCount;

        ResetCount ();
    }

    public void SubtractCount()
    {
        assembleCount--;

        if (assembleCount < minCount)
            assembleCount = minCount;

        ResetCount ();
    }

    /// <summary>
    /// Scales the shown counts by assembleCount. For example, input 2, output 1 and count 3 show 6
    /// and 3.
    /// </summary>
    public void ResetCount()
    {
        inputView.SetCount (currMethod.input.currCount * assembleCount);
        outputView.SetCount (currMethod.output.currCount * assembleCount);
        UpdateAssembleBtn ();
    }

    /// <summary>
    /// Marks only the given entry as selected and records its index in selectedIdx.
    /// </summary>
    private void SetSelection(UIMethod method)
    {
        for (int i = 0; i < gridItemList.Count; i++) {
            if (gridItemList [i] == method) {
                gridItemList [i].isSelected = true;
                selectedIdx = i;
            } else {
                gridItemList [i].isSelected = false;
            }
        }
    }

    /// <summary>
    /// Opens the picker listing the candidates held by the input view.
    /// </summary>
    public void ShowInputItems()
    {
        List<Item> itemList = inputView.GetItemList ();

        selectPopup.Open ();
        selectPopup.SetItems (itemList);
    }

    public void SelectInput(Item input)
    {
        inputView.SelectItem (input);

        /* result type relative element type */
        if (input.itemType == ItemType.Element) {
            ElementType elemType = (input as ElementItem).elemType;

            if (outputView.item != null) {
                if (outputView.item.itemType == ItemType.Coin) {
                    CoinItem coin = outputView.item as CoinItem;
                    coin.elemType = elemType;

                    outputView.item = coin;
                }
            }

            // Waste and Undefined elements keep the assemble button disabled whatever the item
            // counts are.
            if (elemType != ElementType.Waste && elemType != ElementType.Undefined) {
                UpdateAssembleBtn ();
            } else {
                assembleBtn.isEnabled = false;
            }
        }

        selectPopup.Close ();
    }

    public void Assemble()
    {
        // Ignores presses while a run is still animating.
        if (isAssembling)
            return;

        if (inputView.isUsable) {

            // Any shown material that is not usable aborts the run before the UI is locked.
            for (int i = 0; i < materialsView.Length; i++) {
                if (materialsView [i].isActive && !materialsView [i].isUsable) {
                    UIManager.instance.OpenAlertMessage ("Not enough the items.");
                    return;
                }
            }

            isAssembling = true;

            SoundManager.instance.Play("AddSound");

            fullUseCount = 0;
            currUseCount = 0;

            // Index i pairs each rotation tween with the move tween of the same slot, so
            // moveTweeners must be at least as long as useTweeners.
            for (int i = 0; i < useTweeners.Length; i++) {
                if (useTweeners [i].gameObject.activeInHierarchy) {
                    // The move target is the output view's position minus the slot parent's
                    // position, so the slot travels onto the output. The move tween is only aimed
                    // here, not started.
                    moveTweeners [i].to = -moveTweeners [i].transform.parent.localPosition + outputView.transform.localPosition;

                    useTweeners [i].ResetToBeginning ();
                    useTweeners [i].enabled = true;
                    useTweeners [i].PlayForward();

                    fullUseCount++;
                }
            }

            // A percent of exactly 1 short-circuits because Unity's Random.value can return 1.
            // With percent 0.7, a roll of 0.65 succeeds and a roll of 0.82 fails.
            if (currMethod.percent == 1 || Random.value < currMethod.percent) {
                isSuccess = true;
            } else {
                isSuccess = false;

                // With one animated slot only the input exists, and it is the item lost. Otherwise
                // one item is picked at random from the input and the active non-Gem materials, so
                // gems are never the one picked.
                if (fullUseCount == 1) {
                    removeItem = inputView.item;
                } else {
                    List<Item> removableItems = new List<Item> ();

                    removableItems.Add (inputView.item);

                    for (int i = 0; i < materialsView.Length; i++) {
                        if (materialsView [i].isActive && materialsView [i].item.itemType != ItemType.Gem) {
                            removableItems.Add (materialsView [i].item);
                        }
                    }

                    if (removableItems.Count > 0)
                        removeItem = removableItems [Random.Range (0, removableItems.Count)];
                    else
                        removeItem = null;
                }
            }

        } else {
            UIManager.instance.OpenAlertMessage ("Don't selected the input.");
        }
    }

    /// <summary>
    /// Counts each completed slot. On success it consumes every slot; on failure it consumes only
    /// the removed item's slot and any gem slot.
    /// </summary>
    public void UseItem(UIItemView itemView)
    {
        if (isSuccess) {
            itemView.Use ();
        } else if (itemView.item == removeItem) {
            // The failure panel is filled before the item is consumed.
            failurePanel.Init (removeItem);

            itemView.Use ();
        } else if (itemView.item.itemType == ItemType.Gem) {
            itemView.Use();
        }

        currUseCount++;

        // Finishes only after every started tween has reported, so a missing call leaves the UI
        // locked.
        if (currUseCount >= fullUseCount) {
            if (isSuccess) {
                Item output = outputView.Assemble ();

                SoundManager.instance.Play("AddSucSound");

                /* count up assemble quest */
                QuestManager.instance.AchieveQuest (QuestType.Assemble, currMethod.methodNo, 1, true);

                // A CoinPart output skips the result panel and effect. It shows an inline "+count"
                // label, for example "+3", and unlocks at once.
                if (output.itemType == ItemType.CoinPart) {
                    addEffect.SetActive (true);
                    addEffect.GetComponent<UI2DSpriteAnimation> ().Play ();
                    addEffect.GetComponentInChildren<UILabel> ().text = output.name + " +" + assembleCount;

                    UpdateAssembleBtn ();
                    isAssembling = false;

                    return;
                }

                resultPanel.Init (output);

                assembleEffect.SetActive (true);
            } else {
                SoundManager.instance.Play("AddFailSound");

                failureEffect.SetActive (true);
            }

            // The unlock resets the counters and tweens. The success or failure effect stays
            // visible until ShowResult hides it.
            isAssembling = false;
        }
    }

    public void ShowResult()
    {
        assembleEffect.SetActive (false);
        failureEffect.SetActive (false);

        if (isSuccess) {
            resultPanel.Open ();
        }
        else {
            failurePanel.Open ();
        }

        UpdateAssembleBtn ();
    }

    /// <summary>
    /// The button is enabled only when the input is set and usable and every shown material has an
    /// item and is usable.
    /// </summary>
    private void UpdateAssembleBtn()
    {
        if (inputView.item == null || !inputView.isUsable) {
            assembleBtn.isEnabled = false;
        } else {
            for (int i = 0; i < materialsView.Length; i++) {
                if (materialsView [i].isActive) {
                    if (materialsView [i].item == null || !materialsView [i].isUsable) {
                        assembleBtn.isEnabled = false;
                        return;
                    }
                }
            }

            assembleBtn.isEnabled = true;
        }
    }
}
