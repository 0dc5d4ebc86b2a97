/*
 * Dialogue popup. Speak sets the speaker type before the id, because the id setter calls
 * RefreshSpeaker, which reads speakerType. Speak then types the content one character per
 * delayTime in real time, shows the next arrow, and calls Finish after finalDelayTime. Skip
 * reveals the whole line at once. Finish stops the typing, clears the text and notifies
 * SpeechManager.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIPopupWindow))]
public class UISpeechBox : UIPopupWindow
{
    /// <summary>
    /// Width a unit portrait is scaled to: a sizeWidth of 150 gives a scale factor of 2.
    /// </summary>
    private static float speakerWidth = 300f;
    private static int speakerSpriteWidth = 434;

    /// <summary>
    /// Starts at "-" so the first real id triggers a refresh; reassigning the same id does nothing,
    /// even if speakerType has changed.
    /// </summary>
    private string _speakerId = "-";
    private string speakerType = string.Empty;

    [SerializeField]
    private UILabel speakerName;
    public bool isLeft = true;

    [HideInInspector]
    public bool isSpeaking;
    [HideInInspector]
    public bool isWaiting;

    [SerializeField]
    private UISprite speakerView;
    [SerializeField]
    private UILabel speechText;
    [SerializeField]
    private float delayTime = 0.1f;
    private float finalDelayTime = 60f;

    private string wholeText;
    [SerializeField]
    private GameObject nextArrow;

    private int viewIdx;

    private GameObject speakerObj;

    private IEnumerator speak;

    public string speakerId
    {
        get
        {
            return _speakerId;
        }
        set
        {
            if (_speakerId == value)
                return;

            _speakerId = value;
            RefreshSpeaker();
        }
    }

    private void Awake()
    {
        if (speechText == null)
            speechText = GetComponent<UILabel>();
    }

    private void RefreshSpeaker()
    {
        if (speakerObj != null)
        {
            Destroy(speakerObj);
            speakerObj = null;
        }

        speakerView.spriteName = "common_Empty_Image";

        if (speakerView != null)
        {
            // An empty id collapses the portrait anchor to 0; otherwise it is offset by 434,
            // mirrored for the right side.
            if (string.IsNullOrEmpty(speakerId))
            {
                if (isLeft) speakerView.rightAnchor.absolute = 0;
                else speakerView.leftAnchor.absolute = 0;
            }
            else
            {
                if (isLeft) speakerView.rightAnchor.absolute = speakerSpriteWidth;
                else speakerView.leftAnchor.absolute = -speakerSpriteWidth;
            }
            
            // Type "C" shows a unit model; other types show a sprite named by the id.
            if (speakerType == "C")
            {
                Unit unit = DataManager.instance.GetUnit(speakerId);

                // An empty unit.no means the data lookup found nothing, so the object is created
                // straight from the id.
                if (string.IsNullOrEmpty(unit.no))
                {
                    speakerObj = ObjectManager.instance.CreateUnitObject(speakerId, speakerView.transform);
                }
                else
                {
                    speakerObj = ObjectManager.instance.CreateUnitObject(unit, speakerView.transform);
                }

                if (speakerObj == null)
                    return;

                MeshRenderer speakerRenderer = speakerObj.GetComponentInChildren<MeshRenderer>();
                if (speakerRenderer != null)
                {
                    speakerRenderer.sortingLayerName = SpeechManager.instance.speakerSortingLayer;
                    speakerRenderer.sortingOrder = SpeechManager.instance.speakerSortingOrder;
                }

                // The model is lowered by 300 units inside the portrait area.
                speakerObj.transform.localPosition += Vector3.down * 300f;

                UIUnit uiUnit = speakerObj.GetComponent<UIUnit>();

                if (uiUnit != null)
                {
                    speakerObj.transform.localScale *= speakerWidth / uiUnit.sizeWidth;

                    // A unit model faces right on the left box and left on the right box, and its
                    // own animation is turned off.
                    if (isLeft) uiUnit.direction = Vector2.right;
                    else uiUnit.direction = Vector2.left;

                    uiUnit.doAnimation = false;
                }
                else if (speakerObj.GetComponent<Spine.Unity.SkeletonAnimator>() != null)
                {
                    Spine.Skeleton skeleton = speakerObj.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton;

                    if (isLeft) skeleton.FlipX = true;
                    else skeleton.FlipX = false;
                }
                else
                {
                    // Objects with neither component are mirrored on the left side by negating the
                    // x scale.
                    if (isLeft) speakerObj.transform.localScale = new Vector3(-speakerObj.transform.localScale.x, speakerObj.transform.localScale.y, speakerObj.transform.localScale.z);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(speakerId))
                {
                    speakerView.spriteName = speakerId;
                }

                if (isLeft)
                {
                    // Sprites are flipped horizontally on the left box.
                    speakerView.flip = UIBasicSprite.Flip.Horizontally;
                }
                else
                {
                    speakerView.flip = UIBasicSprite.Flip.Nothing;
                }
            }
        }
    }

    public void Speak(Speech speech)
    {
        isSpeaking = true;

        speakerType = speech.characterType;
        speakerId = speech.characterObjectId;

        speakerName.text = speech.characterName;
        nextArrow.SetActive(false);

        // Restarting stops any line still being typed, so only one typing coroutine runs.
        if (speak != null)
            StopCoroutine(speak);
        speak = Speech(speech.content);
        StartCoroutine(speak);
    }

    private IEnumerator Speech(string content)
    {
        wholeText = content;
        speechText.text = string.Empty;

        viewIdx = 0;


        while (viewIdx < wholeText.Length)
        {
            speechText.text += wholeText[viewIdx];
            viewIdx++;

            // Realtime waits keep typing speed and the 60 second timeout independent of
            // Time.timeScale.
            yield return new WaitForSecondsRealtime(delayTime);
        }

        isSpeaking = false;
        isWaiting = true;

        nextArrow.SetActive(true);

        yield return new WaitForSecondsRealtime(finalDelayTime);

        Finish();

    }

    /// <summary>
    /// Only acts once typing has started. Setting viewIdx to the length ends the loop after its
    /// current wait, and the coroutine then sets isWaiting and shows the arrow.
    /// </summary>
    public void Skip()
    {
        if(viewIdx>0)
        {
            speechText.text = wholeText;
            viewIdx = wholeText.Length;
            isSpeaking = false;
        }
    }

    public void Finish()
    {
        isWaiting = false;
        // Resetting viewIdx makes Skip ignore calls until the next line starts typing.
        viewIdx = 0;

        if (speak != null)
        {
            StopCoroutine(speak);
            speak = null;
        }

        speechText.text = string.Empty;

        SpeechManager.instance.OnFinishSpeak();
    }
}
