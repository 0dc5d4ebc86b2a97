/*
 * Runs the scripted ending cutscene as a chain of speech callbacks, tween plays and coroutines.
 * Opening swaps in the scene's background sound and starts speech S043, and the callbacks then
 * move through door, fog, ending and stage-map steps. FadeIn uses the shared fadeCount to decide
 * which step comes next on each call. Closing restores the previous sound, advances the story and
 * destroys the scene object.
 */
using UnityEngine;
using System.Collections;

public class UIEnding : UIScene
{
    public GameObject doorClosing;
    public GameObject doorClosed;
    public UISprite fader;
    /// <summary>
    /// Two fade tweens taken from the fader sprite. OnOpen orders them so that index 0 is the one
    /// whose from value is not 1; index 0 fades the colour in and index 1 fades it back out.
    /// </summary>
    TweenAlpha[] fadeTweeners;
    public GameObject groundFog;
    public GameObject[] flowingFog;
    public GameObject shadow;
    public GameObject cutObject;
    public GameObject firstEnding;
    public GameObject realEnding;
    public UISprite destroyedStage;
    public UISprite originalStage;
    public UITweenOffset stageTweener;
    public GameObject mapBG;
    public string[] destroyedNames;
    public string[] originalNames;

    public string sceneSound;
    string prevSound;

    /// <summary>
    /// Counts FadeIn calls. Values 0 to 3 pick the next step, and any later call only increments
    /// it.
    /// </summary>
    int fadeCount = 0;

    protected override void OnOpen()
    {
        // The swap below assumes the fader carries at least two TweenAlpha components.
        fadeTweeners = fader.GetComponents<TweenAlpha>();
        if (fadeTweeners[0].from == 1f)
        {
            var temp = fadeTweeners[0];
            fadeTweeners[0] = fadeTweeners[1];
            fadeTweeners[1] = temp;
        }

        base.OnOpen();

        // The current sound is saved before it is replaced so that OnClose can restore it.
        prevSound = SoundManager.instance.currBGSound;
        SoundManager.instance.PlayBGSound(sceneSound);

        SpeechManager.instance.TalkInScene("S043",
            new EventDelegate(ShowClosedDoor));
    }

    protected override void OnClose()
    {
        base.OnClose();

        SoundManager.instance.PlayBGSound(prevSound);

        StoryManager.instance.ToNextStory();
        Destroy(gameObject);
    }

    public void ShowClosedDoor()
    {
        doorClosing.GetComponent<TweenAlpha>().PlayForward();
        doorClosed.SetActive(true);
    }

    public void SpeakCloseDoor()
    {
        SpeechManager.instance.TalkInScene("S044",
            new EventDelegate(LeaveDoor));
    }

    public void LeaveDoor()
    {
        // Tweens are reset first so that they replay from the start each time. LeaveDoor does not
        // set a duration, so this play uses whatever duration BreakDoor or Finish last set.
        fader.color = Color.black;
        fadeTweeners[0].ResetToBeginning();
        fadeTweeners[0].PlayForward();
    }

    public void FadeIn()
    {
        // Example: the first call (count 0) reveals the fog and shadow, the second shows the real
        // ending and starts Finish, the third opens the map and speech S045, and the fourth closes
        // the scene.
        if(fadeCount == 0)
        {
            fadeTweeners[1].ResetToBeginning();
            fadeTweeners[1].PlayForward();

            groundFog.SetActive(false);
            flowingFog[0].SetActive(true);
            flowingFog[1].SetActive(true);
            shadow.SetActive(true);
        }
        else if(fadeCount == 1)
        {
            fadeTweeners[1].ResetToBeginning();
            fadeTweeners[1].PlayForward();

            firstEnding.SetActive(false);
            realEnding.SetActive(true);

            StartCoroutine(Finish());
        }
        else if(fadeCount == 2)
        {
            fadeTweeners[1].ResetToBeginning();
            fadeTweeners[1].PlayForward();

            realEnding.SetActive(false);
            mapBG.SetActive(true);

            SpeechManager.instance.TalkInScene("S045",
                new EventDelegate(DestroyStages));
        }
        else if (fadeCount == 3)
        {
            Close();
        }

        fadeCount++;
    }


    public void CutDoor()
    {
        StartCoroutine(Cutting());
    }

    IEnumerator Cutting()
    {
        yield return new WaitForSecondsRealtime(1f);

        cutObject.SetActive(true);
    }

    public void BreakDoor()
    {
        fader.color = Color.white;
        fadeTweeners[0].ResetToBeginning();
        fadeTweeners[0].PlayForward();
        // The 0.3 second duration is set after the play starts and stays on the tweener until
        // Finish sets it to 3.
        fadeTweeners[0].duration = 0.3f;
    }

    IEnumerator Finish()
    {
        // This uses real time, so it is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(3f);

        fader.color = Color.black;
        fadeTweeners[0].ResetToBeginning();
        fadeTweeners[0].PlayForward();
        fadeTweeners[0].duration = 3f;
    }

    public void DestroyStages()
    {
        StartCoroutine(StageChange());
    }

	IEnumerator StageChange()
	{
        destroyedStage.gameObject.SetActive(true);
        stageTweener.gameObject.SetActive(true);
        // Each of the four passes needs index i to exist in both name arrays, and each waits one
        // real second longer than the offset tween.
        for (int i = 0; i < 4; i++)
        {
            destroyedStage.spriteName = destroyedNames[i];
            originalStage.spriteName = originalNames[i];
            stageTweener.PlayForward();

            yield return new WaitForSecondsRealtime(stageTweener.duration + 1f);
        }

        SpeechManager.instance.TalkInScene("S046",
            new EventDelegate(FadeIn));
	}
}
