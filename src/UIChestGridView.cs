/*
 * Fills an NGUI grid with one chest slot per inventory entry from ItemManager. Awake caches the
 * grid, panel and scroll view, and ClearGridItems caches them again if the grid is still null.
 * GetChestItemList shows every usable slot but only the first locked one, then enables scrolling
 * only when more than six slots are visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIChestGridView : MonoBehaviour{

	private UIGrid grid;
	private UIPanel panel;
	private UIScrollView scrollView;
	public GameObject prefItem;

	void Awake(){
		grid = this.gameObject.GetComponent<UIGrid>();
		panel = NGUITools.FindInParents<UIPanel>(this.gameObject);
		scrollView = NGUITools.FindInParents<UIScrollView>(this.gameObject);
	}

	public void InitGridList(){
		ClearGridItems();
		GetChestItemList();
	}

	public int GetChestItemList (){

		// Static widgets are switched off while children are added, and the earlier setting is
		// restored at the end.
		bool oldStatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;

		List<ChestSlot> chestList = ItemManager.instance.GetInventory(true);
		
		bool findLockSlot = false;
		int count = 0;
		for(int i=0;i<chestList.Count;i++){
			GameObject go1 = NGUITools.AddChild(gameObject, prefItem);
			UIChestItem chestSlot = go1.GetComponent<UIChestItem>();
			if(!chestList[i].isUsable){
				chestSlot.isLocked = true;
				
				// Later locked slots are still created but deactivated. Example: 5 usable and 3
				// locked slots give 6 visible, so count is 6 and scrolling stays disabled.
				if(findLockSlot){
					go1.SetActive(false);
				}
				else{
					findLockSlot = true;
					count++;
				}
			}
			else{
				chestSlot.isLocked = false;
				count++;
			}
			chestSlot.slotInfo = chestList[i];
		}
		
		grid.Reposition();
		scrollView.ResetPosition();
		if(count <= 6){
			scrollView.enabled = false;
		}
		else{
			scrollView.enabled = true;
		}

		panel.widgetsAreStatic = oldStatic;


		return count;
	}

	public void ClearGridItems(){
		if(grid == null){
			grid = this.gameObject.GetComponent<UIGrid>();
			panel = NGUITools.FindInParents<UIPanel>(this.gameObject);
			scrollView = NGUITools.FindInParents<UIScrollView>(this.gameObject);
		}
		NGUITools.DestroyChildren(grid.transform);
		// Destroying objects is deferred in Unity, so detaching removes the old children from the
		// grid at once, before new ones are added and repositioned.
		grid.transform.DetachChildren();
	}
}
