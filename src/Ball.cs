/*
 * Runs one ball that launches in a random direction, is steered off four walls by mirroring its
 * velocity, and becomes a stationary mine after it touches the player. Update keeps `direction`
 * equal to the current velocity, so the reflection in OnCollisionEnter2D works from the real
 * heading. PlayerMove's strike calls letsGo to add a growing impulse. Touching a mine calls static
 * PlayerMove.setLife and Spawner.actualizeCount, which frees a spawn slot.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// Size of the random launch impulse in Start; letsGo raises it by one per strike, up to 20.
    /// </summary>
    public float force=7;
    private float xDir;
    private float yDir;
    private Rigidbody2D rb;
    private Vector2 direction;
    private RaycastHit2D hit;
    private Vector2 Image;
    private Vector2 pointMur;
    private Vector2 pointImpact;
    private Vector2 newPoint;
    private Vector2 normal;


    private enum mur
    {
        haut=0 , droite=1 , bas=2, gauche=3
    }
    float hypothenuse;
    float adjacent;
    float oppose;
    float cosAngle;
    float sinAngle;
    float angleIMP;
    public LayerMask layerMask;
    /// <summary>
    /// Once true, Update zeroes the velocity every frame, and the next player contact destroys the
    /// ball.
    /// </summary>
    public bool mine=false;
    public Sprite mineSprite;
    private SpriteRenderer spriteR;
    private Spawner SpawnerScript;

    /// <summary>
    /// Index of the wall last hit, from 0 to 3 in the same order as the mur enum.
    /// </summary>
    private int MurActuel;
    private int MurProchain;

    private void Awake()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();
    }
    void Start()
    {
    // Layer 2 is Unity's built-in Ignore Raycast layer, so physics raycasts skip this ball.
    gameObject.layer=2;
    // A normalized point in the unit circle is a unit vector at a random angle, so the impulse has
    // magnitude `force` (7 by default).
    direction = Random.insideUnitCircle.normalized * force;
        rb.AddForce(direction, ForceMode2D.Impulse);
    spriteR=gameObject.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if(mine){
            // Zeroing the velocity every frame keeps a mine in place even when collisions push it.
            rb.velocity = Vector2.zero;
        }
        // The stored direction follows the ball's own velocity, so a wall bounce mirrors its real heading.
        direction = rb.velocity;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!mine)
        {
            // Walls are matched by object name, so renaming Mur0..Mur3 in the scene silently stops
            // the reflection below.
            if(collision.gameObject.name=="Mur0" || collision.gameObject.name=="Mur1" || collision.gameObject.name=="Mur2" || collision.gameObject.name=="Mur3")
            {
            if(collision.gameObject.name=="Mur0")
            {
              MurActuel=0;
              normal = new Vector2(0,-1.0f).normalized;
            }
            else if(collision.gameObject.name=="Mur1")
            {
              MurActuel=1;
              normal = new Vector2(-1.0f,0).normalized;
            }
            else if(collision.gameObject.name=="Mur2")
            {
              MurActuel=2;
              normal = new Vector2(0,1.0f).normalized;
            }else if(collision.gameObject.name=="Mur3")
            {
              MurActuel=3;
              normal = new Vector2(1.0f,0).normalized;
            }
            angleIMP= Mathf.Acos(cosAngle)*Mathf.Rad2Deg;
            // Mirrors the stored direction across the wall normal, e.g. (3,4) off Mur0 with normal
            // (0,-1) becomes (3,-4); it replaces whatever velocity the physics bounce left.
            direction -= 2 * Vector2.Dot(direction, normal) * normal;
            rb.velocity = direction;
            }
            // Changing the tag away from "Ball" takes the mine out of PlayerMove's strike and out
            // of coup's trigger, since both check for that tag.
            if(collision.gameObject.name=="PLAYER")
            {
                mine=true;
                spriteR.sprite=mineSprite;
                gameObject.tag="Mine";
            }
        }else if (mine && collision.gameObject.name=="PLAYER")
        {
                // Destroy takes effect at the end of the frame, so the two static calls below
                // still run. The player loses one life unless invulnerable, and the spawner's live
                // count drops by one.
                Destroy(gameObject);
                PlayerMove.setLife(1);
                Spawner.actualizeCount(1);
        }
        
    }

    public void letsGo(Vector2 directionForce)
    {
        // Force goes 7, 8, … up to 20 and then stays there. A value set above 20 in the inspector
        // is not changed.
        if(force<20){
            force+=1;
        }
        Debug.Log("test"+directionForce + "  force"+ force);
        // The impulse is the unit direction ×15×force; for example, the first strike makes force
        // 8, which gives a magnitude of 120. Update overwrites `direction` with the real velocity
        // on the next frame.
        rb.AddForce(directionForce*15*force, ForceMode2D.Impulse);
        direction=directionForce*15*force;
    }
    /// <summary>
    /// Casts from the ball along `direction` and builds a right triangle with the wall: hypothenuse
    /// is the hit distance and pointMur is the wall point straight across from the ball. For
    /// example, ball (0,0) hitting Mur0 at (3,4) gives pointMur (0,4), adjacent 3, oppose 4, cos
    /// 0.6 and sin 0.8.
    /// </summary>
    private void Raycast()
    {
        Image = new Vector2(transform.position.x, transform.position.y);
        RaycastHit2D hit = Physics2D.Raycast(Image, direction, Mathf.Infinity, layerMask);
        Debug.DrawRay(Image, direction, Color.black, Mathf.Infinity);
      
        if (hit.collider != null)
        {
            hypothenuse = hit.distance;
            Debug.Log("<color=Red> Ok!</color>");
            if(hit.transform.gameObject.name=="Mur0")
            {
                MurProchain=0;
                pointMur = new Vector2(Image.x,hit.point.y);
                newPoint = new Vector2(Image.x,(Image.y-hit.point.y)*2);
            }
            else if(hit.transform.gameObject.name=="Mur1")
            {
                MurProchain=1;
                pointMur = new Vector2(hit.point.x,Image.y);
                newPoint = new Vector2((Image.x-hit.point.x)*2,Image.y);
            }
            else if(hit.transform.gameObject.name=="Mur2")
            {
                MurProchain=2;
                pointMur = new Vector2(Image.x,hit.point.y);
                newPoint = new Vector2(Image.x,(Image.y-hit.point.y)*2);
            }
            else{
                MurProchain=3;
                pointMur = new Vector2(hit.point.x, Image.y);
                newPoint = new Vector2((Image.x-hit.point.x)*2,Image.y);
            }
            print("point imapct"+hit.point + "  Pointmur"+pointMur+"Image"+Image);
            adjacent = Mathf.Sqrt((Mathf.Pow((hit.point.x - pointMur.x), 2)) + (Mathf.Pow((hit.point.y - pointMur.y), 2)));
            oppose = Mathf.Sqrt((Mathf.Pow((pointMur.x - Image.x), 2)) + (Mathf.Pow((pointMur.y - Image.y), 2)));

            print(adjacent+" adj <-  -> opp  " +oppose);
            cosAngle = adjacent / hypothenuse;
            sinAngle = oppose / hypothenuse;
            print(cosAngle+"   "+sinAngle);
           
         }
     }

}
