/*
 * Holds coin, credit and booster counts in one instance that outlives scene loads: Awake keeps the
 * first copy and destroys any later one. Each coin or credit change updates the local count first
 * and then sends it to PlayFab. The PlayFab callbacks only log the new balance or the error and
 * leave the local counts as they are. Boosters are counted locally only.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Coins are the PlayFab currency "CH" and credits "CR"; adding or subtracting changes both the
/// local value and the player's balance on the server.
/// </summary>
public class CurrencyManager : MonoBehaviour {
	public static CurrencyManager instance = null;

	[HideInInspector]
	public int Coins;
	[HideInInspector]
	public int Credits;
	[HideInInspector]
	public int Boosters;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	public void AddCoins (int amount) {
		Coins += amount;
		ModifyCurrency ("CH", amount);
	}

	public void SubtractCoins (int amount) {
		Coins -= amount;
		ModifyCurrency ("CH", -amount);
	}

	public void AddCredits (int amount) {
		Credits += amount;
		ModifyCurrency ("CR", amount);
	}

	public void SubtractCredits (int amount) {
		Credits -= amount;
		ModifyCurrency ("CR", -amount);
	}

	public void AddBoosters (int amount) {
		Boosters += amount;
	}

	void ModifyCurrency (string currency, int amount) {
		// Zero takes the add route. A negative amount is sent as a positive subtraction:
		// SubtractCredits(3) arrives here as -3 and requests a subtraction of 3.
		if (amount >= 0) {
			PlayFabClientAPI.AddUserVirtualCurrency (new AddUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = amount }, OnCurrencyModified, OnCurrencyError);
		} else {
			PlayFabClientAPI.SubtractUserVirtualCurrency (new SubtractUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = -amount }, OnCurrencyModified, OnCurrencyError);
		}
	}

	void OnCurrencyModified (ModifyUserVirtualCurrencyResult result) {
		Debug.Log ("Currency " + result.VirtualCurrency + " balance " + result.Balance);
	}

	void OnCurrencyError (PlayFabError error) {
		Debug.Log ("Currency error " + error.ErrorMessage);
	}
}
