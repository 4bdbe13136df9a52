using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    Transform player;
    float offset;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("PlayerSprite").transform;
        // The starting horizontal gap to the player is kept; only x follows, so camera height
        // never changes.
        offset = transform.localPosition.x - player.localPosition.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale == 1f)
        {
            transform.localPosition = new Vector3(player.localPosition.x + offset, transform.localPosition.y, transform.localPosition.z);
        }
        
    }
}
