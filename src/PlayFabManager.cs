/*
 * Runs the player's PlayFab session as a singleton that persists across scenes. It logs in through
 * Facebook or a device-based custom ID, loads account, currency and user data, keeps stats in
 * sync, reads leaderboards for opponents, and links Facebook to a guest account. A successful
 * login raises OnLoginSuccess, whose handler marks the session and writes starting stats, while
 * the login callback starts a display-name update that leads to GetCombinedAccountInfo. Its
 * success sets coins and credits, then defers GetCompleteUserData, which fills the stat fields and
 * boosters, starts loading the game scene and fetches the server time. Stats live in fields, are
 * written back one key at a time through UpdateUserData, and reach other components through static
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using System.Linq;
using UnityEngine.SceneManagement;
using PlayFab.Json;
using System.Net.NetworkInformation;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using static ExitGames.Client.Photon.Hashtable;


public class PlayFabManager : MonoBehaviour
{

    #region Variables

    /// <summary>
    /// Singleton reference set by the first instance to run Awake; other code reaches the manager
    /// through it, and it stays set across scene loads because that object is kept alive.
    /// </summary>
    public static PlayFabManager instance = null;
    /// <summary>
    /// Set true only by the guest login success callback; nothing in this class resets it.
    /// </summary>
    public static bool isLoggedInAsGuest = false;
    /// <summary>
    /// android_id and ios_id are only cleared here, in OnLoginError, after every failed login.
    /// </summary>
    public static string android_id = string.Empty;
    public static string ios_id = string.Empty;


    /// <summary>
    /// PlayFab ID of the logged-in player, set by both login success callbacks.
    /// GetCombinedAccountInfo sends it, and the leaderboard code compares entries against it to
    /// find the local player.
    /// </summary>
    [HideInInspector]
    public string playFabID;
    /// <summary>
    /// Account info from the last successful combined-info request; SaveUserAccountInfo serializes
    /// this to PlayerPrefs.
    /// </summary>
    public static UserAccountInfo LoggedInUserInfo;
    public string playerTitleDataName
    {
        get
        {
            // Split() with no arguments splits on whitespace, so this returns the first word of
            // the full name. For "Ann Lee" it returns "Ann". The setter stores the whole value, so
            // getting and setting are not symmetric. No name reads as empty.
            string[] words = (playerTitleDataFullName ?? string.Empty).Split();
            return words[0];
        }
        set
        {
            playerTitleDataFullName = value;
        }
    }

    /// <summary>
    /// Full display name as assigned through playerTitleDataName; AddCreditsToOtherPlayer sends it
    /// as the sender's name.
    /// </summary>
    public string playerTitleDataFullName;

    /// <summary>
    /// Copied into PlayFabSettings.TitleId in Awake and sent again with the guest login request.
    /// </summary>
    public string playFabTitleID;
    public TextAsset namesFile;
    
    [HideInInspector]
    public int totalSpins;
    [HideInInspector]
    public int usedSpins;

    [HideInInspector]
    public int highScore;

    #region Player Title Data
    /// <summary>
    /// Replaced as a whole by each GetTitleData success, not merged.
    /// </summary>
    public Dictionary<string, string> titleData = new Dictionary<string, string>();

        /// <summary>
        /// Every user data record read by GetCompleteUserData, replaced whole on each successful
        /// fetch; GetUserDataValue looks values up here.
        /// </summary>
        public Dictionary<string, UserDataRecord> completeUserData = new Dictionary<string, UserDataRecord>();


    #endregion

    #region Level

    /// <summary>
    /// Set true on login success and false on login failure. SubmitHighScore and the leaderboard
    /// calls return early while it is false.
    /// </summary>
    [HideInInspector]
    public bool loggedInToCurrentSession = false;
    /// <summary>
    /// Copied from the login result in HandleOnLoginSuccess and read later by GiveFacebookReward.
    /// </summary>
    bool isNewAccount = false;
    int xp;
    #endregion

    #region Player Data

    /// <summary>
    /// The setter clamps negative values to zero, saves the result to user data and raises
    /// OnPlayerXPModifiedEvent on every assignment, even when the value is unchanged. For example,
    /// with xp at 30, subtracting 50 yields -20, which is stored and reported as 0. Loading XP in
    /// GetCompleteUserData goes through this setter, so it writes the loaded value straight back.
    /// </summary>
    [HideInInspector]
    public int playerXP
    {
        get { return xp; }
        set { xp = value;
            if(xp < 0)
            {
                xp = 0;
            }
            UpdateUserData("playerXP", xp.ToString());

            if(OnPlayerXPModifiedEvent != null) { OnPlayerXPModifiedEvent(xp); } }
    }
    [HideInInspector]
    public int wins;
    [HideInInspector]
    public int gamesPlayed;
    [HideInInspector]
    public int cardsPlayed;
    [HideInInspector]
    public int coinsSpent;
    /// <summary>
    /// Raw "RewardedFrom" value copied from user data without parsing.
    /// </summary>
    [HideInInspector]
    public string titleDataRewardedFrom;
    /// <summary>
    /// Stored text of the "friendDialogDisplayTime" key; while empty, OnGetServerTimeSuccess treats
    /// the friends dialog as never shown.
    /// </summary>
    [HideInInspector]
    public string lastFriendDialogDisplayTime;

    /// <summary>
    /// Booster inventory parsed from the "boostersData" key, or the defaults built by
    /// SetupInitialWildCards when the key is absent.
    /// </summary>
    [HideInInspector]
    public BoostersData boostersData;

    /// <summary>
    /// Recomputed in OnGetServerTimeSuccess: true when no earlier display time exists or at least
    /// an hour has passed since it.
    /// </summary>
    [HideInInspector]
    public bool showFrinedsDialogAfterGame = false;

    #endregion



    #endregion

    #region Events

    /// <summary>
    /// Raised with the server time already converted to local time.
    /// </summary>
    public static event Action<DateTime> OnFetchedServerTimeEvent;
    public static event Action OnFetchedPlayerDataEvent;
    public static event Action OnFetchedTitleDataEvent;
    public static event Action OnFetchedStoreDataEvent;
    public static event Action OnLinkedToFacebookEvent;
    /// <summary>
    /// Raised from the playerXP setter with the clamped value.
    /// </summary>
    public static event Action<int> OnPlayerXPModifiedEvent;

    #endregion

    #region Handlers

    /// <summary>
    /// path carries the session ticket; isNewAccount is the login result's NewlyCreated flag.
    /// </summary>
    public delegate void SuccessfulLoginHandler(string path, LoginType type, bool isNewAccount);
    public static event SuccessfulLoginHandler OnLoginSuccess;

    public delegate void FailedLoginHandler(string message);
    public static event FailedLoginHandler OnLoginFail;

    public delegate void PlayFabErrorHandler(string message, PlayFabAPIMethods method);
    public static event PlayFabErrorHandler OnPlayFabErrorEvent;

    public delegate void CallbackSuccess(string message, PlayFabAPIMethods method);
    public static event CallbackSuccess OnPlayfabCallbackSuccess;

    #endregion

    #region Multiplayer

    /// <summary>
    /// Arguments are whether a facebookID record was found, its value or null, the opponent's
    /// display name and the opponent's PlayFab ID.
    /// </summary>
    public static event Action<bool, string, string, string> OnFetchedOpponentFacebookIDEvent;

    /// <summary>
    /// The bool is false and the list null when the request fails.
    /// </summary>
    public static event Action<bool, List<FriendInfo>> OnGetFriensList;

    /// <summary>
    /// On failure the list is null and the date is the local current time rather than the next
    /// reset.
    /// </summary>
    public static event Action<bool, List<PlayerLeaderboardEntry>, DateTime> OnGetWeeklyLeaderboardResult;
    #endregion

    /// <summary>
    /// The events are static while the handlers belong to this instance, so they are added on
    /// enable and removed in OnDisable, which keeps a disabled or destroyed object from being
    /// called.
    /// </summary>
    private void OnEnable()
    {
        OnLoginFail += HandleOnLoginFail;

        OnLoginSuccess += HandleOnLoginSuccess;

        OnPlayfabCallbackSuccess += HandleCallbackSuccess;

    }

    private void OnDisable()
    {
        OnLoginFail -= HandleOnLoginFail;

        OnLoginSuccess -= HandleOnLoginSuccess;

        OnPlayfabCallbackSuccess -= HandleCallbackSuccess;

    }

    /// <summary>
    /// The first instance becomes the singleton, survives scene loads and sets the PlayFab title ID
    /// before any request is made; any later copy destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);

            PlayFabSettings.TitleId = playFabTitleID;//Please change this value to your own titleId from PlayFab Game Manager
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Init()
    {

    }


    #region PlayFab



    /// <summary>
    /// Login Callbacks
    /// </summary>
    /// <param name="message"></param>
    private void HandleOnLoginSuccess(string message, LoginType type, bool isNewAccount)
    {

        // Runs synchronously inside both login success callbacks, so isNewAccount and
        // loggedInToCurrentSession are set before the later asynchronous combined-info and
        // user-data callbacks read them.
        this.isNewAccount = isNewAccount;
        Debug.Log("HandleOnLoginSuccess -------------------- : ");

        loggedInToCurrentSession = true;

        PreferenceManager.isLoggedIn = true;

        switch (type)
        {
            case LoginType.None:
                break;
            case LoginType.Facebook:
                Debug.Log("Logged in with Facebook");

                break;
            case LoginType.Guest:
                Debug.Log("Logged in as Guest");
                break;
            default:
                break;
        }

        // Fresh accounts get every tracked stat written as "0"; the key "gamePlayed" is the same
        // one GetCompleteUserData and UpdateGamesPlayed use.
        if (isNewAccount)
        {
            UpdateUserData("playerXP", 0.ToString());
            UpdateUserData("wins", 0.ToString());
            UpdateUserData("gamePlayed", 0.ToString());
            UpdateUserData("cardsPlayed", 0.ToString());
            UpdateUserData("coinsSpent", 0.ToString());
        }

        // Written with Public permission on every login, whether the account is new or not.
        UpdateUserData("guestAvatarID", PreferenceManager.guestAvatarIndex.ToString(), UserDataPermission.Public);

        // Random.Range with ints excludes the upper bound, so this is 1 to 99998. Facebook logins
        // submit that value as the "Score" statistic and guests submit 0; the session check in
        // SubmitHighScore passes because loggedInToCurrentSession was set above.
        int lowID = UnityEngine.Random.Range(1, 99999);

        SubmitHighScore(type == LoginType.Facebook ? lowID : 0);
        FacebookManager.instance.LogEvent("Playfab Login Success");
        GetPlayerScore();
    }
    /// <summary>
    /// Shows an error dialog whose OK reloads the active scene, and logs the failure message as an
    /// analytics event through FacebookManager.
    /// </summary>
    private void HandleOnLoginFail(string message)
    {
        Debug.Log("HandleOnLoginFail -------------------- : " + message);
        loggedInToCurrentSession = false;
        if (message == "Logout")
        {
        }

        DialogBox.HideLoadingScreen();
        DialogBox.Show("Oops", message, "OK", LoginErrorDialogCallback, false, 2f);

        FacebookManager.instance.LogEvent("Playfab Login Failed", new Dictionary<string, object> { { "Error", message } });
    }

    private void HandleCallbackSuccess(string message , PlayFabAPIMethods method)
    {
        Debug.Log("HandleCallbackSuccess -------------------- : " + message);
        if (method == PlayFabAPIMethods.GetAccountInfo)
        {

        }
        else if (method == PlayFabAPIMethods.LoginWithDeviceId)
        {
         
        }
    }



    /// <summary>
    /// Passes the error message on, tagged Generic; serves as the failure callback of the opponent
    /// lookup.
    /// </summary>
    private void OnPlayFabCallbackError(PlayFabError error)
    {
        string msg = error.ErrorMessage;
        Debug.Log("OnPlayFabCallbackError : \n" + msg);
        if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent(msg, PlayFabAPIMethods.Generic); }
    }

    /// <summary>
    /// Only ServiceUnavailable and UnknownError hide the loading screen and reload the first scene;
    /// any other error is only logged and the login chain stops here.
    /// </summary>
    private void OnGetCombinedAccountInfoError(PlayFabError error)
    {
        Debug.Log("OnGetCombinedAccountInfoError : " + error.ErrorMessage);
        if (error.Error == PlayFabErrorCode.ServiceUnavailable || error.Error == PlayFabErrorCode.UnknownError)
        {
            DialogBox.HideLoadingScreen();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

    }

    /// <summary>
    /// Reached after the display-name update succeeds, or fails with anything but a name clash. It
    /// stores the account info, sets currencies and any reward, then continues the chain with
    /// GetCompleteUserData.
    /// </summary>
    private void OnGetCombinedAccountInfoSuccess(GetPlayerCombinedInfoResult result)
    {
        LoggedInUserInfo = result.InfoResultPayload.AccountInfo;
        // Assigning stores the full name, while reading back returns only its first word, so the
        // empty check below looks at that first word.
        playerTitleDataName = result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;

        if (string.IsNullOrEmpty(playerTitleDataName))
        {
            // Int Random.Range excludes 999, giving names from "Guest101" to "Guest998". Only the
            // local field is set; the server display name is not changed here.
            playerTitleDataName = "Guest" + UnityEngine.Random.Range(101, 999);
        }

        int virtualCoins = 0;
        // When the "CH" entry is missing, TryGetValue leaves virtualCoins at 0, so the player
        // shows zero coins instead of failing; the same holds for "CR" below.
        result.InfoResultPayload.UserVirtualCurrency.TryGetValue("CH", out virtualCoins);
        Debug.Log("OnGetCombinedAccountInfoSuccess : " + result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName + "  Coins : " + virtualCoins);


        CurrencyManager.instance.Coins = virtualCoins;

        int virtualCredits = 0;
        result.InfoResultPayload.UserVirtualCurrency.TryGetValue("CR", out virtualCredits);
        Debug.Log("OnGetCombinedAccountInfoSuccess :   virtualCredits : " + virtualCredits);
        CurrencyManager.instance.Credits = virtualCredits;
        // Runs after the currencies are set, so the Facebook reward adds to the loaded coin total
        // instead of being overwritten by it.
        GiveFacebookReward();

        if (OnPlayfabCallbackSuccess != null)
        {
            OnPlayfabCallbackSuccess(string.Empty, PlayFabAPIMethods.GetCombinedAccountInfo);
        }

        // Unity's Invoke finds the method by its name string, so renaming GetCompleteUserData
        // would stop the chain without a compile error.
        Invoke("GetCompleteUserData", 0.01f);

    }

    /// <summary>
    /// Shows a loading screen, loads all title data into titleData and raises
    /// OnFetchedTitleDataEvent; the screen is hidden on both success and failure.
    /// </summary>
    public void GetTitleData()
    {
        DialogBox.ShowLoadingScreen("Please wait, retrieving game data...");
        Debug.Log("GetTitleData----------------");
        var request = new GetTitleDataRequest();
        PlayFabClientAPI.GetTitleData(request, (GetTitleDataResult result) => {

            titleData = result.Data;
            foreach (KeyValuePair<string, string> pair in result.Data)
            {
            }

            if (OnFetchedTitleDataEvent != null)
            {
                OnFetchedTitleDataEvent();
            }

            DialogBox.HideLoadingScreen();
        }, (error) => {

            Debug.Log("Got error getting titleData:");
            Debug.Log(error.ErrorMessage);
            DialogBox.HideLoadingScreen();
        });
    }

    /// <summary>
    /// Runs the cloud function "getCurrentServerTime" with the device's local time as its
    /// parameter; the reply goes to OnGetServerTimeSuccess and errors to OnPlayFabErrorShared.
    /// </summary>
    public void GetServerTime()
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "getCurrentServerTime",
            FunctionParameter = new { messageValue = DateTime.Now },
            GeneratePlayStreamEvent = false
        };

        PlayFabClientAPI.ExecuteCloudScript(request, OnGetServerTimeSuccess, OnPlayFabErrorShared, null, null);
    }

    /// <summary>
    /// Expects FunctionResult to be a JSON object whose "messageValue" holds milliseconds since the
    /// Unix epoch. It raises OnFetchedServerTimeEvent, then decides whether the friends dialog is
    /// due.
    /// </summary>
    private void OnGetServerTimeSuccess(ExecuteCloudScriptResult result)
    {
        Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));
        Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result.FunctionResult));

        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        object time;
        jsonResult.TryGetValue("messageValue", out time);// note how "messageValue" directly corresponds to the JSON values set in Cloud Script

        DateTime serverDate = JavaTimeStampToDateTime(Convert.ToDouble(time.ToString()));
        Debug.Log("time : " + serverDate);

        if(OnFetchedServerTimeEvent != null)
        {
            OnFetchedServerTimeEvent(serverDate);
        }
       
        // With no stored time, the current local time is saved and the dialog is marked to show.
        if(string.IsNullOrEmpty(lastFriendDialogDisplayTime))
        {
            UpdateUserData("friendDialogDisplayTime", DateTime.Now.ToString());
            showFrinedsDialogAfterGame = true;
        }
        else
        {
            // If parsing fails, TryParse sets beforeTime to DateTime.MinValue, so the elapsed time
            // is huge and the dialog shows. The stored text comes from DateTime.Now.ToString(), so
            // writing and parsing both use the current culture's format.
            DateTime beforeTime = DateTime.Now;
            DateTime.TryParse(lastFriendDialogDisplayTime, out beforeTime);
            TimeSpan timeSpend = serverDate.Subtract(beforeTime);
            Debug.Log("FriendsDialog timespan : " + timeSpend.Hours);
            Debug.Log("FriendsDialog lastFriendDialogDisplayTime : " + lastFriendDialogDisplayTime);

            // TotalHours is the whole elapsed time in hours, days included.
            if (timeSpend.TotalHours >= 1)
            {
                // Example: a stored 10:00 and a server time of 10:40 give 0.67 hours, so no
                // dialog; at 11:05 it is 1.08 hours, the dialog is due and the time is saved
                // again.
                UpdateUserData("friendDialogDisplayTime", DateTime.Now.ToString());
                showFrinedsDialogAfterGame = true;
            }
            else
            {
                showFrinedsDialogAfterGame = false;
            }
            Debug.Log("FriendsDialog showFrinedsDialogAfterGame : " + showFrinedsDialogAfterGame);
        }

    }

    static DateTime JavaTimeStampToDateTime(double javaTimeStamp)
    {
        // Java timestamp is millisecods past epoch
        System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // Math.Round uses banker's rounding, so 1500 ms becomes 2 seconds and 2500 ms also becomes
        // 2 seconds; the UTC result is then converted to the device's local time.
        dtDateTime = dtDateTime.AddSeconds(Math.Round(javaTimeStamp / 1000)).ToLocalTime();
        return dtDateTime;
    }

    /// <summary>
    /// Runs the "getPlayerScore" cloud function and only logs its "messageValue"; errors are
    /// ignored.
    /// </summary>
    public void GetPlayerScore()
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "getPlayerScore",
        };

        PlayFabClientAPI.ExecuteCloudScript(request,
        result =>
        {
            JsonObject jsonResult = (JsonObject)result.FunctionResult;
            object messageValue;
            jsonResult.TryGetValue("messageValue", out messageValue);
            Debug.Log("getPlayerScore : " + messageValue);
        },
        error =>
        {
        });
    }

    /// <summary>
    /// Asks the cloud function "addPlayerCredits" to credit another player, sending the target ID,
    /// the amount and this player's full name. The outcome is only logged, and no local currency
    /// changes here.
    /// </summary>
    public void AddCreditsToOtherPlayer(string otherPlayerPlayfabID, int amount)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "addPlayerCredits",
            FunctionParameter = new { otherPlayerPlayfabID = otherPlayerPlayfabID, amount = amount, senderName = playerTitleDataFullName },
            GeneratePlayStreamEvent = true

        };


        PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult result) =>
        {
            // Guards the cast below; with no function result the callback logs and stops.
            if (result.FunctionResult == null) 
            {
                Debug.LogError("AddCreditsToOtherPlayer Error : result.FunctionResult is null");
                return;
            }

            JsonObject jsonResult = (JsonObject)result.FunctionResult;
            for (int i = 0; i < result.Logs.Count; i++)
            {
                Debug.Log("AddCreditsToOtherPlayer Log : " + result.Logs[i].Message);
            }
          
            object messageValue;
            jsonResult.TryGetValue("messageValue", out messageValue);
            if (messageValue == null) 
            {
                Debug.LogError("AddCreditsToOtherPlayer Error : Response is null");
            }

        },
       (PlayFabError error) =>
       {
           Debug.Log("AddCreditsToOtherPlayer Error : "+error.ErrorMessage);
       },null,null);
    }

    /// <summary>
    /// Shared failure callback. Only ServiceUnavailable shows a dialog, and its OK quits the
    /// application; all other errors are only logged.
    /// </summary>
    private void OnPlayFabErrorShared(PlayFabError obj)
    {
        Debug.Log("OnErrorShared---------: " + obj.Error);

        if (obj.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            DialogBox.HideLoadingScreen();
            DialogBox.Show("Alert", "Connection error. Check your internet connection", "OK", delegate (bool yes)
            {
                Application.Quit();
            }, false, 2f);
        }
    }
    /// <summary>
    /// Logs the whole cloud script result, then the "messageValue" entry of its function result
    /// cast to a string.
    /// </summary>
    private static void OnCloudHelloWorld(ExecuteCloudScriptResult result)
    {
        Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result));
        Debug.Log(PlayFab.Json.PlayFabSimpleJson.SerializeObject(result.FunctionResult));

        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        object messageValue;
        jsonResult.TryGetValue("messageValue", out messageValue);// note how "messageValue" directly corresponds to the JSON values set in Cloud Script
        Debug.Log((string)messageValue);
    }

    #region NonSDK Callbacks
   
    #endregion


    #region PlayFab LogIn
    /// <summary>
    /// Requests account info and virtual currency for playFabID, so it must run after a login
    /// callback has set that field. Success goes to OnGetCombinedAccountInfoSuccess.
    /// </summary>
    private void GetCombinedAccountInfo()
    {
        Debug.Log("GetAccountInfo--------------------:");
        var infoRequest = new GetPlayerCombinedInfoRequestParams();
        infoRequest.GetUserAccountInfo = true;
        infoRequest.GetUserVirtualCurrency = true;
        
        PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest { PlayFabId = playFabID, InfoRequestParameters = infoRequest }, OnGetCombinedAccountInfoSuccess, OnGetCombinedAccountInfoError);
    }

    /// <summary>
    /// Writes LoggedInUserInfo as JSON under the "accountInfo" PlayerPrefs key.
    /// </summary>
    private void SaveUserAccountInfo()
    {
        Debug.Log("Saving Account Info...");
        string accountInfo = PlayFabSimpleJson.SerializeObject(LoggedInUserInfo);
        PlayerPrefs.SetString("accountInfo", accountInfo);
        Debug.Log("Saved Account Info : \n" + accountInfo);

    }

    /// <summary>
    /// Starts Facebook login: the SDK is initialized only when needed, and both paths meet in
    /// OnInitComplete.
    /// </summary>
    public void LoginToFacebook()
    {
        DialogBox.ShowLoadingScreen("Please wait while we log you in");
        if (FB.IsInitialized)
        {
            OnInitComplete();
        }
        else
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
    }

    /// <summary>
    /// With no Facebook session it asks the user to log in; with one, the current access token goes
    /// straight to PlayFab.
    /// </summary>
    public void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        if (!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
        else
        {
            LoginToPlayFabWithFacebook(AccessToken.CurrentAccessToken.TokenString);
        }
    }

    public void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    #region  Link to Facebook Account

    #endregion
    /// <summary>
    /// Requests these read permissions; LoginCallback handles the outcome.
    /// </summary>
    private void CallFBLogin()
    {
        Debug.Log("CallFBLogin");
        List<string> permissionList = new List<string>();
        permissionList.Add("public_profile");
        permissionList.Add("email");
        permissionList.Add("user_friends");

        FB.LogInWithReadPermissions(permissionList, LoginCallback);
    }

    /// <summary>
    /// CreateAccount lets PlayFab create an account for a new Facebook user, and account info is
    /// requested so OnLoginResultSuccess can read the Facebook name and ID.
    /// </summary>
    private void LoginToPlayFabWithFacebook(string token)
    {
        var request = new LoginWithFacebookRequest { AccessToken = token, TitleId = PlayFabSettings.TitleId, CreateAccount = true, InfoRequestParameters = new GetPlayerCombinedInfoRequestParams() { GetUserAccountInfo = true } };
        Debug.Log("LoginWithFacebook");

        PlayFabClientAPI.LoginWithFacebook(request, OnLoginResultSuccess, OnLoginError);
    }

    #region Login Success

    /// <summary>
    /// Copies the Facebook name and ID into FacebookManager, starts the display-name update that
    /// continues to GetCombinedAccountInfo, stores the Facebook ID as public user data, and raises
    /// OnLoginSuccess last. playFabID is assigned after the name update starts, but before its
    /// asynchronous callback can run.
    /// </summary>
    private void OnLoginResultSuccess(LoginResult result)
    {
        Debug.Log("OnLoginResultSuccess " + result.InfoResultPayload.AccountInfo.FacebookInfo.FullName);
        Debug.Log("OnLoginResult >>>>>>>>>>>>> : " + result.PlayFabId + "name : " + result.InfoResultPayload.AccountInfo.FacebookInfo.FullName);
        FacebookManager.instance.facebookName = result.InfoResultPayload.AccountInfo.FacebookInfo.FullName;
        FacebookManager.instance.facebookID = result.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId;
        UpdateUserTitleDisplayName(result.InfoResultPayload.AccountInfo.FacebookInfo.FullName);
        UpdateFacebookUserID(FacebookManager.instance.facebookID);
        playFabID = result.PlayFabId;
        // loginType is set before OnLoginSuccess is raised, so GiveFacebookReward later reads
        // Facebook.
        PreferenceManager.loginType = LoginType.Facebook.ToString();
        FacebookManager.instance.GetProfilePic();

        if (result.NewlyCreated) { Debug.Log("(new account)"); }
        else { Debug.Log("(existing account)"); }

        if (OnLoginSuccess != null) { OnLoginSuccess(string.Format("{0}", result.SessionTicket), LoginType.Facebook, result.NewlyCreated); }
    }

    /// <summary>
    /// Only the first whitespace-separated word is sent: "Ann Lee" becomes "Ann". Success continues
    /// to GetCombinedAccountInfo; errors go to the handler below.
    /// </summary>
    public void UpdateUserTitleDisplayName(string name)
    {
        var request = new UpdateUserTitleDisplayNameRequest();

        Debug.Log("Updating User Display name : " + name.Split()[0]);

        request.DisplayName = name.Split()[0];

        PlayFabClientAPI.UpdateUserTitleDisplayName(request, UpdateUserTitleDisplayNameCallBackSuccess, UpdateUserTitleDisplayNameCallBackError);
    }

    private void UpdateUserTitleDisplayNameCallBackError(PlayFabError obj)
    {
        Debug.Log("UpdateUserTitleDisplayNameCallBackError : " + obj.ErrorMessage + "\n " + obj.ErrorDetails);
        // On a name clash the method retries the first word with a random suffix from _0 to _99.
        // This recursion has no retry limit.
        if (obj.ErrorMessage.Equals("Name not available"))
        {
            // When facebookName is null, the ?. yields null and the concatenation leaves only the
            // suffix, such as "_42".
            string randId = "_" + UnityEngine.Random.Range(0, 100);
            string name = FacebookManager.instance.facebookName?.Split()[0] + randId;
            UpdateUserTitleDisplayName(name);
        }
        else
        {
            // Any other error still continues the login chain.
            GetCombinedAccountInfo();
        }
    }

    /// <summary>
    /// Public permission lets other clients read this key, which GetOpponenetFacebookID does for
    /// another player's ID.
    /// </summary>
    public void UpdateFacebookUserID(string id)
    {
        UpdateUserData("facebookID", id, UserDataPermission.Public);
    }

    private void UpdateUserTitleDisplayNameCallBackSuccess(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log("UpdateUserTitleDisplayNameCallBackSuccess : " + result.DisplayName);
        GetCombinedAccountInfo();
    }

    #endregion
    /// <summary>
    /// Turns the PlayFab error into a user message, raises OnLoginFail with it and clears the
    /// stored device IDs.
    /// </summary>
    private void OnLoginError(PlayFabError error)
    {
        Debug.Log("OnLoginError : " + error.ErrorMessage);

        string message = string.Empty;

        // Checks run in order and the first match wins. For example, InvalidParams with a
        // "Password" detail becomes "Invalid Password", while a ServiceUnavailable error with HTTP
        // code 503 falls to the last branch and reads "Error 503: " plus the service message.
        if (error.Error == PlayFabErrorCode.InvalidParams && error.ErrorDetails.ContainsKey("Password"))
        {
            message = "Invalid Password";
        }
        else if ((error.Error == PlayFabErrorCode.InvalidParams && error.ErrorDetails.ContainsKey("Username")) || error.Error == PlayFabErrorCode.InvalidUsername)
        {
            message = "Invalid Username";
        }
        else if (error.Error == PlayFabErrorCode.AccountNotFound)
        {
            message = "Account Not Found, you must have a linked PlayFab account. Start by registering a new account or using your device id";
        }
        else if (error.Error == PlayFabErrorCode.AccountBanned)
        {
            message = "Account Banned";
        }
        else if (error.Error == PlayFabErrorCode.InvalidUsernameOrPassword)
        {
            message = "Invalid Username or Password";
        }
        else
        {
            message = string.Format("Error {0}: {1}", error.HttpCode, error.ErrorMessage);
        }

        // This quit dialog is shown in addition to the dialog HandleOnLoginFail opens when
        // OnLoginFail is raised just below.
        if (error.Error == PlayFabErrorCode.ServiceUnavailable)
        {
            DialogBox.HideLoadingScreen();
            DialogBox.Show("Alert", "Connection error. Check your internet connection", "OK", delegate (bool yes)
            {
                Application.Quit();
            }, false, 2f);
        }

        if (OnLoginFail != null) { OnLoginFail(message); }

        android_id = string.Empty;
        ios_id = string.Empty;

        if (FB.IsLoggedIn) { }
    }

    /// <summary>
    /// Facebook login result: an error or a cancelled login shows a dialog that reloads the scene,
    /// and a success passes the new access token to PlayFab.
    /// </summary>
    public void LoginCallback(IResult result)
    {
        Debug.Log("LoginCallback");
        {
            if (result.Error != null)
            {
                if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent("Facebook Error: " + result.Error, PlayFabAPIMethods.Generic); }
                DialogBox.HideLoadingScreen();
                DialogBox.Show("Oops", "Something went wrong", "OK", LoginErrorDialogCallback, false, 2f);
            }
            else if (!FB.IsLoggedIn)
            {
                if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent("Facebook Error: Login cancelled by Player", PlayFabAPIMethods.Generic); }
                DialogBox.HideLoadingScreen();
                DialogBox.Show("Oops", "Something went wrong", "Okay", LoginErrorDialogCallback, false, 2f);
            }
            else
            {
                LoginToPlayFabWithFacebook(AccessToken.CurrentAccessToken.TokenString);
            }
        }
    }
    /// <summary>
    /// Reloads the active scene by name, whatever the button response.
    /// </summary>
    private void LoginErrorDialogCallback(bool response)
    {
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
    }

    #region Facebook      

    private void CallFBLogout()
    {
        FB.LogOut();
    }

    #endregion

    /// <summary>
    /// Gives 1000 coins only when the account was just created and the stored login type is
    /// Facebook; guests get nothing here.
    /// </summary>
    private void GiveFacebookReward()
    {
        if (isNewAccount && Game.GetLoginTypeFromString(PreferenceManager.loginType) == LoginType.Facebook)
        {
            CurrencyManager.instance.AddCoins(1000);

        }

    }

    /// <summary>
    /// Starts the coroutine that loads the game scene asynchronously.
    /// </summary>
    public void LoadGame(bool isSceneReload = false)
    {
        Debug.Log("Load Level");
        StartCoroutine(LoadGameScene(isSceneReload));

    }

    /// <summary>
    /// Waits frame by frame until the scene has loaded, then, when online multiplayer is off,
    /// fetches the leaderboard that supplies AI opponents.
    /// </summary>
    IEnumerator LoadGameScene(bool isSceneReload)
    {
       
        AsyncOperation asyncLoadGameScene = SceneManager.LoadSceneAsync(Game.gameSceneName);

        while (!asyncLoadGameScene.isDone)
        {
            yield return null;
        }
        Debug.Log("Game Scene Loaded");

        if (!GameManager.instance.onlineMultiplayerEnabled)
        {
            GetTopPlayersLeaderboard();
        }
    }

    #endregion

    #endregion

    #region Login By Name

    

    /// <summary>
    /// Logs in with the device's unique identifier as the custom ID, creating the account on first
    /// use, so the same device maps to the same PlayFab account. The name argument becomes the
    /// display name.
    /// </summary>
    public void LoginAsGuest(string name)
    {
        DialogBox.ShowLoadingScreen("Please wait, logging in...");
        Debug.Log("LoginAsGuest");
        var request = new LoginWithCustomIDRequest { TitleId = playFabTitleID, CreateAccount = true, CustomId = SystemInfo.deviceUniqueIdentifier };

        PlayFabClientAPI.LoginWithCustomID(request, result =>
        {
            playFabID = result.PlayFabId;

            Debug.Log("Got PlayFabID: " + playFabID);

            UpdateUserTitleDisplayName(name);

            if (result.NewlyCreated)
            { Debug.Log("(new account)"); }
            else
            { Debug.Log("(existing account)"); }

            // OnLoginSuccess handlers run synchronously here, before loginType is set to Guest
            // below, so they see the previous login type; GiveFacebookReward runs later in an
            // asynchronous callback and reads Guest.
            isLoggedInAsGuest = true;

            if (OnLoginSuccess != null) { OnLoginSuccess(string.Format("{0}", result.SessionTicket), LoginType.Guest, result.NewlyCreated); }

            PreferenceManager.loginType = LoginType.Guest.ToString();

            // Initializes the Facebook SDK without a completion callback, so a later
            // LinkFacebookToGuestAccount finds it initialized and skips its own FB.Init.
            Facebook.Unity.FB.Init(null, OnHideUnity);

        }, error =>
        {

            Debug.Log("Error logging in player with custom ID:");
            Debug.Log(error.Error);

            // Only ServiceUnavailable shows the quit dialog; every failure is also raised as
            // OnPlayFabErrorEvent tagged LoginFailed.
            if (error.Error == PlayFabErrorCode.ServiceUnavailable)
            {
                DialogBox.HideLoadingScreen();
                DialogBox.Show("Alert", "Connection error. Check your internet connection", "OK", delegate (bool yes)
                {
                    Application.Quit();
                }, false, 2f);
            }

            if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent(error.ErrorMessage, PlayFabAPIMethods.LoginFailed); }
        });
    }


    

    /// <summary>
    /// Includes the player's Facebook friends; the outcome is reported through OnGetFriensList.
    /// </summary>
    public void GetFriendsList()
    {
        Debug.Log("GetFriendsList");
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest() { IncludeFacebookFriends = true }, GetFriendsListSuccess, GetFriendsListFailed);
    }

    private void GetFriendsListFailed(PlayFabError obj)
    {
        if (OnGetFriensList != null)
        {
            OnGetFriensList(false, null);
        }

    }

    private void GetFriendsListSuccess(GetFriendsListResult result)
    {
        Debug.Log("GetFriendsListSuccess : " + result.Friends.Count);
        if (OnGetFriensList != null)
        {
            OnGetFriensList(true, result.Friends);
        }
    }

    #region Player Data
    /// <summary>
    /// Each call sends one key in its own request, without waiting for it. A failed write is only
    /// logged, and the caller's local field keeps its new value. Permission defaults to Private.
    /// </summary>
    public void UpdateUserData(string key, string value, UserDataPermission permission = UserDataPermission.Private)
    {
        var request = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>{{key, value}},
            Permission = permission
        };

        PlayFabClientAPI.UpdateUserData(request, res => {
              Debug.Log("Successfully updated user data " + key + " " + value);
          }, error => {
              Debug.Log("Got error setting user data " + key + " " + value);
              Debug.Log(error.Error);
          });
    }

    /// <summary>
    /// Keys set to null requests every key. On success the records replace completeUserData, each
    /// known stat is parsed into its field, boosters are loaded or created, the game scene starts
    /// loading and the server time is fetched. Empty data or an error shows a dialog that reloads
    /// the first scene.
    /// </summary>
    public void GetCompleteUserData()
    {
        GetUserDataRequest request = new GetUserDataRequest()
        {
            Keys = null
        };

        PlayFabClientAPI.GetUserData(request, (GetUserDataResult result) =>
        {
            Debug.Log("Got user data: " + result.Data.Count);

            if (result.Data == null || result.Data.Count == 0)
            {
                Debug.Log("No user data available");
                DialogBox.Show("Alert", "Data sync failed. Retry again", "Retry", delegate (bool retry)
                {
                    SceneManager.LoadScene(0);
                }, false, 2f);

            }
            else
            {
                completeUserData = result.Data;
                if (OnFetchedPlayerDataEvent != null) { OnFetchedPlayerDataEvent(); }

                // Each stat below follows the same pattern: a missing key leaves the field as it
                // was, and text that does not parse as an int gives 0.
                if (GetUserDataValue("playerXP") != null)
                {
                    string rankData = GetUserDataValue("playerXP").Value;
                    int rankDataInt = 0;
                    int.TryParse(rankData, out rankDataInt);
                    playerXP = rankDataInt;

                    Debug.Log("Got PLAYERDATA_PLAYERXP: " + rankDataInt);

                    Game.GetLevelData(rankDataInt);

                }

                if (GetUserDataValue("wins") != null)
                {
                    string rankData = GetUserDataValue("wins").Value;
                    int rankDataInt = 0;
                    int.TryParse(rankData, out rankDataInt);
                    Debug.Log("Got PLAYERDATA_WINS: " + rankDataInt);
                    wins = rankDataInt;                    
                }


                if (GetUserDataValue("gamePlayed") != null)
                {
                    string rankData = GetUserDataValue("gamePlayed").Value;
                    int rankDataInt = 0;
                    int.TryParse(rankData, out rankDataInt);
                    Debug.Log("Got PLAYERDATA_GAMESPLAYED: " + rankDataInt);
                    gamesPlayed = rankDataInt;
                 
                }

                if (GetUserDataValue("cardsPlayed") != null)
                {
                    string rankData = GetUserDataValue("cardsPlayed").Value;
                    int rankDataInt = 0;
                    int.TryParse(rankData, out rankDataInt);
                    Debug.Log("Got PLAYERDATA_CARDSPLAYED: " + rankDataInt);
                    cardsPlayed = rankDataInt;
                    
                }

                if (GetUserDataValue("coinsSpent") != null)
                {
                    string rankData = GetUserDataValue("coinsSpent").Value;
                    int rankDataInt = 0;
                    int.TryParse(rankData, out rankDataInt);
                    Debug.Log("Got PLAYERDATA_COINSSPENT: " + rankDataInt);
                    coinsSpent = rankDataInt;
                    
                }

                if (GetUserDataValue("RewardedFrom") != null)
                {
                    string rewardedFromString = GetUserDataValue("RewardedFrom").Value;
                    Debug.Log("Got PLAYERDATA_REWARDEDFROM: " + rewardedFromString);
                    titleDataRewardedFrom = rewardedFromString;
                }

                if (GetUserDataValue("friendDialogDisplayTime") != null)
                {
                    string lastDialogDisplayTime = GetUserDataValue("friendDialogDisplayTime").Value;
                    Debug.Log("Got PLAYERDATA_FRIENDDIALOGDISPLAYTIME: " + lastDialogDisplayTime);
                    lastFriendDialogDisplayTime = lastDialogDisplayTime;
                }

                // A missing key means the player has no boosters yet, so defaults are created and
                // saved first; both branches then call LoadGame.
                if (GetUserDataValue("boostersData") == null)
                {
                    Debug.Log("SetupInitialWildCards");
                    SetupInitialWildCards();
                    LoadGame();
                }
                else
                {
                    string data = GetUserDataValue("boostersData").Value;
                    Debug.Log("RetriveWildCards \n" + data);
                    boostersData = JSONHelper.DeSerializeJSON<BoostersData>(data);
                    CurrencyManager.instance.Boosters = boostersData.Amount();

                    LoadGame();
                }

                // LoadGame and this call are both asynchronous, so the scene may finish loading
                // before or after the server time arrives.
                GetServerTime();
            }
        }, (error) =>
        {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.Error);
            DialogBox.Show("Alert", "Data sync failed. Retry again", "Retry", delegate (bool retry)
            {
                SceneManager.LoadScene(0);
            }, false, 2f);

        });
        
    }

    /// <summary>
    /// Returns null when the key is absent, which is what the checks in GetCompleteUserData test
    /// for.
    /// </summary>
    public UserDataRecord GetUserDataValue(string key)
    {
        UserDataRecord record;
        completeUserData.TryGetValue(key, out record);

        return record;
    }

    #endregion

    /// <summary>
    /// Builds the starting inventory of five booster types with counts 3, 7, 7, 2 and 6, saves it
    /// as JSON under "boostersData", and updates the local field and the CurrencyManager booster
    /// count.
    /// </summary>
    private void SetupInitialWildCards()
    {
        BoostersData boostersData = new BoostersData { boosters = new List<Booster> {new Booster(WildCardType.CoinReward, 3) , new Booster(WildCardType.DoubleDaub, 7),
        new Booster(WildCardType.SingleDaub, 7) , new Booster(WildCardType.DoublePayout, 2) ,new Booster(WildCardType.InstantWin, 6) } };
        UpdateUserData("boostersData", JSONHelper.SerializeJSON<BoostersData>(boostersData));
        this.boostersData = boostersData;

        CurrencyManager.instance.Boosters = boostersData.Amount();
    }

    #region Leader Board

    #region High Score

    /// <summary>
    /// Sends a single "Score" statistic; nothing is sent while offline or before login succeeds.
    /// Errors go to OnPlayFabErrorShared.
    /// </summary>
    public void SubmitHighScore(int score)
    {
        if (!Game.isConnectedToInternet || !loggedInToCurrentSession)
            return;

        PlayFab.ClientModels.StatisticUpdate statisticUpdate = new StatisticUpdate();
        statisticUpdate.StatisticName = "Score";
        statisticUpdate.Value = score;

        List<PlayFab.ClientModels.StatisticUpdate> stats = new List<PlayFab.ClientModels.StatisticUpdate>();
        stats.Add(statisticUpdate);


        Debug.Log("SubmitScore : " + score);

        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
            Statistics = stats
        },
        SubmitScoreSuccess, OnPlayFabErrorShared);
    }

    private void SubmitScoreSuccess(UpdatePlayerStatisticsResult result)
    {
        Debug.Log("SubmitScoreSuccess");
    }
    #endregion


    /// <summary>
    /// Called one second after AI players are created; only the Photon master client in online
    /// multiplayer shares the cards.
    /// </summary>
    private void ShareCreatedAICardsToAll()
    {
        if (GameManager.instance.onlineMultiplayerEnabled && PhotonManager.instance.isMasterClient)
        {        
            GameManager.instance.ShareCreatedAICardsToAll();
        }

    }

    #region Fetch Opponents details

    /// <summary>
    /// Fetches another player's account info, then continues in GetOpponenetFacebookID to read
    /// their Facebook ID.
    /// </summary>
    public void GetOpponentsNameAndFacebookIDFromPlayFab(string playFabID)
    {
        Debug.Log("GetOpponentsNameAndFacebookIDFromPlayFab***************** " + playFabID);
        GetPlayerCombinedInfoRequestParams infoRequest = new GetPlayerCombinedInfoRequestParams();
        infoRequest.GetUserAccountInfo = true;
        infoRequest.GetTitleData = true;

        PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest { InfoRequestParameters = infoRequest, PlayFabId = playFabID }, OnGetAccountInfoWithSuccess, OnPlayFabCallbackError);

    }

    private void OnGetAccountInfoWithSuccess(GetPlayerCombinedInfoResult result)
    {
        GetOpponenetFacebookID(result.InfoResultPayload);
    }

    private void GetOpponenetFacebookID(GetPlayerCombinedInfoResultPayload payload)
    {
        Debug.Log("GetOpponenetFacebookID***************** " + payload.AccountInfo.PlayFabId);

        // Returns early when the local player is a guest, so OnFetchedOpponentFacebookIDEvent is
        // not raised at all in that case.
        if (Game.GetLoginTypeFromString(PreferenceManager.loginType) == LoginType.Guest)
            return;

        GetUserDataRequest request = new GetUserDataRequest();
        request.PlayFabId = payload.AccountInfo.PlayFabId;
        request.Keys = new List<string>() { "facebookID" };
        PlayFabClientAPI.GetUserData(request, (GetUserDataResult result) =>
        {
            // No record means the opponent has no stored Facebook ID; the event still carries
            // their display name and PlayFab ID, with found set to false.
            if (result.Data == null || result.Data.Count == 0)
            {
                Debug.Log("No user data available");
                if (OnFetchedOpponentFacebookIDEvent != null) { OnFetchedOpponentFacebookIDEvent(false, null, payload.AccountInfo.TitleInfo.DisplayName, payload.AccountInfo.PlayFabId); }

            }
            else
            {
                Debug.Log("GetOpponenetFacebookID available");
                UserDataRecord record;
                result.Data.TryGetValue("facebookID", out record);

                if (OnFetchedOpponentFacebookIDEvent != null) { OnFetchedOpponentFacebookIDEvent(true, record.Value, payload.AccountInfo.TitleInfo.DisplayName, payload.AccountInfo.PlayFabId); }
            }
        }, (error) =>
        {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.ErrorMessage);
        });
    }

    #endregion


    /// <summary>
    /// Picks a random result count from half the room size plus 5 up to, but not including, the
    /// room size minus 2. With maxPlayersPerRoom at 20 that is Range(15, 18), giving 15, 16 or 17
    /// entries from the "Score" leaderboard.
    /// </summary>
    public void GetTopPlayersLeaderboard()
    {
        if (!Game.isConnectedToInternet || !loggedInToCurrentSession)
            return;

        Debug.Log("GetTopPlayersLeaderboard");
        GetLeaderboardRequest request = new GetLeaderboardRequest();
        request.MaxResultsCount = UnityEngine.Random.Range((PhotonManager.instance.maxPlayersPerRoom / 2) + 5, PhotonManager.instance.maxPlayersPerRoom - 2);
        request.StatisticName = "Score";
        PlayFabClientAPI.GetLeaderboard(request, GetTopPlayersLeaderboardSuccess, OnPlayFabErrorShared);
    }

    /// <summary>
    /// Holds the latest top-players result in shuffled order; the below-me and above-me lookups
    /// search it.
    /// </summary>
    public List<PlayerLeaderboardEntry> leaderboardAroundPlayer = new List<PlayerLeaderboardEntry>();

    public List<PlayerLeaderboardEntry> topPlayersLeaderboard = new List<PlayerLeaderboardEntry>();
    /// <summary>
    /// The local player, if present, is removed from a copy, and every other entry becomes an AI
    /// player object. Card sharing is deferred by one second, and one random entry's profile is
    /// then fetched as an opponent.
    /// </summary>
    private void GetTopPlayersLeaderboardSuccess(GetLeaderboardResult result)
    {
        leaderboardAroundPlayer = result.Leaderboard;
        leaderboardAroundPlayer.Shuffle();
        Debug.Log("GetLeaderboardAroundCurrentUserSuccess : " + leaderboardAroundPlayer.Count);
        List<PlayerLeaderboardEntry> opponents = new List<PlayerLeaderboardEntry>();
        opponents.AddRange(leaderboardAroundPlayer);
        var localPlayer = opponents.Find(p => p.PlayFabId == playFabID);
        // Remove with null returns false when the local player is not in the list, so the copy
        // stays unchanged.
        opponents.Remove(localPlayer);
        Debug.Log("GetLeaderboardAroundCurrentUserSuccess opponents : " + opponents.Count);


        for (int i = 0; i < opponents.Count; i++)
        {
            GameManager.instance.CreatePlayerObject(opponents[i].PlayFabId, PlayerType.AI);
        }

        Invoke(nameof(ShareCreatedAICardsToAll), 1f);

        var playerToFetchProfile = leaderboardAroundPlayer.Find(p => p.PlayFabId != playFabID);
        string playerBelowMe = GetPlayerBelowMeFromLeaderboard();
        Debug.Log("playerBelowMe : " + playerBelowMe);
        if (!string.IsNullOrEmpty(playerBelowMe))
            GetOpponentsNameAndFacebookIDFromPlayFab(playerBelowMe);

    }

    /// <summary>
    /// Picks a random entry, not one by rank. Int Random.Range excludes its upper bound, so with 10
    /// entries the index is 0 to 8, and with one entry Range(0, 0) returns 0. The chosen entry can
    /// be the local player. Returns an empty string when the list is empty.
    /// </summary>
    public string GetPlayerBelowMeFromLeaderboard()
    {
        string playfabID = string.Empty;
        Debug.Log("GetPlayerBelowMeFromLeaderboard : " + (leaderboardAroundPlayer == null) + " count " + leaderboardAroundPlayer.Count);
        if (leaderboardAroundPlayer != null && leaderboardAroundPlayer.Count > 0)
        {
            var localPlayer = leaderboardAroundPlayer.Find(p => p.PlayFabId == playFabID);

            var playerBelowMe = leaderboardAroundPlayer[UnityEngine.Random.Range(0, leaderboardAroundPlayer.Count - 1)];
            if (playerBelowMe != null)
                playfabID = playerBelowMe.PlayFabId;
        }

        return playfabID;
    }



    /// <summary>
    /// Reads another player's "PushID" record and logs it, and also reads the last sent ID from
    /// PlayerPrefs.
    /// </summary>
    public void GetOneSignalIDFromPlayFabID(string otherUserPlayFabID)
    {
        Debug.Log("GetOneSignalIDFromPlayFabID " + otherUserPlayFabID);
        GetUserDataRequest request = new GetUserDataRequest();
        request.PlayFabId = otherUserPlayFabID;
        request.Keys = new List<string>() { "PushID" };
        PlayFabClientAPI.GetUserData(request, (GetUserDataResult result) =>
        {
            Debug.Log("GetOneSignalIDFromPlayFabID Got user data: " + result.Data.Count);

            if (result.Data == null || result.Data.Count == 0)
            {
                Debug.Log("No user data available");

            }
            else
            {
                UserDataRecord record;
                result.Data.TryGetValue("PushID", out record);
                string id = record.Value;

                Debug.Log(otherUserPlayFabID + " Push ID : " + id);

                if (!string.IsNullOrEmpty(id))
                {
                    string lastSentPushID = PlayerPrefs.GetString("LastSentPushID", string.Empty);
                }
            }
        }, (error) =>
        {
            Debug.Log("Got error retrieving user data:");
            Debug.Log(error.ErrorMessage);
        });
    }

    #endregion

    #region PlayerData

    /// <summary>
    /// The playerXP setter clamps at zero and saves, so decreasing 30 XP by 50 stores 0; the level
    /// data is then recomputed from the new total.
    /// </summary>
    public void UpdatePlayerXP(int amount, bool increase)
    {
        Debug.Log("playerXP : "+playerXP+ " UpdatePlayerXP : "+ amount);
        playerXP = increase ? playerXP + amount : playerXP - amount;
        Game.GetLevelData(playerXP);
    }

    /// <summary>
    /// Each of these updates changes the local total and writes the whole value rather than a
    /// delta, so the server keeps the last total sent.
    /// </summary>
    public void UpdateWins()
    {
        wins++;
        UpdateUserData("wins", wins.ToString());
    }

    public void UpdateGamesPlayed()
    {
        gamesPlayed++;
        UpdateUserData("gamePlayed", gamesPlayed.ToString());
    }

    public void UpdateCardsPlayed(int cardsCount)
    {
        cardsPlayed = cardsPlayed + cardsCount;
        UpdateUserData("cardsPlayed", cardsPlayed.ToString());
    }

    public void UpdateCoinsSpent(int coinsCount)
    {
        coinsSpent = coinsSpent + coinsCount;
        UpdateUserData("coinsSpent", coinsSpent.ToString());
    }

    #endregion

    #region Multiplayer  
    /// <summary>
    /// Uses leaderboard positions, which PlayFab numbers from zero, so a local player at position 5
    /// looks for position 4. Returns an empty string when no entry has that position; the local
    /// player has to be in the list.
    /// </summary>
    public string GetPlayerAboveMeFromLeaderboard()
    {
        string playfabID = string.Empty;
        var localPlayer = leaderboardAroundPlayer.Find(p => p.PlayFabId == playFabID);
        var aboveMe = leaderboardAroundPlayer.Find(p => p.Position == localPlayer.Position - 1);
        if (aboveMe == null)
        {
        }
        else
        {
            playfabID = aboveMe.PlayFabId;
        }

        return playfabID;
    }


    #endregion

    #region Weekly Leaderboard
    /// <summary>
    /// Requests up to 100 entries of "WeeklyLeaderboard" with display names. NextReset is cast
    /// directly, so the statistic needs a reset schedule for the result to carry a date.
    /// </summary>
    public void GetTopWeeklyLeaderboardPlayers()
    {
        if (!Game.isConnectedToInternet || !loggedInToCurrentSession)
            return;

        Debug.Log("GetTopWeeklyLeaderboardPlayers");
        GetLeaderboardRequest request = new GetLeaderboardRequest();
        request.ProfileConstraints = new PlayerProfileViewConstraints() { ShowDisplayName = true };
        request.MaxResultsCount = 100;
        request.StatisticName = "WeeklyLeaderboard";
        PlayFabClientAPI.GetLeaderboard(request, (result) =>
        {
            if (OnGetWeeklyLeaderboardResult != null)
            {
                OnGetWeeklyLeaderboardResult(true, result.Leaderboard, (DateTime)result.NextReset);
            }

        }, (error) =>
        {
            if (OnGetWeeklyLeaderboardResult != null)
            {
                OnGetWeeklyLeaderboardResult(false, null, DateTime.Now);
            }
        });
    }

    /// <summary>
    /// Only Facebook logins submit weekly scores, and only while online with a logged-in session.
    /// </summary>
    public void SubmitWeeklyLeaderboardHighScore(int score)
    {
        if (!(Game.GetLoginTypeFromString(PreferenceManager.loginType) == LoginType.Facebook) || !Game.isConnectedToInternet || !loggedInToCurrentSession)
            return;

        PlayFab.ClientModels.StatisticUpdate statisticUpdate = new StatisticUpdate();
        statisticUpdate.StatisticName = "WeeklyLeaderboard";
        statisticUpdate.Value = score;

        List<PlayFab.ClientModels.StatisticUpdate> stats = new List<PlayFab.ClientModels.StatisticUpdate>();
        stats.Add(statisticUpdate);
        Debug.Log("SubmitWeeklyLeaderboardHighScore : " + score);

        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
            Statistics = stats
        },
        result => {
        },
        OnPlayFabErrorShared);
    }

    #endregion

    #region Link Facebook to Guest Account

    /// <summary>
    /// Dialog callback for AccountAlreadyLinked: the account is treated as already on Facebook, so
    /// it runs the same follow-up as a successful link, apart from the dialog.
    /// </summary>
    private void AccountAlreadyLinkedCallback(bool yes)
    {
        PreferenceManager.loginType = LoginType.Facebook.ToString();
        if (OnLinkedToFacebookEvent != null)
        {
            OnLinkedToFacebookEvent();
        }
        FacebookManager.instance.GetProfileInfo();
    }

    /// <summary>
    /// Serves as a dismiss-only handler for dialogs that need no follow-up.
    /// </summary>
    private void LinkedAccountAlreadyClaimedCallback(bool yes)
    {
        
    }

    /// <summary>
    /// Links Facebook to the current guest account: the SDK is initialized if needed, a Facebook
    /// login runs when there is no session, and then the token goes to PlayFab in
    /// LinkFacebookAccount.
    /// </summary>
    public void LinkFacebookToGuestAccount()
    {
        Debug.Log("LinkFacebookToGuestAccount -------------------- : ");
        DialogBox.ShowLoadingScreen("Please wait while we log you in");
        if (FB.IsInitialized)
        {
            LinkFacebookToGuestAccountInitComplete();
        }
        else
        {
            FB.Init(LinkFacebookToGuestAccountInitComplete, OnHideUnity);
        }       
    }

    private void LinkFacebookToGuestAccountInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        
        if (!FB.IsLoggedIn)
        {
            LoginToFbAndLinkToGuestAccount();
        }
        else
        {
            LinkFacebookAccount();
        }
    }


    void LoginToFbAndLinkToGuestAccount()
    {
        List<string> permissionList = new List<string>();
        permissionList.Add("public_profile");
        permissionList.Add("email");
        permissionList.Add("user_friends");

        FB.LogInWithReadPermissions(permissionList, LinkFBCallback);
    }

    /// <summary>
    /// Same three outcomes as LoginCallback, except that a success links the account instead of
    /// logging in.
    /// </summary>
    private void LinkFBCallback(ILoginResult result)
    {
        Debug.Log("LoginCallback");
        {
            if (result.Error != null)
            {
                if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent("Facebook Error: " + result.Error, PlayFabAPIMethods.Generic); }
                DialogBox.HideLoadingScreen();
                DialogBox.Show("Oops", "Something went wrong", "OK", LoginErrorDialogCallback, false, 2f);
            }
            else if (!FB.IsLoggedIn)
            {
                if (OnPlayFabErrorEvent != null) { OnPlayFabErrorEvent("Facebook Error: Login cancelled by Player", PlayFabAPIMethods.Generic); }
                DialogBox.HideLoadingScreen();
                DialogBox.Show("Oops", "Something went wrong", "OK", LoginErrorDialogCallback, false, 2f);
            }
            else
            {
                LinkFacebookAccount();
            }
        }
    }



    /// <summary>
    /// Sends the current Facebook access token, so a Facebook session must exist when this runs.
    /// </summary>
    private void LinkFacebookAccount()
    {
        LinkFacebookAccountRequest request = new LinkFacebookAccountRequest();
        request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
        Debug.Log("LinkFacebookAccount :---------- ");

        PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookToGuestAccountSuccess, LinkFacebookToGuestAccountError);
    }

    /// <summary>
    /// The loading screen is hidden for every error, but InvalidParams and unlisted codes show no
    /// dialog.
    /// </summary>
    private void LinkFacebookToGuestAccountError(PlayFabError error)
    {
        Debug.Log("LinkFacebookToGuestAccountError :  "+error.Error);
        DialogBox.HideLoadingScreen();
        if (error.Error != PlayFabErrorCode.Success)
        {
            switch (error.Error)
            {

                case PlayFabErrorCode.InvalidParams:
                    break;
                case PlayFabErrorCode.InvalidFacebookToken:
                    DialogBox.Show("Oops", "Invalid Facebook Login", "Ok", LinkedAccountAlreadyClaimedCallback, false, 2f);
                    break;
                case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                    DialogBox.Show("Oops", "Account is already claimed!", "Ok", LinkedAccountAlreadyClaimedCallback, false, 2f);
                    break;
                case PlayFabErrorCode.AccountAlreadyLinked:
                    DialogBox.Show("Alert", "Account is already Linked", "Ok", AccountAlreadyLinkedCallback, false, 2f);
                    break;
                default:
                    break;

            }
        }

    }

    /// <summary>
    /// After showing the success dialog, marks the login type as Facebook, refreshes the Facebook
    /// profile and raises OnLinkedToFacebookEvent.
    /// </summary>
    private void LinkFacebookToGuestAccountSuccess(LinkFacebookAccountResult result)
    {
        Debug.Log("LinkFacebookToGuestAccountSuccess :  ");

        DialogBox.HideLoadingScreen();
        DialogBox.Show("Success", "Account linked succesfully", "Ok", LinkedAccountAlreadyClaimedCallback, false, 2f);

        PreferenceManager.loginType = LoginType.Facebook.ToString();

        FacebookManager.instance.GetProfileInfo();

        if (OnLinkedToFacebookEvent != null)
        {
            OnLinkedToFacebookEvent();
        }
    }

    #endregion
}
#endregion

/// <summary>
/// Kind of player; the leaderboard code creates its opponents as AI.
/// </summary>
public enum PlayerType
{
    Local,
    Human,
    AI
}

/// <summary>
/// Tags that tell OnPlayFabErrorEvent and OnPlayfabCallbackSuccess listeners which call a message
/// belongs to; this class raises them with Generic, LoginFailed and GetCombinedAccountInfo.
/// </summary>
public enum PlayFabAPIMethods
{
    CreateAccount,
    LoginWithDeviceId,
    Logout,
    GetPhotonAuthenticationToken,
    SendAccountRecoveryEmail,
    GetAccountInfo,
    GetCombinedAccountInfo,
    LoginWithPSN,
    UnlinkPSN,
    GetLeaderboardAroundCurrentUser,
    PurchaseItem,
    ConsumeItem,
    ExecuteCloudScript,
    AddVirtualCurrency,
    LoginWithIOSDeviceId,
    LoginWithAndroidDeviceId,
    LoginFailed,
    GetCatalogItems,
    IAPValidation,
    Generic
}
