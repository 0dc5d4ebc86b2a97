/*
 * Mail box popup that rebuilds its rows in a coroutine on every enable, optionally refetching mail
 * from the server first. Rows are made from the prefab, and each row's UIMail runs its own
 * countdown. Rows call InitMailBox back when they expire or are claimed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMailBox : UIPopupWindow {
	
	public UIGrid grid;
	public UIPanel panel;
	public UIScrollView scrollView;
	public GameObject prefMailItem;
	public GameObject newIcon;

	void OnEnable() {
		InitMailBox(true, true);
	}

	/// <summary>
	/// onEnable true skips the menu new-icon update.
	/// </summary>
	public void InitMailBox(bool onEnable = false, bool refreshServer = true) {
		if (!onEnable) {
			UIMainMenu.instance.UpdateNewIcon(MainMenu.Default);
		}
		// Only one rebuild runs at a time; calls made during a rebuild are dropped.
		if (initializer == null) {
			initializer = MailBoxInitializer(refreshServer);
			StartCoroutine(initializer);
		}
	}

	IEnumerator initializer;
	public IEnumerator MailBoxInitializer(bool refreshServer = true) {
		NGUITools.DestroyChildren(grid.transform);
		bool widgetsAreStatic = panel.widgetsAreStatic;
		panel.widgetsAreStatic = false;
		UIManager.instance.StartLoading();
		// Waits for the server refresh before reading the mail list.
		if (refreshServer)
			yield return StartCoroutine(NetworkManager.instance.RefreshMails(null, null));
		List<Mail> mailList = ItemManager.instance.GetMailList();
		int mailCount = 0;
		for (int i = 0; i < mailList.Count; i++, mailCount++) {
			// Local mails with a due date are skipped when they have no reward or are past due;
			// mailCount counts only shown rows, e.g. 7 mails with 2 skipped gives 5.
			if (mailList[i].rewardItem == null || mailList[i].dueDate < DateTime.Now) {
				if (mailList[i].isLocal && mailList[i].dueDate != DateTime.MinValue) {
					mailCount--;
					continue;
				}
			}
			GameObject mail = NGUITools.AddChild(grid.gameObject, prefMailItem);
			UIMail itemView = mail.GetComponent<UIMail>();
			if (itemView != null)
				itemView.mail = mailList[i];
		}
		grid.Reposition();
		scrollView.enabled = true;
		scrollView.ResetPosition();
		// Scrolling is enabled only for more than five rows.
		if (mailCount > 5) {
			scrollView.enabled = true;
		} else {
			scrollView.enabled = false;
		}
		panel.widgetsAreStatic = widgetsAreStatic;
		UIManager.instance.FinishLoading();
		// Clearing the handle lets the next InitMailBox start a rebuild.
		initializer = null;
	}

	public void SetNew(bool isNew) {
		newIcon.SetActive(isNew);
	}

}
