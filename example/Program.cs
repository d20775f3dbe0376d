// The host's part: builds the level in place of its scene, plays it from typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// LoadScene clears every object and calls the builder registered under the same name, so the name
// here and in LoadScene must match.
SceneManager.AddScene("Level", Level.Build);
SceneManager.LoadScene("Level");
// Start is sent to each live behaviour at the beginning of a frame, so one frame runs before the
// HUD's rects are printed.
EngineLoop.Frame();
// Indexing [0] throws if no UIScaler is live; Level.Build adds exactly one.
UIScaler hud = Object.FindObjectsOfType<UIScaler>()[0];
foreach (FieldInfo field in typeof(UIScaler).GetFields())
{
    // The cast holds because Level.Build gave each public UIScaler field a RectTransform. A public
    // field of another type would throw InvalidCastException here.
    RectTransform rect = (RectTransform)field.GetValue(hud);
    Console.WriteLine($"{field.Name}: size {rect.sizeDelta} at {rect.anchoredPosition}");
}

// Keys that share an axis overwrite each other in the order typed. "jet+wait" leaves Jump at 0, so
// "wait" on its own only steps frames with nothing held.
Dictionary<string, (string axis, float value)> keys = new()
{
    ["right"] = ("Horizontal", 1),
    ["left"] = ("Horizontal", -1),
    ["jet"] = ("Jump", 1),
    ["wait"] = ("Jump", 0),
    ["fire"] = ("Fire1", 1),
};
string line;
// ReadLine returns null at the end of input, which ends the session.
while ((line = Console.ReadLine()) != null)
{
    // Without RemoveEmptyEntries, doubled spaces would make extra empty words and fail the length
    // checks. A blank line gives no words and falls through to usage.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Stays 1 when no count is typed; TryParse overwrites it only on the two-word form. A count of
    // 0 runs no frame, so only the status is printed.
    int frames = 1;
    if (words.Length == 1 && words[0] == "reset")
    {
        // What the reset button's click does; the reloaded scene starts on the next frame.
        Object.FindObjectsOfType<GameManager>()[0].Reset();
        // Without this frame, Status would read the rebuilt objects before their Start had been
        // sent.
        EngineLoop.Frame();
    }
    else if ((words.Length == 1 || words.Length == 2 && int.TryParse(words[1], out frames)) && words[0].Split('+').All(keys.ContainsKey))
    {
        foreach (string key in words[0].Split('+'))
        {
            // "right+left" leaves Horizontal at −1, because the later key wins.
            Input.SetAxis(keys[key].axis, keys[key].value);
        }
        // The axes stay held for every frame of the count, not just the first.
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Frame();
        }
        // Every axis is released after each command, so no input carries into the next one. Axes
        // listed twice are just zeroed twice.
        foreach ((string axis, float value) in keys.Values)
        {
            Input.SetAxis(axis, 0);
        }
        if (words[0].Contains("fire"))
        {
            // A press ends with a frame that sees Fire1 let go, so the next press fires again.
            EngineLoop.Frame();
        }
    }
    else
    {
        Console.WriteLine("usage: right|left|jet|fire|wait [N], keys joined with + (right+jet 20); reset");
        // continue skips Status, so a bad line prints only the usage text.
        continue;
    }
    Status();
}

static void Status()
{
    // Null once no live object is tagged Player, which is what the player-caught case prints.
    GameObject robot = GameObject.FindGameObjectWithTag("Player");
    string player = "player caught";
    if (robot != null)
    {
        PlayerController p = robot.GetComponent<PlayerController>();
        // Fill amounts are shown to two decimals. The barrel reads "right" whenever barrelLeft is
        // inactive.
        player = $"player {robot.transform.position} move {p.moveImage.fillAmount:F2} thrust {p.thrustImage.fillAmount:F2} shoot {p.shootImage.fillAmount:F2}"
            + $" barrel {(p.barrelLeft.activeSelf ? "left" : "right")} thrusters {(p.thrusterLeft.isPlaying ? "L" : "-")}{(p.thrusterRight.isPlaying ? "R" : "-")}";
    }
    // FirstOrDefault gives null once the enemy is removed, and ?. with ?? prints "gone" instead of
    // throwing.
    EnemyController enemy = Object.FindObjectsOfType<EnemyController>().FirstOrDefault();
    // The inactive projectile template is skipped by FindObjectsOfType, so only live shots are
    // counted.
    int projectiles = Object.FindObjectsOfType<GameObject>().Count(o => o.tag == "Projectile");
    // MeshRenderer [0] is the background's, the only one Build adds.
    Console.WriteLine($"timer {Object.FindObjectsOfType<GameManager>()[0].timerText.text} | {player} | enemy {enemy?.transform.position.ToString() ?? "gone"}"
        + $" | pickups {Object.FindObjectsOfType<ActionTrigger>().Length} projectiles {projectiles}"
        + $" | background {Object.FindObjectsOfType<MeshRenderer>()[0].material.mainTextureOffset} | winner {GameManager.winner} timeScale {Time.timeScale}");
}

