/*
 * One shop entry view. Assigning a ShopItem fills the name, price and currency icon, rebuilds the
 * item icon, and registers an alarm for items with an interval. RefreshUI then shows purchase
 * counts, a sold-out layer and timers. Select opens the description popup, which calls CheckCost
 * and then Purchase. Gem purchases apply at once, while cash purchases go through the store and
 * apply in the OnPurchaseResult callback.
 */
using UnityEngine;

public class UIShopItem : MonoBehaviour
{
	public UILabel itemName;										// 아이템 이름
    public UILabel costLabel;
	public UILabel countLabel;										// 아이템 갯수
	public GameObject pinkGemCost;
	public GameObject blueGemCost;
	public GameObject krwCost;
	public GameObject hotLayer;										// HOT 아이텝 표시
	public GameObject disableLayer;									// 비활성화 레이어
    public UIAlarmTimeView nextTimeView;
    public UIAlarmTimeView refreshTimeView;

    protected ShopItem _item;
    private UIItem itemView;

	public virtual ShopItem item
    {
        get
        {
            return _item;
        }
        set
        {
            // Assigning the same item again does nothing, so the views are not rebuilt needlessly.
            if (_item == value) return;

            _item = value;
            if (_item != null)
            {
                // Gem items show no name on this entry.
                if (_item.itemType == ItemType.Gem)
                {
                    itemName.text = string.Empty;
                }
                else
                {
                    itemName.text = _item.name;
                }

                costLabel.text = _item.saleCost.ToString();

                // All currency icons are hidden first, then at most one is turned on; for cash the
                // number is replaced with the preformatted price.
                pinkGemCost.SetActive(false);
                blueGemCost.SetActive(false);
                krwCost.SetActive(false);
                if (_item.costType == "PinkGem")
                {
                    pinkGemCost.SetActive(true);
                }
                else if (_item.costType == "BlueGem")
                {
                    blueGemCost.SetActive(true);
                }
                else if (_item.costType == "Cash")
                {
                    krwCost.SetActive(true);
                    costLabel.text = _item.saleCostStr; 
                }

                // The previous icon is destroyed before an icon for the new item is shown.
                if (itemView != null)
                {
                    Destroy(itemView.gameObject);
                }
                itemView = _item.shopItem.Show(Vector3.zero, transform, 1.0f, 1.0f);
                if (itemView != null)
                {
                    itemView.showName = false;
                    itemView.enableTooltip = false;
                }

                // A nonzero interval registers RefreshUI as the alarm callback for that interval.
                if (_item.intervalTime != 0)
                {
                    TimeManager.instance.SetAlarm(_item.intervalTime, RefreshUI);
                }

            }

            // This also runs for a null item, in which case RefreshUI does nothing.
            RefreshUI();
        }
	}

    /// <summary>
    /// The description opens only for usable items that are unlimited (maxCount 0) or still have
    /// purchases left.
    /// </summary>
    public void Select()
    {
        if (item.isUsable)
        {
            if (item.maxCount == 0 || item.maxCount > item.currCount)
            {
                UIShop.instance.OpenDescription(this);
            }
        }
    }
    /// <summary>
    /// Gem costs compare the balance with saleCost. Cash always passes because the store handles
    /// payment. Any other cost type fails.
    /// </summary>
    public bool CheckCost()
    {
        bool result = false;
        switch(item.costType)
        {
            case "BlueGem":
                result = Money.blueGem.value >= item.saleCost;
                break;
            case "PinkGem":
                result = Money.pinkGem.value >= item.saleCost;
                break;
            case "Cash":
                result = true;
                break;
        }
        return result;
    }
    public bool Purchase()
    {
        MainUIManager.realInstance.WaitPopup(0.5f);

        // Gem costs are charged and the item is applied at once, returning true. Cash starts the
        // store purchase with OnPurchaseResult as the callback and returns false, since nothing
        // has been applied yet.
        switch (item.costType)
        {
            case "BlueGem":
                Money.blueGem.Use("Purchase_" + item.itemNo, (int)item.saleCost);
                break;
            case "PinkGem":
                Money.pinkGem.Use("Purchase_" + item.itemNo, (int)item.saleCost);
                break;
            case "Cash":
                IAPManager.instance.BuyItem(item.itemNo, OnPurchaseResult);
                return false;
        }
        OnPurchaseResult();

        return true;
    }
    /// <summary>
    /// Applies the item and refreshes this entry and the main view; chest purchases get no result
    /// popup.
    /// </summary>
    public void OnPurchaseResult()
    {
        item.ApplyItem();
        RefreshUI();

        MainUIManager.realInstance.InitMainView();

        if (item.itemType != ItemType.Chest)
        {
            UIShop.instance.OpenPurchaseResult(this);
        }
    }
    public virtual void RefreshUI()
    {
        if (item != null)
        {
            // The item is synced with the manager first, so the counts below are current.
            ItemManager.instance.UpdateShopItem(item);

            if (refreshTimeView != null)
            {
                if (item.itemType == ItemType.Coin)
                {
                    refreshTimeView.SetAlarm(TimeManager.instance.GetAlarm(item.intervalTime));
                }
                else
                {
                    refreshTimeView.Clear();
                }
            }

            // Limited items show their count. maxCount 3 with currCount 3 shows "3/3" plus the
            // sold-out layer and its timer. Coin entries show the refresh time and clear the
            // next-purchase timer instead.
            if (item.maxCount > 0)
            {
                if (countLabel != null)
                {
                    countLabel.text = item.currCount.ToString() + "/" + item.maxCount.ToString();
                }
                if (item.currCount >= item.maxCount)
                {
                    if (disableLayer != null)
                    {
                        disableLayer.SetActive(true);
                        if (item.itemType == ItemType.Coin)
                        {
                            refreshTimeView.SetAlarm(TimeManager.instance.GetAlarm(item.intervalTime));
                            nextTimeView.Clear();
                        }
                        else
                        {
                            nextTimeView.SetAlarm(TimeManager.instance.GetAlarm(item.intervalTime));
                        }
                    }
                }
                else
                {
                    if (disableLayer != null)
                    {
                        disableLayer.SetActive(false);
                        nextTimeView.Clear();
                    }
                }
            }
            else
            {
                // Unlimited items clear the count, the sold-out layer and the next-purchase timer.
                if (countLabel != null) countLabel.text = string.Empty;

                if (disableLayer != null)
                {
                    disableLayer.SetActive(false);
                    nextTimeView.Clear();
                }
            }
        }
    }
}
