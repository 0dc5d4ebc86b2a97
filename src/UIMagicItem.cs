/*
 * Shows one magic icon in a slot and spawns its description on tap. Assigning magic rebuilds the
 * child icon object through ObjectManager, and ShowMagicInfo reads it back to cast the skill
 * preview on the unit view.
 */
using UnityEngine;

public class UIMagicItem : MonoBehaviour {

	public UIMagic magicObject;

	private Magic _magic;
	public Magic magic {
		private get { return _magic; }
		set {
			// Compares references, skipping any overloaded equality, so setting the same magic
			// again keeps the existing icon.
			if ((object)_magic == (object)value)
				return;
			// Old children are destroyed only when a previous magic existed.
			if (_magic != null)
				NGUITools.DestroyChildren(transform);
			_magic = value;
			if (_magic != null) {
				GameObject magicObj = ObjectManager.instance.CreateMagicObject(_magic, transform);
				magicObject = magicObj.GetComponent<UIMagic>();
				magicObject.magicInfo = magic;
				if (magicObj != null) {
					// The icon sprite is forced to 85 by 85.
					magicObj.GetComponent<UISprite>().width = 85;
					magicObj.GetComponent<UISprite>().height = 85;
				}
			}
		}
	}

	public GameObject prefMagicDesc;

	/// <summary>
	/// Casts the skill on the unit shown in UIUnitView when one exists, and spawns a new
	/// description panel under this item on each call.
	/// </summary>
	public void ShowMagicInfo() {
		if (magic != null) {
			if (UIUnitView.instance.unitObject != null)
				UIUnitView.instance.unitObject.CastSkill(magicObject);
			UIMagicDescription desc = Instantiate(prefMagicDesc, transform).GetComponent<UIMagicDescription>();
			desc.magic = magic;
		}
	}
}
