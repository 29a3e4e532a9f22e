/*
 * Keeps one persistent Twitter helper that chains login, an email request and tweet composing
 * through the Twitter kit's callbacks. Login stores whether to attach a screenshot, a successful
 * login requests the email, and that success composes a tweet with the kit's current session. When
 * an image is wanted, a screenshot is captured under a random name, and the composer opens only
 * after the end of the frame. A successful tweet grants 5 credits once, if the game's wildcard
 * flag is set. WebTweet instead opens the intent page through evaluated JavaScript.
 */
using System.Collections;
using TwitterKit.Unity;
using UnityEngine;

/// <summary> Class to encapsulate Twitter LogIn and Tweet features  </summary>

public class TwitterManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject, so this keeps the
	/// surviving instance.
	/// </summary>
	public static TwitterManager instance = null;

	public string gameName;
	[Tooltip("Just type with hashtag without # symbol")]
	public string hashTag;
	/// <summary>
	/// Set by Login and read when composing, so the choice survives the asynchronous login and
	/// email callbacks.
	/// </summary>
	bool tweetImage = false;

	const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
	const string TWEET_LANGUAGE = "en";

    public string appStoreBitlyLink;

    protected TwitterManager() { } // singleton

    void Awake()
	{
		if (instance == null) 
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
			Init ();
		} 
		else if(instance != this)
		{
			Destroy (gameObject);
		}
	}

	private void Init()
	{
		Twitter.AwakeInit();  // call awakeInit to define callback gameobject
		Twitter.Init();       // initial kit
	}


	/// <summary> Use this method to LoginIn to Twitter </summary>
	/// <param name="tweetImage">After LoginIn do you want to take tweet with game screenshot</param>
	public void Login(bool tweetImage)
	{
		this.tweetImage=tweetImage;
		Twitter.LogIn(LoginCompleteWithEmail, (error) =>
			{
				Debug.Log(error.message + " Code " + error.code);
			});
	}


	public void LoginCompleteWithEmail(TwitterSession session)
	{
        Debug.Log("LoginCompleteWithEmail()");
		Twitter.RequestEmail(session, RequestEmailComplete, (error) =>
			{
				Debug.Log(error.message);
			});
	}

	public void RequestEmailComplete(string email)
	{
        Debug.Log ("email=" + email);
        // Uses the kit's stored session, since this callback receives only the email string.
        LoginCompleteWithCompose(Twitter.Session);
	}

	public void LoginCompleteWithCompose(TwitterSession session)
	{
		string url = string.Empty;
        Debug.Log("Tweet tweetImage " + tweetImage);
		if (tweetImage) 
		{
			// Random.Range with ints excludes the upper bound, so names run from Screenshot_1.png
			// to Screenshot_9998.png.
			string imageName = "Screenshot_" + Random.Range (1, 9999) + ".png";
			ScreenCapture.CaptureScreenshot (imageName);
			Debug.Log ("Screenshot location=" + Application.persistentDataPath +"/"+ imageName);
			url = "file://" + Application.persistentDataPath +"/"+ imageName;
		}
        Debug.Log("Tweet tweetImage url " + url);
		// The screenshot is written at the end of the frame, so the composer opens after it.
		StartCoroutine(AtEndOfFrame(() => Twitter.Compose (session, tweetImage? url: null, "Hey check this " + gameName + " out " + appStoreBitlyLink, new string[]{"#" + hashTag}, (tweetId) =>
			{
				Debug.Log ("Tweet Success, tweetId=" + tweetId);
                if (Game.WildCardTweetAndEarnCredit)
                {
                    // Cleared before the dialog, so a later tweet success does not grant the
                    // reward again.
                    Game.WildCardTweetAndEarnCredit = false;

                    DialogBox.Show(gameName, "You got " + 5 + " free Credits", "OK", (confirmed) =>
                    {
                        StartCoroutine(RewardNow(0.2f, 5));

                    }, false, 2.0f);
                }
            },
			(error)=>
			{
				Debug.Log("Tweet Failed " + error.message);
			},
			()=>
			{
				Debug.Log("Tweet Compose cancelled");
			}
		)));
	}
    IEnumerator AtEndOfFrame(System.Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }
    IEnumerator RewardNow(float delay, int reward)
    {
        yield return new WaitForSeconds(delay);
        CurrencyManager.instance.AddCredits(reward);
    }


	/// <summary> Use this method to share score with message only </summary>
	public void WebTweet()
	{
        string message = "Hey check this " + gameName + " out ";
        // Message, hashtag and link are escaped together into the single text query parameter.
        string url = TWITTER_ADDRESS + "?text=" + WWW.EscapeURL(message + "\n#"+ hashTag + "\nGet the Game:\n" + appStoreBitlyLink);

		string jsString = "window.open(\"";
		string jsString2 = "\")";
		Application.ExternalEval (jsString + url + jsString2);
	}

    [ContextMenu("Get Bitly Link")]
    public void GoToBitly()
    {
        Application.OpenURL("https://bitly.com/");
    }
}
