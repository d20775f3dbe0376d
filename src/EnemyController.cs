/*
 * Drives a patrolling enemy by adding forces to its Rigidbody2D. Within 6 units of the player it
 * pushes toward the player's x; otherwise it patrols within walkRange of its starting x. Facing is
 * inferred each frame from the displacement since lastPos, and that same displacement swaps the
 * visible eye and turns the wheels. Contact with a player-tagged object destroys that object and
 * freezes time, while a projectile hit destroys the enemy.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public float walkRange = 4f;
    public float walkSpeed = 5f;
    public float maxSpeed = 10f;
    Vector3 lastPos;
    bool facingRight;
    Transform player;
    // Use this for initialization
    void Start()
    {
        eyeR.SetActive(false);
        facingRight = false;
        lastPos = transform.position;
        player = GameObject.FindGameObjectWithTag("Player").transform;
        basePos = transform.position;
        rb = GetComponent<Rigidbody2D>();
    }
    Vector3 basePos;
    Rigidbody2D rb;
    public GameObject eyeL;
    public GameObject eyeR;
    public GameObject wheelL;
    public GameObject wheelR;
    // Update is called once per frame
    void Update()
    {
        //if player is close, then follow them
        if (player && (player.position - transform.position).sqrMagnitude <= 36)
        {
            // The check compares squared distance to 36, so the chase starts within 6 units. Only
            // the x gap is normalized, which gives a constant sideways push of walkSpeed whatever
            // the distance.
            rb.AddForce((new Vector2((player.position.x - transform.position.x), 0)).normalized * walkSpeed);
        }
        //otherwise walk in circles
        else
        {
            // Past walkRange from basePos the push points back toward the start x. Inside the
            // range the enemy keeps pushing the way it faces, and facing flips only once it
            // actually moves the other way, so it sweeps back and forth.
            if (Mathf.Abs(basePos.x - transform.position.x) > walkRange)
            {
                rb.AddForce((new Vector2((basePos.x - transform.position.x), 0)).normalized * walkSpeed);
            }
            else
            {
                rb.AddForce(new Vector2(walkSpeed * (facingRight ? 1 : -1), 0));
            }
        }
        
        // Clamps the speed magnitude. With maxSpeed 10, a velocity of (8,6), length 10, passes
        // unchanged, while (12,9) becomes (8,6).
        if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
        Vector3 change = transform.position - lastPos;
        if (facingRight && change.x < 0)
        {
            facingRight = false;
            eyeR.SetActive(false);
            eyeL.SetActive(true);
        }
        else if(!facingRight && change.x > 0)
        {
            facingRight = true;
            eyeR.SetActive(true);
            eyeL.SetActive(false);
        }
        // Turns wheels by distance over their 2π·0.4 circumference, so moving 0.4π units
        // gives half a turn, 180 degrees.
        wheelL.transform.Rotate(Vector3.forward, (-change.x * 360) / (2 * Mathf.PI * 0.4f));
        wheelR.transform.Rotate(Vector3.forward, (-change.x * 360) / (2 * Mathf.PI * 0.4f));
        lastPos = transform.position;
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.tag=="PlayerCollections" || col.gameObject.tag == "Player")
        {
            Destroy(col.gameObject);
            // A timeScale of 0 halts physics and deltaTime-based motion. GameManager.Start sets it
            // back to 1 when the scene is reloaded.
            Time.timeScale = 0;
        }
        if (col.gameObject.tag == "Projectile")
            Destroy(this.gameObject);
    }
}
