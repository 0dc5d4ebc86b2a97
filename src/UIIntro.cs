/*
 * Drives the intro screen's status line and its buttons. Setting message starts one LabelChanger
 * coroutine that redraws message, process and a cycling dot suffix every frame, and setting it
 * empty stops that coroutine. Stop and WaitLogin both clear the status and disable the intro
 * button, and differ only in whether the login and restore buttons show. Login then hides those
 * buttons and hands the loaded user info to GAMEManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIIntro : UIBase
{
    public UILabel introLabel;
    public GameObject touchToStart;
    public UIButton introBtn;
    public GameObject loginBtn;
    public GameObject restoreBtn;

    /// <summary>
    /// Handle of the running LabelChanger, kept so the message setter can tell whether one already
    /// runs and can stop it.
    /// </summary>
    private IEnumerator labelChanger;

    private string _message = string.Empty;
    public string process = string.Empty;

    public string message
    {
        private get
        {
            return _message;
        }
        set
        {
            _message = value;
            // Every new message clears process, so progress text from an earlier step is not
            // appended to the new message.
            this.process = string.Empty;
            if ( string.IsNullOrEmpty(_message) )
            {
                if ( labelChanger != null )
                {
                    StopCoroutine(labelChanger);
                    labelChanger = null;
                }
            }
            else
            {
                if ( labelChanger == null )
                {
                    labelChanger  = LabelChanger();
                    StartCoroutine(labelChanger);
                }
            }
        }
    }

    void Start()
    {
        UIManager.instance.FitSize(this);
    }

    IEnumerator LabelChanger()
    {
        string suffix = string.Empty;
        float delta = 0f;
        while ( introLabel.gameObject.activeSelf )
        {
            introLabel.text = message + process + suffix;

            // delta collects frame time, and subtracting 1 instead of zeroing keeps the remainder,
            // so one dot is added per second: "" becomes "." at 1 s, ".." at 2 s, "..." at 3 s and
            // "" again at 4 s.
            if ( delta >= 1f )
            {
                if ( suffix == "..." )
                {
                    suffix = string.Empty;
                }
                else
                {
                    suffix += ".";
                }
                delta -= 1f;
            }

            yield return null;

            delta += Time.deltaTime;
        }
    }

    public void Stop()
    {
        message = string.Empty;
        introLabel.text = string.Empty;
        touchToStart.SetActive(false);
        introBtn.isEnabled = false; 
        loginBtn.SetActive(false);
        restoreBtn.SetActive(false);
    }

    public void WaitLogin()
    {
        message = string.Empty;
        introLabel.text = string.Empty;
        touchToStart.SetActive(false);
        introBtn.isEnabled = false; 
        loginBtn.SetActive(true);
        restoreBtn.SetActive(true);
    }

    public void Login()
    {
        loginBtn.SetActive(false);
        restoreBtn.SetActive(false);
        GAMEManager.instance.user = DataManager.instance.GetUserInfo();
        GAMEManager.instance.OnInit(true);
    }

    public void Restore()
    {
        MainUIManager.realInstance.OpenRestoreUserPopup(true);
    }

    public void Finish()
    {
        GAMEManager.instance.FinishIntro();
    }
}
