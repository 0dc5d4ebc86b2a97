/*
 * Shows a loading screen for about five seconds with an animated "Loading" label and a random tip,
 * then closes itself; onFinish runs on every close, whether the timer ran out or the screen was
 * closed early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;

public class UILoading : UIBase
{
    public EventDelegate onFinish;
    public UILabel loadingLabel;
    public UILabel tipMessage;

    private IEnumerator loading;

    protected override void OnOpen()
    {
        base.OnOpen();

        if ( loading == null )
        {
            loading = Loading(5f);
            StartCoroutine( loading );
        }
        tipMessage.text = DataManager.instance.GetRandomTipMessage();
    }

    IEnumerator Loading( float time )
    {
        float delta = 0f;
        
        while ( delta < time )
        {
            loadingLabel.text = "Loading";
            // (delta*2)%3 gives 0, 1, 2 on successive half-second steps, and the loop adds one dot
            // more than that, so the text cycles through one, two and three dots.
            for ( float i = 0f ; i <= (delta * 2f ) % 3f ; ++i )
            {
                loadingLabel.text += ".";
            }
    
            yield return new WaitForSeconds(0.5f);

            delta += 0.5f;
        }

        loading = null;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        
        if ( loading != null )
        {
            StopCoroutine( loading );
            loading = null;
        }
        if ( onFinish != null )
        {
            onFinish.Execute();
        }
    }
}
