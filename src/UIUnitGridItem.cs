/*
 * Grid cell for one unit. It shows the unit's face, element type, level sprite, a disabled layer,
 * an evolution border, and either an upgrade or a new icon. Clicking it reports the cell to the
 * UIUnitGridView above it. Assigning the unit caches its number and refreshes the display.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUnitGridItem : MonoBehaviour
{
	public UISprite unitImage;
	public UISprite unitType;
	public UISprite unitLevel;
    public GameObject disableLayer;

    public GameObject selectLayer;
    public GameObject evolutionBorder;
    public GameObject newIcon;
    public GameObject upIcon;

	private Unit _unit;
	public Unit unit
	{
		get { return _unit; }
		
		// The setter reads value.no straight away, so a null unit cannot be assigned.
		set
		{
			_unit = value;
            unitNo = value.no;
            unitType.spriteName = Commons.GetElementTypeSpriteName(value.type);
            RefreshUnit();
		}
	}

    /// <summary>
    /// Copied from the unit on assignment so the cell can be matched by unit number.
    /// </summary>
    [HideInInspector]
    public string unitNo = string.Empty;

    public void SelectUnit()
    {
        // Finds the nearest UIUnitGridView among the parents and passes it this cell.
        NGUITools.FindInParents<UIUnitGridView>(gameObject).Select(this);
    }

    public void SetSelection(bool select)
    {
        this.selectLayer.SetActive(select);
    }

    public void SetUpgradable(bool upgradable)
    {
        if (upIcon != null)
            upIcon.SetActive(upgradable);
    }

    public void SetNew(bool isNew)
    {
        if (newIcon != null)
            newIcon.SetActive(isNew);
    }

    public void RefreshUnit()
    {
        unitImage.spriteName = unit.faceObjectId;

        // Level 0 shows a black silhouette with the disabled layer and an empty level sprite.
        if (unit.level == 0)
        {
            unitImage.color = Color.black;
            disableLayer.SetActive(true);
            unitLevel.spriteName = "common_Empty_Image";
        }
        else
        {
			unitImage.color = Color.white;
			
			 // Otherwise the cell is disabled only when the haveCount of every coin for the unit
			 // adds up to zero. For example, counts 0 and 2 total 2, so the cell is enabled.
			 List<Coin> coins = DataManager.instance.GetCoinsByUnit(unit);
			 int maxHaveCount = 0;
			 for (int i = 0; i < coins.Count; i++)
			 {
			     maxHaveCount += coins[i].haveCount;
			 }
			
			 if (maxHaveCount == 0)
			 {
			     disableLayer.SetActive(true);
			 }
			 else
			 {
			     disableLayer.SetActive(false);
			 }

            // The level number is used directly as the sprite name.
            unitLevel.spriteName = unit.level.ToString();
        }

        // Both icons are hidden first, and at most one is shown again. The upgrade icon takes
        // priority over the new icon.
        SetUpgradable(false);
        SetNew(false);
        if (unit.isUpgradable)
        {
            SetUpgradable(true);
        }
        else if (DataManager.instance.IsNew(unit.no))
        {
            SetNew(true);
        }
        
        // Any evolution level above 0 shows the border.
        if (unit.evolutionLevel > 0)
        {
            evolutionBorder.SetActive(true);
        }
        else
        {
            evolutionBorder.SetActive(false);
        }
    }
}
