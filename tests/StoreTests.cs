/*
 * Tests the store: tab switching, booster and coin packs, the refusals when coins or credits run
 * short, and credits earned from ads, tweets, shares and invites. The static properties read live
 * state from CurrencyManager, PlayFabManager and the open UIStore, so each assertion sees the
 * values left by the preceding Run. Balances are checked as exact numbers after each step, and the
 * first test relaunches to check they persist.
 */
using System.Linq;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// Looked up on every access; Assert.False(Store) relies on Unity's object-to-bool conversion,
    /// which is false once the store is closed and gone.
    /// </summary>
    static UIStore Store => Find<UIStore>();
    static int Coins => CurrencyManager.instance.Coins;
    static int Credits => CurrencyManager.instance.Credits;
    /// <summary>
    /// One count per booster, in boostersData order, compared as a five-element array.
    /// </summary>
    static int[] BoosterCounts => PlayFabManager.instance.boostersData.boosters.Select(b => b.count).ToArray();

    [Fact]
    public void StoreTabsPurchasesAndCredits()
    {
        LoginAsGuest();
        Run("show UIStore");
        Run("UIStore.ShowBoostersTab");
        Assert.True(Store.boostersTab.activeSelf && Store.boostersTabGlow.activeSelf && !Store.coinsTab.activeSelf);
        Assert.Equal(Store.tabSelectedColor, Store.boostersTabLabel.color);
        Assert.Equal("7", Text("doubleDaubRewardCountLabel"));

        // A fresh guest has 500 coins and 25 boosters, as the second test shows; pack 1 adds 3
        // boosters (25 to 28, double daub 7 to 8) and leaves 104 coins, so 396 spent, matching
        // coinsSpent.
        Run("UIStore.BuyBoostersPack1");
        Assert.Equal("You got 3 Boosters", DialogBody);
        Assert.Equal(new[] { 4, 8, 8, 2, 6 }, BoosterCounts);
        Assert.Equal((104, 28, 396), (Coins, CurrencyManager.instance.Boosters, PlayFabManager.instance.coinsSpent));
        Assert.Equal("8", Text("doubleDaubRewardCountLabel"));

        Run("UIStore.ShowCoinsTab");
        // Coins pack 1 trades credits for coins: 104 plus 1320 gives 1424, while credits drop from
        // 20 to 9.
        Run("UIStore.BuyCoinsPack1");
        Assert.Equal((1424, 9), (Coins, Credits));
        Run("UIStore.ShowCreditsTab");
        Assert.True(Store.creditsTab.activeSelf && !Store.watchVideoDisabledSprite.activeSelf);
        // Video and tweet each add 5 credits, so 9 becomes 19; okButton dismisses the reward
        // dialog.
        Run("UIStore.WatchVideoAdAndEarnCredits");
        Setting("TWITTER_USER", "ann");
        Run("UIStore.TweetAndEarnCredits");
        Run("click okButton");
        Assert.Equal(19, Credits);
        Run("UIStore.CloseStore");
        Assert.False(Store);

        // After a relaunch and new login the booster counts and balances must be unchanged.
        Launch();
        LoginAsGuest();
        Assert.Equal(new[] { 4, 8, 8, 2, 6 }, BoosterCounts);
        Assert.Equal((1424, 19), (Coins, Credits));
    }

    [Fact]
    public void BigBoosterPackAndTheNotEnoughPaths()
    {
        LoginAsGuest();
        Run("show UIStore");
        // Neither pack 2 is affordable at 500 coins and 20 credits, and both refusals leave
        // balances untouched.
        Run("UIStore.BuyBoostersPack2");
        Assert.Equal("Not enough Coins", DialogBody);
        Run("UIStore.BuyCoinsPack2");
        Assert.Equal("Not enough Credits", DialogBody);
        Assert.Equal((500, 20, 25), (Coins, Credits, CurrencyManager.instance.Boosters));

        Run("CurrencyManager.AddCoins 1000");
        // With 1500 coins pack 2 costs 1320, leaving 180, and adds 10 boosters, 25 to 35.
        Run("UIStore.BuyBoostersPack2");
        Assert.Equal("You got 10 Boosters", DialogBody);
        Assert.Equal(new[] { 5, 10, 10, 3, 7 }, BoosterCounts);
        Assert.Equal((180, 35), (Coins, CurrencyManager.instance.Boosters));

        // Once cards are selected the credits tab is refused and stays hidden.
        Run("set GameManager.didSelectCards true");
        Run("UIStore.ShowCreditsTab");
        Assert.Equal("Credit screen is not available now", DialogBody);
        Assert.False(Store.creditsTab.activeSelf);
        // With ADS_FILL at 0 there is no ad, so watching shows the No Ads dialog.
        Setting("ADS_FILL", "0");
        Run("UIStore.WatchVideoAdAndEarnCredits");
        Assert.Equal("No Ads to show", DialogBody);
    }

    [Fact]
    public void ShareAndInviteEarnCreditsOnceTheySucceed()
    {
        LoginToFacebook("10001");
        int credits = Credits;
        Run("show UIStore");
        // Share and invite each give 5 credits once confirmed, and both Game flags must be cleared
        // afterwards.
        Run("UIStore.ShareAndEarnCredits");
        Assert.Equal("You got 5 free Credits", DialogBody);
        Run("click okButton");
        Run("UIStore.InviteAndEarnCredits");
        Run("click okButton");
        Assert.Equal(credits + 10, Credits);
        Assert.False(Game.WildCardShareAndEarnCredit || Game.WildCardInviteAndEarnCredit);
    }

    [Fact]
    public void WebGLStoreTweetsOnTheWebAndHasNoVideos()
    {
        // On WebGLPlayer the video button is disabled and gives nothing, so only the tweet adds 5
        // (20 to 25); the tweet opens a browser window and no ads output appears.
        Setting("PLATFORM", "WebGLPlayer");
        LoginAsGuest();
        Run("show UIStore");
        Run("UIStore.ShowCreditsTab");
        Assert.True(Store.watchVideoDisabledSprite.activeSelf);
        Run("UIStore.WatchVideoAdAndEarnCredits");
        Run("UIStore.TweetAndEarnCredits");
        Assert.Equal(25, Credits);
        Assert.Contains("[browser] eval window.open(", output.ToString());
        Assert.DoesNotContain("[ads]", output.ToString());
    }
}
