// Stand-in of the game's ad service (rewarded video ads for roulette spins). There is no ad
// network here: no ad is ever ready, so the game takes its no-ad path. It lives on the
// GAMEManager object, where it is found or added on first use.
using UnityEngine;

public class AdsManager : MonoBehaviour {
	private static AdsManager _instance;

	public static AdsManager instance {
		get {
			if (_instance == null) {
				GameObject host = GAMEManager.instance.gameObject;
				_instance = host.GetComponent<AdsManager>();
				if (_instance == null) _instance = host.AddComponent<AdsManager>();
			}
			return _instance;
		}
	}

	public bool IsReady() {
		return false;
	}

	/// <summary>No ad is shown, so the reward callback never runs.</summary>
	public void ShowRulletAds(EventDelegate.Callback onRewarded) {
	}
}
