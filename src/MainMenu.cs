/*
 * Runs the title screen. Start finds its scene objects by name, starts a coroutine that blinks the
 * tap prompt, has the ad manager set up ads, activates Play Games and then signs in the local
 * user. Each frame, Update steps the ninja sprite animation and loads GameScene on a left-button
 * release unless one of three flags is set. Two of the flags track whether the pointer is over the
 * tutorial or leaderboard button; the third blocks starting while the tutorial is open. After the
 * tutorial closes, that block clears only 0.2 seconds later.
 */
using GooglePlayGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.GameCenter;

public class MainMenu : MonoBehaviour
{
    CanvasGroup tapCanvasGroup;
    public Sprite[] ninjaSprites;
    SpriteRenderer ninjaSpriteRenderer;
    int frameCount;
    int currentIndex;

    public GameObject tutorialImage;
    AdManager adManager;

    bool mouseOnTutorial, mouseOnLeaderboard, disableGameStart;

    AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        adManager = GameObject.Find("AdManager").GetComponent<AdManager>();

        ninjaSpriteRenderer = GameObject.Find("ninja").transform.GetComponent<SpriteRenderer>();


        tapCanvasGroup = GameObject.Find("TapToStart").transform.GetComponent<CanvasGroup>();
        StartCoroutine(FlashText());

        audioSource = transform.GetComponent<AudioSource>();

        adManager.InitAds();
        

        // Play Games is activated before Authenticate so that the Social calls below and in
        // ShowLeaderboard go through it.
        SetupGooglePlayAndroid();

        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("Authenticated");
            }
            else
            {
                Debug.Log("Failed to authenticate");
            }
        });



    }

    void SetupGooglePlayAndroid()
    {
        PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
         .RequireGooglePlus()
         .Build());
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }

    IEnumerator FlashText()
    {
        while (true)
        {
            // Visible for 0.4 s and hidden for 0.2 s, a 0.6 s blink cycle that repeats for as long
            // as the menu object lives.
            tapCanvasGroup.alpha = 1;
            yield return new WaitForSeconds(.4f);
            tapCanvasGroup.alpha = 0;
            yield return new WaitForSeconds(.2f);
        }
    }


    void Animate()
    {
        frameCount++;
        // Advances one sprite every 10 frames, which is six sprites a second at the 60 fps target
        // set in Start.
        if (frameCount % 10 == 0)
        {
            frameCount = 0;
            ninjaSpriteRenderer.sprite = ninjaSprites[currentIndex];
            currentIndex++;
            if (currentIndex == ninjaSprites.Length)
            {
                currentIndex = 0;
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        Animate();
        // All three flags must be false, so a release over either button, or while the tutorial is
        // up, does not start the game.
        if (Input.GetMouseButtonUp(0) && !mouseOnLeaderboard && !mouseOnTutorial && !disableGameStart)
        {
            SceneManager.LoadScene("GameScene");
        }
    }

    public void ShowTutorial()
    {
        // The guard keeps a second press from replaying the click sound while the tutorial is
        // already open.
        if(!tutorialImage.activeSelf)
        {
            audioSource.Play();
            tutorialImage.SetActive(true);
            disableGameStart = true;

        }
    }

    public void ShowLeaderboard()
    {
        audioSource.Play();
        Social.ShowLeaderboardUI();
    }

    public void OnTutorialEnter()
    {
        mouseOnTutorial = true;
    }
    public void OnTutorialExit()
    {
        mouseOnTutorial = false;
    }

    public void OnLeaderboardEnter()
    {
        mouseOnLeaderboard = true;
    }
    public void OnLeaderboardExit()
    {
        mouseOnLeaderboard = false;
    }

    public void TutorialOkPressed()
    {
        tutorialImage.SetActive(false);
        audioSource.Play();
        // The delayed clear stops the same release that pressed OK from also counting as a tap to
        // start the game.
        StartCoroutine(EnableGameStart());
    }

    IEnumerator EnableGameStart()
    {
        yield return new WaitForSeconds(0.2f);
        disableGameStart = false;
    }
}
