/*
 * A record pairing input, added material and output items with a percent. GetAddMaterials returns
 * the added material as a list: a package's contents, the single item otherwise, or an empty list
 * when none is set.
 */
using UnityEngine;
using System.Collections.Generic;

public struct Method {
    public string methodNo;
    public string name;
    public string description;
	public float percent;
    public Item input;          // returnable
    public Item addMaterial;    // disposal
    public Item output;

    public List<Item> GetAddMaterials()
    {
        List<Item> items = new List<Item>();
        if (addMaterial == null)
            return items;

        if (addMaterial.itemType == ItemType.Package)
        {
            ItemPack pack = addMaterial as ItemPack;
            // Reading itemList builds and rolls the pack contents on first access.
            for (int i = 0; i < pack.itemList.Count; i++)
            {
                items.Add(pack.itemList[i]);
            }
        }
        else 
        {
            items.Add(addMaterial);
        }

        return items;
    }
}
