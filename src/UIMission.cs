/*
 * Base for an on-screen stage mission whose subclasses define and check unit requirements.
 * CreateMission replaces any current mission with a random one from the list and calls Init, which
 * stores the data and builds the requirements; Start then polls CheckRequirements until it passes.
 * Completion plays an effect and lets OnCompleteMission apply the reward. It then removes this
 * mission and asks StageManager for the next one after missionDelay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public abstract class UIMission : MonoBehaviour {

	protected Mission misnInfo;

	protected List<Unit> unitRequirements = new List<Unit>();
	public bool isCompleted = false;

	[SerializeField] protected GameObject prefReqUnit;
	[SerializeField] protected UIMissionUnitGrid unitGrid;
	[SerializeField] protected UILabel buffLabel;
	[SerializeField] protected UILabel missionDescLabel;
	[SerializeField] protected GameObject completeEffect;

	public int bronzeCount { get { return misnInfo.bronzeCount; } }
	public int silverCount { get { return misnInfo.silverCount; } }
	public int goldCount { get { return misnInfo.goldCount; } }
	public Condition reward { get { return misnInfo.reward; } }

	public string missionDescId;
	public float missionDelay = 2.0f;

/// <summary>
/// An empty list still removes the current mission and returns null; otherwise each entry is
/// equally likely.
/// </summary>
public static UIMission CreateMission(List<Mission> misnList) {
	if(StageManager.instance.currMission != null) {
		RemoveMission();
	}

	if(misnList.Count == 0) {
		return null;
	}

	int idx = Random.Range(0, misnList.Count);
	UIMission misn = StageUIManager.realInstance.CreateMission(misnList[idx]);
	if(misn != null) {
		misn.Init(misnList[idx]);
	}
	return misn;

	}

/// <summary>
/// isCompleted keeps the completion sequence from starting twice; it runs on StageManager, so this
/// object's OnDestroy does not stop it.
/// </summary>
public static void CompleteMission(UIMission misn) {
	if(misn.isCompleted == false) {
		misn.isCompleted = true;
		StageManager.instance.StartCoroutine(MissionComplete(misn));
	}
	}

	static IEnumerator MissionComplete(UIMission misn) {
	misn.completeEffect.SetActive(true);
	yield return new WaitForSeconds(0.5f);

	SoundManager.instance.Play("MissionBuff");
	if(misn != null) {
		misn.OnCompleteMission();
	}
	}

/// <summary>
/// currMission is cleared at once, while the reverse tween plays and the object is destroyed 0.5 s
/// later.
/// </summary>
public static void RemoveMission() {
	if(StageManager.instance.currMission != null) {
		StageManager.instance.StartCoroutine(MissionRemover(StageManager.instance.currMission));
		StageManager.instance.currMission = null;
	}
	}

	static IEnumerator MissionRemover(UIMission misn) {
	misn.GetComponent<TweenPosition>().PlayReverse();

	yield return new WaitForSeconds(0.5f);
	Destroy(misn.gameObject);
	}

public void Init(Mission misn) {
	misnInfo = misn;
	isCompleted = false;
	InitRequirements();
	}

public abstract bool InitRequirements();
public abstract bool CheckRequirements();

protected abstract void SetComplete(int idx, bool exists = true);
protected abstract int GetComplete();

void Start() {
	StartCoroutine(CheckMission());
	}

void OnDestroy() {
	StopAllCoroutines();
	}

	public List<Unit> GetRequirements() {
	return unitRequirements;
	}

	/// <summary>
	/// Polls 0.5 s after Start, then every 0.3 s, and stops at the first success.
	/// </summary>
	IEnumerator CheckMission() {
	yield return new WaitForSeconds(0.5f);
	while(true) {
		if(CheckRequirements() == true) {
			CompleteMission(this);
			break;
		}
		else {
			yield return new WaitForSeconds(0.3f);
		}
	}
	}

public virtual void OnCompleteMission() {
	EffectManager.instance.CreateMissionEffect(reward);

	StageManager.instance.StartCoroutine(WaitMissionDelay());
	}

	/// <summary>
	/// Also runs on StageManager, since RemoveMission destroys this object; with missionDelay 2.0
	/// the next mission is requested 3 s after OnCompleteMission.
	/// </summary>
	IEnumerator WaitMissionDelay() {
	yield return new WaitForSeconds(1.0f);
	UIMission.RemoveMission();
	yield return new WaitForSeconds(missionDelay);
	StageManager.instance.CreateMission();
	}
}
