/*
 * Scrolls a sprite sideways at flowOffset units per second. Once the offset reaches one
 * atlas-sprite width it wraps back, and disabling the component restores the start position.
 */
using UnityEngine;

public class UIFlowSprite : MonoBehaviour
{
    public UISprite sprite;
    public float flowOffset = 100f; // per sec
    float currOffset = 0f;
    float maxOffset = 100f;
    Vector3 startPos = Vector3.zero;

    void OnEnable()
    {
        startPos = sprite.cachedTransform.localPosition;
        currOffset = 0f;
        // For a negative speed the limit is made negative, so the wrap test below compares in the
        // same direction.
        maxOffset = sprite.GetAtlasSprite().width;
        if (flowOffset < 0f)
            maxOffset *= -1;
    }

	void OnDisable()
	{
        sprite.cachedTransform.localPosition = startPos;
        currOffset = 0f;
	}

	void Update()
    {
        currOffset += flowOffset * Time.deltaTime;
        if (flowOffset > 0f && currOffset >= maxOffset)
        {
            // Example: with width 200 and speed 100, the offset reaches 200 after 2 seconds and
            // wraps to 0. With speed -100 it reaches -200 and, after subtracting -200, returns to
            // 0.
            currOffset -= maxOffset;
        }
        else if(flowOffset < 0f && currOffset <= maxOffset)
        {
            currOffset -= maxOffset;
        }

        sprite.cachedTransform.localPosition = startPos + Vector3.right * currOffset;
    }
}
