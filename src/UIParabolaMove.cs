/*
 * Moves a transform along an arc from startPos over topPos to finalPos in duration seconds, then
 * runs onFinish. x and z change linearly with time while y follows a three-key AnimationCurve.
 * Start plays it once; PlayForward restarts it from startPos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIParabolaMove : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 topPos;
    public Vector3 finalPos;
    public float duration;

    public bool followOriginalPosition = true;

    private IEnumerator move;
    private Transform thisTransfrom;

    public List<EventDelegate> onFinish = new List<EventDelegate>();

    void Awake ()
    {
        thisTransfrom = transform;
    }

	void Start ()
    {
        PlayForward();
    }

    public void PlayForward()
    {
        if ( move != null )
        {
            StopCoroutine(move);
        }
        move = MovePosition();
        StartCoroutine(move);
    }

    public void SetOnFinish( EventDelegate finishCallback )
    {
        onFinish.Clear();
        onFinish.Add( finishCallback );
    }

    IEnumerator MovePosition()
    {
        Vector3 offset = Vector3.zero;
        if ( followOriginalPosition )
        {
            // The offset is read when the coroutine starts, so all three positions are relative to
            // where the object stands at that moment.
            offset = thisTransfrom.localPosition;
        }

        Vector3 start = startPos + offset;
        Vector3 top = topPos + offset;
        Vector3 final = finalPos + offset;

        thisTransfrom.localPosition = start;
        
        AnimationCurve heightCurve = new AnimationCurve();
        heightCurve.AddKey(new Keyframe( 0f, start.y, 0f, 1f ));
        // The peak sits at rise/(rise+fall) of duration: start.y 0, top.y 100 and final.y 50 give
        // 100/150, so y peaks two thirds of the way through.
        heightCurve.AddKey(new Keyframe( (top.y - start.y) / ( top.y - final.y + (top.y - start.y) )*duration, top.y, 0f, 0f ));
        heightCurve.AddKey(new Keyframe( duration, final.y, 2f, 0f ));

        float dt = 0f;
        float xMove = ( final.x - start.x ) / duration;
        float zMove = ( final.z - start.z ) / duration;
        while ( dt < duration )
        {
            thisTransfrom.localPosition = new Vector3(start.x + xMove * dt, heightCurve.Evaluate(dt), start.z + zMove * dt);

            yield return null;

            dt += Time.deltaTime;
        }
        // Snaps to final, since the last sampled dt stops short of duration.
        thisTransfrom.localPosition = final;

        // move is cleared before the callbacks so that one of them can call PlayForward and start
        // a fresh move.
        move = null;
        for ( int i = 0 ; i < onFinish.Count ; ++i )
        {
            onFinish[i].Execute();
        }
    }
}
