/*
 * Keeps platforms and spikes ahead of the player. Start fills a table of seven platform scales and
 * spawns enough platforms to reach five. Update destroys children more than 14 units behind the
 * player, then adds ten spikes when fewer than five remain and tops platforms back up to five.
 * Each new object is placed relative to the current last child of its parent, so both parents must
 * already hold at least one child.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlatformSpawner : MonoBehaviour
{

    /// <summary>
    /// Maps keys 0 to 6 to platform scales; a random key picks one for each new platform.
    /// </summary>
    Dictionary<int, Vector3> platformScales = new Dictionary<int, Vector3>();
    public GameObject platform;
    public Transform allPlatforms;
    public Transform playerTransform;

    int minPlatformCount = 5;

    public Transform allSpikes;
    public GameObject spike;
    
    void Start()
    {
        platformScales.Add(0, new Vector3(2, 2, 1));
        platformScales.Add(1, new Vector3(2, 3, 1));
        platformScales.Add(2, new Vector3(3, 2, 1));
        platformScales.Add(3, new Vector3(3, 1, 1));
        platformScales.Add(4, new Vector3(4, 3, 1));
        platformScales.Add(5, new Vector3(2, 5, 1));
        platformScales.Add(6, new Vector3(2, 6, 1));
        playerTransform = GameObject.Find("PlayerSprite").transform;
        allPlatforms = GameObject.Find("AllPlatforms").transform;

        SpawnPlatforms(0, minPlatformCount);
        SpawnSpikes();
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Transform child in allPlatforms) {
            // Destroy is deferred to the end of the frame, so the count checks below still include
            // these children and refilling happens on a later frame.
            if(playerTransform.localPosition.x - child.localPosition.x > 14)
            {
                Destroy(child.gameObject);
            }
        }

        foreach (Transform child in allSpikes)
        {
            if (playerTransform.localPosition.x - child.localPosition.x > 14)
            {
                Destroy(child.gameObject);
            }
        }

        if (allSpikes.childCount < 5)
        {
            SpawnSpikes();
        }

        if (allPlatforms.childCount < minPlatformCount)
        {
            // Spawns five minus the current count, for example three platforms when two remain.
            SpawnPlatforms(allPlatforms.childCount, minPlatformCount);
        }
    }

    void SpawnPlatforms(int startIndex, int endIndex)
    {
        for (int i = startIndex; i < endIndex; i++)
        {

            GameObject newPlatform = Instantiate(platform);
            // Each new platform chains from the newest one; the first spawn needs the existing
            // child already under AllPlatforms.
            GameObject previousPlatform = allPlatforms.GetChild(allPlatforms.childCount - 1).gameObject;
            newPlatform.transform.localScale = platformScales[Random.Range(0, platformScales.Count)];
            // Edges sit 3 to 6 units apart, since the integer Random.Range excludes 7. For
            // example, a previous platform at x 10 with width 2 and a new width 3 gives x from
            // 15.5 to 18.5, always at y -7.
            newPlatform.transform.localPosition = new Vector3(previousPlatform.transform.localPosition.x + (previousPlatform.transform.localScale.x / 2) + (newPlatform.transform.localScale.x / 2) + Random.Range(3, 7), -7, 0);
            newPlatform.transform.SetParent(allPlatforms);

        }
    }

    void SpawnSpikes()
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject newSpike = Instantiate(spike);
            GameObject previousSpike = allSpikes.GetChild(allSpikes.childCount - 1).gameObject;
            // Spikes sit in an unbroken row 2.89 units apart.
            newSpike.transform.localPosition = new Vector3(previousSpike.transform.localPosition.x + 2.89f, -7, 0);
            newSpike.transform.SetParent(allSpikes);
        }
    }
}
