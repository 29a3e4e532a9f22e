/*
 * Tests the game-over screen by driving it through console commands. Finish marks the game scene
 * as in progress and sets the local player's bingo and card counts. It then calls
 * UIGameOverScreen.Init with the win flag and the standing, and lets three seconds of engine time
 * pass. Each test then reads label texts, the coin and credit balances, and the captured console
 * output. The wild card payout flags on Game are set before a finish, and one test checks that the
 * screen clears them afterwards.
 */
using System.IO;
using System.Linq;
using Xunit;

public class GameOverTests : GameTest
{
    /// <summary>
    /// A snapshot of coins and credits, taken so that a later read can be compared against it.
    /// </summary>
    static (int coins, int credits) Balance => (CurrencyManager.instance.Coins, CurrencyManager.instance.Credits);

    /// <summary>
    /// When standing is left empty, the Init command gets only the win flag. The loss case uses
    /// this.
    /// </summary>
    static void Finish(int bingos, string won, string standing = "")
    {
        GameManager.instance.currentGameState = InGameState.GameScene;
        Run("set GameManager.localPlayer.totalBingos " + bingos);
        Run("set GameManager.localPlayer.selectedCardsCount 2");
        Run("UIGameOverScreen.Init " + won + " " + standing);
        // Three seconds of engine time, so that what the screen starts after Init has run before
        // the assertions read labels and balances.
        Wait(3);
    }

    [Fact]
    public void WinPaysTheRewardAndLeavesTheRoom()
    {
        LoginToFacebook("10001");
        var before = Balance;
        int wins = PlayFabManager.instance.wins;
        Finish(3, "true", "2");

        // Standing 2 yields the "nd" ordinal, 150 coins and 12 credits. The "2 Cards" label comes
        // from the selectedCardsCount of 2 set in Finish.
        Assert.Equal(("2", "nd", "+150", "+12", "2 Cards"),
            (Text("standingLabel"), Text("standingOrdinalLabel"), Text("coinsEarnedLabel"), Text("creditsEarnedLabel"), Text("cardsPlayedLabel")));
        Assert.Equal((before.coins + 150, before.credits + 12), Balance);
        Assert.Equal(wins + 1, PlayFabManager.instance.wins);
        Assert.Equal(InGameState.ResultScreen, GameManager.instance.currentGameState);
        var log = output.ToString();
        Assert.Contains("SubmitWeeklyLeaderboardHighScore : 3", log);
        Assert.Contains("[photon] disconnected", log);
        Assert.Contains("[ads] showing video", log);
        Assert.Contains("[facebook] event Game Over Standing", log);
    }

    [Fact]
    public void RewardRulesFollowStandingDoublesAndPayout()
    {
        LoginAsGuest();
        var start = Balance;
        // Both doubling flags plus a 10-coin wild card payout turn a first place into +310 coins
        // and +30 credits.
        Game.giveWildCardDoublePayout = Game.giveRewardAdDoubleCredits = true;
        Game.WildCardCoinPayout = 10;
        Finish(3, "true", "1");
        Assert.Equal(("+310", "+30"), (Text("coinsEarnedLabel"), Text("creditsEarnedLabel")));
        Assert.True(Named("twoXCoinRewardIcon").activeSelf && Named("twoXCreditRewardIcon").activeSelf);
        // The flags and the payout are used once and then cleared, so the next finish is paid at
        // the plain rates.
        Assert.False(Game.giveWildCardDoublePayout || Game.giveRewardAdDoubleCredits || Game.WildCardCoinPayout != 0);

        // Fifth place pays +150 coins and +3 credits, and seventh pays +75 and +3.
        Finish(3, "true", "5");
        Assert.Equal(("+150", "+3", "th"), (Text("coinsEarnedLabel"), Text("creditsEarnedLabel"), Text("standingOrdinalLabel")));
        Finish(3, "true", "7");
        Assert.Equal(("+75", "+3"), (Text("coinsEarnedLabel"), Text("creditsEarnedLabel")));
        // Running totals: coins 310 + 150 + 75 = 535, and credits 30 + 3 + 3 = 36.
        Assert.Equal((start.coins + 535, start.credits + 36), Balance);

        // A loss shows +0 for both and the lost object, and the balance stays at the totals above.
        Finish(3, "false");
        Assert.Equal(("+0", "+0"), (Text("coinsEarnedLabel"), Text("creditsEarnedLabel")));
        Assert.True(Named("lostObject").activeSelf);
        Assert.Equal((start.coins + 535, start.credits + 36), Balance);
    }

