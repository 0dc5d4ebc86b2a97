/*
 * Shows a buff's sprite and name, then fades them. The buff property must be set first, since its
 * setter fills the sprite and label. Play then runs the timeline: the label shows at once, the
 * image fades in after 0.3 s, both fade out, and the object destroys itself about one second after
 * Play.
 */
using UnityEngine;
using System.Collections;

public class UIGlobalBuffEffect : MonoBehaviour
{
    [SerializeField]
    private UISprite buffImage;
    [SerializeField]
    private UILabel buffLabel;

    private Condition _buff;
    public Condition buff
    {
        get { return _buff; }
        set {
            _buff = value;
            
            // The buff's objectId is used directly as the sprite name.
            buffImage.spriteName = _buff.objectId;
            buffLabel.text = _buff.name;
        }
    }

    private float buffAlpha
    {
        set
        {
            buffImage.alpha = value;
            buffLabel.alpha = value;
        }
    }

    public void Play()
    {
        StartCoroutine(EffectPlay());
    }

    private IEnumerator EffectPlay()
    {
        buffAlpha = 0f;
        // Undoes the zero alpha for the label only, so the text is visible from the start while
        // the image stays hidden.
        buffLabel.alpha = 1f;

        yield return new WaitForSeconds(0.3f);

        // 이미지 시작
        {
            float t = 0f;
            while (t < 0.2f)
            {
                // t * 5 maps the 0 to 0.2 s window onto alpha 0 to 1, for example t = 0.1 gives
                // 0.5.
                buffImage.alpha = t * 5f;
                yield return null;
                t += Time.deltaTime;
            }
        }

        // Snaps to full alpha, because the last frame of the loop can stop short of 1.
        buffAlpha = 1f;

        // 이미지와 텍스트 사라짐
        {
            float t = 0f;
            while (t < 0.25f)
            {
                // t * 4 maps the 0 to 0.25 s window onto alpha 1 to 0, for example t = 0.125 gives
                // 0.5.
                buffAlpha = 1f - (t * 4);
                yield return null;
                t += Time.deltaTime;
            }
        }

        buffAlpha = 0f;
        yield return new WaitForSeconds(0.25f);

        Destroy(gameObject);
    }
}
