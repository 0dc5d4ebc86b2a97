/*
 * Builds the scrollable list of owned units and keeps one item selected, feeding its unit to the
 * detail view and the coin view. InitGridList clears the grid, then GetUnitItemList spawns one
 * item per listed unit from the prefab for its rank. It also picks an initial selection, lays the
 * grid out and scrolls to that item. Select marks the chosen item and assigns selectedItem, whose
 * setter pushes the unit to unitView and coinView and clears the unit's new flag. After each
 * scroll stops, the view is re-clamped a moment later. The refresh methods update existing items
 * in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIUnitGridView : MonoBehaviour {
    /// <summary>
    /// Resolves to MainUIManager.realInstance.unitList each time, or null when no MainUIManager
    /// exists.
    /// </summary>
    static public UIUnitGridView instance {
        get {
            if(MainUIManager.realInstance != null)
                return MainUIManager.realInstance.unitList;
            return null;
        }
    }

    UIGrid grid;

    UIPanel panel;

    UIScrollView scrollView;

    /*
	 * @brief 유닛 상세 보기 영역
	 * @details 유닛 리스트에서 선택된 버튼에 따라, 유닛이 표시된다.
	 */
    public UIUnitView unitView;

    public UICoinGridView coinView;

    /*
	 * @brief 유닛 아이템 프리팹
	 * @details 유닛 아이템은 각 등급에 해당하는 프리팹을 갖는다.
	 */
    public GameObject[] prefItems;

    /*
	 * @brief 유닛 아이템 계층
	 * @details 동적으로 유닛 아이템을 추가 및 삭제하여, 유닛 리스트를 표시한다.
	 */
    public List<UIUnitGridItem> gridItems = new List<UIUnitGridItem>();

    UIUnitGridItem _selectedItem;

    public UIUnitGridItem selectedItem {
        get { return _selectedItem; }
        set {
            _selectedItem = value;
            if (_selectedItem != null) {
                // The unit is fetched from DataManager only when the shown unit differs;
                // reassigning the same unit still runs unitView's setter, so the detail view is
                // rebuilt either way.
                if (unitView.unit == null || unitView.unit.no != _selectedItem.unitNo) {
                    unitView.unit = DataManager.instance.GetUnit(_selectedItem.unitNo);
                }
                else {
                    unitView.unit = unitView.unit;
                }
                coinView.unit = _selectedItem.unit;
                // NOTE : 선택된 객체에 한해서만 new를 여기서 끈다.
                if (DataManager.instance.IsNew(_selectedItem.unitNo)) {
                    DataManager.instance.SetNew(_selectedItem.unitNo, false);
                    MainUIManager.realInstance.InitMainView();
                    _selectedItem.SetNew(false);
                }
            }
            else {
                unitView.unit = null;
            }
        }
    }

    void Awake() {
        grid = gameObject.GetComponent<UIGrid>();
        panel = NGUITools.FindInParents<UIPanel>(gameObject);
        scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

        // Each time scrolling stops, RestrictPosition runs after a short delay.
        scrollView.onStoppedMoving = UpdatePosition;
    }

    /*
	 * @brief 유닛 리스트 초기화
	 */
    public void InitGridList() {
        // Clearing first keeps gridItems and the grid's children from holding the previous build's
        // items.
        ClearGridItems();
        GetUnitItemList();
    }

    /*
	 * @brief 유닛 아이템 추가
	 * @note 보유한 유닛 리스트를 이용하여, 동적으로 잡을 추가한다.
	 * @return 추가된 유닛 잡 수
	 */
    public int GetUnitItemList() {
        // Static widgets are turned off while items are added and laid out so the panel tracks
        // them; the saved value is put back afterwards.
        bool defwap = panel.widgetsAreStatic;
        panel.widgetsAreStatic = false;

        UIUnitGridItem item = null;
        List<Unit> units = DataManager.instance.GetUnitAll(true);
        for (int i = 0; i < units.Count; ++i) {
            if (units[i].kind == CoinKind.Unit) {
                // The unit number is parsed from the fifth character onward, e.g. "Unit150" gives
                // 150 and is listed, while "Unit000" (0) and "Unit250" (200 to 999) are skipped; a
                // non-numeric suffix makes int.Parse throw.
                int unitIndex = int.Parse(units[i].no.Substring(4));
                if ((unitIndex >= 200 && unitIndex < 1000) || unitIndex == 0)
                    continue;
                if (string.IsNullOrEmpty(units[i].faceObjectId))
                    continue;
                UIUnitGridItem itemObj = null;
                // The rank picks the prefab: Bronze 0, Silver 1, Gold 2, Legend 3.
                switch (units[i].rank) {
                    case CoinRank.Bronze:
                        itemObj = NGUITools.AddChild(gameObject, prefItems[0]).GetComponent<UIUnitGridItem>();
                        break;
                    case CoinRank.Silver:
                        itemObj = NGUITools.AddChild(gameObject, prefItems[1]).GetComponent<UIUnitGridItem>();
                        break;
                    case CoinRank.Gold:
                        itemObj = NGUITools.AddChild(gameObject, prefItems[2]).GetComponent<UIUnitGridItem>();
                        break;
                    case CoinRank.Legend:
                        itemObj = NGUITools.AddChild(gameObject, prefItems[3]).GetComponent<UIUnitGridItem>();
                        break;
                }
                itemObj.unit = units[i];

                // A match with MainUIManager's selectedUnit always wins, even over an earlier
                // candidate. Otherwise, in Replace mode with a slot chosen, the first fitting unit
                // is taken: a slot below maxUnitCoinCount takes the first non-Legend unit, and a
                // slot below maxTotalUnitCoinCount takes the first Legend. A higher slot selects
                // nothing.
                if (MainUIManager.realInstance.selectedUnit != null && MainUIManager.realInstance.selectedUnit.no == units[i].no) {
                    item = itemObj;
                }
                else if (MainUIManager.realInstance.uiMode == MainUIMode.Replace && MainUIManager.realInstance.selectedSlotIndex >= 0) {
                    if (item == null) {
                        if (MainUIManager.realInstance.selectedSlotIndex < Board.maxUnitCoinCount) {
                            if (units[i].rank != CoinRank.Legend) {
                                item = itemObj;
                            }
                        }
                        else if (MainUIManager.realInstance.selectedSlotIndex < Board.maxTotalUnitCoinCount) {
                            if (units[i].rank == CoinRank.Legend) {
                                item = itemObj;
                            }
                        }
                    }
                }

                gridItems.Add(itemObj);
            }
        }
        // The grid is laid out and the scroll reset before scrolling so the focus item's position
        // is final.
        grid.Reposition();
        scrollView.ResetPosition();

        panel.widgetsAreStatic = defwap;

        // With no candidate, RepositionInBlock does nothing and Select clears every item's
        // selection.
        RepositionInBlock(item, true);
        Select(item);

        // This is the size of gridItems, so it equals the number just added only when the list was
        // cleared first.
        return gridItems.Count;
    }

    public void ClearGridItems() {
        // Assigning null also clears unitView.
        selectedItem = null;
        gridItems.Clear();
        // This covers a call made before Awake has cached the components.
        if (grid == null) {
            grid = gameObject.GetComponent<UIGrid>();
            panel = NGUITools.FindInParents<UIPanel>(gameObject);
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        NGUITools.DestroyChildren(grid.transform);
        // Destroyed children stay in the hierarchy until the frame ends; detaching them now keeps
        // a rebuild in the same frame from laying them out.
        grid.transform.DetachChildren();
    }

    /*
	 * @brief 유닛 아이템 선택 토글
	 */
    public void Select(UIUnitGridItem item) {
        // Only the item equal to the argument is marked selected; all others are unmarked.
        int index = 0;
        for (int i = 0; i < gridItems.Count; ++i) {
            if (item == gridItems[i]) {
                index = i;
                gridItems[i].SetSelection(true);
            }
            else {
                gridItems[i].SetSelection(false);
            }
        }

        // While the detail view is open, scrolling is skipped if the item is already in the
        // visible band. For example, a 500-high clip and 120-high cells give ceil(4.17) = 5 rows.
        // With a 100-high image, the band runs from -600 + 200 = -400 up to 0.
        bool position = true;
        if (unitView.isOpened) {
            int panelGridCount = Mathf.CeilToInt(panel.finalClipRegion.w / grid.cellHeight);
            float unitGridY = scrollView.transform.localPosition.y + item.transform.localPosition.y;
            if (unitGridY < 0 && unitGridY > -grid.cellHeight * panelGridCount + item.unitImage.height * 2) {
                position = false;
            }
        }

        // The selection is applied before scrolling so the detail view updates even when no scroll
        // happens.
        selectedItem = item;

        if (position) {
            RepositionInBlock(item);
        }
    }

    public void RepositionInBlock(UIUnitGridItem focusItem, bool onInit = false) {
        if (gridItems.Count == 0)
            return;

        // The panel springs so the item sits near the top. An item at y -360 gives posY.y -350,
        // which is negated to a target y of 350. The spring strength is 12.
        if (focusItem != null) {
            Vector3 posY = scrollView.transform.localPosition;
            posY.y = focusItem.transform.localPosition.y + 10f;
            SpringPanel.Begin(panel.gameObject, -posY, 12f);
        }
    }

    /// <summary>
    /// Hooked to onStoppedMoving in Awake; the 0.1 second wait comes first, then the view is
    /// restricted within bounds.
    /// </summary>
    public void UpdatePosition() {
        StartCoroutine(RestrictPosition());
    }

    IEnumerator RestrictPosition() {
        yield return new WaitForSeconds(0.1f);
        scrollView.RestrictWithinBounds(false);
    }

    /// <summary>
    /// Nothing happens when no extra coins are extracted. Otherwise the popup is opened, each item
    /// is applied, and the unit menu's new icon is updated.
    /// </summary>
    public void ExtractExtras() {
        List<Item> eitem = CoinManager.instance.ExtractExtraCoins(false);
        if (eitem.Count > 0) {
            MainUIManager.realInstance.OpenExtractPopup(eitem);
            for (int i = 0; i < eitem.Count; ++i) {
                eitem[i].ApplyItem();
            }
            
            // NOTE : 신규 아이콘 갱신
            UIMainMenu.instance.UpdateNewIcon(MainMenu.Unit);
        }
    }

    public void RefreshAllUnits() {
        // This walks the live child components rather than gridItems, and only items that hold a
        // unit are refreshed.
        UIUnitGridItem[] itemAll = GetComponentsInChildren<UIUnitGridItem>();
        for(int i=0;i<itemAll.Length;i++) {
            if(itemAll[i].unit!=null) {
                itemAll[i].RefreshUnit();
            }
        }        
    }

    /// <summary>
    /// The item whose unit number matches takes the passed unit object and redraws; only the first
    /// match changes, and a null unit is ignored.
    /// </summary>
    public void RefreshUnit(Unit unit) {
        if(unit!=null) {
            UIUnitGridItem[] itemAll = GetComponentsInChildren<UIUnitGridItem>();
            for(int i=0;i<itemAll.Length;i++) {
                if(itemAll[i].unit!=null && itemAll[i].unit.no==unit.no) {
                    itemAll[i].unit = unit;
                    itemAll[i].RefreshUnit();
                    break;
                }
            }
        }
    }
}
