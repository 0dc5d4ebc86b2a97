/*
 * Holds the attack values that effects and projectiles carry: owner, target teams, damage,
 * element, area and facing. These are copied either from a unit or from another attack object.
 * Setting the facing mirrors the visual in place, by sprite flip, SpriteRenderer flip or negative
 * scale. It also moves the object across its parent's origin, using the local x captured in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAttackObject : MonoBehaviour
{
	public UIUnit ownerUnit = null;

	public Team[] targetTeams;

	private UIUnit _target;
	public UIUnit target
	{
		get { return this._target; }
		set
		{
			this._target = value;
		}
	}

	public Location targetLocation;

	public List<UIUnit> targetUnits { get; set; }

	/// <summary>
	/// Set in Awake to the starting local x. The direction setter uses it to move the object to the
	/// mirrored side when facing changes.
	/// </summary>
	private float modPosX = 0f;

	public string attackSoundName = string.Empty;

	public bool doDamage = true;

	public long attackDamage = 0;
	public float attackDelay = 0f;
	public ElementType attackType = ElementType.Fire;
	public float elementRate = 0f;

	public AreaType attackAreaType = AreaType.One;
	public Vector2 attackAreaSize = Vector2.zero;
	public string attackEffectName;

	public bool isGround = false;
	public bool ignoreImmuneUnit = false;
	public bool ignoreFloatingUnit = false;

	/// <summary>
	/// Starts facing left, so the first assignment of a right-facing direction triggers a flip and
	/// shift.
	/// </summary>
	private Vector2 _direction = Vector2.left;

	//-1 is left, 1 is right
	public Vector3 direction
	{
		get { return this._direction; }
		// Mirroring only happens when the sign of x actually changes, judged against the stored
		// old direction. Assigning the same facing twice re-applies the flip flag but does not
		// shift or re-scale. The z component is dropped when the value is stored.
		set
		{
			if (value.x > 0)
			{
				if (sprite != null)
				{
					sprite.flip = UIBasicSprite.Flip.Horizontally;

					// On a change to the right, a left-side pivot moves two steps to the
					// right-side pivot of the same row, for example TopLeft to TopRight, so the
					// flipped sprite stays anchored on the same edge.
					if (this._direction.x <= 0)
					{
						switch (sprite.pivot)
						{
							case UIWidget.Pivot.TopLeft:
							case UIWidget.Pivot.Left:
							case UIWidget.Pivot.BottomLeft:
								sprite.rawPivot += 2;
								break;
							case UIWidget.Pivot.TopRight:
							case UIWidget.Pivot.Right:
							case UIWidget.Pivot.BottomRight:
								sprite.rawPivot -= 2;
								break;
						}
					}
				}
				else if (GetComponent<SpriteRenderer>() != null)
				{
					GetComponent<SpriteRenderer>().flipX = true;
				}
				else
				{
					if (this._direction.x <= 0)
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}

				// With a starting local x of 10, the object moves by -20 to -10 when turning
				// right, and by +20 back to 10 when turning left again.
				if (this._direction.x <= 0)
					transform.localPosition += Vector3.left * this.modPosX * 2f;
			}
			else
			{
				if (sprite != null)
				{
					sprite.flip = UIBasicSprite.Flip.Nothing;

					if (this._direction.x > 0)
					{
						switch (sprite.pivot)
						{
							case UIWidget.Pivot.TopLeft:
							case UIWidget.Pivot.Left:
							case UIWidget.Pivot.BottomLeft:
								sprite.pivot += 2;
								break;
							case UIWidget.Pivot.TopRight:
							case UIWidget.Pivot.Right:
							case UIWidget.Pivot.BottomRight:
								sprite.pivot -= 2;
								break;
						}
					}
				}
				else if (GetComponent<SpriteRenderer>() != null)
				{
					GetComponent<SpriteRenderer>().flipX = false;
				}
				else
				{
					if (this._direction.x > 0)
						transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}

				if (this._direction.x > 0)
					transform.localPosition += Vector3.right * this.modPosX * 2f;
			}

			this._direction = value;
		}
	}

	UI2DSprite _sprite = null;
	/// <summary>
	/// Looked up lazily among the children and cached, so the direction setter can pick the sprite
	/// path whenever a UI2DSprite exists.
	/// </summary>
	protected UI2DSprite sprite
	{
		get
		{
			if (this._sprite == null)
				this._sprite = GetComponentInChildren<UI2DSprite>();

			return this._sprite;
		}
	}

	private void Awake()
	{
		this.targetUnits = null;
		this.modPosX = this.transform.localPosition.x;
	}

	public virtual void SetAttackingUnit(UIUnit atkUnit)
	{
		attackDamage = atkUnit.attackDamage;
		attackType = atkUnit.unitInfo.type;

		attackAreaType = atkUnit.attackAreaType;
		attackAreaSize = atkUnit.attackArea;

		targetTeams = atkUnit.GetTargetTeams(atkUnit.targetTeam);
		elementRate = atkUnit.elementRate;

		// Assigned through the direction setter, so the flip and position shift happen as part of
		// taking over the unit's values.
		direction = atkUnit.direction;

		ownerUnit = atkUnit;
	}

	public void SetByOtherAttackObject(UIAttackObject otherObj)
	{
		attackDamage = otherObj.attackDamage;
		attackType = otherObj.attackType;

		attackAreaType = otherObj.attackAreaType;
		attackAreaSize = otherObj.attackAreaSize;

		targetTeams = otherObj.targetTeams;
		elementRate = otherObj.elementRate;

		direction = otherObj.direction;

		ownerUnit = otherObj.ownerUnit;
	}
}
