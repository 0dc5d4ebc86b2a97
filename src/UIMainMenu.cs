/*
 * Runs the main menu's tab bar: it tracks the selected tab, switches the matching tab views, and
 * toggles the blocker layers that stop clicks on the main view. It also refreshes the "new" badges
 * on the tabs and on the quest, mail and item bag panels by asking the coin, unit, item, quest and
 * shop managers. OnOpen initialises the main view through MainUIManager and starts the tab input
 * listener. SelectTab depends on the MainMenu enum order matching the order of tabButtons and
 * MainUIManager's tabViews.
 */
using UnityEngine;

public class UIMainMenu : UIBase
{
    public UIMenuTab[] tabButtons;
    public GameObject[] menuBlocker;			// MainView에서 남은 클릭을 막기 위한 레이어들

    public MainMenu selectedMenu = MainMenu.Default;
	bool isStart = true;						// 시작하면서 UIMainMenu가 오픈되는 건지 체크

    /// <summary>
    /// Resolves to the mainUI held by MainUIManager.realInstance, so it is null whenever that
    /// manager does not exist.
    /// </summary>
    public static UIMainMenu instance
    {
        get
        {
            if (MainUIManager.realInstance != null)
                return MainUIManager.realInstance.mainUI;
            else
                return null;
        }
    }

    /// <summary>
    /// Each blocker is shown when active is false and hidden when it is true, so
    /// SetActiveMenu(false) blocks clicks on the menu and SetActiveMenu(true) allows them.
    /// </summary>
    public void SetActiveMenu(bool active = true)
    {
        for (int i = 0; i < menuBlocker.Length; i++)
            menuBlocker[i].SetActive(!active);
    }

    protected override void OnOpen()
    {
        base.OnOpen();

		MainUIManager.realInstance.InitMainView(isStart);	// MainView를 초기화
        SetActiveMenu(true);

		// Cleared after the first InitMainView call, so only the first opening passes true and
		// every later reopening passes false.
		isStart = false;
        InputEventHandler.instance.StartTabListener();
    }

    /// <summary>
    /// Default refreshes every badge; any other MainMenu value refreshes only the block for that
    /// tab. The fixed tabButtons indices (0 unit, 1 board, 2 notice, 4 inventory, 5 shop) must
    /// match the order of the tab bar.
    /// </summary>
    public void UpdateNewIcon(MainMenu menu = MainMenu.Default)
    {
        if (menu == MainMenu.Default || menu == MainMenu.Unit)
        {
            // Reset first so the flag ends up true only when the extra-coins check below succeeds.
            // A new unit or an upgradable unit lights the same badge but leaves the flag false.
            MainUIManager.realInstance.existExtraCoins = false;

            if (CoinManager.instance.HasExtraCoins())
            {
                tabButtons[0].SetNew(true);
                MainUIManager.realInstance.existExtraCoins = true;
            }
            else if (UnitManager.instance.GetNewUnitCount() > 0)
                tabButtons[0].SetNew(true);
            else if (UnitManager.instance.HasUpgradableUnit())
                tabButtons[0].SetNew(true);
            else
                tabButtons[0].SetNew(false);
        }

        if (menu == MainMenu.Default || menu == MainMenu.Board)
        {
            if (ItemManager.instance.GetNewBoardParts())
                tabButtons[1].SetNew(true);
            else
                tabButtons[1].SetNew(false);
        }

        if (menu == MainMenu.Default || menu == MainMenu.Inven)
        {
            if (ItemManager.instance.GetOpenableChestCount(true) > 0)
                tabButtons[4].SetNew(true);
            else
                tabButtons[4].SetNew(false);
        }

        // This block only runs on a Default refresh. The notice tab is lit if any of the quest,
        // mail or bag panels shows its own badge.
        if (menu == MainMenu.Default || menu == MainMenu.Default)
        {
            bool setNotice = false;
            if (QuestManager.instance.GetCompletableQuestCount() > 0)
            {
                MainUIManager.realInstance.questPanel.SetNew(true);
                setNotice = true;
            }
            else
                MainUIManager.realInstance.questPanel.SetNew(false);

            if (ItemManager.instance.hasMails)
            {
                MainUIManager.realInstance.mailBoxPanel.SetNew(true);
                setNotice = true;
            }
            else
                MainUIManager.realInstance.mailBoxPanel.SetNew(false);

            if (ItemManager.instance.HasNewBagItems())
            {
                MainUIManager.realInstance.itemBagPanel.SetNew(true);
                setNotice = true;
            }
            else
                MainUIManager.realInstance.itemBagPanel.SetNew(false);

            if (setNotice)
                tabButtons[2].SetNew(true);
            else
                tabButtons[2].SetNew(false);
        }

        // A usable roulette lights both the shop tab and the roulette icon inside the shop. An
        // openable free chest lights only the shop tab.
        if (menu == MainMenu.Default || menu == MainMenu.Shop)
        {
            if (ItemManager.instance.rullet.isUsable)
            {
                tabButtons[5].SetNew(true);
                UIShop.instance.rulletNewIcon.SetActive(true);
            }
            else if (ItemManager.instance.FreeChestIsOpenable())
            {
                tabButtons[5].SetNew(true);
                UIShop.instance.rulletNewIcon.SetActive(false);
            }
            else
            {
                tabButtons[5].SetNew(false);
                UIShop.instance.rulletNewIcon.SetActive(false);
            }
        }
    }

    public void SelectTab(MainMenu menu)
    {
        selectedMenu = menu;

        // The enum value is used directly as the array index. For example, a menu whose value is 2
        // selects tabButtons[2] and opens tabViews[2], and every other view is closed. tabViews
        // needs at least as many entries as tabButtons.
        int menuIdx = (int)menu;
        for (int i = 0; i < tabButtons.Length; i++)
        {
            if (i == menuIdx)
            {
                // Passing true disables the selected tab's button, so it cannot be clicked again
                // while it is active.
                tabButtons[i].SetSelection(true);
                MainUIManager.realInstance.tabViews[i].Open();
            }
            else
            {
                tabButtons[i].SetSelection(false);
                MainUIManager.realInstance.tabViews[i].Close();
            }
        }
    }
}
