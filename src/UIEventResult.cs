/*
 * Shows the rewards of one event. Setting item rebuilds the grid with one labelled item view per
 * reward. The scroll view is enabled only when there are more rewards than maxItemCount. If
 * ItemManager flags an added mail, the setter clears the flag and refreshes the main menu's new
 * icon.
 */
using UnityEngine;

public class UIEventResult : UIPopupWindow {

    public GameObject prefItemView;
    public UIScrollView scrollView;
    public UIGrid grid;

    private EventItem _item;
    public int maxItemCount = 3;

    public EventItem item {
        set {
            _item = value;

            NGUITools.DestroyChildren (grid.transform);
            // Enabled before any ResetPosition call.
            scrollView.enabled = true;

            if (_item.eventItem.itemType == ItemType.Package) {
                ItemPack itemPack = _item.eventItem as ItemPack;

                // The grid is repositioned after each view is added, and the scroll flag set in
                // the last pass decides. With maxItemCount 3, four rewards scroll and two do not.
                for (int i = 0; i < itemPack.itemList.Count; i++) {
                    CreateItemView (itemPack.itemList [i]);

                    grid.Reposition ();
                    scrollView.ResetPosition ();

                    if (itemPack.itemList.Count > maxItemCount)
                        scrollView.enabled = true;
                    else
                        scrollView.enabled = false;
                }
            } else {
                CreateItemView (_item.eventItem);

                grid.Reposition ();
                scrollView.ResetPosition ();
                scrollView.enabled = false;
            }

            if (ItemManager.instance.mailIsAdded) {
                ItemManager.instance.mailIsAdded = false;
                UIMainMenu.instance.UpdateNewIcon (MainMenu.Default);
            }
        }
    }

    private void CreateItemView(Item item)
    {
        UIItemView itemView = NGUITools.AddChild (grid.gameObject, prefItemView).GetComponent<UIItemView> ();
        itemView.item = item;
        // The name label shows the name and amount, for example "Coin +5".
        itemView.nameLabel.text = item.name + " +"+item.currCount;
    }

    public void RepositionGrid()
    {
        grid.Reposition ();

        // ResetPosition runs with the scroll view enabled, and its earlier enabled state is
        // restored afterwards.
        bool active = scrollView.enabled;

        scrollView.enabled = true;
        scrollView.ResetPosition ();
        scrollView.enabled = active;
    }
}
