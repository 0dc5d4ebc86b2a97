/*
 * Plays the final ending scene, and which path it takes depends on whether a stage manager exists.
 * If one exists, the closed door fades in and Talk later leads to speech S064, closing and the
 * next story. If not, the stage sprites cycle, the real ending appears, and speech S065 starts the
 * close-up tweens and the "to be continued" object. FadeOut fades over five seconds and then
 * closes.
 */
using UnityEngine;
using System.Collections;

public class UIFinalEnding : UIScene
{
    public GameObject doorClosing;
    public GameObject doorClosed;
    public TweenAlpha fadeTweener;
    public UISprite destroyedStage;
    public UISprite originalStage;
    public UITweenOffset stageTweener;
    public string[] destroyedNames;
    public string[] originalNames;
    public GameObject realEnding;
    public TweenScale tweenCloseUp1;
    public TweenPosition tweenCloseUp2;
    public GameObject toBeContinue;

    public string sceneSound;
    string prevSound;

    protected override void OnOpen()
    {
        base.OnOpen();
        prevSound = SoundManager.instance.currBGSound;
        SoundManager.instance.PlayBGSound(sceneSound);

        // 스테이지에서 돌아왔을 때
        if (StageManager.instance != null)
        {
            StartCoroutine(ShowClosedDoor());
        }
        // 몹 전체 다 눌러서 처음 도달했을 때
        else
        {
            StartCoroutine(StageChange());
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Unlike the other paths, OnClose only restores the saved sound. LeaveDoor advances the
        // story itself.
        SoundManager.instance.PlayBGSound(prevSound);
    }

    IEnumerator ShowClosedDoor()
    {
        yield return new WaitForSecondsRealtime(2.5f);

        doorClosing.GetComponent<TweenAlpha>().PlayForward();
        doorClosed.SetActive(true);

        yield return new WaitForSecondsRealtime(1f);
    }

    public void Talk()
    {
        SpeechManager.instance.TalkInScene("S064",
            new EventDelegate(LeaveDoor));
    }

    public void LeaveDoor()
    {
        Close();
        StoryManager.instance.ToNextStory();
    }

    IEnumerator StageChange()
    {
        destroyedStage.gameObject.SetActive(true);
        stageTweener.gameObject.SetActive(true);

        // These are scaled-time waits, so a Time.timeScale of 0 would stall the sequence.
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < 4; i++)
        {
            destroyedStage.spriteName = destroyedNames[i];
            originalStage.spriteName = originalNames[i];
            stageTweener.PlayForward();

            yield return new WaitForSeconds(stageTweener.duration + 1f);
        }

        // The stage sprites are hidden before realEnding is shown, so the two never appear
        // together.
        destroyedStage.gameObject.SetActive(false);
        stageTweener.gameObject.SetActive(false);
        realEnding.SetActive(true);

        yield return new WaitForSeconds(1f);

        SpeechManager.instance.TalkInScene("S065",
            new EventDelegate(Finish));
    }

    public void Finish()
    {
        tweenCloseUp1.enabled = true;
        tweenCloseUp1.PlayForward();
        tweenCloseUp2.enabled = true;
        tweenCloseUp2.PlayForward();

        toBeContinue.SetActive(true);
    }

    public void FadeOut()
    {
        fadeTweener.duration = 5f;
        fadeTweener.ResetToBeginning();
        fadeTweener.PlayForward();
        // Close runs only after the five-second fade has finished.
        fadeTweener.SetOnFinished(new EventDelegate(Close));
    }
}
