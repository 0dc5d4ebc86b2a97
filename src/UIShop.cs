/*
 * Shop tab of the main UI. The tab index picks which item type fills a scrolling grid. The Coin
 * tab also gets a free chest slot plus chest and soul stone items, and the Package tab uses its
 * own grid. Choosing an entry opens a description popup, and a purchase opens a result popup. A
 * package chosen from elsewhere is remembered and selected once its tab is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIShop : UIBase
{
	public UIToggle[] shopTabs;
    public UIGrid itemGrid;
    public UIGrid packageGrid;
    public UIShopPackage recmdPackage;
    public UIShopDescription itemDesc;
    public UIShopDescription packDesc;
    public UIShopResult resultDesc;

    public UIRullet rulletPanel;
    public GameObject rulletNewIcon;

    public GameObject prefFreeChest;
    public GameObject prefShopItem;
    public GameObject prefShopPackage;

    private UIFreeChestItem freeChestItem;

    private UIPanel panel;
	private UIScrollView scrollView;

    private ShopItem selectItem;
    private int tabIndex;

    /// <summary>
    /// Finds the shop through the main UI manager's tab view list. It is null when there is no main
    /// UI or that tab is not a UIShop.
    /// </summary>
    public static UIShop instance
    {
        get
        {
            if (MainUIManager.realInstance != null)
                return MainUIManager.realInstance.tabViews[(int)MainMenu.Shop] as UIShop;
            return null;
        }
    }

    void Awake()
    {
        // The panel and scroll view are looked up once from the item grid's parents and reused for
        // every rebuild.
        panel = NGUITools.FindInParents<UIPanel>(itemGrid.gameObject);
        scrollView = NGUITools.FindInParents<UIScrollView>(itemGrid.gameObject);
    }
    public void InitShop()
    {
        // The remembered tab is marked active, then its index picks the item type to load.
        shopTabs[tabIndex].Set(true, false);
        switch(tabIndex) {
            case 0:
                InitItemGrid(ItemType.Coin);
                break;
            case 1:
                InitItemGrid(ItemType.Gem);
                break;
            case 2:
                InitItemGrid(ItemType.Package);
                break;
            case 3:
                InitItemGrid(ItemType.Others);
                break;
        }
        // The shop tutorial starts only while the basic tutorial is current and the shop tutorial
        // has not been shown yet.
        if(TutorialManager.instance.currentTutorial == Tutorial.Basic
            && !TutorialManager.instance.CheckTutorialShown(Tutorial.Shop))
        {
            TutorialManager.instance.InitTutorial(Tutorial.Shop);
            TutorialManager.instance.StartTutorial();
        }
    }
    public void InitItemGrid(ItemType type)
    {
        // Shop data is refreshed before the old views are cleared and rebuilt.
        ItemManager.instance.UpdateShopItemsAll();

        ClearGridItems();
        LoadItemList(type);
    }

    private void LoadItemList(ItemType type)
    {
        recmdPackage.item = ItemManager.instance.GetRecommendPackage();

        // widgetsAreStatic is turned off while widgets are added and restored at the end, so the
        // panel picks up the new children.
        bool state = panel.widgetsAreStatic;
        panel.widgetsAreStatic = false;

        List<ShopItem> itemList = new List<ShopItem>();
        UIGrid multiGrid = null;
        if (type == ItemType.Package)
        {
            multiGrid = packageGrid;
        }
        else
        {
            multiGrid = itemGrid;
        }
        multiGrid.gameObject.SetActive(true);
        if (type == ItemType.Coin)
        {
            // The free chest view comes first and is tied to slot "Slot000". The as-cast leaves
            // freeChestItem null if the prefab's component is not a UIFreeChestItem.
            var chestSlot = ItemManager.instance.GetChestSlot("Slot000");
            var freeChest = NGUITools.AddChild(multiGrid.gameObject, prefFreeChest).GetComponent<UIChestItem>();
            freeChest.isLocked = false;
            freeChest.slotInfo = chestSlot;
            freeChestItem = freeChest as UIFreeChestItem;

            itemList.AddRange(ItemManager.instance.GetShopItemList(ItemType.Chest));
            itemList.AddRange(ItemManager.instance.GetShopItemList(ItemType.SoulStone));
        }
        // Items of the tab's own type come after any chest and soul stone entries.
        itemList.AddRange(ItemManager.instance.GetShopItemList(type));

        for (int i = 0; i < itemList.Count; i++)
        {
            if (type != ItemType.Package)
            {
                var itemView = NGUITools.AddChild(multiGrid.gameObject, prefShopItem).GetComponent<UIShopItem>();
                itemView.item = itemList[i];

                // A pending selection from GoPackage opens on the matching entry and is then
                // cleared, so it is used only once.
                if (selectItem != null && selectItem.itemNo == itemList[i].itemNo)
                {
                    itemView.Select();
                    selectItem = null;
                }
            }
            else
            {
                var packItem = NGUITools.AddChild(multiGrid.gameObject, prefShopPackage).GetComponent<UIShopPackage>();
                packItem.item = itemList[i];

                if (selectItem != null && selectItem.itemNo == itemList[i].itemNo)
                {
                    packItem.Select();
                    selectItem = null;
                }
            }
        }

        multiGrid.Reposition();
        scrollView.enabled = true;
        // Scrolling is turned off when everything fits: fewer than 3 packages, fewer than 6
        // Coin-tab items, or fewer than 7 items elsewhere. The Coin count does not include the
        // free chest view.
        scrollView.ResetPosition();
        if (type == ItemType.Package)
        {
            if (itemList.Count < 3)
            {
                scrollView.enabled = false;
            }
            else
            {
                scrollView.enabled = true;
            }
        }
        else if (type == ItemType.Coin)
        {
            if (itemList.Count < 6)
            {
                scrollView.enabled = false;
            }
            else
            {
                scrollView.enabled = true;
            }
        }
        else
        {
            if (itemList.Count < 7)
            {
                scrollView.enabled = false;
            }
            else
            {
                scrollView.enabled = true;
            }
        }

        panel.widgetsAreStatic = state;
    }

    /// <summary>
    /// Destroyed objects remain until the end of the frame. Detaching the children as well leaves
    /// the grids empty for the next Reposition. Both grids are hidden until LoadItemList shows one.
    /// </summary>
    public void ClearGridItems()
    {
        NGUITools.DestroyChildren(itemGrid.transform);
        itemGrid.transform.DetachChildren();

        NGUITools.DestroyChildren(packageGrid.transform);
        packageGrid.transform.DetachChildren();

        itemGrid.gameObject.SetActive(false);
        packageGrid.gameObject.SetActive(false);
    }
    /// <summary>
    /// Finds the toggle's index. If the shop is open, popups above its level close and the grid is
    /// rebuilt; otherwise the main menu opens the shop tab. A toggle not in the list does nothing.
    /// </summary>
    public void SelectTab(UIToggle toggle)
    {
        for (int i = 0; i < shopTabs.Length; i++)
        {
            if (shopTabs[i] == toggle)
            {
                tabIndex = i;

                if(isOpened)
                {
                    UIManager.instance.CloseByLevel(uiLevel + 1);
                    InitShop();
                }
                else
                {
                    MainUIManager.realInstance.ShowMainMenu(MainMenu.Shop);
                }

                shopTabs[i].value = true;
                return;
            }
        }
    }
    /// <summary>
    /// Tab 2 is the package tab; the stored item is selected when that grid is built.
    /// </summary>
    public void GoPackage(ShopItem package)
    {
        selectItem = package;
        SelectTab(shopTabs[2]);
    }
    /// <summary>
    /// Packages with more than one item use the package popup. Everything else, single-item
    /// packages included, uses the item popup.
    /// </summary>
    public void OpenDescription(UIShopItem itemUI)
    {
        var item = itemUI.item.shopItem;
        if (item.itemType == ItemType.Package
			&& (item as ItemPack).itemList.Count > 1)
        {
            packDesc.itemView = itemUI;
            packDesc.Open();
        }
        else
        {
            itemDesc.itemView = itemUI;
            itemDesc.Open();
        }
    }

    public void OpenPurchaseResult(UIShopItem itemUI)
    {
        // The popup opens before the item is assigned, so its content is built after it opens.
        resultDesc.Open();
        resultDesc.item = itemUI;
    }
    public void OpenRullet()
    {
        rulletPanel.Open();
    }
    /// <summary>
    /// Set only when a Coin tab is built, and null before that.
    /// </summary>
    public UIFreeChestItem GetFreeChest()
    {
        return freeChestItem;
    }
}
