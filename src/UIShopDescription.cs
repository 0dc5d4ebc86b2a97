/*
 * Popup describing a shop entry. On open it copies the title, discount and price from the assigned
 * view's item and lists its contents. Its purchase button either buys through that view or shows a
 * shortage message.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopDescription : UIPopupWindow
{
    /// <summary>
    /// Set by UIShop before Open; the popup reads all its content from this view.
    /// </summary>
    [HideInInspector]
    public UIShopItem itemView;
    public UILabel titleLabel;
    public UILabel discountLabel;
    public UILabel costLabel;

    public GameObject pinkGem;
    public GameObject blueGem;
    
    public UIShopItemListView shopListView;

    public UISprite background;

    protected override void OnOpen()
    {
        base.OnOpen();

        // With no view or item assigned, the popup opens with whatever it showed last.
        if (itemView != null)
        {
            var viewItem = itemView.item;
            if (viewItem != null)
            {
                if (titleLabel != null)
                {
                    titleLabel.text = viewItem.name;
                    if (viewItem.itemType == ItemType.Package) titleLabel.text += " " + LocalizationManager.instance.GetText("Contents");
                }
                if (discountLabel != null)
                {
                    // discount is a price multiplier below 1 during a sale, so 0.7 shows "30%
                    // OFF".
                    if(viewItem.discount < 1)
                    {
                        discountLabel.gameObject.SetActive(true);
                        discountLabel.text = ((1.0f - viewItem.discount) * 100f).ToString("F0") + "% OFF";
                    }
                    else
                    {
                        discountLabel.gameObject.SetActive(false);
                    }
                }

                // Gem costs show the number with the matching gem icon. Cash shows the
                // preformatted price with no icon. Any other cost type leaves the label and icons
                // unchanged.
                if (viewItem.costType == "PinkGem")
                {
                    costLabel.text = viewItem.saleCost.ToString();
                    pinkGem.SetActive(true);
                    blueGem.SetActive(false);
                }
                else if (viewItem.costType == "BlueGem")
                {
                    costLabel.text = viewItem.saleCost.ToString();
                    blueGem.SetActive(true);
                    pinkGem.SetActive(false);
                }
                else if (viewItem.costType == "Cash")
                {
                    costLabel.text = viewItem.saleCostStr;
                    pinkGem.SetActive(false);
                    blueGem.SetActive(false);
                }

                // Packages list their contents. A single item is wrapped in a one-item list so the
                // same list view can show it.
                if (viewItem.shopItem.itemType == ItemType.Package)
                {
                    InitItemList((viewItem.shopItem as ItemPack).itemList);
                }
                else
                {
                    var itemList = new List<Item>();
                    itemList.Add(viewItem.shopItem);
                    InitItemList(itemList);
                }
            }
        }
    }

    private void InitItemList(List<Item> itemList)
    {
        shopListView.itemList = itemList;
    }

    public void Purchase()
    {
        // The popup closes before buying. On a shortage it stays open, and the message names the
        // currency; any cost type other than the two gems gets the cash message.
        if(itemView.CheckCost())
        {
            Close();
            itemView.Purchase();
        }
        else
        {
            if (itemView.item.costType == "BlueGem")
            {
                UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("BlueGemShortage"));
            }
            else if (itemView.item.costType == "PinkGem")
            {
                UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("PinkGemShortage"));
            }
            else
            {
                UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ShortageCash"));
            }
        }
    }
}
