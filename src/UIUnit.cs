/*
 * Runs one battle unit as a state machine. ChangeState records the state, whose setter switches
 * the Animator, then stops the motion coroutine held in currMotion and starts the one for the new
 * state (Stop, Walk, Attack, Cast, Die and so on). Those coroutines poll targets and positions and
 * call ChangeState again to move on. Stats such as damage, attack speed, move speed and max life
 * are recomputed on every read from unitInfo times lists of rate factors that conditions fill.
 * Incoming hits go through SetDamage, which pushes life changes to the life bar and linked coin
 * slots. Awake caches components that Start and the motions rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class UIUnit : MonoBehaviour {


	// synchronize data from unit info
	protected Unit _unitInfo;
	/// <summary>
	/// Assigning a unit applies its evolution skin, stores its scale and multiplies the animator
	/// and shadow transforms by that scale; because SetUnitResize multiplies the current scale,
	/// assigning twice compounds it.
	/// </summary>
	public virtual Unit unitInfo {
		get { return _unitInfo; }
		set { 
			_unitInfo = value; 
			if(_unitInfo != null)
			{
				SetSkinLevel(_unitInfo.evolutionLevel, Team.Ally);
				unitScale = _unitInfo.unitScale;
				SetUnitResize(unitScale);
			}
		} 
	}

	public UIHealthBar lifeBar;
	private long _maxLife = 0;
	/// <summary>
	/// The base life is loaded into _maxLife on first read (0 means not loaded yet), then scaled by
	/// healthRate on every read and rounded up; each read also pushes the result to the life bar.
	/// Example: base 1000, one 0.8 health factor and upgradeCount 2 give ceil(1000 * 0.8 * 1.6) =
	/// 1280. The setter stores the unscaled base.
	/// </summary>
	public long maxLife { get 
		{
			if(_maxLife == 0 && unitInfo != null)
				_maxLife = unitInfo.GetMaxLife(level);
			
			long value = Mathf.CeilToInt(_maxLife * healthRate);

			if (lifeBar != null)
				lifeBar.maxValue = value;
			
			return value; 
		} set { _maxLife = value; }
	}
	/// <summary>
	/// Product of every addHealthRates factor times 1 + 0.3 per upgrade step, so an empty list and
	/// no upgrades give exactly 1.
	/// </summary>
	protected float healthRate {
		get {
			float rate = 1f;
			// 상태이상에 의한 최대체력 변화
			for (int i = 0; i < addHealthRates.Count; i++) {
				rate *= addHealthRates [i];
			}
			// 진화 단계 계산
			rate *= 1f + upgradeCount * upgradeRate;
			return rate;
		}
	}
	protected bool lifeIsInit = false;
	private long _currLife;
	/// <summary>
	/// Every write is mirrored into the life bar; nothing is clamped here, so SetDamage and SetHeal
	/// do their own bounds.
	/// </summary>
	public long currLife { get { return _currLife; }
		set { 
			_currLife = value; 
			if(lifeBar != null) lifeBar.currValue = _currLife;
		} 
	}

	// dealing monster's damages
	public long totalDamage;

	private bool _inUI;
	/// <summary>
	/// A unit shown in a menu rather than in battle: Start skips battle setup and the motion
	/// coroutines play a fixed-length preview, then return to Idle instead of seeking targets.
	/// Setting true hides the shadow; setting false does not show it again.
	/// </summary>
	public bool inUI { get { return _inUI; } set {
			_inUI = value;
			// inUI 속성이 on 되면, 보여지지 않도록 그림자 비활성화
			if(_inUI && shadowObject != null)
				shadowObject.SetActive(false);
			} 
	}

	/// <summary>
	/// Boss units are immune in every case; other units only while an ImmuneDebuff condition is
	/// active. ForceMovement consults this before pushing.
	/// </summary>
	public bool isImmune {
		get {
			if(this is UIBossUnit)
				return true;
			if(GetConditions(UnitCondition.ImmuneDebuff).Count > 0)
				return true;
			return false;
		}
	}

	/// <summary>
	/// Melee units search for targets only on their own row (currLocation.y) in FindNearestUnit;
	/// others search every row.
	/// </summary>
	public bool isMelee; 
	public bool isGround;
	public bool isFloating;
	/// <summary>
	/// A lethal hit on an undead unit wraps its life around by maxLife instead of killing it; see
	/// SetDamage.
	/// </summary>
	public bool isUndead;
	/// <summary>
	/// While set, ForceMovement refuses to start and Move refuses non-animated steps.
	/// </summary>
	[HideInInspector]
	public bool isSinking;

	/// <summary>
	/// Any value other than Team.None overrides whatever is assigned to team.
	/// </summary>
	public Team fixedTeam;

	#region abstract method  
	
	// unit's info
	private int _level = 0;
	/// <summary>
	/// Fraction of one attack cycle that passes before the first hit lands.
	/// </summary>
	public float attackDelay;
	/// <summary>
	/// When attack speed is below minAttackMotionSpeed, this share of the spare time per cycle is
	/// spent idle before the swing and the rest after it.
	/// </summary>
	public float attackStartDelayRate = 0;
	public AttackType attackType;
	public AreaType attackAreaType;
	public Vector2 attackLocation; 
	public Vector2 attackArea; 

	// may fixed value
	public Vector2 unitAddLocSize; 
	public Vector2 originalUnitSize;
	/// <summary>
	/// Setting the state also switches the animation, so the Animator always follows it; only
	/// ChangeState and subclasses write it.
	/// </summary>
	public UnitState state { get { return _state; } 
		protected set { _state = value; ChangeAnimation(_state); }
	}
	#endregion

	#region synchronize unit info 
	/// <summary>
	/// Copied from unitInfo the first time it is read (0 means unset). Assigning it calls
	/// UpdateLife, which keeps the current life percentage at the new level's max life.
	/// </summary>
	public int level { 
		get { 
			if(_level == 0 && unitInfo != null)
				_level = unitInfo.level;
			return _level;
		} 
		set { 
			_level = value;
			UpdateLife();
		}
	}
	/// <summary>
	/// Level damage times damageRate, rounded up; needs unitInfo. Example: base 100 with
	/// upgradeCount 1 and no other factors gives ceil(100 * 1.3) = 130.
	/// </summary>
	public long attackDamage { get { 
			return Mathf.CeilToInt(unitInfo.GetDamage(level) * damageRate); 
		} 
	}
	[SerializeField]
	private string _attackSoundName = string.Empty;
	/// <summary>
	/// The serialized name wins when set; otherwise the name is the unit's objectId followed by
	/// Attack.
	/// </summary>
	public string attackSoundName { get {
			if(!string.IsNullOrEmpty(_attackSoundName))
				return _attackSoundName;
			return unitInfo.objectId + "Attack";
		} 
	}
	/// <summary>
	/// Base speed times every attack factor, kept above zero and at most 3 so Attack can divide by
	/// it: a product of 0 or less becomes 0.1, one above 3 becomes 3, and anything between passes
	/// through unchanged.
	/// </summary>
	public float attackSpeed { get {
			float value = unitInfo.attackSpeed * attackRate;
			// 0.1 ~ 3 : 아군은 고려할 필요가 없지만 에너미의 경우 약체 상태와 가속 상태이상이 겹칠 가능성이 높음
			if (value <= 0f)
				return 0.1f;
			else if (value > 3f)
				return 3f;
			return value; 
		}
	}
	/// <summary>
	/// Scaled by unitScale only once unitInfo is set, since unitScale is assigned from unitInfo.
	/// </summary>
	public float sizeHeight {
		get {
			if(unitInfo != null)
				return originalUnitSize.y * unitScale;
			else
				return originalUnitSize.y; 
		}
	}
	public float sizeWidth {
		get {
			if(unitInfo != null)
				return originalUnitSize.x * unitScale; 
			else
				return originalUnitSize.x; 
		}
	}
	/// <summary>
	/// Entering, dead and destroyed units are skipped by SetDamage, by lifesteal and by the
	/// regeneration loop.
	/// </summary>
	public virtual bool isTargettable {
		get {
			return state != UnitState.Enter && state != UnitState.Dead && state != UnitState.Destroy ;
		}
	} 	
	/// <summary>
	/// Stored on unitInfo. Setting a new value updates the life bar level, stores the count clamped
	/// to 4, refills life only when the count is within 4, and refreshes the coin slots. The refill
	/// reads maxLife after the new count is stored, so going to 2 fills to base * 1.6.
	/// </summary>
	public int upgradeCount {
		get
		{
			return unitInfo.upgradeCount;
		}
		set
		{
			if(lifeBar != null)
				lifeBar.level = value + 1;

			if(unitInfo.upgradeCount != value)
			{
				unitInfo.upgradeCount = value;
				if(unitInfo.upgradeCount > 4)
					unitInfo.upgradeCount = 4;
				else
					currLife = maxLife; 
				UpdateSlots();
			}
		}
	}
	/// <summary>
	/// Each upgrade step adds 30% to both the life and damage multipliers; Damaged also waits this
	/// many seconds.
	/// </summary>
	public const float upgradeRate = 0.3f;
	public const int maxLevelCount = 5; // 최대 진화 단계, 보스는 예외 처리 필요
	private bool _isCastable = true; // 스킬시전가능 여부 초기값
	/// <summary>
	/// True only while casting is allowed, the state is Idle, Walk, Attack or Enter, and no Stunned
	/// condition is active.
	/// </summary>
	public bool isCastable { 
		get {
			if(!_isCastable) 
				return false;

			if(state == UnitState.Idle || state == UnitState.Walk || state == UnitState.Attack || state == UnitState.Enter) {
				if(!CheckCondition(UnitCondition.Stunned))
					return true;
			} 
			return false;
		} 
		set {
			_isCastable = value;
		}
	}
		
	/// <summary>
	/// Filled in Start for ally units only, so for enemies it stays empty and UpdateSlots does
	/// nothing.
	/// </summary>
	private List<UIUnitCoinSlot> linkedCoinSlots = new List<UIUnitCoinSlot>();
		
	private float _recoveryPerSec = 0f;
	/// <summary>
	/// A positive value starts one regeneration coroutine if none is running; zero or negative
	/// stops it. Changing between positive values keeps the running coroutine, which rereads the
	/// rate on every tick.
	/// </summary>
	public float recoveryPerSec { 
		get { return _recoveryPerSec; }
		set {
			_recoveryPerSec = value;
			if(_recoveryPerSec > 0f) {
				if(recoveryLife == null) {
					recoveryLife = RecoveryLifePerSec();
					StartCoroutine(recoveryLife);
				}
			} else {
				if(recoveryLife != null) {
					StopCoroutine(recoveryLife);
					recoveryLife = null;
				}
			}
		}
	}
		
	private IEnumerator recoveryLife;
	/// <summary>
	/// Once per second, while targettable, heals recoveryPerSec as a fraction of maxLife, rounded
	/// up; for example 0.02 with maxLife 1500 heals 30. The loop ends when the unit dies or is
	/// destroyed.
	/// </summary>
	private IEnumerator RecoveryLifePerSec() {
		while(state != UnitState.Dead && state != UnitState.Destroy) {
			if(isTargettable)
				SetHeal(Mathf.CeilToInt(recoveryPerSec * maxLife));
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Found from a child SkeletonAnimator unless one was serialized, and cached once found; it is
	/// null for units without Spine, which several callers check before flipping or tinting.
	/// </summary>
	protected Spine.Skeleton skeleton { 
		get { 
			if(_skeleton == null) {
				if(skelAnim == null) {
					skelAnim = GetComponentInChildren<SkeletonAnimator>();
				}
				if(skelAnim != null) {
					_skeleton = skelAnim.skeleton;				
				}
			}
			return _skeleton; 
		} } 

	#endregion

	#region about unit positions
	protected Animator anim;
	[HideInInspector]
	public Transform thisTransform;
	
	[SerializeField]
	private SkeletonAnimator skelAnim;

	private Spine.Skeleton _skeleton = null;

	protected IEnumerator currMotion = null;
	private Vector3 enterScale;
	private bool isEnterScaling = false;
	protected UIMagic castMagic = null;
	private bool isForced = false;
	public UIUnit target;
	public GameObject shadowObject;
	public Vector3 projectilePosOffset;
	private float _unitScale;
	
	/// <summary>
	/// The offset is mirrored on x when facing left and scaled by the unit scale; offset (10, 20)
	/// at scale 1.5 facing left gives currPosition + (-15, 30, 0).
	/// </summary>
	public Vector3 projectilePosition { 
		get {
			if(direction.x >= 0f) {
				return currPosition + projectilePosOffset * _unitScale; 
			} else {
				return currPosition + Vector3.Scale(projectilePosOffset, new Vector3(-1f, 1f, 1f)) * _unitScale; 
			}
		} 
	}
	public virtual Vector3 labelPosition {
		get { return currPosition + Vector3.up * sizeHeight; } 
	} 
	
	// about Location & Position
	public Vector3 currPosition = Vector3.zero; 
	public Location currLocation;
	protected Vector2 _direction = Vector2.right;
	/// <summary>
	/// Setting direction flips the Spine skeleton: FlipX is true when facing right and false when
	/// facing left. Only the sign of x matters, and x of 0 counts as right.
	/// </summary>
	public virtual Vector2 direction { 
		get {
			return _direction; 
		}
		set {
			_direction = value;
			if(skeleton != null) {
				// 캐릭터의 경우 반대로 보도록...
				if(_direction.x < 0f)
				{
					skeleton.FlipX = false;
				}
				else
				{
					skeleton.FlipX = true;
				}
			} 
		} 
	}

	#endregion
		
	#region condition, buffs & debuff

	/// <summary>
	/// Base move speed times every move factor, floored at 0; a 0 factor also makes GetMovable
	/// report the unit unmovable.
	/// </summary>
	protected float moveSpeed { 
		get { 
			float speed = unitInfo.moveSpeed * moveRate;
			if (speed <= 0f)
				speed = 0f;
			
			return speed;
		} } 
	public float unitScale { get { return _unitScale; } set { _unitScale = value; } }
		
	/// <summary>
	/// Each rate list is multiplied together on every read, so a factor counts for as long as it
	/// stays in the list; an empty list means 1.
	/// </summary>
	public List<float> addMoveRates = new List<float>();
	protected float moveRate { get {
			float rate = 1f;
			for(int i = 0 ; i < addMoveRates.Count ; i++)
			{
				rate *= addMoveRates[i];
			}
			return rate; 
		}
	}
		
	public List<float> addAttackRates = new List<float>();
	protected float attackRate { get {
			float rate = 1f;
			for(int i = 0 ; i < addAttackRates.Count ; i++) {
				rate *= addAttackRates[i];
			}
			return rate; 
		}
	}
		
	public List<float> addDamageRates = new List<float>();
	/// <summary>
	/// Like healthRate, it includes the 30% per upgrade step; elementRate does not.
	/// </summary>
	protected float damageRate { get {
			float rate = 1f;
			for(int i = 0 ; i < addDamageRates.Count ; i++)
			{
				rate *= addDamageRates[i];
			}
			rate *= 1f + upgradeCount * upgradeRate;
			return rate; 
		}
	}
		
	/// <summary>
	/// Passed to targets' SetDamage as this attacker's element factor.
	/// </summary>
	public List<float> addElementRates = new List<float>();
	public float elementRate { get { 
			float rate = 1f;
			for(int i = 0 ; i < addElementRates.Count ; i++)
			{
				rate *= addElementRates[i];
			}
			return rate; 
		}
	}
	
	/// <summary>
	/// Active status effects. The AddCondition overloads append to it, _RemoveCondition drops from
	/// it, and the lookups match entries by IsActive for a condition type.
	/// </summary>
	public List<UICondition> conditions = new List<UICondition>();
	/// <summary>
	/// Stack of tints: the newest remaining one is shown, and white returns when the stack is
	/// empty.
	/// </summary>
	public List<Color> colorEffects = new List<Color>();
	public List<float> addHealthRates = new List<float>();
	/// <summary>
	/// Condition ids looked up through DataManager and applied once in Start.
	/// </summary>
	public string[] startConditions = new string[0];
	#endregion

	#region magic 
	public List<Magic> magicSkills = new List<Magic>();
	public List<UIMagic> activedMagics = new List<UIMagic>();
	#endregion

	public bool doAnimation = true;
	public bool activeEnterMotion = true;
	
	private UnitState _state = UnitState.Enter;
	[SerializeField]
	protected bool isMovable = true;
	public bool isAttackable = true;
	private Team _team = Team.Ally;
	/// <summary>
	/// Setting the team also turns the unit: Ally faces right and any other team faces left.
	/// </summary>
	public Team team { get { if(fixedTeam != Team.None) return fixedTeam; else return _team; } set {
			_team = value;
			if(_team == Team.Ally)
				direction = Vector2.right;
			else
				direction = Vector2.left; 
		}}
	[SerializeField]
	protected Team _targetTeam = Team.Enemy;
	/// <summary>
	/// While confused, the unit seeks the opposite of its configured team; RefreshTarget(true)
	/// reads _targetTeam to bypass this.
	/// </summary>
	public Team targetTeam {
		get {
			if(GetConditions(UnitCondition.Confusion).Count > 0)
				return UnitManager.GetOpponentTeam(_targetTeam);
			return _targetTeam;
		}
		set {
			_targetTeam = value;
		}
	}
	
	#region attack motion
	/// <summary>
	/// Fraction of the attack cycle by which the last hit of a multi-hit attack has landed.
	/// </summary>
	public float attackFinalDelay = 1f;
	// 한번 공격에 들어가는 공격력의 횟수, 타격 개수는 다르지만 이펙트 횟수는 동일하게
	public int attackCount = 1;
	public float minAttackMotionSpeed = 1f;
	public float attackAnimLength = 1f;
	#endregion

	#region move motion 
	/// <summary>
	/// Animator speed per unit of move speed while walking.
	/// </summary>
	public float moveMotionRate = 0.5f;

	public string moveSoundName = string.Empty;
	private bool _isMoving = false;
	/// <summary>
	/// Only units with a move sound react: true plays it looping on the unit's AudioSource and
	/// false stops that source.
	/// </summary>
	public bool isMoving { get { return _isMoving; } set {
			_isMoving = value;
			if(!string.IsNullOrEmpty(moveSoundName)) {
				if(_isMoving) {
					SoundManager.instance.Play(unitAudio, moveSoundName, true);
				} else {
					unitAudio.Stop();
				}
			}
				
		} }
	#endregion
	
	/// <summary>
	/// Non-null for one second after the unit turns while walking; a second reversal during that
	/// second keeps the current facing.
	/// </summary>
	private IEnumerator directionDelay = null;
	
	#region commons
	/// <summary>
	/// Units currently targeting this one, kept by Target and Untarget so RemoveObject can release
	/// them before destruction.
	/// </summary>
	protected List<UIUnit> targettingList = new List<UIUnit>();
	public AudioSource unitAudio;
	#endregion

	/// <summary>
	/// Caches the Animator, transform and AudioSource, adding an AudioSource when none exists,
	/// because Start, the motions and isMoving use them.
	/// </summary>
	void Awake () {
	
		anim = GetComponentInChildren<Animator>();		
		thisTransform = transform;
		unitAudio = GetComponent<AudioSource>();
		if(unitAudio == null)
			unitAudio = gameObject.AddComponent<AudioSource>();
	}
	
	/// <summary>
	/// Three paths. A non-animated unit is frozen on its Idle pose with its shadow hidden. A UI
	/// unit stops here. A battle unit records its position and, when unitInfo is set, resets
	/// damage, builds life, applies start conditions, links coin slots for allies and enters.
	/// </summary>
	void Start () {

		// UI
		if(!doAnimation) {
			ChangeAnimation(UnitState.Idle);
			if(anim != null)
				anim.speed = 0;
			if(shadowObject != null)
				shadowObject.SetActive(false);
			return;
		}
		// Menu units keep their transform untouched and wait for explicit state changes.
		if(inUI)	return;
		
		currPosition = thisTransform.localPosition;
		currLocation = Location.ConvertToLocation(thisTransform.localPosition, true);
		
		// Animation stays paused until ChangeState sets a speed for the new state.
		anim.speed = 0;
		if(unitInfo != null) {

			totalDamage = 0;

			UpdateLife();
			
			for(int i = 0 ; i < startConditions.Length; i++)
			{
				AddCondition(DataManager.instance.GetCondition(startConditions[i]));
			}
	
			// 에너미는 슬롯이 왼쪽방향이 아니므로...
			if(team == Team.Ally) {
				// 슬롯에 등록
				linkedCoinSlots = CoinManager.instance.GetLinkedSlots(unitInfo.no);
				UpdateSlots();
			}

			// Enter plays the grow-in motion and then switches to Idle, which starts the AI loop.
			ChangeState(UnitState.Enter);
		}
	}
	
	/// <summary>
	/// The first call creates the life bar prefab chosen by team, rank, hero flag and boss type,
	/// positions it, and sets life to full. Later calls keep the life ratio: 300 of 1000 becomes
	/// 600 when max life changes to 2000. posUpdate false leaves the bar where the prefab placed
	/// it.
	/// </summary>
	public virtual void UpdateLife(bool posUpdate = true) {
		float currHealthRate = 1f;

		if(!lifeIsInit) {
			if(lifeBar == null) {

				if(team == Team.Ally) {
					if(unitInfo.rank == CoinRank.Legend || this is UIBossUnit) {
						lifeBar = ObjectManager.instance.CreateObject("LegendLifeBar", thisTransform).GetComponent<UIHealthBar>();						
					} else {
						lifeBar = ObjectManager.instance.CreateObject("LifeBar", thisTransform).GetComponent<UIHealthBar>();
					}
				} else {
					if(unitInfo.isHeroUnit) {
						if(unitInfo.rank == CoinRank.Legend || this is UIBossUnit) {
							lifeBar = ObjectManager.instance.CreateObject("PVPLegendLifeBar", thisTransform).GetComponent<UIHealthBar>();
						} else {
							lifeBar = ObjectManager.instance.CreateObject("PVPLifeBar", thisTransform).GetComponent<UIHealthBar>();
						}
					} else if(this is UIBossUnit) {
						lifeBar = ObjectManager.instance.CreateObject("EnemyBossLifeBar", thisTransform).GetComponent<UIHealthBar>();
					} else {
						lifeBar = ObjectManager.instance.CreateObject("EnemyLifeBar", thisTransform).GetComponent<UIHealthBar>();
					}
				}


				if(lifeBar != null) {
					lifeBar.linkedUnit = this;
				}
			}

			// Ally bars, the two listed unit numbers and hero units get a bar raised to 1.2 times
			// the unit height that shows the upgrade level and stays visible when full; other
			// enemies get a bar sized to their width and set right at head height.
			if(posUpdate) {
				if(team == Team.Ally) {
					lifeBar.transform.localPosition += Vector3.up * sizeHeight * 1.2f;
					lifeBar.level = upgradeCount + 1;
					lifeBar.removeIfFull = false;
				} else {
					// 보스인 경우 체력바의 위치는 수정하지 않는다. 특수한 위치명을 사용할 것
					if(unitInfo.no == "Unit000" || unitInfo.no == "Unit900") {
						lifeBar.transform.localPosition += Vector3.up * sizeHeight * 1.2f;
						lifeBar.level = upgradeCount + 1;
						lifeBar.removeIfFull = false;
					} else {
						if (unitInfo.isHeroUnit) {
							lifeBar.transform.localPosition += Vector3.up * sizeHeight * 1.2f;
							lifeBar.level = upgradeCount + 1;
							lifeBar.removeIfFull = false;
						} else {
							lifeBar.SetSize((int)sizeWidth, 10);
							lifeBar.transform.localPosition = Vector3.up * sizeHeight;
						}
					}
				}
			}

			lifeIsInit = true;			
		} else if(maxLife > 0) {
			// The ratio is taken before maxLife changes, so the percentage survives level or
			// factor changes.
			currHealthRate = (float)currLife / maxLife;
		}

		maxLife = unitInfo.GetMaxLife(level);
		// Truncated rather than rounded: 0.3 of 1001 gives 300.
		currLife = (long)(maxLife * currHealthRate);
	}
		
	/// <summary>
	/// Multiplies the current scale of the animator object and the shadow, so repeated calls
	/// compound: 1.5 twice gives 2.25.
	/// </summary>
	public void SetUnitResize(float rate) {
		if(anim != null) {
			anim.transform.localScale = Vector3.Scale(anim.transform.localScale, new Vector3(rate, rate, rate));
		}
		if(shadowObject != null) {
			shadowObject.transform.localScale = Vector3.Scale(shadowObject.transform.localScale, new Vector3(rate, rate, rate));
		}
	}
	
	/// <summary>
	/// Maps a state to the UnitState animator integer and a playback speed. Dead and Destroy share
	/// the Dead animation, Stunned freezes the Damaged clip at 10%, Enter restarts its clip from
	/// the start, and Cast selects its clip through the CastMagic float.
	/// </summary>
	public virtual void ChangeAnimation(UnitState uState) {
		
		switch(uState) {
		case UnitState.Idle:
			anim.SetInteger("UnitState", (int)uState);
			anim.speed = 1f;
			break;
		case UnitState.Walk:
			anim.SetInteger("UnitState", (int)uState);
			anim.speed = unitInfo.moveSpeed * moveMotionRate;
			break;
		case UnitState.Attack:
			anim.SetInteger("UnitState", (int)uState);
			// Speed scales with attack speed so that one swing fits one cycle; Attack overrides it
			// when the speed is below the motion minimum.
			anim.speed = attackSpeed * attackAnimLength;
			break;
		case UnitState.Damaged:
			anim.SetInteger("UnitState", (int)uState);
			anim.speed = 1f;
			break;
		case UnitState.Dead:
		case UnitState.Destroy:
		anim.SetInteger("UnitState", (int)UnitState.Dead);
			anim.speed = 1f;
			break;
			
		case UnitState.Enter:
			anim.SetInteger("UnitState", (int)uState);
			anim.Play("Enter", 0, 0f);
			anim.speed = 1f;
			break;
			
		case UnitState.Stunned:
			anim.SetInteger("UnitState", (int)UnitState.Damaged);
			anim.Play("Damaged", 0, 0.1f);
			anim.speed = 0f;
			break;
			
		case UnitState.Cast:
			anim.SetInteger("UnitState", (int)uState);
			if(castMagic != null) {
				anim.speed = castMagic.castSpeed;
				// The clip index is the magic's position in magicSkills; with duplicates the last
				// match wins, and with no match CastMagic keeps its earlier value.
				for(int i = 0 ; i < magicSkills.Count ; i++) {
					if(magicSkills[i] == castMagic.magicInfo) {
						anim.SetFloat("CastMagic", (float)i);
					}
				}
			}
			break;
		default:
			break;
		}

	}
	
	/// <summary>
	/// Dead and Destroy are final, so later calls are ignored. Otherwise it stops the walking sound
	/// when leaving Walk, records the state (which switches the animation), stops the previous
	/// motion and starts the one for the new state. Motions that call this yield break right after,
	/// since currMotion has already been replaced.
	/// </summary>
	public virtual void ChangeState(UnitState uState) {			
		
		if(state == UnitState.Dead || state == UnitState.Destroy)
			return;
			
		if(state == UnitState.Walk && state != uState)
			isMoving = false;
		
		state = uState;
		
		if(currMotion != null)
			StopCoroutine(currMotion);
		
		// An entry motion cut short leaves the unit at its full scale.
		if(isEnterScaling) {
			isEnterScaling = false;
			thisTransform.localScale = enterScale;
		}
		
		switch(uState) {
		case UnitState.Idle:
			currMotion = Stop();
			StartCoroutine(currMotion);
			break;			
		case UnitState.Walk:
			isMoving = true;
			currMotion = Walk(); 
			StartCoroutine(currMotion);
			break;			
		case UnitState.Attack:
			currMotion = Attack();
			StartCoroutine(currMotion);
			break;			
		// Kill counting and the ally UI update run once, because re-entering Dead is blocked at
		// the top.
		case UnitState.Dead:
			// 죽었을 때 킬 수치 추가
			if(team == Team.Enemy) {
				StageManager.instance.AddKillMonster(unitInfo.no, 1);
			} else if(team == Team.Ally) {
				StageUIManager.realInstance.ChangeUnitState(unitInfo, upgradeCount + 1, false);
			}
			
			currMotion = Die();
			StartCoroutine(currMotion);
			break;
			
		case UnitState.Enter:
			currMotion = Enter();
			StartCoroutine(currMotion);
			break;
		case UnitState.Damaged:
			currMotion = Damaged();
			StartCoroutine(currMotion);
			break;
			
		case UnitState.Stunned:
			currMotion = Stunned();
			StartCoroutine(currMotion);
			break;
			
		case UnitState.Cast:
			currMotion = Cast();
			StartCoroutine(currMotion);
			break;
		case UnitState.Destroy:
			currMotion = Destroyed();
			StartCoroutine(currMotion);
			break;			
		// An unlisted state leaves no motion running.
		default:
			currMotion = null;
			break;
		}
	}
	
	// motions
	protected virtual IEnumerator Stop() {		
		// The Idle loop checks every 0.1 s: it attacks if a target is in range, otherwise walks if
		// a direction toward a target or a roaming direction exists. Menu units simply stand.
		if(inUI)	yield break;
		
		while(state == UnitState.Idle) {
			if(RefreshTarget() && IsAttackable(target)) {
				ChangeState(UnitState.Attack);
				yield break;
			}

			if(RefreshNextPosition() != Vector3.zero) {
				ChangeState(UnitState.Walk);
				yield break;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// In a menu the walk lasts 3.4 / moveSpeed seconds (1.7 s at speed 2) and then returns to
	/// Idle. In battle each frame switches to Attack when a target is in range or to Idle when no
	/// direction remains, and otherwise moves, at half speed while no target is held.
	/// </summary>
	protected virtual IEnumerator Walk() {
		
		if(inUI)	
		{
			yield return new WaitForSeconds(3.4f / moveSpeed);
			ChangeState(UnitState.Idle);
			yield break;
		}
		
		Vector3 nextDirection = RefreshNextPosition();
		while(state == UnitState.Walk) {


			if(RefreshTarget() && IsAttackable(target)) {
				nextDirection = Vector3.zero;
				ChangeState(UnitState.Attack);
				yield break;
			}

			if(nextDirection == Vector3.zero){
				ChangeState(UnitState.Idle);
				yield break;
			}
			
			// A reversal starts a one-second lock while allowing the turn; another reversal during
			// the lock keeps the current facing.
			if(nextDirection.x != direction.x) {
				if(directionDelay != null) {
					nextDirection = (Vector3)direction;
				} else {
					directionDelay = DirectionDelay (1f);
					StartCoroutine(directionDelay);
				} 
			}
			
			if(target != null) {
				Move(nextDirection, moveSpeed);												
			} else {
				Move(nextDirection, moveSpeed * 0.5f);												
			}
			
			yield return null;
			nextDirection = RefreshNextPosition();
		
		}
	}
	protected IEnumerator DirectionDelay(float delay) {
		yield return new WaitForSeconds(delay);
		directionDelay = null;
	}
	
	/// <summary>
	/// Returns a unit vector along x toward the target, or zero when the unit cannot move, is
	/// already in range while its attacks are off, or would step into a blocked cell. With no
	/// target it asks the map for a roaming direction.
	/// </summary>
	protected virtual Vector3 RefreshNextPosition() {
		if( !GetMovable() )
			return Vector3.zero;
	
		if(target == null)
			RefreshTarget();
		
		if(target == null)
			return UIBattleMap.instance.GetRoamingDirection(this);
		
		// A unit with attacks disabled still halts at attack range: the flag is raised briefly so
		// IsAttackable runs its range check, then restored to false.
		if(!isAttackable) {
			isAttackable = true;
			if(IsAttackable(target)) {
				isAttackable = false;
				return Vector3.zero;
			}		
			isAttackable = false;
		}
		
		Vector3 nextPosition = new Vector3(target.currPosition.x, currPosition.y, currPosition.z);
		Vector3 nextDirection = (nextPosition - currPosition).normalized;
		
		if( CheckMovableDirection(nextDirection))
			return nextDirection;
		else 
			return Vector3.zero;		
	}
	
	/// <summary>
	/// Probes the cell one Location.scaleMap.x ahead in position units; zero vectors are rejected.
	/// </summary>
	public bool CheckMovableDirection(Vector3 drct) {
		if(drct.magnitude == 0f)
			return false;
		
		drct = drct.normalized;

		Location nextLocation = Location.ConvertToLocation(currPosition + drct * Location.scaleMap.x, true);
		if(UIBattleMap.instance.IsBlockingLocation(this, nextLocation))
			return false;	
		
		return true;
	}
	
	/// <summary>
	/// Steps by direction * speed * deltaTime converted to map scale, then resyncs currPosition and
	/// currLocation and may take camera focus. Returns false without moving when the current cell
	/// is off the map, when speed is not positive (it only turns), or when a non-animated step is
	/// tried while sinking.
	/// </summary>
	public bool Move(Vector3 moveDirection, float moveSpeed, bool withAni = true, bool withDirection = true) {

		if(!UIBattleMap.instance.CheckLocationIsInMap(currLocation, false))
			return false;
		
		if(moveSpeed <= 0f) {
			// 애니메이션 은 좌우 방향이 바뀌었을 때 에니메이션 방향이 변경되지 않는 문제 해결
			this.direction = moveDirection;

			return false;
		}

		if(withAni) {
			anim.speed = moveSpeed * moveMotionRate;
		} else {
			if(isSinking)
				return false;
		}
		
		if(withDirection) {
			this.direction = moveDirection;
		}
		thisTransform.localPosition += Location.ConvertToPositionScale(moveDirection * moveSpeed * Time.deltaTime);
		currPosition = thisTransform.localPosition;
		currLocation = Location.ConvertToLocation(currPosition, false);
		CheckCameraPosition();
		return true;
	}
	
	/// <summary>
	/// With auto view on, an ally right of the camera takes focus, and an enemy left of the camera
	/// takes it only when no unit has focus.
	/// </summary>
	public void CheckCameraPosition() {
		if(UIBattleMap.instance.autoView) {
			if(team == Team.Ally) {
				if(UIBattleMap.instance.GetCameraPosition().x < currPosition.x) {
					UIBattleMap.instance.focusUnit = this;
				}
			} else {
				if(UIBattleMap.instance.GetCameraPosition().x > currPosition.x) {
					if(UIBattleMap.instance.focusUnit == null)
						UIBattleMap.instance.focusUnit = this;
				}
			}
		}
	}
	
	/// <summary>
	/// In range when the horizontal cell gap, after subtracting both units' extra sizes, is at most
	/// attackRange + addRange; rows are ignored here. Cells 10 and 4 with sizes 1 and 2 give a gap
	/// of 3, so range 3 reaches.
	/// </summary>
	public virtual bool IsAttackable(UIUnit atkTarget, float addRange = 0f) {
		if(atkTarget == null || !isAttackable)
			return false;
		
		if(atkTarget.state == UnitState.Dead || atkTarget.state == UnitState.Destroy)
			return false;

		if(GetLocationDifference(atkTarget).x <= unitInfo.attackRange + addRange)
			return true;
		
		
		return false;
	}
	
	/// <summary>
	/// The result can be negative when the units overlap, which still counts as in range.
	/// </summary>
	public Location GetLocationDifference(UIUnit otherUnit) {
		return new Location(
			Mathf.Abs (otherUnit.currLocation.x - currLocation.x) - (int)unitAddLocSize.x - (int)otherUnit.unitAddLocSize.x, 
			Mathf.Abs (otherUnit.currLocation.y - currLocation.y) - (int)unitAddLocSize.y - (int)otherUnit.unitAddLocSize.y);
	}
	
	protected virtual IEnumerator Attack() {

		// A menu preview plays one swing at no less than minAttackMotionSpeed and returns to Idle.
		if(inUI)	
		{
			float currAtkSpeed = attackSpeed;
			float attackTime;
			if (currAtkSpeed < minAttackMotionSpeed) {
				anim.speed = minAttackMotionSpeed * attackAnimLength;
				attackTime = 1f / minAttackMotionSpeed;
			} else {
				anim.speed = currAtkSpeed * attackAnimLength;
				attackTime = 1f / currAtkSpeed;
			}
			yield return new WaitForSeconds(attackTime);
			ChangeState(UnitState.Idle);
			yield break;
		}
		
		// Each cycle lasts 1 / attackSpeed seconds. Below minAttackMotionSpeed the swing runs at
		// the minimum speed and the spare time is spent idle, split by attackStartDelayRate: speed
		// 0.5, minimum 1 and rate 0.25 give a 1 s swing with 0.25 s idle before it and 0.75 s
		// after.
		while(state == UnitState.Attack) {
			
			float currAtkSpeed = attackSpeed;
			float attackTime;
			if(currAtkSpeed < minAttackMotionSpeed) {
				attackTime = 1f / minAttackMotionSpeed;
				float remainTime = (1f / currAtkSpeed) - attackTime;
				ChangeAnimation(UnitState.Idle);
				yield return new WaitForSeconds(remainTime * attackStartDelayRate);
				ChangeAnimation(UnitState.Attack);
			} 

			// The target is rechecked after the idle wait; if neither it nor a fresh nearest unit
			// is in range, the unit returns to Idle.
			if(!IsAttackable(target)) {
				RefreshTarget();
				if(!IsAttackable(target)) {
					ChangeState(UnitState.Idle); 
					yield break;
				}
			}

			// 애니메이션이 처음으로 돌아가도록
			anim.Play("Attack", 0, 0f);

			// 공격 속도를 갱신
			currAtkSpeed = attackSpeed;
				
			// Attack speed is read again because conditions may have changed during the wait.
			if(currAtkSpeed < minAttackMotionSpeed) {
				anim.speed = minAttackMotionSpeed * attackAnimLength;
				attackTime = 1f / minAttackMotionSpeed;
			} else {
				anim.speed = currAtkSpeed * attackAnimLength;
				attackTime = 1f / currAtkSpeed;
			}
			
			// 방향 정리
			if(target != null) {
				direction = new Vector2(target.currPosition.x - currPosition.x, 0f).normalized;
			} 

			// Hits are spread over the cycle: with a 1 s cycle, attackDelay 0.3, attackFinalDelay
			// 0.9 and attackCount 3, the interval is (0.9 - 0.3) / 2 = 0.3, so hits land at 0.3,
			// 0.6 and 0.9 s.
			float attackDelayTime = attackDelay * attackTime; 

			float attackInterval = 0;
			if(attackCount > 1) {
				attackInterval = (attackFinalDelay * attackTime - attackDelayTime) / (attackCount - 1);
			}
			float allInterval = attackInterval * attackCount;
		
			// 공격 방식 정의
			// 한 공격에 들어가는 타수, attackInterval에는 애니메이션 시간을 타수로 나눈 값을 넣어줌. 
			yield return new WaitForSeconds(attackDelayTime);
			
			// One extra cell of range is allowed at hit time, and location-based attacks fire even
			// with no target in range; only the first hit plays the sound.
			if(IsAttackable(target, 1f) || attackType == AttackType.Location || attackType == AttackType.LocationProjectile)
				DoAttack(true);	
							
			for(int i = 1 ; i < attackCount ; i++) {
				yield return new WaitForSeconds(attackInterval);
				if(IsAttackable(target, 1f) || attackType == AttackType.Location || attackType == AttackType.LocationProjectile)
					DoAttack(false);
			}
			
			// 두번째 애니메이션 시간
			yield return new WaitForSeconds(attackTime - attackDelayTime - allInterval);
				
			// The rest of the idle share follows the swing, then the attack clip is restored at
			// the minimum speed for the next cycle.
			if(currAtkSpeed < minAttackMotionSpeed) {
				float remainTime = (1f / currAtkSpeed) - attackTime;
				ChangeAnimation(UnitState.Idle);
				yield return new WaitForSeconds(remainTime * (1f - attackStartDelayRate));
				ChangeAnimation(UnitState.Attack);
				anim.speed = minAttackMotionSpeed * attackAnimLength;
			}

		}
		
	}
	
		/// <summary>
		/// Instant attacks spawn the unit's attack effect on each target, or deal damage directly
		/// when it has none; area types hit every unit that FindAttackUnits returns. Projectile
		/// fires at the target, and the Location types aim attackLocation cells ahead in the facing
		/// direction: (3, 0) facing left from cell (10, 2) aims at (7, 2).
		/// </summary>
		public virtual void DoAttack(bool playSound) {
			// 공격 효과음 같은 경우 턴당 한번만 성공적으로 재생되도록 해야할 수 있음.
			if(playSound)
				SoundManager.instance.Play(unitAudio, attackSoundName, false);


			if(attackType == AttackType.Instant) {
				if(attackAreaType == AreaType.OneTarget) {
					if(!string.IsNullOrEmpty(unitInfo.attackObjectId)) {
						EffectManager.instance.CreateTargetEffect(unitInfo.attackObjectId, this, target);
					} else {
						target.SetDamage(this, attackDamage, unitInfo.type, elementRate);
					}
				} else {
					List<UIUnit> targetList = FindAttackUnits();
					for(int i = 0 ; i < targetList.Count ; i++) {
						if(!string.IsNullOrEmpty(unitInfo.attackObjectId)) {
							EffectManager.instance.CreateTargetEffect(unitInfo.attackObjectId, this, targetList[i]);
						} else {
							targetList[i].SetDamage(this, attackDamage, unitInfo.type, elementRate);
						}
					}
				}
			} else if(attackType == AttackType.Projectile) {
				// 투사체 
				EffectManager.instance.CreateProjectile(this, projectilePosition, target);
			} else if(attackType == AttackType.Location) {						
				Location targetLocation = new Location((int)(attackLocation.x * direction.x) + currLocation.x, (int)attackLocation.y + currLocation.y);
				if(!string.IsNullOrEmpty(unitInfo.attackObjectId)) {
					EffectManager.instance.CreateLocationEffect(this, targetLocation, null);
				} else {
					List<UIUnit> targetList = FindUnitsByArea(targetTeam, targetLocation, attackAreaType, attackArea);
					for(int i = 0 ; i < targetList.Count ; i++) {
						targetList[i].SetDamage(this, attackDamage, unitInfo.type, elementRate);
					}
				}
			} else if(attackType == AttackType.LocationProjectile) {						
				Location targetLocation = new Location((int)(attackLocation.x * direction.x) + currLocation.x, (int)attackLocation.y + currLocation.y);
				// 투사체 
				EffectManager.instance.CreateProjectile(this, projectilePosition, targetLocation);
			}
		}
		
		/// <summary>
		/// Centred on the current target's cell, so a target must be set.
		/// </summary>
		protected virtual List<UIUnit> FindAttackUnits() {
			return FindUnitsByArea(targetTeam, target.currLocation, attackAreaType, attackArea);
		}
		
		/// <summary>
		/// Untargettable units take nothing. Otherwise the damage is scaled by element types, the
		/// first shield absorbs what it can, effects are shown, the attacker is healed by
		/// lifesteal, and life is reduced or the unit dies. Returns the damage that reached life.
		/// </summary>
		public virtual long SetDamage(UIUnit atkUnit, long damage, ElementType dmgType = ElementType.None, float atkElementRate = 0f, bool withEffect = true) {			
			if(!isTargettable)
				return 0;
			
			
			long myDamage = Commons.ComputeTypeDamage(damage, dmgType, unitInfo.type, atkElementRate);
			
			string valueEffectType = string.Empty;
			
			// Effect prefix: Add when element scaling raised the damage, Reduce when it lowered
			// it, and empty otherwise, giving AddDamage, ReduceDamage or plain Damage.
			if(myDamage > damage) {
				valueEffectType = "Add";
			} else if(myDamage < damage) {
				valueEffectType = "Reduce";
			}
			
			// Shield Condition 방어막 처리
			List<UICondition> shieldConditions = GetConditions(UnitCondition.Shield); 
			// Only the first active shield is consulted, and its value is read before Use. A
			// shield holding at least the damage, or a negative value, absorbs it all and 0 is
			// returned; otherwise its value is subtracted, so shield 40 against 100 lets 60
			// through.
			if(shieldConditions.Count > 0) {
				long shieldValue = (long)shieldConditions[0].GetValue();
				shieldConditions[0].Use(myDamage);
				
				// 줄어들지 않음
				if(shieldValue >= myDamage || shieldValue < 0) {
					if(withEffect) 
						EffectManager.instance.CreateEffect("ShieldDamage", labelPosition, myDamage.ToString("F0"));
					return 0;
				}

				if(withEffect) 
					EffectManager.instance.CreateEffect("ShieldDamage", labelPosition, shieldValue.ToString("F0"));

				myDamage -= shieldValue;
			}

			// 적 유닛만 속성에 맞는 공격 애니메이션
			if(team == Team.Enemy && dmgType != ElementType.None && dmgType != ElementType.Undefined && withEffect) {
				EffectManager.instance.CreateTargetEffect("Hit" + dmgType.ToString() + "Effect", this, this);
			}
			if(withEffect) {
				EffectManager.instance.CreateEffect(valueEffectType + "Damage", labelPosition, myDamage.ToString("F0"));
			}

			// Lifesteal heals the attacker by the condition value times the damage left after
			// shields, rounded up: 0.2 of 60 heals 12.
			if(atkUnit != null && atkUnit.isTargettable) {
				UICondition vampire = atkUnit.GetCondition(UnitCondition.Vampire);
				if(vampire != null) {
					atkUnit.SetHeal(Mathf.CeilToInt(myDamage * vampire.GetValue()));
				}
			}
			
			// Kill 모션 변경
			if(myDamage >= currLife) {

				// An undead unit survives a lethal hit by gaining one maxLife: 30 life hit for 50
				// with max 200 ends at 30 + 200 - 50 = 180. Otherwise the damage is capped at the
				// remaining life, so totalDamage and the return value count only what was there.
				if(isUndead) {
					totalDamage += myDamage;
					currLife = currLife + maxLife - myDamage;
					// 업데이트 슬롯
					UpdateSlots();		
				} else {
					myDamage = currLife;

					totalDamage += myDamage;
					currLife = 0;
					ChangeState(UnitState.Dead);
				}
			}
			else {
				totalDamage += myDamage;
				currLife -= myDamage;
				// 업데이트 슬롯
				UpdateSlots();		
			}

			return myDamage;
		}
		
		/// <summary>
		/// Dead, destroyed or full units are left alone. Otherwise the uncapped amount is shown and
		/// life rises to at most maxLife: 950 of 1000 healed by 100 shows 100 and ends at 1000.
		/// </summary>
		public void SetHeal(long heal, bool withValue = true) {

			if(state != UnitState.Dead && state != UnitState.Destroy && currLife < maxLife) {
				if(withValue)
					EffectManager.instance.CreateEffect("Heal", labelPosition, heal.ToString("F0"));
				
				if(currLife + heal > maxLife) {
					currLife = maxLife;
				}
				else {
					currLife += heal;
				}
				
				// 업데이트 슬롯
				UpdateSlots();		
			}
		}
		
		/// <summary>
		/// The hit reaction lasts upgradeRate seconds (0.3) before returning to Idle.
		/// </summary>
		protected virtual IEnumerator Damaged() {
			
			yield return new WaitForSeconds(upgradeRate);
			ChangeState(UnitState.Idle);
		}
		
		/// <summary>
		/// True goes through Dead, which counts kills and updates the stage UI; false goes through
		/// Destroy, which does neither. Both remove the unit after one second.
		/// </summary>
		public void Kill(bool isKilled = true) {
			if(isKilled) {
				ChangeState(UnitState.Dead);
			}
			else {
				ChangeState(UnitState.Destroy);
			}
		}
		
		/// <summary>
		/// Conditions are cleared and slots refreshed first; after one second for the death
		/// animation the unit removes itself.
		/// </summary>
		protected virtual IEnumerator Die() {	
			
			RemoveAllConditions();
			UpdateSlots();
	
			// 죽는 모션 정리...할 경우 죽는 모션의 시간을 일단 1초라고 가정
			yield return new WaitForSeconds(1f);
	
			RemoveObject();
		}	

		protected virtual IEnumerator Destroyed() {			
			RemoveAllConditions();
			UpdateSlots();
			
			// 죽는 모션 정리...할 경우 죽는 모션의 시간을 일단 1초라고 가정
			yield return new WaitForSeconds(1f);
			
			RemoveObject();
		}	

		/// <summary>
		/// Grows the unit from zero to its scale over one second. The scale is kept in enterScale
		/// so that ChangeState can restore it if another state interrupts.
		/// </summary>
		protected virtual IEnumerator Enter() {			
			if(activeEnterMotion) {
				Vector3 orgScale = thisTransform.localScale;
				enterScale = orgScale;
				isEnterScaling = true;
				float t = 0f;
				while(t < 1f) {
					thisTransform.localScale = orgScale * t;
					yield return null;
					t += Time.deltaTime;				
				}
				thisTransform.localScale = orgScale;
			}
			ChangeState(UnitState.Idle);
		}
		
		/// <summary>
		/// Stun has no motion of its own; the unit leaves it when the last Stunned condition is
		/// removed.
		/// </summary>
		protected virtual IEnumerator Stunned() {	
			yield break;
		}
	
	#region Skill
	/// <summary>
	/// Stores the magic for Cast and ChangeAnimation, then switches state; returns false when
	/// isCastable refuses.
	/// </summary>
	public bool CastSkill(UIMagic magic) {
		if(isCastable) {
			castMagic = magic;
			ChangeState(UnitState.Cast);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The magic fires after castTime * castDelay seconds and the unit stays in Cast for the rest:
	/// castTime 2 with castDelay 0.25 fires at 0.5 s and returns to Idle at 2 s. The menu preview
	/// never fires it.
	/// </summary>
	protected virtual IEnumerator Cast() {
		if(inUI) {
			yield return new WaitForSeconds(castMagic.magicInfo.castTime);
			ChangeState(UnitState.Idle);		
			yield break;
		}
		float castTime = castMagic.magicInfo.castTime;
		float castDelay = castTime * castMagic.castDelay;
		yield return new WaitForSeconds(castDelay);
		castMagic.PlayMagic();
		yield return new WaitForSeconds(castTime - castDelay);
		castMagic = null;
		ChangeState(UnitState.Idle);
	}
	#endregion
	
	#region force movement
	/// <summary>
	/// Immune units refuse and spend a use of their ImmuneDebuff condition if they have one.
	/// Otherwise the push starts unless the unit is already forced or sinking. True means only that
	/// the coroutine started, since ForceMove can still cancel.
	/// </summary>
	public bool ForceMovement(Location moveLoc, float durationTime) {
		if(isImmune) {
			UICondition immuneDebuff = GetCondition(UnitCondition.ImmuneDebuff);
			if(immuneDebuff != null) immuneDebuff.Use(0);
			return false;
		}		
		if(!isForced && !isSinking) 
		{
			StartCoroutine(ForceMove(moveLoc, durationTime));
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Knockback arc: the unit is stunned for the duration, slides along moveLoc with a
	/// decelerating speed, and hops under gravity until it drops back to its starting height. The
	/// slide stops early at the map edge. Afterwards the cell is snapped to the intended column
	/// unless the edge stopped it, then pulled back inside the map if needed.
	/// </summary>
	protected virtual IEnumerator ForceMove(Location moveLoc, float durationTime) {
		if(state != UnitState.Dead && state != UnitState.Destroy && isMovable) {
			isForced = true;
			
			float gravity = -500f;
			float acc = -500f;
			
			// 이동으로 인해 눈덩이 효과 (움직이는 동안 기절)
			if(AddCondition(UnitCondition.Stunned, durationTime) == null) {
				// A rejected stun, for example under debuff immunity, cancels the push.
				isForced = false;
				yield break;
			}
			
			Vector3 movePos = Location.ConvertToPositionScale(moveLoc);
			movePos.z = 0f;
			Vector3 moveDirection = movePos.normalized;

			// Start speeds are chosen so the slide covers the distance exactly and the hop lands
			// at 90% of the duration: 300 units over 1 s starts at 300 + 250 = 550 and slows by
			// 500 per second, covering 550 - 250 = 300.
			float upSpeed = -gravity * durationTime  * 0.45f;
			float speed = Vector3.Magnitude(movePos) / durationTime - acc * durationTime * 0.5f;

			bool isMoving = true;
			
			Vector3 orgPos = currPosition;

			int finalLocX = currLocation.x + moveLoc.x;
			float t = 0f;
			while(t < durationTime) {
	
				if(isMoving) {
					Location targetLoc = Location.ConvertToLocation(currPosition + moveDirection * Location.scaleMap.x, true);
					if(!UIBattleMap.instance.CheckLocationIsInMap(targetLoc, false))	{
						isMoving = false;
					} else {
						thisTransform.localPosition += moveDirection * speed * Time.deltaTime;
					}
				}
				
				thisTransform.localPosition += Vector3.up * upSpeed * Time.deltaTime;
				// Below the start height the unit is pinned there and stops rising or falling.
				if(currPosition.y < orgPos.y) {
					thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, orgPos.y, thisTransform.localPosition.z);
					upSpeed = 0f;
					gravity = 0f;
				} else {
					upSpeed += gravity * Time.deltaTime;
				}
				
				speed += acc * Time.deltaTime;
				
				currPosition = thisTransform.localPosition;
				// Only the column is tracked in flight, so the row stays fixed while the hop
				// changes the height.
				currLocation.x = Location.ConvertToLocation(currPosition, true).x;

				yield return null;
				t += Time.deltaTime;
			}		
			currLocation = Location.ConvertToLocation(currPosition, true);
			
			// When the slide stopped early at the edge, the shorter distance is kept.
			if(currLocation.x != finalLocX && isMoving) {
				currLocation.x = finalLocX;
				thisTransform.localPosition = Location.ConvertToPosition(currLocation);
				currPosition = thisTransform.localPosition;
			}
			
			if(!UIBattleMap.instance.CheckLocationIsInMap(currLocation, false)) {
				currLocation = UIBattleMap.instance.MoveLocationInMap(currLocation);
				thisTransform.localPosition = Location.ConvertToPosition(currLocation);
				currPosition = thisTransform.localPosition;
			}
			
			isForced = false;
		}
	}

	#endregion
	
	#region condition
	/// <summary>
	/// Creates the condition, vets it through _AddCheckCondition (a rejected one is destroyed
	/// there), attaches the effect, and starts it with the duration.
	/// </summary>
	public UICondition AddCondition(UnitCondition condType, float duration, MonoBehaviour effect = null) {

		UICondition newCondition = UnitManager.instance.CreateCondition(condType, this);
		newCondition = _AddCheckCondition(newCondition);

		if(newCondition == null)
		{
			return null;
		}
		
		newCondition.targetUnit = this;
		newCondition.linkedEffect = effect;
		conditions.Add(newCondition);
		newCondition.Init(duration);
		
		return newCondition;
	}
	/// <summary>
	/// For a ready-made condition: a rejected one is not destroyed here, and Init is not called.
	/// </summary>
	public UICondition AddCondition(UICondition cond) {
		cond = _AddCheckCondition(cond, false);
		
		if(cond == null)
		{
			return null;
		}
		cond.targetUnit = this;
		
		conditions.Add(cond);
		
		return cond;
	}
	/// <summary>
	/// Builds the condition from the data's type name and initializes it from that record.
	/// </summary>
	public UICondition AddCondition(Condition cond) {
		UICondition newCondition = UnitManager.instance.CreateCondition(cond.condType.ToString(), this);
		newCondition = _AddCheckCondition(newCondition);
		
		if(newCondition == null)
		{
			return null;
		}
		
		newCondition.targetUnit = this;
		
		conditions.Add(newCondition);
		
		newCondition.Init(cond);
		
		return newCondition;
	}

	/// <summary>
	/// With remove true, a rejected condition is destroyed and null is returned. With remove false,
	/// a rejected condition is not destroyed and null is returned, so the caller keeps ownership.
	/// </summary>
	protected virtual UICondition _AddCheckCondition(UICondition condObj, bool remove = true) {

		// 오브젝트가 없으면
		if(condObj == null)
			return null;
		
		// 오브젝트가 디버프 상태이고, 디버프 면역인 경우
		if(condObj.IsDebuff() && CheckCondition(UnitCondition.ImmuneDebuff)) {
			// Rejecting a debuff spends a use of the first immunity condition.
			UICondition immuneDebuff = GetConditions(UnitCondition.ImmuneDebuff)[0];
			if(immuneDebuff.condType == UnitCondition.ImmuneDebuff)
				immuneDebuff.Use(0);
			
			if(remove)
				condObj.Remove();
			return null;
		}

		// Non-single conditions stack freely. For a single condition already present, a longer new
		// duration wins: if it is the same object it is re-initialized and null is returned so it
		// is not added twice, and otherwise the old one is removed and the new one returned. A
		// permanent (-1) or longer-lasting present condition rejects the new one.
		List<UICondition> expCond = GetConditions(condObj.condType);
		if(expCond.Count == 0 || !expCond[0].isSingle)
			return condObj;


		if(expCond[0].remainTime != -1 && expCond[0].remainTime < condObj.duration) {
			if(expCond[0] == condObj) {
				expCond[0].Init(condObj.duration);
				condObj = null;
			} else {
				expCond[0].Remove();
			}
			return condObj;
		}

		if(remove)
			condObj.Remove();

		return null;
		
	}
	
	/// <summary>
	/// Builds a new list on each call, so callers can keep it while conditions change.
	/// </summary>
	public List<UICondition> GetConditions(UnitCondition cond) {
		
		List<UICondition> retConds = new List<UICondition>();
		
		for(int i = 0 ; i < conditions.Count ; i++) {
			if(conditions[i].IsActive(cond))
				retConds.Add(conditions[i]);
		}
		
		return retConds;
	}
	public UICondition GetCondition(UnitCondition cond) {

		for(int i = 0 ; i < conditions.Count ; i++) {
			if(conditions[i].IsActive(cond))
				return conditions[i];
		}
		
		return null;
	}
	public bool CheckCondition(UnitCondition cond) {
		for(int i = 0 ; i < conditions.Count; i++) {
			if(conditions[i].IsActive (cond))
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The unit leaves Stunned only when no Stunned condition remains, so overlapping stuns keep it
	/// frozen.
	/// </summary>
	public void _RemoveCondition(UICondition cond) {
		conditions.Remove (cond);

		// 조건에 의해 스텐을 당했을 경우
		if(state == UnitState.Stunned && cond.condType == UnitCondition.Stunned && !CheckCondition(UnitCondition.Stunned)) {
			ChangeState(UnitState.Idle);
		}
	}
	
	/// <summary>
	/// Iterates from the end so the loop stays valid if Remove drops entries from the list.
	/// </summary>
	public void RemoveAllConditions() {
	
		for(int i = conditions.Count - 1 ; i >= 0 ; i--) {
				conditions[i].Remove();
		}

		// 상태이상에 의해 스턴상태 했을 경우
		if(state == UnitState.Stunned) {
			ChangeState(UnitState.Idle);
		}
	}
		   
	/// <summary>
	/// Only debuffs are removed; a stunned unit is then set back to Idle.
	/// </summary>
	public void RemoveAllDebuffs() {
		for(int i = conditions.Count - 1 ; i >= 0 ; i--) {
			if(conditions[i].IsDebuff())
				conditions[i].Remove();
		}

		// 상태이상에 의해 스턴상태 했을 경우
		if(state == UnitState.Stunned) {
			ChangeState(UnitState.Idle);
		}
	}

	/// <summary>
	/// A positive duration tints for that long, then restores the newest remaining tint or white;
	/// otherwise the tint stays until RemoveColorEffect. Nothing happens without a skeleton.
	/// </summary>
	public void SetColorEffect(Color color, float duration = -1f) {
		StartCoroutine(_SetColorEffect(color, duration)); 
	}

	private IEnumerator _SetColorEffect(Color color, float duration = -1f) {
		if(skeleton != null) {
			colorEffects.Add(color);
			skeleton.SetColor(color);
			
			if(duration > 0)
				yield return new WaitForSeconds(duration);
			else
				yield break;
			
			colorEffects.Remove(color);
			
			
			if(colorEffects.Count > 0)
				skeleton.SetColor(colorEffects[colorEffects.Count -1]);
			else
				skeleton.SetColor(Color.white);
		}
	}
	/// <summary>
	/// Pushes a tint onto the stack; RemoveColorEffect then shows the newest remaining one. Both
	/// need a skeleton.
	/// </summary>
	public void AddColorEffect(Color color){
		colorEffects.Add(color);
		skeleton.SetColor(color);
	}
	public void RemoveColorEffect(Color color){
		colorEffects.Remove(color);
		if(colorEffects.Count > 0)
			skeleton.SetColor(colorEffects[colorEffects.Count -1]);
		else
			skeleton.SetColor(Color.white);
	}
	
	/// <summary>
	/// A walking unit is stopped at once, and Idle re-evaluates movement on its next check.
	/// </summary>
	public void SetMovable(bool movable = true) {
		isMovable = movable;
		if(state == UnitState.Walk)
			ChangeState(UnitState.Idle);
	}
	
	/// <summary>
	/// Also false while a move factor of 0 sits in addMoveRates.
	/// </summary>
	public bool GetMovable() {
		if(!isMovable)
			return false;
		if(moveRate == 0f)
			return false;
		return true;
	}
	#endregion

	#region About Battle & AI
	
	// set target
	public virtual bool RefreshTarget(bool ignoreConfusion = false) {
		// Picks the nearest unit of the target team, swaps target registrations only when it
		// changes, and turns to face a new target; returns whether any target exists.
		// ignoreConfusion searches the configured team even while confused.
		UIUnit findUnit = null;
		
		if(ignoreConfusion) {
			findUnit = FindNearestUnit(_targetTeam);
		} else {
			findUnit = FindNearestUnit(targetTeam);
		}
		
		if(findUnit == null) {
			if(target != null) 
				Untarget();

			return false;
		}
		
		if(target == findUnit)
			return true;
		if(target != null) 
			Untarget();
		
		Target(findUnit);
		if(findUnit.currPosition.x - currPosition.x >= 0) {
			direction = Vector2.right;
		} else {
			direction = Vector2.left;
		}

		return true;
	}
	/// <summary>
	/// Target and Untarget keep both sides in sync: the target's targettingList holds the units
	/// attacking it.
	/// </summary>
	public void Target(UIUnit unit) { 
		unit.Targetted(this);
		target = unit;
	} 
	public void Untarget() {
		target.Untargetted(this);
		target = null;
	}
	public void Targetted(UIUnit unit) {
		targettingList.Add(unit);
	}
	public void Untargetted(UIUnit unit) {
		targettingList.Remove(unit);
	}
	/// <summary>
	/// Linear search by horizontal gap. If the first entry is this unit it is replaced by the next
	/// one, and this unit is never returned; ties keep the earlier unit.
	/// </summary>
	public UIUnit FindNearestUnit(Team findTeam) { 
		Team[] findTeams = GetTargetTeams(findTeam);
		
		List<UIUnit> findUnitList;
		
		if(!isMelee) {
			findUnitList = UnitManager.instance.GetUnitList(findTeams, -1, true);
		} else {
			findUnitList = UnitManager.instance.GetUnitList(findTeams, currLocation.y, true);
		}
		
		// find nearest enemy
		UIUnit findUnit = null;		
		if(findUnitList.Count > 0) {
			findUnit = findUnitList[0];
			float findDistance = GetUnitDistance(findUnitList[0]);
			for(int i = 1 ; i < findUnitList.Count ; i++) {
				float currDistance = GetUnitDistance(findUnitList[i]);
				
				if(findUnit == this || (currDistance < findDistance && findUnitList[i] != this)) {	// 자기자신은 제외
					findUnit = findUnitList[i];
					findDistance = currDistance;
				}
			}
		
		}
		
		if(findUnit == this)
			findUnit = null;
		return findUnit;
	}
	/// <summary>
	/// Ally and Enemy are resolved relative to this unit's team; any other value gives null.
	/// </summary>
	public Team[] GetTargetTeams(Team findTeam) {
		Team[] findTeams = null;
		if(findTeam == Team.Ally) {
			findTeams = UnitManager.GetAllyTeams(team);
		} else if (findTeam == Team.Enemy) {
			findTeams = UnitManager.GetEnemyTeams(team);
		}
		
		return findTeams;
	}
	
	/// <summary>
	/// Horizontal position gap minus both units' extra sizes converted to position units, floored
	/// at 0.
	/// </summary>
	public float GetUnitDistance(UIUnit targetUnit) {
		float distance = Mathf.Abs(currPosition.x - targetUnit.currPosition.x) - Location.ConvertToPositionScaleX(targetUnit.unitAddLocSize.x + unitAddLocSize.x);
		if(distance < 0f)
			return 0f;
		return distance;
	}
	
	protected List<UIUnit> FindUnitsByArea(Team findTeam, Location targetLoc, AreaType areaType, Vector2 locArea) {
		Team[] teams = GetTargetTeams(findTeam);		
		
		return UnitManager.instance.GetUnitListByArea(teams, targetLoc, areaType, locArea, false);
	}

	/// <summary>
	/// The unit is outside only when its whole span (cell plus or minus extra size) lies beyond one
	/// side of the rectangle, and touching an edge counts as inside. Cell x 5 with size 1 against
	/// xMin 7 spans 4 to 6 and is outside.
	/// </summary>
	public bool ExistsLocationRect(Rect locRect) {

		if(currLocation.x - unitAddLocSize.x <= locRect.xMin && currLocation.x + unitAddLocSize.x < locRect.xMin)
			return false;

		if(currLocation.x + unitAddLocSize.x >= locRect.xMax && currLocation.x - unitAddLocSize.x > locRect.xMax)
			return false;

		if(currLocation.y - unitAddLocSize.y <= locRect.yMin && currLocation.y + unitAddLocSize.y < locRect.yMin)
			return false;

		if(currLocation.y + unitAddLocSize.y >= locRect.yMax && currLocation.y - unitAddLocSize.y > locRect.yMax)
			return false;
		
		return true;
	}
	
	#endregion
	
	/// <summary>
	/// Level 0 keeps the current skin, and only level 1 switches to another.
	/// </summary>
	public void SetSkinLevel(int sLevel, Team unitTeam = Team.Ally) {
		if(sLevel == 0)
			return;
		if(skeleton == null)
			return;

		if(sLevel == 1) {
			SetSkinName("lev");
		}
	}
	
	/// <summary>
	/// Unknown skin names are ignored; a found skin is applied and the slots are reset so their
	/// attachments match it.
	/// </summary>
	public void SetSkinName(string name) {

		if(string.IsNullOrEmpty(name))
			return;

		Spine.Skin skin = skeleton.data.FindSkin(name);
		if(skin != null) {
			skeleton.SetSkin(skin);
			skeleton.SetSlotsToSetupPose();
		}
	}
	
	/// <summary>
	/// Adds to upgradeCount (capped at 4 by its setter), informs the stage UI for allies, and plays
	/// the level-up effects only when the count actually rose; returns whether it did. At 4,
	/// Upgrade(1) leaves 4 and returns false.
	/// </summary>
	public bool Upgrade(int value) {
		int sCount = upgradeCount;
		upgradeCount += value;

		if(team == Team.Ally) {
			StageUIManager.realInstance.ChangeUnitState(unitInfo, upgradeCount + 1, true);
		}

		// 이펙트 호출
		if(upgradeCount > 0 && sCount < upgradeCount) {
			EffectManager.instance.CreateTargetEffect("LevelEffect", this, this);
			EffectManager.instance.CreateTargetEffect("LevelUpEffect", this, this);
			GameObject levelMsg = EffectManager.instance.CreateEffect("LevelUpMsg", Vector3.zero, string.Empty);
			levelMsg.transform.SetParent(thisTransform, false);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Releases every attacker's link and its own, stops all coroutines, unregisters from
	/// UnitManager and the camera focus, then destroys the GameObject. Each attacker's Untarget
	/// removes it from targettingList, which is what ends the while loop.
	/// </summary>
	public virtual void RemoveObject() {
		while(targettingList.Count > 0) {
			targettingList[0].Untarget();
		}
		
		if(target != null) {
			Untarget();
		}
		
		StopAllCoroutines();
		currMotion = null;
		UnitManager.instance.RemoveUnit(this);

		if(UIBattleMap.instance.focusUnit == this) {
			UIBattleMap.instance.focusUnit = null;
		}
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Sends the unit's current state to each linked coin slot; the list is empty for enemies.
	/// </summary>
	private void UpdateSlots() {
		for(int i = 0 ; i < linkedCoinSlots.Count ; i++) {
			linkedCoinSlots[i].UpdateUnitInfo(this);
		}
	}
}
