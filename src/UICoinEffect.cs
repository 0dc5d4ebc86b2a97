using System.Collections;
using UnityEngine;

/// <summary>
/// The effect played on a coin slot ("Summon", "LevelUp", "MaxLevel"): shows the child of that
/// name and removes itself after lifeTime.
/// </summary>
public class UICoinEffect : MonoBehaviour {
	public float lifeTime = 1f;

	public void InitAction(string objectId) {
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			child.gameObject.SetActive(child.name == objectId);
		}
		StartCoroutine(Remove());
	}

	private IEnumerator Remove() {
		yield return new WaitForSeconds(lifeTime);
		Destroy(gameObject);
	}
}
