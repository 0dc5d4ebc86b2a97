/*
 * At start, sets a UILabel's text to the localized string keyed by this object's name, with prefix
 * and postfix added.
 */
using UnityEngine;

public class LocalizationMain : MonoBehaviour {
	public bool doIfEmpty;
	public string prefix = string.Empty;
	public string postfix = string.Empty;

	void Start () {
		UILabel label = GetComponent<UILabel>();
		if( doIfEmpty && !string.IsNullOrEmpty( label.text))
			return;

		label.text = prefix + LocalizationManager.instance.GetText( this.name) + postfix;
	}
}
