/*
 * Fills the daily event popup from ItemManager's daily event items. Non-package rewards get new
 * cloned grid entries, and package rewards go into the fixed largeItems slots. Each entry is then
 * activated or not: activating an entry can apply its reward and sets the reward message.
 * ClearGridItems empties the grid and the message before each rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDailyEventPopup : UIPopupWindow {

    public UIGrid grid;
    public UIEventItem[] largeItems;
    public GameObject prefEventItem;
    public UILabel eventMsg;
    public UIEventResult resultPanel;

    /* open flow */
    protected override void OnOpen()
    {
        base.OnOpen ();

        ClearGridItems ();
        InitDailyEventList ();
    }

    public void InitDailyEventList()
    {
        List<EventItem> itemList = ItemManager.instance.GetDailyEventItems ();
        // Lets at most one entry with a count of 1 be activated per build.
        bool isFirstEvent = true;
        int largeItemIdx = 0;

        for (int i = 0; i < itemList.Count; i++) {
            if (itemList [i].eventItem.itemType != ItemType.Package) {
                UIEventItem eventItem = NGUITools.AddChild (grid.gameObject, prefEventItem).GetComponent<UIEventItem>();

                eventItem.item = itemList [i];
                // && binds before ||, so an entry cleared today is always activated, whatever
                // isFirstEvent is.
                if (itemList [i].currCount == 1 && isFirstEvent || itemList[i].clearDate == System.DateTime.Today) {
                    SetItemActivate(eventItem, true);
                    isFirstEvent = false;
                }
                else
                    SetItemActivate(eventItem, false);
            }
            else {
                // Package entries beyond the number of large slots are skipped.
                if (largeItemIdx < largeItems.Length) {
                    largeItems [largeItemIdx].item = itemList [i];

                    if (itemList [i].currCount == 1 && isFirstEvent || itemList[i].clearDate == System.DateTime.Today) {
                        SetItemActivate (largeItems [largeItemIdx], true);
                        isFirstEvent = false;
                    } else
                        SetItemActivate (largeItems [largeItemIdx], false);

                    largeItemIdx++;
                }
            }
        }

        grid.Reposition ();
    }

    public void SetItemActivate(UIEventItem gridItem, bool active)
    {
        gridItem.Activate (active);

        // The message is set once any entry is activated and is cleared again by ClearGridItems.
        if (active) {
            eventMsg.text = LocalizationManager.instance.GetText ("DailyEventGetMsg");
        }
    }

    public void ClearGridItems()
    {
        eventMsg.text = string.Empty;
        NGUITools.DestroyChildren (grid.transform);
        // NGUITools.DestroyChildren removes the children only at the end of the frame, so
        // detaching them stops a reposition in the same frame from counting them.
        grid.transform.DetachChildren ();
    }
}
