/*
 * Create instantiates one of three popup prefabs under the shared popup panel and marks it to be
 * destroyed on close. The caller then sets message and the callbacks; OnOK and OnCancel record the
 * choice and close, and OnClose runs the matching callback.
 */
using UnityEngine;

public class UIMessagePopup : UIPopupWindow
{
    [SerializeField]
    private UILabel messageLabel;

    private EventDelegate onOK;
    private EventDelegate onCancel;

    private bool isOK;

    public UILabel[] buttonLabels;

    public string message
    {
        set
        {
            messageLabel.text = value;
        }
    }

    public static UIMessagePopup Create( UIPopupType type )
    {
        GameObject newMsgPopup = null;

        switch ( type )
        {
        case UIPopupType.Alert:
            newMsgPopup = GameObject.Instantiate(UIManager.instance.prefAlert, UIManager.instance.popupPanel, false);
            break;
        case UIPopupType.OKCancel:
            newMsgPopup = GameObject.Instantiate(UIManager.instance.prefOKPopup, UIManager.instance.popupPanel, false);
            break;
        case UIPopupType.Message:
        // Message and any type not listed fall back to the plain message prefab.
        default:
            newMsgPopup = GameObject.Instantiate(UIManager.instance.prefMsgPopup, UIManager.instance.popupPanel, false);
            break;
        }
        // isInstant makes UIPopupWindow destroy this popup when it closes instead of hiding it.
        newMsgPopup.GetComponent<UIMessagePopup>().isInstant = true;

        return newMsgPopup.GetComponent<UIMessagePopup>();
    }

    public void SetOnOK( EventDelegate.Callback callback )
    {
        // Each call replaces the previous OK callback.
        onOK = new EventDelegate( callback );
    }

    public void SetOnCancel( EventDelegate.Callback callback )
    {
        onCancel = new EventDelegate( callback );
    }

    public void OnOK()
    {
        isOK = true;
        Close();
    }

    public void OnCancel()
    {
        isOK = false;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();

        // isOK starts false, so a close that did not come through OnOK runs onCancel; a missing
        // callback is skipped.
        if ( isOK )
        {
            if ( onOK != null )
            {
                onOK.Execute();
            }
        }
        else
        {
            if ( onCancel != null )
            {
                onCancel.Execute();
            }
        }
    }
}
