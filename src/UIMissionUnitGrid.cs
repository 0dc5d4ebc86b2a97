/*
 * Shows required units as faces in a grid and tracks for each entry whether it is met: met entries
 * draw at full alpha, unmet ones at half, and the count of met entries decides mission success.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIMissionUnitGrid : UIGrid {

	/// <summary>
	/// One flag per child, in child order, so index i here matches child i of the transform.
	/// </summary>
	List<bool> activeList = new List<bool>();

	public void InitGrid() {
		NGUITools.DestroyChildren(transform);
		transform.DetachChildren();
		activeList.Clear();
	}

	public void AddUnit(Unit unit, GameObject prefReqUnit) {
		// The flag is added before the child so that Count-1 below is the new child's index.
		activeList.Add(false);

		GameObject obj = NGUITools.AddChild(gameObject, prefReqUnit);
		obj.transform.Find("UnitFace").GetComponent<UISprite>().spriteName = unit.faceObjectId;
		// The border sprite follows the unit's rank; any other rank keeps the prefab's border.
		switch(unit.rank) {
		case CoinRank.Bronze:
			obj.transform.Find("Border").GetComponent<UISprite>().spriteName = "elementalcase_B";
            break;
		case CoinRank.Silver:
			obj.transform.Find("Border").GetComponent<UISprite>().spriteName = "elementalcase_S";
			break;
		case CoinRank.Gold:
			obj.transform.Find("Border").GetComponent<UISprite>().spriteName = "elementalcase_G";
			break;
		}

		// Every new entry starts unmet and dimmed.
		SetActive(activeList.Count-1, false);
		Reposition();
	}

	/// <summary>
	/// idx must be a valid child index. Children removed by InitGrid are detached at once, so
	/// indices right after InitGrid point only at new children.
	/// </summary>
	public void SetActive(int idx, bool active = true) {
		if(active == true) {
			transform.GetChild(idx).GetComponent<UISprite>().alpha = 1.0f;
		}
		else {
			transform.GetChild(idx).GetComponent<UISprite>().alpha = 0.5f;
		}
		activeList[idx] = active;
	}

	public int GetActiveCount() {
		int count = 0;
		for(int i=0; i<activeList.Count; ++i) {
			if(activeList[i] == true) {
				count++;
			}
		}
		return count;
	}
}
