/*
 * Roulette pointer that reacts to the wheel. Each collision restarts a loop that runs every
 * physics step, keeps the arrow between 0 and -60 degrees and pushes it back toward upright. It
 * plays a sound only when it touches a different collider from the last one.
 */
using UnityEngine;
using System.Collections;

public class UIRulletArrow : MonoBehaviour
{
    private Transform thisTransform;
    public Rigidbody2D arrowRigid;
    public float elasticity = 1.0f;

    private IEnumerator returning;
    private Collider2D prevCollider;
    void Start()
    {
        arrowRigid.centerOfMass = Vector2.zero;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only one return loop runs at a time; a new hit restarts it from the current angle.
        if (returning != null)
            StopCoroutine(returning);
        returning = ReturnOrigin();
        StartCoroutine(returning);

        var collider = collision.collider;
        if (collider != prevCollider)
        {
            SoundManager.instance.Play("RulletSound");
            prevCollider = collider;
        }
    }
    IEnumerator ReturnOrigin()
    {
        thisTransform = transform;
        float angle = GetAngle(thisTransform.localEulerAngles);
        while (true)
        {
            // An angle past either limit is snapped to -60 or 0 and its spin is cleared, so the
            // arrow never swings outside that range.
            if (angle < -60.0f)
            {
                thisTransform.localEulerAngles = Vector3.back * 60.0f;
                angle = GetAngle(thisTransform.localEulerAngles);
                arrowRigid.angularVelocity = 0;
            }
            else if (angle > 0)
            {
                thisTransform.localEulerAngles = Vector3.zero;
                angle = GetAngle(thisTransform.localEulerAngles);
                arrowRigid.angularVelocity = 0;
            }

            // Outside a dead zone of plus or minus 2 degrees, each physics step adds torque
            // against the angle's sign, scaled by elasticity.
            if (angle < -2 || angle > 2)
            {
                float addForce = -Mathf.Sign(angle) * elasticity * Time.fixedDeltaTime;
                arrowRigid.AddTorque(addForce);
            }

            yield return new WaitForFixedUpdate();
            angle = GetAngle(thisTransform.localEulerAngles);
        }
    }

    /// <summary>
    /// Maps a Z rotation into (-180, 180], so 350 becomes -10 and the two sides of upright get
    /// opposite signs.
    /// </summary>
    private float GetAngle(Vector3 eulerAngle)
    {
        float angle = eulerAngle.z % 360;
        if (angle > 180.0f) angle = angle - 360;

        return angle;
    }
}
