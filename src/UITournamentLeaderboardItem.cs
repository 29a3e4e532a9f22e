/*
 * One leaderboard row. UpdateUser fills the name, score and standing labels at once, then asks
 * PlayFab for that player's facebookID user data. If a Facebook ID is found, the profile picture
 * is downloaded. If not, the row hides itself and asks the parent panel's table to reposition.
 */
using UnityEngine;
using PlayFab.ClientModels;
using System.Collections.Generic;
using PlayFab;
using System.Collections;


public class UITournamentLeaderboardItem : MonoBehaviour {
	[HideInInspector]
	public string playfabID;
	
	public GameObject loader;
	public UILabel nameLabel;
	public UILabel ScoreLabel;
	public UILabel standingLabel;
	public UI2DSprite profilePic;
	public Color localPlayerColor;
	private string pictureURL;

	[HideInInspector]
	public UITournamentLeaderboard panel;

	void OnEnable () {

	}

	void Start () {
		loader.SetActive (true);
	}

	public void UpdateUser (PlayerLeaderboardEntry player, int standing) {
		// Labels are filled before the Facebook lookup finishes, so the row shows text while the
		// picture loads.
		gameObject.name = player.DisplayName;

		playfabID = player.PlayFabId;
		GetOpponenetFacebookID (player);
		nameLabel.text = player.DisplayName;
		ScoreLabel.text = player.StatValue.ToString ();
		standingLabel.text = standing.ToString ();

		if (isLocalPlayer (player)) {
			nameLabel.color = localPlayerColor;
			ScoreLabel.color = localPlayerColor;
		}

		// Players with no display name get a random label from "Player_100" to "Player_998", since
		// the upper bound of the int Random.Range is exclusive.
		if (string.IsNullOrEmpty (player.DisplayName)) {
			string name = "Player_" + Random.Range (100, 999);
			nameLabel.text = name;
		}
	}

	void GetOpponenetFacebookID (PlayerLeaderboardEntry player) {

		// A Unity object compares equal to null once destroyed, so these checks stop work on rows
		// removed while the request was pending.
		if (this == null) {
			return;
		}

		var userDataRequest = new GetUserDataRequest { PlayFabId = player.PlayFabId, Keys = new List<string>() {"facebookID"}  };

		PlayFabClientAPI.GetUserData (userDataRequest, (result) => {
			if (this == null) {
				return;
			}
			UserDataRecord record;
			result.Data.TryGetValue ("facebookID", out record);

			// If the player has no facebookID record, the row is hidden and the table repositions
			// so the remaining rows close the gap.
			if (record != null) {
				string facebookID = record.Value;
				ShowProfilePictureAndName (playfabID, facebookID);
			} else {
				gameObject.SetActive (false);
				panel.table.Reposition ();
			}
		}, (error) => {
			Debug.Log ("Got error retrieving GetOpponenetFacebookID");
		});
	}

	bool isLocalPlayer (PlayerLeaderboardEntry player) {
		return player.PlayFabId == PlayFabManager.instance.playFabID;
	}

	void ShowProfilePictureAndName (string playfabID, string facebookID) {
		if (this == null) {
			return;
		}
		// An empty ID both hides the row and falls into the else branch below, which sets a guest
		// avatar from GuestAvatars/0 to GuestAvatars/3.
		if (string.IsNullOrEmpty (facebookID)) {
			gameObject.SetActive (false);
			panel.table.Reposition ();
		}

		if (!string.IsNullOrEmpty (facebookID)) {
			pictureURL = "https://graph.facebook.com/" + facebookID + "/picture?width=80&height=80";
			StartCoroutine (FetchProfilePic (pictureURL));
		} else {
			Debug.Log ("ShowProfilePictureAndName 2: ");

			loader.SetActive (false);
			profilePic.sprite2D = Resources.Load<Sprite>("GuestAvatars/" + Random.Range(0, 4));
		}
	}

	IEnumerator FetchProfilePic (string url) {
		WWW www = new WWW (url);
		yield return www;

		// The loader is hidden only when the download succeeds; on an error the loader stays and
		// the sprite is left unchanged.
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D texture = www.texture;
			Rect rect = new Rect (0, 0, texture.width, texture.height);
			profilePic.sprite2D = Sprite.Create (texture, rect, new Vector2 (0.5f, 0.5f), 200f);

			loader.SetActive (false);
		}    
	}
}
