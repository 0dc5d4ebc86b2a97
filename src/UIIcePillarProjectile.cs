using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fades the pillar in at startHeight above the start tile, then runs the inherited throw-down
/// movement. On landing it spawns a location effect if one is named, plays the sound and damages
/// every unit in the explode area. It then starts a fade-out, swaps animations, shakes the camera
/// and destroys itself after explodeTime.
/// </summary>
public class UIIcePillarProjectile : UIThrowDownProjectile
{
    public TweenAlpha tweener;

    protected override IEnumerator MoveTo( Location targetLoc)
    {
        Vector3 startPos = Location.ConvertToPosition(startLocation);
        transform.localPosition = startPos + Vector3.up * startHeight;

        tweener.from = 0;
        tweener.to = 1f;
        tweener.duration = 0.5f;
        tweener.delay = 0;
        tweener.ResetToBeginning();
        tweener.PlayForward();

        // Allows the 0.5 s fade-in to finish plus a 0.2 s pause before the pillar starts moving.
        yield return new WaitForSeconds(0.7f);
        // Waiting on the started coroutine keeps this coroutine alive until the base movement
        // finishes.
        yield return StartCoroutine(base.MoveTo(targetLoc));
    }

    protected override void AffectTarget()
    {
        if (string.IsNullOrEmpty(attackEffectName) == false)
        {
            EffectManager.instance.CreateLocationEffect(this, currLoc);
        }

        if (string.IsNullOrEmpty(attackSoundName) == false)
        {
            SoundManager.instance.Play(gameObject, attackSoundName);
        }

        List<UIUnit> targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, explodeAreaType, explodeAreaSize);
        for (int a = 0; a < targetUnits.Count; ++a)
        {
            // Unlike several sibling projectiles, damage here is dealt whether or not an attack
            // effect was spawned.
            targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
        }
        
        tweener.from = 1;
        tweener.to = 0f;
        tweener.duration = 1f;
        // With the 1 s delay and 1 s duration, the fade-out completes only if explodeTime is at
        // least 2 s, because the object is destroyed after explodeTime.
        tweener.delay = 1f;
        tweener.ResetToBeginning();
        tweener.PlayForward();

        StartCoroutine(AnimationChange());
    }

    private IEnumerator AnimationChange()
    {
        UI2DSpriteAnimation[] anims = GetComponents<UI2DSpriteAnimation>();
        for (int a = 0; a < anims.Length; ++a)
            anims[a].enabled = !anims[a].enabled;

        UIBattleMap.instance.PlayCameraEffect(0.3f, 30f);

        yield return new WaitForSeconds(explodeTime);
        Destroy(gameObject);
    }
}
