using UnityEngine;

/// <summary>
/// Keeps the inherited parabolic flight and replaces only the landing. If an attack effect is
/// named, it spawns a location effect at currLoc and leaves the area work to that effect. Otherwise
/// it plays the sound and damages every unit in the attack area. The projectile is destroyed right
/// after either path.
/// </summary>
public class UILavaProjectile : UIParabolaProjectile
{
    protected override void AffectTarget()
    {
        if (string.IsNullOrEmpty(attackEffectName) == false)
        {
            EffectManager.instance.CreateLocationEffect(this, currLoc);
        }
        else
        {
            if (string.IsNullOrEmpty(attackSoundName) == false)
            {
                SoundManager.instance.Play(gameObject, attackSoundName);
            }

            targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, attackAreaType, attackAreaSize);
            for (int a = 0; a < targetUnits.Count; ++a)
            {
                targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }

        Destroy(gameObject);
    }
}
