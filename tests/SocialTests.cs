/*
 * Exercises the social features through the GameTest helpers: linking Facebook onto a guest
 * account, the friends panel with its credit gifts, and the tournament leaderboard. Each test logs
 * in, drives the game with Run commands, then checks dialog text, login type and the UI components
 * found in the scene. Launch is called before a second login inside the same test, so one test can
 * cover several accounts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
    [Fact]
    public void LinkingFacebookToAGuestSwitchesTheLoginType()
    {
        LoginAsGuest("Zed");
        Setting("FB_USER", "10005");
        Run("PlayFabManager.LinkFacebookToGuestAccount");

        Assert.Equal("Account linked succesfully", DialogBody);
        Assert.Equal("Facebook", PreferenceManager.loginType);
        // The expected id is the FB_USER value set above, so the setting and this assertion must
        // change together.
        Assert.Equal(("10005", "Lena Novak"), (FacebookManager.instance.facebookID, FacebookManager.instance.facebookName));
    }

    [Fact]
    public void LinkRefusalsShowTheirDialogs()
    {
        LoginAsGuest("Zed");
        Setting("FB_USER", "10005");
        Run("PlayFabManager.LinkFacebookToGuestAccount");
        // The second link attempt on an already linked account must be refused with its own dialog
        // instead of linking again.
        Run("PlayFabManager.LinkFacebookToGuestAccount");
        Assert.Equal("Account is already Linked", DialogBody);

        // Each refused case gets its own DEVICE_ID, a relaunch and a differently named guest;
        // 10001 is expected to be already claimed and 99999 invalid, and in both the login type
        // must stay Guest.
        foreach (var (user, message) in new[] { ("10001", "Account is already claimed!"), ("99999", "Invalid Facebook Login") })
        {
            Setting("DEVICE_ID", "device-" + user);
            Launch();
            LoginAsGuest("Zed" + user);
            Setting("FB_USER", user);
            Run("PlayFabManager.LinkFacebookToGuestAccount");
            Assert.Equal(message, DialogBody);
            Assert.Equal("Guest", PreferenceManager.loginType);
        }
    }

    [Fact]
    public void FriendsPanelListsFriendsWhoPlayAndGiftsCredits()
    {
        LoginToFacebook("10001");
        // Showing, hiding and showing again before Init checks that reopening does not duplicate
        // rows; the next assertion expects exactly two friends.
        Run("show friendsPanel");
        Run("hide friendsPanel");
        Run("show friendsPanel");
        Run("UIFriendsPanel.Init");

        var rows = Object.FindObjectsOfType<UIFriendItem>();
        Assert.Equal(new[] { "James Carter", "Aisha Khan" }, rows.Select(r => r.nameLabel.text));
        // Every row must have finished loading, with its loader hidden and a profile picture
        // sprite set.
        Assert.All(rows, r => Assert.False(r.loader.activeSelf));
        Assert.All(rows, r => Assert.NotNull(r.profilePic.sprite2D));

        int before = ServerCredits("6A1F2C3D4E5B0002");
        // A gift adds 5 to that account's server credits and removes the gifted row, leaving one.
        Run("UIFriendItem[0].SendCredit");
        Assert.Equal(before + 5, ServerCredits("6A1F2C3D4E5B0002"));
        Assert.Single(Object.FindObjectsOfType<UIFriendItem>());

        // Gifting to the last remaining friend must close the whole panel.
        Run("UIFriendItem[0].SendCredit");
        Assert.False(GameManager.instance.friendsPanel.activeSelf);
    }

    [Fact]
    public void GiftNeedsFiveCreditsAndAPlayerWithoutFriendsSeesThePanelClose()
    {
        LoginToFacebook("10001");
        Run("show friendsPanel");
        Run("UIFriendsPanel.Init");
        // At 4 credits, one short of the 5 a gift moves, SendCredit must refuse and keep both
        // rows.
        Run("set CurrencyManager.Credits 4");
        Run("UIFriendItem[0].SendCredit");
        Assert.Equal("You do not have enough credits to gift", DialogBody);
        Assert.Equal(2, Object.FindObjectsOfType<UIFriendItem>().Length);

        // A relaunched guest has no friends to list, and Init is then expected to hide the panel.
        Launch();
        LoginAsGuest("Zed");
        Run("show friendsPanel");
        Run("UIFriendsPanel.Init");
        Assert.False(GameManager.instance.friendsPanel.activeSelf);
    }

    [Fact]
    public void TournamentListsFacebookPlayersInOrder()
    {
        LoginToFacebook("10001");
        Run("show UITournamentLeaderboard");
        Wait(1);

        var board = Find<UITournamentLeaderboard>();
        var shown = board.table.GetChildList().Select(t => t.GetComponent<UITournamentLeaderboardItem>()).ToList();
        // Rows come in descending score order, 9, 7, 5, with standings 1 to 3.
        Assert.Equal(new[] { "James", "Maria", "Aisha" }, shown.Select(r => r.nameLabel.text));
        Assert.Equal(new[] { "1", "2", "3" }, shown.Select(r => r.standingLabel.text));
        Assert.Equal(new[] { "9", "7", "5" }, shown.Select(r => r.ScoreLabel.text));
        // The second row is the logged-in player, so only its name takes localPlayerColor.
        Assert.Equal(shown[1].localPlayerColor, shown[1].nameLabel.color);
        Assert.NotEqual(shown[1].localPlayerColor, shown[0].nameLabel.color);
        Assert.All(shown, r => Assert.Contains("graph.facebook.com", r.profilePic.sprite2D.name));
        // The table keeps a child named Sam but inactive, which is why four children exist while
        // three rows are checked.
        Assert.False(board.table.transform.Cast<Transform>().Single(t => t.name == "Sam").gameObject.activeSelf);
        Assert.StartsWith("Tournament ends on ", board.nextResetTimeLable.text);

        Run("hide UITournamentLeaderboard");
        // Showing and hiding directly between the Run calls must still leave four children
        // afterwards, so repeated opening adds no rows.
        Commands.Execute("show UITournamentLeaderboard");
        Commands.Execute("hide UITournamentLeaderboard");
        Run("show UITournamentLeaderboard");
        Assert.Equal(4, board.table.transform.childCount);
    }
}
