/*
 * Shows one daily event entry. Setting item fills the count label, the disabled and cleared
 * overlays and the reward views. Activate records whether the entry is active and tries to apply
 * its reward through GetEventItem. When the reward is used up, a clear tween plays.
 * GetEventItemResult then opens the result panel that belongs to the enclosing popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEventItem : MonoBehaviour {

    /* data fields */
    private EventItem _item;

    /* item display fields */
    public UILabel eventCountLabel;
    public GameObject disableLayer;
    public GameObject activeLayer;
    public GameObject clearLayer;
    public UITweener clearTween;

    public UIItemView[] itemViews;

    private bool isActive = false;

    public EventItem item {
        get {
            return _item;
        }
        set {
            _item = value;
            // The label is the event count followed by localized text whose key is the item number
            // plus "Count".
            eventCountLabel.text = _item.eventCount.ToString() + LocalizationManager.instance.GetText (item.itemNo + "Count");

            if (!_item.isUsable) {
                disableLayer.SetActive (true);
                clearLayer.SetActive (true);
            } 
            else {
                disableLayer.SetActive (false);
                clearLayer.SetActive (false);
            }

            if (_item.eventItem.itemType != ItemType.Package) {
                itemViews [0].item = _item.eventItem;
            } else {
                List<Item> itemList = (_item.eventItem as ItemPack).itemList;

                // Package contents fill the views in order, and views beyond the package size are
                // set to null.
                for (int i = 0; i < itemViews.Length; i++) {
                    if (i < itemList.Count) {
                        itemViews [i].item = itemList [i];
                    } else {
                        itemViews [i].item = null;
                    }
                }
            }
        }
    }

    public void Activate(bool active)
    {
        isActive = active;
        activeLayer.SetActive (active);

        GetEventItem ();     
    }

    public void GetEventItem()
    {
        // Short-circuit order matters: ApplyItem runs only for an active entry, and the clear
        // animation runs only if ApplyItem returns true and the count reaches 0.
        if (isActive && _item.ApplyItem () && _item.currCount == 0) {
            clearTween.enabled = true;
            clearTween.ResetToBeginning ();
            clearTween.PlayForward ();

            clearLayer.SetActive (true);
        }
    }

    public void GetEventItemResult()
    {
        // The tween is stopped so it does not replay. The popup is opened before its item is set.
        clearTween.enabled = false;

        UIEventResult resultPanel = GetComponentInParent<UIDailyEventPopup> ().resultPanel;
        resultPanel.Open ();
        resultPanel.item = item;
    }
}
