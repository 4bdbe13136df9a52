/*
 * Drives the game through Host commands and checks scene state and the lines printed to the
 * console. The constructor runs before each test: it captures output in a fresh writer, sets
 * timeScale to 1, ShowAds to 1 and HighScore to 0, and silences the microphone. Game loads the
 * menu and taps into a new GameScene. Round then rearranges the spawned platforms into a short
 * course and plays a constant voice level for a set number of seconds. Tests reach objects through
 * Host's static fields and GameObject.Find, and count printed lines by splitting Output.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scenes share static state, so each test starts from a scene load and they run one at a time.
public class JobTests
{
    StringWriter output = new StringWriter();

    public JobTests()
    {
        Console.SetOut(output);
        Time.timeScale = 1;
        PlayerPrefs.SetInt("ShowAds", 1);
        PlayerPrefs.SetInt("HighScore", 0);
        Voice(0);
    }

    string Output { get { return output.ToString(); } }

    static Rigidbody2D Body { get { return Host.player.GetComponent<Rigidbody2D>(); } }

    static void Voice(float level)
    {
        // Gives twenty seconds of one constant level, which is 882000 samples; past their end the
        // microphone reads as silence.
        Microphone.samples = Enumerable.Repeat(level, 44100 * 20).ToArray();
    }

    static void Game()
    {
        Host.Load("MainMenu");
        Host.Run("tap");
    }

    // Platform 1 joins the first with the given width; the five ahead are moved far, so the ninja
    // lands on platform 1 alone before it falls.
    static void Round(float width = 4, float level = 0.1f, int seconds = 3)
    {
        Game();
        // With width 4, platform 1 sits at x 4 and spans 2 to 6, so its left edge meets the first
        // platform's right edge at x 2.
        Host.allPlatforms.GetChild(1).localPosition = new Vector3(2 + width / 2, -7, 0);
        Host.allPlatforms.GetChild(1).localScale = new Vector3(width, 3, 1);
        for (int i = 2; i < 6; i++)
        {
            // Children 2 to 5 go to x 110, 120, 130 and 140.
            Host.allPlatforms.GetChild(i).localPosition = new Vector3(90 + 10 * i, -7, 0);
        }
        Voice(level);
        Host.Run("wait " + seconds);
    }

    [Fact]
    public void MenuAnimatesFlashesAndATapStartsTheGame()
    {
        Host.Load("MainMenu");
        SpriteRenderer ninja = GameObject.Find("ninja").GetComponent<SpriteRenderer>();
        CanvasGroup tapToStart = GameObject.Find("TapToStart").GetComponent<CanvasGroup>();
        // 0.15 s is 9 frames and 0.05 s is 3 more, so the first sprite must appear between 0.15
        // and 0.2 s.
        Host.Run("wait 0.15");
        Assert.Null(ninja.sprite);
        Host.Run("wait 0.05");
        Assert.Same(Host.menu.ninjaSprites[0], ninja.sprite);
        Host.Run("wait 0.15");
        Assert.Same(Host.menu.ninjaSprites[1], ninja.sprite);
        Assert.Equal(1, tapToStart.alpha);
        Host.Run("wait 0.1");
        Assert.Equal(0, tapToStart.alpha);
        Host.Run("wait 0.2");
        Assert.Equal(1, tapToStart.alpha);
        Host.Run("tap");
        Assert.Equal("GameScene", Host.scene);
    }

    [Fact]
    public void TutorialShowsWithItsSoundAndOkLetsATapStartOnly0_2sLater()
    {
        Host.Load("MainMenu");
        // Run returns the status, so EndsWith checks the state after the command.
        Assert.EndsWith("MainMenu tutorial shown", Host.Run("tutorial"));
        Assert.Contains("sound: click", Output);
        Assert.EndsWith("MainMenu", Host.Run("ok"));
        Host.Run("tap");
        Host.Run("wait 0.15");
        Host.Run("tap");
        Assert.Equal("MainMenu", Host.scene);
        Host.Run("wait 0.02");
        Host.Run("tap");
        Assert.Equal("GameScene", Host.scene);
    }

    [Fact]
    public void PlayerIsSignedInAndANewBestReachesTheLeaderboard()
    {
        Round();
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.Contains("Authenticated", Output);
        Assert.Contains("score submission successful", Output);
        Host.Run("home");
        Host.Run("wait 0.3");
        Host.Run("leaderboard");
        Assert.Equal("MainMenu", Host.scene);
        // The last lines printed must be the board listing with HighScores at 1; carriage returns
        // are dropped so the check holds with either line ending.
        Assert.EndsWith("leaderboards:\n  HighScores: 1", Output.TrimEnd().Replace("\r", ""));
    }

    [Fact]
    public void AdsStartShowAtGameOverLiveOnAndAreDestroyedOnQuit()
    {
        Round();
        Assert.Contains("interstitial shown: YOUR_ADMOB_ANDROID_INTERSTITIAL_ID", Output);
        // With empty input, Main loads the menu again, reads end of input at once and sends
        // OnApplicationQuit.
        Console.SetIn(new StringReader(""));
        Host.Main(new string[0]);
        Assert.Contains("Vungle started: YOUR_VUNGLE_ANDROID_APP_ID", Output);
        Assert.Contains("banner shown: YOUR_ADMOB_ANDROID_BANNER_ID", Output);
        // After the second menu load, exactly one AdManager must be live, and it must be
        // AdManager.Instance.
        Assert.Same(AdManager.Instance, Assert.Single(UnityEngine.Object.FindObjectsOfType<AdManager>()));
        Assert.Contains("banner destroyed", Output);
        Assert.Contains("interstitial destroyed", Output);
        // (?s) lets . span lines, so a banner must be shown again after one is destroyed.
        Assert.Matches("(?s)banner destroyed.*banner shown", Output);
    }

    [Fact]
    public void VoiceFileMakesTheNinjaRun()
    {
        string file = Path.GetTempFileName();
        // 44100 copies of one two-byte sample give one second of steady voice.
        File.WriteAllBytes(file, Enumerable.Repeat(new byte[] { 0xCD, 0x0C }, 44100).SelectMany(b => b).ToArray());
        // tap starts the game, and wait 0.3 runs 18 frames.
        Console.SetIn(new StringReader("tap\nwait 0.3\n"));
        Host.Main(new[] { file });
        Assert.Equal(5, Body.velocity.x);
    }

    [Fact]
    public void VoiceStopsRunsOrJumpsOnlyFromTheGroundWithinTheClampedSliderBandAndRecordingRestarts()
    {
        Game();
        Slider slider = GameObject.Find("SensitivitySlider").GetComponent<Slider>();
        // 299.5 s is 17970 frames. Splitting on the sound line and skipping the first piece counts
        // how often it was printed.
        Host.Run("wait 299.5");
        Assert.Single(Output.Split("sound: Microphone").Skip(1));
        Host.Run("wait 1");
        Assert.Equal(2, Output.Split("sound: Microphone").Length - 1);
        Voice(0.05f);
        Host.Run("wait 0.1");
        Assert.Equal(0, Body.velocity.x);
        // Values typed in are checked after a frame: 2 reads back as 1, and 0 reads back as 0.01.
        Host.Run("sensitivity 2");
        Host.Run("wait 0.1");
        Assert.Equal(1, slider.value);
        Assert.Equal(5, Body.velocity.x);
        Host.Run("sensitivity 0");
        Host.Run("wait 0.05");
        Assert.Equal(0.01f, slider.value);
        Assert.Equal(0, Body.velocity.x);
        Host.Run("sensitivity 0.5");
        Voice(0.3f);
        // Each 0.0167 s wait is one frame (1.002 rounded). In the second frame, Physics takes
        // 9.81/60 off before Updates run, so 10 - 9.81/60 shows no second jump while airborne.
        Host.Run("wait 0.0167");
        Assert.Equal(10, Body.velocity.y, 0.001);
        Host.Run("wait 0.0167");
        Assert.Equal(10 - 9.81 / 60, Body.velocity.y, 0.001);
    }

    [Fact]
    public void LevelKeepsFivePlatformsAndSpikesAheadAndRemovesThem14Behind()
    {
        Game();
        Transform spikes = GameObject.Find("AllSpikes").transform;
        Assert.Equal(11, spikes.childCount);
        Assert.Equal(6, Host.allPlatforms.childCount);
        Voice(0.1f);
        for (int round = 0; round < 6; round++)
        {
            Host.Run("wait 2");
            float x = Host.player.transform.localPosition.x;
            Assert.Equal(round == 0 ? 6 : 5, Host.allPlatforms.childCount);
            for (int i = 0; i < Host.allPlatforms.childCount; i++)
            {
                Transform platform = Host.allPlatforms.GetChild(i);
                Assert.Contains(platform.localScale.x + "x" + platform.localScale.y, "2x2 2x3 3x2 3x1 4x3 2x5 2x6".Split());
                Assert.True(x - platform.localPosition.x <= 14);
                if (i > 0)
                {
                    Transform previous = Host.allPlatforms.GetChild(i - 1);
                    // Measures the gap between facing edges: centres 4 and 10 with widths 4 and 2
                    // give 6 - 3 = 3. Rounding to three places absorbs float error.
                    float gap = platform.localPosition.x - previous.localPosition.x - (platform.localScale.x + previous.localScale.x) / 2;
                    Assert.Contains(Math.Round(gap, 3), new[] { 3.0, 4, 5, 6 });
                }
            }
            // The oldest spike must lie between 11.11 and 14 behind the player, that is, less than
            // one spacing of 2.89 short of 14.
            Assert.InRange(x - spikes.GetChild(0).localPosition.x, 14 - 2.89f, 14);
            for (int i = 1; i < spikes.childCount; i++)
            {
                Assert.Equal(2.89f, spikes.GetChild(i).localPosition.x - spikes.GetChild(i - 1).localPosition.x, 0.001);
            }
        }
    }

    [Fact]
    public void CameraFollowsTheNinjasXButNotWhilePaused()
    {
        Game();
        Voice(0.1f);
        Host.Run("wait 0.5");
        float x = Host.player.transform.localPosition.x;
        Assert.True(x > 2);
        Assert.Equal(x + 3, Host.cameraTransform.localPosition.x, 0.001);
        Host.Run("pause");
        // The player is moved by hand while paused, when no physics runs; the camera must not
        // follow.
        Host.player.transform.localPosition.x += 1;
        Host.Run("wait 0.1");
        Assert.Equal(x + 3, Host.cameraTransform.localPosition.x, 0.001);
        Assert.Equal(0, Host.cameraTransform.localPosition.y);
    }

    [Fact]
    public void LandingScoresAndAFallEndsTheGameOnceSavingTheBest()
    {
        Round();
        Assert.EndsWith("game over: score 1 best 1", Host.Status());
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore", 0));
        Host.Run("wait 1");
        Assert.Single(Output.Split("sound: game over").Skip(1));
    }

    [Fact]
    public void PauseStopsTimeResumeGoesOnHomeAndRetryLoad0_3sLater()
    {
        Game();
        Voice(0.1f);
        Host.Run("wait 0.2");
        string paused = Host.Run("pause");
        Assert.EndsWith("paused", paused);
        // With timeScale 0, a second of frames changes neither time nor positions, so the status
        // is identical.
        Assert.Equal(paused, Host.Run("wait 1"));
        Assert.DoesNotContain("paused", Host.Run("resume"));
        Assert.Equal(1, Time.timeScale);
        Host.Run("home");
        // 15 frames leave the game scene loaded; 3 more (18 frames, 0.3 s) load the menu.
        Host.Run("wait 0.25");
        Assert.Equal("GameScene", Host.scene);
        Host.Run("wait 0.05");
        Assert.Equal("MainMenu", Host.scene);
        Host.Run("tap");
        SoundSC before = Host.player;
        Host.Run("retry");
        Host.Run("wait 0.3");
        Assert.NotSame(before, Host.player);
    }

    [Fact]
    public void APlatformScoresOnceAndALowerScoreKeepsTheBestUnreported()
    {
        PlayerPrefs.SetInt("HighScore", 5);
        Round(40, 0.3f, 12);
        Assert.EndsWith("game over: score 1 best 5", Host.Status());
        Assert.Equal(5, PlayerPrefs.GetInt("HighScore", 0));
        Assert.DoesNotContain("score submission", Output);
    }

    [Fact]
    public void PauseDoesNothingAfterGameOverAndShowAds0ShowsNoAds()
    {
        PlayerPrefs.SetInt("ShowAds", 0);
        Round();
        // After game over, pause neither shows the paused flag nor stops time.
        Assert.DoesNotContain("paused", Host.Run("pause"));
        Assert.Equal(1, Time.timeScale);
        Assert.DoesNotContain("Vungle", Output);
        Assert.DoesNotContain("banner shown", Output);
        Assert.DoesNotContain("interstitial shown", Output);
    }
}
