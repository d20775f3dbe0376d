using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the level timer and reloads the scene on reset.
/// </summary>
public class GameManager : MonoBehaviour
{
    float timer;
    public Text timerText;
    public static bool winner;
    // Start is called before the first frame update
    void Start()
    {
        // Undoes the freeze set when an enemy catches the player.
        Time.timeScale = 1;
        timer = 0;
        timerText.text = "0.00";
        // winner is static and outlives scene loads, so it must be cleared here or a restarted run
        // would start with the timer stopped.
        winner = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(!winner)
        {
            timer += Time.deltaTime;
            // Truncates to hundredths, so 1.239 shows as 1.23.
            timerText.text = (Mathf.Floor(timer * 100) / 100).ToString();
        }
    }
    public void Reset()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
