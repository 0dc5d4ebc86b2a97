/*
 * Manages the player's chest slots and their open timers, stored items, shop items, mail, the
 * Rullet, daily event items and payment records. Most lists load lazily from DataManager on first
 * read and are cached in fields. They are then changed in place and written back through
 * DataManager calls. Chest changes start TimeManager countdowns whose callback, UpdateChestState,
 * refreshes the inventory new-icon. "New" badges are kept as PlayerPrefs flags. Payments are saved
 * locally, sent through NetworkManager, and removed locally on its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemManager : MonoBehaviour
{

	/// <summary>
	/// Null until the first read of chestInventory, which fills it from DataManager.
	/// </summary>
	private List<ChestSlot> _chestInventory;
    /// <summary>
    /// Holds explicitly set state text; while it is empty, currItemState builds a value from the
    /// current screen instead.
    /// </summary>
    private string _currItemState = string.Empty;
    private List<ShopItem> shopItems;
    private Rullet _rullet;
    /// <summary>
    /// Non-null while RulletRefresher runs; this keeps it from being started twice.
    /// </summary>
    private IEnumerator rulletRefresher;
    /// <summary>
    /// Server mails live only in this list; local mails are also saved through DataManager.
    /// </summary>
    private List<Mail> serverMailList = new List<Mail>();
    private List<Mail> localMailList = new List<Mail>();
    /// <summary>
    /// Set once GetMailList has loaded local mails from DataManager; later calls reuse
    /// localMailList.
    /// </summary>
    private bool mailIsLoaded;
    public bool mailIsAdded;
    public bool chestGoToMail;
    public static int soulQueueMaxCount = 5;
    public Queue<SoulStone> soulStoneQueue = new Queue<SoulStone>();

    public List<EventItem> dailyEventItemList = new List<EventItem>();

    /// <summary>
    /// Returns null when GAMEManager.instance is null, so callers must allow for null.
    /// </summary>
    public static ItemManager instance
    {
        get
        {
            if (GAMEManager.instance != null)
            {
                return GAMEManager.instance.itemMgr;
            }
            return null;
        }
    }

    public List<ChestSlot> chestInventory
    {
        get {
            if (_chestInventory == null)
            {
                _chestInventory = DataManager.instance.GetChestInventoryAll();
            }
            return _chestInventory;
        }
        set
        {
            _chestInventory = value;
        }
    }
    /// <summary>
    /// The built value is checked in a fixed order: the stage name first, then the chest, mail box,
    /// Rullet, quest and unit view panels, and last the selected main menu. For example, a stage
    /// named X yields "InX". Empty text comes back when there is neither a stage nor a main UI.
    /// </summary>
    public string currItemState
    {
        get
        {
            if (!string.IsNullOrEmpty(_currItemState))
            {
                return _currItemState;
            }
            if (StageManager.instance != null)
            {
                return "In" + StageManager.instance.currStageName;
            }
            if (MainUIManager.realInstance != null)
            {
                if (MainUIManager.realInstance.chestOpenPanel.isOpened)
                {
                    return "InChest";
                }
                else if (MainUIManager.realInstance.mailBoxPanel.isOpened)
                {
                    return "InMailBox";
                }
                else if (UIShop.instance.rulletPanel.isOpened)
                {
                    return "InRullet";
                }
                else if (MainUIManager.realInstance.questPanel.isOpened)
                {
                    return "InQuest";
                }
                else if (UIUnitView.instance.isOpened)
                {
                    return "InUnitView";
                }
                return "In" + UIMainMenu.instance.selectedMenu.ToString();
            }
            return string.Empty;
        }
        set
        {
            _currItemState = value;
            // Keeps at most 199 characters, so a 250-character value and a 200-character value
            // both become 199. Setting empty text switches back to the built value.
            if (_currItemState.Length >= 200)
            {
                _currItemState = _currItemState.Substring(0, 199);
            }
        }
    }

    public Rullet rullet
    {
        get
        {
            if (_rullet == null)
            {
                // Loaded for the current user id on first read and cached afterwards.
                _rullet = DataManager.instance.GetRullet(User.instance.userId);
            }
            return _rullet;
        }
    }

    public bool hasMails
    {
        get
        {
            if (serverMailList.Count > 0 || localMailList.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
    public void InitMails()
    {
        if (MainUIManager.realInstance != null)
        {
            // Passes InitMainView as the completion callback; nothing is requested when the main
            // UI does not exist.
            NetworkManager.instance.ReceiveMails(MainUIManager.realInstance.InitMainView);
        }
    }

    public void AddMail(Mail mail)
    {
        // The flag is set even for server mails, which this method does not store; only local
        // mails join localMailList and are saved.
        mailIsAdded = true;
        if (mail.isLocal)
        {
            localMailList.Add(mail);
            DataManager.instance.AddMail(mail);
        }
    }

    public void RemoveMail(Mail mail)
    {
        if (mail.isLocal)
        {
            localMailList.Remove(mail);
            DataManager.instance.RemoveMail(mail);
        }
        else
        {
            serverMailList.Remove(mail);
        }
    }

    /// <summary>
    /// Only server lists are accepted, so a call with isLocal true changes nothing. The passed list
    /// is kept by reference.
    /// </summary>
    public void SetMailList(List<Mail> mails, bool isLocal = false)
    {
        if (!isLocal)
        {
            serverMailList = mails;
        }
    }

    public List<Mail> GetMailList()
    {
        if (!mailIsLoaded)
        {
            localMailList = DataManager.instance.GetMailListAll();
            mailIsLoaded = true;
        }
        // Builds a new list with local mails first and server mails after; the Mail objects
        // themselves are shared between lists.
        List<Mail> mails = new List<Mail>();
        mails.AddRange(localMailList);
        mails.AddRange(serverMailList);
        return mails;
    }

    public void UpdateChestTimerAll()
    {
        // Only slots that hold a chest get a timer update, and the new-icon refresh runs once
        // after the loop.
        for (int i = 0; i < chestInventory.Count; i++)
        {
            if (!chestInventory[i].isEmpty)
            {
                UpdateChestTimer(chestInventory[i]);
            }
        }
        MainUIManager.realInstance.mainUI.UpdateNewIcon(MainMenu.Inven);
    }

    public void UpdateChestTimer(ChestSlot slot)
    {
        // UpdateTimer reports whether the slot's timer was already running. If it was not, the
        // timer is created from the chest's openTime and started; a running timer is only updated
        // here.
        bool isRunning = TimeManager.instance.UpdateTimer(slot.GetChestTimerId(), TimerType.RealTimeDecrease, slot.chest.openTime, new EventDelegate(UpdateChestState));
        if (!isRunning)
        {
            TimeManager.instance.InitTimer(slot.GetChestTimerId(), TimerType.RealTimeDecrease, slot.chest.openTime, new EventDelegate(UpdateChestState));

            TimeManager.instance.StartTimer(slot.GetChestTimerId());
        }
    }

    /// <summary>
    /// Unlike UpdateChestTimer, this always creates the timer anew and starts it; AddChest calls it
    /// right after placing a chest.
    /// </summary>
    public void InitChestTimer(ChestSlot slot)
    {
        TimeManager.instance.InitTimer(slot.GetChestTimerId(), TimerType.RealTimeDecrease, slot.chest.openTime, new EventDelegate(UpdateChestState));

        TimeManager.instance.StartTimer(slot.GetChestTimerId());
    }

    public ChestSlot GetChestSlot(string slotNo)
    {
        for (int i = 0; i < chestInventory.Count; i++)
        {
            if (chestInventory[i].slotNo == slotNo)
            {
                return chestInventory[i];
            }
        }
        return null;
    }

    /// <summary>
    /// With no slot given, it unlocks the first locked slot other than Slot000. It returns false
    /// only when no slot was given and every other slot is already usable.
    /// </summary>
    public bool OpenChestSlot(ChestSlot slot = null)
    {
        if (slot == null)
        {
            List<ChestSlot> slotList = GetInventory();
            for (int i = 0; i < slotList.Count; i++)
            {
                if (!slotList[i].isUsable)
                {
                    slot = slotList[i];
                    break;
                }
            }
        }
        if (slot != null)
        {
            slot.SetUsable(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With exceptFreeChest false, the cached list itself is returned, so changes to it change
    /// chestInventory; otherwise a new list without Slot000 is built.
    /// </summary>
    public List<ChestSlot> GetInventory(bool exceptFreeChest = true)
    {
        if (!exceptFreeChest)
        {
            return chestInventory;
        }

        List<ChestSlot> slotList = new List<ChestSlot>();
        for (int i = 0; i < chestInventory.Count; i++)
        {
            if (chestInventory[i].slotNo != "Slot000")
            {
                slotList.Add(chestInventory[i]);
            }
        }
        return slotList;
    }

    /// <summary>
    /// Slot000 is skipped only when exceptFreeChest is true; empty slots add nothing.
    /// </summary>
    public List<Chest> GetOwnedChests(bool exceptFreeChest = true)
    {
        List<Chest> chests = new List<Chest>();

        for (int i = 0; i < chestInventory.Count; i++)
        {
            if (chestInventory[i].slotNo == "Slot000" && exceptFreeChest)
            {
                continue;
            }
            if (!chestInventory[i].isEmpty)
            {
                chests.Add(chestInventory[i].chest);
            }
        }
        return chests;
    }

    /// <summary>
    /// A given slot must be empty or the method returns false; without one, the first usable empty
    /// slot other than Slot000 is filled. On success the chest is stamped with the current time and
    /// saved, its timer starts, the GetChest quest advances by one, and a notice is added.
    /// </summary>
    public bool AddChest(Chest newChest, ChestSlot slot = null)
    {
        if (slot != null)
        {
            if (!slot.isEmpty)
                return false;
            newChest.getTime = System.DateTime.Now;
            slot.AddItem(newChest);
            DataManager.instance.UpdateChestSlot(slot);
            InitChestTimer(slot);
            QuestManager.instance.AchieveQuest(QuestType.GetChest, newChest.itemNo, 1, true);
            NoticeManager.instance.AddChestNotice(newChest);
            return true;
        }

        ChestSlot emptySlot = GetEmptyChestSlot();
        if (emptySlot != null)
        {
            newChest.getTime = System.DateTime.Now;
            emptySlot.AddItem(newChest);
            DataManager.instance.UpdateChestSlot(emptySlot);
            InitChestTimer(emptySlot);
            QuestManager.instance.AchieveQuest(QuestType.GetChest, newChest.itemNo, 1, true);
            NoticeManager.instance.AddChestNotice(newChest);
            return true;
        }
        return false;
    }

    public void RemoveChest(ChestSlot slot)
    {
        for (int i = 0; i < chestInventory.Count; i++)
        {
            // Matches by slotNo, so a ChestSlot object other than the cached one still clears the
            // cached entry.
            if (chestInventory[i].slotNo == slot.slotNo)
            {
                chestInventory[i].chest = null;
            }
        }
        DataManager.instance.RemoveChest(slot);
        UpdateChestState();
    }

    public void UpdateChestState()
    {
        if (MainUIManager.realInstance != null)
        {
            MainUIManager.realInstance.mainUI.UpdateNewIcon(MainMenu.Inven);
        }
    }

    /// <summary>
    /// Counts slots that hold a chest whose isOpenable is true; by default Slot000 is left out.
    /// </summary>
    public int GetOpenableChestCount(bool exceptFreeChest = true)
    {
        int count = 0;
        List<ChestSlot> slotList = GetInventory(exceptFreeChest);
        for (int i = 0; i < slotList.Count; i++)
        {
            if (!slotList[i].isEmpty && slotList[i].isOpenable)
            {
                count++;
            }
        }
        return count;
    }

    public bool FreeChestIsOpenable()
    {
        ChestSlot slot = GetChestSlot("Slot000");
        return slot.isOpenable;
    }

    public ChestSlot GetEmptyChestSlot()
    {
        // Slot000 is never returned, because GetInventory leaves it out.
        List<ChestSlot> slotList = GetInventory();
        for (int i = 0; i < slotList.Count; i++)
        {
            if (slotList[i].isUsable && slotList[i].isEmpty)
            {
                return slotList[i];
            }
        }

        return null;
    }

    public bool AddItem(Item item)
    {
        // The stored record for this item number takes the count. If Add refuses it, nothing is
        // marked new or saved, and false is returned.
        Item storedItem = DataManager.instance.GetItem(item.itemNo);
        if (storedItem.Add(item.currCount))
        {
            SetNewItem(item);
            DataManager.instance.UpdateItem(storedItem);
            return true;
        }
        return false;
    }

    public Item GetItem(ItemType type, string typeKey)
    {
        // Gems are not stored items; each call builds a new Item from the current Money value for
        // typeKey.
        if (type == ItemType.Gem)
        {
            return Item.Create(typeKey, (int)Money.Get(typeKey).value);
        }
        List<Item> itemList = DataManager.instance.GetItemsByType(type);
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].typeKey == typeKey)
            {
                return itemList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// First sorts in place by itemNo with an insertion step: each item moves before the first
    /// earlier item that compares greater, so equal numbers keep their order. Then stacks with the
    /// same itemNo are merged up to maxCount. The passed list is changed and returned.
    /// </summary>
    public List<Item> SimplifyItems(List<Item> items, bool sort = true)
    {
        if (sort)
        {
            //정렬
            for (int i = 1; i < items.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    if (string.Compare(items[j].itemNo, items[i].itemNo) > 0)
                    {
                        Item item = items[i];
                        items.RemoveAt(i);
                        items.Insert(j, item);
                        break;
                    }
                }
            }
        }

        // Example with maxCount 10 and stacks of 4, 3 and 5 of one item. 4+3 fits, giving 7 and
        // removing the second stack. 7+5 does not fit, so the first stack is topped up to 10, the
        // last keeps 2, and the scan moves on, leaving stacks of 10 and 2.
        for (int i = 0; i < items.Count - 1; i++)
        {
            for (int j = i + 1; j < items.Count; j++)
            {
                if (items[i].itemNo == items[j].itemNo)
                {
                    if (items[i].currCount + items[j].currCount <= items[i].maxCount)
                    {
                        items[i].Add(items[j].currCount);
                        items.RemoveAt(j);
                        // Steps back because RemoveAt shifted the next item into index j.
                        j--;
                    }
                    else
                    {
                        if (items[i].currCount < items[i].maxCount)
                        {
                            int usableCount = items[i].maxCount - items[i].currCount;
                            items[i].Add(usableCount);
                            items[j].Use(usableCount);
                        }
                        // Leaves this i once it is full; the leftover stack becomes a later i and
                        // can take further matches.
                        break;
                    }
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Works like SimplifyItems, except that coin items whose coin has an empty coinNo are never
    /// merged, either as the target or as the source.
    /// </summary>
    public List<Item> SoftSimplifyItems(List<Item> items, bool sort = true)
    {
        if (sort)
        {
            //정렬
            for (int i = 1; i < items.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    if (string.Compare(items[j].itemNo, items[i].itemNo) > 0)
                    {
                        Item item = items[i];
                        items.RemoveAt(i);
                        items.Insert(j, item);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < items.Count - 1; i++)
        {
            if (items[i].itemType == ItemType.Coin && string.IsNullOrEmpty((items[i] as CoinItem).coin.coinNo))
            {
                continue;
            }
            for (int j = i + 1; j < items.Count; j++)
            {
                if (items[i].itemNo == items[j].itemNo)
                {
                    if (items[j].itemType == ItemType.Coin && string.IsNullOrEmpty((items[j] as CoinItem).coin.coinNo))
                    {
                        continue;
                    }
                    if (items[i].currCount + items[j].currCount <= items[i].maxCount)
                    {
                        items[i].Add(items[j].currCount);
                        items.RemoveAt(j);
                        j--;
                    }
                    else
                    {
                        if (items[i].currCount < items[i].maxCount)
                        {
                            int usableCount = items[i].maxCount - items[i].currCount;
                            items[i].Add(usableCount);
                            items[j].Use(usableCount);
                        }
                        break;
                    }
                }
            }
        }
        return items;
    }

    /// <summary>
    /// Gems are spent through Money with currItemState as context, and that call's result is
    /// returned as an int. Other items return -1 when missing or short, with the count unchanged;
    /// otherwise they return the count left after saving. Example: with 5 held, using 3 returns 2
    /// and using 7 returns -1.
    /// </summary>
    public int UseItem(ItemType itemType, string typeKey, int count)
    {
        if (itemType == ItemType.Gem)
        {
            return (int)Money.Get(typeKey).Use(currItemState, count);
        }
        Item storedItem = GetItem(itemType, typeKey);
        if (storedItem != null)
        {
            if (storedItem.currCount >= count)
            {
                storedItem.Use(count);

                DataManager.instance.UpdateItem(storedItem);
            }
            else
            {
                return -1;
            }
        }
        return storedItem != null ? storedItem.currCount : -1;
    }

    public int GetMethodCount()
    {
        return DataManager.instance.GetMethodsAll().Count;
    }

    public List<Method> GetMethodsAll()
    {
        return DataManager.instance.GetMethodsAll();
    }

    /// <summary>
    /// An index past the end returns a new empty Method instead of null.
    /// </summary>
    public Method GetMethod(int idx)
    {
        List<Method> methods = DataManager.instance.GetMethodsAll();
        if (methods.Count > idx)
        {
            return methods[idx];
        }
        return new Method();
    }

    /// <summary>
    /// Shop items load once and are cached; GetShopItemList and UpdateShopItemsAll share this
    /// cache.
    /// </summary>
    public ShopItem GetShopItem(string shopNo)
    {
        if (shopItems == null)
        {
            shopItems = DataManager.instance.GetShopItems();
        }
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].itemNo == shopNo)
            {
                return shopItems[i];
            }
        }
        return null;
    }

    public List<ShopItem> GetShopItemList(ItemType type)
    {
        if (shopItems == null)
        {
            shopItems = DataManager.instance.GetShopItems();
        }

        // ItemType.Unknown selects all items and returns the cache itself rather than a copy.
        if (type == ItemType.Unknown)
        {
            return shopItems;
        }

        List<ShopItem> itemList = new List<ShopItem>();
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (shopItems[i].itemType == type)
            {
                itemList.Add(shopItems[i]);
            }
        }
        return itemList;
    }

    /// <summary>
    /// Only packages with maxCount 0 or currCount below maxCount are considered. Shop0019 is
    /// returned at once when UnitManager reports an evolvable unit. Shop0017 replaces any earlier
    /// pick, and any other package is kept only if nothing is picked yet. Example: with packages A,
    /// Shop0017 and B in that order and no evolvable unit, the result is Shop0017.
    /// </summary>
    public ShopItem GetRecommendPackage()
    {
        List<ShopItem> itemList = GetShopItemList(ItemType.Package);
        ShopItem selectedItem = null;

        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].maxCount == 0 || itemList[i].maxCount > itemList[i].currCount)
            {
                if (itemList[i].itemNo == "Shop0019")
                {
                    if (UnitManager.instance.HasEnableEvolutionUnit())
                    {//3성 진화 가능이면 바로 리턴
                        return itemList[i];
                    }
                }
                else if (itemList[i].itemNo == "Shop0017")
                {//일반 팩이면 일단 저장, 큰거 찾아야함
                    selectedItem = itemList[i];
                }
                else if (selectedItem == null)
                {//위의 둘이 아니면 일단 리턴할 거 추가
                    selectedItem = itemList[i];
                }
            }
        }
        return selectedItem;
    }

    /// <summary>
    /// Returns how many cached shop items were renewed.
    /// </summary>
    public int UpdateShopItemsAll()
    {
        if (shopItems == null)
        {
            shopItems = DataManager.instance.GetShopItems();
        }

        int updateCount = 0;
        for (int i = 0; i < shopItems.Count; i++)
        {
            if (UpdateShopItem(shopItems[i]))
            {
                updateCount++;
            }
        }
        return updateCount;
    }


    public bool UpdateShopItem(ShopItem item)
    {
        // Renews a usable, time-limited item once the next reset time after lastInitTime has
        // passed.
        if (item.isUsable && item.intervalTime != TimeInterval.Unlimited && System.DateTime.Now >= TimeManager.GetNextTime(item.lastInitTime, item.intervalTime))
        {
            item.Renewal();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Board parts use one flag keyed by what Commons.Parse returns for field 0 of typeKey split on
    /// ','; all other items use itemNo.
    /// </summary>
    public void SetNewItem(Item item, bool isNew = true)
    {
        switch (item.itemType)
        {
            case ItemType.BoardPart:
                string id = Commons.Parse(item.typeKey, 0,',');
                SetNew(id, isNew);
                break;
            default:
                SetNew(item.itemNo, isNew);
                break;
        }
    }

    public void SetNewItems(List<Item> items, bool isNew = true)
    {
        for (int i = 0; i < items.Count; i++)
        {
            SetNewItem(items[i], isNew);
        }
    }

    /// <summary>
    /// Flags are stored in PlayerPrefs under the id plus "_New"; clearing a flag deletes the key
    /// instead of writing 0.
    /// </summary>
    public void SetNew(string id, bool isNew = true)
    {
        if (isNew)
        {
            PlayerPrefs.SetInt(id + "_New", 1);
        }
        else
        {
            PlayerPrefs.DeleteKey(id + "_New");
        }
    }

    public bool IsNew(string id)
    {
        // A missing key reads as 0, so ids never flagged are not new.
        return PlayerPrefs.GetInt(id + "_New") == 1 ? true : false;
    }

    public bool IsNewItem(Item item)
    {
        switch (item.itemType)
        {
            case ItemType.BoardPart:
                string id = Commons.Parse(item.typeKey, 0, ',');
                return IsNew(id);
            default:
                return IsNew(item.itemNo);
        }
    }

    /// <summary>
    /// Board parts and empty stacks are left out of the bag list.
    /// </summary>
    public List<Item> GetBagItemList()
    {
        List<Item> itemList = new List<Item>();
        List<Item> items = DataManager.instance.GetStoredItemsAll();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].itemType == ItemType.BoardPart)
            {
                continue;
            }
            if (items[i].currCount == 0)
            {
                continue;
            }
            itemList.Add(items[i]);
        }
        return itemList;
    }

    public bool HasNewBagItems()
    {
        List<Item> items = GetBagItemList();
        for (int i = 0; i < items.Count; i++)
        {
            if (IsNewItem(items[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the same PlayerPrefs flags, keyed by board number.
    /// </summary>
    public bool GetNewBoardParts()
    {
        List<Board> boards = CoinManager.instance.GetBoardsAll();
        for (int i = 0; i < boards.Count; i++)
        {
            if (IsNew(boards[i].boardNo))
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateRulletState()
    {
        // Starts the poll only when none is already running.
        if (rulletRefresher == null)
        {
            rulletRefresher = RulletRefresher();
            StartCoroutine(rulletRefresher);
        }
    }

    IEnumerator RulletRefresher()
    {
        // Polls once a second until the Rullet is usable and the main UI exists. It then refreshes
        // the shop icon and clears the field so that a later call can start a new poll.
        while (!rullet.isUsable || MainUIManager.realInstance == null)
        {
            yield return new WaitForSeconds(1.0f);
        }
        UIMainMenu.instance.UpdateNewIcon(MainMenu.Shop);
        rulletRefresher = null;
    }

    /// <summary>
    /// Resends every locally saved payment with inUseTime false, so none is saved a second time.
    /// </summary>
    public void UpdatePayments()
    {
        List<MoneyHistory> histories = DataManager.instance.GetGemHistories();
        for (int i = 0; i < histories.Count; i++)
        {
            AddPayment(histories[i], false);
        }
    }

    public void AddPayment(MoneyHistory gemHistory, bool inUseTime = true)
    {
        // For a new payment, the local copy is saved first and its returned number replaces
        // historyNo, so that RemoveLocalPayment can delete it once NetworkManager calls back.
        if (inUseTime)
        {
            gemHistory.historyNo = DataManager.instance.AddGemHistory(gemHistory);
        }
        NetworkManager.instance.AddPayment(gemHistory, RemoveLocalPayment);
    }

    void RemoveLocalPayment()
    {
        // Deletes the record that NetworkManager holds as currHistory, not a number captured when
        // the payment was sent.
        DataManager.instance.RemoveGemHistory(NetworkManager.instance.currHistory.historyNo);
    }

    public List<EventItem> GetDailyEventItems()
    {
        // An empty cache triggers a reload from DataManager, so an empty result is fetched again
        // on every call.
        if (dailyEventItemList.Count == 0)
        {
            dailyEventItemList = DataManager.instance.GetDailyEventItems();
        }
        return dailyEventItemList;
    }

    public bool HasDailyEventItem()
    {
        if (dailyEventItemList.Count == 0)
        {
            dailyEventItemList = DataManager.instance.GetDailyEventItems();
        }
        // Returns false as soon as any item's clearDate exactly equals today's midnight value, and
        // true otherwise, including when there are no items.
        System.DateTime clearDate = System.DateTime.Today;
        for (int i = 0; i < dailyEventItemList.Count; i++)
        {
            if (dailyEventItemList[i].clearDate == clearDate)
            {
                return false;
            }
        }
        return true;
    }
}
