/*
 * Bag slot view that, whenever an item is assigned, also turns a "new" marker on or off from the
 * item manager's record for that item.
 */
using UnityEngine;

public class UIBagItem : UIItemView
{
    public GameObject newIcon;
    
    public override Item item
    {
        set
        {
            base.item = value;

            if (item != null)
            {
                SetNew(ItemManager.instance.IsNewItem(value));
            }
            else
            {
                SetNew(false);
            }
        }
    }

    public void SetNew(bool isNew)
    {
        newIcon.SetActive(isNew);
    }
}
