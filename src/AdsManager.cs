using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {
	public static AdsManager instance = null;

	public string rewardedVideoPlacement = "rewardedVideo";
	public string interstitialPlacement = "video";

	public bool rewardVideoReady {
		get { return Advertisement.IsReady (rewardedVideoPlacement); }
	}

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	public void ShowRewardVideo () {
		Advertisement.Show (rewardedVideoPlacement, new ShowOptions { resultCallback = OnRewardVideoResult });
	}

	/// <summary>
	/// Only a video watched to the end earns the store's reward, and the flag counts for one video.
	/// </summary>
	void OnRewardVideoResult (ShowResult result) {
		if (result == ShowResult.Finished && Game.giveRewardCredits) {
			CurrencyManager.instance.AddCredits (5);
		}
		Game.giveRewardCredits = false;
	}

	public void ShowInterstitial () {
		Advertisement.Show (interstitialPlacement);
	}
}
