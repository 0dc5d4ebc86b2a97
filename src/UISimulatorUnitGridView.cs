/*
 * Rebuilds an NGUI grid of unit cells each time the object is enabled, filtered by unitTeam
 * through unit-number ranges. Each cell shows the unit's name and either its face sprite or a
 * scaled unit object. A multi-selection list tints selected cells gray, and cells toggle
 * themselves through Select. Rebuilding also clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISimulatorUnitGridView : MonoBehaviour
{
    public GameObject prefItem = null;

    /// <summary>
    /// 선택된 유닛들 저장용
    /// </summary>
    public List<UISimulatorUnitGridItem> selectedItems = new List<UISimulatorUnitGridItem>();

    /// <summary>
    /// Returns the most recently added selection, or null when nothing is selected. After a
    /// deselect it falls back to the latest remaining item.
    /// </summary>
    public UISimulatorUnitGridItem selectedItem
    {
        get {
            if (selectedItems.Count == 0)
                return null;
            else
                return selectedItems[selectedItems.Count-1];
        }
    }

    UIScrollView scrollView = null;
    UIGrid grid = null;
    UIPanel panel = null;
    public Team unitTeam = Team.Enemy;

    /// <summary>
    /// Orange button color, restored on deselect.
    /// </summary>
    Color defaultColor = new Color32(0xd9, 0x70, 0, 0xff);

    #region MonoBehaviour Callback

    void Awake()
    {
        grid = gameObject.GetComponent<UIGrid>();
        panel = NGUITools.FindInParents<UIPanel>(gameObject);
        scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    void OnEnable()
    {
        InitGridList();
    }

    #endregion

    public void InitGridList()
    {
        ClearGridItems();
        GetUnitItemList();
    }

    public int GetUnitItemList(bool isAlly = true)
    {
        bool lastWidgetsStatic = panel.widgetsAreStatic;
        panel.widgetsAreStatic = false;

        List<Unit> unitTables = DataManager.instance.GetUnitAll();
        for (int i = 0; i < unitTables.Count; i++)
        {
            if (unitTables[i].kind == CoinKind.Unit)
            {
                // Parses everything after the fourth character of the unit number as an int, so a
                // tail of "0250" gives 250.
                int no = int.Parse(unitTables[i].no.Substring(4));
                // Non-ally grids skip numbers below 200 and 500 to 699, so they show 200 to 499
                // and 700 upward.
                if ((no < 200 || ((no >= 500) && (no < 700))) && unitTeam != Team.Ally)
                    continue;
                // Ally grids skip 0, 200 to 499 and 700 upward, so they show 1 to 199 and 500 to
                // 699.
                if (((no >= 200) && (no < 500) || ((no >= 700) || (no == 0))) && unitTeam == Team.Ally)
                    continue;

                GameObject item = NGUITools.AddChild(gameObject, prefItem);
                item.GetComponentInChildren<UILabel>().text = unitTables[i].name;
                item.GetComponent<UISimulatorUnitGridItem>().unitNo = unitTables[i].no;

                if (!string.IsNullOrEmpty(unitTables[i].faceObjectId))
                {
                    item.GetComponent<UISprite>().spriteName = unitTables[i].faceObjectId;
                }
                else
                {
                    GameObject obj = ObjectManager.instance.CreateUnitObject(unitTables[i], item.transform);

                    if (obj != null)
                    {
                        UIUnit unitCoin = obj.GetComponent<UIUnit>();
                        unitCoin.doAnimation = false;
                        // This ratio resizes the unit so that its height becomes 150.
                        float ratio = 150 / unitCoin.sizeHeight;
                        unitCoin.SetUnitResize(ratio);
                        // Drops the unit by half of that 150 height and moves it 100 toward the
                        // camera.
                        unitCoin.thisTransform.localPosition = Vector3.down * 75 + Vector3.back * 100;
                        if (unitCoin.GetComponentInChildren<MeshRenderer>() != null)
                        {
                            // The Popup layer at order 2 draws the unit's mesh over the grid.
                            unitCoin.GetComponentInChildren<MeshRenderer>().sortingLayerName = "Popup";
                            unitCoin.GetComponentInChildren<MeshRenderer>().sortingOrder = 2;
                        }
                        if (unitCoin is UIBossUnit)
                        {
                            // A red name marks boss units.
                            item.GetComponentInChildren<UILabel>().color = Color.red;
                        }
                    }
                }
            }
        }
        grid.Reposition();
        scrollView.ResetPosition();
        panel.widgetsAreStatic = lastWidgetsStatic;
        return grid.GetChildList().Count;
    }

    public void ClearGridItems()
    {
        // Emptied because the selected cells are destroyed just below.
        selectedItems.Clear();

        if (grid == null)
        {
            grid = gameObject.GetComponent<UIGrid>();
            panel = NGUITools.FindInParents<UIPanel>(gameObject);
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        NGUITools.DestroyChildren(grid.transform);
        grid.transform.DetachChildren();
    }

    /// <summary>
    /// Toggles the item, so selecting the same cell twice deselects it.
    /// </summary>
    public void Select(UISimulatorUnitGridItem item)
    {
        if (selectedItems.Contains(item))
        {
            Deselect(item);
        }
        else {
            selectedItems.Add(item);
            item.GetComponent<UIButton>().defaultColor = Color.gray;
        }
    }

    public void Deselect(UISimulatorUnitGridItem item)
    {
        selectedItems.Remove(item);
        item.GetComponent<UIButton>().defaultColor = defaultColor;
    }

    /// <summary>
    /// Restores each selected button's color before emptying the list.
    /// </summary>
    public void DeselectAll()
    {
        for (int i = 0; i < selectedItems.Count; i++) {
            selectedItems[i].GetComponent<UIButton>().defaultColor = defaultColor;
        }
        selectedItems.Clear();
    }
}
