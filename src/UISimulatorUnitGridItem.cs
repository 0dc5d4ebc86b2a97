/*
 * Grid cell holding a unit number. Selecting it toggles it in the nearest parent
 * UISimulatorUnitGridView.
 */
using UnityEngine;

public class UISimulatorUnitGridItem : MonoBehaviour
{
    public string unitNo = string.Empty;

    public void SelectUnit()
    {
       UISimulatorUnitGridView unitView = NGUITools.FindInParents<UISimulatorUnitGridView>(gameObject);

        unitView.Select(this);
    }
}
