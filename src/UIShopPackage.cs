/*
 * Shop entry for packages. The setter shows the package image, name, description, price and sale
 * percentage. RefreshUI replaces the base count display with remaining-purchase text and disables
 * the package button when none remain.
 */
using UnityEngine;

public class UIShopPackage : UIShopItem
{
    public UISprite packImage;
    public UILabel descLabel;
    public ShopItem packItem;
    public UILabel saleLabel;

    public override ShopItem item
    {
        set
        {
            if (_item == value) return;

            _item = value;
            // packItem mirrors the assigned item in a public field.
            packItem = _item;
            if (_item != null)
            {
                // The sprite and all four button state sprites change only when the image differs,
                // so the button shows the package image in every state.
                if (packImage.spriteName != _item.shopItem.objectId)
                {
                    packImage.spriteName = _item.shopItem.objectId;

                    UIButton packImageButton = packImage.GetComponent<UIButton>();
                    if(packImageButton != null)
                    {
                        packImageButton.normalSprite = _item.shopItem.objectId;
                        packImageButton.hoverSprite = _item.shopItem.objectId;
                        packImageButton.pressedSprite = _item.shopItem.objectId;
                        packImageButton.disabledSprite = _item.shopItem.objectId;
                    }
                }
                itemName.text = _item.shopItem.name;

                if (descLabel != null)
                    descLabel.text = _item.shopItem.description;

                if (costLabel != null)
                {
                    costLabel.text = _item.saleCost.ToString();
                    // Cash shows the formatted price and hides the gem icon; any other cost type
                    // shows the gem icon.
                    if (_item.costType == "Cash")
                    {
                        costLabel.text = _item.saleCostStr;
                        if (pinkGemCost != null) pinkGemCost.SetActive(false);
                    }
                    else if (pinkGemCost != null) pinkGemCost.SetActive(true);

                    if (saleLabel != null)
                    {
                        // A discount of 0.8 shows "20%"; full price leaves the label empty.
                        if (_item.discount < 1)
                        {
                            saleLabel.text = ((1.0f - _item.discount) * 100f).ToString("F0") + "%";
                        }
                        else
                        {
                            saleLabel.text = string.Empty;
                        }
                    }
                }

                RefreshUI();
            }
        }
    }
    /// <summary>
    /// Does nothing without a count label. The button is re-enabled first so a package that has
    /// purchases again becomes buyable. maxCount 0 means unlimited. Otherwise the remaining count
    /// is maxCount minus currCount: 5 and 2 give 3, shown between the prefix and suffix text, and 0
    /// disables the button.
    /// </summary>
    public override void RefreshUI()
    {
        if (countLabel != null)
        {
            UIButton packButton = packImage.GetComponentInChildren<UIButton>();
            if (packButton != null) packButton.isEnabled = true;
            if (_item.maxCount == 0)
            {
                countLabel.text = LocalizationManager.instance.GetText("NonLimitPurchase");
            }
            else if ((_item.maxCount - _item.currCount) == 0)
            {
                countLabel.text = LocalizationManager.instance.GetText("LimitedPurchase");
                if(packButton != null)
                {
                    packButton.isEnabled = false;
                }
            }
            else
            {
                countLabel.text = LocalizationManager.instance.GetText("LimitPrefix") + (_item.maxCount - _item.currCount) + LocalizationManager.instance.GetText("LimitSuffix");
            }
        }
    }
}
