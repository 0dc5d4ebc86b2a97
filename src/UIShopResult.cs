/*
 * Purchase result popup. Assigning the bought entry's view rebuilds a grid with one view per
 * received item, and the grid scrolls only when a package holds more than maxItemCount items.
 */
using UnityEngine;


public class UIShopResult : UIPopupWindow
{
    public GameObject prefItemView;

    private UIShopItem _item;
    public UIScrollView scrollView;
    public UIGrid grid;

    public int maxItemCount = 3;

    public UIShopItem item
    {
        get { return _item; }
        set {
            _item = value;

            // Old views are cleared before each rebuild.
            NGUITools.DestroyChildren(grid.transform);

            scrollView.enabled = true;
            if (_item.item.shopItem.itemType == ItemType.Package)
            {
                ItemPack itemPack = _item.item.shopItem as ItemPack;
                foreach(var item in itemPack.itemList)
                {
                    CreateItemView(item);
                }

                grid.Reposition();
                scrollView.ResetPosition();
                if (itemPack.itemList.Count > maxItemCount)
                {
                    scrollView.enabled = true;
                }
                else
                {
                    scrollView.enabled = false;
                }

                // The item manager's mailIsAdded flag is reported once with a message and then
                // reset.
                if(ItemManager.instance.mailIsAdded == true)
                {
                    ItemManager.instance.mailIsAdded = false;
                    UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ChestMoveToMail"));
                }
            }
            else
            {
                CreateItemView(_item.item.shopItem);
                grid.Reposition();
                scrollView.ResetPosition();
                // A single item always fits, so scrolling stays off.
                scrollView.enabled = false;
            }
        }
    }

    private void CreateItemView(Item item)
    {
        var itemView = NGUITools.AddChild(grid.gameObject, prefItemView).GetComponent<UIItemView>();
        // A coin item whose coin has no number is switched to its realCoin before it is shown.
        if (item.itemType == ItemType.Coin)
        {
            CoinItem coinItem = item as CoinItem;
            if (string.IsNullOrEmpty(coinItem.coin.coinNo))
            {
                coinItem.coin = coinItem.realCoin;
                itemView.item = coinItem;
                // The label shows the name and quantity, so currCount 3 adds "+3".
                itemView.nameLabel.text = item.name + " +" + item.currCount;
                return;
            }
        }

        itemView.item = item;
        itemView.nameLabel.text = item.name + " +" + item.currCount;
    }
}
