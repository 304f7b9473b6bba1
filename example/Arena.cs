// The start: it does the engine's part for the scripts in src/. It builds in code the arena that
// the Unity scene and prefabs would hold, then reads typed lines as mouse and key input and frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Arena
{
    /// <summary>
    /// Adds a SpriteRenderer only when a sprite name is given, and a BoxCollider2D only when w is
    /// above zero, so h is ignored without w. For example, Make("Mur1", 18, 0, null, 20, 40) gives
    /// a collider reaching from x 8 to 28.
    /// </summary>
    static GameObject Make(string name, float x, float y, string sprite = null, float w = 0, float h = 0)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, y, 0);
        if (sprite != null) o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
        if (w > 0) o.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return o;
    }

    public static void Build()
    {
        // Each JobTests constructor calls Build, so this Clear runs before any object of the new
        // arena is made.
        PlayerLoop.Clear();
        Make("Main Camera", 0, 0).AddComponent<Camera>().gameObject.tag = "MainCamera";
        // Walls around x -8..8, y -5..5, thick enough that no fast ball passes through in one frame.
        Make("Mur0", 0, 15, null, 40, 20);
        // Mur1 at x 18, 20 wide, has its inner face at x 8, and Mur0 at y 15, 20 high, has its
        // inner face at y 5, which gives the play area in the comment above.
        Make("Mur1", 18, 0, null, 20, 40);
        Make("Mur2", 0, -15, null, 40, 20);
        Make("Mur3", -18, 0, null, 20, 40);

        // Prefabs stay out of the scene, as assets do.
        var anchorPrefab = Make("anchor", 0, 0, "anchor");
        anchorPrefab.AddComponent<anchor>();
        var ballPrefab = Make("Ball", 0, 0, "ball", 0.5f, 0.5f);
        ballPrefab.tag = "Ball";
        ballPrefab.AddComponent<Rigidbody2D>();
        var ball = ballPrefab.AddComponent<Ball>();
        ball.mineSprite = new Sprite { name = "mine" };
        // Bit 0 of the mask selects layer 0, the layer of objects made here.
        ball.layerMask = 1 << 0;
        // The prefabs are used through move.anchor and spawner.ballOriginal as templates for
        // Instantiate.
        PlayerLoop.objects.Remove(anchorPrefab);
        PlayerLoop.objects.Remove(ballPrefab);

        var player = Make("PLAYER", 0, 0, "player", 0.5f, 0.5f);
        player.AddComponent<Rigidbody2D>().isKinematic = true;
        var move = player.AddComponent<PlayerMove>();
        move.anchor = anchorPrefab;
        move.cursor = Make("cursor", 0, 0, "cursor");
        move.batte = Make("batte", 0, 0, "batte", 1.2f, 1.2f);
        // Parented to the player, the bat takes the player's position and rotation.
        move.batte.transform.parent = player.transform;
        // As a trigger, the bat reports overlaps instead of blocking balls.
        move.batte.GetComponent<BoxCollider2D>().isTrigger = true;
        move.batte.AddComponent<coup>();
        move.countText = Make("HUD", 0, 0).AddComponent<Text>();
        move.startTimeBtwAttack = 0.3f;
        // The attack circle is centred on the player itself, with a radius of attackRange 1.5.
        move.attackPos = player.transform;
        // Bit 2 selects layer 2, the layer the tests expect a launched ball to be on.
        move.whatIsEnnemies = 1 << 2;
        move.attackRange = 1.5f;

        var spawner = Make("Spawner", 0, 0).AddComponent<Spawner>();
        spawner.ballOriginal = ballPrefab;
        spawner.parent = Make("Balls", 0, 0).transform;
        // The corners bound the spawn area: the tests check that balls appear within x -7..7 and y
        // -4..4.
        spawner.coinHautGauche = Make("coinHautGauche", -7, 4).transform;
        spawner.coinBasDroite = Make("coinBasDroite", 7, -4).transform;
        spawner.timeBetweenWave = 6;
    }

    public static void Wait(float seconds)
    {
        // Rounds to whole fixed steps: with a step of 0.02, Wait(0.5) runs 25 frames. A value
        // under half a step, or below zero, runs none.
        for (int i = (int)MathF.Round(seconds / Time.fixedDeltaTime); i > 0; i--) PlayerLoop.Frame();
    }

    // The screen: the clock, the HUD, and each active object with a sprite.
    static void Print()
    {
        Console.WriteLine($"t={Time.realtimeSinceStartup:F2}s  {GameObject.Find("HUD").GetComponent<Text>().text}");
        // The walls, camera, corners and spawner have no sprite, so only the player, cursor, bat
        // and balls are listed. The Vector2 cast drops z.
        foreach (var o in PlayerLoop.objects.Where(o => o.activeSelf && o.GetComponent<SpriteRenderer>() != null))
            Console.WriteLine($"  {o.name} [{o.tag}] at {(Vector2)o.transform.position} {o.GetComponent<SpriteRenderer>().sprite.name}");
    }

    public static void Main()
    {
        // Invariant culture makes float.TryParse read "1.5" and makes the F2 clock print with a
        // dot on any machine locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Build();
        for (string line; (line = Console.ReadLine()) != null;)
            switch (line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                case ["mouse", var x, var y] when float.TryParse(x, out float px) && float.TryParse(y, out float py):
                    Input.mousePosition = new Vector3(px, py, 0);
                    break;
                case [var verb and ("hold" or "release"), var key]:
                    Input.SetKey(key, verb == "hold");
                    break;
                case ["wait", var s] when float.TryParse(s, out float seconds):
                    Wait(seconds);
                    // Only wait prints, so the other commands change input silently until the next
                    // wait.
                    Print();
                    break;
                case ["select", var name]:
                    // The ?. skips a name that Find does not resolve.
                    GameObject.Find(name)?.SendMessage("OnDrawGizmosSelected");
                    break;
                default:
                    // Reached by unknown verbs, wrong word counts and numbers that fail to parse.
                    Console.WriteLine("reads: mouse X Y | hold KEY | release KEY | wait SECONDS | select NAME (KEY: space, mouse0)");
                    break;
            }
    }
}
