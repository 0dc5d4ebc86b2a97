/*
 * Base popup that, with scaleAction, scales open from half size with a slight overshoot and scales
 * back down on close before hiding or destroying itself. Without scaleAction, closing destroys
 * instant popups at once.
 */
using UnityEngine;

public class UIPopupWindow : UIBase
{
    public GameObject scaleObject;
    public bool isInstant = false;
    public bool scaleAction = false;

    protected TweenScale scale;

    private EventDelegate closeDel;

    protected override void OnOpen()
    {
        base.OnOpen();

        if ( scaleAction )
        {
            if ( scaleObject == null )
            {
                scaleObject = gameObject;
            }
            if ( scale == null )
            {
                scale = scaleObject.GetComponent<TweenScale>();
            }
            if ( scale == null )
            {
                scale = scaleObject.AddComponent<TweenScale>();
                // The tween is built once from the current scale: from is half of it, the end is
                // the current value, it lasts 0.1 s, and the curve overshoots to 1.1 at 0.9 before
                // settling at 1.
                scale.from = scaleObject.transform.localScale * 0.5f;
                scale.SetEndToCurrentValue();
                scale.duration = 0.1f;
                Keyframe[] keys = new Keyframe[3];
                keys[0] = new Keyframe(0f, 0f, 0f, 1f);
                keys[1] = new Keyframe(0.9f, 1.1f );
                keys[2] = new Keyframe(1f, 1f, -1f, 0f);
                scale.animationCurve = new AnimationCurve( keys );
            }

            // Reopening during a close removes the pending hide callback, so the finished reverse
            // tween does not hide the reopened popup.
            if ( closeDel != null )
            {
                scale.RemoveOnFinished(closeDel);
            }

            scale.ResetToBeginning();
            scale.PlayForward();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        if ( scaleAction )
        {
            // The object is activated so the reverse tween can play visibly.
            gameObject.SetActive(true);
            if ( scale == null )
            {
                scale = scaleObject.GetComponent<TweenScale>();
            }
            scale.PlayReverse();
            closeDel = new EventDelegate( SetInvisible );
            // SetInvisible runs once the reverse tween finishes and removes this delegate again.
            scale.AddOnFinished( closeDel );
        }
        else if ( isInstant )
        {
            GameObject.Destroy( gameObject );
        }
    }

    private void SetInvisible()
    {
        if ( scale != null && closeDel != null )
        {
            scale.RemoveOnFinished( closeDel );
        }
        if ( isInstant )
        {
            Destroy( gameObject );
        }
        else
        {
            gameObject.SetActive( false );
        }
    }
}
