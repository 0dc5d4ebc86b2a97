/*
 * Popup that shows up to itemViews.Length items with tooltips off and sizes its background to a
 * grid at most two columns wide.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISelectItemPopup : UIPopupWindow
{
    public UISprite popupBG;

    public UIGrid grid;
    public UIItemView[] itemViews;

    public void SetItems(List<Item> items)
    {
        // An empty list returns at once, leaving the views and the background as they were.
        if (items.Count == 0)
            return;

        int itemCount = 0;
        // Items beyond the number of views are ignored, so itemCount counts only the items
        // actually shown.
        for (int i = 0; i < itemViews.Length; i++)
        {
            if (i < items.Count)
            {
                itemCount++;
                itemViews[i].gameObject.SetActive(true);
                itemViews[i].item = items[i];
                itemViews[i].enableTooltip = false;
            }
            else
            {
                itemViews[i].gameObject.SetActive(false);
            }
        }

        grid.Reposition();

        int w = 1;
        int h = 1;

        // The width is the item count, capped at two columns. The height is the count divided by
        // two, rounded up.
        if (itemCount < 2)
            w = itemCount;
        else
            w = 2;

        // For example, 3 items give w = 2 and h = (3 - 1) / 2 + 1 = 2. 1 item gives w = 1 and h =
        // 1.
        h = (itemCount - 1) / 2 + 1;

        // Each cell gets 1 extra pixel and the whole panel 10. With 100 by 100 cells and 3 items,
        // the background is 212 by 212.
        popupBG.width = ((int)grid.cellWidth + 1) * w + 10;
        popupBG.height = ((int)grid.cellHeight + 1) * h + 10;
    }
}
