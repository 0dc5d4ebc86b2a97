/*
 * Allows only one hover object at a time by destroying the previous one when another wakes.
 */
using UnityEngine;

public class UIHoverObject : MonoBehaviour
{
    void Awake()
    {
        if (UIManager.hoverObject != null)
        {
            Destroy(UIManager.hoverObject.gameObject);
        }
        UIManager.hoverObject = this;
    }

    public void DestroyWindow()
    {
        // This only clears the shared reference; it does not destroy this object.
        UIManager.hoverObject = null;
    }
}
