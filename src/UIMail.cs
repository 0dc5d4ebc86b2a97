/*
 * One row in the mail box: it shows a mail's title and reward, counts down to the due date, and
 * claims the reward locally or through the server. The countdown coroutine updates once a minute.
 * When the due date passes, it removes the mail and asks the parent box to rebuild without
 * refetching. ReceiveReward stops that coroutine so the mail is not removed twice.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIMail : MonoBehaviour {

	private Mail _mail;
	public Mail mail {
		private get { return _mail; }
		set {
			_mail = value;
			titleLabel.text = _mail.title;
			NGUITools.DestroyChildren(rewardView);
			if (_mail.rewardItem != null) {
				UIItem itemView = _mail.rewardItem.Show(Vector3.zero, rewardView, 0.66f, 1f);
				itemView.showName = false;
				itemView.item.mode = ItemMode.Mail;
				// Only mails with a reward start a countdown, and any earlier one is stopped
				// first.
				if (timeRefresher != null)
					StopCoroutine(timeRefresher);
				timeRefresher = Refresher();
				StartCoroutine(timeRefresher);
			}
		}
	}

	public UILabel titleLabel;
	public Transform rewardView;
	public UILabel remainTime;

	IEnumerator timeRefresher;

	IEnumerator Refresher() {
		// DateTime.MinValue marks a mail without a due date: the time text is blanked and no
		// countdown runs.
		if (mail.dueDate == DateTime.MinValue) {
			remainTime.text = string.Empty;
			timeRefresher = null;
			yield break;
		}
		// Waits one frame before the first update.
		yield return null;
		while (true) {
			// A mail due in 90 minutes shows that interval, then updates after 60 seconds; once
			// the difference goes negative, the loop ends.
			TimeSpan dt = mail.dueDate - DateTime.Now;
			if (dt < TimeSpan.FromTicks(0)) break;
			remainTime.text = Commons.GetLongIntervalTimeString(dt) +
				" " + LocalizationManager.instance.GetText("ToNextTime");
			yield return new WaitForSeconds(60);
		}
		ItemManager.instance.RemoveMail(mail);
		timeRefresher = null;
		GetComponentInParent<UIMailBox>().InitMailBox(false, true);
	}

	public void ConfirmReceiving() {
		// Claims work before the due date or with no due date. Local mails apply at once; server
		// mails apply only after the server removes them.
		if (mail.dueDate > DateTime.Now || mail.dueDate == DateTime.MinValue) {
			if (mail.isLocal)
				ReceiveReward();
			else
				NetworkManager.instance.RemoveMail(mail, ReceiveReward, ReceiveRewardFailure);
		}
	}

	private void ReceiveReward() {
		MainUIManager.realInstance.WaitPopup(2f);
		UIMailBox mailBox = GetComponentInParent<UIMailBox>();  
		// currItemState carries the mail title only while ApplyItem runs, then is reset.
		ItemManager.instance.currItemState = mail.title;        
		bool result = mail.rewardItem.ApplyItem();              
		ItemManager.instance.currItemState = string.Empty;
		ItemManager.instance.RemoveMail(mail);
		if (timeRefresher != null) {
			StopCoroutine(timeRefresher);
			timeRefresher = null;
		}
		// The box is rebuilt without a server refresh, and the result or failure message shows
		// only while the box is open.
		if (mailBox.isOpened) {
			mailBox.InitMailBox(false, false);
			if (result) {
				MainUIManager.realInstance.OpenResultPopup(mail.rewardItem, mailBox.transform);
			} else {
				UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ReceiveMailFailure"));
			}
		}
	}

	private void ReceiveRewardFailure() {
		UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ServerFailure"));
	}

} // end of UIMail class 
