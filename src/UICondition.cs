/*
 * Base component for timed unit conditions. Init stores the parameters and restarts
 * MaintainCondition. That coroutine waits a frame, records the start time, adds the tint, and
 * calls OnActive once. It then either waits forever (duration <= 0) or waits duration seconds and
 * calls Remove. Remove reverses OnActive through OnDeactive, destroys the linked effect, detaches
 * from the unit, removes the tint and destroys the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UICondition : MonoBehaviour
{
    [SerializeField]
    public UnitCondition condType;

    public float duration;
    private float startTime;

    protected IEnumerator maintain;

    public int minLevel;

    private int level = 1;
    protected float value;

    protected bool isActive = false;
    
    [SerializeField]
    protected Color condColor = Color.white;

    public MonoBehaviour linkedEffect;
    public string useEffectName = string.Empty;

    public bool isSingle = true;
    
    public virtual UIUnit targetUnit
    {
        get;
        set;
    }

    public float remainTime
    {
        get
        {
            if (duration > 0)
            {
                // Time left, for example duration 5 started at 10 reads 3 at time 12; -1 marks a
                // condition with no duration.
                return duration - (Time.time - startTime);
            }

            return -1f;
        }
    }

    /// <summary>
    /// Copies the target's level for the minLevel check; the Condition overload does not, so level
    /// keeps its earlier value there.
    /// </summary>
    public void Init(float durationTime)
    {
        if (targetUnit != null)
        {
            level = targetUnit.level;
        }

        duration = durationTime;

        // Stopping the old coroutine before starting a new one means a re-init restarts the timer
        // instead of running two timers.
        if (maintain != null)
        {
            StopCoroutine(maintain);
        }

        maintain = MaintainCondition();
        StartCoroutine(maintain);
    }

    public void Init(Condition cond)
    {
        condType = cond.condType;
        value = cond.value;
        minLevel = cond.minLevel;
        duration = cond.duration;

        if (maintain != null)
        {
            StopCoroutine(maintain);
        }

        maintain = MaintainCondition();
        StartCoroutine(maintain);
    }

    protected IEnumerator MaintainCondition()
    {
        // Activation waits one frame, so a targetUnit or value assigned right after Init is in
        // place when OnActive runs.
        yield return null;

        startTime = Time.time;

        if (targetUnit != null && condColor != Color.white)
        {
            targetUnit.AddColorEffect(condColor);
        }

        // The isActive guard keeps a restarted coroutine from applying the effect a second time.
        if(!isActive)
        {
            OnActive();

            isActive = true;
        }

        if (duration <= 0)
        {
            // Conditions with no duration stay until something calls Remove or destroys them.
            while (true)
            {
                yield return new WaitForSeconds(100f);
            }
        }

        yield return new WaitForSeconds(duration);

        Remove();
    }

    public float Use(float use)
    {
        if(!string.IsNullOrEmpty(useEffectName))
        {
            EffectManager.instance.CreateTargetEffect(this, targetUnit);
        }

        if (!OnUse(use))
        {
            return 0f;
        }

        return GetValue();
    }

    public virtual bool IsBuff()
    {
        return false;
    }

    public virtual bool IsDebuff()
    {
        return false;
    }

    /// <summary>
    /// When active, the old effect is undone with the old value and reapplied with the new one, so
    /// rate list entries stay matched.
    /// </summary>
    public void SetValue(float v)
    {
        if (value != v && isActive)
        {
            OnDeactive();
            value = v;
            OnActive();
        }
        else
        {
            value = v;
        }
    }

    public virtual float GetValue()
    {
        // The condition reports 0 when the stored level is below minLevel.
        if (minLevel > level)
        {
            return 0;
        }

        return value;
    }

    public virtual bool IsActive(UnitCondition cond)
    {
        if(condType == cond)
        {
            return true;
        }
        else if((cond & condType) == cond)
        {
            return true;
        }
        else if(cond == UnitCondition.ImmuneDebuff && IsActive(UnitCondition.Shield))
        {
            return true;
        }

        return false;
    }

    public virtual void Remove()
    {
        if(isActive)
        {
            OnDeactive();
            isActive = false;
        }
        
        if(linkedEffect != null)
        {
            linkedEffect.StopAllCoroutines();
            Destroy(linkedEffect.gameObject);
        }

        if (targetUnit != null)
        {
            // Detaching happens after OnDeactive, so during OnDeactive the unit still lists this
            // condition.
            targetUnit._RemoveCondition(this);

            if (condColor != Color.white)
            {
                targetUnit.RemoveColorEffect(condColor);
            }
        }

        Destroy(gameObject);
    }

    protected abstract bool OnUse(float use);

    protected abstract void OnActive();

    protected abstract void OnDeactive();
}
