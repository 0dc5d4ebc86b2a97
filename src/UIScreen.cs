/*
 * Sizes this object's UISprite to the UI root's width and active height plus 2, capping the height
 * at maxHeight: an activeHeight of 2340 gives 1922.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
    public const int maxHeight = 1920;
    public UIRoot root;

    void OnEnable()
    {
        if ( root == null )
        {
            root = UIManager.instance.uiRoot;
        }

        UISprite sp = GetComponent<UISprite>();
        sp.width = root.manualWidth+2;
        if ( root.activeHeight > maxHeight )
        {
            sp.height = maxHeight + 2;
        }
        else
        {
            sp.height = root.activeHeight+2;
        }
    }
}
