/*
 * Moves the player toward the mouse and, while space is held, anchors it and swings a bat toward
 * the cursor that strikes nearby balls. Update turns the space key into anchorBool and redraws the
 * life text; FixedUpdate reads anchorBool to either move or attack. Vie and invulnerable are
 * static, so Ball changes them through setLife. The invicibilite coroutine clears invulnerable
 * again after two real seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 

public class PlayerMove : MonoBehaviour
{  
     public float moveSpeed = 0.2f;
     public GameObject anchor;
     public GameObject cursor;
     public GameObject batte;
     public float cooldownTime=0.2f;
     public Text countText;
     private coup ScriptDeCoup;

    private bool anchorBool = false;
    private bool coolDown=false;
    private float distance = 0;
    private Vector3 MousePositionCode;
    private Vector2 newForce;
    private	Rigidbody2D rb;
    private GameObject tempon;
    private float xAnchor;
    private float yAnchor;
    private float timeBtwAttack;
    public float startTimeBtwAttack;
    public Transform attackPos;
    public LayerMask whatIsEnnemies;
    public float attackRange;

    public Collider2D[] ennemiesToDamage;	
    /// <summary>
    /// Static, so Ball can subtract lives without holding a reference to the player.
    /// </summary>
    public static int Vie=3;
    public static bool invulnerable=false;

    void Start()
		{
        Cursor.lockState = CursorLockMode.Confined;
        ScriptDeCoup=batte.GetComponent<coup>();
        rb=GetComponent<Rigidbody2D>();
			
		}
     void FixedUpdate()
		{
			// Move
            if(!anchorBool){
      
                batte.SetActive(false);
                // Lerp with 0.2 covers 20% of the remaining gap each fixed step; a cursor 10 units
                // away gives a move of 2, then 1.6, and so on.
                transform.position = Vector2.Lerp(transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition), moveSpeed);
                Vector3 dif = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
                dif.Normalize();
                // Atan2 returns the cursor direction as an angle, which becomes a z rotation so
                // the sprite faces the cursor.
                float rotz1 = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, rotz1);
            }else{

                Debug.Log("anchor");
                batte.SetActive(true);

                 Vector3 difDodo = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
                difDodo.Normalize();
                float rotz = Mathf.Atan2(difDodo.y, difDodo.x) * Mathf.Rad2Deg;
                batte.transform.rotation = Quaternion.Euler(0f, 0f, rotz);
			

                if(timeBtwAttack<=0)
                {
                    Debug.Log("1er boucle");
                    if(Input.GetMouseButton(0))
                    {
                        Debug.Log("2nd boucle");
                        // Only colliders tagged "Ball" get letsGo, so mines tagged "Mine" in the
                        // circle are skipped.
                        ennemiesToDamage=Physics2D.OverlapCircleAll(attackPos.position, attackRange, whatIsEnnemies);
                        for(int i=0; i<ennemiesToDamage.Length;i++)
                        {
                            Debug.Log("3eme boucle");
                            if(ennemiesToDamage[i].gameObject.tag == "Ball")
                            {
                            newForce =(Camera.main.ScreenToWorldPoint(Input.mousePosition)- transform.position).normalized;
                            ennemiesToDamage[i].GetComponent<Ball>().letsGo(newForce);
                            Debug.Log(anchor);
                            }
                        }
                        // coolDown stops a second unCoup from starting while a swing or its
                        // cooldown is still running.
                        if(!coolDown)
                        {
                            StartCoroutine(unCoup(startTimeBtwAttack));
                        }
                    }
                        timeBtwAttack=startTimeBtwAttack;
                    }else{
                        timeBtwAttack -=Time.fixedDeltaTime;
                    }
            }
		}
    void OnDrawGizmosSelected()
	{
		Gizmos.color=Color.red;
		Gizmos.DrawWireSphere(attackPos.position, attackRange);
	}
     void Update()
        {
          countText.text = "Vie: " + Vie.ToString();    
          MousePositionCode = Input.mousePosition;
          cursor.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(MousePositionCode.x, MousePositionCode.y, 0));
        // GetKeyDown is tested first because GetKey is also true on that frame; the first frame
        // spawns the anchor marker, and the release destroys it.
        if(Input.GetKeyDown("space")==true)
        {
          xAnchor=transform.position.x;
          yAnchor=transform.position.y;
          tempon=Instantiate(anchor,transform.position,Quaternion.identity);
          anchorBool=true;
        }else if(Input.GetKey("space"))
        {
            anchorBool=true;
        }
        else if(Input.GetKeyUp("space")==true)
        {
            anchorBool=false;
            Destroy(tempon);
        }else
        {
            anchorBool=false;
        }
        if(invulnerable)
        {
            // A new coroutine starts each frame while the flag is set; the first one to finish,
            // about two seconds after the hit, clears it.
            StartCoroutine(invicibilite(2));
        }
    }
    /// <summary>
    /// Arms the bat's trigger with the last strike direction for timeCoup seconds, then disarms it
    /// and starts the cooldown.
    /// </summary>
    IEnumerator unCoup(float timeCoup)
    {
        coolDown=true;
        ScriptDeCoup.Active(true,newForce);
        // Realtime waits ignore Time.timeScale.
        yield return new WaitForSecondsRealtime(timeCoup);
        ScriptDeCoup.Active(false,Vector2.zero);
        StartCoroutine(corCooldown(cooldownTime));
    }
    IEnumerator corCooldown (float timetoWait)
    {
        yield return new WaitForSecondsRealtime(timetoWait);
        coolDown=false;
    }

   public static void setLife(int damage)
    {
        if(!invulnerable)
            {
                Vie-=damage;
                invulnerable=true;
                Debug.Log(Vie);  
            } 
    }
    IEnumerator invicibilite(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        invulnerable=false;
    }
}
