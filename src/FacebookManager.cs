/*
 * Wraps the Facebook SDK in one instance kept across scene loads. GetProfileInfo fills facebookID
 * and facebookName from the Graph API, and GetProfilePic needs that id for its URL, so it must run
 * after the info arrives. Invite and Share each pay CREDITS_REWARD credits once per raised Game
 * flag, and only for a result with no error that wasn't cancelled. ShareScreenshot saves a
 * screenshot, reads it back and posts it with a caption.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour {
	public static FacebookManager instance = null;

	public string appName;
	public string appLink;

	[HideInInspector]
	public string facebookName;
	[HideInInspector]
	public string facebookID;
	[HideInInspector]
	public Sprite profilePic;

	const int CREDITS_REWARD = 5;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	public void LogEvent (string eventName, Dictionary<string, object> parameters = null) {
		FB.LogAppEvent (eventName, null, parameters);
	}

	public void GetProfilePic () {
		StartCoroutine (FetchProfilePic ("https://graph.facebook.com/" + facebookID + "/picture?width=128&height=128"));
	}

	IEnumerator FetchProfilePic (string url) {
		WWW www = new WWW (url);
		yield return www;

		// A failed download leaves profilePic as it was.
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D texture = www.texture;
			profilePic = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (.5f, .5f), 200f);
		}
	}

	public void GetProfileInfo () {
		FB.API ("/me?fields=id,name", HttpMethod.GET, (IGraphResult result) => {
			if (!string.IsNullOrEmpty (result.Error)) {
				Debug.Log ("GetProfileInfo Error : " + result.Error);
				return;
			}
			facebookID = result.ResultDictionary["id"].ToString ();
			facebookName = result.ResultDictionary["name"].ToString ();
			Debug.Log ("GetProfileInfo : " + facebookName + " " + facebookID);
		});
	}

	public void Invite () {
		FB.AppRequest ("Come and play " + appName + " with me!", "Invite friends", (IAppRequestResult result) => {
			if (string.IsNullOrEmpty (result.Error) && !result.Cancelled) {
				LogEvent ("Invite Sent");
				if (Game.WildCardInviteAndEarnCredit) {
					// The flag is cleared before the reward, so another invite before the flag is
					// raised again earns nothing.
					Game.WildCardInviteAndEarnCredit = false;
					GiveCreditsReward ();
				}
			}
		});
	}

	public void Share () {
		FB.ShareLink (new Uri (appLink), appName, "Come and play " + appName + " with me!", null, (IShareResult result) => {
			if (string.IsNullOrEmpty (result.Error) && !result.Cancelled) {
				LogEvent ("Link Shared");
				if (Game.WildCardShareAndEarnCredit) {
					Game.WildCardShareAndEarnCredit = false;
					GiveCreditsReward ();
				}
			}
		});
	}

	void GiveCreditsReward () {
		// The credits are added when the dialog calls back, whatever it reports. The dialog stays
		// open until answered, since autoClose is false.
		DialogBox.Show (appName, "You got " + CREDITS_REWARD + " free Credits", "OK", (confirmed) => {
			CurrencyManager.instance.AddCredits (CREDITS_REWARD);
		}, false, 2.0f);
	}

	public void ShareScreenshot () {
		StartCoroutine (UploadScreenshot ());
	}

	IEnumerator UploadScreenshot () {
		string imageName = "Screenshot.png";
		ScreenCapture.CaptureScreenshot (imageName);
		// The file is read back from persistentDataPath after the end of this frame, which assumes
		// the capture has been written there by then.
		yield return new WaitForEndOfFrame ();

		WWWForm form = new WWWForm ();
		form.AddBinaryData ("image", File.ReadAllBytes (Path.Combine (Application.persistentDataPath, imageName)), imageName, "image/png");
		form.AddField ("caption", "Playing " + appName + " " + appLink);
		FB.API ("me/photos", HttpMethod.POST, (IGraphResult result) => {
			Debug.Log ("ShareScreenshot : " + (string.IsNullOrEmpty (result.Error) ? result.RawResult : result.Error));
		}, form);
	}
}
