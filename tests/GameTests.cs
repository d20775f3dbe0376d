using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The tests share the stand-in's static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly PlayerController player;
    readonly Rigidbody2D body;

    /// <summary>
    /// LoadScene empties the stub's object list before building, so objects left by the previous
    /// test are gone. AddScene only overwrites the same key each time.
    /// </summary>
    public GameTests()
    {
        SceneManager.AddScene("Level", Level.Build);
        SceneManager.LoadScene("Level");
        EngineLoop.Frame();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        body = player.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Holds one axis for the given number of frames and then resets only that axis to 0. With the
    /// defaults it just steps frames with Horizontal released, which also serves as a release frame
    /// after Fire1 or Jump.
    /// </summary>
    static void Run(int frames, string axis = "Horizontal", float value = 0)
    {
        Input.SetAxis(axis, value);
        for (int i = 0; i < frames; i++)
        {
            EngineLoop.Frame();
        }
        Input.SetAxis(axis, 0);
    }

    /// <summary>
    /// Single throws unless exactly one live instance exists, which is also a check on the level
    /// layout.
    /// </summary>
    static T One<T>() where T : Object => Object.FindObjectsOfType<T>().Single();
    /// <summary>
    /// FindObjectsOfType skips inactive objects, so the disabled template that Level.Build makes is
    /// not counted, only live shots.
    /// </summary>
    static GameObject[] Projectiles() => Object.FindObjectsOfType<GameObject>().Where(o => o.tag == "Projectile").ToArray();
    static ActionTrigger Pickup(ActionTrigger.Actions action) => Object.FindObjectsOfType<ActionTrigger>().Single(t => t.result == action);

    [Fact]
    public void DriveMovesDrainsTheMoveMeterAndTurnsTheWheel()
    {
        // 20 frames are 0.4 s at timeScale 1.
        Run(20, "Horizontal", 1);
        Assert.True(player.transform.position.x > 1);
        Assert.True(player.moveMeter < 49);
        // The move bar is expected to show the meter as a fraction of 50.
        Assert.Equal(player.moveMeter / 50, player.moveImage.fillAmount, 4);
        // A wheel turned while driving right is expected to have a negative z, which the stub can
        // report because its angles never wrap.
        Assert.True(player.wheel.transform.eulerAngles.z < 0);
    }

    [Fact]
    public void DriveIgnoresInputOnceTheMoveMeterIsEmpty()
    {
        player.moveMeter = 0;
        Run(10, "Horizontal", 1);
        Assert.Equal(0, body.velocity.x);
    }

    [Fact]
    public void DriveSpeedStopsAtMaxSpeed()
    {
        Run(60, "Horizontal", 1);
        // After 60 frames (1.2 s) the speed is expected to equal maxSpeed to three decimals, not
        // exceed it.
        Assert.Equal(player.maxSpeed, body.velocity.magnitude, 3);
    }

    [Fact]
    public void BarrelsFlipWithTheInputSign()
    {
        Run(1, "Horizontal", -1);
        Assert.True(player.barrelLeft.activeSelf && !player.barrelRight.activeSelf);
        Run(1, "Horizontal", 1);
        Assert.True(player.barrelRight.activeSelf && !player.barrelLeft.activeSelf);
    }

    [Fact]
    public void JetFliesDrainingThrustWithBothThrustersAtLowSpeed()
    {
        Run(20, "Jump", 1);
        Assert.True(player.transform.position.y > 1);
        // The test expects 19 drains of 0.02 over 20 held frames: 5 − 0.38 = 4.62.
        Assert.Equal(5 - 19 * 0.02f, player.thrustMeter, 3);
        Assert.Equal(player.thrustMeter / 5, player.thrustImage.fillAmount, 4);
        Assert.True(player.thrusterLeft.isPlaying && player.thrusterRight.isPlaying);
    }

    [Fact]
    public void JetStopsWhenJumpIsLetGoAndWhenThrustRunsOut()
    {
        Run(5, "Jump", 1);
        // This frame sees Jump released, because the previous Run already zeroed it. The meter
        // read afterwards must then stay fixed for five more frames.
        Run(1);
        float left = player.thrustMeter;
        Run(5);
        Assert.False(player.thrusterLeft.isPlaying || player.thrusterRight.isPlaying);
        Assert.Equal(left, player.thrustMeter);

        player.thrustMeter = 0.05f;
        Run(10, "Jump", 1);
        // The expected −0.01 is 0.05 minus three drains of 0.02, so draining is expected to stop
        // once the meter drops below zero, even with Jump still held.
        Assert.Equal(-0.01f, player.thrustMeter, 3);
    }

    [Fact]
    public void OnlyTheTrailingThrusterPlaysWhenMovingFastSideways()
    {
        Run(3, "Jump", 1);
        // Setting velocity directly gives a sideways speed of 5 to the right, then to the left,
        // without driving there.
        body.velocity = new Vector2(5, 0);
        Run(1, "Jump", 1);
        Assert.True(player.thrusterLeft.isPlaying && !player.thrusterRight.isPlaying);
        body.velocity = new Vector2(-5, 0);
        Run(1, "Jump", 1);
        Assert.True(!player.thrusterLeft.isPlaying && player.thrusterRight.isPlaying);
    }

    [Fact]
    public void FireShootsOneProjectileFromTheActiveBarrel()
    {
        Run(1, "Fire1", 1);
        GameObject shot = Projectiles().Single();
        // SpawnRight is BarrelRight's only child, so GetChild(0) is the point the shot must start
        // from.
        Assert.Equal(player.barrelRight.transform.GetChild(0).position.x, shot.transform.position.x);
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x > 0);
        // One shot is expected to use one unit of a 15-unit meter: 14/15 ≈ 0.9333.
        Assert.Equal(14f / 15, player.shootImage.fillAmount, 4);
    }

    [Fact]
    public void HeldFireShootsOnceAndAnEmptyMeterNotAtAll()
    {
        // Ten held frames give one shot. A frame with Fire1 released, then a new press, gives the
        // second shot, so the count is 2.
        Run(10, "Fire1", 1);
        Run(1);
        Run(1, "Fire1", 1);
        Assert.Equal(2, Projectiles().Length);
        // With the meter empty, a fresh press after a release frame must add no shot.
        player.shootMeter = 0;
        Run(1);
        Run(1, "Fire1", 1);
        Assert.Equal(2, Projectiles().Length);
    }

    [Fact]
    public void LeftwardShotsGoLeftAndRemoveTheEnemy()
    {
        // One frame of left input makes the left barrel the active one before firing.
        Run(1, "Horizontal", -1);
        Run(1, "Fire1", 1);
        GameObject shot = Projectiles().Single();
        Assert.True(shot.transform.position.x < 0 && shot.GetComponent<Rigidbody2D>().velocity.x < 0);
        // 150 frames are 3 s of flight, expected to reach the enemy at x = −30 and remove it.
        Run(150);
        Assert.Empty(Object.FindObjectsOfType<EnemyController>());
    }

    [Fact]
    public void PickupsSpinFireTheirActionOnceAndGo()
    {
        GameObject crate = Pickup(ActionTrigger.Actions.DELETE).target;
        Transform win = Pickup(ActionTrigger.Actions.WIN).transform;
        // The meters start low so that each pickup's effect shows as a rise, while 100 frames of
        // driving right pass every pickup from x = 3 onward.
        player.moveMeter = 20;
        player.thrustMeter = 1;
        player.shootMeter = 1;
        Run(100, "Horizontal", 1);
        Assert.Empty(Object.FindObjectsOfType<ActionTrigger>());
        Assert.DoesNotContain(crate, Object.FindObjectsOfType<GameObject>());
        Assert.True(player.moveMeter > 30);
        Assert.Equal(5, player.thrustMeter);
        Assert.Equal(15, player.shootMeter);
        Assert.True(GameManager.winner);
        // eulerAngles is a plain field with no liveness check, so the WIN pickup's spin can still
        // be read after that pickup is gone, where reading its position would throw.
        Assert.True(win.eulerAngles.y > 0);
    }

    [Fact]
    public void PlayerCollectionsSetsPickupsOffButOtherTagsDoNot()
    {
        // Each bare visitor overlaps a pickup at distance 0. The next frame's contact check sends
        // OnTriggerEnter2D, because the pickup's collider is a trigger.
        foreach ((ActionTrigger.Actions action, string tag) in new[] { (ActionTrigger.Actions.WIN, "PlayerCollections"), (ActionTrigger.Actions.DELETE, "Untagged") })
        {
            GameObject visitor = new GameObject(tag);
            visitor.tag = tag;
            visitor.transform.position = Pickup(action).transform.position;
            visitor.AddComponent<Collider2D>();
        }
        Run(1);
        Assert.True(GameManager.winner);
        // Only the WIN pickup, visited by the PlayerCollections object, is expected to be gone;
        // the DELETE pickup visited by the Untagged object stays.
        Assert.Equal(4, Object.FindObjectsOfType<ActionTrigger>().Length);
    }

    [Fact]
    public void EnemyPatrolsBackAndForthAroundItsSpawnPoint()
    {
        EnemyController enemy = One<EnemyController>();
        // After 50 frames (1 s) the patrol is expected to head left first, with the left eye
        // showing and the left wheel's z positive.
        Run(50);
        Assert.True(enemy.transform.position.x < -30);
        Assert.True(enemy.eyeL.activeSelf && !enemy.eyeR.activeSelf);
        Assert.True(enemy.wheelL.transform.eulerAngles.z > 0);
        Run(200);
        Assert.True(enemy.transform.position.x > -30);
        Assert.True(enemy.eyeR.activeSelf && !enemy.eyeL.activeSelf);
        Run(200);
        Assert.True(enemy.eyeL.activeSelf && !enemy.eyeR.activeSelf);
    }

    [Fact]
    public void EnemyChasesWithinSixUnitsAndCatchingThePlayerFreezesTheGame()
    {
        EnemyController enemy = One<EnemyController>();
        // At x = −25 the player is 5 units from the enemy's start, inside the six units the test
        // name gives.
        player.transform.position = new Vector3(-25, 0, 0);
        Run(20);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 0);
        Run(100);
        // The caught player is gone, so the tag lookup returns null and time is expected to be
        // frozen.
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void EnemySpeedIsCappedAtMaxSpeed()
    {
        EnemyController enemy = One<EnemyController>();
        // A walk range of 100 keeps the patrol from turning before 150 frames can bring the speed
        // up to its cap.
        enemy.walkRange = 100;
        Run(150);
        Assert.Equal(enemy.maxSpeed, enemy.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
    }

    [Fact]
    public void TimerShowsTruncatedHundredthsStopsOnWinAndResetStartsOver()
    {
        Time.timeScale = 0.9f;
        Run(1);
        // With the constructor's frame at full scale, 0.02 + 0.02 × 0.9 = 0.038 s shows as 0.03,
        // cut rather than rounded to hundredths.
        Assert.Equal("0.03", One<GameManager>().timerText.text);
        GameManager.winner = true;
        Run(30, "Horizontal", 1);
        Assert.Equal("0.03", One<GameManager>().timerText.text);

        Time.timeScale = 0;
        One<GameManager>().Reset();
        // This is the reloaded scene's first frame, so its timer is expected to hold one 0.02 s
        // frame and the player is back at x = 0.
        Run(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(GameManager.winner);
        Assert.Equal("0.02", One<GameManager>().timerText.text);
        Assert.Equal(0, GameObject.FindGameObjectWithTag("Player").transform.position.x);
    }

    [Fact]
    public void BackgroundScrollsWithThePlayersVelocityAtItsOwnRate()
    {
        Material background = One<MeshRenderer>().material;
        Run(10);
        // The player has not moved yet, so the offset is still 0.
        Assert.Equal(0, background.mainTextureOffset.x);
        body.velocity = new Vector2(-4, 3);
        Run(10);
        // The rate is derived from the vertical offset over the 3 × 10 × 0.02 = 0.6 units moved
        // upward. For example, an offset of 0.018 gives a rate of 0.03, which must then also hold
        // for x: −4 × rate × 0.2.
        float rate = background.mainTextureOffset.y / (3 * 10 * 0.02f);
        Assert.InRange(rate, 0.01f, 0.05f);
        Assert.Equal(-4 * rate * 10 * 0.02f, background.mainTextureOffset.x, 4);
    }

    [Fact]
    public void HudIsLaidOutAsFractionsOfTheScreen()
    {
        UIScaler hud = One<UIScaler>();
        // There are four numbers per field, in field order: anchoredPosition x and y, then
        // sizeDelta x and y, on the stub's 1920 × 1080 screen. For example, the first field is
        // 38.4 = 2% of 1920, −21.6 = −2% of 1080, and 288 × 64.8 = 15% × 6%.
        string layout = "38.4 -21.6 288 64.8 19.2 0 249.6 43.2 38.4 -108 288 64.8 19.2 0 249.6 43.2 38.4 -194.4 288 64.8 19.2 0 249.6 43.2 -38.4 -21.6 288 64.8 -38.4 -108 288 64.8";
        Assert.Equal(layout, string.Join(" ", typeof(UIScaler).GetFields().Select(f => (RectTransform)f.GetValue(hud))
            .Select(r => $"{r.anchoredPosition.x:0.#} {r.anchoredPosition.y:0.#} {r.sizeDelta.x:0.#} {r.sizeDelta.y:0.#}")));
    }
}
