/*
 * Adds an extra push from the bat's trigger: PlayerMove arms it through Active during a swing, and
 * each "Ball"-tagged object that enters while it is armed gets an impulse of laForce×10.
 */
using UnityEngine;

public class coup : MonoBehaviour
{

private float puissance =10; 
private bool unPetitCoup;
private Vector2 laForce;

    private Ball Script_Ball;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void Active(bool faireUnCoup, Vector2 force)
    {
        unPetitCoup = faireUnCoup;
        laForce = force;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("<color=Green> ok! </color>");
        if(unPetitCoup && collision.gameObject.tag == "Ball")
        {
            Debug.Log("<color=Red> ok! </color>");
            // A unit strike direction gives an impulse of magnitude 10 on top of letsGo's impulse.
            // A ball already inside the trigger when it is armed gets nothing.
            collision.gameObject.GetComponent<Rigidbody2D>().AddForce(laForce * puissance, ForceMode2D.Impulse);
                         
        }
    }
}
