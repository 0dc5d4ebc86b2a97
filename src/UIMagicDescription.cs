/*
 * Hover panel whose write-only magic property copies a magic's name and description into its two
 * labels.
 */
using UnityEngine;

public class UIMagicDescription : UIHoverObject {

	public UILabel magicName;
	public UILabel magicDesc;

	public Magic magic {
		set {
			magicName.text = value.name;
			magicDesc.text = value.description;
		}
	}
} // end of UIMagicDescription class 
