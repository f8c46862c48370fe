/*
 * Moves a pooled projectile and applies its damage. It advances every frame until a 5 s lifetime
 * ends or it touches a player, civilian or object, then deactivates and goes back to its local
 * origin; OnEnable restarts the lifetime for each reuse.
 */
using DefendersOfShrine;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private float speed = 20f;
    private int enemyDamage = 5;
    private float enemyDamageRateFactor = 1f;
    MISSION missionGoal;
    private float timer;

    void Start()
    {
        missionGoal = MissionEnd.instance.missionGoal;
        enemyDamageRateFactor = EnemySpawn.instance.enemyDamageRateFactor;
    }

    /// <summary>
    /// The grandparent's x scale sets the direction of travel: -1 reverses it, and 0 keeps the
    /// bullet in place until its timer ends.
    /// </summary>
    void Update()
    {
        //Bullet Coordinate
        transform.position += transform.parent.parent.localScale.x * transform.right * speed * Time.deltaTime;


        if (timer <= Time.time)
        {
            //Return bullet to Player
            RePos();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") || other.CompareTag("Civilian") || other.CompareTag("SmallObject") || other.CompareTag("BigObject"))
        {
            //Return bullet to Player
            RePos();
        }

        // The damage is truncated: 5 × 1.5 = 7.5 becomes 7. BigObject hits end the bullet without
        // dealing any damage.
        if (other.CompareTag("Player")) //Decrease health of Player
        {
            other.GetComponent<Player>().DecreaseHealthAmount((int)(enemyDamage * enemyDamageRateFactor));
        }
        else if (other.CompareTag("SmallObject")  && missionGoal == MISSION.PROTECTSHRINE && !GameController.gameIsFinished) //Decrease health of Small Object(Shrine)
        {
            other.GetComponent<ObjectProperty>().DecreaseHealth((int)(enemyDamage * enemyDamageRateFactor));
        }

        if (other.CompareTag("Civilian")) //Decrease health of Civilian
        {
            other.GetComponent<CivilianBehaviour>().DecreaseHealth((int)(enemyDamage * enemyDamageRateFactor));
        }

    }

    private void RePos()
    {
        gameObject.SetActive(false);
        transform.localPosition = Vector3.zero;
    }

    private void OnEnable()
    {
        // Each activation gets a fresh 5 s lifetime before Update recycles the bullet.
        timer = Time.time + 5;
    }

}
