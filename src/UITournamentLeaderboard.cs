/*
 * Shows the weekly tournament leaderboard. Each time the panel is enabled it clears the old rows
 * and asks PlayFabManager for the top weekly players if the session is logged in, with a loader
 * shown until the answer arrives. The result event builds one row per player under the UITable and
 * shows when the tournament ends.
 */
using UnityEngine;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System;

public class UITournamentLeaderboard : MonoBehaviour {
	public GameObject leaderboardItemPrefab;
	public GameObject panelLoader;
	public UITable table;

	public UILabel nextResetTimeLable;
	/// <summary>
	/// Holds the rows built for the current result; OnEnable destroys them and starts a new list
	/// before asking again.
	/// </summary>
	List<UITournamentLeaderboardItem> leaderboardEntries = new List<UITournamentLeaderboardItem>();


	void Awake () {
		// The prefab stays inactive as a template, and each clone is activated once it joins the
		// table.
		leaderboardItemPrefab.SetActive (false);
	}

	void OnEnable () {
		PlayFabManager.OnGetWeeklyLeaderboardResult += OnGetWeeklyLeaderboardResultEvent;

		if (leaderboardEntries.Count > 0) {
			foreach (var item in leaderboardEntries) {
				DestroyImmediate (item.gameObject);
			}
			leaderboardEntries = new List<UITournamentLeaderboardItem> ();
		}


		Init ();
	}

	void OnDisable () {
		PlayFabManager.OnGetWeeklyLeaderboardResult -= OnGetWeeklyLeaderboardResultEvent;
	}


	public void Init () {
		leaderboardItemPrefab.SetActive (false);
		if (PlayFabManager.instance.loggedInToCurrentSession) {
			PlayFabManager.instance.GetTopWeeklyLeaderboardPlayers ();
			panelLoader.SetActive (true);
		} else {
			panelLoader.SetActive (false);
		}
	}

	void OnGetWeeklyLeaderboardResultEvent (bool success, List<PlayerLeaderboardEntry> players, DateTime nextResetTime) {
		Debug.Log ("OnGetWeeklyLeaderboardResultEvent " + success);
		// The handler removes itself once the first result arrives, so only one result is handled
		// per enable; on failure only the loader is hidden.
		PlayFabManager.OnGetWeeklyLeaderboardResult -= OnGetWeeklyLeaderboardResultEvent;
		panelLoader.SetActive (false);



		if (success) {
			// The rank is i + 1, so the first player shows standing 1. The list starts empty,
			// which keeps leaderboardEntries[i] lined up with players[i].
			for (int i = 0; i < players.Count; i++) {
				GameObject item = NGUITools.AddChild (table.gameObject, leaderboardItemPrefab);
				item.transform.parent = table.transform;
				leaderboardEntries.Add (item.GetComponent<UITournamentLeaderboardItem> ());


				item.SetActive (true);
				item.GetComponent<UITournamentLeaderboardItem>().panel = this;
				leaderboardEntries[i].UpdateUser(players[i], i + 1);
			}
			table.Reposition ();
			nextResetTimeLable.text = "Tournament ends on " + nextResetTime.ToLongDateString ();
		}
	}
}
