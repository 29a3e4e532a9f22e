/*
 * Keeps one persistent object that counts app launches and, five seconds after startup, may ask
 * the player to rate the game in a yes/no dialog. Accepting opens appURL and records the rating in
 * PreferenceManager.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using DialogCallback = Dialog.Callback;

public class IOSManager : MonoBehaviour
{
	protected IOSManager()
	{
	}

	/// <summary>
	/// Only the first instance survives scene loads and counts the launch, so the count rises once
	/// per run.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			PreferenceManager.launchCount++;
			// Invoke finds RateUs by name, so renaming that method silently stops the prompt.
			Invoke("RateUs", 5f);
			ResetNotifications();
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	private void RateUs()
	{
		// Only an exact count of 8 triggers; resetting to 3 brings it back after five more
		// launches.
		if (PreferenceManager.launchCount == 8 && !PreferenceManager.didRate)
		{
			ShowRateUs(appURL);
			PreferenceManager.launchCount = 3;
		}
	}

	public void ShowDialogWithOkayButton(string title, string message, string buttonText, DialogCallback callback)
	{
		DialogBox.Show(title, message, buttonText, callback);
	}

	public void ShowDialogWithYesNoButton(string title, string message, string yesText, string noText, DialogCallback callback)
	{
		DialogBox.Show(title, message, yesText, noText, callback);
	}

	public void ShowRateUs()
	{
		ShowRateUs(appURL);
	}
  
	private void ShowRateUs(string appID)
	{
		ShowDialogWithYesNoButton("Rate Us", "Enjoying the game? Please take a moment to rate it.", "Rate", "Later", delegate (bool rate)
		{
			// Choosing Later leaves didRate false, so the prompt can return.
			if (rate)
			{
				PreferenceManager.didRate = true;
				Application.OpenURL(appID);
			}
		});
	}

	private float GetiOSVersion()
	{
		return 0f;
	}

	private void SetLocalNotification()
	{
	}

	private void ResetNotifications()
	{
	}

	public static IOSManager instance = null;
  
	public string appURL;
	public string appstoreDevURL;
	public string localNotificationMessage;
}
