/*
 * Drives the player from microphone loudness. Start records a looping microphone clip into
 * audioSource and plays it back. Update does nothing while the pause or game-over panel is
 * showing. Otherwise it animates the sprite, restarts recording every 300 seconds and turns the
 * averaged output level into horizontal motion or a jump. Falling below y -7 shows game over once,
 * saves and reports a new high score, and asks the ad manager for an interstitial. Each platform
 * touched adds one point. The pause-panel buttons reset the time scale and load a scene after a
 * short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class SoundSC : MonoBehaviour 
{
    public float loudness;
    public AudioSource audioSource;
    Rigidbody2D rb;
    public Sprite[] ninjaAnimation;
    public SpriteRenderer spriteRenderer;
    int frameCount;
    int currentIndex;

    public GameObject pausePanel;
    public GameObject gameOverPanel;
    int currentScore, highScore;
    
    [Header("GameCenter iOS")]
    public string GC_LEADERBOARD_ID = "";

    [Header("GooglePlay Android")]
    public string GP_LEADERBOARD_ID = "";

    public float sensitivity = 100;

    public Text currentScoreText;
    public Text highScoreText;

    float lastRestartTime = -0.75f;
    bool checkOnce = true;
    Text ingameScoreText;

    AdManager adManager;
    Slider sensitivitySlider;
    public AudioSource buttonAudioSource;
    public AudioClip gameOverSound;

    // Use this for initialization
    void Start () 
    {
        sensitivitySlider = GameObject.Find("SensitivitySlider").GetComponent<Slider>();

        // AdManager is optional, so the scene can run without it; ads are skipped when adManager
        // is null.
        if(GameObject.Find("AdManager"))
        {
            adManager = GameObject.Find("AdManager").GetComponent<AdManager>();
        }
        


        ingameScoreText = GameObject.Find("InGameScoreText").GetComponent<Text>();
        highScore = PlayerPrefs.GetInt("HighScore",0);
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        rb = transform.GetComponent<Rigidbody2D>();
        lastRestartTime = Time.time;
        // A 300-second looping clip at 44100 Hz; the loop below waits, while the microphone
        // records, until it has written a sample before playback.
        audioSource.clip = Microphone.Start(null, true, 300, 44100);
        while (!(Microphone.GetPosition(null) > 0) && Microphone.IsRecording(null)) { }
        audioSource.Play();
    }


    float GetAveragedVolume()
    { 
        // Reads the last 256 played samples from channel 0.
        float[] data = new float[256];
        float sum = 0;
        audioSource.GetOutputData(data, 0);
        foreach (float s in data)
        {
            sum += Mathf.Abs(s);
        }
        // Returns the mean absolute amplitude; for example, all samples at plus or minus 0.02 give
        // 0.02, which becomes 2 once multiplied by a sensitivity of 100.
        return sum / data.Length;
    }

    void Animate()
    {
        frameCount++;
        if (frameCount % 10 == 0)
        {
            frameCount = 0;
            spriteRenderer.sprite = ninjaAnimation[currentIndex];
            currentIndex++;
            if (currentIndex == ninjaAnimation.Length)
            {
                currentIndex = 0;
            }
        }
    }
    void Update()
    {
        if(pausePanel.activeSelf || gameOverPanel.activeSelf)
        {
            return;
        }

        Animate();

        // Matches the 300-second clip length used in Start, restarting the recording once that
        // much time has passed.
        if(Time.time - lastRestartTime > 300)
        {
            lastRestartTime = Time.time;
            audioSource.clip = Microphone.Start(null, true, 300, 44100);
            while (!(Microphone.GetPosition(null) > 0) && Microphone.IsRecording(null)) { }
            audioSource.Play();
        }

        loudness = GetAveragedVolume()*sensitivity;
        // Clamping keeps the slider at 0.01 or above so the divisions below never divide by zero.
        sensitivitySlider.value = Mathf.Clamp(sensitivitySlider.value, 0.01f, 1f);
        // A slider value of 0.5 gives a band of 6 to 20; a value of 1 gives 3 to 10, and 0.01
        // gives 300 to 1000.
        float minLoudness = (1/sensitivitySlider.value)*3;
        float maxLoudness = (1/sensitivitySlider.value)*10;

        if (loudness > minLoudness && loudness < maxLoudness)
        {
           
            rb.velocity = new Vector2(5f, rb.velocity.y);
        }
        else if (loudness >= maxLoudness && rb.velocity.y == 0)
        {
            rb.velocity = new Vector2(5f, loudness / 3f);
            
        }
        else if(loudness > minLoudness)
        {
            rb.velocity = new Vector2(5f, rb.velocity.y);
        }
        else
        {
            rb.velocity = new Vector2(0f, rb.velocity.y);
        }

        //checks if  player is out of platform
        if (transform.localPosition.y < -7 && checkOnce)
        {
            checkOnce = false;
            gameOverPanel.SetActive(true);

            buttonAudioSource.PlayOneShot(gameOverSound);
            UpdateGameOverUI();
            if (adManager != null)
            {
                adManager.ShowInterstitial();
            }
        }

    }

    public void PausePressed()
    {
        if (!pausePanel.activeSelf && !gameOverPanel.activeSelf)
        {
            // Time scale 0 freezes physics and stops CameraFollow from tracking until Resume or a
            // scene load sets it back to 1.
            Time.timeScale = 0;
            pausePanel.SetActive(true);
        }
    }

    public void Resume()
    {
        buttonAudioSource.Play();
        Time.timeScale = 1;
        pausePanel.SetActive(false);
    }

    public void Home()
    {
        buttonAudioSource.Play();
        Time.timeScale = 1;
        // WaitForSeconds uses scaled time, so the time scale is reset to 1 first or the coroutine
        // would never finish after a pause.
        StartCoroutine(StartAfterDelay(0));
    }

    public void Retry()
    {
        buttonAudioSource.Play();
        Time.timeScale = 1;
        StartCoroutine(StartAfterDelay(1));
    }

    /// <summary>
    /// Index 0 loads MainMenu and index 1 reloads GameScene; any other value does nothing.
    /// </summary>
    IEnumerator StartAfterDelay(int index)
    {
        yield return new WaitForSeconds(0.3f);

        if(index == 0)
        {
            SceneManager.LoadScene("MainMenu");
        } else if(index == 1)
        {
            SceneManager.LoadScene("GameScene");
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // The HasCollided tag scores each object only once, and the first sibling under its parent
        // never scores.
        if(other.gameObject.tag != "HasCollided" && other.gameObject.transform.GetSiblingIndex() != 0)
        {
            print("score");
            
            //increment score
            currentScore++;
            ingameScoreText.text = currentScore.ToString();
            other.gameObject.tag = "HasCollided";
        }
    }

    void UpdateGameOverUI()
    {
        // Update latest score
        if(currentScore > highScore)
        {
            highScore = currentScore;
            PlayerPrefs.SetInt("HighScore", highScore);
            Social.ReportScore(highScore, GP_LEADERBOARD_ID, HighScoreCheck);
        }

        currentScoreText.text = currentScore.ToString();
        highScoreText.text = highScore.ToString();
    }

    /// <summary>
    /// Callback for ReportScore; it only logs whether the submission succeeded.
    /// </summary>
    static void HighScoreCheck(bool result)
    {
        if (result)
        {
            Debug.Log("score submission successful");
        }
        else
        {
            Debug.Log("score submission failed");
        }
    }
}
