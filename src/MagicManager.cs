/*
 * Spawns magic objects for units through ObjectManager and links each one to its casting unit.
 */
using UnityEngine;

public class MagicManager : MonoBehaviour
{
	public static MagicManager instance {
		get { return StageManager.instance.magicMgr; }
	}

	public UIMagic CreateMagic( Magic magicInfo, UIUnit ownerUnit)
	{
		// The object is created under the owner's transform. If creation returns null, nothing is
		// registered and null is returned.
		GameObject newObj = ObjectManager.instance.CreateMagicObject( magicInfo, ownerUnit.transform);

		if (newObj != null) 
		{
			UIMagic uiMagic = newObj.GetComponent<UIMagic>();
			uiMagic.Init( ownerUnit, magicInfo);
			uiMagic.SetAttackingUnit( ownerUnit);
			// The owner keeps a reference to each live magic in its activedMagics list.
			ownerUnit.activedMagics.Add(uiMagic);
			return uiMagic;
		}

		return null;
	} //func end

	//마법 재생
	public bool PlayMagic( Magic magic) {
		return false;
	} //func end
}