public static class Level
{
    // Builds the level as its scene would hold it, with every public field that the scripts read joined.
    public static void Build()
    {
        // Reflection gives each public UIScaler field its own object named after the field. A new
        // public field is therefore filled here and printed by the host without further changes,
        // as long as its type is RectTransform.
        UIScaler hud = Make("HUD").AddComponent<UIScaler>();
        foreach (FieldInfo field in typeof(UIScaler).GetFields())
        {
            field.SetValue(hud, Make(field.Name).AddComponent<RectTransform>());
        }

        // The tag is what FindGameObjectWithTag and the host's Status use to find the player; the
        // body and collider give it motion and contacts in the frame loop.
        GameObject player = Make("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Collider2D>();
        PlayerController controller = player.AddComponent<PlayerController>();
        // Parts are placed in world coordinates and then parented, so SpawnLeft at −1.2 sits 0.6
        // beyond BarrelLeft at −0.6. Each spawn point is its barrel's only child.
        controller.wheel = Make("Wheel", 0, -0.3f, player.transform);
        controller.barrelLeft = Make("BarrelLeft", -0.6f, 0, player.transform);
        Make("SpawnLeft", -1.2f, 0, controller.barrelLeft.transform);
        controller.barrelRight = Make("BarrelRight", 0.6f, 0, player.transform);
        Make("SpawnRight", 1.2f, 0, controller.barrelRight.transform);
        controller.thrusterLeft = Make("ThrusterLeft", -0.4f, -0.5f, player.transform).AddComponent<ParticleSystem>();
        controller.thrusterRight = Make("ThrusterRight", 0.4f, -0.5f, player.transform).AddComponent<ParticleSystem>();
        controller.moveImage = hud.m_bar.gameObject.AddComponent<Image>();
        controller.thrustImage = hud.t_bar.gameObject.AddComponent<Image>();
        controller.shootImage = hud.s_bar.gameObject.AddComponent<Image>();
        controller.jumpPower = 1;
        controller.projectileSpeed = 1000;
        // The template is inactive, so the frame loop neither moves it, collides it nor counts it.
        // Copies made from it start active.
        GameObject projectile = Make("Projectile");
        projectile.tag = "Projectile";
        projectile.AddComponent<Rigidbody2D>();
        projectile.AddComponent<Collider2D>().radius = 0.1f;
        projectile.SetActive(false);
        controller.projectile = projectile;

        // Far enough left that its patrol swings stay out of chasing range of the player's start.
        GameObject enemy = Make("Enemy", -30, 0);
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<Collider2D>();
        EnemyController enemyController = enemy.AddComponent<EnemyController>();
        enemyController.eyeL = Make("EyeL", -30.2f, 0.2f, enemy.transform);
        enemyController.eyeR = Make("EyeR", -29.8f, 0.2f, enemy.transform);
        enemyController.wheelL = Make("WheelL", -30.3f, -0.3f, enemy.transform);
        enemyController.wheelR = Make("WheelR", -29.7f, -0.3f, enemy.transform);

        // Pickups are spaced 3 units apart along y = 0: the first action at x = 3, the second at x
        // = 6, and so on to the right of the player's start.
        ActionTrigger.Actions[] actions = (ActionTrigger.Actions[])Enum.GetValues(typeof(ActionTrigger.Actions));
        for (int i = 0; i < actions.Length; i++)
        {
            GameObject pickup = Make(actions[i].ToString(), 3 * (i + 1), 0);
            pickup.AddComponent<Collider2D>().isTrigger = true;
            ActionTrigger trigger = pickup.AddComponent<ActionTrigger>();
            trigger.result = actions[i];
            if (actions[i] == ActionTrigger.Actions.DELETE)
            {
                // The only pickup with a target; the crate has no components, so removing it only
                // takes the object out of the scene.
                trigger.target = Make("Crate", 3, 2);
            }
        }

        // The timer's Text sits on the HUD's timer object, next to the bars.
        Make("GameManager").AddComponent<GameManager>().timerText = hud.timer.gameObject.AddComponent<Text>();
        GameObject background = Make("Background");
        background.AddComponent<MeshRenderer>();
        background.AddComponent<BackgroundParallax>().player = player.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Position is set before parenting, and SetParent keeps the world position, so x and y are
    /// always world coordinates, even for child parts.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null)
    {
        GameObject made = new GameObject(name);
        made.transform.position = new Vector3(x, y, 0);
        if (parent != null)
        {
            made.transform.SetParent(parent);
        }
        return made;
    }
}
