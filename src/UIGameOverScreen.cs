/*
 * Runs the end-of-round results screen. Init plays the win or lose sound, resets the 2x icons and
 * stores the result. Only while in the game scene does it schedule ProcessGameOver two seconds
 * later. ProcessGameOver switches to the result state, disconnects Photon, shows the won or lost
 * view, and works out coin and credit rewards for a win with a positive standing. It then adds the
 * rewards to the currency, logs events, schedules an interstitial ad, and clears the one-round
 * bonuses held on Game. The remaining methods handle the screen's invite, share, tweet and retry
 * buttons.
 */
using UnityEngine;

public class UIGameOverScreen : MonoBehaviour {

	public GameObject wonObject;
    public GameObject twitterButton;
	public GameObject lostObject;

	public GameObject gameOverScreen;

	public UILabel standingLabel;
	public UILabel standingOrdinalLabel;
	public UILabel cardsPlayedLabel;
	public UILabel coinsEarnedLabel;
	public UILabel creditsEarnedLabel;
	public UILabel xpLabel;

	public GameObject twoXCoinRewardIcon;
	public GameObject twoXCreditRewardIcon;

    [HideInInspector]
    public bool gameOver;
    
    private bool won;
    private int standing;
    /// <summary>
    /// Credits per bingo for standings 1 to 5 are BASECREDITREWARD minus the standing; coins per
    /// bingo in that range are BASECOINREWARD.
    /// </summary>
    private const int BASECREDITREWARD = 6;
	private const int BASECOINREWARD = 50;

	void OnEnable()
	{
      
	}

	void OnDisable()
	{
		
	}

    public void Init(bool won, int standing = 0)
    {        
		SoundManager.instance.PlayOneShot(won ? AudioClips.FirstPlace : AudioClips.Lose);
		
        twoXCoinRewardIcon.SetActive(false);
        twoXCreditRewardIcon.SetActive(false);

        this.won = won;
        this.standing = standing;     

        // Outside the game scene, only the sound plays and the state is stored; the screen is
        // never shown.
        if (GameManager.instance.currentGameState != InGameState.GameScene)
		{
			return;
		}
        // Invoke is called with the method name as a string, so renaming ProcessGameOver breaks
        // this call.
        Invoke("ProcessGameOver", 2);
    }
    
