/*
 * On each enable, when followObjectCycle is set, the tweener is enabled and reset to its start.
 * Awake takes the first child UITweener if none is assigned.
 */
using UnityEngine;

public class UITweenerController : MonoBehaviour 
{
    public UITweener tweener;
    public bool followObjectCycle = true;

    private void Awake()
    {
        if(tweener == null)
            tweener = GetComponentInChildren<UITweener>();
    }

    private void OnEnable()
    {
        if(followObjectCycle)
        {
            tweener.enabled = true;
            tweener.ResetToBeginning();
        }
    }
}
