/*
 * Popup shown when a unit is obtained. Assigning the unit fills the rank case, element type, name
 * and five stat labels, plus a combination bonus row for non-Legend ranks, and spawns an attacking
 * preview of the unit inside the popup's panel. Opening plays a sound. Closing clears
 * MainUIManager's reference to the popup and, for a Legend unit, starts the legend coin tutorial
 * the first time.
 */
using UnityEngine;

public class UINewUnitPopup : UIPopupWindow
{
	private Unit _unit;
	public Unit unit
	{
		// Only this popup can read the unit back. OnClose uses it to check the rank.
		private get { return _unit; }

		set
		{
			_unit = value;
			
			if (_unit != null)
			{
			   typeCase.spriteName = Commons.GetTypeCaseSpriteName(_unit.rank, _unit.evolutionLevel);
			   unitType.spriteName = Commons.GetElementTypeSpriteName(_unit.type);
			   
			   unitName.text = _unit.name;
			   unitAttrNames[0].text = LocalizationManager.instance.GetText("AttackDamage");
			   unitAttrNames[1].text = LocalizationManager.instance.GetText("HealthPoint");
			   unitAttrNames[2].text += LocalizationManager.instance.GetText("AttackSpeed");
			   unitAttrNames[3].text += LocalizationManager.instance.GetText("MoveSpeed");
			   unitAttrNames[4].text += LocalizationManager.instance.GetText("AttackRange");
			   unitAttrValues[0].text = _unit.GetDamage(_unit.level).ToString();
			   unitAttrValues[1].text = _unit.GetMaxLife(_unit.level).ToString();
			   unitAttrValues[2].text = Commons.GetAttackSpeedText(_unit.attackSpeed);
			   unitAttrValues[3].text = Commons.GetMoveSpeedText(_unit.moveSpeed);
			   unitAttrValues[4].text = Commons.GetAttackRangeText(_unit.attackRange);

			   // Legend units have no combination bonus, so the sixth row is blanked. Other ranks
			   // show the name of the condition found by buffNo.
			   if (_unit.rank != CoinRank.Legend)
			   {
				unitAttrNames[5].text = LocalizationManager.instance.GetText("CombinationBonus");
				unitAttrValues[5].text = DataManager.instance.GetCondition(_unit.buffNo).name;
			   }
			   else
			   {
				unitAttrNames[5].text = string.Empty;
				unitAttrValues[5].text = string.Empty;
			   }

			   GameObject uObj = ObjectManager.instance.CreateUnitObject(_unit, unitView);
			   if (uObj != null)
			   {
				// The previous preview is destroyed only after a new one has been created, so a
				// failed creation leaves the old preview in place.
				if (unitObject != null)
				{
				    Destroy(unitObject.gameObject);
				}
				unitObject = uObj.GetComponent<UIUnit>();

				unitObject.direction = Vector2.left;
				unitObject.thisTransform.localPosition += unitOffset;

				unitObject.inUI = true;
				unitObject.ChangeState(UnitState.Attack);

				if (unitPanel != null)
				{
				    // Draws the unit one order above the popup panel so it shows on top of the
				    // panel's widgets. Without unitPanel, the renderer keeps its own sorting.
				    unitObject.GetComponentInChildren<MeshRenderer>().sortingLayerName = unitPanel.sortingLayerName;
				    unitObject.GetComponentInChildren<MeshRenderer>().sortingOrder = unitPanel.sortingOrder + 1;
				}

				// The unit's own scale and the popup's unitScale are multiplied together. With a
				// unit scale of 1.5 and the default 2, the preview is three times its prefab size.
				unitObject.transform.localScale *= unitObject.unitScale * unitScale;
			   }
			}
		}
	}
	
	public UISprite typeCase;
	public UISprite unitType;
	
	public UILabel unitName;
	public UILabel[] unitAttrNames;
	public UILabel[] unitAttrValues;
	
	public Transform unitView;
	public UIPanel unitPanel;
	public Vector3 unitOffset = Vector3.up * 250f;
	public float unitScale = 2f;
	private UIUnit unitObject;

	protected override void OnOpen()
	{
		base.OnOpen();

		SoundManager.instance.Play("UnitGetSound");
	}
	
	protected override void OnClose()
	{
		base.OnClose();

		// Cleared so MainUIManager no longer holds a popup that has closed.
		MainUIManager.realInstance.newUnitPanel = null;

		// Reads unit, so it expects a unit to have been assigned before the popup closes.
		if (unit.rank == CoinRank.Legend && TutorialManager.instance.CheckTutorialShown(Tutorial.GetLegendCoin) == false && MainUIManager.realInstance != null)
		{
			TutorialManager.instance.InitTutorial(Tutorial.GetLegendCoin);
			TutorialManager.instance.StartTutorial();
		}
	}
}
