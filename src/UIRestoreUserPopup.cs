/*
 * Popup for moving user data between devices through a code label. It copies and pastes the code
 * with Commons.clipBoard, asks GAMEManager to back up the data in init or update mode, or to
 * restore from the code. Backup completion closes the popup only in update mode, and only when the
 * server returned a restore number. A successful restore closes the popup and shows a message
 * whose OK button exits the game. A network failure closes the popup, shows an alert and runs
 * GAMEManager's OnInit(true).
 */
using UnityEngine;

public class UIRestoreUserPopup : UIPopupWindow
{
    public UILabel codeLabel;

    /// <summary>
    /// Chooses the backup mode sent with BackupUserData, and whether FinishBackup may close the
    /// popup.
    /// </summary>
    public bool inInit;

    public void PasteCode()
    {
        codeLabel.text = Commons.clipBoard;
        UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("PasteFromClipboard"));
    }

    public void CopyCode()
    {
        Commons.clipBoard = codeLabel.text;
        UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("CopyToClipboard"));
    }

    public void BackupData()
    {
        string initOrUpdate = string.Empty;

        if (inInit)
            initOrUpdate = "A"; // INIT
        else
            initOrUpdate = "U"; // UPDATE

        GAMEManager.instance.BackupUserData(initOrUpdate, new EventDelegate.Callback(FinishBackup), new EventDelegate.Callback(FailureNetwork));
    }

    public void RestoreData()
    {
        GAMEManager.instance.RestoreUserData(codeLabel.text, new EventDelegate.Callback(FinishRestore), new EventDelegate.Callback(FailureNetwork));
    }

    /// <summary>
    /// In init mode the popup stays open after backup. In update mode it closes only if the
    /// response has "restorenumber". The loading indicator ends in every case.
    /// </summary>
    void FinishBackup()
    {
        if (!inInit)
        {
            if (NetworkManager.instance.receiveData.ContainsKey("restorenumber"))
            {
                Close();
            }
        }

        UIManager.instance.FinishLoading();
    }

    void FinishRestore()
    {
        // The exit popup is shown after loading ends, and its OK button calls ExitGame.
        Close();
        UIManager.instance.FinishLoading();

        var popup = UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("FinishRestoreAndExit"));
        popup.SetOnOK(GAMEManager.instance.ExitGame);
    }

    void FailureNetwork()
    {
        Close();
        UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ServerFailure"));
        UIManager.instance.FinishLoading();
        // Restarts GAMEManager's init with true after the alert is raised.
        GAMEManager.instance.OnInit(true);
    }
}
