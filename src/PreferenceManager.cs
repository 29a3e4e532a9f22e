/*
 * Each property reads and writes one PlayerPrefs key of the same name. Booleans are stored as 1 or
 * 0, and any other stored number reads as false. Missing keys give 0, false, or the text None for
 * loginType, which GetLoginTypeFromString turns back into LoginType.None.
 */
using UnityEngine;

/// <summary>
/// The player's settings on this device, kept in PlayerPrefs.
/// </summary>
public static class PreferenceManager {

	public static int launchCount {
		get { return PlayerPrefs.GetInt ("launchCount", 0); }
		set { PlayerPrefs.SetInt ("launchCount", value); }
	}

	public static bool didRate {
		get { return PlayerPrefs.GetInt ("didRate", 0) == 1; }
		set { PlayerPrefs.SetInt ("didRate", value ? 1 : 0); }
	}

	public static bool isLoggedIn {
		get { return PlayerPrefs.GetInt ("isLoggedIn", 0) == 1; }
		set { PlayerPrefs.SetInt ("isLoggedIn", value ? 1 : 0); }
	}

	public static int guestAvatarIndex {
		get { return PlayerPrefs.GetInt ("guestAvatarIndex", 0); }
		set { PlayerPrefs.SetInt ("guestAvatarIndex", value); }
	}

	public static string loginType {
		get { return PlayerPrefs.GetString ("loginType", LoginType.None.ToString ()); }
		set { PlayerPrefs.SetString ("loginType", value); }
	}
}
