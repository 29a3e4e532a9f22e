/*
 * Runs the in-game store panel, which has three tabs: trading credits for coins, buying booster
 * packs with coins, and earning credits through a video ad, a share, an invite or a tweet. Each
 * Show*Tab method activates one tab, lights its glow object and colours its label, and the
 * boosters tab also refreshes the booster count labels. Purchases check the balance in
 * CurrencyManager first and change nothing if it is too low. Booster purchases raise counts in the
 * shared PlayFabManager.instance.boostersData, save it as PlayFab user data, then refresh the
 * labels.
 */
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using System.Collections.Generic;

public class UIStore : MonoBehaviour {
	/// <summary>
	/// Only one glow object is on at a time; each Show*Tab method turns one on and the other two
	/// off.
	/// </summary>
	public GameObject boostersTabGlow;
	public GameObject creditsTabGlow;
	public GameObject coinsTabGlow;

	[Space(10)]
	public GameObject coinsTab;
	public UILabel coinsTabLabel;
	public GameObject boostersTab;
	public UILabel boostersTabLabel;
	public GameObject creditsTab;
	public UILabel creditsTabLabel;

	/// <summary>
	/// Shown only on WebGL, where WatchVideoAdAndEarnCredits returns without playing anything.
	/// </summary>
	public GameObject watchVideoDisabledSprite;

	/// <summary>
	/// The selected tab's label gets tabSelectedColor and the other two get tabDefaultColor.
	/// </summary>
	public Color tabDefaultColor;
	public Color tabSelectedColor;



	[Space(10)]
	public UILabel coinsRewardCountLabel;
	public UILabel singleDaubRewardCountLabel;
	public UILabel doubleDaubRewardCountLabel;
	public UILabel doubleCoinsRewardCountLabel;
	public UILabel instaWinRewardCountLabel;


	private void OnEnable () {

	}

	#region TABS
	public void ShowBoostersTab () {
		coinsTab.SetActive (false);
		boostersTab.SetActive (true);
		creditsTab.SetActive (false);

		boostersTabGlow.SetActive (true);
		creditsTabGlow.SetActive (false);
		coinsTabGlow.SetActive (false);

		// Counts are read again on every switch to this tab, so the labels match the current
		// boostersData.
		UpdateBoostersCount ();

		coinsTabLabel.color = tabDefaultColor;
		boostersTabLabel.color = tabSelectedColor;
		creditsTabLabel.color = tabDefaultColor;
	}
	public void ShowCreditsTab () {
		// While didSelectCards is set, only the dialog appears and the current tab stays as it
		// was.
		if (GameManager.instance.didSelectCards) {
			DialogBox.Show ("Alert", "Credit screen is not available now", "OK", null, false, 2);
			return;
		}

		coinsTab.SetActive (false);
		boostersTab.SetActive (false);
		creditsTab.SetActive (true);


		boostersTabGlow.SetActive (false);
		creditsTabGlow.SetActive (true);
		coinsTabGlow.SetActive (false);

		if (Game.currentPlantform == CurrentPlantform.WebGL) {
			watchVideoDisabledSprite.SetActive (true);
		} else {
			watchVideoDisabledSprite.SetActive (false);
		}

		coinsTabLabel.color = tabDefaultColor;
		boostersTabLabel.color = tabDefaultColor;
		creditsTabLabel.color = tabSelectedColor;
	}
	public void ShowCoinsTab () {
		coinsTab.SetActive (true);
		boostersTab.SetActive (false);
		creditsTab.SetActive (false);

		boostersTabGlow.SetActive (false);
		creditsTabGlow.SetActive (false);
		coinsTabGlow.SetActive (true);

		coinsTabLabel.color = tabSelectedColor;
		boostersTabLabel.color = tabDefaultColor;
		creditsTabLabel.color = tabDefaultColor;
	}
	#endregion


