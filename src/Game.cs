/*
 * Static state that the scenes share: one-shot reward flags that managers raise and clear
 * (AdsManager clears giveRewardCredits after each video), and the player's level. currentPlantform
 * reports WebGL and iPhone players as such and any other runtime platform as Android.
 * GetLoginTypeFromString gives None for text that names no LoginType. GetLevelData turns XP into a
 * level: 2500 XP gives 2500 / 1000 + 1 = 3.
 */
using UnityEngine;

public enum LoginType
{
	None,
	Facebook,
	Guest
}

public enum CurrentPlantform
{
	Android,
	iOS,
	WebGL
}

/// <summary>
/// Flags and settings shared by the scenes.
/// </summary>
public static class Game {
	public static string gameSceneName = "Game";

	public static bool giveWildCardDoublePayout;
	public static int WildCardCoinPayout;
	public static bool giveRewardAdDoubleCredits;
	public static bool giveRewardCredits;
	public static bool WildCardTweetAndEarnCredit;
	public static bool WildCardShareAndEarnCredit;
	public static bool WildCardInviteAndEarnCredit;

	public const int XPPerLevel = 1000;
	public static int playerLevel = 1;

	public static CurrentPlantform currentPlantform {
		get {
			switch (Application.platform) {
			case RuntimePlatform.WebGLPlayer:
				return CurrentPlantform.WebGL;
			case RuntimePlatform.IPhonePlayer:
				return CurrentPlantform.iOS;
			default:
				return CurrentPlantform.Android;
			}
		}
	}

	public static bool isConnectedToInternet {
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	public static LoginType GetLoginTypeFromString (string loginType) {
		LoginType type;
		return System.Enum.TryParse (loginType, out type) ? type : LoginType.None;
	}

	public static void GetLevelData (int xp) {
		playerLevel = xp / XPPerLevel + 1;
	}
}
