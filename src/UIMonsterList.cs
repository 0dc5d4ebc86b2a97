/*
 * Fills a fixed set of slot transforms with unit objects for a list of monster names, in list
 * order. Each slot is cleared first. Boss units and names that fail to produce a UIUnit are
 * skipped, and the slot goes to the next name. Each placed unit faces left, is shifted down and
 * resized by unitScale, and is put on the configured sorting layer with an element-type marker
 * drawn one order above it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMonsterList : MonoBehaviour
{
    public GameObject[] monsterViews;
    
    public string layerName;
    public int layerOrder;
    public float unitScale = 1.0f;

    public void InitMonsters(List<string> mons)
    {
        // realIdx walks the name list while i walks the slots. The two drift apart when a name is
        // skipped.
        int realIdx = 0;
        for (int i = 0; i < monsterViews.Length; i++)
        {
            // Clears the slot again when it is retried after a skip, which removes anything the
            // skipped name left behind.
            NGUITools.DestroyChildren(monsterViews[i].transform);
            if (realIdx < mons.Count)
            {
                GameObject obj = ObjectManager.instance.CreateUnitObject(DataManager.instance.GetUnit(mons[realIdx]), monsterViews[i].transform);
                if (obj != null && obj.GetComponent<UIUnit>() != null)
                {
                    UIUnit realUnit = obj.GetComponent<UIUnit>();
                    // Example with names [a, boss, b] and three slots: a fills slot 0; the boss is
                    // destroyed and slot 1 is retried; b fills slot 1; slot 2 is left empty. Each
                    // skip still advances realIdx, so the loop ends once the names run out.
                    if (!(realUnit is UIBossUnit))
                    {
                        realUnit.direction = Vector2.left;
                        // The shift down and the marker offset both scale with unitScale. At
                        // unitScale 0.5, the unit moves down 50 and the marker sits at (-40, 10).
                        realUnit.thisTransform.localPosition += Vector3.down * 100f * unitScale;
                        realUnit.inUI = true;
                        realUnit.GetComponentInChildren<MeshRenderer>().sortingLayerName = layerName;
                        realUnit.GetComponentInChildren<MeshRenderer>().sortingOrder = layerOrder;
                        realUnit.SetUnitResize(unitScale);

                        // The prefab name is "Element" followed by the unit's type, and the marker
                        // is parented to the unit so it moves with it.
                        GameObject typeObject = ObjectManager.instance.CreateObject("Element" + realUnit.unitInfo.type.ToString(), realUnit.thisTransform);
                        if (typeObject != null)
                        {
                            typeObject.transform.localPosition = new Vector3(-80f, 20f) * unitScale;
                            typeObject.GetComponentInChildren<SpriteRenderer>().sortingLayerName = layerName;
                            typeObject.GetComponentInChildren<SpriteRenderer>().sortingOrder = layerOrder + 1;
                        }
                    }
                    else
                    {
                        Destroy(obj);
                        i--;
                    }
                }
                else
                    i--;
            }

            realIdx++;
        }
    }
}
