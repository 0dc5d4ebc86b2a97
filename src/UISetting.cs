/*
 * Settings popup. Opened in a stage, it pauses the game, remembering the stage state and whether
 * time was already stopped, and closes at once unless the stage is playing. Opened in the main
 * village, it fills its labels with the nickname, user id and current settings. Closing restores
 * the stage state and resumes play unless play had already been paused before opening. Each toggle
 * flips one setting and refreshes its label; other methods open external pages, reset all data or
 * upload a backup.
 */
using UnityEngine;

public class UISetting : UIPopupWindow
{
    public UILabel effectSound;
    public UILabel bgSound;
    public UILabel chestAlarm;
    public UILabel screenMode;
    public UILabel userId;
    public UILabel nickNameLabel;

    private bool prevPause;
    public StageState prevState = StageState.Play;

    protected override void OnOpen()
    {
        base.OnOpen();

        if ( StageManager.instance != null )
        {
            prevState = StageManager.instance.currState;
            if ( prevState == StageState.Play )
            {
                // prevPause records IsStopAll(true) before pausing, and OnClose resumes only when
                // it was false, so a stop already in effect is kept.
                if ( TimeManager.instance.IsStopAll(true) )
                {
                    prevPause = true;
                }
                else
                {
                    prevPause = false;
                }
                StageManager.instance.PauseStage();
            }
            else
            {
                Close();
            }
        }
        else if ( MainUIManager.realInstance != null ) // main village
        {
            nickNameLabel.text = User.instance.nickName;
            userId.text = User.instance.userId;
            // Labels read "On" when the sound plays, so a true mute flag shows "Off".
            effectSound.text = SoundManager.instance.effectMute ? "Off" : "On";
            bgSound.text = SoundManager.instance.bgMute ? "Off" : "On";
            chestAlarm.text = NoticeManager.instance.enableChestNotice ? "On" : "Off";
            // Screen mode counts as "On" only at zoom 2.
            screenMode.text = GAMEManager.instance.screenZoom == 2f ? "On" : "Off";
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        if ( StageManager.instance != null )
        {
            if ( prevState == StageState.Play )
            {
                if ( !prevPause )
                {
                    StageManager.instance.ResumeStage();
                }

                StageManager.instance.currState = prevState;
            }
            else
            {
                // Any state other than Play is resumed and written back unchanged.
                StageManager.instance.ResumeStage();
                StageManager.instance.currState = prevState;
            }
        }
    }

    public void ToggleEffectSound()
    {
        SoundManager.instance.effectMute = !SoundManager.instance.effectMute;
        effectSound.text = SoundManager.instance.effectMute ? "Off" : "On";
    }

    public void ToggleBGSound()
    {
        SoundManager.instance.bgMute = !SoundManager.instance.bgMute;
        bgSound.text = SoundManager.instance.bgMute ? "Off" : "On";
    }

    public void ToggleChestAlarm()
    {
        NoticeManager.instance.enableChestNotice = !NoticeManager.instance.enableChestNotice;
        chestAlarm.text = NoticeManager.instance.enableChestNotice ? "On" : "Off";
    }

    public void ToggleScreenMode()
    {
        // Zoom 1 goes to 2, and any other value, including 2, goes back to 1.
        if ( GAMEManager.instance.screenZoom == 1f )
        {
            GAMEManager.instance.screenZoom = 2f;
        }
        else
        {
            GAMEManager.instance.screenZoom = 1f;
        }
        screenMode.text = GAMEManager.instance.screenZoom == 2f ? "On" : "Off";
    }

    public void InitDataAll()
    {
        UIManager.instance.StartLoading();
        // GAMEManager.ExitGame is passed to the reset as its callback while the loading screen
        // shows.
        DataManager.instance.InitDataAll( GAMEManager.instance.ExitGame );
    }

    public void GoToReviewLink()
    {
        GAMEManager.instance.GoToReviewLink();
    }

    public void GoToLinkNaverCafe()
    {
        Application.OpenURL( "https://community.example/gamecafe" );
    }

    public void GoToLinkFacebook()
    {
        Application.OpenURL( "https://social.example/studiopage" );
    }

    public void GoToLinkPrivacyPolicy()
    {
        Application.OpenURL( "https://legal.example/studio/legal/privacy-policy-ko" );
    }

    public void GoToLinkLegalTerms()
    {
        Application.OpenURL( "https://legal.example/studio/legal/terms-and-conditions-ko" );
    }

    public void BackupData()
    {
        // The backup JSON is tagged with both the app version and the user's data version.
        string backupJson = JsonTransfer.GetJsonBackup(Application.version, User.instance.version );
        NetworkManager.instance.SaveBackup( backupJson, "U", FinishBackup, FailureBackup );
    }

    void FinishBackup()
    {
        // The server reply must carry "restorenumber" for the backup popup to open; without it,
        // nothing is shown.
        if ( NetworkManager.instance.receiveData.ContainsKey( "restorenumber" ) )
        {
            string newRestoreNumber = NetworkManager.instance.receiveData["restorenumber"];
            MainUIManager.realInstance.OpenBackupPopup(newRestoreNumber);	
        }
    }

    void FailureBackup()
    {
        // On failure, the localized "ServerFailure" text is shown in a message popup.
        UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ServerFailure"));
    }
}
