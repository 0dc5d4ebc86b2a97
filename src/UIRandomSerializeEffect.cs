/*
 * Serialized effect that jitters each spawn cell by a random whole-cell offset before creating the
 * effect.
 */
using UnityEngine;

public class UIRandomSerializeEffect : UISerializeEffect
{
    public Rect locRange;

    protected override void AffectOffsetLocation(Vector2 offset)
    {
        if (attackEffectName != null)
        {
            // The offset is mirrored to the attack direction and then jittered, with the same int
            // truncation as the other random effects.
            Location loc = targetLocation + Location.ApplyDirection(offset, direction);
            loc += new Location((int)Random.Range(locRange.xMin, locRange.xMax), (int)Random.Range(locRange.yMin, locRange.yMax));
            // The result is passed through MoveLocationInMap before the effect is created at it.
            loc = UIBattleMap.instance.MoveLocationInMap(loc);
            EffectManager.instance.CreateLocationEffect(this, loc, null);
        }
    }
}
