/*
 * Pairs a popup id with contents of any type in one value.
 */
using UnityEngine;


public struct PopupInfo {
	public string popupId;
	public object popupContents;

	public PopupInfo(string id, object contents) {
		this.popupId = id;
		this.popupContents = contents;
	}
}