    [Fact]
    public void GameOverButtonsDoTheirPart()
    {
        LoginToFacebook("10001");
        Setting("TWITTER_USER", "ann");
        Finish(1, "true", "1");
        Run("UIGameOverScreen.Invite");
        Run("UIGameOverScreen.Share");
        Run("UIGameOverScreen.Tweet");
        var log = output.ToString();
        Assert.Contains("sent app request", log);
        Assert.Contains("[facebook] photo uploaded", log);
        Assert.Contains("[twitter] @ann tweets:", log);

        // Hiding only closes the panel. Retry then reloads, and a new GameManager replaces the old
        // one.
        Run("UIGameOverScreen.HideGameOverScreen");
        Assert.False(Find<UIGameOverScreen>().gameOverScreen.activeSelf);
        var manager = GameManager.instance;
        Run("UIGameOverScreen.Retry");
        // Asserting false on the old reference relies on the bool conversion of
        // UnityEngine.Object, which in Unity is false once the object is destroyed.
        Assert.False(manager);
        Assert.Equal(InGameState.GameScene, GameManager.instance.currentGameState);

        // On WebGLPlayer the tweet goes through ExternalEval and a window.open call instead of the
        // Twitter client.
        Setting("PLATFORM", "WebGLPlayer");
        Run("UIGameOverScreen.Tweet");
        Assert.Contains("[browser] eval window.open(\"http://twitter.com/intent/tweet?text=", output.ToString());
    }

    [Fact]
    public void TweetWithScreenshotEarnsCreditsAfterTheDialog()
    {
        LoginAsGuest();
        Setting("TWITTER_USER", "ann");
        Game.WildCardTweetAndEarnCredit = true;
        int credits = CurrencyManager.instance.Credits;
        Run("TwitterManager.Login true");

        // Single also checks that exactly one tweet line was logged.
        var tweet = output.ToString().Split('\n').Single(l => l.StartsWith("[twitter]"));
        Assert.Contains("Hey check this Bingo out https://bit.ly/bingo-game #Bingo [image file://", tweet);
        Assert.True(File.Exists(tweet.Split("file://")[1].TrimEnd(']', '\r')));
        // The credits arrive only after the dialog's OK is clicked, so before the click the
        // balance still equals the credits recorded at the start.
        Assert.Equal("You got 5 free Credits", DialogBody);
        Run("click okButton");
        Assert.Equal(credits + 5, CurrencyManager.instance.Credits);
    }

    [Fact]
    public void TwitterWithoutAUserGrantsNothing()
    {
        LoginAsGuest();
        Game.WildCardTweetAndEarnCredit = true;
        int credits = CurrencyManager.instance.Credits;
        // With no TWITTER_USER setting the login fails. No dialog is shown and no credits are
        // granted.
        Run("TwitterManager.Login true");
        Assert.Contains("Log in failed", output.ToString());
        Assert.Equal(credits, CurrencyManager.instance.Credits);
        Assert.Null(DialogBody);

        Run("TwitterManager.WebTweet");
        // The expected URL encodes spaces as +, newlines as %0A, # as %23 and : and / as %3A and
        // %2F.
        Assert.Contains("tweet?text=Hey+check+this+Bingo+out+%0A%23Bingo%0AGet+the+Game%3A%0Ahttps%3A%2F%2Fbit.ly%2Fbingo-game", output.ToString());
    }
}
