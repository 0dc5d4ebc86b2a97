/*
 * Result popup that shows the items it is given in an item grid. A single item is wrapped in a
 * one-item list, and Clear empties the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIResultView : UIPopupWindow
{
    public UIItemGridView itemView;
    
    /// <summary>
    /// Virtual so subclasses can change how the list is shown. The single-item Init bypasses it and
    /// calls the grid directly.
    /// </summary>
    public virtual void Init(List<Item> resultItems)
    {
        itemView.Init(resultItems);
    }

    public void Init(Item resultItem)
    {
        List<Item> resultItems = new List<Item>();
        resultItems.Add(resultItem);
        itemView.Init(resultItems);
    }


    public void Clear()
    {
        itemView.ClearGridItems();
    }
}
