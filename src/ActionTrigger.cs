/*
 * A collectible that spins about its Y axis each frame and, when touched by a collider tagged
 * "Player" or "PlayerCollections", performs the single action chosen in result and then removes
 * itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ActionTrigger : MonoBehaviour
{
    public enum Actions { DELETE, REFILL_MOVE, REFILL_THRUST, REFILL_SHOOT, WIN};
    public Actions result = Actions.DELETE;
    public GameObject target;
    public float rotateSpeed = 10f;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, rotateSpeed * Time.deltaTime, 0);
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerCollections" || col.gameObject.tag == "Player")
        {
            // Refill cases look up the object tagged "Player" at call time, so they refill that
            // player's meters even when a "PlayerCollections" collider touched the pickup. WIN
            // sets the static flag that stops the GameManager timer.
            switch (result)
            {
                case Actions.DELETE:
                    Destroy(target);
                    break;
                case Actions.REFILL_MOVE:
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().refillMove();
                    break;
                case Actions.REFILL_THRUST:
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().refillThrust();
                    break;
                case Actions.REFILL_SHOOT:
                    GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().refillShoot();
                    break;
                case Actions.WIN:
                    GameManager.winner = true;
                    break;
                default:
                    break;
            }
            Destroy(this.gameObject);
        }
    }
}
