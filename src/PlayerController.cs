/*
 * Reads horizontal, Jump and Fire1 input each frame to drive the player's Rigidbody2D and spend
 * three limited meters: horizontal distance drains moveMeter, seconds of thrust drain thrustMeter,
 * and each shot uses one unit of shootMeter. Start captures the inspector values as maxima; the UI
 * fill bars divide by these, and the refill methods, called from ActionTrigger pickups, restore
 * them. Facing follows the sign of the last non-zero input and selects which barrel is shown and
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    //Meter stuff
    [Header("Power Meters")]
    [Tooltip("Number of shots")]
    public float shootMeter = 15;
    public Image shootImage;
    private float maxShootMeter;
    [Tooltip("Number of blocks")]
    public float moveMeter = 50;
    public Image moveImage;
    private float maxMoveMeter;
    [Tooltip("Number of seconds")]
    public float thrustMeter = 5;
    public Image thrustImage;
    private float maxThrustMeter;

    [Header("Movement")]
    public float speed = 1000;
    public float jumpPower = 2000;
    public float maxSpeed = 10;

    [Header("Cosmetic")]
    public ParticleSystem thrusterLeft;
    public ParticleSystem thrusterRight;
    public GameObject wheel;
    public GameObject barrelLeft;
    public GameObject barrelRight;

    [Header("Projectile")]
    public GameObject projectile;
    public float projectileSpeed;

    bool flying;
    bool facingRight;
    bool shot;
    Rigidbody2D rb;
    Transform activeBarrel;
    // Use this for initialization
    void Start()
    {
        flying = false;
        rb = GetComponent<Rigidbody2D>();
        barrelLeft.SetActive(false);
        barrelRight.SetActive(true);
        activeBarrel = barrelRight.transform;
        facingRight = true;
        shot = false;
        maxMoveMeter = moveMeter;
        maxThrustMeter = thrustMeter;
        maxShootMeter = shootMeter;
    }

    void Update()
    {
        float input = Input.GetAxis("Horizontal");
        if (input != 0 || flying)
        {
            // Horizontal force is dropped once moveMeter is empty, and vertical force applies only
            // while flying. Both are scaled by speed and deltaTime, so jumpPower 2000 at speed
            // 1000 gives 2,000,000 times deltaTime upward.
            rb.AddForce(new Vector2((moveMeter > 0 ? input : 0), (flying ? jumpPower : 0)) * speed * Time.deltaTime);
        }
        if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
        if (rb.velocity.x != 0)
            wheel.transform.Rotate(Vector3.forward, (-Time.deltaTime * 360 * rb.velocity.x) / (3 * Mathf.PI));
        // The drain counts actual horizontal travel, including drift with no input held, so moving
        // at 10 units/s for 0.5 s costs 5.
        moveMeter -= System.Math.Abs(rb.velocity.x * Time.deltaTime);
        if (flying)
        {
            thrustMeter -= Time.deltaTime;
            // Flight ends as soon as Jump is released or the meter runs out. It restarts only
            // through the else branch below, which needs Jump held and some meter left.
            if (thrustMeter <= 0 || Input.GetAxis("Jump") == 0)
            {
                flying = false;
                thrusterLeft.Stop();
                thrusterRight.Stop();
            }
            else
            {
                // Within ±2 of zero horizontal speed both thrusters fire. Moving right at 2 or
                // more keeps only the left one, and moving left keeps only the right one.
                if(Mathf.Abs(rb.velocity.x)<2)
                {
                    if(!thrusterLeft.isPlaying)
                    {
                        thrusterLeft.Play();
                    }
                    if (!thrusterRight.isPlaying)
                    {
                        thrusterRight.Play();
                    }
                }
                else if(rb.velocity.x>=2)
                {
                    if (!thrusterLeft.isPlaying)
                    {
                        thrusterLeft.Play();
                    }
                    thrusterRight.Stop();
                }
                else if (rb.velocity.x <= -2)
                {
                    thrusterLeft.Stop();
                    if (!thrusterRight.isPlaying)
                    {
                        thrusterRight.Play();
                    }
                }
            }
        }
        else if(thrustMeter > 0 && Input.GetAxis("Jump")!=0)
        {
            // Thrust force starts on the next frame, because the force step above has already run
            // this frame.
            flying = true;
        }
        if(facingRight && input<0)
        {
            barrelLeft.SetActive(true);
            barrelRight.SetActive(false);
            activeBarrel = barrelLeft.transform;
            facingRight = false;
        }
        else if(!facingRight && input>0)
        {
            barrelLeft.SetActive(false);
            barrelRight.SetActive(true);
            activeBarrel = barrelRight.transform;
            facingRight = true;
        }
        //shoot projectiles
        if(shootMeter>0 && !shot && Input.GetAxis("Fire1")!=0)
        {
            shot = true;
            shootMeter--;
            // Spawns the projectile at the first child of the active barrel and pushes it along x
            // by projectileSpeed, with the sign set by facing.
            GameObject instance = Instantiate(projectile, activeBarrel.GetChild(0).position, Quaternion.identity);
            instance.GetComponent<Rigidbody2D>().AddForce((facingRight?1:-1) * projectileSpeed * Vector2.right);
        }
        else if(shot && Input.GetAxis("Fire1") == 0)
        {
            shot = false;
        }
        // Each fill is the fraction of the starting value, so 25 left of 50 move gives 0.5.
        moveImage.fillAmount = moveMeter / maxMoveMeter;
        thrustImage.fillAmount = thrustMeter / maxThrustMeter;
        shootImage.fillAmount = shootMeter / maxShootMeter;
	}
	/// <summary>
	/// Restores the value captured in Start, not the current inspector default.
	/// </summary>
	public void refillMove()
	{
		moveMeter = maxMoveMeter;
	}

	public void refillThrust()
	{
		thrustMeter = maxThrustMeter;
	}

	public void refillShoot()
	{
		shootMeter = maxShootMeter;
	}
}
