/*
 * Flashes a UILabel by flipping its applyGradient flag every gradientToggle seconds while enabled;
 * a gradientToggle of zero or less leaves the label untouched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILabelEffecter : MonoBehaviour
{
    public UILabel label;
    public float gradientToggle;

    private IEnumerator gradientModifier;

    void Awake()
    {
        if ( label == null )
        {
            label = GetComponent<UILabel>();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDisable()
    {
        // Clearing the handle lets the Refresh from the next OnEnable start a new coroutine.
        gradientModifier = null;
    }

    public void Refresh()
    {
        if ( gradientToggle > 0f && gradientModifier == null )
        {
            gradientModifier = GradientModifier();
            StartCoroutine(gradientModifier);
        }
    }

    IEnumerator GradientModifier()
    {
        while ( true )
        {
            label.applyGradient = !label.applyGradient;
            yield return new WaitForSeconds( gradientToggle );
        }
    }
}
