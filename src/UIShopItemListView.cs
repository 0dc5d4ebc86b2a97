/*
 * Grid that shows a list of items. Assigning itemList clears the grid and adds one view per item,
 * with a plus sign between neighbours; three items give item, plus, item, plus, item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopItemListView : MonoBehaviour
{
    public UIGrid grid;
    public GameObject prefItem;
    public GameObject prefPlus;

    public List<Item> itemList
    {
        set
        {
            ClearGridList();
            InitGridList(value);
        }
    }

    public void InitGridList(List<Item> items)
    {
        if (items.Count == 0) return;

        for (int i = 0; i < items.Count;i++ )
        {
            if (i > 0) NGUITools.AddChild(gameObject, prefPlus);

            var itemView = NGUITools.AddChild(gameObject, prefItem).GetComponent<UIItemView>();
            // A lone item is drawn larger, with smaller text.
            if (items.Count == 1)
            {
                itemView.itemScale = 1.2f;
                itemView.fontScale = 0.8f;
            }
            itemView.showName = true;
            itemView.item = items[i];
        }

        grid.Reposition();
    }

    /// <summary>
    /// Destroyed children remain until the end of the frame, so detaching them empties the grid at
    /// once.
    /// </summary>
    public void ClearGridList()
    {
        NGUITools.DestroyChildren(grid.transform);
        grid.transform.DetachChildren();
    }
}
