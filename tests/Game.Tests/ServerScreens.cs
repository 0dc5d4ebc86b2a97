// The lobby screens of the server jobs (mailbox, profile, PvP, raid, rankings, backup), laid out on
// LobbyLayout's lobby with the stack levels a scene gives them: a popup window of the lobby 2, its
// tabs and sub-views 3, what opens from them 4 (message popups are 9).
using System;
using UnityEngine;
using Xunit;

static class ServerScreens {
	/// <summary>
	/// A closed window of the lobby (level 2), or a tab or sub-view inside one (3), or what opens
	/// from that (4).
	/// </summary>
	public static T Window<T>(Component parent, int level = 2) where T : UIBase {
		T window = LobbyLayout.Screen<T>(parent.transform);
		window.uiLevel = level;
		return window;
	}

	/// <summary>
	/// A board's deck view: a cell prefab for each deck coin.
	/// </summary>
	public static GameObject DeckCell() {
		return LobbyLayout.Prefab<UICoinGridItem>(c => c.usedLayer.AddComponent<UISprite>()).gameObject;
	}

	/// <summary>
	/// Frames until the screens' loading ends, that is the reply and its callbacks are through.
	/// </summary>
	public static void WaitLoading() {
		Assert.True(EngineHost.RunUntil(() => !UIManager.instance.isLoading, 20f));
	}

	/// <summary>
	/// A server call made, then frames until the callback it is handed comes.
	/// </summary>
	public static void WaitReply(Action<EventDelegate.Callback> call) {
		bool done = false;
		call(() => done = true);
		Assert.True(EngineHost.RunUntil(() => done, 20f));
	}

	/// <summary>
	/// OK on the last message popup shown.
	/// </summary>
	public static void PressOK() {
		StageScene.LastPopup().OnOK();
	}
}
