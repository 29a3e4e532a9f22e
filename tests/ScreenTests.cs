/*
 * Tests screens and effects. DialogBox shows dialogs with one or two buttons, dialogs that close
 * on a timer, and a loading screen. The rate-us prompt appears according to a launch count kept in
 * PreferenceManager. Particle and GAF clips are placed over UI targets and can be tweened toward
 * them. A GIF cycles through its frames, and the game-over "won" object scales up over time. The
 * last test checks the ordinal suffixes.
 */
using System.Collections.Generic;
using System.Linq;
using GAF.Core;
using UnityEngine;
using Xunit;

public class ScreenTests : GameTest
{
    [Fact]
    public void DialogCallsBackWithTheButtonPressed()
    {
        var answers = new List<bool>();
        // The callback gets true for OK or Yes and false for No, which gives true, false, true
        // over the three dialogs.
        DialogBox.Show("Oops", "Body text", "OK", answers.Add);
        Wait(1);
        // The title is shown in upper case.
        Assert.Equal(("OOPS", "Body text", "OK"), (Text("title"), Text("body"), Named("okButton").GetComponentInChildren<UILabel>().text));
        Assert.False(Find<Dialog>().yesButton.activeSelf);
        Run("click okButton");
        Assert.Null(DialogBody);

        DialogBox.Show("Sure?", "Yes or no", "Yes", "No", answers.Add);
        Assert.False(Find<Dialog>().okButton.activeSelf);
        Run("click noButton");
        DialogBox.Show("Sure?", "Yes or no", "Yes", "No", answers.Add);
        Run("click yesButton");
        Assert.Equal(new[] { true, false, true }, answers);
        // Six DialogBox or Button_Tap sound lines are expected by this point.
        Assert.Equal(4, output.ToString().Split('\n').Count(l => l.StartsWith("[sound] DialogBox") || l.StartsWith("[sound] Button_Tap")) - 2);

        // This dialog has no OK button and closes by itself after two seconds. At one second it is
        // still up, and at two and a half seconds it is gone.
        DialogBox.Show("Gone", "Soon", "OK", null, true, 2);
        Wait(1);
        Assert.False(Find<Dialog>().okButton.activeSelf);
        Assert.Equal("Soon", DialogBody);
        Wait(1.5f);
        Assert.Null(DialogBody);

        Run("DialogBox.ShowLoadingScreen Loading");
        Run("Dialog.UpdateLoadingScreenText \"Still loading\"");
        Assert.Equal("Still loading", Text("loadingText"));
        Assert.True(Find<Dialog>().showingLoadingScreen);
        Run("DialogBox.HideLoadingScreen");
        Assert.False(Find<Dialog>().loadingScreen.activeSelf);
    }

    [Fact]
    public void EighthLaunchAsksForARatingOnce()
    {
        // Launches one through seven show no prompt. On the eighth it appears between 3.5 and 4.5
        // seconds after the launch.
        Wait(6);
        Assert.Null(DialogBody);
        for (int launch = 2; launch < 8; launch++)
        {
            Launch();
            Wait(6);
            Assert.Null(DialogBody);
        }
        Launch();
        Wait(3.5f);
        Assert.Null(DialogBody);
        Wait(1);
        Assert.Equal("RATE US", Text("title"));
        Run("click yesButton");
        Assert.Contains("[browser] open itms-apps://itunes.apple.com/app/id1000000000", output.ToString());

        // Once the player has rated, six more launches show nothing, though ShowRateUs still opens
        // the dialog on request.
        for (int launch = 0; launch < 6; launch++)
        {
            Launch();
            Wait(6);
            Assert.Null(DialogBody);
        }
        Run("IOSManager.ShowRateUs");
        Assert.Equal("RATE US", Text("title"));
    }

    [Fact]
    public void DeclinedRatingReturnsFiveLaunchesLater()
    {
        // Set to 7, the next Launch counts as the eighth. Declining resets the count to 3, so
        // launches 4, 5, 6 and 7 are quiet and the prompt returns on launch 8.
        PreferenceManager.launchCount = 7;
        Launch();
        Wait(6);
        Run("click noButton");
        Assert.Equal(3, PreferenceManager.launchCount);
        Assert.False(PreferenceManager.didRate);
        for (int launch = 4; launch <= 8; launch++)
        {
            Launch();
            Wait(6);
            Assert.Equal(launch == 8, DialogBody != null);
        }
    }

    [Fact]
    public void EffectsPlayOverTheirTargets()
    {
        Run("SceneManager.LoadScene " + Game.gameSceneName);
        var effects = Find<ParticleCamera>();
        Run("ParticleCamera.ShowClip star1Clip Gaf wildCardLoader");
        var star = effects.star1Clip;
        // The expected position takes a UI point through the UI camera to screen space, then back
        // into world space through the particle camera.
        var expected = effects.particleCamera.ScreenToWorldPoint(effects.uiCamera.WorldToScreenPoint(new Vector3(0.5f, -0.5f, 0)));
        Assert.Equal(expected.ToString(), star.transform.position.ToString());
        // A scale of 0.01 and layer 8 are applied, and the same layer reaches the particle's
        // child.
        Assert.Equal((0.01f, 8, true), (star.transform.localScale.x, star.layer, star.GetComponent<GAFMovieClip>().isPlaying));

        Run("ParticleCamera.ShowClip cellSelectionParticle Particle coinsEarnedLabel");
        var particle = effects.cellSelectionParticle;
        Assert.True(particle.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(8, particle.transform.GetChild(0).gameObject.layer);
        Run("ParticleCamera.HideClip star1Clip");
        Assert.False(star.activeSelf);

        Run("ParticleCamera.TweenClipTo cellSelectionParticle wildCardLoader 2");
        // Right after the tween starts, the particle is still away from the target. One second
        // later it sits exactly on it.
        Assert.NotEqual(expected.ToString(), particle.transform.position.ToString());
        Wait(1);
        Assert.Equal(expected.ToString(), particle.transform.position.ToString());

        var gif = Find<BingoGIFPlayer>().gif;
        var frames = new HashSet<string>();
        // Sampling every quarter second for two seconds must see exactly three distinct frames.
        for (int i = 0; i < 8; i++) { Wait(0.25f); frames.Add(gif.sprite2D.name); }
        Assert.Equal(new[] { "bingo_0", "bingo_1", "bingo_2" }, frames.OrderBy(f => f));

        // Execute is called without Run so that no frame passes, and the starting scale of 0.5 can
        // be read before any animation.
        Commands.Execute("show gameOverScreen");
        var won = Find<UIGameOverScreen>().wonObject.transform;
        Assert.Equal(0.5f, won.localScale.x);
        // The scale reaches about 1 after one second and about 1.5 after two.
        Wait(1.05f);
        Assert.InRange(won.localScale.x, 0.99f, 1.05f);
        Wait(0.95f);
        Assert.InRange(won.localScale.x, 1.45f, 1.5f);
    }

    [Fact]
    public void OrdinalSuffixes()
    {
        // 11, 12 and 13 take "th", while 21 and 102 follow their last digit and take "st" and
        // "nd".
        Assert.Equal(new[] { "st", "nd", "rd", "th", "th", "th", "th", "st", "nd" },
            new[] { 1, 2, 3, 4, 11, 12, 13, 21, 102 }.Select(n => n.ToOrdinal()));
    }
}
