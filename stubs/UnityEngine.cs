// Stand-in for the Unity engine, which these machines lack: the members that src/, the start and
// the tests call, with a player loop and a 2D physics of axis-aligned boxes, the scene's only shape.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3 normalized
    {
        get { float m = MathF.Sqrt(x * x + y * y + z * z); return m > 1e-5f ? new Vector3(x / m, y / m, z / m) : default; }
    }
    public void Normalize() => this = normalized;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
}

// A rotation held as its Euler angles in degrees: the scripts only build and store rotations.
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
}

public struct Color
{
    public float r, g, b;
    public static Color red => new Color { r = 1 };
    public static Color black => new Color();
    public override string ToString() => $"RGB({r}, {g}, {b})";
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI, Infinity = float.PositiveInfinity;
    public static float Acos(float f) => MathF.Acos(f);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public static class Random
{
    static readonly System.Random generator = new System.Random();
    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    public static Vector2 insideUnitCircle
    {
        get { Vector2 p; do p = new Vector2(Range(-1, 1), Range(-1, 1)); while (p.magnitude > 1); return p; }
    }
}

public class Object
{
    public string name;

    // Copies the object and each component's fields; the copy joins the scene.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        // Only components are cloned, and shallowly, so a list or array field stays shared with
        // the original, and children are not copied, unlike Unity, which clones the whole
        // hierarchy and copies serialized lists.
        foreach (var c in original.components.Skip(1)) // all but the Transform, which the copy has
        {
            var part = (Component)c.MemberwiseClone();
            part.gameObject = copy;
            copy.components.Add(part);
        }
        copy.transform.parent = parent;
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    // The object leaves the scene at the end of the frame.
    public static void Destroy(GameObject obj) => obj.destroyed = true;
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public Transform transform;
    internal bool destroyed, started;
    internal List<Component> components = new();
    internal bool live => activeSelf && !destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        PlayerLoop.objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
    public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.live && o.name == name);

    // Calls the method of that name, private or public, on each script while the object is live.
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var c in components.OfType<MonoBehaviour>().ToList())
        {
            var m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A script without the method is skipped silently in this stub, unlike Unity, which by
            // default logs an error when no script receives the message.
            if (live && m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

// A child keeps its offset from its parent as the parent moves.
public class Transform : Component
{
    /// <summary>
    /// Only position follows the parent in this stub: rotation is stored but never turns or moves
    /// children, and there is no scale, unlike Unity.
    /// </summary>
    Transform parentTransform;
    Vector3 offset;
    public Quaternion rotation;
    public Vector3 position
    {
        get => parentTransform == null ? offset : parentTransform.position + offset;
        set => offset = parentTransform == null ? value : value - parentTransform.position;
    }
    public Transform parent
    {
        get => parentTransform;
        set { var p = position; parentTransform = value; position = p; }
    }
}

public class MonoBehaviour : Component
{
    public static void print(object message) => Debug.Log(message);

    // Runs to its first yield at once; the player loop resumes it.
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) PlayerLoop.routines.Add((this, routine));
    }
}

public class WaitForSecondsRealtime
{
    internal float until;
    public WaitForSecondsRealtime(float time) => until = Time.realtimeSinceStartup + time;
}

public class Sprite : Object { }

public class SpriteRenderer : Component { public Sprite sprite; }

public class Camera : Component
{
    public float orthographicSize = 5;
    /// <summary>
    /// The screen size is fixed in this stub, unlike Unity, where these follow the real screen.
    /// </summary>
    public int pixelWidth = 1600, pixelHeight = 1000;
    public static Camera main => PlayerLoop.objects.FirstOrDefault(o => o.live && o.tag == "MainCamera")?.GetComponent<Camera>();

    // Orthographic: pixel (0, 0) is the bottom left; the screen's height spans 2 * orthographicSize.
    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        float unit = 2 * orthographicSize / pixelHeight;
        return transform.position + new Vector3((p.x - pixelWidth / 2f) * unit, (p.y - pixelHeight / 2f) * unit, p.z);
    }
}

public enum CursorLockMode { Confined }

public static class Cursor { public static CursorLockMode lockState; }

public static class Input
{
    public static Vector3 mousePosition;
    static HashSet<string> held = new(), down = new(), up = new();
    public static bool GetKey(string name) => held.Contains(name);
    public static bool GetKeyDown(string name) => down.Contains(name);
    public static bool GetKeyUp(string name) => up.Contains(name);
    public static bool GetMouseButton(int button) => held.Contains("mouse" + button);

    // The host's part: a key ("space") or button ("mouse0") goes down or up before the next frame.
    public static void SetKey(string name, bool hold)
    {
        if (hold ? held.Add(name) : held.Remove(name)) (hold ? down : up).Add(name);
    }
    internal static void EndFrame(bool all)
    {
        down.Clear();
        up.Clear();
        if (all) held.Clear();
    }
}

public static class Time
{
    /// <summary>
    /// realtimeSinceStartup advances by fixedDeltaTime on each frame in this stub, unlike Unity,
    /// where it follows the real clock.
    /// </summary>
    public static float fixedDeltaTime = 0.02f, realtimeSinceStartup;
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    /// <summary>
    /// Empty in this stub, unlike Unity, which draws the line in the Scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
}

// The renderer's stand-in: a gizmo is a line on standard output.
public static class Gizmos
{
    public static Color color;
    public static void DrawWireSphere(Vector3 center, float radius) =>
        Console.WriteLine($"gizmo: {color} wire sphere at {(Vector2)center}, radius {radius}");
}

// The engine's part: the scene and one frame of the player loop.
public static class PlayerLoop
{
    public static List<GameObject> objects = new();
    internal static List<(MonoBehaviour owner, IEnumerator routine)> routines = new();