	#region COINS
	/// <summary>
	/// Every pack trades at 120 coins per credit: 11 credits give 1320 coins, 55 give 6600 and 110
	/// give 13200.
	/// </summary>
	public void BuyCoinsPack1 () {
		BuyCoins (11, 1320);
	}

	public void BuyCoinsPack2 () {
		BuyCoins (55, 6600);
	}

	public void BuyCoinsPack3 () {
		BuyCoins (110, 13200);
	}


	public void BuyCoins (int cost, int coinsAmount) {
		Debug.Log ("BuyCoins cost : " + cost + " coinsAmount " + coinsAmount);
		// The check uses <=, so a player with exactly 11 credits can buy pack 1 and is left with
		// 0.
		if (cost <= CurrencyManager.instance.Credits) {
			CurrencyManager.instance.SubtractCredits (cost);
			CurrencyManager.instance.AddCoins (coinsAmount);
			DialogBox.Show ("Congrats", "You have succesfully converted your credits to coins", "OK", null, false, 2);
		} else {
			DialogBox.Show ("Alert", "Not enough Credits", "OK", null, false, 2);
		}
	}
	#endregion

	#region BOOSTERS
	/// <summary>
	/// Pack 1 costs 396 coins and adds 1 CoinReward, 1 DoubleDaub and 1 SingleDaub booster, so
	/// 1+1+0+0+1 = 3, which matches boostersAmount.
	/// </summary>
	public void BuyBoostersPack1 () {
		int cost = 396;
		int boostersAmount = 3;

		if (cost <= CurrencyManager.instance.Coins) {
			CurrencyManager.instance.SubtractCoins (cost);
			// Counts are raised on the entries of the shared PlayFabManager.instance.boostersData,
			// and that same object is serialized below.
			BoostersData boostersData = PlayFabManager.instance.boostersData;
		

			Booster coinsRewardBooster = boostersData.boosters.Find (b => b.type == WildCardType.CoinReward);
			coinsRewardBooster.count += 1;

			Booster doubleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoubleDaub);
			doubleDaubBooster.count += 1;

			Booster doublePayoutBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoublePayout);
			doublePayoutBooster.count += 0;

			Booster instaWinBooster = boostersData.boosters.Find (b => b.type == WildCardType.InstantWin);
			instaWinBooster.count += 0;

