/*
 * Fills an NGUI grid with item icons and limits scrolling by count. Awake caches the grid, its
 * parent panel and scroll view; ClearGridItems also fetches them if Awake has not run yet. Init
 * clears the grid and then calls ShowItemList, which creates one icon for each non-null item,
 * repositions the grid and leaves scrolling on only when the list is longer than maxViewCount.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 아이템 그리드 설정
/// </summary>

public class UIItemGridView : MonoBehaviour {
	
	public bool showName = false;
	public bool onShadow = false;
	public bool nameSummary = false; // 이름 요악해줌
	public int maxViewCount = 8;	// 최대 8개
	public float itemScale = 1f;
	public float fontScale = 1f;
	
	[HideInInspector]
	public UIGrid grid;
	[HideInInspector]
	public UIPanel panel;
	[HideInInspector]
	public UIScrollView scrollView;
	
	void Awake()
	{
		grid = this.gameObject.GetComponent<UIGrid>();
		panel = NGUITools.FindInParents<UIPanel> (this.gameObject);
		scrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
	}
	
	public void Init(List<Item> items)
	{
		ClearGridItems();
		ShowItemList(items);
	}
	
	public int ShowItemList(List<Item> items)
	{
		// Static widgets would not be updated, so the flag is turned off while icons are added and
		// put back at the end.
		bool panelState = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		
		for(int i = 0; i < items.Count; i +=1)
		{
			if(items[i] == null)
				continue;
			
			UIItem uiItem;
			if(items[i].itemType == ItemType.Coin)
			{
				CoinItem coin = (items[i] as CoinItem);
				Item item = null;
				// A coin with no coinNo is shown as a new CoinItem built from its realCoin and
				// current count.
				if(string.IsNullOrEmpty(coin.coin.coinNo))
				{
					item = new CoinItem(coin.realCoin, coin.currCount);
				}
				else
					item = items[i];
				
				uiItem = item.Show(Vector3.zero, grid.transform, itemScale, fontScale);
			}
			else if(items[i].itemType == ItemType.SoulStone)
			{
				SoulStone soulstone = (items[i] as SoulStone);
				Item item = null;
				// A random soul stone is shown as its realSoulStone rather than as itself.
				if(soulstone.isRandom)
				{
					item = soulstone.realSoulStone;
				}
				else
					item = soulstone;
				
				uiItem = item.Show(Vector3.zero, grid.transform, itemScale, fontScale);
			}
			else
			{
				uiItem = items[i].Show(Vector3.zero, grid.transform, itemScale, fontScale);
			}
			
			uiItem.showName = showName;
			uiItem.onShadow = onShadow;
			// Reads the unit name from the listed soul stone, not from the realSoulStone that was
			// shown.
			if(nameSummary && items[i].itemType == ItemType.SoulStone)
			{
				uiItem.nameLabel.text = (items[i] as SoulStone).unit.name;
			}
		}
		grid.Reposition();
		scrollView.enabled = true;
		scrollView.ResetPosition();
		// The count includes null entries: with the default 8, a list of 8 items cannot scroll,
		// but a list of 9 can.
		if(items.Count <= maxViewCount)
		{
			scrollView.enabled = false;
		}
		panel.widgetsAreStatic = panelState;

		// Returns the grid's child count, which can be lower than items.Count because null items
		// are skipped.
		return grid.GetChildList().Count;
	}
	// 최대 8개 보이도록조정 8초과 시 스크롤 활성화 및 리셋

	// 그리드 아이템 초기화
	public void ClearGridItems()
	{
		if(grid == null)
		{
			grid = this.gameObject.GetComponent<UIGrid>();
			panel = NGUITools.FindInParents<UIPanel> (this.gameObject);
			scrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
		}
		NGUITools.DestroyChildren(grid.transform);
		// Detaching the children right away keeps the destroyed icons out of later Reposition and
		// GetChildList calls.
		grid.transform.DetachChildren();
	}
}
