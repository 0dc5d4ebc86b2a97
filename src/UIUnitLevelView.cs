using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stage's list of the deck's units: each one's face and battle level, greyed while it is
/// not on the field.
/// </summary>
public class UIUnitLevelView : MonoBehaviour {
	public UIGrid grid;
	public GameObject prefUnitLevel;	// an item with a UISprite (face) and a UILabel (level)

	private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();

	public void InitUnitLevels() {
		grid.transform.DestroyChildren();
		items.Clear();
		List<Unit> units = UnitManager.instance.GetDeckUnitsAll();
		for (int i = 0; i < units.Count; i++) {
			if (items.ContainsKey(units[i].no))
				continue;
			GameObject item = NGUITools.AddChild(grid.gameObject, prefUnitLevel);
			item.GetComponentInChildren<UISprite>().spriteName = units[i].faceObjectId;
			items.Add(units[i].no, item);
			Show(item, string.Empty, false);
		}
		grid.Reposition();
	}

	public void SetUnitLevel(Unit unit, int level, bool isAlive = true) {
		GameObject item;
		if (items.TryGetValue(unit.no, out item))
			Show(item, level.ToString(), isAlive);
	}

	private void Show(GameObject item, string level, bool isAlive) {
		item.GetComponentInChildren<UILabel>().text = level;
		item.GetComponentInChildren<UISprite>().color = isAlive ? Color.white : Color.gray;
	}
}
