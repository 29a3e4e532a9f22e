/*
 * Base class for game tests. The constructor clears the setting variables and points the data
 * folder at a fresh temporary directory. It also sends the console into output, resets the wild
 * card flags on Game and launches the game. Run executes one console command and then advances a
 * single frame, while Wait advances the engine by a number of seconds. Settings, the console
 * writer and the engine host are shared by the whole process, so test parallelization is disabled
 * for the assembly. Dispose restores the console, fails the test if the engine recorded any
 * exception and deletes the data folder.
 */
using System;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as example/ does, in its own temporary data folder, and drives it with
/// the example's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Registers the scenes once per process, before any test instance is built.
    /// </summary>
    static GameTest() => Scenes.Register();

    protected readonly StringWriter output = new StringWriter();
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "bingo-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Environment variables live for the whole process, so settings from an earlier test would
        // otherwise carry over.
        foreach (var setting in new[] { "FB_USER", "TWITTER_USER", "ADS_FILL", "PLATFORM", "DEVICE_ID" })
            Environment.SetEnvironmentVariable(setting, null);
        // PlayerPrefs reloads its dictionary whenever this path changes, so each test starts from
        // empty prefs.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Console.SetOut(output);
        Game.giveWildCardDoublePayout = Game.giveRewardAdDoubleCredits = Game.giveRewardCredits = false;
        Game.WildCardTweetAndEarnCredit = Game.WildCardShareAndEarnCredit = Game.WildCardInviteAndEarnCredit = false;
        Game.WildCardCoinPayout = 0;
        Launch();
    }

    /// <summary>Starts the program again on the same data folder.</summary>
    protected void Launch()
    {
        // The data folder is kept, so prefs and the device id file survive a relaunch just as they
        // would on a restarted device.
        EngineHost.Reset();
        EngineHost.LoadFirstScene();
        EngineHost.Run(1);
    }

    protected static object Run(string line)
    {
        var result = Commands.Execute(line);
        // One frame is needed because scene loads requested by a command happen only at the end of
        // a frame.
        EngineHost.Run(1);
        return result;
    }

    protected static void Wait(float seconds) => EngineHost.Run(seconds);

    protected static void Setting(string name, string value) => Environment.SetEnvironmentVariable(name, value);

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Throws when no object with that name is active in the hierarchy. When several match, the
    /// first one is used.
    /// </summary>
    protected static GameObject Named(string name) => EngineHost.objects.First(g => g.name == name && g.activeInHierarchy);

    protected static string Text(string name) => Named(name).GetComponent<UILabel>().text;

    /// <summary>
    /// Null whenever the dialog panel is hidden, which lets tests assert that no dialog is showing.
    /// </summary>
    protected static string DialogBody => Find<Dialog>().dialogPanel.activeSelf ? Find<Dialog>().body.text : null;

    protected static void LoginAsGuest(string name = "Ann")
    {
        Run("PlayFabManager.LoginAsGuest \"" + name + "\"");
        Wait(3);
    }

    protected static void LoginToFacebook(string facebookUser)
    {
        Setting("FB_USER", facebookUser);
        Run("PlayFabManager.LoginToFacebook");
        Wait(3);
    }

    /// <summary>A player's credits as the server holds them.</summary>
    protected static int ServerCredits(string playFabId)
    {
        // Stays -1 if the request fails or gets no reply within the 0.2-second wait.
        int credits = -1;
        PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest { PlayFabId = playFabId, InfoRequestParameters = new GetPlayerCombinedInfoRequestParams { GetUserVirtualCurrency = true } },
            r => credits = r.InfoResultPayload.UserVirtualCurrency["CR"], e => { });
        Wait(0.2f);
        return credits;
    }

    public void Dispose()
    {
        // The console is restored before the assertion, so output after a failure is not lost in
        // the old writer.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Empty(EngineHost.exceptions);
        // A folder that is missing or locked is left alone rather than failing the test.
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
