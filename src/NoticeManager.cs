/*
 * Schedules and cancels local Android notifications that tell the player when a chest finishes
 * opening, through the SimpleAndroidNotifications plugin. The on/off setting is stored in
 * PlayerPrefs under "ChestNotice", with a default of 1 (on), and is cached in a field once Start
 * has run. Switching it on schedules a notification for each owned chest, and switching it off
 * cancels everything. Each notification's id is the number in the chest's slot name, so the same
 * slot can later be cancelled by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Data;
using Assets.SimpleAndroidNotifications.Enums;

public class NoticeManager : MonoBehaviour {
    private bool _enableChestNotice;
    private bool isInited = false;

    public static NoticeManager instance { get { return GAMEManager.instance.noticeMgr; } }

    /// <summary>
    /// Until Start has cached the value, both accessors re-read PlayerPrefs, so the setter compares
    /// against the stored state. The setter saves and reschedules only when the value actually
    /// changes.
    /// </summary>
    public bool enableChestNotice {
        get {
            if (!isInited) _enableChestNotice = (PlayerPrefs.GetInt("ChestNotice", 1) == 1) ? true : false;
            return _enableChestNotice;
        }
        set {
            if (!isInited) _enableChestNotice = (PlayerPrefs.GetInt("ChestNotice", 1) == 1) ? true : false;

            if(_enableChestNotice != value) {
                _enableChestNotice = value;
                PlayerPrefs.SetInt("ChestNotice", _enableChestNotice ? 1 : 0);
                if (value) AddChestNotices(ItemManager.instance.GetOwnedChests(false));
                else RemoveNoticesAll();
            }
        }
    }

    void Start() {
        InitNotifications();
    }

    /// <summary>
    /// This runs on both pausing and resuming because the flag is not checked, so shown
    /// notifications are hidden each time.
    /// </summary>
    void OnApplicationPause(bool pause) {
        ClearNotifications();
    }

    void OnApplicationQuit() {
        ClearNotifications();
    }

    private void InitNotifications() {
        _enableChestNotice = (PlayerPrefs.GetInt("ChestNotice", 1) == 1) ? true : false;
        isInited = true;

        ClearNotifications();
    }

    private void ClearNotifications() {
        // Clear "displayed" status of our notifications.
        NotificationManager.CancelAllDisplayed();
    }

    public void AddChestNotice(Chest chest) {
        if (!enableChestNotice) return;

        // The open time is the chest's start time plus its duration in seconds. Chests that are
        // already open get no notification, so the Delay below is positive when it is computed.
        DateTime _openTime = chest.getTime.AddSeconds(chest.openTime);
        if(_openTime <= DateTime.Now) return;

        string _msg = chest.name + LocalizationManager.instance.GetText("ChestOpenMsg");
        // The slot named "Slot000" gets a separate free-chest message instead of the chest-name
        // prefix.
        if (chest.slot != null && chest.slot.slotNo == "Slot000") _msg = LocalizationManager.instance.GetText("FreeChestOpenMsg");

        // The Id comes from the slot name, so "Slot003" becomes 3. RemoveChestNotice derives the
        // id the same way.
        var _param = new NotificationParams {
            Id = int.Parse(chest.slot.slotNo.Replace("Slot", string.Empty)),
            Delay = _openTime - DateTime.Now,
            Title = Application.productName,
            Message = _msg,
            Ticker = _msg,
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIcon = NotificationIcon.Unit,
            SmallIconColor = Color.white,
            LargeIcon = "app_icon",
            ExecuteMode = NotificationExecuteMode.Exact
        };

        // Send notification with delay and with custom settings.
        NotificationManager.SendCustom(_param);
    }

    public void AddChestNotices(List<Chest> chests) {
        if (!enableChestNotice) return;

        for (int i = 0; i < chests.Count; i++) {
            AddChestNotice(chests[i]);
        }
    }

    public void RemoveChestNotice(Chest chest) {
        int _notiId = int.Parse(chest.slot.slotNo.Replace("Slot", string.Empty));
        NotificationManager.Cancel(_notiId);
    }

    public void RemoveNoticesAll() {
        // Cancel all notifications. So "displayed" notifications will be hidden and pending notifications will be cancelled.
        NotificationManager.CancelAll();
    }
}
