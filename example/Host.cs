// The example host: does Unity's part for the scripts in src/. It builds the two scenes in code,
// runs frames of 1/60 s with a little physics, and turns typed commands and a microphone file
// (signed 16-bit little-endian, mono, 44100 Hz raw) into the player's taps and voice.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Returned by Run for any line it does not accept, including a button word typed while the other
/// scene is loaded.
/// </summary>
public static class Host
{
    const string Usage = "commands: tap, tutorial, leaderboard, ok (menu); pause, resume, home, retry, sensitivity V (game); wait S";
    internal static string scene;
    /// <summary>
    /// These are filled when their scene is built and are not cleared by Load, so after a load they
    /// can point at destroyed objects. Run and Status use them only while scene names the scene
    /// that built them.
    /// </summary>
    internal static MainMenu menu;
    internal static SoundSC player;
    internal static Transform cameraTransform, allPlatforms;
    static Text inGameScoreText;
    static Slider sensitivitySlider;
    /// <summary>
    /// Holds the platform the player stood on after the last physics step, or null while airborne.
    /// A landing counts as a collision only when this differs, and Load clears it so the first
    /// landing of each game counts.
    /// </summary>
    static GameObject ground;

    /// <summary>
    /// Maps each command word to the scene in which it is accepted and what it does. tap only runs
    /// a frame with the mouse released; each other word calls a script handler and then a frame,
    /// and tutorial and leaderboard also run their enter and exit handlers around it.
    /// </summary>
    static readonly Dictionary<string, (string scene, Action press)> buttons = new()
    {
        ["tap"] = ("MainMenu", () => Frame(true)),
        ["tutorial"] = ("MainMenu", () => Press(menu.OnTutorialEnter, menu.ShowTutorial, menu.OnTutorialExit)),
        ["leaderboard"] = ("MainMenu", () => Press(menu.OnLeaderboardEnter, menu.ShowLeaderboard, menu.OnLeaderboardExit)),
        ["ok"] = ("MainMenu", () => Click(menu.TutorialOkPressed)),
        ["pause"] = ("GameScene", () => Click(player.PausePressed)),
        ["resume"] = ("GameScene", () => Click(player.Resume)),
        ["home"] = ("GameScene", () => Click(player.Home)),
        ["retry"] = ("GameScene", () => Click(player.Retry)),
    };

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            byte[] raw = File.ReadAllBytes(args[0]);
            // Each sample takes two bytes, so an odd trailing byte is dropped. Dividing by 32768
            // puts each value between -1 and just under 1, so 16384 becomes 0.5.
            Microphone.samples = new float[raw.Length / 2];
            for (int i = 0; i < Microphone.samples.Length; i++)
            {
                Microphone.samples[i] = BitConverter.ToInt16(raw, i * 2) / 32768f;
            }
        }
        Load("MainMenu");
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
        Send("OnApplicationQuit", Behaviours());
    }

    internal static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float value = 0;
        // A number needs exactly two words with the second in invariant form, so 0.5 parses but
        // 0,5 gives the usage text.
        bool number = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        if (words.Length == 1 && buttons.TryGetValue(words[0], out var button) && button.scene == scene)
        {
            button.press();
        }
        else if (number && words[0] == "wait")
        {
            // Seconds become whole frames by rounding: wait 0.3 runs 18 frames and wait 0.0167
            // runs 1 (1.002 rounded). Zero or negative values run no frame but still print the
            // status.
            for (int i = 0; i < Math.Round(value * 60); i++)
            {
                Frame(false);
            }
        }
        else if (number && words[0] == "sensitivity" && scene == "GameScene")
        {
            sensitivitySlider.value = value;
        }
        else
        {
            return Usage;
        }
        return Status();
    }

    /// <summary>
    /// A button click runs the handler first, then one frame in which a mouse release is also
    /// reported to the Updates.
    /// </summary>
    static void Click(Action click)
    {
        click();
        Frame(true);
    }

    static void Press(Action enter, Action click, Action exit)
    {
        enter();
        Click(click);
        exit();
    }

    /// <summary>
    /// Builds one line of visible state: time to two decimals and, in the game scene, the player's
    /// and camera's positions and the shown score. The paused and game over flags come from whether
    /// their panels are active, and both can appear together.
    /// </summary>
    internal static string Status()
    {
        string time = Time.time.ToString("0.00", CultureInfo.InvariantCulture);
        if (scene == "MainMenu")
        {
            return "t=" + time + " MainMenu" + (menu.tutorialImage.activeSelf ? " tutorial shown" : "");
        }
        string status = string.Format(CultureInfo.InvariantCulture, "t={0} GameScene x={1:0.00} y={2:0.00} camera={3:0.00} score={4}",
            time, player.transform.localPosition.x, player.transform.localPosition.y, cameraTransform.localPosition.x, inGameScoreText.text);
        if (player.pausePanel.activeSelf)
        {
            status += " paused";
        }
        if (player.gameOverPanel.activeSelf)
        {
            status += " game over: score " + player.currentScoreText.text + " best " + player.highScoreText.text;
        }
        return status;
    }

    static MonoBehaviour[] Behaviours()
    {
        return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
    }

    // Unity calls these messages by name, private or not, on behaviours still alive.
    static void Send(string message, MonoBehaviour[] behaviours, params object[] args)
    {
        foreach (MonoBehaviour behaviour in behaviours)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The array is taken before the loop, so a behaviour destroyed by an earlier one's
            // message is skipped by the bool check.
            if (behaviour && method != null)
            {
                method.Invoke(behaviour, args);
            }
        }
    }

    static void Frame(bool mouseUp)
    {
        // The order matters: physics moves the player before Updates read it, and coroutines run
        // after Updates. Time advances by timeScale, so a pause (0) freezes it, and a requested
        // scene loads only once the frame is over.
        Input.mouseUp = mouseUp;
        if (scene == "GameScene" && Time.timeScale > 0)
        {
            Physics();
        }
        Send("Update", Behaviours());
        MonoBehaviour.RunCoroutines();
        Time.time += Time.timeScale / 60;
        Input.mouseUp = false;
        if (SceneManager.requested != null)
        {
            // The request is cleared before loading, so a load requested during the new scene's
            // Awake or Start stays pending until the end of the next frame.
            string next = SceneManager.requested;
            SceneManager.requested = null;
            Load(next);
        }
    }

    // Gravity and motion for the player, a 1 x 1 box that lands on the top of a platform it comes
    // down onto; the first frame of a landing is its collision.
    static void Physics()
    {
        Transform body = player.transform;
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        float bottom = body.localPosition.y - 0.5f;
        rb.velocity.y -= 9.81f / 60;
        body.localPosition.x += rb.velocity.x / 60;
        body.localPosition.y += rb.velocity.y / 60;
        GameObject landed = null;
        foreach (Transform platform in allPlatforms)
        {
            float top = platform.localPosition.y + platform.localScale.y / 2;
            // Tests horizontal overlap using the player's half width 0.5 plus the platform's half
            // width. A platform 4 wide at x 0 holds the player while its x is strictly between
            // -2.5 and 2.5.
            bool above = Mathf.Abs(body.localPosition.x - platform.localPosition.x) < platform.localScale.x / 2 + 0.5f;
            // A landing needs downward or no motion, and a bottom that was at or above the top
            // (with 0.01 slack) and is now at or below it. The player built at y -5 on the first
            // platform (top -5.5) falls 9.81/3600 in its first frame, is snapped back to -5 and
            // lands.
            if (above && rb.velocity.y <= 0 && bottom >= top - 0.01f && body.localPosition.y - 0.5f <= top)
            {
                landed = platform.gameObject;
                body.localPosition.y = top + 0.5f;
                rb.velocity.y = 0;
            }
        }
        // Standing still re-lands every frame, so only the first frame on a platform is sent;
        // after any frame in the air, the same platform counts again.
        if (landed != null && landed != ground)
        {
            Send("OnCollisionEnter2D", new MonoBehaviour[] { player }, new Collision2D { gameObject = landed });
        }
        ground = landed;
    }

    // Destroys what is not kept, builds the scene, then Awake on all its behaviours and Start on
    // those still alive.
    internal static void Load(string name)
    {
        foreach (GameObject gameObject in GameObject.live.ToArray())
        {
            if (!gameObject.kept)
            {
                GameObject.Destroy(gameObject);
            }
        }
        scene = name;
        ground = null;
        if (name == "MainMenu")
        {
            BuildMainMenu();
        }
        else
        {
            BuildGameScene();
        }
        // Kept objects got Awake and Start when first built, so only the new scene's behaviours
        // are chosen. All of them get Awake before any gets Start.
        MonoBehaviour[] added = Array.FindAll(Behaviours(), b => !b.gameObject.kept);
        Send("Awake", added);
        Send("Start", added);
    }

    static void BuildMainMenu()
    {
        Make<AdManager>("AdManager");
        Make<SpriteRenderer>("ninja");
        Make<CanvasGroup>("TapToStart");
        menu = Make<MainMenu>("Menu");
        menu.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "click" };
        menu.ninjaSprites = Sprites();
        menu.tutorialImage = new GameObject("TutorialImage");
        menu.tutorialImage.SetActive(false);
    }

    static void BuildGameScene()
    {
        // The player starts resting on the first platform, since its bottom at -5.5 is that
        // platform's top (-7 + 3/2).
        player = Make<SoundSC>("PlayerSprite", 0, -5);
        player.gameObject.AddComponent<SpriteRenderer>();
        player.gameObject.AddComponent<Rigidbody2D>();
        player.audioSource = player.gameObject.AddComponent<AudioSource>();
        // This is a second AudioSource, so GetComponent<AudioSource> on the player finds
        // audioSource, the first one added.
        player.buttonAudioSource = player.gameObject.AddComponent<AudioSource>();
        player.buttonAudioSource.clip = new AudioClip { name = "click" };
        player.gameOverSound = new AudioClip { name = "game over" };
        player.ninjaAnimation = Sprites();
        player.GP_LEADERBOARD_ID = "HighScores";
        player.pausePanel = new GameObject("PausePanel");
        player.pausePanel.SetActive(false);
        player.gameOverPanel = new GameObject("GameOverPanel");
        player.gameOverPanel.SetActive(false);
        player.currentScoreText = Make<Text>("CurrentScoreText");
        player.highScoreText = Make<Text>("HighScoreText");
        inGameScoreText = Make<Text>("InGameScoreText");
        inGameScoreText.text = "0";
        sensitivitySlider = Make<Slider>("SensitivitySlider");
        sensitivitySlider.value = 0.5f;
        cameraTransform = Make<CameraFollow>("Main Camera", 3, 0).transform;
        allPlatforms = new GameObject("AllPlatforms").transform;
        Make<Transform>("Platform", 0, -7, allPlatforms).localScale = new Vector3(4, 3, 1);
        PlatformSpawner spawner = Make<PlatformSpawner>("PlatformSpawner");
        // The spawner's templates are left outside AllPlatforms and AllSpikes, so Physics never
        // lands on them.
        spawner.platform = new GameObject("Platform");
        spawner.spike = new GameObject("Spike");
        spawner.allSpikes = new GameObject("AllSpikes").transform;
        Make<Transform>("Spike", -5, -7, spawner.allSpikes);
    }

    // A new object at (x, y) with a component T; for Transform, the one it already has.
    static T Make<T>(string name, float x = 0, float y = 0, Transform parent = null) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        gameObject.transform.SetParent(parent);
        // GetComponent comes first, so Make<Transform> returns the Transform every object already
        // has rather than adding a second.
        return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    static Sprite[] Sprites()
    {
        return new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
    }
}
