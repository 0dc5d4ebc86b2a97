/*
 * Shop package that reloads the recommended package from ItemManager each time it is enabled.
 */
using UnityEngine;

public class UIRecommendPackage : UIShopPackage {

	private void OnEnable()
	{
		item = ItemManager.instance.GetRecommendPackage ();
	}
}