    private void ProcessGameOver()
    {		
		if (won) SoundManager.instance.PlayOneShot(AudioClips.FireworkLevelWin);

        GameManager.instance.currentGameState = InGameState.ResultScreen;
        GameManager.instance.wildCardObjectsParentRoot.SetActive(false);

        PhotonManager.instance.DisconnectPhoton(true, 2);

        gameOver = true;

        Debug.Log("Win Screen " + won + " Standing " + standing);

        wonObject.SetActive(won);
        lostObject.SetActive(!won);

        gameOverScreen.SetActive(true);

        standingLabel.gameObject.SetActive(won);

		int coinsReward = 0;
		int creditsReward = 0;

        // A loss, or a win with standing 0, leaves both rewards at 0, and the labels show "+0".
        if (won && standing > 0)
        {
            PlayFabManager.instance.UpdateWins();

            standingLabel.text = standing.ToString();
            standingOrdinalLabel.text = standing.ToOrdinal();

			// For example, standing 3 with 2 bingos gives 50 × 2 = 100 coins, or 200 with the
			// wild-card double payout.
			if (standing <= 5) {
				coinsReward = BASECOINREWARD * GameManager.instance.localPlayer.totalBingos;
			} else {
				coinsReward = 25 * GameManager.instance.localPlayer.totalBingos;
			}

         	Debug.Log("coinsReward  " + coinsReward + " Game.giveWildCardDoublePayout " + Game.giveWildCardDoublePayout + " Game.WildCardCoinPayout " + Game.WildCardCoinPayout);

            if (Game.giveWildCardDoublePayout)
            {
                coinsReward *= 2;
                Debug.Log("coinsReward showing 2x Icon for coin reward " + coinsReward);
                twoXCoinRewardIcon.SetActive(true);
            }
			
			// The wild-card payout is added after the doubling, so it is never doubled.
			coinsReward += Game.WildCardCoinPayout;
			
			// Standing 1 earns 5 credits per bingo and standing 5 earns 1. For example, standing 2
			// with 3 bingos gives (6 − 2) × 3 = 12 credits, or 24 with the ad bonus.
			if (standing <= 5) {
				int diff = BASECREDITREWARD - standing;
				creditsReward = diff * GameManager.instance.localPlayer.totalBingos;
			} else {
				creditsReward = 1 * GameManager.instance.localPlayer.totalBingos;
			}

			Debug.Log("creditsReward " + creditsReward + " Game.giveRewardAdDoubleCredits  " + Game.giveRewardAdDoubleCredits);

			if (Game.giveRewardAdDoubleCredits) {
                Debug.Log("coinsReward  giveRewardAdDoubleCredits ");
                creditsReward *= 2;
				twoXCreditRewardIcon.SetActive(true);
			}
            
			PlayFabManager.instance.SubmitWeeklyLeaderboardHighScore(GameManager.instance.localPlayer.totalBingos);
        }

        Debug.Log("coinsReward  " + coinsReward);
        Debug.Log("creditsReward  " + creditsReward);

        coinsEarnedLabel.text = "+" + coinsReward;
        creditsEarnedLabel.text = "+" + creditsReward;

		if (coinsReward > 0) CurrencyManager.instance.AddCoins(coinsReward);
		if (creditsReward > 0) CurrencyManager.instance.AddCredits(creditsReward);

		// A count above 1 gets "Cards"; a count of 1 or 0 gets "Card".
		cardsPlayedLabel.text = GameManager.instance.localPlayer.selectedCardsCount + (GameManager.instance.localPlayer.selectedCardsCount > 1 ? " Cards" : " Card");

        Invoke("ShowInterstitial", 2);

        FacebookManager.instance.LogEvent("Game Over", new System.Collections.Generic.Dictionary<string, object> { { "Won", won }});
        if (won) FacebookManager.instance.LogEvent("Game Over Standing ", new System.Collections.Generic.Dictionary<string, object> { { "Standing", standing } });

        // The bonuses are cleared only after they have been read above, so the next round starts
        // without them.
        Game.giveRewardAdDoubleCredits = false;
        Game.giveWildCardDoublePayout = false;
        Game.WildCardCoinPayout = 0;
	}

    private void ShowInterstitial()
    {
        AdsManager.instance.ShowInterstitial();
    }
	
	public void HideGameOverScreen()
	{
		gameOverScreen.SetActive(false);
	}	
	
	public void Invite()
	{
		SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);
		FacebookManager.instance.Invite();
		FacebookManager.instance.LogEvent("Game Over Screen Invite");
	}

	public void Share()
	{
		SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);
		FacebookManager.instance.LogEvent("Game Over Screen Share");
		FacebookManager.instance.ShareScreenshot();
	}

	public void Tweet()
	{
		SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);
		FacebookManager.instance.LogEvent("Game Over Screen Tweet");
		
        // WebGL tweets through the web path; other platforms clear the wild-card tweet flag and
        // then start a Twitter login.
        if (Game.currentPlantform == CurrentPlantform.WebGL) {
			TwitterManager.instance.WebTweet ();
		} else {
			Game.WildCardTweetAndEarnCredit = false;
			TwitterManager.instance.Login(true);
		}		
	}

	public void Retry()
	{
        DialogBox.ShowLoadingScreen("Please wait, Refreshing lobby list");
		SoundManager.instance.PlayOneShot(AudioClips.Button_Tap);
		FacebookManager.instance.LogEvent("Game Over Screen Retry");

		// Reloading the game scene by name starts the flow again, after the loading screen is
		// shown.
		UnityEngine.SceneManagement.SceneManager.LoadScene(Game.gameSceneName);
	}

}
