/*
 * Base for effects attached to a unit. Start sizes and offsets the effect from the target and the
 * posAddRate factors, then runs AffectTarget. The base AffectTarget damages the target once and
 * lives for durationTime; subclasses replace it with their own behaviour.
 */
using UnityEngine;
using System.Collections;

public class UITargetEffect : UIAttackObject
{
    /// <summary>
    /// How long the effect lives after it is applied, in seconds.
    /// </summary>
    public float durationTime;
    public bool ignoreScaleX;
    public bool ignoreScaleY;
    /// <summary>
    /// Fractions of the local position that are added on each axis, with x mirrored by the facing
    /// direction.
    /// </summary>
    public Vector3 posAddRate = Vector3.zero;
    /// <summary>
    /// Multipliers on the target's width and height used to size the effect.
    /// </summary>
    public Vector3 sizeRate = Vector3.one;

    void Start()
    {
        if (target != null)
        {
            // Effects that are not on the ground are raised to half the target's height, which is
            // the unit's middle.
            if (!isGround && !ignoreScaleY)
                transform.localPosition += Vector3.up * target.sizeHeight * 0.5f;

            // With a sprite, only its pixel size is changed and none of the scale branches below
            // run.
            if (sprite != null)
            {
                if (!ignoreScaleX)
                    sprite.width = (int)(target.sizeWidth * sizeRate.x);
                // The height is only set for effects that are not on the ground.
                if (!isGround && !ignoreScaleY)
                    sprite.height = (int)(target.sizeHeight * sizeRate.y);
            }
            else if (!ignoreScaleX && !ignoreScaleY)
                transform.localScale = new Vector3(sizeRate.x * target.sizeWidth, sizeRate.y * target.sizeHeight, sizeRate.z);

            else if (!ignoreScaleX)
                transform.localScale = new Vector3(sizeRate.x * target.sizeWidth, transform.localScale.y, sizeRate.z);
            else if (!ignoreScaleY)
                transform.localScale = new Vector3(transform.localScale.x, sizeRate.y * target.sizeHeight, sizeRate.z);
        }

        Vector3 transPos = transform.localPosition;

        // Facing right subtracts the offset and facing left adds it. For example, x 100 with
        // posAddRate.x 0.1 becomes 90 or 110.
        if (direction.x > 0)
            transPos.x -= posAddRate.x * transPos.x;
        else
            transPos.x += posAddRate.x * transPos.x;

        transPos.y += posAddRate.y * transPos.y;
        transPos.z += posAddRate.z * transPos.z;

        transform.localPosition = transPos;

        StartCoroutine(AffectTarget());
    }

    protected virtual IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            if (doDamage)
            {
                if (!string.IsNullOrEmpty(attackSoundName))
                    SoundManager.instance.Play(gameObject, attackSoundName);

                // Damage only happens when doDamage is set and the target can be targeted, but the
                // wait and destruction always follow.
                target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }

        yield return new WaitForSeconds(durationTime);

        Destroy(gameObject);
    }
}
