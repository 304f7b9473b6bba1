// A test for each job, on the scene the start builds, driven through input and frames as the start
// drives them. The scene is static, so the tests run one after another in this one class.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests
{
    /// <summary>
    /// Taken once in the constructor, after Build, so it is the spawner of this test's arena.
    /// </summary>
    readonly Spawner spawner;

    /// <summary>
    /// xUnit makes a new instance for each test. The constructor therefore rebuilds the arena and
    /// resets the static Vie and invulnerable, which would otherwise carry over from the previous
    /// test.
    /// </summary>
    public JobTests()
    {
        Arena.Build();
        PlayerMove.Vie = 3;
        PlayerMove.invulnerable = false;
        MouseAt(0, 0);
        spawner = GameObject.Find("Spawner").GetComponent<Spawner>();
    }

    static GameObject Player => GameObject.Find("PLAYER");
    /// <summary>
    /// Instantiate names copies "Ball(Clone)", so only spawned balls are counted.
    /// </summary>
    static GameObject[] Balls => PlayerLoop.objects.Where(o => o.name == "Ball(Clone)").ToArray();

    // The mouse at world (x, y): 100 pixels a unit, pixel (800, 500) is the origin.
    static void MouseAt(float x, float y) => Input.mousePosition = new Vector3(800 + 100 * x, 500 + 100 * y, 0);

    // The player goes to each world x on the middle line in turn, half a second each.
    static void Visit(params float[] xs)
    {
        // At 0.02 a step, each stop lasts 25 frames.
        foreach (var x in xs)
        {
            MouseAt(x, 0);
            Arena.Wait(0.5f);
        }
    }

    static void InsideCorners(GameObject ball)
    {
        // The inclusive bounds match the spawner's corner objects at (-7, 4) and (7, -4).
        Assert.InRange(ball.transform.position.x, -7, 7);
        Assert.InRange(ball.transform.position.y, -4, 4);
    }

    // A copy of the ball prefab, launched by its Start, then put still at (x, y); the spawner is
    // off so that no random ball gets in the way.
    GameObject BallAt(float x, float y)
    {
        spawner.gameObject.SetActive(false);
        var ball = Object.Instantiate(spawner.ballOriginal, new Vector3(x, y, 0), Quaternion.identity);
        // One frame lets the ball's Start launch it. The position and velocity set next then undo
        // that launch.
        Arena.Wait(0.02f);
        ball.transform.position = new Vector3(x, y, 0);
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        return ball;
    }

    [Fact]
    public void Waves_ABallAtOnceThenOneEachWaveInsideTheCorners()
    {
        Arena.Wait(0.02f);
        Assert.Equal(GameObject.Find("Balls").transform, Assert.Single(Balls).transform.parent);
        InsideCorners(Balls[0]);
        while (Balls.Length < 2 && Time.realtimeSinceStartup < 7) Arena.Wait(0.02f);
        // The second ball must come within a few frames after timeBetweenWave of 6 seconds.
        Assert.InRange(Time.realtimeSinceStartup, 6, 6.05);
        InsideCorners(Balls[1]);
    }

    [Fact]
    public void Waves_StopAtTwentyUntilASlotIsFreed()
    {
        // At one wave every 0.02 s, one second offers about 50 waves, so a count of exactly 20
        // shows the cap.
        spawner.timeBetweenWave = 0.02f;
        Arena.Wait(1);
        Assert.Equal(20, Balls.Length);
        Spawner.actualizeCount(1);
        Arena.Wait(0.1f);
        Assert.Equal(21, Balls.Length);
    }

    [Fact]
    public void Launch_LeavesAtSpeedSevenOnLayerTwo()
    {
        Arena.Wait(0.02f);
        Balls[0].transform.position = new Vector3(3, 2, 0);
        Arena.Wait(0.02f);
        Assert.Equal(2, Balls[0].layer);
        // The last argument is a precision of 3 decimal places.
        Assert.Equal(7, Balls[0].GetComponent<Rigidbody2D>().velocity.magnitude, 3);
    }

    [Fact]
    public void WallBounce_ABallSentIntoTheTopWallComesBackDown()
    {
        var ball = BallAt(3, 3);
        // Sent up from y 3 toward the top wall's inner face at y 5, the ball must be heading down
        // and below 5 within two frames.
        ball.GetComponent<Ball>().letsGo(new Vector2(0, 1));
        Arena.Wait(0.04f);
        Assert.True(ball.GetComponent<Rigidbody2D>().velocity.y < 0);
        Assert.True(ball.transform.position.y < 5);
        // Set going by something else, as by another ball, it comes back mirrored at the same speed.
        var rb = ball.GetComponent<Rigidbody2D>();
        // A speed of 50, as in a 3-4-5 triangle. The top wall flips only y.
        rb.velocity = new Vector2(30, 40);
        Arena.Wait(0.1f);
        Assert.Equal(30, rb.velocity.x, 3);
        Assert.Equal(-40, rb.velocity.y, 3);
    }

    [Fact]
    public void Mine_PlayerTouchMakesAStillMineAndCostsNoLife()
    {
        var ball = BallAt(2, 0);
        // The player eases onto the ball at (2, 0) and touches it.
        Visit(2);
        Assert.True(ball.GetComponent<Ball>().mine);
        Assert.Equal("Mine", ball.tag);
        Assert.Equal("mine", ball.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0, ball.GetComponent<Rigidbody2D>().velocity.magnitude);
        Assert.Equal(3, PlayerMove.Vie);
    }

    [Fact]
    public void Pickup_TouchingAMineRemovesItTakesALifeAndFreesASlot()
    {
        // The field is private and static, so it is read through reflection.
        var ennemy = typeof(Spawner).GetField("ennemy", BindingFlags.NonPublic | BindingFlags.Static);
        var ball = BallAt(2, 0);
        int count = (int)ennemy.GetValue(null);
        // The first visit makes the mine, the move to 0 leaves it, and the second visit picks it
        // up.
        Visit(2, 0, 2);
        Assert.DoesNotContain(ball, PlayerLoop.objects);
        Assert.Equal(2, PlayerMove.Vie);
        Assert.Equal(count - 1, ennemy.GetValue(null));
    }

    [Fact]
    public void Move_PlayerEasesTowardTheMouseAndFacesIt()
    {
        MouseAt(0, 2);
        Arena.Wait(0.02f);
        // After one frame the player is at 0.4 of the way to y 2, a fifth of the distance.
        Assert.Equal(0.4f, Player.transform.position.y, 3);
        Assert.Equal(90, Player.transform.rotation.eulerAngles.z, 3);
        Assert.False(Player.GetComponent<PlayerMove>().batte.activeSelf);
        Assert.Equal(2, GameObject.Find("cursor").transform.position.y, 3);
    }

    [Fact]
    public void Anchor_SpacePlantsAnAnchorHoldsThePlayerAndShowsTheBat()
    {
        Input.SetKey("space", true);
        Arena.Wait(0.02f);
        Assert.NotNull(GameObject.Find("anchor(Clone)"));
        MouseAt(0, 2);
        Arena.Wait(0.1f);
        // While space holds the anchor, the player stays at y 0 though the mouse is at y 2.
        Assert.Equal(0, Player.transform.position.y);
        var batte = Player.GetComponent<PlayerMove>().batte;
        Assert.True(batte.activeSelf);
        Assert.Equal(90, batte.transform.rotation.eulerAngles.z, 3);
        Input.SetKey("space", false);
        Arena.Wait(0.02f);
        Assert.Null(GameObject.Find("anchor(Clone)"));
    }

    [Fact]
    public void Hit_AnchoredClickSendsBallsInRangeTowardTheMouse()
    {
        // At (1, 0), the ball lies within attackRange 1.5 of the player at the origin.
        var ball = BallAt(1, 0);
        Input.SetKey("space", true);
        Arena.Wait(0.02f);
        MouseAt(0, -2);
        Input.SetKey("mouse0", true);
        Arena.Wait(0.02f);
        var script = ball.GetComponent<Ball>();
        Assert.Equal(8, script.force);
        Assert.Equal(0, ball.GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal(-120, ball.GetComponent<Rigidbody2D>().velocity.y, 3);
        for (int i = 0; i < 20; i++) script.letsGo(Vector2.zero);
        Assert.Equal(20, script.force);
    }

    [Fact]
    public void Lives_TheHudShowsVieEveryFrame()
    {
        Arena.Wait(0.02f);
        Assert.Equal("Vie: 3", GameObject.Find("HUD").GetComponent<Text>().text);
        PlayerMove.Vie = 1;
        Arena.Wait(0.02f);
        Assert.Equal("Vie: 1", GameObject.Find("HUD").GetComponent<Text>().text);
    }

    [Fact]
    public void BatSwing_PushesABallEnteringTheBatOnlyWhileArmed()
    {
        // The second ball at -2 is beyond the range of 1.5. Moved to -0.7, its 0.5 box spans
        // -0.95..-0.45 and overlaps the bat's box, which spans -0.6..0.6.
        BallAt(1, 0);
        var ball = BallAt(-2, 0);
        Input.SetKey("space", true);
        Arena.Wait(0.02f);
        MouseAt(0, -2);
        Input.SetKey("mouse0", true);
        Arena.Wait(0.02f);
        ball.transform.position = new Vector3(-0.7f, 0, 0);
        Arena.Wait(0.02f);
        Assert.Equal(-10, ball.GetComponent<Rigidbody2D>().velocity.y, 3);
        Input.SetKey("mouse0", false);
        // The 0.4 s wait is longer than startTimeBtwAttack of 0.3, so the bat is no longer armed
        // when the ball re-enters.
        Arena.Wait(0.4f);
        ball.transform.position = new Vector3(-0.7f, 0, 0);
        ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Arena.Wait(0.02f);
        Assert.Equal(0, ball.GetComponent<Rigidbody2D>().velocity.magnitude);
    }

    [Fact]
    public void Invulnerability_ASecondMineWithinTwoSecondsCostsNoLife()
    {
        BallAt(2, 0);
        BallAt(-2, 0);
        // The first pass over 2 and -2 makes two mines. The second pass picks both up, and only
        // one life is lost.
        Visit(2, -2, 2, -2);
        Assert.Empty(Balls);
        Assert.Equal(2, PlayerMove.Vie);
        // After two more seconds, invulnerable must have cleared.
        Arena.Wait(2);
        Assert.False(PlayerMove.invulnerable);
    }
}
