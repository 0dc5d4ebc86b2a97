/*
 * Spawns one effect per entry in effectOffsets, with effectDelay between them, and stays alive for
 * at least durationTime.
 */
using UnityEngine;
using System.Collections;

public class UISerializeEffect : UILocationEffect
{
    public Vector2[] effectOffsets;
    public float effectDelay;

    protected override IEnumerator AffectLocation()
    {
        // remainDuration tracks how much of durationTime is left. For example, a duration of 2
        // with 3 offsets at 0.5 each leaves 0.5, which is waited out below.
        float remainDuration = durationTime;
        for (int i = 0; i < effectOffsets.Length; i++)
        {
            AffectOffsetLocation(effectOffsets[i]);

            // A delay follows every offset, including the last one.
            yield return new WaitForSeconds(effectDelay);

            remainDuration -= effectDelay;
        }
        // If the delays already add up to the duration or more, no extra wait is made.
        if (remainDuration > 0)
            yield return new WaitForSeconds(remainDuration);
        Destroy(gameObject);
    }

    protected virtual void AffectOffsetLocation(Vector2 offset)
    {
        // Each offset is mirrored to the attack direction before it is added to targetLocation.
        if (!string.IsNullOrEmpty(attackEffectName))
            EffectManager.instance.CreateLocationEffect(this, targetLocation + Location.ApplyDirection(offset, direction), null);
    }
}
