/*
 * Spawns balls from an endless coroutine at random points inside the rectangle between two corner
 * transforms, one every timeBetweenWave seconds while fewer than 20 are alive. The static count is
 * reset in Start, and Ball lowers it through actualizeCount when a mine is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spawner : MonoBehaviour
{
  public float timeBetweenWave=6;

  private IEnumerator coroutine;
  const int MaxEnnemy=20;
  static int ennemy;
  Vector2 spawnPos;
  public Transform parent;
  public GameObject ballOriginal;
  public Transform coinHautGauche;
  public Transform coinBasDroite;

  public Text countText;

    // Start is called before the first frame update
    void Start()
    {
      ennemy=0;
        coroutine = LetsSpawntogether();
        StartCoroutine(coroutine);
    }
  IEnumerator LetsSpawntogether()
  {
        while (true)
        {
          if(ennemy< MaxEnnemy)
          {
            // x lies between the left and right corners and y between the bottom and top corners.
            spawnPos=new Vector2(Random.Range(coinHautGauche.position.x, coinBasDroite.position.x),Random.Range(coinBasDroite.position.y,coinHautGauche.position.y));
            ennemy++;
            Instantiate(ballOriginal,spawnPos,Quaternion.identity,parent);

          }
                // The wait also runs when the cap is reached, so a freed slot is filled on the
                // next tick, up to six seconds later.
                yield return new WaitForSecondsRealtime(timeBetweenWave);
        }
      
  }
  public static void actualizeCount(int ennemyDestroy)
  {
    ennemy-=ennemyDestroy;
  }
    // Update is called once per frame
    void Update()
    {
        
    }
}
