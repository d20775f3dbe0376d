using UnityEngine;

public class BackgroundParallax : MonoBehaviour
{
    public Rigidbody2D player;
    Material bg;
    float speed;
    // Use this for initialization
    void Start()
    {
        bg = GetComponent<MeshRenderer>().material;
        // A random factor per layer gives each background a different parallax depth.
        speed = Random.Range(0.01f, 0.05f);
    }

    // Update is called once per frame
    void Update()
    {
        // Scrolls the texture with the player's velocity, so the background drifts only while the
        // player moves.
        if (player)
            bg.mainTextureOffset += player.velocity * speed * Time.deltaTime;
    }
}
