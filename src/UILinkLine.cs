using UnityEngine;
using System.Collections;

/// <summary>
/// Stretches and rotates a sprite every frame so it spans two transforms, each with its own offset.
/// When either end becomes null it destroys itself.
/// </summary>
public class UILinkLine : MonoBehaviour
{
    public Transform leftEnd;
    public Vector3 leftEndOffset;
    public Transform rightEnd;
    public Vector3 rightEndOffset;
    public Vector2 direction;

    [SerializeField]
    private UI2DSprite image;

    private void Start()
    {
        StartCoroutine(UpdateLine());
    }

    private IEnumerator UpdateLine()
    {
        // Offsets are mirrored on x when the line faces left.
        if (direction.x < 0)
        {
            leftEndOffset.x *= -1;
            rightEndOffset.x *= -1;
        }

        // The offsets are converted to world space once, using this transform at start, so they
        // can be added to the ends' world positions.
        leftEndOffset = transform.TransformVector(leftEndOffset);
        rightEndOffset = transform.TransformVector(rightEndOffset);

        // The Unity null check also becomes true once an end object is destroyed, which ends the
        // line.
        while (leftEnd != null && rightEnd != null)
        {
            Vector3 diff = (leftEnd.position + leftEndOffset) - (rightEnd.position + rightEndOffset);
            // Length is measured in local space so the sprite width matches this transform's
            // scale; the cast below truncates it to whole units.
            Vector3 localDiff = transform.InverseTransformVector(diff);
            float len = Vector3.Magnitude(localDiff);
            
            image.width = (int)len;
            // The angle is taken from the world-space difference: Atan2(x, y) from the up axis,
            // negated and offset by -90 degrees.
            float angle = -57.29578f * Mathf.Atan2(diff.x, diff.y) - 90;

            transform.localRotation = Quaternion.Euler(Vector3.forward * angle);
            yield return null;
        }

        Destroy(gameObject);
    }
}
