/*
 * Evolution popup for one unit. Setting unit fills a before view, an after view from the evolved
 * data, and three required item views, and it enables the button only when every requirement view
 * is usable.
 */
using UnityEngine;

public class UIEvolutionInfoPopup : UIPopupWindow {

	private Unit _unit;
	public Unit unit {
		get { return _unit; }
		set {
			_unit = value;
			unitView.unit = _unit;
			// The evolved form is fetched by unit number and given the current experience so the
			// preview carries it over.
			Unit evolUnit = DataManager.instance.GetUnitInfo(_unit.no, 1, 1);
			evolUnit.experience = _unit.experience;
			evolUnitView.unit = evolUnit;

			reqItemViews[0].item = Item.Create("Item0300", _unit.evolStoneCount);
			Item elemItem = ItemManager.instance.GetItem(ItemType.Element, _unit.type.ToString());
			reqItemViews[1].item = Item.Create(elemItem.itemNo, _unit.evolElementCount);
			reqItemViews[2].item = Item.Create("BlueGem", _unit.evolBlueGemCount);

			evolBtn.isEnabled = true;
			for (int i = 0; i < reqItemViews.Length; i++) {
				if (!reqItemViews[i].isUsable)
					evolBtn.isEnabled = false;
			}
		}
	}

	public UIUnitView unitView;
	public UIUnitView evolUnitView;
	public UIItemView[] reqItemViews;

	public UIButton evolBtn;

	/// <summary>
	/// Items are spent and the unit evolved only when evolution is allowed and the level has
	/// reached evolEnableLevel; the popup closes and views refresh either way.
	/// </summary>
	public void Evolve() {
		if (unit.evolutionIsEnable && unit.evolEnableLevel <= unit.level) {
			for (int i = 0; i < reqItemViews.Length; i++) {
				reqItemViews[i].Use();
			}
			unit.SetEvolution();
		}
		Close();
		// The open unit view is reset only if it shows this unit.
		if (UIUnitView.instance.isOpened && UIUnitView.instance.unit.no == unit.no)
			UIUnitView.instance.unit = unit;
		UIUnitGridView.instance.RefreshUnit(unit);
		UIMainMenu.instance.UpdateNewIcon(MainMenu.Unit);
	}

} // end of UIEvolutionInfoPopup class 
