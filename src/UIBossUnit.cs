/*
 * Boss variant of the unit. Setting isFinalBoss enlarges the unit, and UpdateLife binds ally or
 * enemy life to the stage's left or right health bar. Enter plays a slide-in entrance and waits
 * for the stage to reach Play before going Idle. On the ally side, SetDamage tracks the lowest
 * life ratio seen so far and triggers PlayBugTalk(5) at two thresholds. Die either ends the battle
 * for the boss's team or falls through to the normal unit death, and debuffs are refused when
 * conditions are added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBossUnit : UIUnit
{
    /// <summary>
    /// Backing field for isFinalBoss; the setter compares against it so only an actual change
    /// rescales the unit.
    /// </summary>
    protected bool _isFinalBoss = false;
    public float attackEffectDuration = 0f;
    /// <summary>
    /// Lowest life ratio recorded so far for an ally boss; the starting value 1 means no damage has
    /// been recorded, and SetDamage only ever lowers it.
    /// </summary>
    public float minLifeRate = 1f;

    #region Property - isFinalBoss

    public override Vector3 labelPosition
    {
        get
        {
            // Places the label above the unit by its height scaled with upgradeRate, rather than
            // at the base unit's label point.
            return currPosition + Vector3.up * sizeHeight * upgradeRate;
        }
    }

    /// <summary>
    /// Write-only property; true sets unitScale to 1.2 times unitInfo.unitScale (1.0 becomes 1.2),
    /// and false restores the base scale.
    /// </summary>
    public virtual bool isFinalBoss
    {
        set
        {
            if (_isFinalBoss != value)
            {
                _isFinalBoss = value;

                if (value)
                {
                    unitScale = unitInfo.unitScale * 1.2f;
                }
                else
                {
                    unitScale = unitInfo.unitScale;
                }
                
                SetUnitResize(unitScale);
            }
        }
    }

    #endregion

    /// <summary>
    /// Only acts before lifeIsInit is set, and the posUpdate argument is not consulted. An ally
    /// takes the stage's left bar and an enemy the right bar; the bar is activated, linked to this
    /// unit, and base.UpdateLife runs with false. If the matching shared bar is missing,
    /// base.UpdateLife runs with true instead.
    /// </summary>
    public override void UpdateLife(bool posUpdate = true)
    {
        if (!lifeIsInit)
        {
            if (team == Team.Ally && StageUIManager.realInstance.leftHealthBar != null)
            {
                if (StageUIManager.realInstance.leftHealthBar != lifeBar)
                {
                    lifeBar = StageUIManager.realInstance.leftHealthBar;
                }

                if (lifeBar != null)
                {
                    if (!lifeBar.gameObject.activeSelf)
                    {
                        lifeBar.gameObject.SetActive(true);
                    }

                    lifeBar.linkedUnit = this;
                }

                base.UpdateLife(false);
            }
            else if (team == Team.Enemy && StageUIManager.realInstance.rightHealthBar != null)
            {
                if (StageUIManager.realInstance.rightHealthBar != lifeBar)
                {
                    lifeBar = StageUIManager.realInstance.rightHealthBar;
                }

                if (lifeBar != null)
                {
                    if (!lifeBar.gameObject.activeSelf)
                    {
                        lifeBar.gameObject.SetActive(true);
                    }

                    lifeBar.linkedUnit = this;
                }

                base.UpdateLife(false);
            }
            else
            {
                base.UpdateLife(true);
            }
        }
    }

    /// <summary>
    /// Magic skills are fetched and activated only when the list is still empty, so a repeated
    /// entry does not create duplicates.
    /// </summary>
    protected override IEnumerator Enter()
    {
        if(magicSkills.Count == 0)
        {
            magicSkills = DataManager.instance.GetMagics(unitInfo.no);

            for (int i = 0; i < magicSkills.Count; i++)
            {
                UIMagic magic = MagicManager.instance.CreateMagic(magicSkills[i], this);
                magic.Activate(true);
            }
        }

        if (!activeEnterMotion)
        {
            // Without an entrance motion the boss simply waits 2 seconds before the Play check
            // below.
            yield return new WaitForSeconds(2.0f);
        }
        else
        {
            if(StageManager.instance.currStage.bossNo == unitInfo.no)
            {
                UIBattleMap.instance.PlayAlertEffect("Boss", 3f, new Color());
            }

            // The slide distance per second is twice the converted width of unitAddLocSize.x + 1
            // footprint units.
            float size = Location.ConvertToPositionScaleX(unitAddLocSize.x + 1) * 2;
            Vector3 orgPos = thisTransform.localPosition;

            // The start point lies three of those distances behind the original position, opposite
            // to direction.x.
            Vector3 createPos = orgPos + Vector3.left * direction.x * size * 3f;

            anim.speed = 1f;
            
            float t = 0f;

            // Moving size per second for 3 seconds covers the 3 * size offset, so the unit ends
            // next to orgPos. For example, with size 2 and direction.x 1, it starts 6 units left
            // and moves 2 units per second to the right.
            while (t < 3f)
            {
                thisTransform.localPosition = createPos + Vector3.right * direction.x * t * size;
                yield return null;

                t += Time.deltaTime;
            }

            yield return new WaitForSeconds(0.5f);

            if (StageManager.instance.currStage.bossNo == unitInfo.no)
            {
                EffectManager.instance.CreateTargetEffect("BossAppearEffect", this, this);
            }
        }
        
        // Polls every half second, so Idle is entered only once the stage state is Play.
        while (StageManager.instance.currState != StageState.Play)
        {
            yield return new WaitForSeconds(0.5f);
        }

        ChangeState(UnitState.Idle);
    }

    /// <summary>
    /// The ally-side bookkeeping runs after base damage, so currLife already includes this hit.
    /// </summary>
    public override long SetDamage(UIUnit atkUnit, long damage, ElementType dmgType = ElementType.None, float atkElementRate = 0f, bool withEffect = true)
    {
        long result = base.SetDamage(atkUnit, damage, dmgType, atkElementRate, withEffect);

        if (team == Team.Ally)
        {
            float currLifeRate = (float)currLife / (float)maxLife;

            // Only a new low updates minLifeRate, so each threshold fires at most once. The first
            // drop below full fires while minLifeRate is still 1, and crossing under 0.2 fires
            // again: 0.35 then 0.15 triggers it, but 0.15 then 0.1 does not.
            if (currLifeRate < minLifeRate)
            {
                if (minLifeRate == 1)
                {
                    UIBoard.instance.PlayBugTalk(5);
                }
                else if (minLifeRate >= 0.2f && currLifeRate < 0.2f)
                {
                    UIBoard.instance.PlayBugTalk(5);
                }

                minLifeRate = currLifeRate;
            }
        }

        return result;
    }

    /// <summary>
    /// This branch covers an ally boss, the stage boss, or any unit in VirtualBoard mode, but not
    /// in Raid mode. It kills all other units of the same team and removes this unit. It changes
    /// the time scale by upgradeRate, waits 1 second, zooms the map out, then waits 0.5 real
    /// seconds. Finally it restores the time scale, removes the object and defeats the team.
    /// </summary>
    protected override IEnumerator Die()
    {
        if (team == Team.Ally || unitInfo.no == StageManager.instance.currStage.bossNo || EnemyController.instance.mode == EnemyMode.VirtualBoard)
        {
            if(EnemyController.instance.mode != EnemyMode.Raid)
            {
                List<UIUnit> units = UnitManager.instance.GetUnitList(new Team[] { team }, -1, false);

                for (int i = 0; i < units.Count; i++)
                {
                    if (units[i] != this)
                    {
                        units[i].Kill(false);
                    }
                }

                UnitManager.instance.RemoveUnit(this);

                TimeManager.instance.ModifyTimeScale(upgradeRate);

                yield return new WaitForSeconds(1f);

                StageUIManager.realInstance.ZoomOutMap(0.5f, UIBattleMap.instance.minZoom);

                // Realtime wait, so the pause lasts 0.5 seconds whatever time scale
                // ModifyTimeScale set.
                yield return new WaitForSecondsRealtime(0.5f);

                TimeManager.instance.RestoreTimeScale();
                RemoveObject();
                StageManager.instance.DefeatTeam(team, false);
                
                // Stops here so the base death below does not also run for a boss that ended the
                // battle.
                yield break;
            }
        }
        
        // Ordinary death path: the unit is unregistered, then the base death coroutine is started
        // separately rather than awaited.
        UnitManager.instance.RemoveUnit(this);
        
        StartCoroutine(base.Die());
    }

    public override void DoAttack(bool playSound)
    {
        if (attackEffectDuration > 0)
        {
            // A camera effect with intensity 30 plays for attackEffectDuration seconds, only when
            // that duration is positive.
            UIBattleMap.instance.PlayCameraEffect(attackEffectDuration, 30f);
        }

        base.DoAttack(playSound);
    }

    /// <summary>
    /// Debuffs are refused. With remove true they are destroyed and null is returned; otherwise
    /// they are kept and null is returned. All other conditions go to the base check.
    /// </summary>
    protected override UICondition _AddCheckCondition(UICondition condObj, bool remove = true)
    {
        if (condObj.IsDebuff())
        {
            if(remove)
                condObj.Remove();
            return null;
        }

        return base._AddCheckCondition(condObj, remove);
    }
}
