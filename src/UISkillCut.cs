using System.Collections;
using UnityEngine;

/// <summary>
/// The cut-in shown when a legend unit enters: its face and name for cutTime seconds of real
/// time, since game time is stopped meanwhile.
/// </summary>
public class UISkillCut : MonoBehaviour {
	public UISprite unitFace;
	public UILabel unitName;
	public float cutTime = 1f;

	public void StartCut(UIUnit unit) {
		gameObject.SetActive(true);
		if (unitFace != null) unitFace.spriteName = unit.unitInfo.faceObjectId;
		if (unitName != null) unitName.text = unit.unitInfo.name;
		StopAllCoroutines();
		StartCoroutine(Cut());
	}

	private IEnumerator Cut() {
		yield return new WaitForSecondsRealtime(cutTime);
		gameObject.SetActive(false);
	}
}
