/*
 * Removes its object after removeTime, or after the attached tweener's duration, by destroying it
 * or only disabling it. onFinish runs once for each removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIEffectRemover : MonoBehaviour
{
	public bool isInstant = true;		// true면 완전 삭제, false면 비활성화
	public float removeTime;
	public bool dependTweener;
	public EventDelegate onFinish;

	private bool isStarted = false;
	private bool isRemoving = false;

	void Start()
	{
		isStarted = true;
		if(dependTweener)
			StartCoroutine(ObjectRemover(GetComponent<UITweener>().duration));
		else
			StartCoroutine(ObjectRemover(removeTime));
	}

	void OnEnable()
	{
		// A non-instant object restarts its timer when it is enabled again; Start handles the
		// first enable, which isStarted guards.
		if(!isInstant && isStarted)
		{
			if(dependTweener)
				StartCoroutine(ObjectRemover(GetComponent<UITweener>().duration));
			else
				StartCoroutine(ObjectRemover(removeTime));
		}
	}

	IEnumerator ObjectRemover(float rmTime)
	{
		yield return new WaitForSeconds(rmTime);

		RemoveObject();
	}

	public void RemoveObject()
	{
		// Set before disabling so that OnDisable does not run onFinish a second time.
		isRemoving = true;
		if(onFinish != null) onFinish.Execute();

		if(isInstant) Destroy(gameObject);
		else gameObject.SetActive(false);
	}

	/// <summary>
	/// onFinish also runs when the object is disabled, unless RemoveObject already ran it.
	/// </summary>
	void OnDisable()
	{
		if(isRemoving)
		{
			isRemoving = false;
			return;
		}

		if(onFinish != null) onFinish.Execute();

		if(isInstant) Destroy(gameObject);
	}
}
