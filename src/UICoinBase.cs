using System.Collections;
using UnityEngine;

/// <summary>
/// A coin as shown on a board slot or in a list: two faces, and rolls that spin it and land it on
/// one face (the forced face when one is set), after which the coin may act.
/// </summary>
public abstract class UICoinBase : MonoBehaviour {
	public UICoinSide headSide;
	public UICoinSide tailSide;
	public float rollTime = 0.6f;		// seconds a roll spins before it lands
	public float spinSpeed = 1080f;		// degrees a second while spinning

	public Coin coinInfo { get; set; }
	public UICoinSlot slot { get; set; }
	public Team team { get; set; }
	public UICoinState forcedState { get; set; }

	public Location coinLoc {
		get { return slot.slotLocation; }
	}

	public virtual float scaleRate {
		get { return 1f; }
	}

	private UICoinState _state;
	/// <summary>
	/// Head or Tail turns the coin to show that face.
	/// </summary>
	public virtual UICoinState state {
		get { return _state; }
		set {
			_state = value;
			if (value == UICoinState.Head || value == UICoinState.Tail)
				SetCoinAngle(value, rollAxis);
		}
	}

	protected Transform thisTransform {
		get { return transform; }
	}
	protected Vector3 initPos { get; private set; }

	private Vector3 rollAxis = Vector3.right;
	private Coroutine rolling;

	void Awake() {
		initPos = transform.localPosition;
	}

	public abstract void OnInit();
	public abstract void OnClickCoin();
	public abstract void OnDragCoin();
	/// <summary>
	/// Pays for a roll; false refuses it.
	/// </summary>
	public abstract bool OnRoll();
	public abstract bool DoCoinAction();

	public bool CompareState(UICoinState s) {
		return (state & s) != 0;
	}

	/// <summary>
	/// A paid roll: refused while rolling or when OnRoll refuses; with doAction the coin acts on
	/// the face it lands on.
	/// </summary>
	public void Roll(Vector2 direction, bool doAction) {
		if (state == UICoinState.Rolling || !OnRoll())
			return;
		StartRolling(direction, rollTime, doAction);
	}

	/// <summary>
	/// A roll that is not paid for and does not act.
	/// </summary>
	public void RollIdle(Vector2 direction) {
		if (state != UICoinState.Rolling)
			StartRolling(direction, rollTime, false);
	}

	/// <summary>
	/// Spins until stopped, as coins shown in lists and rewards do.
	/// </summary>
	public void RollInfinitely(Vector2 direction, bool withSound = true) {
		if (withSound)
			SoundManager.instance.Play(gameObject, "CoinDrop");
		StartRolling(direction, -1f, false);
	}

	public void Flip(Vector2 direction) {
		rollAxis = direction;
		if (state == UICoinState.Head)
			state = UICoinState.Tail;
		else if (state == UICoinState.Tail)
			state = UICoinState.Head;
	}

	public void SetRandomSide() {
		state = RandomSide();
	}

	protected void SetCoinAngle(UICoinState s, Vector3 axis) {
		thisTransform.localRotation = Quaternion.Euler(axis * (s == UICoinState.Tail ? 180f : 0f));
	}

	/// <summary>
	/// Stops a roll in progress and lands it at once; with doAction the coin then acts.
	/// </summary>
	protected void StopCoin(bool doAction) {
		if (rolling == null)
			return;
		StopCoroutine(rolling);
		Land(doAction);
	}

	private void StartRolling(Vector2 direction, float time, bool doAction) {
		if (rolling != null)
			StopCoroutine(rolling);
		rollAxis = direction;
		rolling = StartCoroutine(Rolling(time, doAction));
	}

	private IEnumerator Rolling(float time, bool doAction) {
		state = UICoinState.Rolling;
		float angle = 0f;
		for (float t = 0f; time < 0f || t < time; t += Time.deltaTime) {
			angle += spinSpeed * Time.deltaTime;
			thisTransform.localRotation = Quaternion.Euler(rollAxis * angle);
			yield return null;
		}
		Land(doAction);
	}

	private void Land(bool doAction) {
		rolling = null;
		state = (forcedState == UICoinState.Head || forcedState == UICoinState.Tail) ? forcedState : RandomSide();
		if (doAction)
			DoCoinAction();
	}

	private UICoinState RandomSide() {
		return Random.Range(0, 2) == 0 ? UICoinState.Head : UICoinState.Tail;
	}
}