			Booster singleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.SingleDaub);
			singleDaubBooster.count += 1;

			// The data is saved privately under the key "boostersData" before the labels refresh,
			// then the purchase is added to the booster tally and the coins-spent stat.
			PlayFabManager.instance.UpdateUserData ("boostersData", JSONHelper.SerializeJSON<BoostersData> (PlayFabManager.instance.boostersData), UserDataPermission.Private);
			UpdateBoostersCount ();
			DialogBox.Show ("Congrats", "You got 3 Boosters", "OK", null, false, 2);
			CurrencyManager.instance.AddBoosters (boostersAmount);
			PlayFabManager.instance.UpdateCoinsSpent (cost);
		} else {
			DialogBox.Show ("Alert", "Not enough Coins", "OK", null, false, 2);
		}
	}

	/// <summary>
	/// Pack 2 costs 1320 coins and adds 2+3+1+1+3 = 10 boosters across the five types, which
	/// matches boostersAmount.
	/// </summary>
	public void BuyBoostersPack2 () {
		int cost = 1320;
		int boostersAmount = 10;
		if (cost <= CurrencyManager.instance.Coins) {
			CurrencyManager.instance.SubtractCoins (cost);


			BoostersData boostersData = PlayFabManager.instance.boostersData;

			Booster coinsRewardBooster = boostersData.boosters.Find (b => b.type == WildCardType.CoinReward);
			coinsRewardBooster.count += 2;

			Booster doubleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoubleDaub);
			doubleDaubBooster.count += 3;

			Booster doublePayoutBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoublePayout);
			doublePayoutBooster.count += 1;

			Booster instaWinBooster = boostersData.boosters.Find (b => b.type == WildCardType.InstantWin);
			instaWinBooster.count += 1;

			Booster singleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.SingleDaub);
			singleDaubBooster.count += 3;



			PlayFabManager.instance.UpdateUserData ("boostersData", JSONHelper.SerializeJSON<BoostersData> (PlayFabManager.instance.boostersData), UserDataPermission.Private);
			UpdateBoostersCount ();
			DialogBox.Show ("Congrats", "You got 10 Boosters", "OK", null, false, 2);
			CurrencyManager.instance.AddBoosters (boostersAmount);
			PlayFabManager.instance.UpdateCoinsSpent (cost);
		} else {
			DialogBox.Show ("Alert", "Not enough Coins", "OK", null, false, 2);
		}
	}

	/// <summary>
	/// Each Find result is dereferenced at once, so boostersData.boosters is expected to hold an
	/// entry of all five booster types.
	/// </summary>
	private void UpdateBoostersCount () {
		BoostersData boostersData = PlayFabManager.instance.boostersData;

		Booster coinsRewardBooster = boostersData.boosters.Find (b => b.type == WildCardType.CoinReward);
		coinsRewardCountLabel.text = coinsRewardBooster.count.ToString ();

		Booster doubleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoubleDaub);
		doubleDaubRewardCountLabel.text = doubleDaubBooster.count.ToString ();


		Booster doublePayoutBooster = boostersData.boosters.Find (b => b.type == WildCardType.DoublePayout);
		doubleCoinsRewardCountLabel.text = doublePayoutBooster.count.ToString ();

		Booster instaWinBooster = boostersData.boosters.Find (b => b.type == WildCardType.InstantWin);
		instaWinRewardCountLabel.text = instaWinBooster.count.ToString ();


		Booster singleDaubBooster = boostersData.boosters.Find (b => b.type == WildCardType.SingleDaub);
		singleDaubRewardCountLabel.text = singleDaubBooster.count.ToString ();

		// After the labels update, this also sets GameManager.canUpdateWildCards and resets the
		// wildCardLoader fill to 0.
		GameManager.instance.canUpdateWildCards = true;
		GameManager.instance.wildCardLoader.fillAmount = 0;
	}
	#endregion


	#region CREDITS
	public void WatchVideoAdAndEarnCredits () {
		// WebGL gets no video ads; the credits tab covers this option with
		// watchVideoDisabledSprite there.
		if (Game.currentPlantform == CurrentPlantform.WebGL) {
			return;
		}


		if (AdsManager.instance.rewardVideoReady) {
			FacebookManager.instance.LogEvent ("AddCredits", new Dictionary<string, object>() {{ "Opened Watch Ad Panel", true }});
			// The reward flag is set before ShowRewardVideo is called, so it is already set when
			// the video starts.
			Game.giveRewardCredits = true;
			AdsManager.instance.ShowRewardVideo ();
		} else {
			DialogBox.Show ("No Ads", "No Ads to show", "OK", null, false, 2);
		}
	}

	public void ShareAndEarnCredits () {
		// Like the invite and tweet paths, this grants nothing here; it only sets a Game flag and
		// starts the Facebook share.
		Game.WildCardShareAndEarnCredit = true;

		FacebookManager.instance.Share ();
	}

	public void InviteAndEarnCredits () {
		Game.WildCardInviteAndEarnCredit = true;

		FacebookManager.instance.Invite ();
	}

	public void TweetAndEarnCredits () {
		// On WebGL, 5 credits are added right after WebTweet. On other platforms, only a flag is
		// set and a Twitter login starts, with no credits given here.
		if (Game.currentPlantform == CurrentPlantform.WebGL) {
			TwitterManager.instance.WebTweet ();
			CurrencyManager.instance.AddCredits (5);
		} else {
			Game.WildCardTweetAndEarnCredit = true;
			TwitterManager.instance.Login (false);
		}
	}
	#endregion

	public void CloseStore () {
		// Closing the store sets the game state back to GameScene before the panel is hidden.
		GameManager.instance.currentGameState = InGameState.GameScene;
		gameObject.SetActive (false);
	}
}
