using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests : GameTest
{
    static PlayFabManager Manager => PlayFabManager.instance;

    [Fact]
    public void GuestLoginMakesAnAccountAndFillsTheGameScene()
    {
        LoginAsGuest("Ann");

        Assert.Equal(Game.gameSceneName, SceneManager.GetActiveScene().name);
        Assert.Equal("Ann", Manager.playerTitleDataFullName);
        // These booster counts add up to 3 + 7 + 7 + 2 + 6 = 25, which is the Boosters total
        // checked next.
        Assert.Equal(new[] { 3, 7, 7, 2, 6 }, Manager.boostersData.boosters.Select(b => b.count));
        Assert.Equal((500, 20, 25), (CurrencyManager.instance.Coins, CurrencyManager.instance.Credits, CurrencyManager.instance.Boosters));
        Assert.Equal(Manager.playFabID, GameManager.instance.localPlayer.playFabID);
        // A fresh guest game has six AI opponents.
        Assert.Equal(6, GameManager.instance.players.Count(p => p.type == PlayerType.AI));
        Assert.Contains("time : ", output.ToString());

        string id = Manager.playFabID;
        // After a relaunch on the same data, the same guest must get the same PlayFab id and be
        // reported as an existing account.
        Launch();
        LoginAsGuest("Ann");
        Assert.Equal(id, Manager.playFabID);
        Assert.Contains("(existing account)", output.ToString());
        Assert.Contains("RetriveWildCards", output.ToString());
        Assert.Equal(25, CurrencyManager.instance.Boosters);
    }

    [Fact]
    public void GuestWithoutANameIsCalledGuestNNN()
    {
        LoginAsGuest("");

        // An empty name becomes "Guest" followed by a number from 100 to 999.
        Assert.Matches("^Guest[1-9][0-9]{2}$", Manager.playerTitleDataFullName);
        Assert.Equal(Game.gameSceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FacebookLoginMakesALinkedAccountWithTheFirstName()
    {
        LoginToFacebook("10005");

        Assert.Equal("Lena", Manager.playerTitleDataFullName);
        Assert.Equal("10005", Manager.completeUserData["facebookID"].Value);
        Assert.Equal("Lena Novak", FacebookManager.instance.facebookName);
        // The 1500 coins are the 500 a guest starts with plus the 1000 facebookLoginReward title
        // value checked in a later test.
        Assert.Equal(1500, CurrencyManager.instance.Coins);
        Assert.Equal(Game.gameSceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NewAccountRewardIsGivenOnceAndOnlyToFacebook()
    {
        LoginToFacebook("10005");
        Launch();
        // A second Facebook login still shows 1500 coins, not 2500, so the reward is paid only
        // once. A new guest afterwards starts at the plain 500.
        LoginToFacebook("10005");
        Assert.Equal(1500, CurrencyManager.instance.Coins);

        Launch();
        LoginAsGuest("Bea");
        Assert.Equal(500, CurrencyManager.instance.Coins);
    }

    [Fact]
    public void TakenDisplayNameIsRetriedWithASuffix()
    {
        LoginToFacebook("10006");

        // User 10006's name is already taken, so it is retried with an underscore and one or two
        // digits.
        Assert.Matches("^Sam_[0-9]{1,2}$", Manager.playerTitleDataFullName);
        Assert.Equal(Game.gameSceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CancelledFacebookLoginShowsTheDialogAndItsOkReloads()
    {
        // FB_USER is empty here, so the Facebook login is cancelled.
        var dialog = Find<Dialog>();
        Run("PlayFabManager.LoginToFacebook");
        Assert.Equal("Something went wrong", DialogBody);

        // OK reloads the scene, so the old Dialog tests false as destroyed and a new Dialog
        // exists.
        Run("click okButton");
        Assert.False(dialog);
        Assert.NotNull(Find<Dialog>());
        Assert.False(Manager.loggedInToCurrentSession);
    }

    [Fact]
    public void PlayerRecordsReachTheServerAndComeBack()
    {
        LoginToFacebook("10005");
        Run("PlayFabManager.UpdatePlayerXP 2500 true");
        Run("PlayFabManager.UpdateWins");
        Run("PlayFabManager.UpdateGamesPlayed");
        Run("PlayFabManager.UpdateCardsPlayed 3");
        Run("PlayFabManager.UpdateCoinsSpent 100");
        Run("PlayFabManager.SubmitHighScore 777");
        Run("PlayFabManager.GetPlayerScore");
        Assert.Contains("getPlayerScore : 777", output.ToString());
        Run("PlayFabManager.GetTitleData");
        Assert.Equal(3, Game.playerLevel);
        Assert.Equal("1000", Manager.titleData["facebookLoginReward"]);

        // Run passes back the command's return value, here the opponent's PlayFab id.
        string opponent = (string)Run("PlayFabManager.GetPlayerBelowMeFromLeaderboard");
        Assert.Contains(opponent, GameManager.instance.players.Select(p => p.playFabID));
        var board = Manager.leaderboardAroundPlayer;
        int position = board.Single(e => e.PlayFabId == Manager.playFabID).Position;
        // The player above is the entry one position higher, or "" when the player is at the top.
        Assert.Equal(board.Find(e => e.Position == position - 1)?.PlayFabId ?? "", (string)Run("PlayFabManager.GetPlayerAboveMeFromLeaderboard"));
        // Every leaderboard entry except the player's own becomes an AI opponent.
        Assert.Equal(board.Count - 1, GameManager.instance.players.Count(p => p.type == PlayerType.AI));
        Assert.DoesNotContain(GameManager.instance.players, p => p.type == PlayerType.AI && p.playFabID == Manager.playFabID);
        string facebookID = null;
        // The handler is added only around the call, because a static event would otherwise keep
        // it for later tests.
        System.Action<bool, string, string, string> fetched = (found, id, name, playFabId) => facebookID = id;
        PlayFabManager.OnFetchedOpponentFacebookIDEvent += fetched;
        Run("PlayFabManager.GetOpponentsNameAndFacebookIDFromPlayFab 6A1F2C3D4E5B0002");
        PlayFabManager.OnFetchedOpponentFacebookIDEvent -= fetched;
        Assert.Equal("10002", facebookID);

        // After a relaunch, the values sent above must come back from the server.
        Launch();
        LoginToFacebook("10005");
        Assert.Equal((2500, 1, 1, 3, 100), (Manager.playerXP, Manager.wins, Manager.gamesPlayed, Manager.cardsPlayed, Manager.coinsSpent));
    }
}
