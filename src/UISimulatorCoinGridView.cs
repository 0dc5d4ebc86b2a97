/*
 * Rebuilds an NGUI grid each time the object is enabled. The grid gets one empty cell, then a
 * rolling coin cell for each unit-kind coin. Cells forward selection through
 * UISimulatorCoinGridItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISimulatorCoinGridView : MonoBehaviour
{
    UIScrollView scrollView = null;
    UIGrid grid = null;
    UIPanel panel = null;
    public GameObject prefCoinItem = null;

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
        GetCoinItemList();
    }

    public int GetCoinItemList()
    {
        // Static widgets are turned off while cells are added so the new widgets get laid out. The
        // previous setting is restored at the end.
        bool lastWidgetsStatic = panel.widgetsAreStatic;
        panel.widgetsAreStatic = false;

        //값이 NULL 인 코인데이터 등록, 교체시 코인제거 던 효과
        GameObject item = NGUITools.AddChild(gameObject, prefCoinItem);
        item.GetComponent<UISimulatorCoinGridItem>().coin = null;

        List<Coin> coinTables = DataManager.instance.GetCoinAll();
        for (int i = 0; i < coinTables.Count; i++)
        {
            if (coinTables[i].kind == CoinKind.Unit)
            {
                item = NGUITools.AddChild(gameObject, prefCoinItem);
                UICoinBase c = CoinManager.instance.CreateCoin(coinTables[i]);
                item.GetComponent<UISimulatorCoinGridItem>().coin = c;
                c.transform.SetParent(item.transform, false);
                // Pushes the coin 100 units along negative z, in front of its cell.
                c.transform.localPosition += Vector3.back * 100;
                c.RollInfinitely(Vector2.right);
            }
        }

        scrollView.ResetPosition();
        grid.Reposition();
        panel.widgetsAreStatic = lastWidgetsStatic;
        // The count includes the empty cell, so three unit coins give 4.
        return grid.GetChildList().Count;
    }

    public void ClearGridItems()
    {
        // ClearGridItems is public and may run before Awake, so the components are looked up here
        // if they are missing.
        if (grid == null)
        {
            grid = gameObject.GetComponent<UIGrid>();
            panel = NGUITools.FindInParents<UIPanel>(gameObject);
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        NGUITools.DestroyChildren(grid.transform);
        // Destroy is deferred, so detaching unparents the old cells at once and keeps them out of
        // the reposition that follows.
        grid.transform.DetachChildren();
    }
}
