/*
 * Spawns a location effect at the target's current cell and gives it locAreaType as its area, then
 * removes itself after durationTime.
 */
using UnityEngine;
using System.Collections;

public class UITargetToLocationEffect : UITargetEffect
{
    public AreaType locAreaType;

    protected override IEnumerator AffectTarget()
    {
        var effObj = EffectManager.instance.CreateLocationEffect(this, target.currLocation, null);
        if (effObj != null)
        {
            // The spawned object is assumed to carry a UILocationEffect whose area type can be
            // overridden.
            var locEffScript = effObj.GetComponent<UILocationEffect>();
            locEffScript.attackAreaType = locAreaType;
        }
        yield return new WaitForSeconds(durationTime);
        Destroy(gameObject);
    }
}