    public static void Clear()
    {
        objects.Clear();
        routines.Clear();
        Physics2D.contacts.Clear();
        Input.EndFrame(true);
        Time.realtimeSinceStartup = 0;
    }

    internal static List<GameObject> Started() => objects.Where(o => o.live && o.started).ToList();

    public static void Frame()
    {
        var fresh = objects.Where(o => o.live && !o.started).ToList();
        fresh.ForEach(o => o.started = true);
        fresh.ForEach(o => o.SendMessage("Awake"));
        fresh.ForEach(o => o.SendMessage("Start"));
        Started().ForEach(o => o.SendMessage("FixedUpdate"));
        Physics2D.Step();
        Started().ForEach(o => o.SendMessage("Update"));
        foreach (var r in routines.ToList())
        {
            bool waiting = r.routine.Current is WaitForSecondsRealtime w && Time.realtimeSinceStartup < w.until;
            if (!r.owner.gameObject.live || !waiting && !r.routine.MoveNext()) routines.Remove(r);
        }
        objects.RemoveAll(o => o.destroyed);
        Input.EndFrame(false);
        Time.realtimeSinceStartup += Time.fixedDeltaTime;
    }
}

public enum ForceMode2D { Impulse }

public class Rigidbody2D : Component
{
    /// <summary>
    /// No gravity acts on bodies in this stub, unlike Unity, where a dynamic body falls with a
    /// gravityScale of 1 by default.
    /// </summary>
    public Vector2 velocity;
    public bool isKinematic;
    // Every body has mass 1, so an impulse adds itself to the velocity.
    public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
}

public class Collider2D : Component { public bool isTrigger; }

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);
    internal Vector2 min => (Vector2)transform.position - size * 0.5f;
    internal Vector2 max => (Vector2)transform.position + size * 0.5f;
}

public class Collision2D { public GameObject gameObject; }

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point;
    public float distance;
    public Transform transform => collider?.transform;
}

public static class Physics2D
{
    internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new();

    static List<BoxCollider2D> Boxes(int layerMask) => PlayerLoop.Started()
        .Where(o => (layerMask & 1 << o.layer) != 0).Select(o => o.GetComponent<BoxCollider2D>()).Where(b => b != null).ToList();

    /// <summary>
    /// Only box colliders on started objects are tested in this stub, unlike Unity, which tests
    /// every collider shape.
    /// </summary>
    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Boxes(layerMask).Where(b =>
        (new Vector2(Math.Clamp(point.x, b.min.x, b.max.x), Math.Clamp(point.y, b.min.y, b.max.y)) - point).magnitude <= radius).ToArray();

    // The nearest box that the ray enters within distance, else a hit with no collider.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var d = direction.normalized;
        var hit = new RaycastHit2D { distance = distance };
        foreach (var b in Boxes(layerMask))
        {
            float enter = 0, exit = hit.distance;
            void Slab(float o, float v, float lo, float hi)
            {
                enter = Math.Max(enter, Math.Min((lo - o) / v, (hi - o) / v));
                exit = Math.Min(exit, Math.Max((lo - o) / v, (hi - o) / v));
            }
            Slab(origin.x, d.x, b.min.x, b.max.x);
            Slab(origin.y, d.y, b.min.y, b.max.y);
            if (enter <= exit) hit = new RaycastHit2D { collider = b, point = origin + d * enter, distance = enter };
        }
        return hit.collider == null ? default : hit;
    }

    // A collider belongs to the body on its object, else to its parent's.
    static Rigidbody2D Body(Component c) => c.GetComponent<Rigidbody2D>() ?? (c.transform.parent == null ? null : Body(c.transform.parent));
    static bool Dynamic(Rigidbody2D body) => body != null && !body.isKinematic;

    // No bounce: a body loses the part of its velocity that points into the other.
    static void Stop(Rigidbody2D body, Vector2 normal)
    {
        if (Dynamic(body) && Vector2.Dot(body.velocity, normal) > 0) body.velocity -= Vector2.Dot(body.velocity, normal) * normal;
    }

    // Moves the dynamic bodies, then tells each pair of boxes that begins to overlap, where one
    // side has a dynamic body and the two are not one body's.
    internal static void Step()
    {
        // Only the Enter messages are sent, and overlapping boxes are never pushed apart, unlike
        // Unity, which also sends Stay and Exit messages and separates colliding bodies.
        foreach (var body in PlayerLoop.Started().Select(o => o.GetComponent<Rigidbody2D>()).Where(Dynamic))
            body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
        var boxes = Boxes(-1);
        HashSet<(BoxCollider2D, BoxCollider2D)> now = new();
        for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
            {
                BoxCollider2D a = boxes[i], b = boxes[j];
                Rigidbody2D ra = Body(a), rb = Body(b);
                // How far each axis must move to part them; the shorter one gives the normal.
                float dx = Math.Min(a.max.x - b.min.x, b.max.x - a.min.x);
                float dy = Math.Min(a.max.y - b.min.y, b.max.y - a.min.y);
                if (ra == rb || !Dynamic(ra) && !Dynamic(rb) || dx <= 0 || dy <= 0) continue;
                now.Add((a, b));
                if (contacts.Contains((a, b))) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    continue;
                }
                Vector2 ab = (Vector2)b.transform.position - (Vector2)a.transform.position;
                var normal = dx < dy ? new Vector2(Math.Sign(ab.x), 0) : new Vector2(0, Math.Sign(ab.y));
                Stop(ra, normal);
                Stop(rb, -1 * normal);
                a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
            }
        contacts = now;
    }
}
